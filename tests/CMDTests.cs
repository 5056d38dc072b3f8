/*
 * Runs real processes through /bin/sh and checks what CMD.RunExe hands back or leaves behind. The
 * first test checks that standard output and standard error come back apart, then floods standard
 * error to show that a full pipe does not hang the call. The second test shows that the
 * single-argument overload starts a script in the script's own folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Install.Core.Common.Tests
{
    public class CMDTests
    {
        [Fact]
        public async Task RunExeReadsOutputAndErrorApart()
        {
            CMD.RunExe("/bin/sh", "-c \"echo out; echo err 1>&2\"", out string output, out string error);

            Assert.Equal("out\n", output);
            Assert.Equal("err\n", error);

            // The child writes 100000 bytes to standard error before it writes anything to
            // standard output; if RunExe read standard output to its end first, the child would
            // block on the full error pipe and the call would never return.
            var flood = Task.Run(() =>
            {
                CMD.RunExe("/bin/sh", "-c \"head -c 100000 /dev/zero 1>&2; echo out\"", out string floodOutput, out string floodError);
                // Output and error length are folded into one string so one assert checks both:
                // "out\n" plus 100000 gives "out\n100000".
                return floodOutput + floodError.Length;
            });
            // Racing a 30 second delay turns a hang into a failed assert instead of a stalled test
            // run.
            Assert.Same(flood, await Task.WhenAny(flood, Task.Delay(TimeSpan.FromSeconds(30))));
            Assert.Equal("out\n100000", await flood);
        }

        [Fact]
        public void RunExeStartsAProgramInItsOwnFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cmd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "start.sh");
            // The script writes pwd to a relative file, so it lands in the working directory;
            // renaming it afterwards makes started.txt appear only once it is complete.
            File.WriteAllText(script, "#!/bin/sh\npwd > started.tmp && mv started.tmp started.txt\n");
            CMD.RunExe("/bin/chmod", "+x " + script, out _, out _);
            try
            {
                // The test polls for the result afterwards instead of relying on this call to wait
                // for the script.
                CMD.RunExe(script);

                string started = Path.Combine(dir, "started.txt");
                // Waits at most 100 × 50 ms = 5 seconds.
                for (int i = 0; i < 100 && !File.Exists(started); i++) Thread.Sleep(50);
                Assert.Equal(dir + "\n", File.ReadAllText(started));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
