using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

internal static class RequestSigner
{
    /// <summary>
    /// Posts the already-encoded parameters to http://host/path. Returns the reply as a JObject,
    /// or null for an empty reply; a failed connection throws.
    /// </summary>
    internal static JObject SendRequest(string host, string path, Dictionary<string, string> parameters)
    {
        string body = string.Join("&", parameters.Select(parameter => parameter.Key + "=" + parameter.Value));
        using (var client = new WebClient())
        {
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            string reply = client.UploadString("http://" + host + "/" + path, body);
            return string.IsNullOrEmpty(reply) ? null : JObject.Parse(reply);
        }
    }
}
