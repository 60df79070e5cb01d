/*
 * Keeps the saved user names in most-recent-first order, capped at five, plus a server id, and
 * serializes them through the private fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The saved user names, newest first, at most five, and the last server used.
/// </summary>
internal class ListStore
{
    private const int MaximumNames = 5;

    [JsonProperty]
    private readonly List<string> userNames = new List<string>();

    [JsonProperty]
    private int serverId;

    /// <summary>
    /// Moves a name to the front without duplicating it: [a,b,c,d,e] plus f gives [f,a,b,c,d], and
    /// c on the original list gives [c,a,b,d,e].
    /// </summary>
    internal void SetUserName(string name)
    {
        userNames.Remove(name);
        userNames.Insert(0, name);
        if (userNames.Count > MaximumNames)
        {
            userNames.RemoveRange(MaximumNames, userNames.Count - MaximumNames);
        }
    }

    internal void SetServerId(int id)
    {
        serverId = id;
    }

    internal string GetPrimaryAt(int index)
    {
        return index < userNames.Count ? userNames[index] : null;
    }

    internal void RemovePrimary(string name)
    {
        userNames.Remove(name);
    }
}
