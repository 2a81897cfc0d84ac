/*
 * Captures a screen rectangle given by two opposite corners by copying pixels from the desktop
 * window's device context into a memory bitmap with BitBlt, then wraps them in a managed Bitmap.
 * GetImg returns that Bitmap directly. SaveImg writes it as a .bmp in the application base
 * directory and returns the path. GetMoney and GetOrderSn pass that path to RecognizePic, which
 * runs Tesseract English recognition with a character whitelist chosen by type and then deletes
 * the file.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using Tesseract;

namespace RecognizeNumber
{
    public class Recognize
    {
        #region gdi32.dll系统函数

        //gdi32.dll系统函数
        [DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        private static extern bool BitBlt(IntPtr hdcdest, int xdest, int ydest, int wdest, int hdest, IntPtr hdcsource,
            int xsrc, int ysrc, CopyPixelOperation rop);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern bool ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        private static extern IntPtr DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern IntPtr DeleteObject(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nwidth, int nheight);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
        private static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll", EntryPoint = "GetWindowDC")]
        private static extern IntPtr GetWindowDC(IntPtr ptr);

        /// <summary>
        /// 截图
        /// </summary>
        public string SaveImg(Point MenuPoint1, Point MenuPoint2)
        {
            // The absolute differences let the corners come in any order: (300,50) and (100,20)
            // give a 200x30 region whose top-left is (100,20).
            var width = Math.Max(MenuPoint2.X, MenuPoint1.X) - Math.Min(MenuPoint2.X, MenuPoint1.X);
            var height = Math.Max(MenuPoint2.Y, MenuPoint1.Y) - Math.Min(MenuPoint2.Y, MenuPoint1.Y);
            var BoundSize = new Size(width, height);
            var desk = GetDesktopWindow();
            var dc1 = GetWindowDC(desk);
            var memdc = CreateCompatibleDC(dc1);
            // The bitmap is made compatible with the screen DC rather than the new memory DC, so
            // it gets the screen's colour format instead of a monochrome one.
            var bmp = CreateCompatibleBitmap(dc1, BoundSize.Width, BoundSize.Height);
            // Selecting the bitmap into the memory DC makes it the BitBlt target; the previous
            // object is kept so it can be restored.
            var oldbmp = SelectObject(memdc, bmp);
            // CaptureBlt also copies layered windows drawn over the region.
            BitBlt(memdc, 0, 0, BoundSize.Width, BoundSize.Height, dc1, Math.Min(MenuPoint2.X, MenuPoint1.X), Math.Min(MenuPoint2.Y, MenuPoint1.Y), CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
            Bitmap bp = Image.FromHbitmap(bmp);
            // The original object is restored first so the bitmap is no longer selected when it is
            // deleted.
            SelectObject(memdc, oldbmp);
            DeleteObject(bmp);
            DeleteDC(memdc);
            ReleaseDC(desk, dc1);
            // The name is whole seconds since the Unix epoch, so captures within the same second
            // map to the same path.
            var path = AppDomain.CurrentDomain.BaseDirectory + GetTimeStamp() + ".bmp";
            bp.Save(path);
            bp.Dispose();
            return path;
        }

        /// <summary>
        /// 返回图片
        /// </summary>
        public Bitmap GetImg(Point MenuPoint1, Point MenuPoint2)
        {
            var width = Math.Max(MenuPoint2.X, MenuPoint1.X) - Math.Min(MenuPoint2.X, MenuPoint1.X);
            var height = Math.Max(MenuPoint2.Y, MenuPoint1.Y) - Math.Min(MenuPoint2.Y, MenuPoint1.Y);
            var BoundSize = new Size(width, height);
            var desk = GetDesktopWindow();
            var dc1 = GetWindowDC(desk);
            var memdc = CreateCompatibleDC(dc1);
            var bmp = CreateCompatibleBitmap(dc1, BoundSize.Width, BoundSize.Height);
            var oldbmp = SelectObject(memdc, bmp);
            BitBlt(memdc, 0, 0, BoundSize.Width, BoundSize.Height, dc1, Math.Min(MenuPoint2.X, MenuPoint1.X), Math.Min(MenuPoint2.Y, MenuPoint1.Y), CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
            Bitmap bp = Image.FromHbitmap(bmp);
            SelectObject(memdc, oldbmp);
            DeleteObject(bmp);
            DeleteDC(memdc);
            ReleaseDC(desk, dc1);
            return bp;
        }
        #endregion


        private string RecognizePic(string pic, int type)
        {
            var img = Pix.LoadFromFile(pic);
            //当然还有其它语言包，拷贝到创建的目录就可以，注意：路径不存在时会抛出异常
            var engine = new TesseractEngine(@"E:/tessdata", "eng", EngineMode.Default);
            string charWhitelist = null;
            // Type 0 allows digits only and type 1 allows ASCII letters and digits; any other type
            // leaves charWhitelist null.
            if (type == 0)
            {
                charWhitelist = "0123456789";
            }
            else if (type == 1)
            {
                charWhitelist = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }

            // The whitelist limits which characters Tesseract may output, so digit mode cannot
            // return letters.
            engine.SetVariable("tessedit_char_whitelist", charWhitelist);
            var page = engine.Process(img);
            var text = page.GetText();
            page.Dispose();
            engine.Dispose();
            img.Dispose();
            // The capture file is removed after recognition, so a path from SaveImg lasts only for
            // this call.
            File.Delete(pic);
            return text;
        }

        private string GetTimeStamp()
        {
            // Elapsed UTC seconds are truncated to a whole number, e.g. 1.7e9 seconds plus a
            // fraction becomes "1700000000".
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// 对图片进行识别，
        /// </summary>
        public string GetMoney(Point p1, Point p2)
        {
            // Digits-only recognition of the selected region.
            return RecognizePic(SaveImg(p1, p2), 0);
        }

        public string GetOrderSn(Point p1, Point p2)
        {
            // Letter-and-digit recognition of the selected region.
            return RecognizePic(SaveImg(p1, p2), 1);
        }


    }
}
