/*
 * Captures the whole primary screen into a 32bpp ARGB Bitmap with CopyFromScreen. It converts that
 * bitmap's HBITMAP into a WPF BitmapSource, then re-encodes it as BMP into a memory stream so it
 * can be rebuilt as the Bitmap returned to the caller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Imaging = System.Drawing.Imaging;

namespace RecognizeNumber
{ 
    internal static class ScreenShot
    {
        public static Bitmap Capture()
        {
            // SystemParameters gives sizes in WPF device-independent units, truncated to int here.
            using (var bitmap = new Bitmap((int)SystemParameters.PrimaryScreenWidth,
                                            (int)SystemParameters.PrimaryScreenHeight, Imaging.PixelFormat.Format32bppArgb))
            {
                using (var gc = Graphics.FromImage(bitmap))
                {
                    gc.CopyFromScreen(0, 0, 0, 0, bitmap.Size);
                   return BitmapFromSource(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(),IntPtr.Zero, Int32Rect.Empty,
                                            BitmapSizeOptions.FromEmptyOptions()));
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
                bitmap = new Bitmap(outStream);
            }
            return bitmap;
        }
    }
}
