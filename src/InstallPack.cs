/*
 * Describes one application inside an install package and is serialized to JSON except for
 * ProcessName. ProcessName is the executable name without extension, e.g. "tool.exe" gives "tool",
 * and names the install subfolder.
 */
using System.Collections.Generic;

namespace Install.Core.Common
{
    public class InstallPack
    {
        public string PackPath { get; set; }

        public string Exe { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string ProcessName
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Exe); }
        }

        public string Name { get; set; }

        public bool IsAutoRun { get; set; }

        public bool IsDefaultSelected { get; set; }

        public List<string> Others { get; set; }

        public string UpdateScript { get; set; }

        public string ScriptTypeFullName { get; set; }

        public string Version { get; set; }
    }
}
