/*
 * Runs a cashier payment window with two views: a small draggable badge showing the current
 * order's amount, points and item count, and a larger panel whose payment buttons open a payment
 * page inside `frame`. Orders arrive through the static Service1 events (OpenSimplePay,
 * SendTotalMoney, OpenEvbeVio, ClearEvbeVio) or start locally in OpenPay. Both paths fill the
 * shared GlovalVariable.BuyPay record of totals and amounts paid. Each payment page reports back
 * by calling PageSendInfo with a numeric code; PageSendInfo updates BuyPay, the refund list and
 * the QR-code panel, and PayOkEvent decides when the order is settled. Several DispatcherTimers
 * hide messages, count down the QR panel and bank connection, animate scrolling and, every 30
 * minutes, run a background update that downloads files whose MD5 does not match and then shows an
 * update bubble.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperClass;
using System.Security.Cryptography;
using System.Threading;
using SuperClass.Route;
using RecognizeNumber;
using EvbeVio.new_version;
namespace EvbeVio
{
    public partial class evbevio : Window
    {   
        public interface PayMessage
        {
            /// <summary>
            /// Declares a single callback with no arguments for a payment-closing notification.
            /// </summary>
            void ClosePayEvent();
        }
        /// <summary>
        /// Holds the report window only while it is open; reportform_Closed sets it back to null,
        /// and password_set opens a new window only when the field is null, so at most one report
        /// window exists at a time.
        /// </summary>
        ReportForm reportform;
        /// <summary>
        /// Background thread started by the constructor to show the member window and the pay code
        /// panel; OpenMember clears the field when it finishes.
        /// </summary>
        Thread threadOpenMember;
        KeyBoard keyboard;
        /// <summary>
        /// Each of these fields holds the page most recently created for one payment type. OpenPay,
        /// or the card, sign-in and bank methods, replace the field each time that type is opened.
        /// FeedBackObject returns one of them to the keyboard by type name, and regist_nemu calls
        /// sendPayOK on the vipcard, storepoint or superpoint page. A field stays null until its
        /// type has been opened once.
        /// </summary>
        Alipay alipay;
        Weixin weixin;
        Cash cash;
        Alipay_person alipay_person;
        Weixin_person weixin_person;
        Bank bank;
        Unionpay unionpay;
        Applepay applepay;
        Ele_me ele;
        Public_Comment public_comment;
        Zhongan zhongan;
        Vipcard vipcard;
        Yi_Qian_Bao yi_qian_bao;
        StorePoint storepoint;
        SuperPoint superpoint;
        Stored_Value storedvalue;
        Xinxin_Point xinxin_point;
        Coupon coupon;
        ReturnPay returnpay;
        JingDong jingdong;
        /// <summary>
        /// Static, so it is shared across instances; it is non-null only while the store data
        /// window is open, and setstoredate_Closed resets it so password_set can open the window
        /// again.
        /// </summary>
        internal static SetstoreData setstoredate;
        /// <summary>
        /// These three windows are opened by MemberEvent at most once at a time; lambdas attached
        /// to their Closed events set each field back to null.
        /// </summary>
        Activate_member activate_member;
        SetReCharge setrecharge;
        MemberList memberlist;

        /// <summary>
        /// Set on the UI thread by OpenMember to Member.Instance. MemberEvent case 0 reads its
        /// registes_panel, so that case needs OpenMember to have run first.
        /// </summary>
        Member member;

        /// <summary>
        /// Stores the menu index (2 to 5) chosen while the lock password panel is shown, so
        /// Enter_MouseUp or checkPWD can pass it to password_set once the password matches.
        /// </summary>
        int password_page_index;
        /// <summary>
        /// Opened in InitializeSystem on the UI thread and disposed in OnClosing and by the exit
        /// menu item (index 10).
        /// </summary>
        myserviceHost host = new myserviceHost();
        /// <summary>
        /// Interval of 6 ms; each tick of touch_timer_Tick moves the scroll offset 16.4 pixels.
        /// </summary>
        DispatcherTimer touch_timer = new DispatcherTimer();
        /// <summary>
        /// errorMessage and errorbox each hide their message control one second after MessageInfo
        /// or Error_Box starts them, then stop themselves.
        /// </summary>
        DispatcherTimer errorMessage = new DispatcherTimer();
        DispatcherTimer update_timer = new DispatcherTimer();
        DispatcherTimer errorbox = new DispatcherTimer();
        /// <summary>
        /// Drives the 90-second QR code countdown held in timeout; it is started by PageSendInfo
        /// code 103 and stopped by BackHome, codes 106 and 107, or when the count runs out.
        /// </summary>
        DispatcherTimer screentimer = new DispatcherTimer();
        /// <summary>
        /// autoupdate is the only timer started in the constructor and checks for updates every 30
        /// minutes. update_timer hides the update bubble 30 seconds after it slides in. MsgCount
        /// counts down contentcount while a bank or NFC connection is attempted.
        /// </summary>
        DispatcherTimer autoupdate = new DispatcherTimer();
        DispatcherTimer MsgCount = new DispatcherTimer();
        /// <summary>
        /// Seconds left on the QR code panel. The count is reset to 90 both when a QR code opens
        /// and when the countdown reaches zero.
        /// </summary>
        int timeout = 90;
        /// <summary>
        /// Seconds shown in the bank connection countdown. OpenPay sets it to 60, and messageCount
        /// decrements it once per second.
        /// </summary>
        int contentcount = 60;
        System.Windows.Controls.Page PageForm;
        System.Windows.Point coordinates;
        /// <summary>
        /// Payment type name received with PageSendInfo code 110. regist_nemu uses it to choose
        /// which page receives the member's details after the password check.
        /// </summary>
        string pay_style;
        System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Chooses the scroll direction for touch_timer_Tick: 0 scrolls toward offset 0, and any
        /// other value scrolls toward 656.
        /// </summary>
        int buttonOk;
        /// <summary>
        /// Grey (180,180,180). Pay_MouseLeftButtonUp compares a payment button's Background with
        /// this brush by ToString(), which for both is the text "#FFB4B4B4". A button painted this
        /// grey is treated as a payment type that has not been set up.
        /// </summary>
        Brush PayButtonColor = new SolidColorBrush(Color.FromRgb(180, 180, 180));
        internal static FingerPrint Fingerprint = new FingerPrint();
        public evbevio()
        {
            InitializeComponent();
            new Thread(new ThreadStart(() => { GlovalVariable.superclass.UploadError(); })); 
            // The new thread immediately marshals back to the UI thread, so the tray icon and
            // service host are set up after the constructor has returned control to the
            // dispatcher.
            new Thread(new ThreadStart(InitializeSystem)) { IsBackground = true }.Start();
            touch_timer.Tick += new EventHandler(touch_timer_Tick);
            touch_timer.Interval = TimeSpan.FromMilliseconds(6);
            errorMessage.Tick += new EventHandler(errorMessage_Tick);
            errorMessage.Interval = TimeSpan.FromSeconds(1);
            errorbox.Tick += new EventHandler(errorbox_Tick);
            errorbox.Interval = TimeSpan.FromSeconds(1);
            screentimer.Tick += new EventHandler(screenTimer);
            screentimer.Interval = TimeSpan.FromSeconds(1);
            autoupdate.Tick += new EventHandler(AutoTimerUpdate);
            autoupdate.Interval = TimeSpan.FromMinutes(30);
            autoupdate.Start();
            update_timer.Tick += new EventHandler(UpdateTimerEvent);
            update_timer.Interval = TimeSpan.FromSeconds(30);
            MsgCount.Tick += new EventHandler(messageCount);
            MsgCount.Interval = TimeSpan.FromSeconds(1);
            // Service1 exposes static events, so these subscriptions are how external callers push
            // totals, clear the order or open the payment panel. A static event also keeps a
            // reference to this window for as long as the handlers stay attached.
            Service1.SendTotalEvent += new Service1.SendTotalHandler(SendTotalMoney);
            Service1.ClearHandlerEvent += new Service1.ClearHandler(ClearEvbeVio);
            Service1.SimpleHandlerEvent += new Service1.SimpleHandler(OpenSimplePay);
            Service1.SuperHandlerEvent += new Service1.SuperHandler(OpenEvbeVio);
            // Positions the panels from the screen size before the window is shown, so the first
            // animation starts from the right coordinates.
            evbevio_size();
            // Raises the per-host limit on concurrent HTTP connections for
            // ServicePointManager-based clients such as the WebClient used in AutoUpdate. The
            // default for client applications is two.
            System.Net.ServicePointManager.DefaultConnectionLimit = 200;
            userlevelbutton();
            threadOpenMember = new Thread(OpenMember);
            threadOpenMember.IsBackground = true;
            threadOpenMember.Start();
        }
       
        #region 系统动画
        /// <summary>
        /// 系统启动提示
        /// </summary>
        public void IconShow()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = "超级支付2.0(入门级)";
            notifyIcon.Text = "超级支付2.0(入门级)";
            notifyIcon.Icon = Resource.notifyIcon;
            notifyIcon.Visible = true;
            notifyIcon.ShowBalloonTip(500);
        }
        /// <summary>
        /// 系统关闭
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            host.Dispose();
            notifyIcon.Dispose();
            base.OnClosing(e);
        }
        /// <summary>
        /// GetScreen()[0,2] and [0,3] are used as screen width and height. The badge sits 228 px
        /// from the right edge and the payment panel 10 px from it. The update bubble starts at Top
        /// equal to the screen height, just off the bottom edge, so AutoUpdate can slide it up. The
        /// update confirmation panel is centred assuming a 360×180 size; on a 1920×1080 screen it
        /// lands at left 780, top 450.
        /// </summary>
        private void evbevio_size()
        {
            //获到当前分辨率 
            this.Width = GlovalVariable.superclass.GetScreen()[0, 2];
            this.Height = GlovalVariable.superclass.GetScreen()[0, 3];
            Canvas.SetLeft(SmallPay_Panel, GlovalVariable.superclass.GetScreen()[0, 2] - 228);
            Canvas.SetTop(SmallPay_Panel, 10);
            Canvas.SetLeft(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10);
            Canvas.SetTop(evbevio_panel, 10);
            Canvas.SetLeft(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 2] - 300);
            Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3]);
            Canvas.SetLeft(updateClose_Panel, (GlovalVariable.superclass.GetScreen()[0, 2] - 360) / 2);
            Canvas.SetTop(updateClose_Panel, (GlovalVariable.superclass.GetScreen()[0, 3] - 180) / 2);
        }
        /// <summary>
        /// Waits 400 ms on the background thread, then creates and shows the member window and the
        /// pay code panel on the UI thread. Setting Owner to this window keeps them above it and
        /// ties them to its lifetime. The null check means a member window that already exists is
        /// left untouched.
        /// </summary>
        private void OpenMember()
        {
            if (member == null)
            {
                Thread.Sleep(400);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    member = Member.Instance;
                    member.Owner = this;
                    member.Show();
                    GlovalVariable.paycodepanel.Owner = this;
                    GlovalVariable.paycodepanel.Show();
                }));
            }
            threadOpenMember = null;
        }
        #endregion
        #region 支付按钮
        //支付拖拽
        bool isDragDropInEffect = false;
        /// <summary>
        /// Last mouse position in window coordinates during a drag. Each move adds the difference
        /// from this point to the element's Canvas position, then updates it.
        /// </summary>
        Point points;
        Point mousePointOld;
        /// <summary>
        /// Starts a badge drag. Capturing the mouse makes MouseMove keep arriving even when the
        /// pointer leaves the badge faster than it can follow.
        /// </summary>
        private void SmallPay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dragObject = sender as FrameworkElement;
            isDragDropInEffect = true;
            points = e.GetPosition(null);
            dragObject.CaptureMouse();
        }

        private void SmallPay_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Any drag first hides the right-click menu, because that menu is placed relative to
            // the badge's old position.
            if (isDragDropInEffect)
            {
                Right_Background.Visibility = Visibility.Hidden;
                Right_Panel.Visibility = Visibility.Hidden;
                double x = e.GetPosition(null).X - points.X + Canvas.GetLeft(SmallPay_Panel);
                double y = e.GetPosition(null).Y - points.Y + Canvas.GetTop(SmallPay_Panel);
                // The badge may move horizontally while its current left edge lies between
                // SmallEvbeVio.Width − 218 and the screen width minus the badge width. At a limit
                // it is pinned 0.1 px inside it, so the strict comparisons accept it again on the
                // next move and dragging can continue. For example, on a 1920 px screen with a 228
                // px badge, reaching the right limit pins it at 1691.9.
                if (Canvas.GetLeft(SmallPay_Panel) > SmallEvbeVio.Width - 218 && Canvas.GetLeft(SmallPay_Panel) < GlovalVariable.superclass.GetScreen()[0, 2] - SmallPay_Panel.Width) { Canvas.SetLeft(SmallPay_Panel, x); }
                else if (Canvas.GetLeft(SmallPay_Panel) >= GlovalVariable.superclass.GetScreen()[0, 2] - SmallPay_Panel.Width) { Canvas.SetLeft(SmallPay_Panel, GlovalVariable.superclass.GetScreen()[0, 2] - SmallPay_Panel.Width - 0.1); }
                else { Canvas.SetLeft(SmallPay_Panel, SmallEvbeVio.Width - 217.9); }
                // Same rule vertically: the badge is kept between 0 and the screen height minus
                // 96, and is pinned 0.1 px inside when it reaches either limit.
                if (Canvas.GetTop(SmallPay_Panel) > 0 && Canvas.GetTop(SmallPay_Panel) < GlovalVariable.superclass.GetScreen()[0, 3] - 96) { Canvas.SetTop(SmallPay_Panel, y); }
                else if (Canvas.GetTop(SmallPay_Panel) >= GlovalVariable.superclass.GetScreen()[0, 3] - 96) { Canvas.SetTop(SmallPay_Panel, GlovalVariable.superclass.GetScreen()[0, 3] - 96.1); }
                else { Canvas.SetTop(SmallPay_Panel, 0.1); }
                points = e.GetPosition(null);
            }
        }

        /// <summary>
        /// Ends a drag and releases the mouse capture taken in SmallPay_MouseDown.
        /// </summary>
        private void SmallPay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragDropInEffect)
            {
                var dragObject = sender as FrameworkElement;
                isDragDropInEffect = false;
                dragObject.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Leaving the badge also ends the drag, so a lost capture cannot leave isDragDropInEffect
        /// stuck on.
        /// </summary>
        private void SmallPay_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isDragDropInEffect)
            {
                var dragObject = sender as FrameworkElement;
                isDragDropInEffect = false;
                dragObject.ReleaseMouseCapture();
            }
        }
        //弹出右键菜单
        private void ClickSmallPay_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            Canvas.SetLeft(Right_Panel, Canvas.GetLeft(SmallPay_Panel) + SmallPay_Panel.Width - 160);
            Canvas.SetTop(Right_Panel, Canvas.GetTop(SmallPay_Panel) + SmallPay_Panel.Height);
            Right_Background.Visibility = Visibility.Visible;
            Right_Panel.Visibility = Visibility.Visible;
        }
        //点击右键菜单消失
        private void Background_Click(object sender, MouseButtonEventArgs e)
        {
            Right_Background.Visibility = Visibility.Hidden;
            vip_Background.Visibility = Visibility.Hidden;
            Right_Panel.Visibility = Visibility.Hidden;
            vip_panel.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Only a double click acts. small_money holds the amount with a leading currency sign,
        /// which Substring(1) strips before parsing. With no money and no points there is no order,
        /// so the panel opens in menu mode (420 wide, left menu shown, amounts hidden). Otherwise
        /// the double click collapses the badge when it is at its expanded width of 218, or expands
        /// it when it is not.
        /// </summary>
        private void ClickSmallPay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SmallLogo.Fill = stye_2.Fill;
            if (e.ClickCount == 2)
            {
                if (Convert.ToDecimal(small_money.Text.Substring(1)) == 0 && Convert.ToDecimal(small_point.Text) == 0)
                {
                    evbevio_panel.Width = 420;
                    LeftMoney.Visibility = Visibility.Hidden;
                    LeftMenu_Panel.Visibility = Visibility.Visible;
                    Canvas.SetLeft(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10);
                    LeftMenu_0.Visibility = Visibility.Hidden;
                    GlovalVariable.softvison = false;
                    Small_Panel_Animation(false, 0);
                    SmallLogo.Fill = stye_1.Fill;
                }
                else
                {
                    if (SmallEvbeVio.Width == 218)
                    {
                        Small_Panel_Animation(false, 1);
                        SmallLogo.Fill = stye_1.Fill;
                    }
                    else
                    {
                        Small_Panel_Animation(true);
                        SmallLogo.Fill = stye_1.Fill;
                    }
                }
            }
        }
        private void ClickSmallPay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SmallLogo.Fill = stye_1.Fill;
        }
        private void ClickSmallPay_MouseMove(object sender, MouseEventArgs e)
        {
            SmallLogo.Fill = stye_1.Fill;
        }
        private void ClickSmallPay_MouseLeave(object sender, MouseEventArgs e)
        {

        }
        //支付精灵动画
        private void Small_Panel_Animation(bool smallOpen, int ipo = 0)
        {
            if (smallOpen == true && ipo == 0)
            {
                SmallEvbeVio.Visibility = Visibility.Visible;
                //动画1宽度
                DoubleAnimation myDoubleAnimation1 = new DoubleAnimation();
                Storyboard mySB = new Storyboard();
                myDoubleAnimation1.From = (double)108;
                myDoubleAnimation1.To = (double)218;
                myDoubleAnimation1.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation1, SmallEvbeVio);
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath("(Width)"));
                mySB.Children.Add(myDoubleAnimation1);
                myDoubleAnimation1 = null;
                //动画2顶部透明度
                myDoubleAnimation1 = new DoubleAnimation();
                myDoubleAnimation1.From = (double)0;
                myDoubleAnimation1.To = (double)1;
                myDoubleAnimation1.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation1, small_num);
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation1);
                myDoubleAnimation1 = null;
                //动画2下部透明度
                myDoubleAnimation1 = new DoubleAnimation();
                myDoubleAnimation1.From = (double)0;
                myDoubleAnimation1.To = (double)1;
                myDoubleAnimation1.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation1, small_point);
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation1);
                myDoubleAnimation1 = null;
                //下面那条线的透明度
                myDoubleAnimation1 = new DoubleAnimation();
                myDoubleAnimation1.From = (double)0;
                myDoubleAnimation1.To = (double)1;
                myDoubleAnimation1.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation1, PayLine);
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation1);
                myDoubleAnimation1 = null;
                //中金额透明度
                myDoubleAnimation1 = new DoubleAnimation();
                myDoubleAnimation1.From = (double)0;
                myDoubleAnimation1.To = (double)1;
                myDoubleAnimation1.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation1, small_money);
                Storyboard.SetTargetProperty(myDoubleAnimation1, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation1);
                myDoubleAnimation1 = null;
                mySB.Begin();
                mySB.FillBehavior = FillBehavior.Stop;
                mySB = null;
                return;
            }
            else if (smallOpen == false && ipo == 0)
            {
                DoubleAnimation myDoubleAnimation = new DoubleAnimation();
                Storyboard mySB = new Storyboard();
                // Moves the panel to the animation's starting value before it becomes visible, so
                // it does not flash at its old position.
                Canvas.SetTop(evbevio_panel, -120);
                SmallPay_Panel.Visibility = Visibility.Hidden;
                evbevio_panel.Visibility = Visibility.Visible;
                //动画1宽度
                myDoubleAnimation = new DoubleAnimation();
                mySB = new Storyboard();
                myDoubleAnimation.From = (double)218;
                myDoubleAnimation.To = (double)108;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, SmallEvbeVio);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Width)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;
                //动画2顶部透明度
                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)1;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, small_num);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;
                //动画2下部透明度
                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, small_point);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)-120;
                myDoubleAnimation.To = (double)11;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(myDoubleAnimation, evbevio_panel);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Top)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0;
                myDoubleAnimation.To = (double)1;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(myDoubleAnimation, evbevio_panel);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;
                //中金额透明度
                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, small_money);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;


                // FillBehavior.Stop removes the animated value when the storyboard ends, which
                // would return the panel to −120. mySB_Completed therefore writes the end value 11
                // as the local value.
                mySB.Completed += new EventHandler(mySB_Completed);
                mySB.FillBehavior = FillBehavior.Stop;
                mySB.Begin();
            }
            else
            {
                SmallEvbeVio.Visibility = Visibility.Visible;
                DoubleAnimation myDoubleAnimation = new DoubleAnimation();
                Storyboard mySB = new Storyboard();
                myDoubleAnimation.From = (double)218;
                myDoubleAnimation.To = (double)108;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, SmallEvbeVio);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("Width"));
                mySB.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, small_point);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, PayLine);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(150);
                Storyboard.SetTarget(myDoubleAnimation, small_money);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);
                myDoubleAnimation = null;

                mySB.Begin();
                mySB.FillBehavior = FillBehavior.Stop;
            }
        }
        //弹出支付窗口动画
        private void mySB_Completed(object sender, EventArgs e)
        {
            Canvas.SetTop(evbevio_panel, 11);
        }
        #endregion

        #region 右键菜单
        //鼠标按下
        private void RightMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Background = new SolidColorBrush(Color.FromArgb(2, 155, 202, 241));
            Right_Background.Visibility = Visibility.Hidden;
            Right_Panel.Visibility = Visibility.Hidden;
            RightButtonDownEvent(Convert.ToInt32(lb.Name.Substring(10)));
        }
        //鼠标进入
        private void RightMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Background = new SolidColorBrush(Color.FromArgb(255, 155, 202, 241));
        }
        //鼠标离开
        private void RightMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Background = new SolidColorBrush(Color.FromArgb(2, 155, 202, 241));
        }
        //菜单功能事件
        private void RightButtonDownEvent(int index)
        {
            if (index == 0)
            {
                BackHome();
            }
            else if (2 <= index && index <= 5)
            {
                if (2 <= index && index <= 5)
                {
                    // Five lock flags read with index − 1, so menu indexes 2 to 5 use panel_lock2
                    // to panel_lock5. When the flag is set, the password panel is shown and
                    // password_set waits until Enter_MouseUp or checkPWD confirms the password.
                    bool[] a = new bool[] { SuperClass.SetupSystem.setupSystem.setupsystem.panel_lock1, SuperClass.SetupSystem.setupSystem.setupsystem.panel_lock2, SuperClass.SetupSystem.setupSystem.setupsystem.panel_lock3, SuperClass.SetupSystem.setupSystem.setupsystem.panel_lock4, SuperClass.SetupSystem.setupSystem.setupsystem.panel_lock5 };
                    PasswordPanel_SET.Visibility = a[index - 1] ? Visibility.Visible : Visibility.Hidden;
                    passwordBox.Focus();
                    password_page_index = index;
                    if (!a[index - 1])
                    {
                        password_set(index);
                    }
                }
            }
            else if (index == 9)
            {
                // Collapsing to the badge is refused while a payment is in progress (paying) or
                // the order is settled but not confirmed (status). This keeps the current order
                // from being hidden.
                if (GlovalVariable.BuyPay.paying == false && GlovalVariable.BuyPay.status == false)
                {
                    Lock_background.Visibility = Visibility.Hidden;
                    AnimationPay(1);
                    evbevio_panel.Visibility = Visibility.Hidden;
                    SmallPay_Panel.Visibility = Visibility.Visible;
                    GlovalVariable.softvison = false;
                }
                else
                {
                    MessageInfo("支付正在进行不能退出", 1);
                }
            }
            else if (index == 10)
            {
                // Disposes the service host, closes the window (which also runs OnClosing) and
                // ends the application.
                host.Dispose();
                this.Close();
                Application.Current.Shutdown();
            }
            else
            {
                MessageInfo("非会员不提供此功能", 1);
            }
        }
        /// <summary>
        /// Runs a guarded tool once any lock password has been accepted. Index 2 opens the report
        /// window only when the network check or the MySQL flag passes. Index 3 opens the refund
        /// page inside the frame. Index 4 places the member menu 338 px left of and 280 px below
        /// the panel's top-left corner. Index 5 opens the store data window. Indexes 2 and 5 open
        /// only one window at a time.
        /// </summary>
        private void password_set(int index)
        {
            if (index == 2)
            {
                if (GlovalVariable.superclass.SearchNetworkConnections(1) || SuperClass.staticVariable.CheckMySQL)
                {
                    if(reportform == null)
                    {
                        reportform = new ReportForm();
                        reportform.Owner = this;
                        reportform.Closed += new EventHandler(reportform_Closed);
                        reportform.Show();
                    }
                }
                else
                {
                    MessageInfo("没有连接网络请重试", 1);
                }
            }
            else if (index == 3)
            {
                LeftMenu_0.Visibility = Visibility.Visible;
                BackMenu_0.Visibility = Visibility.Visible;
                OpenPay("P_returnpay");
            }
            else if (index == 4)
            {
                vip_panel.Margin = new Thickness(Canvas.GetLeft(evbevio_panel)-338, Canvas.GetTop(evbevio_panel) + 280, 0, 0);
                vip_Background.Visibility = Visibility.Visible;
                vip_panel.Visibility = Visibility.Visible;
            }
            else if (index == 5)
            {
                if(setstoredate == null)
                {
                    setstoredate = new SetstoreData();
                    setstoredate.Owner = this;
                    setstoredate.Closed += new EventHandler(setstoredate_Closed);
                    setstoredate.Show();
                }
            }
        }
        private void setstoredate_Closed(object sender, EventArgs e)
        {
            setstoredate = null;
        }
        private void reportform_Closed(object sender, EventArgs e)
        {
            reportform = null;
        }
        #endregion
        #region 右边菜单事件
        /// <summary>
        /// Menu grids are named "LeftMenu_" followed by a number; Substring(9) extracts that number
        /// and finds the matching "path_N" icon. LeftMenu_9's icon is a Grid rather than a Path, so
        /// it needs its own cast. LeftMenu_0 has no icon. Opacity 1 marks the active item and 0.4
        /// the idle state.
        /// </summary>
        private void LeftMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid G = (Grid)sender;
            if (G.Name != "LeftMenu_9" && G.Name != "LeftMenu_0")
            {
                ((System.Windows.Shapes.Path)G.FindName("path_" + G.Name.Substring(9))).Opacity = 1;
            }
            else
            {
                if (G.Name == "LeftMenu_9")
                {
                    ((Grid)G.FindName("path_" + G.Name.Substring(9))).Opacity = 1;
                }
            }
            LeftMenu_Background.Visibility = Visibility.Visible;
        }
        private void LeftMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid G = (Grid)sender;
            // The shared highlight is moved under the hovered grid by copying its margin.
            LeftMenu_Background.Margin = G.Margin;
            if (G.Name != "LeftMenu_9" && G.Name != "LeftMenu_0")
            {
                ((System.Windows.Shapes.Path)G.FindName("path_" + G.Name.Substring(9))).Opacity = 1;
            }
            else
            {
                if (G.Name == "LeftMenu_9")
                {
                    ((Grid)G.FindName("path_" + G.Name.Substring(9))).Opacity = 1;
                }
            }
            LeftMenu_Background.Visibility = Visibility.Visible;
        }
        private void LeftMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid G = (Grid)sender;
            if (G.Name != "LeftMenu_9" && G.Name != "LeftMenu_0")
            {
                ((System.Windows.Shapes.Path)G.FindName("path_" + G.Name.Substring(9))).Opacity = 0.4;
            }
            else
            {
                if (G.Name == "LeftMenu_9")
                {
                    ((Grid)G.FindName("path_" + G.Name.Substring(9))).Opacity = 0.4;
                }
            }
            LeftMenu_Background.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Releasing a menu item restores the icon and hides the highlight. While LeftMenu_0 is
        /// visible a payment page is open, and only item 0 (back) is allowed; every other item
        /// shows a refusal message instead of running.
        /// </summary>
        private void LeftMenu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid G = (Grid)sender;
            if (G.Name != "LeftMenu_9" && G.Name != "LeftMenu_0")
            {
                ((System.Windows.Shapes.Path)G.FindName("path_" + G.Name.Substring(9))).Opacity = 0.4;
            }
            else
            {
                if (G.Name == "LeftMenu_9")
                {
                    ((Grid)G.FindName("path_" + G.Name.Substring(9))).Opacity = 0.4;
                }
            }
            LeftMenu_Background.Visibility = Visibility.Hidden;
            if (LeftMenu_0.Visibility == Visibility.Hidden || Convert.ToInt32(G.Name.Substring(9)) == 0)
            {
                RightButtonDownEvent(Convert.ToInt32(G.Name.Substring(9)));
            }
            else
            {
                MessageInfo("支付状态不能使用菜单", 0);
            }            
        }
        #endregion

        /// <summary>
        /// While the pointer is over the back button or pressing it, its caption is shown.
        /// </summary>
        private void BackMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            backtext.Visibility = Visibility.Visible;
        }

        private void BackMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            backtext.Visibility = Visibility.Hidden;
        }

        private void BackMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            backtext.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Releasing the back button hides the caption and runs menu index 0 (BackHome).
        /// </summary>
        private void BackMenu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            backtext.Visibility = Visibility.Hidden;
            RightButtonDownEvent(0);
        }

        /// <summary>
        /// Adds one refundable line to Buy_List for each recorded payment. The button is named "B"
        /// plus the current child count and keeps the order and trade identifiers that Refund
        /// needs. The icon number is cast to Refund_Button.logos. With no points the amount is
        /// formatted "0.##" (12.50 becomes "12.5"); otherwise buy_Money is formatted "N0" (1200
        /// becomes "1,200").
        /// </summary>
        private void GetBuyList(string order_sn, string out_trade_no, string transaction_id, int icon, decimal buy_Money, decimal buy_point = 0)
        {
            Refund_Button r_button = new Refund_Button();
            r_button.RefundHandlerEvent += new Refund_Button.RefundHandler(Refund);
            r_button.Name = "B" + Buy_List.Children.Count;
            r_button.order_sn = order_sn;
            r_button.OutTradeNo = out_trade_no;
            r_button.Transaction_id = transaction_id;
            r_button.PathData = (Refund_Button.logos)icon;
            if(buy_point==0)
            {
                r_button.MoneyOrPoint = buy_Money.ToString("0.##");
            }
            else
            {
                r_button.MoneyOrPoint = buy_Money.ToString("N0");
            }
            Buy_List.Children.Add(r_button);
        }
        /// <summary>
        /// Refunds one line from its button. On success the line is removed and its amount is taken
        /// off buy_point for a storepoint line, or off buy_money for any other line. The remaining
        /// amounts are then recomputed and PayOkEvent runs again, which can switch the order back
        /// to unpaid.
        /// </summary>
        public void Refund(object sender, MouseButtonEventArgs e)
        {
            var obj = RefundType(((Refund_Button)sender).order_sn, (int)((Refund_Button)sender).PathData, ((Refund_Button)sender).OutTradeNo, ((Refund_Button)sender).Transaction_id,Convert.ToDecimal( ((Refund_Button)sender).MoneyOrPoint));
            if (obj.status)
            {
                Buy_List.Children.Remove((Refund_Button)sender);
                if (((Refund_Button)sender).PathData==Refund_Button.logos.storepoint)
                {
                    GlovalVariable.BuyPay.buy_point -= Convert.ToDecimal(((Refund_Button)sender).MoneyOrPoint);
                }
                else
                {
                    GlovalVariable.BuyPay.buy_money -= Convert.ToDecimal(((Refund_Button)sender).MoneyOrPoint);
                }                
                // Remaining = total − paid. For example, a total of 100 with payments of 60 and
                // 40, after refunding the 40 line, shows 40.00 remaining.
                buyMoney.Text = (GlovalVariable.BuyPay.total_money - GlovalVariable.BuyPay.buy_money).ToString("N");
                buyPoint.Text = (GlovalVariable.BuyPay.total_point - GlovalVariable.BuyPay.buy_point).ToString("N0");
                PayOkEvent();
                MessageInfo("退款成功", 0);
            }
            else
            {
                MessageInfo("退款失败:" + obj.message, 0);
            }
        }
        /// <summary>
        /// Pay type 1 and 2 send a refund request whose action depends on the type. Every other
        /// type records the refund as a store transaction through UpdateTransaction; type 13 passes
        /// the amount as points with money 0. refund_amount, refund_fee and total_fee all carry the
        /// line's amount, so the whole line is refunded.
        /// </summary>
        private FeedBack<JObject> RefundType(string order_sn, int paytype, string out_trade_no, string transaction_id,decimal buy_Money)
        {
            ReturnPayInfo info = new ReturnPayInfo();
            info.order_sn = order_sn;
            info.refund_amount = buy_Money;
            info.pay_type = paytype;
            info.refund_fee = buy_Money;
            info.total_fee = buy_Money;
            info.out_trade_no = out_trade_no;
            info.transaction_id = transaction_id;
            info.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> feedback;
            switch (paytype)
            {
                case 1:
                    info.action = "alipay/refund_services";
                    feedback = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(info), GlovalVariable.process, 0, "0");
                    break;
                case 2:
                    info.action = "weixin/refund_services";
                    feedback = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(info), GlovalVariable.process, 0, "0");
                    break;
                default:
                    if(paytype==13)
                    {
                        feedback = UpdateTransaction(order_sn, paytype, out_trade_no, transaction_id, 0, buy_Money);
                    }
                    else
                    {
                        feedback = UpdateTransaction(order_sn, paytype, out_trade_no, transaction_id, buy_Money);
                    }
                    break;
            }
            return feedback;
        }
        /// <summary>
        /// Builds a transaction record from the store fields of staticVariable.license and posts it
        /// with action order/add_store_transaction_records_services. pay_style 0 and pay_status 1
        /// are fixed. The member, sales and device fields are sent as the literal "0", and trade_no
        /// repeats out_trade_no. The post's FeedBack is returned unchanged to RefundType.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction(string order_sn, int paytype, string out_trade_no, string transaction_id, decimal buy_Money, decimal point = 0)
        {
            Transaction info = new Transaction();
            info.pay_money = buy_Money;
            info.order_sn = order_sn;
            info.pay_point = point;
            info.pay_type = paytype;
            info.pay_style = 0;
            info.pay_status = 1;
            info.company = staticVariable.license.company;
            info.filale = staticVariable.license.filiale;
            info.store = staticVariable.license.store;
            info.cashier = staticVariable.license.cashier;
            info.store_name = staticVariable.license.store_name;
            info.store_country = staticVariable.license.store_country;
            info.store_province = staticVariable.license.store_province;
            info.store_city = staticVariable.license.store_city;
            info.store_area = staticVariable.license.store_area;
            info.store_address = staticVariable.license.store_address;
            info.store_tel = staticVariable.license.store_tel;
            info.store_gps_x = staticVariable.license.store_gps_x;
            info.store_gps_y = staticVariable.license.store_gps_y;
            info.store_ip = "0:0:0:0";
            info.sales_user = "0";
            info.store_manager_user = "0";
            info.sales_guide_user = "0";
            info.sales_name = "0";
            info.sales_url = "0";
            info.store_manager_name = "0";
            info.sales_guide_name = "0";
            info.member_id = "0";
            info.member_name = "0";
            info.member_mobile = "0";
            info.member_url = "0";
            info.transaction_id = transaction_id;
            info.device_info = "0";
            info.appid = "0";
            info.mch_id = "0";
            info.trade_type = "1";
            info.fee_type = "CNY";
            info.bank_type = "本店";
            // Completion time is a timestamp generated at the moment of the call.
            info.time_end = PublicEvevt.GetTimeStamp();
            info.coupon_total_money = "0";
            info.coupon_count = "0";
            info.coupon_id = "0";
            info.coupon_fee_money = "0";
            info.trade_no = out_trade_no;
            info.out_trade_no = out_trade_no;
            info.action = "order/add_store_transaction_records_services";
            info.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(info), GlovalVariable.process, 0, "0");
        }
        //按下退款按钮
        private void OpenReturnMoney_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid G = (Grid)sender;
            Grid F = (Grid)G.Parent;
        }
        private void ReturnMoney_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        private void ReturnMoney_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// The confirm button dims to 0.4 while pressed and returns to full opacity when the
        /// pointer leaves it.
        /// </summary>
        private void PayOk_button_MouseLeave(object sender, MouseEventArgs e)
        {
            pay_ok_panel.Opacity = 1;
        }

        private void PayOk_button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            pay_ok_panel.Opacity = 0.4;
        }

        /// <summary>
        /// Confirms a settled order and returns to the badge. When the order came from outside
        /// (softvison), the result is reported through WaitResultClient with code 6001 and a
        /// receipt is printed if the printer check passes. ClearPayInfo runs last because the
        /// report and the receipt both read GlovalVariable.BuyPay, which it replaces.
        /// </summary>
        private void PayOk_button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pay_ok_panel.Opacity = 1;
            JS_payok.Visibility = Visibility.Visible;
            pay_ok_panel.Visibility = Visibility.Hidden;
            Lock_background.Visibility = Visibility.Hidden;
            AnimationPay(1);
            evbevio_panel.Visibility = Visibility.Hidden;
            SmallPay_Panel.Visibility = Visibility.Visible;
            if (GlovalVariable.softvison == true)
            {
                GlovalVariable.BuyPay.status = true;
                GlovalVariable.BuyPay.code = 6001;
                GlovalVariable.BuyPay.message = "支付成功";
                // The entire BuyPay record, including status, code and message, is serialized as
                // JSON and sent as the payment result.
                new WaitResultClient().SetPayResult(JsonConvert.SerializeObject(GlovalVariable.BuyPay));
            }
            Buy_List.Children.Clear();
            #region 小票打印
            if (GlovalVariable.softvison==true)
            {
                if(PublicEvevt.CheckPrinter(staticVariable.use_md5_key).status)
                {
                    // The receipt is identified only by the current order_sn.
                    new PrintPay(new CallbackInfo() { type = "order_sn", order_sn = GlovalVariable.BuyPay.order_sn });
                }
                else
                {
                    this.Dispatcher.Invoke(new System.Action(() => {
                    }));
                }
            }
            #endregion

            ClearPayInfo();
        }
        private void WriteBuyPay()
        {
        }

        /// <summary>
        /// Resets the order: softvison is turned off, BuyPay is replaced with an empty record, and
        /// every amount, point, count and change field is set back to zero.
        /// </summary>
        private void ClearPayInfo()
        {
            GlovalVariable.softvison = false;
            GlovalVariable.BuyPay = new BuyMoney();
            small_money.Text = "￥0.00";
            small_point.Text = "0";
            small_num.Text = "0";
            total_price.Text = "0.00";
            SalesPoint.Text = "0";
            buyMoney.Text = total_price.Text;
            buyPoint.Text = SalesPoint.Text;
            zhaolin_02.Text = "￥0.00";
        }
        //初始化超级账户系统
        void InitializeSystem()
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                try
                {
                    IconShow();
                }
                catch (Exception ex)
                {
                    Error_Box(ex.Message, 1);
                }
                host.Open();
                copyright.Content = "EVBEVIO SOFTWARE V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                cashier_no.Content = "设备号:" + SuperClass.staticVariable.cashier;
            }));
        }

        /// <summary>
        /// Binds the user level control to GlovalVariable._userlevel so its content follows that
        /// object.
        /// </summary>
        private void userlevelbutton()
        {
            userlevel.DataContext = GlovalVariable._userlevel;
        }
        /// <summary>
        /// One-shot: hides the message one second after MessageInfo starts the timer, then stops,
        /// so the next message needs a new Start.
        /// </summary>
        void errorMessage_Tick(object sender, EventArgs e)
        {
            messagebox.Visibility = Visibility.Hidden;
            errorMessage.Stop();
        }
        void errorbox_Tick(object sender, EventArgs e)
        {
            ErrorBox.Visibility = Visibility.Hidden;
            errorbox.Stop();
        }
        /// <summary>
        /// contentcount counts down from 60 with one label update per second. The tick after it
        /// passes 0 hides the label and stops the timer, so the countdown lasts about 61 seconds
        /// unless OpenBank or OpenApplePay hides it first.
        /// </summary>
        void messageCount(object sender, EventArgs e)
        {
            if (contentcount < 0)
            {
                MessageCount.Visibility = Visibility.Hidden;
                MessageCount.Content = "正在连接...";
                MsgCount.Stop();
            }
            else
            {
                MessageCount.Content = "等待银联通讯: " + contentcount;
                contentcount--;
            }
        }
        /// <summary>
        /// Shows a short message for one second. Colour 1 is light text on dark, and any other
        /// value is dark text on light.
        /// </summary>
        void MessageInfo(string info, int color = 0)
        {
            messagebox.Content = info;
            if (color == 1)
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));
                messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
            else
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
                messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
        }
        /// <summary>
        /// Same as MessageInfo but uses the separate ErrorBox and timer, so an error can show
        /// alongside a normal message. It defaults to the dark style.
        /// </summary>
        void Error_Box(string info, int color = 1)
        {
            ErrorBox.Content = info;
            if (color == 1)
            {
                ErrorBox.Background = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
                ErrorBox.Foreground = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));

                ErrorBox.Visibility = Visibility.Visible;
                errorbox.Start();
            }
            else
            {
                ErrorBox.Background = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
                ErrorBox.Foreground = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));

                ErrorBox.Visibility = Visibility.Visible;
                errorbox.Start();
            }
        }
        //动画事件
        void AnimationPay(int i)
        {
            if (i == 0)
            {

                DoubleAnimation myDoubleAnimation = new DoubleAnimation();
                Storyboard mySB = new Storyboard();
                myDoubleAnimation.From = (double)-100;
                myDoubleAnimation.To = (double)-335;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, sv);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                mySB.Children.Add(myDoubleAnimation);


                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)0;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, sv);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)335;
                myDoubleAnimation.To = (double)5;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, frame);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                mySB.Children.Add(myDoubleAnimation);
                mySB.Begin();
            }
            else
            {
                DoubleAnimation myDoubleAnimation = new DoubleAnimation();
                Storyboard mySB = new Storyboard();

                myDoubleAnimation.From = (double)-150;
                myDoubleAnimation.To = (double)5;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, sv);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                mySB.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)0.5;
                myDoubleAnimation.To = (double)1;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, sv);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Opacity)"));
                mySB.Children.Add(myDoubleAnimation);

                myDoubleAnimation = new DoubleAnimation();
                myDoubleAnimation.From = (double)250;
                myDoubleAnimation.To = (double)400;
                myDoubleAnimation.Duration = TimeSpan.FromMilliseconds(300);
                Storyboard.SetTarget(myDoubleAnimation, frame);
                Storyboard.SetTargetProperty(myDoubleAnimation, new PropertyPath("(Canvas.Left)"));
                mySB.Children.Add(myDoubleAnimation);
                mySB.Begin();
            }
        }
        /// <summary>
        /// Opens only one keyboard at a time, positioned from the payment panel's current Canvas
        /// position. It is given the page object for typename, so key input can reach that page.
        /// </summary>
        private void OpenKeyBoard(string typename)
        {
            if (keyboard == null)
            {
                coordinates.X = Canvas.GetLeft(evbevio_panel);
                coordinates.Y = Canvas.GetTop(evbevio_panel);
                keyboard = new KeyBoard(typename, FeedBackObject(typename), coordinates);
                keyboard.Closed += new EventHandler(keyboard_Closed);
                keyboard.Owner = this;
                keyboard.Show();
            }
        }
        /// <summary>
        /// Closing raises keyboard_Closed, which clears the field so OpenKeyBoard can create a new
        /// keyboard.
        /// </summary>
        private void CloseKeyBoard()
        {
            if (keyboard != null)
            {
                keyboard.Close();
            }
        }
        void keyboard_Closed(object sender, EventArgs e)
        {
            keyboard = null;
        }
        /// <summary>
        /// Leaves the current payment page and stops the QR countdown. When the QR panel is in
        /// store mode (storetype false) and has not reached its success view,
        /// GlovalVariable.overtime is set. Overtime is also set when no pay code panel exists. The
        /// QR panels are hidden and the back controls removed.
        /// </summary>
        private void BackHome()
        {
            screentimer.Stop();
            if (GlovalVariable.paycodepanel != null)
            {
                if (GlovalVariable.paycodepanel.storetype == false && GlovalVariable.paycodepanel.Payok_Panel.Visibility == Visibility.Hidden)
                {
                    GlovalVariable.overtime = true;
                }
                GlovalVariable.paycodepanel.PayCodeBj.Visibility = Visibility.Hidden;
                GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Hidden;
            }
            else
            {
                GlovalVariable.overtime = true;
            }
            LeftMenu_0.Visibility = Visibility.Hidden;
            BackMenu_0.Visibility = Visibility.Hidden;
            AnimationPay(1);
        }
        /// <summary>
        /// Fills and shows the QR panel only when it is hidden, so a repeated open request does not
        /// reset a QR code already on screen.
        /// </summary>
        private void OpenPayCodePanel(string typename, string barcode, decimal money)
        {
            if (GlovalVariable.paycodepanel.PayCodeBj.Visibility == Visibility.Hidden)
            {
                GlovalVariable.paycodepanel.SetWindows(typename, barcode, money);
                GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Hidden;
                GlovalVariable.paycodepanel.PayCodeBj.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Ticks once a second while a QR code is shown. For example, 90 ticks after code 103 the
        /// count reaches 0; the next tick resets it to 90, hides the QR panels and stops the timer.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
            if (timeout < 1)
            {
                timeout = 90;
                if (GlovalVariable.paycodepanel != null)
                {
                    GlovalVariable.paycodepanel.time_miao.Text = timeout.ToString();
                    GlovalVariable.paycodepanel.PayCodeBj.Visibility = Visibility.Hidden;
                    GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Hidden;
                }
                screentimer.Stop();
            }
            else
            {
                timeout--;
                if (GlovalVariable.paycodepanel != null)
                {
                    GlovalVariable.paycodepanel.time_miao.Text = timeout.ToString();
                }
            }
        }
        /// <summary>
        /// Callback that every payment page is subscribed to through sendmainHandler. 101/102 open
        /// and close the keyboard. 103 opens the QR panel. 104 reports a failure. 105 updates the
        /// QR status text. 106 handles success and coupon adjustments. 107 closes the QR panel. 108
        /// records a paid line and goes back. 109 reports a failure and goes back. 110 asks for a
        /// member card and password.
        /// </summary>
        public void PageSendInfo(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "")
        {
            #region 操作事件
            if (code == 101)//键盘打开
            {
                OpenKeyBoard(typename);
            }
            else if (code == 102)//键盘关闭
            {
                CloseKeyBoard();
            }
            #endregion
            #region 二维码打开操作
            else if (code == 103)//二维码打开
            {
                OpenPayCodePanel(typename, barcode, money);
                th2Info(typename);
                // Types ending in "_person" mark the QR panel as non-store mode; BackHome reads
                // this flag to decide whether to set the overtime flag.
                if (typename == "alipay_person" || typename == "weixin_person")
                {
                    GlovalVariable.paycodepanel.storetype = true;
                }
                else
                {
                    GlovalVariable.paycodepanel.storetype = false;
                }
                GlovalVariable.paycodepanel.UserNamePay.Text = "请打开手机扫一扫功能";
                timeout = 90;
                screentimer.Start();
            }
            else if (code == 104)//二维码状态失败
            {
                GlovalVariable.paycodepanel.PayCodeBj.Visibility = Visibility.Hidden;
                GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Hidden;
                // typename is either the fixed text for a successful reversal, shown as is, or an
                // error code that ErrorCode.errorMessage converts into its Sub_msg text.
                if(typename=="交易撤销成功")
                {
                    MessageInfo(typename, 1);
                }
                else
                {
                    MessageInfo(ErrorCode.errorMessage(typename).Sub_msg, 0);
                }                
            }
            else if (code == 105)//二维码状态
            {
                if (GlovalVariable.paycodepanel != null)
                {
                    GlovalVariable.paycodepanel.UserNamePay.Text = barcode;
                }
                MessageInfo(typename, 0);
            }
            else if (code == 106)
            {
                if (GlovalVariable.paycodepanel != null)
                {
                    GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Visible;
                    screentimer.Stop();
                }
                if (LeftMoney.Visibility == Visibility.Visible)
                {
                    // LeftMoney is visible only when an order with amounts is open. A success then
                    // marks the order as paying, which blocks leaving the panel and loading a
                    // different order.
                    GlovalVariable.BuyPay.paying = true;
                }
                if (typename == "coupon")
                {
                    // Coupon results arrive with the kind in barcode. Kind "1" multiplies the
                    // remaining amount by money as a rate: 100.00 × 0.8 shows 80.00 and sets
                    // buy_money to total − 80. Kind "2" shows total − money when the guard passes.
                    // Kind "4" takes money off the shown remainder. Kinds "2" and "4" set
                    // buy_money to money.
                    if (barcode == "1")
                    {
                        buyMoney.Text = (Convert.ToDecimal(buyMoney.Text) * money).ToString("N");
                        GlovalVariable.BuyPay.buy_money = GlovalVariable.BuyPay.total_money - Convert.ToDecimal(buyMoney.Text);
                    }
                    else if (barcode == "2")
                    {
                        if (GlovalVariable.BuyPay.total_money >= point)
                        {
                            buyMoney.Text = (GlovalVariable.BuyPay.total_money - money).ToString("N");
                            GlovalVariable.BuyPay.buy_money = money;
                        }
                    }
                    else if (barcode == "3")
                    {

                    }
                    else if (barcode == "4")
                    {
                        buyMoney.Text = (Convert.ToDecimal(buyMoney.Text) - money).ToString("N");
                        GlovalVariable.BuyPay.buy_money = money;
                    }
                }
                else
                {
                    LeftMenu_0.Visibility = Visibility.Hidden;
                    BackMenu_0.Visibility = Visibility.Hidden;
                    MessageInfo("支付成功", 0);
                }
            }
            else if (code == 107)
            {
                GlovalVariable.paycodepanel.PayCodeBj.Visibility = Visibility.Hidden;
                GlovalVariable.paycodepanel.Payok_Panel.Visibility = Visibility.Hidden;
                screentimer.Stop();
            }
            else if (code == 108)
            {
                if (LeftMoney.Visibility == Visibility.Visible)
                {
                    if (typename == "coupon")
                    {
                        if (barcode == "4")
                        {
                            // Only coupon kind "4" gets a refundable line here; its buy_money was
                            // already set by code 106, so no amount is added again.
                            GetBuyList(GlovalVariable.BuyPay.order_sn, out_trade_no, transaction_id, PublicEvevt.GetPay_Type(typename), money, point);
                        }
                    }
                    else
                    {
                        GetBuyList(GlovalVariable.BuyPay.order_sn, out_trade_no, transaction_id, PublicEvevt.GetPay_Type(typename), money, point);
                        // Adds this payment to the running totals. For example, a total of 100
                        // with payments of 30 and then 50 shows 20.00 remaining.
                        GlovalVariable.BuyPay.buy_money += money;
                        GlovalVariable.BuyPay.buy_point += point;
                        buyMoney.Text = (GlovalVariable.BuyPay.total_money - GlovalVariable.BuyPay.buy_money).ToString("N");
                        buyPoint.Text = (GlovalVariable.BuyPay.total_point - GlovalVariable.BuyPay.buy_point).ToString("N0");
                    }

                    // Checks for settlement only in order mode; payments made from the plain menu
                    // do not update the order state.
                    PayOkEvent();
                }
                BackHome();
            }
            else if (code == 109)
            {
                BackHome();
                MessageInfo(typename, 1);
            }
            else if (code == 110)
            {
                // Remembers which page asked for the member login, then resets the two-step
                // card/password panel to its card number step.
                pay_style = typename;
                pwd_info.Text = "请输入手机号码或刷会员卡号";
                password_panel.Visibility = Visibility.Visible;
                no_35.Text = null; no_36.Password = null;
                pwd_1.Visibility = Visibility.Visible;
                pwd_2.Visibility = Visibility.Hidden;
                no_35.Focus();
            }
            #endregion
        }
        /// <summary>
        /// Sets the QR panel's icon, icon size and position, colour and texts for the given payment
        /// type. A type not listed here leaves the panel showing whatever the previous type set.
        /// </summary>
        private void th2Info(string typename)
        {
            if (typename == "weixin_person" || typename == "weixin")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_weixin.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 41;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(247, 24, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(21, 155, 58));
                GlovalVariable.paycodepanel.pay_text.Text = "微信支付";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 微信 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "微信支付由财付通支付科技有限公司";
            }
            else if (typename == "alipay_person" || typename == "alipay")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_alipay.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 45;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(247, 22, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(84, 139, 230));
                GlovalVariable.paycodepanel.pay_text.Text = "支付宝支付";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 支付宝 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "支付宝由蚂蚁金融服务集团提供";
            }
            else if (typename == "zhongan")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_zhong.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 39;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(247, 26, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(21, 155, 58));
                GlovalVariable.paycodepanel.pay_text.Text = "众安千单";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 众安千单 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "千单由众安保险提供";
            }
            else if (typename == "vipcard")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_vipcard.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 45;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(247, 24, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(21, 155, 58));
                GlovalVariable.paycodepanel.pay_text.Text = "会员卡支付";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 会员卡 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "会员卡支付由上海领美提供";
            }
            else if (typename == "storepoint")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_storepoint.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 45;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(247, 24, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(21, 155, 58));
                GlovalVariable.paycodepanel.pay_text.Text = "店铺积分支付";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 积分 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "积分支付由上海领美提供";
            }
            else if (typename == "superpoint")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_superpoint.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 55;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(240, 15, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(21, 155, 58));
                GlovalVariable.paycodepanel.pay_text.Text = "超级积分支付";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 超级积分 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "超级积分支付由上海领美提供";
            }
            else if (typename == "jingdong")
            {
                GlovalVariable.paycodepanel.pay_Icon.Data = path_jingdong.Data;
                GlovalVariable.paycodepanel.pay_Icon.Height = 41;
                GlovalVariable.paycodepanel.pay_Icon.Margin = new Thickness(240, 24, 0, 0);
                GlovalVariable.paycodepanel.pay_Icon.Fill = new SolidColorBrush(Color.FromRgb(255, 40, 0));
                GlovalVariable.paycodepanel.pay_text.Text = "京东钱包";
                GlovalVariable.paycodepanel.text_1.Text = "欢迎使用 京东钱包 扫码支付";
                GlovalVariable.paycodepanel.company.Text = "京东钱包支付由京东金融提供";
            }
        }
        /// <summary>
        /// Returns the latest page object for a payment type name. An unknown name falls back to
        /// the alipay field. The result can be null if that type has not been opened yet.
        /// </summary>
        private object FeedBackObject(string TypeName)
        {
            switch (TypeName)
            {
                case "alipay":
                    return alipay;
                case "alipay_person":
                    return alipay_person;
                case "weixin":
                    return weixin;
                case "weixin_person":
                    return weixin_person;
                case "cash":
                    return cash;
                case "bank":
                    return bank;
                case "unionpay":
                    return unionpay;
                case "applepay":
                    return applepay;
                case "ele":
                    return ele;
                case "public_comment":
                    return public_comment;
                case "yi_qian_bao":
                    return yi_qian_bao;
                case "zhongan":
                    return zhongan;
                case "vipcard":
                    return vipcard;
                case "storepoint":
                    return storepoint;
                case "superpoint":
                    return superpoint;
                case "storedvalue":
                    return storedvalue;
                case "jingdong":
                    return jingdong;
                case "xinxin_point":
                    return xinxin_point;
                default:
                    return alipay;
            }
        }
        /// <summary>
        /// The order is settled when both the money still owed and the points still owed are zero
        /// or less. With exact money, only the narrow 138 px confirm panel is shown. With
        /// overpayment, change = paid − total (for example, paid 100 on a total of 95 shows change
        /// 5.00) and the wide 251 px panel is shown. Otherwise status returns to false and the
        /// confirm panel is hidden.
        /// </summary>
        private void PayOkEvent()
        {
            if (GlovalVariable.BuyPay.total_money - GlovalVariable.BuyPay.buy_money <= 0 && GlovalVariable.BuyPay.total_point - GlovalVariable.BuyPay.buy_point <= 0)
            {
                GlovalVariable.BuyPay.status = true;
                JS_payok.Visibility = Visibility.Hidden;
                pay_ok_panel.Visibility = Visibility.Visible;
                if (GlovalVariable.BuyPay.total_money - GlovalVariable.BuyPay.buy_money == 0)
                {
                    PayOk_button.Visibility = Visibility.Hidden;
                    PayOk_button2.Visibility = Visibility.Visible;
                    pay_ok_panel.Width = 138;
                }
                else
                {
                    GlovalVariable.BuyPay.change = GlovalVariable.BuyPay.buy_money - GlovalVariable.BuyPay.total_money;
                    zhaolin_02.Text = "￥" + GlovalVariable.BuyPay.change.ToString("N");
                    PayOk_button2.Visibility = Visibility.Hidden;
                    PayOk_button.Visibility = Visibility.Visible;
                    pay_ok_panel.Width = 251;
                }
            }
            else
            {
                GlovalVariable.BuyPay.status = false;
                JS_payok.Visibility = Visibility.Visible;
                pay_ok_panel.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Entry point for an order pushed through Service1. It switches the panel to order mode,
        /// 504 px wide with amounts shown.
        /// </summary>
        private void OpenSimplePay(string order_sn, decimal money, decimal point, double num)
        {
            evbevio_panel.Width = 504;
            LeftMenu_Panel.Visibility = Visibility.Hidden;
            LeftMoney.Visibility = Visibility.Visible;
            Canvas.SetLeft(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10);
            if (GlovalVariable.BuyPay.status == true || GlovalVariable.BuyPay.paying == true)
            {
                // While the previous order is paying or settled, only the same order_sn is
                // accepted, and only when its paid amounts do not exceed the new totals; any other
                // order is refused with an error. When no order is active, a fresh BuyMoney starts
                // for this order_sn.
                if (order_sn == GlovalVariable.BuyPay.order_sn && GlovalVariable.BuyPay.buy_money <= money && GlovalVariable.BuyPay.buy_point <= point)
                {

                }
                else
                {
                    Error_Box("上一个订单还未付完，不允许执行下一个订单，除非强行关闭", 1);
                    return;
                }
            }
            else
            {
                GlovalVariable.BuyPay = new BuyMoney();
                GlovalVariable.BuyPay.order_sn = order_sn;
                GlovalVariable.BuyPay.transaction_list = new List<BuyMoneyList>();
            }
            GlovalVariable.BuyPay.total_money = money;
            GlovalVariable.BuyPay.total_point = point;
            GlovalVariable.BuyPay.num = num;
            small_money.Text = money.ToString("C");
            small_point.Text = point.ToString("N0");
            // A count of 0 is displayed as 1; BuyPay.num keeps the value as received.
            if (num == 0)
            {
                num = 1;
            }
            small_num.Text = num.ToString();
            total_price.Text = money.ToString("N");
            SalesPoint.Text = point.ToString("N0");
            if (GlovalVariable.BuyPay.total_money == money && GlovalVariable.BuyPay.total_point == point)
            {
                buyMoney.Text = total_price.Text;
                buyPoint.Text = SalesPoint.Text;
            }
            else
            {
                buyMoney.Text = (GlovalVariable.BuyPay.total_money - GlovalVariable.BuyPay.buy_money).ToString("N");
                buyPoint.Text = (GlovalVariable.BuyPay.total_point - GlovalVariable.BuyPay.buy_point).ToString("N0");
            }
            // The lock background covers the rest of the screen. softvison marks the order as
            // externally driven: OpenPay then keeps BuyPay instead of starting a new order, and
            // confirm and close report their result back.
            Lock_background.Visibility = Visibility.Visible;
            GlovalVariable.softvison = true;
            Small_Panel_Animation(false, 0);
        }
        /// <summary>
        /// Service1 request to clear the order; it resets the same state as a confirmed payment.
        /// </summary>
        private void ClearEvbeVio()
        {
            ClearPayInfo();
        }
        /// <summary>
        /// Reopens the panel in order mode without touching BuyPay, so amounts already loaded stay
        /// as they are.
        /// </summary>
        private void OpenEvbeVio(string order_sn)
        {
            evbevio_panel.Width = 504;
            LeftMenu_Panel.Visibility = Visibility.Hidden;
            LeftMoney.Visibility = Visibility.Visible;
            Canvas.SetLeft(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10);
            GlovalVariable.softvison = true;
            Small_Panel_Animation(false, 0);
        }
        /// <summary>
        /// Updates the badge labels from Service1 and expands the badge if it is collapsed at 108
        /// px.
        /// </summary>
        private void SendTotalMoney(decimal money, decimal point, double num)
        {
            small_money.Text = money.ToString("C");
            small_point.Text = point.ToString("N0");
            small_num.Text = num.ToString();
            if (SmallEvbeVio.Width == 108)
            {
                Small_Panel_Animation(true ,0);
            }
        }
        //支付退出
        private void EvbeVioClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the close button while it is pressed; EvbeVioClose_MouseLeave restores it.
            Grid G = (Grid)sender;
            G.Opacity = 0.5;
        }
        private void EvbeVioClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Closing is allowed only when nothing is paying and the order is not settled. For an
            // externally driven order, the caller is told the order is unsettled (status false,
            // code 6001) and shopping continues. The order itself is not cleared.
            closeAuto.Opacity = 1;
            if (GlovalVariable.BuyPay.paying == false && GlovalVariable.BuyPay.status == false)
            {
                BackHome();
                Lock_background.Visibility = Visibility.Hidden;
                AnimationPay(1);
                evbevio_panel.Visibility = Visibility.Hidden;
                SmallPay_Panel.Visibility = Visibility.Visible;
                if (GlovalVariable.softvison == true)
                {
                    GlovalVariable.BuyPay.status = false;
                    GlovalVariable.BuyPay.code = 6001;
                    GlovalVariable.BuyPay.message = "未结算，并继续购物";
                    new WaitResultClient().SetPayResult(JsonConvert.SerializeObject(GlovalVariable.BuyPay));
                }
            }
            else
            {
                MessageInfo("支付正在进行不能退出", 1);
            }
        }
        private void EvbeVioClose_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid G = (Grid)sender;
            G.Opacity = 1;
        }
        //支付按钮
        private void Pay_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid G = (Grid)sender;
            G.Opacity = 1;
        }
        /// <summary>
        /// Records the press position so the release can tell a tap from a vertical scroll drag.
        /// Presses are ignored while the bank connection countdown is showing.
        /// </summary>
        private void Pay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MessageCount.Visibility == Visibility.Hidden)
            {
                mousePointOld = e.GetPosition(this);
                Grid G = (Grid)sender;
                G.Opacity = 0.6;
            }
        }
        private void Pay_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MessageCount.Visibility == Visibility.Hidden)
            {
                Grid M = (Grid)sender;
                M.Opacity = 1;
            }
            // A release counts as a tap when the pointer moved less than 5 px vertically. Grey
            // buttons are unconfigured, a settled order takes no further payments, and otherwise
            // the button's name (for example "P_cash") selects the payment in OpenPay.
            if (Math.Abs(e.GetPosition(this).Y - mousePointOld.Y) < 5)
            {
                if (GlovalVariable.BuyPay.status == false)
                {
                    Grid G = (Grid)sender;
                    if (G.Background.ToString() == PayButtonColor.ToString())
                    {
                        MessageInfo("您还没有设置这个支付", 1);
                        return;
                    }
                    else
                    {
                        OpenPay(G.Name);
                    }
                }
                else
                {
                    MessageInfo("订单已经支付完成", 1);
                }
            }
        }
        //滚动动画
        void touch_timer_Tick(object sender, EventArgs e)
        {
            if (scrollSteps < 20)
            {
                if (buttonOk == 0)
                {
                    if (scrollOffset < 16.5)
                    {
                        scrollOffset = 0;
                        scrollSteps = 0;
                        sv.ScrollToVerticalOffset(scrollOffset);
                        touch_timer.Stop();
                    }
                    else
                    {
                        scrollOffset = scrollOffset - 16.4;
                        scrollSteps = scrollSteps + 1;
                        sv.ScrollToVerticalOffset(scrollOffset);
                    }
                }
                else
                {
                    if (scrollOffset > 639.5)
                    {
                        scrollOffset = 656;
                        scrollSteps = 0;
                        sv.ScrollToVerticalOffset(scrollOffset);
                        touch_timer.Stop();
                    }
                    else
                    {
                        scrollOffset = scrollOffset + 16.4;
                        scrollSteps = scrollSteps + 1;
                        sv.ScrollToVerticalOffset(scrollOffset);
                    }
                }
            }
            else
            {
                scrollSteps = 0;
                touch_timer.Stop();
            }
        }
        /// <summary>
        /// Scroll state shared across ticks; scrollSteps is reset to 0 whenever a run ends, so each
        /// run gets its own 20-step limit.
        /// </summary>
        double scrollSteps = 0;
        double scrollOffset = 0;
        //支付窗拖动
        private void PayPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var dragObject = sender as FrameworkElement;
            isDragDropInEffect = true;
            points = e.GetPosition(null);
            dragObject.CaptureMouse();
            CloseKeyBoard();
        }
        private void PayPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragDropInEffect)
            {
                var dragObject = sender as FrameworkElement;
                isDragDropInEffect = false;
                dragObject.ReleaseMouseCapture();
            }
        }
        private void PayPanel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (isDragDropInEffect)
            {
                double x = e.GetPosition(null).X - points.X + Canvas.GetLeft(evbevio_panel);
                double y = e.GetPosition(null).Y - points.Y + Canvas.GetTop(evbevio_panel);
                // Keeps the panel's left edge between 10 and screen width − panel width − 10, and
                // its top between 10 and screen height − 570. At a limit it is pinned 0.1 px
                // inside it so dragging can continue. On a 1080 px high screen the top is held at
                // or below 509.9.
                if (Canvas.GetLeft(evbevio_panel) > 10 && Canvas.GetLeft(evbevio_panel) < GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10) { Canvas.SetLeft(evbevio_panel, x); }
                else if (Canvas.GetLeft(evbevio_panel) >= GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10) { Canvas.SetLeft(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 2] - evbevio_panel.Width - 10.1); }
                else { Canvas.SetLeft(evbevio_panel, 10.1); }
                if (Canvas.GetTop(evbevio_panel) > 10 && Canvas.GetTop(evbevio_panel) < GlovalVariable.superclass.GetScreen()[0, 3] - 570) { Canvas.SetTop(evbevio_panel, y); }
                else if (Canvas.GetTop(evbevio_panel) >= GlovalVariable.superclass.GetScreen()[0, 3] - 570) { Canvas.SetTop(evbevio_panel, GlovalVariable.superclass.GetScreen()[0, 3] - 570.1); }
                else { Canvas.SetTop(evbevio_panel, 10.1); }
                points = e.GetPosition(null);
            }
        }

        private void PayPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isDragDropInEffect)
            {
                var dragObject = sender as FrameworkElement;
                isDragDropInEffect = false;
                dragObject.ReleaseMouseCapture();
            }
        }
        /// <summary>
        /// Opens a payment page for a button name. Outside an externally driven order, each open
        /// starts a new BuyPay with a newly generated order_sn. Each page gets the amount from
        /// total_price, or the points from SalesPoint for point and coupon pages, is subscribed to
        /// PageSendInfo, shown in frame and slid in. Cases that return early skip the final lines
        /// that show the back controls.
        /// </summary>
        private void OpenPay(string TypeName)
        {
            if (GlovalVariable.softvison == false)
            {
                GlovalVariable.BuyPay = new BuyMoney();
                GlovalVariable.BuyPay.order_sn = PublicEvevt.GetOrder_SN();
                GlovalVariable.BuyPay.transaction_list = new List<BuyMoneyList>();
            }
            switch (TypeName)
            {
                case "P_alipay":
                    // With Alipay enabled, alipay_type true selects the store page, which also
                    // needs a working network. False selects the "_person" page, created with a
                    // final argument of 0.
                    if (SuperClass.SetupSystem.setupSystem.setupsystem.use_aliapy == true)
                    {
                        if (SuperClass.SetupSystem.setupSystem.setupsystem.alipay_type == true)
                        {
                            if (GlovalVariable.superclass.SearchNetworkConnections(1))
                            {
                                // Removing the previous back entry before each Navigate keeps the
                                // frame's navigation history from growing with every page opened.
                                frame.RemoveBackEntry();
                                alipay = new Alipay(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                                alipay.sendmainHandler += new Alipay.SendMainHandler(PageSendInfo);
                                frame.Navigate(alipay);
                                AnimationPay(0);
                                LeftMenu_0.Visibility = Visibility.Visible;
                                BackMenu_0.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                MessageInfo("没有连接网络请重试", 1);
                                return;
                            }
                        }
                        else
                        {
                            frame.RemoveBackEntry();
                            alipay_person = new Alipay_person(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn, 0);
                            alipay_person.sendmainHandler += new Alipay_person.SendMainHandler(PageSendInfo);
                            frame.Navigate(alipay_person);
                            AnimationPay(0);
                            LeftMenu_0.Visibility = Visibility.Visible;
                            BackMenu_0.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        MessageInfo("支付宝没有设置", 1);
                        return;
                    }
                    break;
                case "P_weixin":
                    if (SuperClass.SetupSystem.setupSystem.setupsystem.use_weixin == true)
                    {
                        if (SuperClass.SetupSystem.setupSystem.setupsystem.weixin_type == true)
                        {
                            if (GlovalVariable.superclass.SearchNetworkConnections(1))
                            {
                                frame.RemoveBackEntry();
                                weixin = new Weixin(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                                weixin.sendmainHandler += new Weixin.SendMainHandler(PageSendInfo);
                                frame.Navigate(weixin);
                                AnimationPay(0);
                                LeftMenu_0.Visibility = Visibility.Visible;
                                BackMenu_0.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                MessageInfo("没有连接网络请重试", 1);
                                return;
                            }
                        }
                        else
                        {
                            frame.RemoveBackEntry();
                            weixin_person = new Weixin_person(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn, 0);
                            weixin_person.sendmainHandler += new Weixin_person.SendMainHandler(PageSendInfo);
                            frame.Navigate(weixin_person);
                            AnimationPay(0);
                            LeftMenu_0.Visibility = Visibility.Visible;
                            BackMenu_0.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        MessageInfo("微信支付没有设置", 1);
                        return;
                    }
                    break;
                case "P_cash":
                    frame.RemoveBackEntry();
                    cash = new Cash(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                    cash.sendmainHandler += new Cash.SendMainHandler(PageSendInfo);
                    frame.Navigate(cash);
                    AnimationPay(0);
                    break;
                case "P_stored_value":
                    // Stored value and point cards are read from a background thread. The method
                    // returns at once, so the back controls are shown only when the card read
                    // succeeds.
                    new Thread(new ThreadStart(ReadCardInfo)) { IsBackground = true }.Start();
                    return;
                case "P_xinxin_point":
                    new Thread(new ThreadStart(ReadCardPoint)) { IsBackground = true }.Start();
                    return;
                case "P_bank":
                    // Shows the 60-second connection countdown, then signs in on a background
                    // thread. OpenBank opens the page or the fallback page and hides the countdown
                    // when done.
                    MessageCount.Content = "正在连接...";
                    contentcount = 60;
                    MessageCount.Visibility = Visibility.Visible;
                    MsgCount.Start();
                    new Thread(new ThreadStart(OpenBank)) { IsBackground = true }.Start();
                    break;
                case "P_applepay":
                    MessageCount.Content = "正在连接...";
                    contentcount = 60;
                    MessageCount.Visibility = Visibility.Visible;
                    MsgCount.Start();
                    new Thread(new ThreadStart(OpenApplePay)) { IsBackground = true }.Start();
                    return;
                case "P_returnpay":
                    frame.RemoveBackEntry();
                    returnpay = new ReturnPay();
                    returnpay.sendmainHandler += new ReturnPay.SendMainHandler(PageSendInfo);
                    frame.Navigate(returnpay);
                    AnimationPay(0);
                    break;
                case "P_ele":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        ele = new Ele_me(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                        ele.sendmainHandler += new Ele_me.SendMainHandler(PageSendInfo);
                        frame.Navigate(ele);
                        AnimationPay(0);
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_dzdp":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        public_comment = new Public_Comment(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                        public_comment.sendmainHandler += new Public_Comment.SendMainHandler(PageSendInfo);
                        frame.Navigate(public_comment);
                        AnimationPay(0);
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_yiqianbao":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        // The sign-in runs on a background thread and opens the page itself on
                        // success. With no network the panel goes straight back to its start.
                        new Thread(new ThreadStart(OpenYiqianbao)) { IsBackground = true }.Start();
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        BackHome();
                    }
                    return;
                case "P_zhongan":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        zhongan = new Zhongan(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                        zhongan.sendmainHandler += new Zhongan.SendMainHandler(PageSendInfo);
                        frame.Navigate(zhongan);
                        AnimationPay(0);
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_vipcard":
                    frame.RemoveBackEntry();
                    vipcard = new Vipcard(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                    vipcard.sendmainHandler += new Vipcard.SendMainHandler(PageSendInfo);
                    frame.Navigate(vipcard);
                    AnimationPay(0);
                    break;
                case "P_storepoint":
                    frame.RemoveBackEntry();
                    // Point amounts are displayed with "N0" and are parsed back as a decimal
                    // before being converted to int for the page.
                    storepoint = new StorePoint(Convert.ToInt32(Convert.ToDecimal(this.SalesPoint.Text)), GlovalVariable.BuyPay.order_sn);
                    storepoint.sendmainHandler += new StorePoint.SendMainHandler(PageSendInfo);
                    frame.Navigate(storepoint);
                    AnimationPay(0);
                    break;
                case "P_superpoint":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        superpoint = new SuperPoint(Convert.ToInt32(Convert.ToDecimal(this.SalesPoint.Text)), GlovalVariable.BuyPay.order_sn);
                        superpoint.sendmainHandler += new SuperPoint.SendMainHandler(PageSendInfo);
                        frame.Navigate(superpoint);
                        AnimationPay(0);
                        LeftMenu_0.Visibility = Visibility.Visible;
                        BackMenu_0.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_coupon":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        coupon = new Coupon(Convert.ToInt32(Convert.ToDecimal(this.SalesPoint.Text)), GlovalVariable.BuyPay.order_sn);
                        coupon.sendmainHandler += new Coupon.SendMainHandler(PageSendInfo);
                        frame.Navigate(coupon);
                        AnimationPay(0);
                        LeftMenu_0.Visibility = Visibility.Visible;
                        BackMenu_0.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_movieticket":
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        frame.RemoveBackEntry();
                        MovieTicket moviticket = new MovieTicket();
                        moviticket.sendmainHandler += new MovieTicket.SendMainHandler(PageSendInfo);
                        frame.Navigate(moviticket);
                        AnimationPay(0);
                        LeftMenu_0.Visibility = Visibility.Visible;
                        BackMenu_0.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageInfo("没有连接网络请重试", 1);
                        return;
                    }
                    break;
                case "P_jingdong":
                    {
                        frame.RemoveBackEntry();
                        jingdong = new JingDong(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                        jingdong.sendmainHandler += new JingDong.SendMainHandler(PageSendInfo);
                        frame.Navigate(jingdong);
                        AnimationPay(0);
                    }
                    break;
                // An unrecognised button name does nothing, and the back controls stay hidden.
                default:
                    return;
            }
            LeftMenu_0.Visibility = Visibility.Visible;
            BackMenu_0.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Started on a background thread, but the whole body runs inside Dispatcher.Invoke on the
        /// UI thread. A successful balance read opens the stored value page with the order amount,
        /// the card id from SearchCard and the card balance. A failed read shows the returned
        /// message, and an exception shows its full text.
        /// </summary>
        private void ReadCardInfo()
        {
            this.Dispatcher.Invoke(new System.Action(() => {
                try
                {
                    string message;
                    UInt32 restMoney;
                    if (sensencard.GetMoney(out message, out restMoney))
                    {
                        frame.RemoveBackEntry();
                        storedvalue = new Stored_Value(Convert.ToDecimal(this.total_price.Text), sensencard.SearchCard(), restMoney, GlovalVariable.BuyPay.order_sn);
                        storedvalue.sendmainHandler += new Stored_Value.SendMainHandler(PageSendInfo);
                        frame.Navigate(storedvalue);
                        LeftMenu_0.Visibility = Visibility.Visible;
                        BackMenu_0.Visibility = Visibility.Visible;
                        AnimationPay(0);
                    }
                    else
                    {
                        MessageInfo(message, 1);
                    }
                }
                catch (Exception ex)
                {
                    MessageInfo(ex.ToString(), 1);
                }
            }));

        }
        /// <summary>
        /// Same flow as ReadCardInfo, but reads the card's points and opens the point page with
        /// SalesPoint converted to int.
        /// </summary>
        private void ReadCardPoint()
        {
            this.Dispatcher.Invoke(new System.Action(() => {
                try
                {
                    string message;
                    UInt32 restPoint;
                    if (sensencard.GetPoint(out message, out restPoint))
                    {
                        frame.RemoveBackEntry();
                        xinxin_point = new Xinxin_Point(Convert.ToInt32(Convert.ToDecimal(this.SalesPoint.Text)), sensencard.SearchCard(), restPoint, GlovalVariable.BuyPay.order_sn);
                        xinxin_point.sendmainHandler += new Xinxin_Point.SendMainHandler(PageSendInfo);
                        frame.Navigate(xinxin_point);
                        LeftMenu_0.Visibility = Visibility.Visible;
                        BackMenu_0.Visibility = Visibility.Visible;
                        AnimationPay(0);
                    }
                    else
                    {
                        MessageInfo(message, 1);
                    }
                }
                catch (Exception ex)
                {
                    MessageInfo(ex.ToString(), 1);
                }
            }));
        }
        //打开壹钱包
        private void OpenYiqianbao()
        {
            if (PublicEvevt.Yi_Sign() == 0 && PublicEvevt.response.ResponseCode.ToString() == "00")
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    frame.RemoveBackEntry();
                    yi_qian_bao = new Yi_Qian_Bao(Convert.ToDecimal(this.total_price.Text), "");
                    yi_qian_bao.sendmainHandler += new Yi_Qian_Bao.SendMainHandler(PageSendInfo);
                    frame.Navigate(yi_qian_bao);
                    AnimationPay(0);
                    LeftMenu_0.Visibility = Visibility.Visible;
                    BackMenu_0.Visibility = Visibility.Visible;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageInfo("壹钱包签到失败", 1);
                }));
            }
        }
        //打开Apple_Pay
        private void OpenApplePay()
        {
            PublicEvevt.Union_Sign();
            if (PublicEvevt.response_xgd.ResponseCode == "00")
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    frame.RemoveBackEntry();
                    applepay = new Applepay(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                    applepay.sendmainHandler += new Applepay.SendMainHandler(PageSendInfo);
                    frame.Navigate(applepay);
                    AnimationPay(0);
                    LeftMenu_0.Visibility = Visibility.Visible;
                    BackMenu_0.Visibility = Visibility.Visible;
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageInfo("NFC设备通讯失败", 1);
                }));
            }
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                MessageCount.Visibility = Visibility.Hidden;
                MsgCount.Stop();
            }));
        }
        //打开银联 
        private void OpenBank()
        {
            PublicEvevt.Union_Sign();
            if (PublicEvevt.response_xgd.ResponseCode == "00")
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    frame.RemoveBackEntry();
                    unionpay = new Unionpay(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                    unionpay.sendmainHandler += new Unionpay.SendMainHandler(PageSendInfo);
                    frame.Navigate(unionpay);
                    AnimationPay(0);
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    MessageInfo("无银联设备,转为记账功能", 1);
                    frame.RemoveBackEntry();
                    bank = new Bank(Convert.ToDecimal(this.total_price.Text), GlovalVariable.BuyPay.order_sn);
                    bank.sendmainHandler += new Bank.SendMainHandler(PageSendInfo);
                    frame.Navigate(bank);
                    AnimationPay(0);
                }));
            }
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                MessageCount.Visibility = Visibility.Hidden;
                MsgCount.Stop();
            }));
        }
        /// <summary>
        /// Non-null while an update run is active; AutoTimerUpdate starts a new run only when it is
        /// null, so runs never overlap.
        /// </summary>
        internal Thread threadUpdate;
        private void AutoTimerUpdate(object sender, EventArgs e)
        {
            if (threadUpdate == null)
            {
                threadUpdate = new Thread(AutoUpdate);
                threadUpdate.IsBackground = true;
                threadUpdate.Start();
            }
        }
        /// <summary>
        /// Uploads stored errors, then asks the update service for a file list. Each listed file
        /// whose local copy fails CheckFileVersion is downloaded to a temporary file, checked
        /// against the listed MD5 and copied into place. SuperUpdate.exe goes next to the running
        /// executable; every other file goes to SuperTemp under the roaming AppData folder. If any
        /// file was replaced, the update bubble slides in.
        /// </summary>
        internal void AutoUpdate()
        {
            GlovalVariable.superclass.UploadError();
            bool have_super = false;
            FeedBack<JObject> feedback1 = GlovalVariable.superclass.POSTInterface(staticVariable.API_Website, "{\"action\":\"update/starter_edition_update\",\"t_key\":\"" + 5 + "_" + new superClass().AESDecrypt(staticVariable.T_Key[5]) + "\"}", 5, 0, "0");
            if (feedback1.status)
            {
                WebClient webclient = new WebClient();
                string dirPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\SuperTemp\";
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                // Converts the untyped result into AutoUpdateSoft by serializing it and
                // deserializing it into the typed class.
                AutoUpdateSoft rz = JsonConvert.DeserializeObject<AutoUpdateSoft>(JsonConvert.SerializeObject(feedback1.result));
                // Uses rz.num as the number of entries read from rz.list.
                for (int i = 0; i < rz.num; i++)
                {
                    if (!CheckFileVersion(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + rz.list[i].file_name, rz.list[i].ciphertext, rz.list[i].version).status)
                    {
                        try
                        {
                            string folder;
                            if (rz.list[i].file_name == "SuperUpdate.exe")
                            {
                                folder = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                            }
                            else
                            {
                                folder = dirPath;
                            }
                            string target = System.IO.Path.Combine(folder, rz.list[i].file_name);
                            // Skips any file name that resolves outside its target folder, such as
                            // one containing "..\".
                            if (!IsInsideFolder(folder, target))
                            {
                                continue;
                            }
                            // Downloading to a temporary file means a partial or mismatched
                            // download never overwrites the target. The finally block deletes the
                            // temporary file even when the loop continues early.
                            string tempFile = System.IO.Path.GetTempFileName();
                            try
                            {
                                webclient.DownloadFile(rz.list[i].url, tempFile);
                                if (GetMd5(tempFile) != rz.list[i].ciphertext)
                                {
                                    continue;
                                }
                                File.Copy(tempFile, target, true);
                            }
                            finally
                            {
                                File.Delete(tempFile);
                            }
                            // Set only after a file has actually been copied, so a run in which
                            // every download failed or mismatched shows no bubble.
                            have_super = true;
                        }
                        catch
                        {

                        }

                    }
                }
            }
            if (have_super == true)
            {
                // Builds the shared PublicEvevt.AESB storyboard on the UI thread. The bubble rises
                // 180 px from just below the screen and fades in over 200 ms.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    PublicEvevt.AESB = new Storyboard();
                    AnimationEvent(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3], GlovalVariable.superclass.GetScreen()[0, 3] - 180, 200, "Canvas.Top");
                    AnimationEvent(Update_Panel, 0, 1, 200, "Opacity");
                    PublicEvevt.AESB.Completed += new EventHandler(Updatepanel_Completed);
                    PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
                    PublicEvevt.AESB.Begin();
                }));
            }
            // Clears the guard so the next 30-minute tick can start another run.
            threadUpdate = null;
        }
        /// <summary>
        /// Fires 30 seconds after the bubble appears, moves it back off the bottom of the screen,
        /// and stops the timer.
        /// </summary>
        private void UpdateTimerEvent(object sender, EventArgs e)
        {
            Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3]);
            update_timer.Stop();
        }
        /// <summary>
        /// Appends one animation to PublicEvevt.AESB, which must already be created. The property
        /// name is wrapped in parentheses, so "Canvas.Top" becomes the attached-property path
        /// "(Canvas.Top)".
        /// </summary>
        void AnimationEvent(DependencyObject sender, double from, double to, double duration, string property)
        {
            PublicEvevt.AE = new DoubleAnimation();
            PublicEvevt.AE.From = from;
            PublicEvevt.AE.To = to;
            PublicEvevt.AE.Duration = TimeSpan.FromMilliseconds(duration);
            Storyboard.SetTarget(PublicEvevt.AE, sender);
            Storyboard.SetTargetProperty(PublicEvevt.AE, new PropertyPath("(" + property + ")"));
            PublicEvevt.AESB.Children.Add(PublicEvevt.AE);
        }
        /// <summary>
        /// FillBehavior.Stop would drop the bubble back off screen, so its Top is set explicitly to
        /// screen height − 175. The children are cleared so the next run starts with an empty
        /// storyboard, and the 30-second hide timer starts.
        /// </summary>
        void Updatepanel_Completed(object sender, EventArgs e)
        {
            Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3] - 175);
            PublicEvevt.AESB.Children.Clear();
            update_timer.Start();
        }

        /// <summary>
        /// 验证文件校验
        /// </summary>
        /// <param name="file">路径</param>
        /// <param name="md5">正确的md5（密文）</param>
        /// <param name="version">正确版本号（明文）</param>
        public FeedBack<JObject> CheckFileVersion(string file, string md5, string version)
        {
            FeedBack<JObject> feedback = new FeedBack<JObject>();
            feedback.status = true;
            if (!File.Exists(file))
            {
                feedback.status = false;
                feedback.code = 1003;
            }
            else
            {
                FileVersionInfo FV = FileVersionInfo.GetVersionInfo(file);
                if (FV.FileVersion == "" || FV.FileVersion == null)
                {
                    if (FV.FileVersion != version)
                    {
                        feedback.status = false;
                    }
                    else
                    {
                        if (GetMd5(file) != md5)
                        {
                            feedback.status = false;
                        }
                    }
                }
                else
                {
                    string file_md5 = GetMd5(file);
                    if (file_md5 != md5)
                    {
                        feedback.status = false;
                    }

                }
            }
            return feedback;
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath, and the folder gets a trailing separator so
        /// "C:\App" does not match "C:\AppData\x". The comparison ignores case. For example, folder
        /// "C:\App" with path "C:\App\..\x.exe" resolves to "C:\x.exe" and returns false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = System.IO.Path.GetFullPath(folder);
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            return System.IO.Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the file's MD5 as 32 lowercase hex characters; the comparisons with the server's
        /// value are exact, so the case must match.
        /// </summary>
        private string GetMd5(string file)
        {
            using (var m5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    var md5 = m5.ComputeHash(stream);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < md5.Length; i++)
                    {
                        sb.Append(md5[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
        }
        //气泡
        private void Enter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
            label.Opacity = 0.4;
        }

        private void Enter_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Opacity = 1;
            // cancel hides the bubble and stops its timer. enter opens the restart confirmation.
            // enter_password_yes runs the pending tool when the MD5 of the typed password equals
            // lock_password, and otherwise leaves the panel open. enter_password_no just closes
            // the panel.
            if (sender == cancel)
            {
                Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3]);
                update_timer.Stop();
            }
            else if (sender == enter)
            {
                updateClose_Panel.Visibility = Visibility.Visible;
                Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3]);
            }
            else if (sender == enter_password_yes)
            {
                if (SuperClass.SetupSystem.setupSystem.setupsystem.lock_password == GlovalVariable.superclass.GetMD5Str(passwordBox.Password))
                {
                    PasswordPanel_SET.Visibility = Visibility.Hidden;
                    password_set(password_page_index);
                }
            }
            else if (sender == enter_password_no)
            {
                PasswordPanel_SET.Visibility = Visibility.Hidden;
            }
        }

        private void Enter_MouseLeave(object sender, MouseEventArgs e)
        {
            Label label = (Label)sender;
            label.Opacity = 1;
        }
        //修改气泡
        private void UpdateClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid g = (Grid)sender;
            g.Opacity = 1;
            Canvas.SetTop(Update_Panel, GlovalVariable.superclass.GetScreen()[0, 3]);
            update_timer.Stop();
        }

        /// <summary>
        /// Starts SuperUpdate.exe from the application base folder, then closes the window and
        /// shuts the application down. If the start fails, the error is shown and the application
        /// keeps running.
        /// </summary>
        private void OpenUpdate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
            label.Opacity = 1;
            try
            {
                System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "SuperUpdate.exe");
                updateClose_Panel.Visibility = Visibility.Hidden;
                this.Close();
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {

                Error_Box(ex.Message, 1);
            }

        }

        /// <summary>
        /// These two handlers dismiss the restart confirmation without updating.
        /// </summary>
        private void CloseUpdateExit_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
            label.Opacity = 1;
            updateClose_Panel.Visibility = Visibility.Hidden;
        }

        private void CloseUpdateClose_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid g = (Grid)sender;
            g.Opacity = 1;
            updateClose_Panel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The Enter key acts on the card text box or the password box. The part of the control's
        /// name after its first three characters parses as step 35 or 36.
        /// </summary>
        private void card_no_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (sender.GetType().Name == "TextBox")
                {
                    regist_nemu(Convert.ToInt32(((TextBox)sender).Name.Substring(3)));
                }
                else
                {
                    regist_nemu(Convert.ToInt32(((PasswordBox)sender).Name.Substring(3)));
                }
            }
        }

        private void regist_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Opacity = 0.4;
        }

        /// <summary>
        /// The part of the label's name after its first seven characters parses as the step number
        /// passed to regist_nemu.
        /// </summary>
        private void regist_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            Label lb = (Label)sender;
            lb.Opacity = 1;
            regist_nemu(Convert.ToInt32(lb.Name.Substring(7)));
        }

        /// <summary>
        /// Closes the member login panel without clearing its fields.
        /// </summary>
        private void pwdnum_37_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            password_panel.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Step 35 moves from the card number to the password. Step 36 first checks the card, then
        /// the password: the password is sent as the MD5 of a fixed prefix plus what was typed.
        /// Both requests run on the UI thread, so the window waits for them. On success the
        /// member's id, name and mobile go to the page named by pay_style and the panel resets.
        /// </summary>
        private void regist_nemu(int index)
        {
            if (index == 35)
            {
                pwd_info.Text = "请输入密码";
                pwd_1.Visibility = Visibility.Hidden;
                pwd_2.Visibility = Visibility.Visible;
                no_36.Focus();
            }
            else if (index == 36)
            {
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, "{\"cashier\":\"" + staticVariable.license.cashier + "\",\"customer\":\"" + no_35.Text + "\",\"action\":\"vipcard/store_check_card_services\",\"t_key\":\"" + 2 + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[2]) + "\"}", 2, 0, "0");
                if (feedback.status)
                {
                    FeedBack<JObject> userinfoF = GlovalVariable.superclass.POSTInterface(staticVariable.customer_Website, "{\"cashier\":\"" + staticVariable.license.cashier + "\",\"customer\":\"" + no_35.Text + "\",\"pay_password\":\"" + GlovalVariable.superclass.GetMD5Str("oin" + no_36.Password) + "\",\"action\":\"user/check_pay_pwd_services\",\"t_key\":\"" + 3 + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[3]) + "\"}", 3, 2, no_35.Text);
                    if (userinfoF.status)
                    {
                        if (pay_style == "vipcard")
                        {
                            vipcard.sendPayOK(userinfoF.result["member_id"].ToString(), userinfoF.result["member_name"].ToString(), userinfoF.result["member_mobile"].ToString());
                        }
                        else if (pay_style == "storepoint")
                        {
                            storepoint.sendPayOK(userinfoF.result["member_id"].ToString(), userinfoF.result["member_name"].ToString(), userinfoF.result["member_mobile"].ToString());
                        }
                        else if (pay_style == "superpoint")
                        {
                            superpoint.sendPayOK(userinfoF.result["member_id"].ToString(), userinfoF.result["member_name"].ToString(), userinfoF.result["member_mobile"].ToString());
                        }
                        password_panel.Visibility = Visibility.Hidden;
                        no_35.Text = null; no_36.Password = null;
                        pwd_1.Visibility = Visibility.Visible;
                        pwd_2.Visibility = Visibility.Hidden;
                        pwd_info.Text = "请输入会员卡号";
                    }
                    else if (userinfoF.message == "会员编号错误")
                    {
                        no_35.Text = null; no_36.Password = null;
                        pwd_info.Text = "请输入会员卡号";
                        pwd_2.Visibility = Visibility.Hidden;
                        pwd_1.Visibility = Visibility.Visible;
                        no_35.Focus();
                        MessageInfo(userinfoF.message, 0);
                    }
                    else
                    {
                        no_36.Password = null;
                        no_36.Focus();
                        MessageInfo(userinfoF.message, 0);
                    }
                }
                else
                {
                    no_35.Text = null; no_36.Password = null;
                    pwd_info.Text = "请输入会员卡号";
                    pwd_2.Visibility = Visibility.Hidden;
                    pwd_1.Visibility = Visibility.Visible;
                    no_35.Focus();
                    MessageInfo(feedback.message, 0);
                }
            }
        }
        /// <summary>
        /// The index comes from the grid's name after its first seven characters. 0 shows the
        /// registration panel in the member window. 1 to 3 open one-at-a-time windows that clear
        /// their own field when closed. The member menu and its background are always hidden
        /// afterwards.
        /// </summary>
        private void MemberEvent(int index)
        {
            switch (index)
            {
                case 0:
                    member.registes_panel.Visibility = Visibility.Visible;
                    break;
                case 1:
                    if(activate_member == null)
                    {
                        activate_member = new Activate_member();
                        activate_member.Owner = this;
                        activate_member.Closed += (object s, EventArgs arg) => { activate_member = null; };
                        activate_member.Show();
                    }
                    break;
                case 2:
                    if(setrecharge == null)
                    {
                        setrecharge = new SetReCharge();
                        setrecharge.Owner = this;
                        setrecharge.Closed += (object s, EventArgs arg) => { setrecharge = null; };
                        setrecharge.Show();
                    }
                    break;
                case 3:
                    if(memberlist == null)
                    {
                        memberlist = new MemberList();
                        memberlist.Owner = this;
                        memberlist.Closed+=(object s,EventArgs arg)=> { memberlist = null; };
                        memberlist.Show();
                    }
                    break;
                default:
                    break;
            }
            vip_panel.Visibility = Visibility.Hidden;
            vip_Background.Visibility = Visibility.Hidden;
        }
        private void MemberMouseUp(object sender, MouseButtonEventArgs e)
        {
            MemberEvent(Convert.ToInt32(((Grid)sender).Name.Substring(7)));
        }

        /// <summary>
        /// On Enter, compares the MD5 of the typed password with lock_password. The box is cleared
        /// either way; the panel closes and the pending tool runs only on a match.
        /// </summary>
        private void checkPWD(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                bool passwordMatches = GlovalVariable.superclass.GetMD5Str(passwordBox.Password) == SuperClass.SetupSystem.setupSystem.setupsystem.lock_password;
                PasswordPanel_SET.Visibility = passwordMatches == true ? Visibility.Hidden : Visibility.Visible;
                passwordBox.Password = "";
                if (passwordMatches == true)
                {
                    password_set(password_page_index);
                }
            }
        }

        /// <summary>
        /// Moves bg under the hovered member menu entry by copying the entry's margin.
        /// </summary>
        private void MemberMouseEnter(object sender, MouseEventArgs e)
        {
            bg.Margin = ((Grid)sender).Margin;
            bg.Visibility = Visibility.Visible;
        }

        private void MemberMouseLeave(object sender, MouseEventArgs e)
        {
            bg.Visibility = Visibility.Hidden;
        }
    }

   
}
