/*
 * Copies files and directory trees, overwriting existing targets. A failed file copy makes the
 * routine return false instead of throwing, and the caught exception goes into the shared static
 * Error field. That field keeps the last failure until the next one and is not cleared on success.
 */
using System;
using System.Linq;
using System.IO;

namespace Install.Core.Common
{
    public static class CopyExt
    {
        public static Exception Error;   

        /// <summary>
        /// Files of the current folder are copied first, then each subfolder into a same-named
        /// subfolder of destDirName. The first failing file stops the whole walk, so copies made
        /// before it remain. A missing source returns false without setting Error.
        /// </summary>
        public static bool Copy(string sourceDirName, string destDirName)
        {
            if (!Directory.Exists(sourceDirName))
            {
                return false;
            }
            if (!Directory.Exists(destDirName)) Directory.CreateDirectory(destDirName);
            string[] files = Directory.GetFiles(sourceDirName);
            foreach (string fromFileName in files)
            {
                string fileName = Path.GetFileName(fromFileName);
                string toFileName = Path.Combine(destDirName, fileName);
                try
                {
                    File.Copy(fromFileName, toFileName, true);
                }
                catch (Exception e)
                {
                    Error = e;
                    return false;
                }

            }
            string[] dirs = Directory.GetDirectories(sourceDirName);
            foreach (string subdir in dirs)
            {
                string dirName = Path.GetFileName(subdir);
                string copyTo = Path.Combine(destDirName, dirName);
                if (!Copy(subdir, copyTo)) return false;
            }
            return true;
        }

        /// <summary>
        /// A file source is copied to dest as a full file path, e.g. "a\x.dll" to "b\x.dll", not
        /// into a folder; any other source goes through the recursive directory copy.
        /// </summary>
        public static bool CopyFileOrDirectory(string src, string dest)
        {
            if (File.Exists(src))
            {
                try
                {
                    File.Copy(src, dest, true);
                }
                catch (Exception e)
                {
                    Error = e;
                    return false;
                }

                return true;
            }
            return Copy(src, dest);
        }

        /// <summary>
        /// Copies only files of the top folder, skipping subfolders, whose path ends with one of
        /// extnames; the test is case-sensitive, so ".dll" takes "x.dll" but not "x.DLL".
        /// </summary>
        public static bool Copy(string sourceDirName, string destDirName, string[] extnames)
        {
            if (!Directory.Exists(sourceDirName))
            {
                return false;
            }
            if (!Directory.Exists(destDirName)) Directory.CreateDirectory(destDirName);
            string[] files = Directory.GetFiles(sourceDirName);
            foreach (string fromFileName in files)
            {
                if (extnames.Any(ext => fromFileName.EndsWith(ext)))
                {
                    string fileName = Path.GetFileName(fromFileName);
                    string toFileName = Path.Combine(destDirName, fileName);
                    try
                    {
                        File.Copy(fromFileName, toFileName, true);
                    }
                    catch (Exception e)
                    {
                        Error = e;
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
