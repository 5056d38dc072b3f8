/*
 * Starts external programs in two ways. One is a hidden, redirected run that blocks until exit and
 * hands back all stdout and stderr text. The other is a shell launch, started in the program's own
 * folder, that returns at once without waiting.
 */
using System.Diagnostics;
using System.IO;

namespace Install.Core.Common
{
    public static class CMD 
    {
        public static void RunExe(string exePath, string arguments, out string output, out string error)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = exePath; 
                process.StartInfo.Arguments = arguments;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                // Stderr is drained asynchronously while stdout is read synchronously; reading
                // them one after the other can hang if the child fills the stderr pipe while this
                // side waits on stdout.
                var errorRead = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd();
                error = errorRead.Result;
                process.WaitForExit();
                process.Close();
            }
        }

        public static void RunExe(string exePath)
        {
            Process process = new Process();
            process.StartInfo.FileName = exePath;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(exePath);
            process.Start();
        }
    }
}
