/*
 * Captures the whole primary screen into a 32bpp ARGB Bitmap with CopyFromScreen. It converts that
 * bitmap's HBITMAP into a WPF BitmapSource, then re-encodes it as BMP into a memory stream so it
 * can be rebuilt as the Bitmap returned to the caller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Imaging = System.Drawing.Imaging;

namespace RecognizeNumber
{ 
    internal static class ScreenShot
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);
        public static Bitmap Capture()
        {
            // GetSystemMetrics gives the primary screen size in pixels (SM_CXSCREEN = 0, SM_CYSCREEN = 1).
            using (var bitmap = new Bitmap(GetSystemMetrics(0),
                                            GetSystemMetrics(1), Imaging.PixelFormat.Format32bppArgb))
            {
                using (var gc = Graphics.FromImage(bitmap))
                {
                    gc.CopyFromScreen(0, 0, 0, 0, bitmap.Size);
                    var hBitmap = bitmap.GetHbitmap();
                    try
                    {
                        return BitmapFromSource(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,IntPtr.Zero, Int32Rect.Empty,
                                            BitmapSizeOptions.FromEmptyOptions()));
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }
            }
        }

        /// <summary>
        /// Round-trips the source through a BMP encoder because Bitmap can be built from an encoded
        /// stream.
        /// </summary>
        private static Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (var streamBitmap = new Bitmap(outStream))
                {
                    bitmap = new Bitmap(streamBitmap);
                }
            }
            return bitmap;
        }
    }
}
