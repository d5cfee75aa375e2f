// Stand-in for ZipStorer (Jaime Olivares' single-file zip library, not served by NuGet): the members that
// MidBoss's SaveFile and SavingFilesCollection call, handing the work on to System.IO.Compression.ZipArchive.
using System.Collections.Generic;

namespace System.IO.Compression
{
    public class ZipStorer : IDisposable
    {
        public enum Compression : ushort
        {
            Store = 0,
            Deflate = 8
        }

        public class ZipFileEntry
        {
            public Compression Method;
            public string FilenameInZip;
            public long FileSize;
            public long CompressedSize;
            public DateTime ModifyTime;
            public string Comment;

            public override string ToString()
            {
                return FilenameInZip;
            }
        }

        private readonly FileStream stream;
        private readonly ZipArchive archive;
        private readonly FileAccess access;

        private ZipStorer(FileStream stream, ZipArchiveMode mode, FileAccess access)
        {
            this.stream = stream;
            this.access = access;
            try
            {
                archive = new ZipArchive(stream, mode, false);
            }
            catch
            {
                stream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Creates a new, empty zip file, replacing any file of that name.
        /// </summary>
        public static ZipStorer Create(string filename, string comment)
        {
            var zip = new ZipStorer(new FileStream(filename, FileMode.Create, FileAccess.ReadWrite), ZipArchiveMode.Create, FileAccess.Write);
            zip.archive.Comment = comment ?? "";
            return zip;
        }

        /// <summary>
        /// Opens an existing zip file to read (FileAccess.Read) or to change (FileAccess.ReadWrite).
        /// </summary>
        public static ZipStorer Open(string filename, FileAccess access)
        {
            var mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
            var share = access == FileAccess.Read ? FileShare.Read : FileShare.None;
            return new ZipStorer(new FileStream(filename, FileMode.Open, access == FileAccess.Read ? FileAccess.Read : FileAccess.ReadWrite, share), mode, access);
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            var result = new List<ZipFileEntry>();
            foreach (var entry in archive.Entries)
            {
                var info = new ZipFileEntry
                {
                    FilenameInZip = entry.FullName,
                    ModifyTime = entry.LastWriteTime.DateTime,
                    Comment = entry.Comment
                };
                // ZipArchive entries in Update mode give no Length or CompressedLength, so here
                // FileSize, CompressedSize and Method stay 0, 0 and Store. ZipStorer itself reads
                // these from the central directory whatever the access.
                if (archive.Mode != ZipArchiveMode.Update)
                {
                    info.FileSize = entry.Length;
                    info.CompressedSize = entry.CompressedLength;
                    // Method is guessed from the sizes, so a deflated entry that did not shrink
                    // reads as Store. ZipStorer takes the method recorded for the entry.
                    info.Method = entry.CompressedLength == entry.Length ? Compression.Store : Compression.Deflate;
                }
                result.Add(info);
            }
            return result;
        }

        public bool ExtractFile(ZipFileEntry entry, Stream destination)
        {
            if (!destination.CanWrite)
                throw new InvalidOperationException("Stream cannot be written");
            var found = archive.GetEntry(entry.FilenameInZip);
            if (found == null)
                return false;
            using (var source = found.Open())
            {
                source.CopyTo(destination);
            }
            return true;
        }

        public void AddStream(Compression method, string filenameInZip, Stream source, DateTime modTime, string comment)
        {
            if (access == FileAccess.Read)
                throw new InvalidOperationException("Writing is not allowed");
            var level = method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
            var entry = archive.CreateEntry(filenameInZip.Replace('\\', '/'), level);
            entry.LastWriteTime = modTime;
            if (!string.IsNullOrEmpty(comment))
                entry.Comment = comment;
            using (var target = entry.Open())
            {
                source.CopyTo(target);
            }
        }

        /// <summary>
        /// Removes the given entries; the zip must have been opened with FileAccess.ReadWrite.
        /// </summary>
        public static bool RemoveEntries(ref ZipStorer zip, List<ZipFileEntry> zfes)
        {
            if (zip.access != FileAccess.ReadWrite)
                throw new InvalidOperationException("Writing is not allowed");
            foreach (var zfe in zfes)
            {
                zip.archive.GetEntry(zfe.FilenameInZip)?.Delete();
            }
            return true;
        }

        public void Close()
        {
            archive.Dispose();
            stream.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
