/*
 * Describes one installed application. The stored properties hold its folder, executable file
 * name, display name, version and flags. The JsonIgnore properties derive paths and the registry
 * name from them on each read.
 */
using System;

namespace Install.Core.Common
{
    public class InstallInfo
    {
        public string InstallPath { get; set; }

        public string Exe { get; set; }

        public string Name { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string KeyName
        {
            // Dots become underscores: Exe "my.tool.exe" gives ProcessName "my.tool" and KeyName
            // "my_tool".
            get { return ProcessName.Replace('.', '_'); }
        }

        public bool IsAutoRun { get; set; }

        public string Version { get; set; }

        public string NewestVersion { get; set; }

        public bool NeedToUpdate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ProcessName
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Exe); }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string ShortcutPath
        {
            get { return InstallPath + "\\" + Name + ".lnk"; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string ExePath
        {
            get { return InstallPath + "\\" + Exe; }
        }
    }
}
