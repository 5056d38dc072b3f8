/*
 * Groups the packs of one install package with its version and paths; Items starts as an empty
 * list, so a new collection can be enumerated at once.
 */
using System.Collections.Generic;

namespace Install.Core.Common
{
    public class InstallPackCollection
    {
        public List<InstallPack> Items { get; set; } = new List<InstallPack>();

        public string InstallZipVersion { get; set; }

        public string NewestInstallZipVersionInfoPath { get; set; }

        public string DefaultNewestInstallZipPath { get; set; }

        public string DefaultInstallPath { get; set; }

    }
}
