using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// The update's state, kept in a file so the steps UpdateRunner has taken survive a restart, with
/// the server and session token of the last log-in.
/// </summary>
internal class Document
{
    private static readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Launcher", "document.json");

    public bool IsVisible { get; set; }

    public bool IsLocked { get; set; }

    public List<ClientProfile> Fields { get; set; }

    public string Server { get; set; }

    public string SessionToken { get; set; }

    internal static Document Load()
    {
        return File.Exists(path) ? JsonConvert.DeserializeObject<Document>(File.ReadAllText(path)) : new Document();
    }

    internal void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(this));
    }
}
