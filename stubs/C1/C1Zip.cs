// Stand-in for ComponentOne C1Zip (C1.C1Zip.C1ZipFile): builds the zip through System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        internal string path;
        readonly C1ZipEntryCollection entries;

        public C1ZipFile() { entries = new C1ZipEntryCollection(this); }

        public void Create(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (new ZipArchive(fs, ZipArchiveMode.Create)) { }
            path = fileName;
        }

        public C1ZipEntryCollection Entries { get { return entries; } }

        // Each Add leaves the archive closed on disk, so Close only ends its use.
        public void Close() { path = null; }
    }

    public class C1ZipEntryCollection
    {
        readonly C1ZipFile zip;

        internal C1ZipEntryCollection(C1ZipFile zip) { this.zip = zip; }

        // Each call opens, adds and closes, so the archive on disk is complete after every Add.
        public void Add(string fileName)
        {
            if (zip.path == null) throw new InvalidOperationException("Create the zip file first.");
            string name = fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            using (ZipArchive a = ZipFile.Open(zip.path, ZipArchiveMode.Update))
            {
                ZipArchiveEntry old = a.GetEntry(name);
                if (old != null) old.Delete();
                a.CreateEntryFromFile(fileName, name, CompressionLevel.Optimal);
            }
        }
    }
}
