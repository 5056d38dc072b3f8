/*
 * Exercises CopyExt on a throwaway folder tree under the temp path. Copy is checked with and
 * without an extension filter and with a missing source, and CopyFileOrDirectory is checked on a
 * single file and on a target whose folder does not exist.
 */
using System;
using System.IO;
using Xunit;

namespace Install.Core.Common.Tests
{
    public class CopyExtTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own root, and Dispose
        /// deletes it afterwards.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "copyext-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Delete throws if root is absent, so each test must create it.
            Directory.Delete(root, true);
        }

        [Fact]
        public void CopiesTreeOnlyMatchingExtensionsAndRefusesMissingSource()
        {
            string src = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.dll"), "a");
            File.WriteAllText(Path.Combine(src, "b.txt"), "b");
            File.WriteAllText(Path.Combine(src, "sub", "c.dll"), "c");

            // Without a filter the whole tree is copied, subfolders and non-.dll files included.
            Assert.True(CopyExt.Copy(src, Path.Combine(root, "all")));
            Assert.Equal("c", File.ReadAllText(Path.Combine(root, "all", "sub", "c.dll")));
            Assert.True(File.Exists(Path.Combine(root, "all", "b.txt")));

            Assert.True(CopyExt.Copy(src, Path.Combine(root, "dll"), new[] { ".dll" }));
            // GetFiles lists only the top level, so this proves b.txt was skipped but says nothing
            // about sub/c.dll.
            Assert.Equal(new[] { Path.Combine(root, "dll", "a.dll") }, Directory.GetFiles(Path.Combine(root, "dll")));

            // A missing source gives false, and the target folder must not be created.
            Assert.False(CopyExt.Copy(Path.Combine(root, "missing"), Path.Combine(root, "none")));
            Assert.False(Directory.Exists(Path.Combine(root, "none")));
        }

        [Fact]
        public void CopyFileOrDirectoryCopiesAFileAndKeepsTheError()
        {
            Directory.CreateDirectory(root);
            string file = Path.Combine(root, "f.txt");
            File.WriteAllText(file, "f");

            Assert.True(CopyExt.CopyFileOrDirectory(file, Path.Combine(root, "g.txt")));
            Assert.Equal("f", File.ReadAllText(Path.Combine(root, "g.txt")));

            // The copy fails because the target's folder does not exist; the failure is reported
            // by returning false, with the error kept in the static CopyExt.Error rather than
            // thrown.
            Assert.False(CopyExt.CopyFileOrDirectory(file, Path.Combine(root, "missing", "g.txt")));
            Assert.NotNull(CopyExt.Error);
        }
    }
}
