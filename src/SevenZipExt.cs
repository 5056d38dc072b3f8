/*
 * Extracts an archive with the SevenZipSharp library, loading 7z.dll from an x64 or x86 folder
 * beside the running executable to match the process bitness.
 */
using System;
using System.IO;

namespace Install.Core.Common
{
    public static class SevenZipExt
    {
        public static void Uncompress(string path_7z, string dstPath)
        {
            //路径很重要
            string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            path = System.IO.Path.GetDirectoryName(path);
            path = System.IO.Path.Combine(path, Environment.Is64BitProcess ? "x64": "x86", "7z.dll");
            SevenZip.SevenZipBase.SetLibraryPath(path);
            // The destination is deleted with all its contents first, so the folder ends up
            // holding only the archive's files.
            if (Directory.Exists(dstPath))
            {
                Directory.Delete(dstPath, true);
            }
            using (SevenZip.SevenZipExtractor ex = new SevenZip.SevenZipExtractor(path_7z))
            {//创建7z解压对象，加载压缩文件
                ex.ExtractArchive(dstPath);//把压缩包解压到那个路径
            }
        }
    }
}
