using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Install.Core.Common.Example
{
    // What a caller of the library does on an update: read the install packs, fetch the newest version info,
    // download and unpack a newer install zip, then list the installs found under the install path.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Windows always has the Run key; Mono's registry starts without it, so the host's part is done here.
            Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run").Close();

            var packs = JsonConvert.DeserializeObject<InstallPackCollection>(File.ReadAllText(args[0]));
            byte[] json = HttpExt.HttpDownload(packs.NewestInstallZipVersionInfoPath);
            var newest = JsonConvert.DeserializeObject<NewestInstallZipVersionInfo>(Encoding.UTF8.GetString(json));
            if (VerExt.VersionCompare(newest.InstallZipVersion, packs.InstallZipVersion) > 0)
            {
                Console.WriteLine("Updating " + packs.InstallZipVersion + " to " + newest.InstallZipVersion);
                HttpExt.BreakpointDownload(newest.InstallZipUrl, packs.DefaultNewestInstallZipPath, true);
                SevenZipExt.Uncompress(packs.DefaultNewestInstallZipPath, packs.DefaultInstallPath);
            }
            foreach (InstallInfo info in InstallInfoHelper.GetInstallInfosFromPath(packs))
            {
                Console.WriteLine($"{info.Name} {info.Version} {info.ExePath} autorun: {info.IsAutoRun}");
            }
        }
    }
}
