/*
 * Checks VerExt's part-by-part version comparison and parsing, and what Ver reports for this
 * library's assembly.
 */
using System.IO;
using Xunit;

namespace Install.Core.Common.Tests
{
    public class VerExtTests
    {
        [Fact]
        public void VersionCompareOrdersEachPartNumericallyAndEmptyFirst()
        {
            Assert.Equal(1, VerExt.VersionCompare("2.0.0", "1.9.9"));
            // Parts compare as numbers, so 10 beats 9 where a string comparison would not.
            Assert.Equal(1, VerExt.VersionCompare("1.10.0", "1.9.0"));
            Assert.Equal(-1, VerExt.VersionCompare("1.1.9", "1.1.10"));
            Assert.Equal(0, VerExt.VersionCompare("1.2.3", "1.2.3"));
            Assert.Equal(-1, VerExt.VersionCompare("", "0.0.0"));
            // When the shared parts are equal, the version with fewer parts is the lower one.
            Assert.Equal(-1, VerExt.VersionCompare("1.0", "1.0.1"));
            Assert.Equal(new[] { 1, 10, 0 }, VerExt.String2Version("1.10.0"));
        }

        [Fact]
        public void VerReadsProductVersionAndBuildDateOfAnAssembly()
        {
            var ver = new Ver { SrcType = typeof(VerExt) };
            // The date part of ToString comes from the assembly file's last write time, formatted
            // yyyyMMdd.
            string date = File.GetLastWriteTime(typeof(VerExt).Assembly.Location).ToString("yyyyMMdd");

            Assert.Equal("Install.Core.Common", ver.Product);
            // V is the product version with a leading "v".
            Assert.Equal("v1.0.0", ver.V);
            Assert.Equal("Install.Core.Common v1.0.0 at " + date, ver.ToString());
        }
    }
}
