// Stand-in for the outside library nav.zipi: reading zip archives, on the framework's
// System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace nav.zipi
{
    public class ZipFile : IDisposable
    {
        private readonly ZipArchive _archive;

        private ZipFile(string path) { _archive = System.IO.Compression.ZipFile.OpenRead(path); }

        public static bool IsZipFile(string path)
        {
            try
            {
                using (var archive = System.IO.Compression.ZipFile.OpenRead(path)) return archive.Entries != null;
            }
            catch (Exception) { return false; }
        }

        public static ZipFile Read(string path) { return new ZipFile(path); }

        public IEnumerable<ZipEntry> Entries { get { return _archive.Entries.Select(e => new ZipEntry(e)).ToList(); } }

        public void Dispose() { _archive.Dispose(); }
    }

    public class ZipEntry
    {
        private readonly ZipArchiveEntry _entry;
        internal ZipEntry(ZipArchiveEntry entry) { _entry = entry; }

        /// <summary>
        /// Folders are the entries whose name ends in a slash.
        /// </summary>
        public bool IsDirectory { get { return _entry.FullName.EndsWith("/") || _entry.FullName.EndsWith("\\"); } }
        public string FileName { get { return _entry.FullName; } }
        public DateTime LastModified { get { return _entry.LastWriteTime.LocalDateTime; } }

        public void Extract(Stream target)
        {
            using (var source = _entry.Open()) source.CopyTo(target);
        }
    }
}
