// Plain stand-in for the launcher's account server (a sign-in service), for running the launcher
// on this machine. It answers on http://127.0.0.1:<port>/ with the reply keys and codes that the
// launcher's requests read (the digits that the ResourceStringLoader stand-in returns):
//   POST /47952  sign-up: 47289 name, 47265 password, 47274 phone; reply 47936: 47882 new, 47920 taken
//   POST /48513  log-in: 48528 name, 48536 password; reply 48240: 48226 wrong, 0 accepted, token 48351
//   POST /profiles  token; reply profiles: the client profiles of the token's user
//   GET  /package  a zip made from the package folder
// Users live in memory. Usage: AccountServer.exe [port] [package folder]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Web;

internal static class AccountServer
{
    private static readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

    private static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8470";
        string package = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "package");
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1:" + port);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context, package);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    private static void Answer(HttpListenerContext context, string package)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        Console.WriteLine(context.Request.HttpMethod + " /" + path);
        if (path == "package")
        {
            string zip = Path.GetTempFileName();
            File.Delete(zip);
            ZipFile.CreateFromDirectory(package, zip);
            Send(context, File.ReadAllBytes(zip), "application/zip");
            File.Delete(zip);
            return;
        }
        NameValueCollection form;
        using (var reader = new StreamReader(context.Request.InputStream))
        {
            form = HttpUtility.ParseQueryString(reader.ReadToEnd());
        }
        if (path == "47952")
        {
            string name = form["47289"];
            bool taken = passwords.ContainsKey(name);
            if (!taken)
            {
                passwords[name] = form["47265"];
            }
            SendJson(context, "{\"47936\":\"" + (taken ? "47920" : "47882") + "\"}");
        }
        else if (path == "48513")
        {
            string password;
            if (!passwords.TryGetValue(form["48528"], out password) || password != form["48536"])
            {
                SendJson(context, "{\"48240\":\"48226\"}");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = form["48528"];
            SendJson(context, "{\"48240\":\"0\",\"48351\":\"" + token + "\"}");
        }
        else if (path == "profiles" && tokens.ContainsKey(form["token"] ?? string.Empty))
        {
            string key = Convert.ToBase64String(Encoding.UTF8.GetBytes("client key of " + tokens[form["token"]]));
            SendJson(context, "{\"profiles\":[{\"Endpoints\":\"other 127.0.0.1\",\"PublicKey\":\"\"},{\"Endpoints\":\"48717 127.0.0.1\",\"PublicKey\":\"" + key + "\"}]}");
        }
        else
        {
            context.Response.StatusCode = 404;
        }
    }

    private static void SendJson(HttpListenerContext context, string json)
    {
        Send(context, Encoding.UTF8.GetBytes(json), "application/json");
    }

    private static void Send(HttpListenerContext context, byte[] body, string type)
    {
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
    }
}
