// Replacement for the maker's native packer, which is not available here. It keeps each index as
// two files under the install path: <index>.pak holds the stored bytes, <index>.idx the index kind
// on its first line, then one line per entry: offset, length, gzip flag (1 or 0) and entry name,
// separated by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;

namespace PackingLibrary
{
    public enum ReadTypeInDll
    {
        RT_Plain,
        RT_WithGzip,
    }

    public unsafe class PackingWrapper
    {
        public delegate void ProgressExecutor(int done, int total);

        public delegate void ExceptionInfo(string message);

        private const int RemasterKind = 1;

        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private ReadTypeInDll readType;
        private ProgressExecutor progress;
        private ExceptionInfo exceptionProcessor;
        private string indexFile;
        private string packFile;
        private int kind;

        public void SetReadType(ReadTypeInDll type)
        {
            readType = type;
        }

        public void SetProgressExecutor(ProgressExecutor executor)
        {
            progress = executor;
        }

        public void SetExceptionProcessor(ExceptionInfo processor)
        {
            exceptionProcessor = processor;
        }

        public void InitializeManager(void* installPath, void* indexPath)
        {
            string root = Ansi(installPath);
            string index = Ansi(indexPath);
            indexFile = Path.Combine(root, index + ".idx");
            packFile = Path.Combine(root, index + ".pak");
            entries.Clear();
            kind = 0;
            if (!File.Exists(indexFile))
            {
                return;
            }
            string[] lines = File.ReadAllLines(indexFile, Encoding.UTF8);
            kind = int.Parse(lines[0]);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(new[] { '\t' }, 4);
                entries[fields[3]] = new Entry(long.Parse(fields[0]), int.Parse(fields[1]), fields[2] == "1");
            }
        }

        public int GetIndexType()
        {
            return kind;
        }

        public bool TransformRemasterIndexType()
        {
            kind = RemasterKind;
            return true;
        }

        public bool AddElement(void* path, bool compress)
        {
            return Add(Ansi(path), Ansi(path), compress);
        }

        public bool AddElement(void* fullPath, void* entryName, bool compress)
        {
            return Add(Ansi(fullPath), Ansi(entryName), compress);
        }

        public bool RemoveFile(void* entryName)
        {
            return entries.Remove(Ansi(entryName));
        }

        /// <summary>
        /// Rewrites the pack with only the bytes that entries still point at.
        /// </summary>
        public bool OptimizePack()
        {
            try
            {
                string temporary = packFile + ".tmp";
                var names = new List<string>(entries.Keys);
                using (FileStream output = File.Create(temporary))
                using (FileStream input = File.Open(packFile, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        Entry entry = entries[names[i]];
                        byte[] data = new byte[entry.Length];
                        input.Position = entry.Offset;
                        ReadFully(input, data);
                        entries[names[i]] = new Entry(output.Position, entry.Length, entry.Gzip);
                        output.Write(data, 0, data.Length);
                        progress?.Invoke(i + 1, names.Count);
                    }
                }
                File.Delete(packFile);
                File.Move(temporary, packFile);
                return true;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        public bool WriteIndex()
        {
            try
            {
                var text = new StringBuilder();
                text.Append(kind).Append('\n');
                foreach (KeyValuePair<string, Entry> pair in entries)
                {
                    text.Append(pair.Value.Offset).Append('\t').Append(pair.Value.Length).Append('\t').Append(pair.Value.Gzip ? '1' : '0').Append('\t').Append(pair.Key).Append('\n');
                }
                File.WriteAllText(indexFile, text.ToString(), new UTF8Encoding(false));
                return true;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        public void FinalizeCommander()
        {
            entries.Clear();
            progress = null;
            exceptionProcessor = null;
        }

        public static bool DecompressByGzipToFile(sbyte* zipFilePath, sbyte* outputFile)
        {
            try
            {
                using (FileStream input = File.OpenRead(Ansi(zipFilePath)))
                using (var gzip = new GZipStream(input, CompressionMode.Decompress))
                using (FileStream output = File.Create(Ansi(outputFile)))
                {
                    gzip.CopyTo(output);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DecompressByBrotliToFile(sbyte* zipFilePath, sbyte* outputFile)
        {
            try
            {
                byte[] data = File.ReadAllBytes(Ansi(zipFilePath));
                File.WriteAllBytes(Ansi(outputFile), BrotliSharpLib.Brotli.DecompressBuffer(data, 0, data.Length));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Add(string fullPath, string entryName, bool compress)
        {
            try
            {
                byte[] data = File.ReadAllBytes(fullPath);
                bool gzip = compress && readType == ReadTypeInDll.RT_WithGzip;
                if (gzip)
                {
                    using (var buffer = new MemoryStream())
                    {
                        using (var stream = new GZipStream(buffer, CompressionMode.Compress))
                        {
                            stream.Write(data, 0, data.Length);
                        }
                        data = buffer.ToArray();
                    }
                }
                using (FileStream pack = File.Open(packFile, FileMode.Append, FileAccess.Write))
                {
                    entries[entryName] = new Entry(pack.Position, data.Length, gzip);
                    pack.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        private void Report(Exception e)
        {
            exceptionProcessor?.Invoke(e.Message);
        }

        private static string Ansi(void* text)
        {
            return Marshal.PtrToStringAnsi((IntPtr)text);
        }

        private static void ReadFully(Stream input, byte[] data)
        {
            int read = 0;
            while (read < data.Length)
            {
                int count = input.Read(data, read, data.Length - read);
                if (count == 0)
                {
                    throw new EndOfStreamException();
                }
                read += count;
            }
        }

        private struct Entry
        {
            internal Entry(long offset, int length, bool gzip)
            {
                Offset = offset;
                Length = length;
                Gzip = gzip;
            }

            internal long Offset { get; }

            internal int Length { get; }

            internal bool Gzip { get; }
        }
    }
}
