/*
 * Creates, finds and deletes Windows .lnk shortcuts through a Windows Script Host COM object,
 * created from its class ID and cast to WshShell. Lookups and deletions read each .lnk directly in
 * one folder, not its subfolders. They compare the stored target with the given path ignoring
 * case.
 */
using IWshRuntimeLibrary;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Install.Core.Common
{
    /// <summary>
    /// 快捷方式创建器。
    /// </summary>
    public class ShortcutCreator
    {
        /// <summary>
        /// 创建快捷方式。
        /// </summary>
        /// <param name="directory">欲创建的快捷方式。</param>
        /// <param name="shortcutName">快捷方式的名称。</param>
        /// <param name="targetPath">快捷方式的目标路径。</param>
        /// <param name="description">快捷方式的描述，具体描述的呈现方式与操作系统有关。</param>
        /// <param name="iconLocation">快捷方式图标位置，格式为"程序位置, 图标序列号"。例如：System.Environment.SystemDirectory + "\\''shell32.dll,165"。</param>
        public static void CreateShortcut(string directory, string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            // The folder is created when missing, so a shortcut can be placed where no folder
            // exists yet.
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            // ".lnk" is appended to the name, e.g. "Tool" becomes "Tool.lnk"; an existing link of
            // that name is overwritten by Save.
            string shortcutPath = Path.Combine(directory, string.Format("{0}.lnk", shortcutName));
            WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetPath;
            // The working directory is the target's folder, so a target "dir\tool.exe" starts in
            // "dir".
            shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);//设置起始位置
            shortcut.WindowStyle = 1;//设置运行窗口样式为：正常窗口
            shortcut.Description = description;
            // Without an icon location the target file itself supplies the icon.
            shortcut.IconLocation = string.IsNullOrWhiteSpace(iconLocation) ? targetPath : iconLocation;//设置图标路径
            shortcut.Save();
        }

        /// <summary>
        /// Deletes every matching shortcut in the folder, not only the first; a missing folder
        /// returns without doing anything.
        /// </summary>
        public static void DelShortcut(string directory, string targetPath)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                return;
            }
            WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            
            string[] links = System.IO.Directory.GetFiles(directory, "*.lnk");
            foreach (var link in links)
            {
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(link);
                // string.Compare with ignoreCase true returns 0 for paths that differ only in
                // letter case.
                if (string.Compare(shortcut.TargetPath, targetPath, true)==0)
                {
                    File.Delete(link);
                }
            }
        }

        /// <summary>
        /// 查找指定目标文件的快捷方式
        /// </summary>
        /// <param name="directory">欲创建的快捷方式父目录。</param>
        /// <param name="targetPath">目标目标文件。</param>
        /// <returns> 符合条件的快捷方式，没找到时返回null。</returns>
        public static string GetShortcut(string directory, string targetPath)
        {
            // Returns the first matching link in Directory.GetFiles order, or null when the folder
            // is missing or nothing matches.
            if (!System.IO.Directory.Exists(directory))
            {
                return null;
            }
            WshShell shell = (WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

            string[] links = System.IO.Directory.GetFiles(directory, "*.lnk");
            foreach (var link in links)
            {
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(link);
                if (string.Compare(shortcut.TargetPath, targetPath, true) == 0)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// 在桌面创建快捷方式。
        /// </summary>
        /// <param name="shortcutName">快捷方式的名称。</param>
        /// <param name="targetPath">快捷方式的目标路径。</param>
        /// <param name="description">快捷方式的描述，具体描述的呈现方式与操作系统有关。</param>
        /// <param name="iconLocation">快捷方式图标位置，格式为"程序位置, 图标序列号"。</param>
        public static void CreateShortcutOnDesktop(string shortcutName, string targetPath,
            string description = null, string iconLocation = null)
        {
            // DesktopDirectory is the current user's physical desktop folder.
            string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            CreateShortcut(desktop, shortcutName, targetPath, description, iconLocation);
        }
    }
}
