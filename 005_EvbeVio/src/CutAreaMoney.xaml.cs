/*
 * Lets staff drag a rectangle on the canvas, previews the screen image captured for it, and on
 * confirmation stores its corners into one of four setup regions. Mouse down starts a drag only
 * while the confirm panel is hidden, and mouse move resizes the rectangle. Mouse up captures the
 * image and shows the panel, which blocks new drags until the area is cancelled or saved. The
 * point and mouseok fields carry the drag anchor and the in-progress flag between these handlers.
 * Saving writes through setupSystem, reloads the settings page and closes the window.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// CutAreaMoney.xaml 的交互逻辑
    /// </summary>
    public partial class CutAreaMoney : Window
    {
        /// <summary>
        /// Chooses which region SeveCutArea fills: 1 pay money, 2 order number, 3 and 4 the extra
        /// regions; any other value stores nothing but still saves and closes.
        /// </summary>
        private int SetType = 0;
        public CutAreaMoney(int settype = 0)
        {
            InitializeComponent();
            SetType = settype;
            // Centres the confirm panel by subtracting 360 and 180 and halving: with 1920 at
            // GetScreen()[0,2], its left edge is (1920 - 360) / 2 = 780; the top uses [0,3] the
            // same way.
            Canvas.SetLeft(SetCut_Panel, (GlovalVariable.superclass.GetScreen()[0, 2] - 360) / 2);
            Canvas.SetTop(SetCut_Panel, (GlovalVariable.superclass.GetScreen()[0, 3] - 180) / 2);
        }

        /// <summary>
        /// Anchor of the current drag in canvas coordinates; it is set on mouse down and read on
        /// every move.
        /// </summary>
        System.Windows.Point point;
        bool mouseok = false;

        private void can_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A visible confirm panel means a captured area awaits a decision, so new drags are
            // ignored until it is cancelled or saved.
            if (SetCut_Panel.Visibility == Visibility.Hidden)
            {
                cut.Visibility = Visibility.Hidden;
                point = e.GetPosition(can);
                mouseok = true;
                Canvas.SetLeft(cut, point.X);
                Canvas.SetTop(cut, point.Y);
                // Resetting to zero size at the anchor keeps the old rectangle's extent from
                // showing when it becomes visible again.
                cut.Width = 0;
                cut.Height = 0;
                cut.Visibility = Visibility.Visible;
            }
        }

        private void can_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseok)
            {
                //获得坐标
                RecognizeNumber.Recognize CutMoney_Test = new RecognizeNumber.Recognize();
                mouseok = false;
                // Rounds the rectangle's top-left and bottom-right corners to whole pixels for the
                // capture.
                System.Drawing.Point p1 = new System.Drawing.Point();
                p1.X = Convert.ToInt32(Canvas.GetLeft(cut));
                p1.Y = Convert.ToInt32(Canvas.GetTop(cut));
                System.Drawing.Point p2 = new System.Drawing.Point();
                p2.X = Convert.ToInt32(Canvas.GetLeft(cut) + cut.Width);
                p2.Y = Convert.ToInt32(Canvas.GetTop(cut) + cut.Height);
                // The bitmap captured between p1 and p2 becomes a WPF image source for the
                // preview, and the confirm panel shown next blocks further drags.
                IntPtr hBitmap;
                using (var bmp = CutMoney_Test.GetImg(p1, p2))
                {
                    hBitmap = bmp.GetHbitmap();
                }
                try
                {
                    images.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    NativeMethods.DeleteObject(hBitmap);
                }
                SetCut_Panel.Visibility = Visibility.Visible;
            }
        }

        private void can_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mouseok)
            {
                //获得坐标
                System.Windows.Point p_new = e.GetPosition(can);
                // Keeps width and height positive when dragging left or up by moving the
                // rectangle's corner to the pointer: anchor (100,100) with pointer (40,130) gives
                // left 40, width 60, top 100, height 30.
                if (p_new.X < point.X)
                {
                    Canvas.SetLeft(cut, p_new.X);
                    cut.Width = point.X - p_new.X;
                }
                else
                {
                    Canvas.SetLeft(cut, point.X);
                    cut.Width = p_new.X - point.X;
                }
                if (p_new.Y < point.Y)
                {
                    Canvas.SetTop(cut, p_new.Y);
                    cut.Height = point.Y - p_new.Y;
                }
                else
                {
                    Canvas.SetTop(cut, point.Y);
                    cut.Height = p_new.Y - point.Y;
                }
            }
        }

        private void can_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the canvas ends a drag only while no capture awaits confirmation.
            if (SetCut_Panel.Visibility == Visibility.Hidden)
            {
                mouseok = false;
            }
        }

        private void SeveCutArea()
        {
            if (SetType == 1)
            {
                setupSystem.setupsystem.pay_money_point_opened = true;
                if (setupSystem.setupsystem.pay_money_point == null) setupSystem.setupsystem.pay_money_point = new RecognizePoint();
                setupSystem.setupsystem.pay_money_point.x1 = Canvas.GetLeft(cut);
                setupSystem.setupsystem.pay_money_point.y1 = Canvas.GetTop(cut);
                setupSystem.setupsystem.pay_money_point.x2 = Canvas.GetLeft(cut) + cut.ActualWidth;
                setupSystem.setupsystem.pay_money_point.y2 = Canvas.GetTop(cut) + cut.ActualHeight;
            }
            else if (SetType == 2)
            {
                setupSystem.setupsystem.order_sn_point_opened = true;
                if (setupSystem.setupsystem.order_sn_point == null) setupSystem.setupsystem.order_sn_point = new RecognizePoint();
                setupSystem.setupsystem.order_sn_point.x1 = Canvas.GetLeft(cut);
                setupSystem.setupsystem.order_sn_point.y1 = Canvas.GetTop(cut);
                setupSystem.setupsystem.order_sn_point.x2 = Canvas.GetLeft(cut) + cut.ActualWidth;
                setupSystem.setupsystem.order_sn_point.y2 = Canvas.GetTop(cut) + cut.ActualHeight;
            }
            else if (SetType == 3)
            {
                setupSystem.setupsystem.extra1_point_opened = true;
                if (setupSystem.setupsystem.extra1_point == null) setupSystem.setupsystem.extra1_point = new RecognizePoint();
                setupSystem.setupsystem.extra1_point.x1 = Canvas.GetLeft(cut);
                setupSystem.setupsystem.extra1_point.y1 = Canvas.GetTop(cut);
                setupSystem.setupsystem.extra1_point.x2 = Canvas.GetLeft(cut) + cut.ActualWidth;
                setupSystem.setupsystem.extra1_point.y2 = Canvas.GetTop(cut) + cut.ActualHeight;
            }
            else if (SetType == 4)
            {
                setupSystem.setupsystem.extra2_point_opened = true;
                if (setupSystem.setupsystem.extra2_point == null) setupSystem.setupsystem.extra2_point = new RecognizePoint();
                setupSystem.setupsystem.extra2_point.x1 = Canvas.GetLeft(cut);
                setupSystem.setupsystem.extra2_point.y1 = Canvas.GetTop(cut);
                setupSystem.setupsystem.extra2_point.x2 = Canvas.GetLeft(cut) + cut.ActualWidth;
                setupSystem.setupsystem.extra2_point.y2 = Canvas.GetTop(cut) + cut.ActualHeight;
            }
            // Runs for every SetType, including values that matched no branch; the settings page
            // is reloaded so it shows the new region before this window closes.
            setupSystem.SetSystem(1);
            cut.Visibility = Visibility.Hidden;
            GlovalVariable.setsystem.Page_Loaded();
            this.Close();
        }

        private void Enter_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            SeveCutArea();
        }

        private void Enter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 0.5;
        }

        private void Enter_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Opacity = 1;
        }

        private void Close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Grid).Opacity = 1;
            // Closing leaves the setup values unchanged.
            cut.Visibility = Visibility.Hidden;
            this.Close();
        }

        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Grid).Opacity = 0.5;
        }

        private void Close_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Grid).Opacity = 1;
        }

        private void cancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            // Hiding the panel re-enables mouse down, so a new area can be dragged.
            SetCut_Panel.Visibility = Visibility.Hidden;
            cut.Visibility = Visibility.Hidden;
        }
    }
}
