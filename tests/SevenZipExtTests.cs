/*
 * Unpacks a sample 7z archive over a folder that already holds a file, through
 * SevenZipExt.Uncompress.
 */
using System;
using System.IO;
using Xunit;

namespace Install.Core.Common.Tests
{
    public class SevenZipExtTests
    {
        [Fact]
        public void UncompressReplacesTheTargetFolderWithTheArchive()
        {
            string target = Path.Combine(Path.GetTempPath(), "7z-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "old.txt"), "old");
            try
            {
                // sample.7z is read from a data folder beside the test binaries.
                SevenZipExt.Uncompress(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.7z"), target);

                Assert.Equal("hello from 7z\n", File.ReadAllText(Path.Combine(target, "sub", "file.txt")));
                // The old file is expected to be gone, so Uncompress replaces the target instead
                // of merging into it.
                Assert.False(File.Exists(Path.Combine(target, "old.txt")));
            }
            finally
            {
                Directory.Delete(target, true);
            }
        }
    }
}
