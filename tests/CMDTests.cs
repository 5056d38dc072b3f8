using Xunit;

namespace Install.Core.Common.Tests
{
    public class CMDTests
    {
        [Fact]
        public void RunExeReadsOutputAndErrorApart()
        {
            CMD.RunExe("/bin/sh", "-c \"echo out; echo err 1>&2\"", out string output, out string error);

            Assert.Equal("out\n", output);
            Assert.Equal("err\n", error);
        }
    }
}
