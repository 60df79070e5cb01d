/*
 * Loads one ListStore from a JSON file in the user's application-data folder on first use, and
 * writes it back whole on Save.
 */
using System;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// The user's saved data, kept as JSON in the application-data folder.
/// </summary>
internal class DataStore
{
    private static readonly DataStore instance = new DataStore();
    private readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Launcher", "accounts.json");
    private readonly ListStore data;

    private DataStore()
    {
        // A malformed file makes this constructor throw, which surfaces as a
        // TypeInitializationException on first use.
        data = File.Exists(path) ? JsonConvert.DeserializeObject<ListStore>(File.ReadAllText(path)) : new ListStore();
    }

    internal static DataStore GetInstance()
    {
        return instance;
    }

    internal ListStore Data()
    {
        return data;
    }

    internal void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonConvert.SerializeObject(data));
    }
}
