/*
 * Keeps a record of installed applications in the current user's registry and manages their
 * Windows autorun entries. Each application has a subkey named by InstallInfo.KeyName holding
 * Name, ExePath, InstallPath and Version. GetInstallInfos rebuilds InstallInfo objects from those
 * subkeys, while GetInstallInfosFromPath finds installs on disk under a collection's default
 * folder and writes their subkeys. Autorun is a value named KeyName in the current user's Run key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace Install.Core.Common
{
    public static class InstallInfoHelper
    {
        /// <summary>
        /// Returns an empty list when the parent key is absent. Subkeys lacking any of the three
        /// string values, or whose executable no longer exists, are skipped, not removed.
        /// </summary>
        public static List<InstallInfo> GetInstallInfos()
        {
            List<InstallInfo> installItems = new List<InstallInfo>();
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey fly = currentUser.OpenSubKey("Software\\SolteTra");
            if (fly == null)
            {
                return installItems;
            }
            string[] processNames = fly.GetSubKeyNames();
            for (int i = 0; i < processNames.Count(); i++)
            {
                string processName = processNames[i];
                RegistryKey item = fly.OpenSubKey(processName);
                string exePath = item.GetValue("ExePath") as string;
                string installPath = item.GetValue("InstallPath") as string;
                string name = item.GetValue("Name") as string;
                item.Close();
                if (exePath == null || installPath == null || name == null)
                {
                    continue;
                }
                // SetInstallInfo stores ExePath as a full path; Path.Combine returns a rooted
                // second argument unchanged, so such a value resolves directly.
                string path = System.IO.Path.Combine(installPath, exePath);
                if (!System.IO.File.Exists(path))
                {
                    continue;
                }
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(path);
                string versionStr =
                    $"{version.FileMajorPart}.{version.FileMinorPart}.{version.FileBuildPart}.{version.FilePrivatePart}";
                InstallInfo installItem = new InstallInfo
                {
                    InstallPath = installPath,
                    Exe = System.IO.Path.GetFileName(exePath),
                    Name = name,
                    Version = versionStr,
                };
                installItem.IsAutoRun = CheckAutoRun(installItem);
                installItems.Add(installItem);
            }
            fly.Close();
            return installItems;
        }

        public static List<InstallInfo> GetInstallInfosFromPath(InstallPackCollection installPackCollection)
        {
            List<InstallInfo> installItems = new List<InstallInfo>();
            var path = installPackCollection.DefaultInstallPath;
            if (!System.IO.Directory.Exists(path)) return installItems;
            foreach (var installPack in installPackCollection.Items)
            {
                // Each pack is looked up in a folder named after its process name:
                // DefaultInstallPath "D:\Apps" with Exe "tool.exe" checks "D:\Apps\tool\tool.exe",
                // and packs without that file are skipped.
                string installPath = path + "\\" + installPack.ProcessName;
                string exe = installPath + "\\" + installPack.Exe;
                if (!System.IO.File.Exists(exe)) continue;

                FileVersionInfo version = FileVersionInfo.GetVersionInfo(exe);
                string versionStr =
                    $"{version.FileMajorPart}.{version.FileMinorPart}.{version.FileBuildPart}.{version.FilePrivatePart}";
                InstallInfo installItem = new InstallInfo
                {
                    InstallPath = installPath,
                    Exe = System.IO.Path.GetFileName(installPack.Exe),
                    Name = installPack.Name,
                    Version = versionStr,
                };
                installItem.IsAutoRun = CheckAutoRun(installItem);
                // Every install found on disk is written to the registry, so a later
                // GetInstallInfos call lists it too.
                SetInstallInfo(installItem);
                installItems.Add(installItem);
            }
            return installItems;
        }

        /// <summary>
        /// Opens the subkey for writing, creating it when missing, and overwrites all four values;
        /// every path that does not throw returns true.
        /// </summary>
        public static bool SetInstallInfo(InstallInfo item)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey fly = currentUser.OpenSubKey("Software\\SolteTra\\" + item.KeyName, true);
            if (fly == null)
            {
                fly = currentUser.CreateSubKey("Software\\SolteTra\\" + item.KeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            fly.SetValue("Name", item.Name);
            fly.SetValue("ExePath", item.ExePath);
            fly.SetValue("InstallPath", item.InstallPath);
            fly.SetValue("Version", item.Version);
            fly.Close();
            return true;
        }

        public static void RemoveInstallInfo(InstallInfo item)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            // Passing false makes a missing subkey a no-op instead of an exception.
            currentUser.DeleteSubKey("Software\\SolteTra\\" + item.KeyName, false);
        }

        public static void SetAutoRun(InstallInfo item)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey reg = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            // The Run entry points at the shortcut, InstallPath\Name.lnk, not at the executable.
            reg.SetValue(item.KeyName, item.ShortcutPath);
            reg.Close();
        }

        public static bool CheckAutoRun(InstallInfo item)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey reg = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            object itemInfo = reg.GetValue(item.KeyName);
            reg.Close();
            // Only a non-empty string value counts as autorun; a missing value or one of another
            // type gives false.
            if (string.IsNullOrEmpty(itemInfo as string)) return false;
            return true;
        }

        public static void RemoveAutoRun(InstallInfo item)
        {
            RegistryKey currentUser = Registry.CurrentUser;
            RegistryKey reg = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            // A missing value is ignored because throwOnMissingValue is false.
            reg.DeleteValue(item.KeyName, false);
            reg.Close();
        }
    }
}
