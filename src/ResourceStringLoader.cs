using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Stand-in for the program's own string table, which is hidden and not part of this source. It
/// returns the id's decimal digits; the ids that callers pass to string.Format get one placeholder
/// per argument, so formatted messages keep their values.
/// </summary>
internal static class ResourceStringLoader
{
    private static readonly Dictionary<int, string> placeholders = new Dictionary<int, string>
    {
        { 54615, " {0}" }, { 54736, " {0}" }, { 54729, " {0}" }, { 48556, " {0}" }, { 47975, " {0}" },
        { 48360, " {0} {1}" }, { 48925, " {0} {1}" }, { 47721, " {0} {1}" }, { 47774, " {0} {1}" }, { 53789, " {0} {1}" },
    };

    internal static string LookupString(int id)
    {
        string placeholder;
        placeholders.TryGetValue(id, out placeholder);
        return id.ToString(CultureInfo.InvariantCulture) + placeholder;
    }
}
