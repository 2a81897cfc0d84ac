/*
 * Shows an amount and a QR code in a window that can be dragged. Callers use SetWindows or
 * OpenForm, which both place the window, format the amount and render the QR image through
 * OpenBarCode. OpenForm also makes PayPanel visible. When more than one screen is reported,
 * placement is computed from the second row of the GetScreen table; otherwise the window is
 * centered.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Drawing;
using ThoughtWorks.QRCode.Codec;


namespace EvbeVio
{
    /// <summary>
    /// PayCodePanel.xaml 的交互逻辑
    /// </summary>
    public partial class PayCodePanel : Window
    {
        public bool storetype = false;
        public PayCodePanel()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// 设置窗口位置/显示金额和二维码
        /// </summary>
        /// <param name="money">金额</param>
        /// <param name="barcode">二维码内容</param>
        internal void SetWindows(string typename, string barcode, decimal money)
        {
            if (SuperClass.staticVariable.ScreenNum > 1)
            {
                // Worked example: if GetScreen()[1,0] is 1920 and [1,2] is 1064, Left is 1920 +
                // (1064 − 464) / 2 = 2220. Top is halved the same way from [1,3] less 618.
                this.Left = GlovalVariable.superclass.GetScreen()[1, 0] + (GlovalVariable.superclass.GetScreen()[1, 2] - 464) / 2;
                this.Top = (GlovalVariable.superclass.GetScreen()[1, 3] - 618) / 2;
            }
            else
            {
                // With a single screen the window falls back to centering.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            // The "N" format adds group separators and two decimals under the current culture, so
            // 1234.5 shows as 1,234.50 under an English culture.
            PayableMoney.Text = money.ToString("N");
            OpenBarCode(barcode);
        }

        private void Code_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by pressing where this handler is attached.
            this.DragMove();
        }

        internal void OpenBarCode(string barcode)
        {
            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
            // The QR version is fixed at 12, so every code uses the same module grid whatever the
            // content length.
            qrCodeEncoder.QRCodeVersion = 12;
            // GB2312 encoding allows Chinese characters in the content.
            using (Bitmap bt = qrCodeEncoder.Encode(barcode, System.Text.Encoding.GetEncoding("GB2312")))
            {
                // The System.Drawing bitmap is turned into a WPF BitmapSource through an HBITMAP
                // handle, because a WPF Image cannot show System.Drawing bitmaps directly.
                IntPtr hBitmap = bt.GetHbitmap();
                try
                {
                    codeImage.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    NativeMethods.DeleteObject(hBitmap);
                }
            }
        }

        public void OpenForm(string typename, string barcode, decimal money)
        {
            if (SuperClass.staticVariable.ScreenNum > 1)
            {
                this.Left = GlovalVariable.superclass.GetScreen()[1, 0] + (GlovalVariable.superclass.GetScreen()[1, 2] - 464) / 2;
                this.Top = (GlovalVariable.superclass.GetScreen()[1, 3] - 618) / 2;
            }
            else
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            PayableMoney.Text = money.ToString("N");
            OpenBarCode(barcode);
            // Apart from this line, the work is identical to SetWindows.
            PayPanel.Visibility = Visibility.Visible;
        }

    }
}
