// Stand-in for SevenZipSharp, which no registry here serves: only the members SevenZipExt calls.
// The unpacking is handed on to SharpCompress, so no native 7z library is loaded.
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Archives.SevenZip;
using SharpCompress.Common;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        // SharpCompress reads 7z archives itself; the path of the native library is not needed.
        public static void SetLibraryPath(string libraryPath)
        {
        }
    }

    public sealed class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private readonly SevenZipArchive archive;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = SevenZipArchive.Open(archiveFullName);
        }

        // Unpacks every entry, with its folders, into directory, creating it.
        public void ExtractArchive(string directory)
        {
            Directory.CreateDirectory(directory);
            foreach (SevenZipArchiveEntry entry in archive.Entries)
            {
                if (entry.IsDirectory)
                {
                    Directory.CreateDirectory(Path.Combine(directory, entry.Key));
                }
                else
                {
                    entry.WriteToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
                }
            }
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
