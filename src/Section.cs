using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// A server: Name is its address (host:port), also shown in the lists.
/// </summary>
internal class Section
{
    public string Name { get; set; }

    public int Id { get; set; }

    /// <summary>
    /// Reads the server list that ships beside the program.
    /// </summary>
    internal static List<Section> Load()
    {
        return JsonConvert.DeserializeObject<List<Section>>(File.ReadAllText(Path.Combine(InstallPathResolver.ResolveInstallPath(), "servers.json")));
    }
}
