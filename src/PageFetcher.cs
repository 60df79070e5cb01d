using System;
using System.IO;
using System.Net;

internal class PageFetcher
{
    /// <summary>
    /// Receives the download's percent.
    /// </summary>
    internal Action<int> Progress { get; set; }

    /// <summary>
    /// Downloads file.Address + query to the file's target path and returns the bytes saved, or 0
    /// when the download failed or the file exists and overwrite is false. The bytes go to a
    /// temporary file first, so a failed download leaves the target as it was.
    /// </summary>
    internal int SaveResponse(CommonAppDataDirectory file, bool overwrite, ICredentials credentials, bool reportProgress, string query)
    {
        string target = file.GetTargetPath();
        if (!overwrite && File.Exists(target))
        {
            return 0;
        }
        string partial = target + ".part";
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            WebRequest request = WebRequest.Create(file.Address + query);
            request.Credentials = credentials;
            int saved = 0;
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(partial))
            {
                byte[] buffer = new byte[81920];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    saved += read;
                    if (reportProgress && Progress != null)
                    {
                        Progress(MathUtil.PercentOf(saved, (int)response.ContentLength));
                    }
                }
            }
            File.Delete(target);
            File.Move(partial, target);
            return saved;
        }
        catch (Exception e)
        {
            Logger.GetInstance().LogException(e);
            return 0;
        }
    }
}
