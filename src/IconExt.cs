/*
 * Extracts the first icon of an executable at 256×256 through PrivateExtractIcons. SaveIcon writes
 * it as "<exe name>.png" into a folder, while GetIcon returns it as a WPF BitmapSource via
 * BitmapExt. Both first call with null buffers to learn whether the file holds any icon, then
 * request exactly one.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Install.Core.Common
{
    public static class IconExt
    {
        [DllImport("User32.dll", EntryPoint = "PrivateExtractIcons")]
        public static extern int PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, IntPtr[] phicon, int[] piconid, int nIcons, int flags);

        [DllImport("User32.dll", EntryPoint = "DestroyIcon")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// An existing PNG with that name counts as success and is not regenerated; e.g.
        /// "dir\tool.exe" with outFolder "icons" checks "icons\tool.png". Returns false when no
        /// icon can be extracted.
        /// </summary>
        public static bool SaveIcon(string exePath, string outFolder)
        {
            if (!System.IO.Directory.Exists(outFolder)) System.IO.Directory.CreateDirectory(outFolder);
            string name = System.IO.Path.GetFileNameWithoutExtension(exePath);
            string path = outFolder + "\\" + name + ".png";
            if (System.IO.File.Exists(path)) return true;

            int iconCount = PrivateExtractIcons(exePath, 0, 0, 0, null, null, 0, 0);
            if (iconCount <= 0) return false;
            // Only the first icon is requested whatever the reported count, so each array has one
            // slot.
            iconCount = 1;
            IntPtr[] icons = new IntPtr[iconCount];
            int[] ids = new int[iconCount];
            int count = PrivateExtractIcons(exePath, 0, 256, 256, icons, ids, iconCount, 0);
            if (count != iconCount) return false;
            if (icons[0] == IntPtr.Zero) return false;
            try
            {
                using (Icon icon = Icon.FromHandle(icons[0]))
                {
                    using (Bitmap bmp = icon.ToBitmap())
                    {
                        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
            }
            finally
            {
                // The handle is destroyed in finally, so it is released even when saving the PNG
                // throws.
                DestroyIcon(icons[0]);
            }
            return true;
        }

        /// <summary>
        /// Returns null when the file has no icon or extraction does not yield exactly one non-zero
        /// handle.
        /// </summary>
        public static BitmapSource GetIcon(string exePath)
        {
            int iconCount = PrivateExtractIcons(exePath, 0, 0, 0, null, null, 0, 0);
            if (iconCount <= 0) return null;
            iconCount = 1;
            IntPtr[] icons = new IntPtr[iconCount];
            int[] ids = new int[iconCount];
            int count = PrivateExtractIcons(exePath, 0, 256, 256, icons, ids, iconCount, 0);
            if (count != iconCount) return null;
            if (icons[0] == IntPtr.Zero) return null;
            using (Icon icon = Icon.FromHandle(icons[0]))
            {
                using (Bitmap bmp = icon.ToBitmap())
                {
                    var bit = bmp.CreateBitmapSource();
                    DestroyIcon(icons[0]);
                    return bit;
                }
            }
        }
    }
}
