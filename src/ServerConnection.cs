using System;
using System.Collections.Generic;
using System.Web;

/// <summary>
/// Asks the server of the last log-in for the client profiles and stores them in the document.
/// </summary>
internal class ServerConnection
{
    private readonly Document document;
    private readonly Action<string> status;
    private readonly Action<int, int> progress;

    internal ServerConnection(Document document, Action<string> status, Action<int, int> progress)
    {
        this.document = document;
        this.status = status;
        this.progress = progress;
    }

    internal void ConnectAndSync()
    {
        status("Connecting to " + document.Server);
        progress(0, 100);
        var parameters = new Dictionary<string, string> { { "token", HttpUtility.UrlEncode(document.SessionToken) } };
        document.Fields = RequestSigner.SendRequest(document.Server, "profiles", parameters)["profiles"].ToObject<List<ClientProfile>>();
        status("Client profiles received");
        progress(100, 100);
    }
}
