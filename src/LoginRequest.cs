/*
 * Collects a user name, password and server through chained With calls, checks the credentials on
 * the calling thread, then posts them to the server on a thread-pool worker and hands the parsed
 * outcome to a callback through the login form. A successful login also saves the user name and
 * server id and keeps the returned session token on the request. UpdateRunner brings a document up
 * to date in one of two stages, chosen by its IsVisible and IsLocked flags. It sends status text
 * and progress to optional callbacks and shows failures as errors on the browser form.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

internal class LoginRequest 
{
    /// <summary>
    /// Idle is reported when the server returns no response object, and Failed when an exception
    /// escapes the request or the parsing; each other non-success value matches one status string
    /// in ParseResponse.
    /// </summary>
    internal enum LoginResult { Idle = 0, Pending = 1, Invalid = 2, Unverified = 3, Locked = 4,
    Suspended = 5, Blocked = 6, Failed = 7, Succeeded = 8, }

    /// <summary>
    /// sessionToken stays empty until ParseResponse accepts a login; loginForm and server must be
    /// set before Start, while userName and password are checked there.
    /// </summary>
    private string userName; private string password; private LoginForm loginForm; private string sessionToken; private Section server;
    private Action<LoginResult, LoginRequest> resultCallback;

    /// <summary>
    /// Only way to create a request, since the constructor is private; chain the With methods on
    /// the result.
    /// </summary>
    internal static LoginRequest Create()
    {
        return new LoginRequest(); 
    }

    private LoginRequest()
    {
        sessionToken = string.Empty;
    }

    internal string GetSessionToken()
    {
        return sessionToken;
    }

    internal string GetUserName()
    {
        return userName;
    }

    internal string GetPassword()
    {
        return password;
    }

    internal Section GetServer()
    {
        return server;
    }

    /// <summary>
    /// Each With setter returns this, so configuration can be written as one chained expression
    /// ending in Start.
    /// </summary>
    internal LoginRequest WithUserName(string value)
    {
        userName = value;
        return this;
    }

    internal LoginRequest WithPassword(string value)
    {
        password = value;
        return this;
    }

    internal LoginRequest WithServer(Section value)
    {
        server = value;
        return this;
    }

    internal LoginRequest WithSyncTarget(LoginForm value)
    {
        loginForm = value;
        return this;
    }

    internal LoginRequest WithResultCallback(Action<LoginResult, LoginRequest> value)
    {
        resultCallback = value;
        return this;
    }

    /// <summary>
    /// Returns false without queuing any work when a field fails validation, after the validator
    /// has already shown its message on the form; true only means the request was queued, and the
    /// outcome arrives later through the result callback.
    /// </summary>
    internal bool Start()
    {
        // A missing form or server throws instead of returning false, because the validators need
        // the form to display their messages.
        if (loginForm == null) { throw new ArgumentNullException(ResourceStringLoader.LookupString(48411)); }
        if (server == null) { throw new ArgumentNullException(ResourceStringLoader.LookupString(48593)); }

        if (!ValidateUserName())
        {
            return false;
        }

        if (!ValidatePassword())
        {
            return false;
        }

        // Authenticate runs on a pool thread, so Start never waits on the network call.
        ThreadPool.QueueUserWorkItem(new WaitCallback(Authenticate), null);
        return true;
    }

    private void Authenticate(object state)
    {
        Dictionary<string, string> parameters = null;
        JObject response = null;
        LoginResult result = LoginResult.Succeeded;
        try
        {
            new PageFetcher();

            // Both values are URL-encoded before being handed to RequestSigner.SendRequest along
            // with the server name.
            parameters = new Dictionary<string, string>() { { ResourceStringLoader.LookupString(48528), HttpUtility.UrlEncode(userName) }, { ResourceStringLoader.LookupString(48536), HttpUtility.UrlEncode(password) } };
            response = RequestSigner.SendRequest(server.Name, ResourceStringLoader.LookupString(48513), parameters);

            // A null response is not treated as an error and yields Idle; a response without the
            // expected keys makes ToString run on a null token and lands in the catch as Failed.
            result = response != null ? ParseResponse(response) : LoginResult.Idle;
        }
        catch (Exception exception)
        {
            // The raw response is logged whenever one was received, so a failure inside
            // ParseResponse can be traced back to the server reply.
            if (response == null) { Logger.GetInstance().LogError(ResourceStringLoader.LookupString(48560)); }
            else { Logger.GetInstance().LogError(string.Format(ResourceStringLoader.LookupString(48556), response.ToString())); }

            Logger.GetInstance().LogException(exception);
            result = LoginResult.Failed; 
        }

        // The result is held back one second on the worker thread before it is raised.
        Thread.Sleep(1000);
        RaiseResult(result);
    }

    /// <summary>
    /// Maps the status field to a result; any status that matches none of the six listed strings
    /// counts as success.
    /// </summary>
    private LoginResult ParseResponse(JObject response)
    {
        string status = response[ResourceStringLoader.LookupString(48240)].ToString();

        if (status == ResourceStringLoader.LookupString(48252))
        {
            return LoginResult.Pending;
        }

        if (status == ResourceStringLoader.LookupString(48226))
        {
            return LoginResult.Invalid;
        }

        if (status == ResourceStringLoader.LookupString(48156))
        {
            return LoginResult.Unverified;
        }

        if (status == ResourceStringLoader.LookupString(48179))
        {
            return LoginResult.Locked;
        }

        if (status == ResourceStringLoader.LookupString(48168))
        {
            return LoginResult.Suspended;
        }

        if (status == ResourceStringLoader.LookupString(48338))
        {
            return LoginResult.Blocked;
        }

        // The user name and server id are saved before the session token is read, so a reply
        // missing the token still leaves them stored while Authenticate reports Failed.
        DataStore.GetInstance().Data().SetUserName(userName);
        DataStore.GetInstance().Data().SetServerId(server.Id);
        DataStore.GetInstance().Save();
        sessionToken = response[ResourceStringLoader.LookupString(48351)].ToString();
        return LoginResult.Succeeded;
    }

    /// <summary>
    /// Passes the result and this request through loginForm.Invoke, so the handler can read
    /// GetSessionToken or GetUserName from the same object; with no callback set, the result is
    /// dropped.
    /// </summary>
    private void RaiseResult(LoginResult result)
    {
        if (resultCallback != null) { loginForm.Invoke(new Action<LoginResult, LoginRequest>(resultCallback.Invoke), new object[] { result, this }); }
    }

    /// <summary>
    /// Checks run in the order empty, too short, too long, Hangul, and only the first failing check
    /// shows a message; the length bounds are inclusive, so exactly MinLength or MaxLength
    /// characters pass.
    /// </summary>
    private bool ValidateUserName()
    {
        if (string.IsNullOrEmpty(userName)) { ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48330), loginForm); return false; }
        // The too-short and too-long cases share one message, formatted with both bounds.
        if (AppResources.MinLength > userName.Length) { ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(48360), AppResources.MinLength, AppResources.MaxLength), loginForm); return false; }
        if (AppResources.MaxLength < userName.Length) { ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(48360), AppResources.MinLength, AppResources.MaxLength), loginForm); return false; }
        if (HasHangul(userName)) { ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(48295), loginForm); return false; }
        return true;
    }

    /// <summary>
    /// Same sequence of checks as ValidateUserName, with password-specific messages.
    /// </summary>
    private bool ValidatePassword()
    {
        if (string.IsNullOrEmpty(password)) { ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(49017), loginForm); return false; }
        if (AppResources.MinLength > password.Length) { ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(48925), AppResources.MinLength, AppResources.MaxLength), loginForm); return false; }
        if (AppResources.MaxLength < password.Length) { ProcessRegistry.GetInstance().ShowErrorOnForm(string.Format(ResourceStringLoader.LookupString(48925), AppResources.MinLength, AppResources.MaxLength), loginForm); return false; }
        if (HasHangul(password)) { ProcessRegistry.GetInstance().ShowErrorOnForm(ResourceStringLoader.LookupString(49090), loginForm); return false; }
        return true;
    }

    /// <summary>
    /// True for the Hangul Syllables block U+AC00–U+D7AF (44032–55215) or the Hangul Compatibility
    /// Jamo block U+3130–U+318F (12592–12687), both ends inclusive; for example U+AC00 passes the
    /// first test, while 'A' (65) is below 12592 and returns false.
    /// </summary>
    internal static bool IsHangulChar(char character)
    {
        if ((character >= 44032) && (character <= 55215)) { return true; }

        if ((character < 12592) || (character > 12687)) { return false; }
        return true;
    }

    /// <summary>
    /// Stops at the first Hangul character and returns false for an empty string; a null string
    /// would throw, which the validators avoid by testing IsNullOrEmpty first.
    /// </summary>
    internal static bool HasHangul(string text)
    {
        for (int index = 0; index < text.Length; ++index)
        {
            if (IsHangulChar(text[index])) { return true; }
        }
        return false;
    }
}

/// <summary>
/// Holds the target document, the package and the callbacks for one update pass; Run is the entry
/// point and the other methods are its steps.
/// </summary>
internal class UpdateRunner
{
    private BrowserForm browserForm; private CommonAppDataDirectory package; private Document document;
    private Action<string> statusCallback; private Action<int, int> progressCallback;

    internal UpdateRunner(BrowserForm form, CommonAppDataDirectory packageFile, Document targetDocument, Action<string> onStatus, Action<int, int> onProgress)
    {
        browserForm = form; package = packageFile; document = targetDocument; statusCallback = onStatus; progressCallback = onProgress;
    }

    /// <summary>
    /// Converts the package size to whole mebibytes by integer division and returns a smaller
    /// factor for larger files: a 45 MiB package gives 8, and anything up to 20 MiB gives 16.
    /// </summary>
    private int GetSizeFactor()
    {
        long size = new System.IO.FileInfo(package.GetTargetPath()).Length / 1048576L;

        if (size > 50L) { return 4; }
        if (size > 40L) { return 8; }
        if (size > 30L) { return 10; }
        if (size > 20L) { return 14; }

        return 16;
    }

    private void ReportStatus(string message)
    {
        if (statusCallback != null) { statusCallback(message); }
    }

    private void ReportPercent(int value)
    {
        ReportProgress(value, 100);
    }

    private void ReportProgress(int value, int maximum)
    {
        if (progressCallback != null) { progressCallback(value, maximum); }
    }

    private void ShowError(string message)
    {
        ProcessRegistry.GetInstance().ShowErrorOnForm(message, browserForm);
    }

    /// <summary>
    /// Only one stage runs per call: a document that is not visible is synced and set up, then
    /// marked visible; a visible, unlocked one is downloaded, extracted, keyed and set up, then
    /// marked locked; a document that is both only gets the final status.
    /// </summary>
    internal void Run()
    {
        try
        {
            ReportProgress(0, 0);

            // Each flag is set only after every step in its branch finishes, so an exception or
            // early return leaves it clear and the stage repeats on the next Run.
            if (!document.IsVisible)
            {
                new ServerConnection(document, new Action<string>(ReportStatus), new Action<int, int>(ReportProgress)).ConnectAndSync();
                ReportPercent(100);
                RunSetup();
                document.IsVisible = true;
            }
            else if (!document.IsLocked)
            {
                // A failed download or extraction returns after showing its own error and skips
                // the final status; the failure status in the catch covers exceptions only.
                if (!DownloadPackage()) { return; }
                GetSizeFactor();
                ReportPercent(100);

                if (!ExtractPackage()) { return; }
                WriteClientKey();
                ReportPercent(100);
                RunSetup();
                document.IsLocked = true;
            }

            // Reached in all three cases, including when neither branch ran.
            ReportStatus(ResourceStringLoader.LookupString(49050));
            ReportPercent(100);
        }
        catch (Exception e) { ReportStatus(ResourceStringLoader.LookupString(49033)); Logger.GetInstance().LogError(ResourceStringLoader.LookupString(48724)); Logger.GetInstance().LogException(e); }
    }

    /// <summary>
    /// Writes the public key of the first profile whose Endpoints starts with the configured prefix
    /// to a file under the install path, replacing any earlier file; with no fields or no matching
    /// profile, nothing is written.
    /// </summary>
    private void WriteClientKey()
    {
        if (document == null)
        {
            return;
        }

        if ((document.Fields == null) || (document.Fields.Count <= 0))
        {
            return;
        }

        foreach (ClientProfile profile in document.Fields)
        {
            if (profile.Endpoints.StartsWith(ResourceStringLoader.LookupString(48717)))
            {
                FileHelper.ReplaceFile(System.IO.Path.Combine(InstallPathResolver.ResolveInstallPath(), ResourceStringLoader.LookupString(48758)), profile.GetClientPublicKeyBytes());
                return;
            }
        }
    }

    /// <summary>
    /// Counts as success when SaveResponse reports a positive count or when a file already exists
    /// at the package path, so an earlier download is reused instead of failing.
    /// </summary>
    private bool DownloadPackage()
    {
        ReportStatus(ResourceStringLoader.LookupString(48739));

        int savedCount = new PageFetcher() { Progress = new Action<int>(ReportPercent) }.SaveResponse(package, true, null, true, string.Empty);
        if (savedCount > 0)
        {
            return true;
        }

        if (System.IO.File.Exists(package.GetTargetPath()))
        {
            return true;
        }

        ShowError(ResourceStringLoader.LookupString(48649));
        return false;
    }

    /// <summary>
    /// Extraction progress goes to ReportPercent; a false result from Extract shows an error and
    /// makes Run stop.
    /// </summary>
    private bool ExtractPackage()
    {
        ReportStatus(ResourceStringLoader.LookupString(48888));

        ArchiveExtractor extractor = new ArchiveExtractor(package, new Action<int>(ReportPercent));
        if (extractor.Extract())
        {
            return true;
        }

        ShowError(ResourceStringLoader.LookupString(48790));
        return false;
    }

    private void RunSetup()
    {
        new SetupRunner(new Action<int, int>(ReportProgress), new Action<string>(ReportStatus)).Execute();
    }

    private void RunInstaller(int duration)
    {
        ReportStatus(ResourceStringLoader.LookupString(41310)); 

        ProgressAnimation animation = ProgressAnimation.Start(0, 100, duration, 5, new Action<int, int>(ReportProgress));

        using (System.Diagnostics.Process process = StartInstaller())
        {
            // WaitForInputIdle throws InvalidOperationException for a process without a graphical
            // interface, so the installer has to open a window.
            process.WaitForInputIdle();

            ProgressMonitor monitor = new ProgressMonitor(new Action<int, int>(ReportProgress));
            monitor.Start();

            process.WaitForExit();
        }

        animation.AcquireLock();
    }

    /// <summary>
    /// Resolves the installer path through CommonAppDataDirectory and starts the file directly
    /// rather than through the shell, because UseShellExecute is false.
    /// </summary>
    private System.Diagnostics.Process StartInstaller()
    {
        CommonAppDataDirectory installer = new CommonAppDataDirectory(); installer.FileName = ResourceStringLoader.LookupString(41341);

        return System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
        {
            FileName = installer.GetTargetPath(),
            UseShellExecute = false
        }); 
    }
}
