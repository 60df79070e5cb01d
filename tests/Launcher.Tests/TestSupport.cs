/*
 * Shared helpers for the launcher tests: pumping the message loop, raising protected mouse
 * handlers, reading private fields, writing files under the install path and decoding the packer's
 * indexes. DialogCloser answers dialogs from a timer on the test thread, and TestServer serves
 * HTTP replies from a background thread. Parallel runs are turned off for the whole assembly,
 * because the tests share the install path, OpenForms and the X root window's properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSupport
{
    /// <summary>
    /// The condition is checked before each pump, so one that already holds returns at once.
    /// Otherwise the loop fails with "timed out" after the limit, which is 15 seconds by default.
    /// </summary>
    internal static void PumpUntil(Func<bool> condition, int timeoutMilliseconds = 15000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Raises a control's MouseClick as a click at (x, y) would.
    /// </summary>
    internal static void Click(Control control, MouseButtons button = MouseButtons.Left, int x = 1, int y = 1)
    {
        // Only OnMouseClick runs, with a click count of 1 and no wheel delta; MouseDown and
        // MouseUp are never raised.
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
    }

    internal static T Field<T>(object owner, string name)
    {
        // GetField on the runtime type with NonPublic finds only fields declared on that type, not
        // private fields of its base classes; a missing field ends in a NullReferenceException.
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    internal static string InstallPath(string relative)
    {
        return Path.Combine(InstallPathResolver.ResolveInstallPath(), relative);
    }

    internal static void Write(string relative, string text)
    {
        // Creates any missing folders first, so nested paths such as folder/sub/file can be
        // written directly.
        Directory.CreateDirectory(Path.GetDirectoryName(InstallPath(relative)));
        File.WriteAllText(InstallPath(relative), text);
    }

    /// <summary>
    /// Reads every entry of an index that the packer wrote: entry name to its original bytes.
    /// </summary>
    internal static Dictionary<string, byte[]> ReadIndex(string index)
    {
        var result = new Dictionary<string, byte[]>();
        byte[] pack = File.ReadAllBytes(InstallPath(index + ".pak"));
        // The first line is skipped. Each later line gives the offset, the length, a flag and the
        // name, split at most four ways so that a name keeps any tabs. For example, "0 TAB 12 TAB
        // 0 TAB kept.txt" copies 12 bytes from offset 0 of the .pak. Flag 1 gunzips those bytes,
        // and a repeated name keeps the last entry.
        foreach (string line in File.ReadAllLines(InstallPath(index + ".idx")).Skip(1))
        {
            string[] fields = line.Split(new[] { '\t' }, 4);
            byte[] data = new byte[int.Parse(fields[1])];
            Array.Copy(pack, long.Parse(fields[0]), data, 0, data.Length);
            if (fields[2] == "1")
            {
                using (var gzip = new System.IO.Compression.GZipStream(new MemoryStream(data), System.IO.Compression.CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    gzip.CopyTo(output);
                    data = output.ToArray();
                }
            }
            result[fields[3]] = data;
        }
        return result;
    }

    /// <summary>
    /// Removes the mode folders and the index files that a test left in the install path.
    /// </summary>
    internal static void CleanInstallPath()
    {
        string root = InstallPathResolver.ResolveInstallPath();
        foreach (string folder in AppResources.ServiceNames.Concat(AppResources.ExtraNames).Concat(AppResources.FullNames))
        {
            if (Directory.Exists(Path.Combine(root, folder)))
            {
                Directory.Delete(Path.Combine(root, folder), true);
            }
        }
        // Index and pack files are matched by extension; the third pattern comes from the resource
        // string table.
        foreach (string file in Directory.GetFiles(root, "*.idx").Concat(Directory.GetFiles(root, "*.pak")).Concat(Directory.GetFiles(root, ResourceStringLoader.LookupString(48758))))
        {
            File.Delete(file);
        }
    }
}

/// <summary>
/// Closes every message or info dialog that opens while the test's thread pumps messages, with a
/// click on its OK button, and keeps the messages it showed.
/// </summary>
internal sealed class DialogCloser : IDisposable
{
    private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

    internal readonly List<string> Messages = new List<string>();

    internal DialogCloser()
    {
        timer.Interval = 50;
        timer.Tick += OnTick;
        timer.Start();
    }

    private void OnTick(object sender, EventArgs e)
    {
        // Copied to a list because clicking OK can close a form and change OpenForms during the
        // loop. The timer only ticks while the test thread pumps messages.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
        {
            if ((form is MessageDialog || form is InfoDialog) && form.Visible)
            {
                Messages.Add(TestSupport.Field<Label>(form, "messageLabel").Text);
                TestSupport.Click(TestSupport.Field<Control>(form, "okButton"));
            }
        }
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}

/// <summary>
/// An HTTP server on 127.0.0.1 that answers each request with what the test's handler returns.
/// </summary>
internal sealed class TestServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    internal readonly List<string> Requests = new List<string>();

    internal TestServer(Func<string, string, byte[]> handler)
    {
        // Binding port 0 lets the system pick a free port, which is then released for HttpListener
        // to use.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://" + Host + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose has closed the listener, and that ends the
                    // thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Requests)
                {
                    // Logged as path, '?' and body, under a lock because this thread writes the
                    // list.
                    Requests.Add(context.Request.Url.AbsolutePath + "?" + body);
                }
                byte[] reply = handler(context.Request.Url.AbsolutePath, body);
                // A null reply from the handler becomes a 404 with an empty body.
                if (reply == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    internal string Host { get; }

    internal static byte[] Json(string json)
    {
        return Encoding.UTF8.GetBytes(json);
    }

    public void Dispose()
    {
        listener.Close();
    }
}
