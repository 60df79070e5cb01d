/*
 * Spreads files across several PackingSession shards, choosing a shard from a character sum of the
 * path. An optional extra session for the base path can be added after the shards. The packer
 * forwards every session's progress events through its own ProgressChanged event. Transform, write
 * and release run over every session in list order.
 */
using System.Collections.Generic;

class ShardedPacker : PackerBase
{
    internal event FileFoundHandler ProgressChanged;

    private int m_indexCount;
    private readonly List<SessionEntry> m_IndexList;

    internal ShardedPacker(string indexPath, int indexCount, bool buildIndex)
    {
        m_indexCount = indexCount;
        m_IndexList = new List<SessionEntry>(m_indexCount);

        // Shards are added first so a list position equals the value from GetShardIndex. The
        // extra index, if built, sits at position m_indexCount.
        for (int i = 0; i < m_indexCount; ++i)
        {
            // Each shard path is the base path with the resource format applied to the shard
            // number, so every shard gets its own file from the same base.
            CreateIndex(indexPath + string.Format(ResourceStringLoader.LookupString(54615), i));
        }

        if (buildIndex)
        {
            CreateIndex(indexPath);
        }
    }

    private void CreateIndex(string index)
    {
        PackingSession session = new PackingSession(index);

        session.ProgressChanged += OnIndexProgress;
        // Every entry starts with HasChanges false. Only TransformToRemaster updates it.
        var entry = new SessionEntry(session, false);

        m_IndexList.Add(entry);
    }

    private void OnIndexProgress(NamedValue obj)
    {
        if (ProgressChanged != null)
        {
            ProgressChanged(obj);
        }
    }

    internal override bool TransformToRemaster()
    {
        bool result = false;
        foreach (var aux in m_IndexList)
        {
            // The |= operator does not short-circuit, so every session is transformed even after
            // one returns true. The result is true if any index changed.
            aux.HasChanges = aux.Session.TransformToRemaster();
            result |= aux.HasChanges;
        }
        return result;
    }

    private int GetShardIndex(string path)
    {
        // 从最末位开始
        int nameLength = path.Length - 1;
        char nameLast;
        int result = 0;

        while (nameLength >= 0)
        {
            nameLast = path[nameLength];
            // Each character's code is added in turn, so only which characters appear matters, not
            // their order. "ab" gives 97+98=195, and with 4 shards 195 % 4 = 3; "ba" lands on the
            // same shard.
            result += nameLast;
            nameLength--;
        }

        // An m_indexCount of zero makes this modulo throw DivideByZeroException.
        return result % m_indexCount;
    }

    private string GetName(string path)
    {
        return path.Substring(path.LastIndexOf('\\') + 1);
    }

    internal bool HasOverflow()
    {
        return m_IndexList.Count > m_indexCount;
    }

    /// <summary>
    /// 需要规范统一路径格式
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    internal override bool AddFile(string path)
    {
        int index = GetShardIndex(path);
        return m_IndexList[index].Session.AddFile(path);
    }

    internal override bool AddFile(string filePath, string entryName)
    {
        // The shard is chosen from entryName, not filePath, so one entry name always maps to the
        // same shard whatever its source file.
        int index = GetShardIndex(entryName);
        return m_IndexList[index].Session.AddFile(filePath, entryName);
    }

    /// <summary>
    /// 移除指定的路径名称
    /// </summary>
    /// <param name="path"></param>
    internal override bool RemoveFile(string path)
    {
        int index = GetShardIndex(path);
        var result = m_IndexList[index].Session.RemoveFile(path);
        // When the extra index exists at position m_indexCount, the path is removed from it too.
        // The result is true if either removal succeeded.
        if (HasOverflow())
        {
            result |= m_IndexList[m_indexCount].Session.RemoveFile(path);
        }
        return result;
    }

    internal override bool WriteIndex()
    {
        bool result = true;
        foreach (var indexProxy in m_IndexList)
        {
            // The &= operator keeps writing the remaining sessions after a failure. The result is
            // true only if every write succeeds.
            result &= indexProxy.Session.WriteIndex();
        }
        return result;
    }

    internal override void Release()
    {
        foreach (var aux in m_IndexList)
        {
            aux.Session.Release();
        }
    }

    private class SessionEntry
    {
        internal PackingSession Session { get; set; }

        internal bool HasChanges { get; set; }

        internal SessionEntry(PackingSession session, bool hasChanges)
        {
            Session = session;
            HasChanges = hasChanges;
        }
    }
}
