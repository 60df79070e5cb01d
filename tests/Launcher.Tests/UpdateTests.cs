/*
 * Runs UpdateRunner against a local TestServer that serves a profile list and a zip package. The
 * tests check the document's flags, the files written under the install path and the statuses the
 * runner reports. Each test starts and ends without the package file, the mode folders, the
 * indexes or the key file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

public class UpdateTests : IDisposable
{
    private readonly CommonAppDataDirectory package = new CommonAppDataDirectory { FileName = "test-client.zip" };
    private readonly List<string> statuses = new List<string>();

    public UpdateTests()
    {
        TestSupport.CleanInstallPath();
        File.Delete(package.GetTargetPath());
    }

    public void Dispose()
    {
        TestSupport.CleanInstallPath();
        File.Delete(package.GetTargetPath());
        File.Delete(TestSupport.InstallPath("readme-from-package.txt"));
    }

    private static byte[] Zip()
    {
        var buffer = new MemoryStream();
        using (var archive = new ZipArchive(buffer, ZipArchiveMode.Create))
        {
            // One file sits inside the first service folder and must end up packed into that
            // folder's index; the other sits at the root and must be extracted as a plain file.
            foreach (var file in new[] { AppResources.ServiceNames[0] + "/client.txt", "readme-from-package.txt" })
            {
                using (var writer = new StreamWriter(archive.CreateEntry(file).Open()))
                {
                    writer.Write("content of " + file);
                }
            }
        }
        return buffer.ToArray();
    }

    private static byte[] Reply(string path)
    {
        if (path == "/profiles")
        {
            // The key file written by the second run must read "key", which is the decoded Base64
            // key of the second profile.
            return TestServer.Json("{\"profiles\":[{\"Endpoints\":\"other\",\"PublicKey\":\"AAAA\"},{\"Endpoints\":\"48717 host\",\"PublicKey\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes("key")) + "\"}]}");
        }
        return path == "/package" ? Zip() : null;
    }

    private void Run(Document document, string host)
    {
        package.Address = "http://" + host + "/package";
        using (var form = new BrowserForm(document))
        {
            // The progress callback fails the test on any value outside 0 to maximum; Math.Max
            // keeps that range valid when maximum is negative, so -1 gives 0 to 0.
            new UpdateRunner(form, package, document, statuses.Add, (value, maximum) => Assert.InRange(value, 0, Math.Max(maximum, 0))).Run();
        }
    }

    [Fact]
    public void TheFirstRunSyncsTheProfilesAndTheNextInstallsThePackage()
    {
        using (var server = new TestServer((path, body) => Reply(path)))
        using (var closer = new DialogCloser())
        {
            var document = new Document { Server = server.Host, SessionToken = "token 1" };
            Run(document, server.Host);
            Assert.True(document.IsVisible);
            Assert.False(document.IsLocked);
            Assert.Equal(2, document.Fields.Count);
            // The token is URL-encoded, with its space sent as '+'.
            Assert.Equal("/profiles?token=token+1", server.Requests.Single());
            Assert.Equal(ResourceStringLoader.LookupString(49050), statuses.Last());

            Run(document, server.Host);
            Assert.True(document.IsLocked);
            Assert.Equal("key", File.ReadAllText(TestSupport.InstallPath(ResourceStringLoader.LookupString(48758))));
            Assert.Equal("content of readme-from-package.txt", File.ReadAllText(TestSupport.InstallPath("readme-from-package.txt")));
            Assert.False(File.Exists(TestSupport.InstallPath(AppResources.ServiceNames[0] + "/client.txt")));
            Assert.Equal("content of " + AppResources.ServiceNames[0] + "/client.txt", Encoding.UTF8.GetString(TestSupport.ReadIndex(AppResources.ServiceNames[0])["client.txt"]));
            Assert.Equal(ResourceStringLoader.LookupString(49050), statuses.Last());

            // A third run sends no request beyond the earlier profile and package requests and
            // shows no dialog.
            Run(document, server.Host);
            Assert.Equal(2, server.Requests.Count);
            Assert.Empty(closer.Messages);
        }
    }

    [Fact]
    public void AFailedDownloadShowsAnErrorAndChangesNothing()
    {
        using (var server = new TestServer((path, body) => null))
        using (var closer = new DialogCloser())
        {
            // Every path answers 404. IsVisible starts set, the state the first test reaches after
            // its profile sync.
            var document = new Document { Server = server.Host, IsVisible = true };
            Run(document, server.Host);
            Assert.Equal(ResourceStringLoader.LookupString(48649), closer.Messages.Single());
            Assert.False(document.IsLocked);
            Assert.False(File.Exists(package.GetTargetPath()));
            Assert.False(File.Exists(TestSupport.InstallPath(ResourceStringLoader.LookupString(48758))));
        }
    }

    [Fact]
    public void AnUnreachableServerEndsTheFirstRunWithTheFailureStatus()
    {
        // Nothing is expected to listen on port 1, so the first run fails and the document stays
        // hidden.
        var document = new Document { Server = "127.0.0.1:1" };
        Run(document, document.Server);
        Assert.False(document.IsVisible);
        Assert.Equal(ResourceStringLoader.LookupString(49033), statuses.Last());
    }
}
