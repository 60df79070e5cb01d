/// <summary>
/// Mutable pair of done and total counts, with no check tying one to the other.
/// </summary>
internal class ProgressCounter
{
    internal int Done { get; set; }

    internal int Total { get; set; }
}
