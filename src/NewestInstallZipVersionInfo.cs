/*
 * Pairs the newest package version with its URL; InstallZipName strips folder and extension, e.g.
 * "files/setup.7z" gives "setup", and is null when the URL is empty.
 */
namespace Install.Core.Common
{
    public class NewestInstallZipVersionInfo
    {
        public string InstallZipVersion { get; set; }

        public string InstallZipUrl { get; set; }

        public string InstallZipName
        {
            get { return string.IsNullOrEmpty(InstallZipUrl) ? null : System.IO.Path.GetFileNameWithoutExtension(InstallZipUrl); }
        }
    }
}
