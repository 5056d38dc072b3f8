/*
 * Converts System.Drawing bitmaps into WPF images in two ways. One passes a GDI bitmap handle and
 * yields a BitmapSource. The other encodes the bitmap as BMP bytes and loads them into a
 * BitmapImage. The extension methods only wrap these two routines, so callers can write
 * bmp.CreateBitmapSource() or bmp.CreateBitmapImage().
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Install.Core.Common
{
    public static class BitmapExt 
    {
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// Convert Bitmap To BitmapSource
        /// </summary>
        /// <param name="m_Bitmap">需要转存的Bitmap数据</param>
        /// <returns>返回BitmapSource</returns>
        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap m_Bitmap)
        {
            // GetHbitmap allocates a GDI bitmap handle that the caller owns; DeleteObject releases
            // it once the BitmapSource is built, and without that each call would leak one GDI
            // object.
            IntPtr _curbit = m_Bitmap.GetHbitmap();
            BitmapSource _imgsource = Imaging.CreateBitmapSourceFromHBitmap(_curbit, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(_curbit);
            return _imgsource;
        }

        public static BitmapSource CreateBitmapSource(this Bitmap bmp)
        {
            return CreateBitmapSourceFromBitmap(bmp);
        }

        public static void ToBitmapImage(this Bitmap bmp, BitmapImage bitmapImage)
        {
            //WPF的ImageSource值为动态绑定的BitmapImage值
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);

            // The target must be an uninitialized BitmapImage, as CreateBitmapImage supplies,
            // because StreamSource only takes effect when set between BeginInit and EndInit.
            bitmapImage.BeginInit();
            // ToArray gives the second stream its own buffer, so the first stream can be closed
            // while the image keeps the second as its source.
            bitmapImage.StreamSource = new System.IO.MemoryStream(ms.ToArray());
            bitmapImage.EndInit();

            ms.Close();
        }

        public static BitmapImage CreateBitmapImage(this Bitmap bmp)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bmp.ToBitmapImage(bitmapImage);
            return bitmapImage;
        }
    }
}
