/// <summary>
/// An index that FileScanner fills: TransformToRemaster turns it to Remaster, AddFile adds a
/// file, RemoveFile removes an entry, WriteIndex stores the index and Release releases it.
/// </summary>
internal abstract class PackerBase
{
    internal abstract bool TransformToRemaster();

    internal abstract bool AddFile(string path);

    internal abstract bool AddFile(string filePath, string entryName);

    internal abstract bool RemoveFile(string path);

    internal abstract bool WriteIndex();

    internal abstract void Release();
}
