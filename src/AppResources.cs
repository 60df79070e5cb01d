using System.Drawing;

internal static class AppResources
{
    internal static readonly Color AccentColor = Color.FromArgb(215, 176, 165);

    internal static readonly Color PrimaryColor = Color.FromArgb(129, 144, 166);

    internal static readonly string[] ServiceNames = { ResourceStringLoader.LookupString(54652), ResourceStringLoader.LookupString(54625), ResourceStringLoader.LookupString(54630), ResourceStringLoader.LookupString(54637), ResourceStringLoader.LookupString(54546) };

    internal static readonly string[] ExtraNames = { ResourceStringLoader.LookupString(54551), ResourceStringLoader.LookupString(54556), ResourceStringLoader.LookupString(54529), ResourceStringLoader.LookupString(54536), ResourceStringLoader.LookupString(54542) };

    internal static readonly string[] FullNames = { ResourceStringLoader.LookupString(54577), ResourceStringLoader.LookupString(54582), ResourceStringLoader.LookupString(54587), ResourceStringLoader.LookupString(54562), ResourceStringLoader.LookupString(54568), ResourceStringLoader.LookupString(54571) };

    /// <summary>
    /// Longest file name packed in the Service and Extra modes; MaxFullFileNameLength is the one
    /// for Full mode.
    /// </summary>
    internal const int MaxFileNameLength = 64;

    internal const int MaxFullFileNameLength = 128;

    /// <summary>
    /// Shortest and longest user name and password.
    /// </summary>
    internal const int MinLength = 4;

    internal const int MaxLength = 12;
}
