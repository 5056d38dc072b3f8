/*
 * Tests InstallInfoHelper against the current user's registry hive and real files under a temp
 * folder. Install copies this library's own assembly as a fake exe, so each install has a real
 * file with version information. The tests record, list and remove installs, find packs under the
 * install path and toggle autorun. Dispose deletes only the registry keys that were missing before
 * the test, so the hive is left as it was.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace Install.Core.Common.Tests
{
    public class InstallInfoHelperTests : IDisposable
    {
        private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private readonly string root = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initialisers run before the constructor creates the Run key, so this records which
        /// keys were missing beforehand.
        /// </summary>
        private readonly string[] created = { FirstMissing(RunKey), FirstMissing("Software\\SolteTra") };

        // Windows always has the Run key; Mono's registry starts without it, so the host's part is done here.
        public InstallInfoHelperTests()
        {
            Registry.CurrentUser.CreateSubKey(RunKey).Close();
        }

        public void Dispose()
        {
            // A null entry means the path already existed and is left alone; passing false keeps
            // DeleteSubKeyTree from throwing if a key is already gone.
            foreach (string key in created.Where(k => k != null)) Registry.CurrentUser.DeleteSubKeyTree(key, false);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        // The outermost key of path that is missing: the test deletes it again to leave the registry as it was.
        private static string FirstMissing(string path)
        {
            // For "Software\\Microsoft\\Windows\\CurrentVersion\\Run" it opens "Software", then
            // "Software\\Microsoft" and so on, returning the first prefix that is missing, or null
            // when the whole path exists.
            string[] parts = path.Split('\\');
            for (int i = 1; i <= parts.Length; i++)
            {
                string key = string.Join("\\", parts, 0, i);
                using (RegistryKey found = Registry.CurrentUser.OpenSubKey(key))
                {
                    if (found == null) return key;
                }
            }
            return null;
        }

        private InstallInfo Install(string name, string exe)
        {
            // The folder is named after the exe without its extension: "Recorded.App.exe" gives
            // root/Recorded.App.
            string installPath = Path.Combine(root, Path.GetFileNameWithoutExtension(exe));
            Directory.CreateDirectory(installPath);
            File.Copy(typeof(InstallInfo).Assembly.Location, Path.Combine(installPath, exe));
            return new InstallInfo { Name = name, Exe = exe, InstallPath = installPath, Version = "0.0.0.1" };
        }

        private static InstallInfo Recorded(InstallInfo item)
        {
            // Gives null when the key is not listed, and throws if it is listed twice.
            return InstallInfoHelper.GetInstallInfos().SingleOrDefault(i => i.KeyName == item.KeyName);
        }

        [Fact]
        public void RecordsListsAndRemovesInstallsAndSkipsMissingExes()
        {
            InstallInfo item = Install("Recorded", "Recorded.App.exe");
            // No folder or exe is created for this item, so it is recorded but must not be listed.
            var gone = new InstallInfo { Name = "Gone", Exe = "Gone.exe", InstallPath = Path.Combine(root, "Gone"), Version = "0.0.0.1" };
            try
            {
                Assert.True(InstallInfoHelper.SetInstallInfo(item));
                InstallInfoHelper.SetInstallInfo(gone);

                InstallInfo found = Recorded(item);
                Assert.Equal(new[] { "Recorded", "Recorded.App.exe", item.InstallPath, "1.0.0.0" },
                    new[] { found.Name, found.Exe, found.InstallPath, found.Version });
                Assert.Null(Recorded(gone));

                InstallInfoHelper.RemoveInstallInfo(item);
                Assert.Null(Recorded(item));
            }
            finally
            {
                // Removing again in finally keeps a failed assert from leaving entries behind; the
                // test expects a second removal not to throw.
                InstallInfoHelper.RemoveInstallInfo(item);
                InstallInfoHelper.RemoveInstallInfo(gone);
            }
        }

        [Fact]
        public void FindsAndRecordsOnlyPacksInstalledUnderTheInstallPath()
        {
            InstallInfo item = Install("Found", "Found.App.exe");
            // A JSON round trip of an anonymous object builds the collection, setting only the
            // install path and two items.
            var packs = JsonConvert.DeserializeObject<InstallPackCollection>(JsonConvert.SerializeObject(new
            {
                DefaultInstallPath = root,
                Items = new[] { new { Exe = "Found.App.exe", Name = "Found" }, new { Exe = "Missing.exe", Name = "Missing" } },
            }));
            try
            {
                // Missing.exe has no file under root, so exactly one install is expected to be
                // found.
                InstallInfo found = InstallInfoHelper.GetInstallInfosFromPath(packs).Single();

                Assert.Equal("Found", found.Name);
                Assert.Equal("1.0.0.0", found.Version);
                // Finding the install is expected to record it in the registry as well.
                Assert.Equal("Found", Recorded(item).Name);
            }
            finally
            {
                InstallInfoHelper.RemoveInstallInfo(item);
            }
        }

        [Fact]
        public void SetsChecksAndRemovesAutoRun()
        {
            InstallInfo item = Install("Auto", "Auto.App.exe");
            try
            {
                InstallInfoHelper.SetInstallInfo(item);
                InstallInfoHelper.SetAutoRun(item);

                Assert.True(InstallInfoHelper.CheckAutoRun(item));
                using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
                {
                    // The Run value is named by the item's KeyName and holds its ShortcutPath.
                    Assert.Equal(item.ShortcutPath, run.GetValue(item.KeyName));
                }
                Assert.True(Recorded(item).IsAutoRun);

                InstallInfoHelper.RemoveAutoRun(item);
                Assert.False(InstallInfoHelper.CheckAutoRun(item));
                // The listing must reflect autorun being removed, not just the Run key.
                Assert.False(Recorded(item).IsAutoRun);
            }
            finally
            {
                InstallInfoHelper.RemoveAutoRun(item);
                InstallInfoHelper.RemoveInstallInfo(item);
            }
        }
    }
}
