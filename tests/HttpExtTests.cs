/*
 * An in-process HttpListener on a free loopback port plays the update server, serving one fixed
 * body and honouring open-ended Range requests. The tests run HttpExt.HttpDownload and
 * HttpExt.BreakpointDownload against it: a fresh download, a resume from a partial .temp file, an
 * MD5 mismatch, and recovery after a request to a port where nothing listens. The server thread
 * records the last Range header in a field so that the tests can check what was asked for.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xunit;

namespace Install.Core.Common.Tests
{
    // Stands in for the update server: serves Body and honours "Range: bytes=N-" with 206 and the rest.
    public class HttpExtTests : IDisposable
    {
        /// <summary>
        /// 5000 varied bytes, so a body written at a wrong offset differs from Body when compared.
        /// </summary>
        private static readonly byte[] Body = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
        /// <summary>
        /// Uppercase hex with the dashes removed, the form in which the expected MD5 is passed to
        /// BreakpointDownload.
        /// </summary>
        private static readonly string BodyMd5 = BitConverter.ToString(MD5.Create().ComputeHash(Body)).Replace("-", "");

        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "http-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Written by the server thread and read by the tests; it is null when the request had no
        /// Range header.
        /// </summary>
        private string range;

        public HttpExtTests()
        {
            // FreePort binds to port 0 so the OS picks an unused port, then frees it for the
            // listener to take.
            url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            // Serve blocks in GetContext on a pool thread; Close in Dispose makes GetContext
            // throw, which ends the loop through the catch.
            Task.Run(Serve);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(dir, true);
        }

        private static int FreePort()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                range = context.Request.Headers["Range"];
                // Parses only the open-ended form: "bytes=1200-" gives from = 1200.
                int from = range == null ? 0 : int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
                if (range != null)
                {
                    context.Response.StatusCode = 206;
                    // For from = 1200 this gives "bytes 1200-4999/5000".
                    context.Response.AddHeader("Content-Range", $"bytes {from}-{Body.Length - 1}/{Body.Length}");
                }
                // 5000 − 1200 = 3800 bytes are sent on a resume.
                context.Response.ContentLength64 = Body.Length - from;
                context.Response.OutputStream.Write(Body, from, Body.Length - from);
                context.Response.Close();
            }
        }

        [Fact]
        public void HttpDownloadReturnsTheBodyOrNullWhereNothingListens()
        {
            Assert.Equal(Body, HttpExt.HttpDownload(url + "file.bin"));
            // A port freshly released with nothing listening: HttpDownload is expected to return
            // null here instead of throwing.
            Assert.Null(HttpExt.HttpDownload("http://127.0.0.1:" + FreePort() + "/file.bin"));
        }

        [Fact]
        public void BreakpointDownloadSavesAFreshFileAndReportsItsSize()
        {
            string path = Path.Combine(dir, "file.bin");
            long total = 0;

            // The callback is expected to receive the full size, 5000.
            Assert.True(HttpExt.BreakpointDownload(url + "file.bin", path, BodyMd5, size => total = size));

            Assert.Equal(Body, File.ReadAllBytes(path));
            Assert.Equal(Body.Length, total);
            // The .temp file must be gone once the download has finished.
            Assert.False(File.Exists(path + ".temp"));
        }

        [Fact]
        public void BreakpointDownloadResumesFromThePartialTempFile()
        {
            string path = Path.Combine(dir, "file.bin");
            // Leaves a 1200-byte partial download and a .md5 file that holds the expected hash.
            File.WriteAllBytes(path + ".temp", Body.Take(1200).ToArray());
            File.WriteAllText(path + ".md5", BodyMd5 + Environment.NewLine);

            Assert.True(HttpExt.BreakpointDownload(url + "file.bin", path, BodyMd5));

            // Proves the download resumed at the partial file's length instead of starting again.
            Assert.Equal("bytes=1200-", range);
            Assert.Equal(Body, File.ReadAllBytes(path));
            Assert.False(File.Exists(path + ".md5"));
        }

        [Fact]
        public void BreakpointDownloadDeletesAFileWithAWrongMd5()
        {
            string path = Path.Combine(dir, "file.bin");

            // A hash that Body's MD5 is not expected to match; the call must return false and not
            // keep the file.
            Assert.False(HttpExt.BreakpointDownload(url + "file.bin", path, new string('0', 32)));

            Assert.False(File.Exists(path));
        }

        [Fact]
        public void BreakpointDownloadGetsPastAnEmptyMd5FileAndAFailedRequest()
        {
            string path = Path.Combine(dir, "file.bin");
            File.WriteAllText(path + ".md5", "");

            // Unlike HttpDownload, BreakpointDownload lets the connection error escape as a
            // WebException.
            Assert.Throws<WebException>(() => HttpExt.BreakpointDownload("http://127.0.0.1:" + FreePort() + "/file.bin", path, BodyMd5));
            // FileMode.Open fails unless the failed call left a .temp file behind, and
            // FileShare.None fails while a handle to it is still open.
            new FileStream(path + ".temp", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

            Assert.True(HttpExt.BreakpointDownload(url + "file.bin", path, BodyMd5));
            Assert.Equal(Body, File.ReadAllBytes(path));
        }
    }
}
