/// <summary>
/// An index that FileScanner fills: Matches adds a file, Accepts removes an entry, WriteIndex
/// stores the index and Reset releases it.
/// </summary>
internal abstract class ValidatorBase
{
    internal abstract bool IsEnabled();

    internal abstract bool Matches(string path);

    internal abstract bool Matches(string indexPath, string path);

    internal abstract bool Accepts(string path);

    internal abstract bool WriteIndex();

    internal abstract void Reset();
}
