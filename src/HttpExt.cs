using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace Install.Core.Common
{
    public class HttpExt
    {
        /// <summary>
        /// Reads the whole body in 1024-byte chunks; any exception, including an HTTP error status
        /// raised by GetResponse, is written to the console and turns into a null result.
        /// </summary>
        public static byte[] HttpDownload(string url)
        {
            HttpWebResponse rsp = null;
            try
            {
                MemoryStream ms = new MemoryStream(); //存储目标图片的内存流，最后转为字节返回。

                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                rsp = req.GetResponse() as HttpWebResponse;
                Stream stream = rsp.GetResponseStream();
                byte[] buffer = new byte[1024];
                int len = stream.Read(buffer, 0, buffer.Length);
                while (len > 0)
                {
                    ms.Write(buffer, 0, len);//写入收到的内存流
                    len = stream.Read(buffer, 0, buffer.Length);
                }
                Console.WriteLine();

                ms.Close();
                stream.Close();
                return ms.ToArray();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
            finally
            {
                rsp?.Close();
            }
        }

        /// <summary>
        /// The sidecar decides between resuming and restarting. If it exists and its trimmed first
        /// line equals md5, the bytes already in the temp file are kept. Otherwise the sidecar is
        /// rewritten with md5, and the target and the temp file are deleted before downloading
        /// again.
        /// </summary>
        public static bool BreakpointDownload(string url, string path, string md5, Action<long> totalSizeChanged = null, Action<long> currSizeChanged = null, Action<long> speedChanged = null, Action<int> elapsedTimeSecChanged = null, Action<int> remainingTimeSecChanged = null)
        {
            //MD5 验证
            string md5Path = path + ".md5";
            if (File.Exists(md5Path))
            {
                StreamReader sr = new StreamReader(md5Path, Encoding.UTF8);
                string content = sr.ReadLine();
                content = content?.Trim();
                sr.Close();
                if (md5 == content)
                {
                    var success = BreakpointDownload(url, path, false, totalSizeChanged, currSizeChanged, speedChanged, elapsedTimeSecChanged, remainingTimeSecChanged);
                    // A null or empty md5 skips verification; a mismatch deletes the target, since
                    // the inner call would otherwise treat any existing target as complete on the
                    // next attempt.
                    if (success && !string.IsNullOrEmpty(md5) && !FileMd5Matches(path, md5))
                    {
                        File.Delete(path);
                        success = false;
                    }
                    if (success)
                    {
                        File.Delete(md5Path);
                    }
                    return success;
                }
            }
            StreamWriter stw = new StreamWriter(md5Path, false, Encoding.UTF8);
            stw.WriteLine(md5);
            stw.Flush();
            stw.Close();
            var downloaded = BreakpointDownload(url, path, true, totalSizeChanged, currSizeChanged, speedChanged, elapsedTimeSecChanged, remainingTimeSecChanged);
            if (downloaded && !string.IsNullOrEmpty(md5) && !FileMd5Matches(path, md5))
            {
                File.Delete(path);
                return false;
            }
            return downloaded;
        }

        private static bool FileMd5Matches(string path, string md5)
        {
            using (MD5 hasher = MD5.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                // The hash is rendered as uppercase hex without dashes and compared ignoring case,
                // so an expected value in either case matches.
                string actual = BitConverter.ToString(hasher.ComputeHash(fs)).Replace("-", "");
                return string.Equals(actual, md5.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// With isRedownload false an existing target counts as done and nothing is fetched; with
        /// true the target and any partial temp file are removed first. Either way the target does
        /// not exist when File.Move runs at the end.
        /// </summary>
        public static bool BreakpointDownload(string url, string path, bool isRedownload = false, Action<long> totalSizeChanged = null, Action<long> currSizeChanged = null, Action<long> speedChanged = null, Action<int> elapsedTimeSecChanged = null, Action<int> remainingTimeSecChanged = null)
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // The separator is only appended for a non-empty folder, so a bare file name puts
                // the temp file in the current directory.
                dir += "\\";
            }
            var tempPath = dir + Path.GetFileName(path) + ".temp";
            if (isRedownload)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            else
            {
                if (File.Exists(path)) return true;
            }
            FileStream tempfile = null;
            HttpWebResponse rsp = null;
            try
            {
                HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                // Append mode opens or creates the temp file with its position at the end, so its
                // Length is the count of bytes already on disk and new data follows them.
                tempfile = new FileStream(tempPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                req.AddRange(tempfile.Length);//断点续传的核心，设置远程访问文件流的起始位置
                Stopwatch sw = new Stopwatch();
                sw.Start();
                int elapsedTime = 0;
                rsp = req.GetResponse() as HttpWebResponse;
                Stream stream = rsp.GetResponseStream();
                long speed = 0;
                long currSize = 0;
                long currentTotalSize = tempfile.Length;
                // ContentLength counts only the requested remainder, so the bytes on disk are
                // added to get the full size: 400 bytes on disk and a 600-byte response report a
                // total of 1000.
                long totalSize = rsp.ContentLength + currentTotalSize;

                currSizeChanged?.Invoke(currentTotalSize);
                totalSizeChanged?.Invoke(totalSize);

                while (true)
                {
                    byte[] buffer = new byte[1024];
                    int len = stream.Read(buffer, 0, buffer.Length);
                    if (len <= 0)
                    {
                        break;
                    }
                    currentTotalSize += len;
                    currSizeChanged?.Invoke(currentTotalSize);

                    currSize += len;
                    // Timing figures refresh only when the whole-second count changes, and speed
                    // counts only bytes received in this call. For example, 3,000,000 bytes after
                    // 2.0 s give 1,500,000 bytes/s, and 6,000,000 bytes still left give 4 s
                    // remaining.
                    if (elapsedTime != (int)sw.Elapsed.TotalSeconds)
                    {
                        elapsedTime = (int)sw.Elapsed.TotalSeconds;
                        elapsedTimeSecChanged?.Invoke(elapsedTime);
                        speed = (long)(currSize / sw.Elapsed.TotalSeconds);
                        speedChanged?.Invoke(speed);
                        if (speed > 0)
                        {
                            int remainingTimeSec = (int)((totalSize - currentTotalSize) / speed);
                            remainingTimeSecChanged?.Invoke(remainingTimeSec);
                        }
                    }
                    tempfile.Write(buffer, 0, len);
                }
                tempfile.Close();
                stream.Close();
                File.Move(tempPath, path);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                tempfile?.Close();
                rsp?.Close();
            }
        }
    }
}
