/*
 * Drives a points checkout page. The cashier confirms a whole-number points amount and cycles an
 * icon to pick one of four payment modes. The chosen mode then posts to the payment API; for QR
 * payments it also polls until the trade is paid, closed or timed out. Handlers run on the
 * dispatcher thread and start worker threads, which marshal back with Dispatcher.Invoke and report
 * to the host through numeric sendmainHandler codes. On success, the shared transaction field is
 * filled and uploaded to the store, customer, head-office and API servers on separate threads.
 * trade_no is rebuilt after each finished attempt.
 */
using AopSdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using SuperClass.Route;
using SuperClass.SetupSystem;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ThoughtWorks.QRCode.Codec;
using DPUruNet;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows.Threading;
using RecognizeNumber;

namespace EvbeVio
{
    /// <summary>
    /// SuperPoint.xaml 的交互逻辑
    /// </summary>
    public partial class SuperPoint : System.Windows.Controls.Page
    {
        /// <summary>
        /// Shared helper for POSTInterface and the AES calls. Several methods instead create a new
        /// superClass, or use GlovalVariable.superclass, for the same kinds of call.
        /// </summary>
        private SuperClass.superClass superclass=new SuperClass.superClass();
        /// <summary>
        /// Time of the last accepted confirm click. enterMouseUp drops clicks within 300 ms of it.
        /// Because it starts at construction time, a click in the first 300 ms after the page is
        /// built is dropped too.
        /// </summary>
        private DateTime TempTime = DateTime.Now;
        /// <summary>
        /// Worker thread handles. Each is aborted and replaced before a new thread of the same role
        /// starts, so at most one of each runs from this page. MainPay_Thread carries the QR and
        /// barcode workers and also the upload started by sendPayOK.
        /// </summary>
        private Thread MainPay_Thread;
        private Thread Pay_Thread;
        private Thread Company_Thread;
        private Thread Customer_Thread;
        private Thread Api_Thread;
        /// <summary>
        /// Merchant order number sent as out_trade_no. It joins, as text, a GetTimeStamp value, a
        /// random integer from 0 to 999998 (Next's upper bound is exclusive) and the store id. It
        /// is built in the constructor and rebuilt after MonitorPayStatus returns and after a
        /// fingerprint payment succeeds, so a repeat attempt on the same page sends a new number.
        /// </summary>
        private string trade_no;
        /// <summary>
        /// One-second countdown used only while a QR trade is polled; screenTimer raises
        /// GlovalVariable.overtime when timeout runs out.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before MonitorPayStatus asks the server to close the trade; reset to 90 at
        /// the start of each poll run and again when the countdown fires.
        /// </summary>
        private int timeout = 90;
        private decimal PayMoney=0;
        /// <summary>
        /// Points to charge, parsed from ModifyMoney in ModifyMoney_TextChanged. Every request body
        /// and every local record takes its amount from here, not from the text box.
        /// </summary>
        private decimal Pay_Point=0;
        private string typeName = "superpoint";
        private string payBank = "Superpoint";
        /// <summary>
        /// Order number given to the constructor. Empty means no order, and GetPrintType picks the
        /// receipt suffix from that.
        /// </summary>
        private string order_sn = "";
        /// <summary>
        /// Reply parsed from superpoint_response. UpdateTransaction reads its transaction_id, so it
        /// must be set before any UpdateInfo thread starts; every shown path sets it first.
        /// </summary>
        private CallbackInfo callbackinfo;
        /// <summary>
        /// Code copied from the hidden barcode box by UI_SecondBarPay and sent by GetBarPay.
        /// </summary>
        private string auth_code;
        /// <summary>
        /// Member details put into transaction. They come from the QR reply, from the matched
        /// fingerprint row or from sendPayOK's arguments. UpdateInfo_Customer routes on the first
        /// four characters of vipcard_no.
        /// </summary>
        private string vipcard_no;
        private string vipcard_name;
        private string vipcard_mobile;
        /// <summary>
        /// Selected mode: 0 the customer scans a QR code, 1 the cashier scans the customer's phone
        /// code, 2 fingerprint, 3 member-card password. BuyPayType cycles it 0→1→2→3→0, and
        /// enterMouseUp branches on it.
        /// </summary>
        private int PayType;
        //-------------------------------------------------//
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "",
                                        string transaction_id = "");
        /// <summary>
        /// Host callback. Every handler calls it without a null check, so it must be assigned
        /// before the page takes input. With code 104, the error text travels in the typename
        /// argument.
        /// </summary>
        public SendMainHandler sendmainHandler;
        /// <summary>
        /// Kinds of message the fingerprint callback passes to SendMessage.
        /// </summary>
        private enum Action2
        {
            SendBitmap,
            SendMessage
        }
        private delegate void SendMessageCallback(Action2 action, object payload);
        /// <summary>
        /// Runs FingerPayEvent. That thread only opens the reader and arms an async capture; the
        /// matching itself runs later in the SDK's capture callback.
        /// </summary>
        private Thread FingerPay_Thread;
        /// <summary>
        /// Wraps currentReader. enterMouseUp and CompareFingerPrint dispose the old reader through
        /// it before taking _readers[0], so only one handle is held at a time.
        /// </summary>
        public Reader CurrentReader
        {
            get
            {
                return currentReader;
            }
            set
            {
                currentReader = value;
            }
        }

        private Reader currentReader;
        private ReaderCollection _readers;
        /// <summary>
        /// Template of the stored row being compared in CompareMatch. After a match it is the
        /// matched member's template, and part of it is hashed into
        /// transaction.fingerprint_template.
        /// </summary>
        private Fmd firstFinger;
        /// <summary>
        /// Template extracted from the latest capture, compared against every stored row in turn.
        /// </summary>
        private Fmd secondFinger;
        /// <summary>
        /// 0.1 s timer that puts the normal fingerprint image back after a failed match; see
        /// timer_Tick.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();    //申明定时器
        /// <summary>
        /// Counts ticks of timer so the error image stays up for two ticks before it is replaced.
        /// </summary>
        private int timer_num = 0;  //显示效果标志位
        /// <summary>
        /// Makes MonitorPayStatus send code 105 at most once per poll run, however many 6002
        /// replies arrive.
        /// </summary>
        private bool buymessage = false;
        //=======================================================
        private bool fingerFlag = false;
        /// <summary>
        /// Record shared by the fingerprint path, UpdateTransaction and the three upload threads.
        /// Each upload method sets its own trade_type and t_key on this one object just before
        /// serializing it.
        /// </summary>
        private Transaction transaction = new Transaction();
        //=======================================================
        public SuperPoint(int money,string order_Sn="")        //构造函数
        {
            InitializeComponent();
            // XAML wires TextChanged, so this assignment already runs ModifyMoney_TextChanged and
            // sets Pay_Point from the constructor argument. For money 0 the text is "0" and
            // Pay_Point is 0, which enterMouseUp later refuses.
            ModifyMoney.Text = money.ToString();
            ModifyMoney.Focus();
            //--------------------------//
            trade_no = PublicEvevt.GetTimeStamp() + new System.Random().Next(0, 999999) + staticVariable.license.store;
            //--------------------------//
            order_sn = order_Sn;
            //--------------------------//
            screentimer.Tick += new EventHandler(screenTimer);
            // screenTimer ticks once a second. It is started by MonitorPayStatus, not here, so
            // nothing counts down until a QR trade is polled.
            screentimer.Interval = TimeSpan.FromSeconds(1);
            //--------------------------//
            timer.Tick += new EventHandler(timer_Tick);
            // timer_Tick runs every 100 ms, but only while the wrong-finger image is shown after a
            // failed match.
            timer.Interval = TimeSpan.FromSeconds(0.1);
        }
        /*
         * ------------------------------------------------------------------------------
         * 点击切换条码支付、指纹支付和密码支付
         * ------------------------------------------------------------------------------
         */
        private void sao_MonseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BuyPayType();
        }

        /// <summary>
        /// Each branch shows the icon and caption of the mode it switches into, resets the page
        /// with backPayHome, and then animates. The visible path slides from Canvas.Top 14 up past
        /// the top of the 70-pixel clipped canvas while the other path rises from 70 into view, and
        /// the caption fades out. sao_1 and sao_2 swap roles on every click, so each branch must
        /// move the path that is currently showing.
        /// </summary>
        private void BuyPayType()
        {
            // 0 to 1: sao_2 takes the phone-barcode icon and slides in while sao_1, holding the QR
            // icon, slides out.
            if (PayType == 0)      //条码支付
            {
                this.sao_2.Data = this.beisao.Data;  //把二维码加到第二个位置
                this.sao_text.Text = "手机条码支付";
                backPayHome();
                //---------------------------
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                // From 14 to -36 lifts the 36-pixel path until its bottom edge sits at 0, just
                // outside the clipped canvas.
                da.From = 14;
                da.To = -36;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 70;
                da.To = 14;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                // The caption fades from fully visible to transparent over 2000 ms, so it only
                // shows briefly after each switch.
                da.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Opacity)", new object[0]));
                sb.Children.Add(da);
                da = null;

                sb.Begin();
                sb.FillBehavior = FillBehavior.Stop;
                sb = null;
                //---------------------------
                
                PayType = 1;
            }
            else if (PayType == 1)   //指纹支付
            {
                // 1 to 2: the fingerprint path is narrower and taller, so sao_1 is resized to
                // 30×43 and moved to left 6 before it slides in.
                this.sao_1.Data = this.zhiwen.Data;
                this.sao_1.Width = 30;
                this.sao_1.Height = 43;
                Canvas.SetLeft(this.sao_1,6);
                this.sao_text.Text = "指纹支付";
                backPayHome();
                //---------------------------
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.From = 14;
                da.To = -36;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 70;
                // Stops at 11 rather than 14, so the 43-pixel path ends at 54, inside the 70-pixel
                // canvas.
                da.To = 11;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                da.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Opacity)", new object[0]));
                sb.Children.Add(da);
                da = null;

                sb.Begin();
                sb.FillBehavior = FillBehavior.Stop;
                sb = null;
                //---------------------------
                PayType = 2;
            }
            else if (PayType == 2)     //密码支付
            {
                // 2 to 3: sao_2 takes the password icon and slides in over the fingerprint icon.
                this.sao_2.Data = this.mima.Data;  //把密码键盘加到第二个位置
                this.sao_text.Text = "密码键支付";
                backPayHome();
                //---------------------------
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.From = 14;
                // Ends at -45 instead of -36 because sao_1 still has the 43-pixel fingerprint
                // height; at -45 its bottom edge is at -2, out of view.
                da.To = -45;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 70;
                da.To = 14;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                da.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Opacity)", new object[0]));
                sb.Children.Add(da);
                da = null;

                sb.Begin();
                sb.FillBehavior = FillBehavior.Stop;
                sb = null;
                //---------------------------
                PayType = 3;
            }
            else if (PayType == 3)   //扫码支付
            {
                // 3 to 0: sao_1 gets the QR icon back, together with its 36×36 size and left 3,
                // undoing the fingerprint sizing from the 1-to-2 step.
                this.sao_1.Data = this.zhusao.Data;
                this.sao_1.Width = 36;
                this.sao_1.Height = 36;
                Canvas.SetLeft(this.sao_1, 3);
                this.sao_text.Text = "顾客扫码支付";
                backPayHome();
                //---------------------------
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.From = 14;
                da.To = -36;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 70;
                da.To = 14;
                da.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Canvas.Top)", new object[0]));
                sb.Children.Add(da);
                da = null;

                da = new DoubleAnimation();
                da.From = 1;
                da.To = 0;
                da.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da, this.sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da, new PropertyPath("(Opacity)", new object[0]));
                sb.Children.Add(da);
                da = null;
                sb.Begin();
                sb.FillBehavior = FillBehavior.Stop;
                sb = null;
                //---------------------------
                PayType = 0;
            }
        }
        /*
         * ------------------------------------------------------------------------------
         * 返回超级积分支付主界面
         * ------------------------------------------------------------------------------
         */
        public void backPayHome()
        {
            // Puts the page back to amount entry. It hides and disables the barcode box so scanner
            // input no longer reaches barcode_KeyDown, restores the green confirm button and
            // refocuses the amount box. The success icons, prompt visibility and Qiehuan are left
            // as they are.
            barcode.Visibility = Visibility.Collapsed;
            barcode.IsEnabled = false;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            enterButton.IsEnabled = true;
            ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;
            enterButton.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Collapsed;
            sao_1.IsEnabled = true;
            sao_2.IsEnabled = true;
            textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        /*
         * ------------------------------------------------------------------------------
         * 进入按钮相关
         * ------------------------------------------------------------------------------
         */
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the button while it is pressed; the release handler restores full opacity.
            enterButton.Opacity = 0.6;
        }
        //====================================================================
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // The host gets code 102 before enterMouseUp runs, including clicks that enterMouseUp
            // then drops as too quick.
            sendmainHandler(102, typeName);
            enterMouseUp();
        }
        /*
         * ------------------------------------------------------------------------------
         * 修改支付金额文本框相关
         * ------------------------------------------------------------------------------
         */
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Strips one leading zero per change. Assigning Text raises TextChanged again, so
            // "007" becomes "07" and then "7". A lone "0" is kept and gives Pay_Point 0. Empty
            // text leaves Pay_Point at its previous value, which is why enterMouseUp checks the
            // length first.
            if (ModifyMoney.Text != "")
            {
                if (ModifyMoney.Text.Substring(0, 1) == "0" && ModifyMoney.Text.Length > 1)    //如果首字母是0
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(1);
                }
                // Keeps the caret at the end after the text may have been rewritten.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                Pay_Point = Convert.ToDecimal(ModifyMoney.Text);
            }
        }
        //====================================================================
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Digits from the main row and the number pad pass, and so does Return. Every other
            // key is marked handled so it never reaches the box, so a decimal point or sign cannot
            // be typed.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                //不做任何操作
            }
            else
            {
                if (e.Key != Key.Return)
                {
                    e.Handled = true;
                }
            }
        }
        //====================================================================
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        //====================================================================
        private void ModifyMoney_TouchDown(object sender, TouchEventArgs e)
        {

        }
        //====================================================================
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click only notifies the host with code 101; the amount is not changed here.
            sendmainHandler(101, typeName);
        }
        /*
         * ------------------------------------------------------------------------------
         * 执行进入相应的操作
         * ------------------------------------------------------------------------------
         */
        private void enterMouseUp()
        {
            // Debounce: a click less than 300 ms after the last accepted one is dropped. TempTime
            // is only updated at the end of an accepted click. Example: with a click accepted at 0
            // ms, a click at 200 ms is ignored and one at 350 ms is handled.
            if ((DateTime.Now - TempTime).TotalMilliseconds > 300)    //如果距离时间自最后一个出小于300毫秒就过滤掉
            {
                if (ModifyMoney.Text.Length > 0)      //如果输入了金额就不再进行判断
                {
                    // After a success screen the button reads "完成收款". That click reports code 108
                    // with order_sn and points and returns before TempTime is updated.
                    if (textBlock.Text == "完成收款")
                    {
                        sendmainHandler(108, typeName, order_sn, Pay_Point);
                        return;
                    }
                    else if (Convert.ToDecimal(ModifyMoney.Text) > 0)
                    {
                        // Mode 0 shows the waiting screen, then runs MainPayEvent on a background
                        // thread, because it blocks on HTTP calls and on polling that can last
                        // about 90 s.
                        if (PayType == 0)   //扫码支付
                        {
                            UI_StarMainPay();
                            if (MainPay_Thread != null)
                            {
                                MainPay_Thread.Abort();
                                MainPay_Thread = null;
                            }
                            MainPay_Thread = new Thread(MainPayEvent);
                            MainPay_Thread.IsBackground = true;
                            MainPay_Thread.Start();
                        }
                        else if (PayType == 1)   //手机条码
                        {
                            // Mode 1 only shows and focuses the hidden barcode box. Payment starts
                            // when the scanner sends Enter to barcode_KeyDown.
                            UI_StarBarPay();
                        }
                        else if (PayType == 2)  //指纹支付
                        {
                            //------------------------------------------------------
                            //开启线程
                            if (staticVariable.CheckMySQL == true)
                            {
                                //------------------------------------------
                                //获取reader设备
                                try
                                {
                                    // Fingerprint mode needs the local database, because stored
                                    // templates are read from cashier_users. _readers[0] throws
                                    // when no reader is attached, and the catch turns that into
                                    // code 104.
                                    _readers = ReaderCollection.GetReaders();
                                    //------------------------------------------
                                    //设置之前先释放原来的设备
                                    if (CurrentReader != null)
                                    {
                                        CurrentReader.Dispose();
                                        CurrentReader = null;
                                    }
                                    //------------------------------------------
                                    //设置当前的reader
                                    CurrentReader = _readers[0];
                                    if (!OpenReader()) throw new InvalidOperationException();
                                    // A reader that does not open ends in the catch below, like a
                                    // missing one. The handle it opened is cancelled and disposed here,
                                    // and CompareFingerPrint reopens the reader on the worker
                                    // thread.
                                    if (currentReader != null)
                                    {
                                        currentReader.CancelCapture();
                                        currentReader.Dispose();
                                    }
                                    UI_StartFingerPay();
                                    //------------------------------------------
                                    //开启线程
                                    if (FingerPay_Thread != null)
                                    {
                                        FingerPay_Thread.Abort();
                                        FingerPay_Thread = null;
                                    }
                                    // FingerPayEvent only arms the capture and returns. The match
                                    // runs in CompareMatch when the SDK reports a capture.
                                    FingerPay_Thread = new Thread(FingerPayEvent);
                                    FingerPay_Thread.IsBackground = true;
                                    FingerPay_Thread.Start();
                                }
                                catch
                                {
                                    sendmainHandler(104, "指纹设备没有连接", "");
                                }
                            }
                            else
                            {
                                sendmainHandler(104, "没有数据库不能使用指纹支付", "");
                            }

                        }
                        else if (PayType == 3)      //密码键支付
                        {
                            // Mode 3 shows the waiting screen and sends code 110 to the host. The
                            // payment request itself is made by sendPayOK, which takes the member
                            // details from its caller.
                            UI_StarMainPay();
                            PassWord();
                        }
                    }
                    else
                    {
                        sendmainHandler(104, "付款积分不能为'0'");
                    }
                }
                else
                {
                    sendmainHandler(104, "付款积分不能为空");
                }
                TempTime = DateTime.Now;
            }
        }
        //====================================================================
        private void UI_SuccessPay()    //支付成功界面
        {
            // Success screen. The button is re-enabled with the text "完成收款", which enterMouseUp
            // checks to send code 108 on the next click. It touches WPF elements, so worker
            // threads reach it through Dispatcher.Invoke.
            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;
            label_Top.Visibility = Visibility.Collapsed;
            lable_text.Visibility = Visibility.Collapsed;
            text_back.Visibility = Visibility.Collapsed;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        //====================================================================
        private void BackHome()
        {
            // Used after a failed attempt. It restores amount entry and the mode switcher, resets
            // the fingerprint image and hides its panel. The button text becomes "一键收款", while
            // backPayHome sets "确认金额"; enterMouseUp compares against neither.
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Collapsed;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
            enterButton.Opacity = 1;
            label_Top.Visibility = Visibility.Visible;
            lable_text.Visibility = Visibility.Visible;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
            fin_panel.Visibility = Visibility.Collapsed;
            Qiehuan.IsEnabled = true;
        }
        //====================================================================
        private void screenTimer(object sender, EventArgs e)
        {
            // From 90, ninety ticks bring timeout to 0, and the 91st tick sets
            // GlovalVariable.overtime, about 91 s after Start. The timer then stops and timeout
            // goes back to 90; MonitorPayStatus reacts to the flag.
            if (timeout < 1)
            {
                GlovalVariable.overtime = true;
                timeout = 90;
                screentimer.Stop();
            }
            else
            {
                timeout--;
            }
        }

        //创建Timer时钟        
        private void timer_Tick(object sender, EventArgs e)
        {
            // The first tick only moves timer_num from 0 to 1. The second restores the normal
            // image, resets the counter and stops the timer, so the error image stays about 0.2 s.
            if (timer_num == 1)  //已经完成该效果
            {
                timer_num = 0;
                fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
                this.timer.Stop();
            }
            else
            {
                timer_num++;
            }
        }
        //====================================================================
        private string GetPrintType()
        {
            // Receipt type for PrintPay: typeName plus "_se" when no order number was given, and
            // typeName plus "_hs" when one was.
            string type = "";
            if (order_sn == "")
            {
                type = typeName + "_se";
            }
            else
            {
                type = typeName + "_hs";
            }
            return type;
        }

        /*
         * ------------------------------------------------------------------------------
         * 实时监控交易付款状态
         * ------------------------------------------------------------------------------
         */
        private FeedBack<JObject> MonitorPayStatus(string transaction_id)
        {
            // Blocks the calling worker thread and polls notify_services every 400 ms. It stops
            // when the server reports payment or a final code, or when the timeout path closes the
            // trade. Returns the reply that ended the loop; its status is true only when the
            // server's notify reply said so.
            FeedBack<JObject> fb = new FeedBack<JObject>();
            //-------------------------------------------------------
            GlovalVariable.overtime = false;
            // Shared timeout state is reset first, so a flag left over from an earlier run does
            // not cancel this trade at once.
            timeout = 90;   //重置为90秒
            buymessage = false;
            // The DispatcherTimer belongs to the UI thread, so starting and stopping it from this
            // worker goes through Dispatcher.Invoke.
            this.Dispatcher.Invoke(new Action(() =>
            {
                screentimer.Start();
            }));
            //-------------------------------------------------------
            PayInfo payinfo=new PayInfo();
            // One request body serves every poll; only t_key is rebuilt each round.
            payinfo.money = Pay_Point;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = transaction_id;
            payinfo.action = typeName + "/notify_services";
            //-------------------------------------------------------
            while (true)
            {
                // The pause comes first, so even the first query is sent 400 ms after the QR reply
                // arrived.
                Thread.Sleep(400);
                // On timeout the trade is closed through StopPayMonitor. A successful close ends
                // the loop with code 6005 and sends 107 to the host. A 6014 reply ends it without
                // 107. Any other close reply leaves overtime true, so the close is tried again
                // next round while polling goes on.
                if (GlovalVariable.overtime == true)
                {
                    FeedBack<JObject> fb2 = StopPayMonitor(transaction_id);
                    if (fb2.status == true)
                    {
                        fb.status = false;
                        fb.code = 6005;
                        fb.result = fb2.result;
                        fb.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            sendmainHandler(107, "");
                            screentimer.Stop();
                        }));
                        break;
                    }
                    else if (fb2.code == 6014)  //不允许撤销交易
                    {
                        fb.status = false;
                        fb.code = 6014;
                        fb.result = fb2.result;
                        fb.message = "不允许撤销交易";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            screentimer.Stop();
                        }));
                        break;
                    }
                }
                //------------------------------------
                payinfo.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
                // t_key is "5_" plus the decrypted T_Key[5], and the same index is passed as
                // POSTInterface's third argument. The other calls pair "3_", "6_" and "7_" with 3,
                // 6 and 7 in the same way.
                FeedBack<JObject> fb2e = superclass.POSTInterface(staticVariable.API_Website, JsonConvert.SerializeObject(payinfo), 5);  //查看是否支付成功
                if (fb2e.status == true)
                {
                    fb = fb2e;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        screentimer.Stop();
                    }));
                    break;
                }
                else if (fb2e.code == 6005 || fb2e.code == 6003)
                {
                    fb = fb2e;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        screentimer.Stop();
                    }));
                    break;
                }
                else if (fb2e.code == 6002 && buymessage == false)    //如果是买家正在付款就发送消息
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        sendmainHandler(105, "买家正在付款", fb2e.message);
                    }));
                    buymessage = true;
                }
            }
            //-------------------------------------------------------
            trade_no = PublicEvevt.GetTimeStamp() + new System.Random().Next(0, 999999) + staticVariable.license.store;
            // trade_no has just been rebuilt, so a retry on this page creates a new trade.
            // buymessage is cleared for the next run.
            buymessage = false;
            //-------------------------------------------------------
            return fb;
        }
        //=======================================================================
        private FeedBack<JObject> StopPayMonitor(string transaction_id)
        {
            // Posts close_services for the trade id under key 6. Its status and code decide how
            // MonitorPayStatus leaves the loop.
            PayInfo payinfo = new PayInfo();
            payinfo.money = Pay_Point;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = transaction_id;
            payinfo.action = typeName + "/close_services";
            payinfo.t_key = "6_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[6]);
            return superclass.POSTInterface(staticVariable.API_Website, JsonConvert.SerializeObject(payinfo), 6);
        }
        /*
         * ------------------------------------------------------------------------------
         * 执行在线支付相应的操作
         * ------------------------------------------------------------------------------
         */
        private void MainPayEvent()
        {
            // QR flow on a worker thread: create the trade, hand code_url to the host with code
            // 103, poll until settled, then record and print. Either failure returns to BackHome
            // and sends code 104 with the server's message.
            FeedBack<JObject> fb = GetPayBarcode();
            if (fb.status == true)
            {
                //-------------------------------
                this.Dispatcher.Invoke(new Action(() =>
                {
                    sendmainHandler(103, typeName, (string)fb.result["code_url"], Pay_Point);
                }));
                //---------------------------------
                FeedBack<JObject> fb2 = MonitorPayStatus((string)fb.result["transaction_id"]);
                // The member fields and callbackinfo come from superpoint_response. callbackinfo
                // gets the receipt type and order number before PrintPay uses it.
                if (fb2.status == true)
                {
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(fb2.result["superpoint_response"].ToString());
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;
                    vipcard_no = fb2.result["superpoint_response"]["member_id"].ToString();
                    vipcard_name = fb2.result["superpoint_response"]["member_name"].ToString();
                    vipcard_mobile = fb2.result["superpoint_response"]["member_mobile"].ToString();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        UI_SuccessPay();
                        //-------------------------------
                        sendmainHandler(106, typeName, order_sn, Pay_Point);
                    }));
                    // UpdateInfo posts the record to the store server and then starts the
                    // customer, API and company uploads. It reads callbackinfo, which is already
                    // set at this point.
                    if (Pay_Thread != null)
                    {
                        Pay_Thread.Abort();
                        Pay_Thread = null;
                    }
                    Pay_Thread = new Thread(UpdateInfo);
                    Pay_Thread.IsBackground = true;
                    Pay_Thread.Start();
                    //-------------------------------
                    BuyMoneyList bml = new BuyMoneyList();
                    // Adds the payment to GlovalVariable.BuyPay.transaction_list with the mode
                    // number in pay_type and the server's trade number in transaction_id.
                    bml.out_trade_no = trade_no;
                    bml.transaction_id = callbackinfo.trade_no;
                    bml.typename = typeName;
                    bml.trade_type = true;
                    bml.pay_type = PayType;
                    bml.pay_time = DateTime.Now;
                    bml.money = Pay_Point;
                    GlovalVariable.BuyPay.transaction_list.Add(bml);
                    //-------------------------------
                    if (GlovalVariable.softvison == false)
                    {
                        // A receipt is printed only when softvison is false and CheckPrinter
                        // passes. A failed check is reported as code 104, but the payment stays
                        // recorded.
                        FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            PrintPay print_pay;
                            // Constructing PrintPay with callbackinfo is the whole print call
                            // here; the object is not kept.
                            print_pay = new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                sendmainHandler(104, checkprint.message);
                            }));
                        }
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        BackHome();
                        sendmainHandler(104, fb2.message);
                    }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }
        //====================================================================
        private void UI_StarMainPay()
        {
            // Waiting screen. It greys and disables the confirm button, hides the amount and
            // disables Qiehuan, so the mode cannot change while a worker thread reads PayType.
            enterButton.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Collapsed;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        //====================================================================
        private FeedBack<JObject> GetPayBarcode()  // create pay barcode
        {
            // Creates the QR trade through pay_services with points, order and trade_no. On
            // success, MainPayEvent reads code_url and transaction_id from the reply's result.
            PayInfo payinfo = new PayInfo();
            payinfo.money = Pay_Point;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/pay_services";
            //---------------------------------
            payinfo.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
            return superclass.POSTInterface(staticVariable.API_Website, JsonConvert.SerializeObject(payinfo), 5);
        }
        //======================================================================
        //======================================================================
        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            // The scanner types the code into the hidden box and ends with Enter, which starts the
            // barpay worker. UI_SecondBarPay copies barcode.Text into auth_code before the thread
            // starts, so the worker never reads the TextBox.
            if (e.Key == Key.Enter|| e.Key == Key.Return)
            {
                UI_SecondBarPay();
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                    MainPay_Thread = null;
                }
                MainPay_Thread = new Thread(BarpayEvent);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }
        /*
         * ------------------------------------------------------------------------------
         * 执行静态码相应的操作
         * ------------------------------------------------------------------------------
         */
        private void BarpayEvent()
        {
            // Direct charge with the scanned code, with no polling. Success needs status true,
            // code "40000" and the matching message. With status true but another code or message,
            // no branch runs and the screen stays as UI_SecondBarPay left it.
            FeedBack<JObject> fb = GetBarPay();
            if (fb.status == true)
            {
                // callbackinfo is parsed before the code check, so it is set on every reply whose
                // status is true.
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>((string)fb.result["superpoint_response"].ToString());
                callbackinfo.type = GetPrintType();
                callbackinfo.order_sn = order_sn;
                if ((string)fb.result["code"] == "40000" && (string)fb.result["message"] == "会员卡条码支付返回")
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        UI_SuccessPay();
                        //-------------------------------
                        sendmainHandler(106, typeName, order_sn, Pay_Point);
                    }));
                    if (Pay_Thread != null)
                    {
                        Pay_Thread.Abort();
                        Pay_Thread = null;
                    }
                    Pay_Thread = new Thread(UpdateInfo);
                    Pay_Thread.IsBackground = true;
                    Pay_Thread.Start();
                    //-------------------------------
                    BuyMoneyList bml = new BuyMoneyList();
                    bml.out_trade_no = trade_no;
                    bml.transaction_id = callbackinfo.trade_no;
                    bml.typename = typeName;
                    bml.trade_type = true;
                    bml.pay_type = PayType;
                    bml.pay_time = DateTime.Now;
                    bml.money = Pay_Point;
                    GlovalVariable.BuyPay.transaction_list.Add(bml);
                    //-------------------------------
                    if (GlovalVariable.softvison == false)
                    {
                        FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            PrintPay print_pay;
                            
                            print_pay = new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                sendmainHandler(104, checkprint.message);
                            }));
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }
        //========================================================================
        private void UI_StarBarPay()    //显示扫描code界面
        {
            // Shows the barcode box and focuses it so scanner keystrokes land there. Its opacity
            // is 0 in XAML, so it takes input without being seen.
            enterButton.IsEnabled = false;
            Qiehuan.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Collapsed;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;
            barcode.IsEnabled = true;
            barcode.Text = "";
            barcode.Focusable = true;
            barcode.Visibility = Visibility.Visible;
            barcode.Focus();
            label_Top.Content = "请扫取顾客手机条码";
            lable_text.Content = "使用多功能条码枪扫取二维码或条形码";
            
        }
        //========================================================================
        private void UI_SecondBarPay()    //扫描code之后的界面变化
        {
            // Collapses the box so later scans are not typed into it, and copies the scanned code
            // into auth_code.
            barcode.Visibility = Visibility.Collapsed;
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        //======================================================================
        private FeedBack<JObject> GetBarPay()  //create barpay trade record
        {
            // barpay_services carries auth_code in addition to the fields GetPayBarcode sends.
            PayInfo payinfo = new PayInfo();
            payinfo.money = Pay_Point;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no=trade_no;
            payinfo.auth_code = auth_code;
            payinfo.action = typeName + "/barpay_services";
            //---------------------------------
            payinfo.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
            return superclass.POSTInterface(staticVariable.API_Website, JsonConvert.SerializeObject(payinfo), 5);
        }
        /*
*-----------------------------------------------------------------------------------------------------
* 更新会员交易记录
*-----------------------------------------------------------------------------------------------------
*/
        private void Updaterecord()
        {
            // Builds a new Transaction from callbackinfo and the licence fields and posts it to
            // the store server. Only if that post succeeds is the same record sent to
            // customer_Website.
            Transaction tdinfo=new Transaction();
            tdinfo.pay_money = PayMoney;
            tdinfo.order_sn = order_sn;
            tdinfo.pay_point = Pay_Point;
            tdinfo.pay_type = PublicEvevt.GetPay_Type(typeName);
            tdinfo.pay_style = PayType;
            tdinfo.pay_status = PublicEvevt.GetPay_Status(typeName);
            tdinfo.company = staticVariable.license.company;
            tdinfo.filale = staticVariable.license.filiale;     //分店
            tdinfo.store = staticVariable.license.store;
            tdinfo.cashier = staticVariable.license.cashier;
            tdinfo.store_name = staticVariable.license.store_name;
            tdinfo.store_country = staticVariable.license.store_country;
            tdinfo.store_province = staticVariable.license.store_province;
            tdinfo.store_city = staticVariable.license.store_city;
            tdinfo.store_area = staticVariable.license.store_area;
            tdinfo.store_address = staticVariable.license.store_address;
            tdinfo.store_tel = staticVariable.license.store_tel;
            tdinfo.store_gps_x = staticVariable.license.store_gps_x;
            tdinfo.store_gps_y = staticVariable.license.store_gps_y;
            tdinfo.store_ip = "0:0:0:0";
            tdinfo.sales_user = "0";
            tdinfo.store_manager_user = "0";
            tdinfo.sales_guide_user = "0";
            tdinfo.sales_name = "0";
            tdinfo.sales_url = "0";
            tdinfo.store_manager_name = "0";
            tdinfo.sales_guide_name = "0";
            tdinfo.member_id = callbackinfo.member_id;
            tdinfo.member_name = callbackinfo.member_name;
            tdinfo.member_mobile = callbackinfo.member_mobile;
            tdinfo.member_url = "0";
            tdinfo.transaction_id = callbackinfo.transaction_id;
            tdinfo.device_info = "0";
            tdinfo.appid = "0";
            tdinfo.mch_id = "1";
            tdinfo.trade_type = "0";
            tdinfo.fee_type = "superpoint";
            tdinfo.bank_type = payBank;
            tdinfo.time_end = PublicEvevt.GetTimeStamp();
            tdinfo.coupon_total_money = "0";
            tdinfo.coupon_count = "0";
            tdinfo.coupon_id = "0";
            tdinfo.coupon_fee_money = "0";
            tdinfo.trade_no = trade_no;
            tdinfo.out_trade_no = trade_no;
            tdinfo.action= "transactions/add_transaction_records";
            tdinfo.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> fb = superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(tdinfo), GlovalVariable.process);
            if (fb.status == true)
            {
                //----返还交易记录给顾客----------
                tdinfo.t_key = "3_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[3]);
                // The customer copy goes under key 3, with the member id as the last argument,
                // like UpdateInfo_Customer.
                superclass.POSTInterface(staticVariable.customer_Website, JsonConvert.SerializeObject(tdinfo), 3, 2, callbackinfo.member_id);
            }
        }

        /*
         * ================================================================================
         * 检查读取设备是否存在
         * ================================================================================
         */

        private bool OpenReader()
        {
            Constants.ResultCode result;
            // Opens the reader with cooperative priority. On failure it shows a modal box with the
            // result code and returns false, and the callers stop.
            result = currentReader.Open(Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + result);
                return false;
            }

            return true;
        }

        //===============================================================================
        private void UI_StartFingerPay()
        {
            // Swaps the prompt labels for the fingerprint panel, and locks the button and the mode
            // switcher while capture runs.
            label_Top.Visibility = Visibility.Collapsed;
            lable_text.Visibility = Visibility.Collapsed;
            fin_panel.Visibility = Visibility.Visible;
            enterButton.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Collapsed;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        //==============================================================================
        private void UI_SuccessFingerPay()    //支付成功界面
        {
            // Same end state as UI_SuccessPay, except that it also hides fin_panel and restores
            // its normal image.
            fin_panel.Visibility = Visibility.Collapsed;
            fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;
            label_Top.Visibility = Visibility.Collapsed;
            lable_text.Visibility = Visibility.Collapsed;
            text_back.Visibility = Visibility.Collapsed;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        /*
         * ================================================================================
         * 执行指纹相应的操作
         * ================================================================================
         */
        private void FingerPayEvent()
        {
            // Worker entry point. It returns as soon as the capture is armed, leaving the SDK to
            // call CompareMatch.
            CompareFingerPrint();
        }
        //===========================================================
        private void CompareFingerPrint()
        {
            //-------------------------------------------------------
            //获取reader设备
            _readers = ReaderCollection.GetReaders();
            //-------------------------------------------------------
            //设置之前先释放原来的设备
            if (CurrentReader != null)
            {
                // Any reader handle left from before is released before _readers[0] is taken, so
                // only one handle is held.
                CurrentReader.Dispose();
                CurrentReader = null;
            }
            //-------------------------------------------------------
            //设置当前的reader
            CurrentReader = _readers[0];
            if (!OpenReader()) return;
            //-------------------------------------------------------
            //比较指纹
            StartCaptureAsync(CompareMatch);
        }
        //===========================================================
        private bool StartCaptureAsync(Reader.CaptureCallback OnCaptured)
        {
            //捕捉图像
            currentReader.On_Captured += new Reader.CaptureCallback(OnCaptured);

            // Returns false when the capture could not start; CaptureFingerAsync has already shown
            // the error by then.
            if (!CaptureFingerAsync())
            {
                return false;
            }

            return true;
        }
        //==================================================================
        private bool CaptureFingerAsync()
        {
            try
            {
                // GetStatus throws for a reader that is neither ready nor busy, and calibrates one
                // that asks for it. The catch below shows that message and returns false.
                GetStatus();
                // The capture uses the ANSI image format, default processing and the first
                // resolution the reader lists. A non-success start code is turned into an
                // exception for the catch.
                Constants.ResultCode captureResult = currentReader.CaptureAsync(Constants.Formats.Fid.ANSI, Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, currentReader.Capabilities.Resolutions[0]);
                if (captureResult != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult);
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + ex.Message);
                return false;
            }
        }
        //===============================================================
        private void GetStatus()
        {
            // Refreshes the reader's status. A failed status query throws with the SDK result
            // code.
            Constants.ResultCode result = currentReader.GetStatus();

            if (result != Constants.ResultCode.DP_SUCCESS)
            {
                throw new Exception("" + result);
            }

            // A busy reader is accepted as it is; only a reader that is not busy is checked for
            // calibration or readiness.
            if (currentReader.Status.Status != Constants.ReaderStatuses.DP_STATUS_BUSY)
            {
                if (currentReader.Status.Status == Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION)
                {
                    currentReader.Calibrate();
                }
                else if (currentReader.Status.Status != Constants.ReaderStatuses.DP_STATUS_READY)
                {
                    throw new Exception("Reader Status - " + currentReader.Status.Status);
                }
            }
        }
        //======================================================
        /*
         * 指纹比对过程
         */
        private void CompareMatch(CaptureResult captureResult)
        {
            //检查捕获的指纹图片是否符合要求
            try
            {
                // Runs on the SDK's callback thread, so UI changes go through Dispatcher.Invoke.
                // The first block hands each image view to SendMessage. The second turns the
                // capture into a template and compares it with every stored one. A cancelled
                // capture makes CheckCaptureResult return false, which ends the callback quietly.
                if (!CheckCaptureResult(captureResult))
                {
                    return;
                }

                // Each view's raw grey image is turned into a 24-bit bitmap by CreateBitmap before
                // it is passed on.
                foreach (Fid.Fiv currentFIV in captureResult.Data.Views)
                {
                    SendMessage(Action2.SendBitmap, CreateBitmap(currentFIV.RawImage, currentFIV.Width, currentFIV.Height));
                }
            }
            catch (Exception ex)
            {
                SendMessage(Action2.SendMessage, "Error:  " + ex.Message);
            }

            try
            {

                //检查捕获的指纹图片是否符合要求
                if (!CheckCaptureResult(captureResult))
                {
                    return;
                }
                //-------------------------------------------------------
                //获取指纹匹配特征值
                DataResult<Fmd> resultConversion = FeatureExtraction.CreateFmdFromFid(captureResult.Data, Constants.Formats.Fmd.ANSI);
                // An extraction failure is shown once and then thrown, so the outer catch shows a
                // second message and no row is compared.
                if (resultConversion.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    SendMessage(Action2.SendMessage, "" + resultConversion.ResultCode);
                    throw new Exception("" + resultConversion.ResultCode);
                }

                // secondFinger holds this capture's template for every row compared below.
                secondFinger = resultConversion.Data;
                //-------------------------------------------------------
                //从连接进行检索
                FeedBack<DataTable> fbdt = GlovalVariable.superclass.SelectMySQL("select id,name,mobile_phone,fingerprint_template,vip_card,mobile_fingerprint from `cashier_users` where `fingerprint_template` !=''");
                // Only rows with a non-empty template are read. A stored value that still starts
                // with "<?xml" is plain text: it is encrypted with AESEncrypt, written back, and
                // then used after decrypting. All other rows are decrypted and parsed as an ANSI
                // Fmd XML.
                if (fbdt.status == true)
                {
                    for (int i = 0; i < fbdt.result.Rows.Count; i++)
                    {
                        // Any failure on a row skips that row silently. That includes a value
                        // shorter than five characters for Substring, a decrypt or parse error, or
                        // a compare error.
                        try
                        {
                            if (fbdt.result.Rows[i]["fingerprint_template"].ToString().Substring(0, 5) == "<?xml")
                            {
                                string Temp =GlovalVariable.superclass.AESEncrypt(fbdt.result.Rows[i]["fingerprint_template"].ToString());
                                // EscapeSql escapes the encrypted value and the id before they go
                                // into the statement. firstFinger is set from this row after a
                                // successful update.
                                if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `fingerprint_template`='" + EscapeSql(Temp) + "' where `id`='" + EscapeSql(fbdt.result.Rows[i]["id"].ToString()) + "'").status == true)
                                {
                                    firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(Temp));
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                GlovalVariable.superclass.AESDecrypt(fbdt.result.Rows[i]["fingerprint_template"].ToString());
                                firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(fbdt.result.Rows[i]["fingerprint_template"].ToString()));
                            }
                            //-------------------------------------------------------
                            //指纹特征值匹配
                            CompareResult result = Comparison.Compare(firstFinger, 0, secondFinger, 0);
                            // A compare error is thrown into the row's catch, so that row counts
                            // as no match.
                            if (result.ResultCode != Constants.ResultCode.DP_SUCCESS)
                            {
                                throw new Exception("" + result.ResultCode);
                            }
                            //-------------------------------------------------------
                            //识别成功
                            if (result.Score < (0x7fffffff / 100000))
                            {
                                // Lower Comparison scores mean closer prints. The cut-off is
                                // 0x7fffffff / 100000 in integer division: 2147483647 / 100000 =
                                // 21474, so a score of 21473 matches and 21474 does not. The
                                // matched row's phone, card and name become the member details.
                                vipcard_mobile = fbdt.result.Rows[i]["mobile_phone"].ToString();
                                vipcard_no = fbdt.result.Rows[i]["vip_card"].ToString();
                                vipcard_name = fbdt.result.Rows[i]["name"].ToString();
                                fingerFlag = true;
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.fin_image.Source = new BitmapImage(new Uri("zhiwenlogo_wite.png", UriKind.RelativeOrAbsolute));
                                }));
                                // The loop stops at the first row under the cut-off, even if a
                                // later row would score lower.
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                //-------------------------------------------------------
                if (fingerFlag == false)
                {
                    // No match: the error image is shown and timer starts, restoring the normal
                    // image two ticks later. The reader is left open on this branch.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.fin_image.Source = new BitmapImage(new Uri("Resources/zhiwenlogo_wrong.png", UriKind.RelativeOrAbsolute));
                        //-------------------------------
                        this.timer.Start();
                        //-------------------------------
                    }));
                }
                else
                {
                    //-------------------------------
                    transaction.pay_money = PayMoney;
                    // Match: the shared transaction is filled with the matched member and this
                    // trade_no, then posted to fingerprint_pay_services under key 5. This single
                    // request is the payment.
                    transaction.order_sn = order_sn;
                    transaction.pay_point = Pay_Point;
                    transaction.pay_type =PublicEvevt.GetPay_Type(typeName);
                    transaction.pay_style = PayType;
                    transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
                    transaction.company = staticVariable.license.company;
                    transaction.filale = staticVariable.license.filiale;     //分店
                    transaction.store = staticVariable.license.store;
                    transaction.cashier = staticVariable.license.cashier;
                    transaction.store_name = staticVariable.license.store_name;
                    transaction.store_country = staticVariable.license.store_country;
                    transaction.store_province = staticVariable.license.store_province;
                    transaction.store_city = staticVariable.license.store_city;
                    transaction.store_area = staticVariable.license.store_area;
                    transaction.store_address = staticVariable.license.store_address;
                    transaction.store_tel = staticVariable.license.store_tel;
                    transaction.store_gps_x = staticVariable.license.store_gps_x;
                    transaction.store_gps_y = staticVariable.license.store_gps_y;
                    transaction.store_ip = "0:0:0:0";
                    transaction.sales_user = "0";
                    transaction.store_manager_user = "0";
                    transaction.sales_guide_user = "0";
                    transaction.sales_name = "0";
                    transaction.sales_url = "0";
                    transaction.store_manager_name = "0";
                    transaction.sales_guide_name = "0";
                    transaction.member_id = vipcard_no;
                    transaction.member_name = vipcard_name;
                    transaction.member_mobile = vipcard_mobile;
                    transaction.member_url = "0";
                    transaction.transaction_id = trade_no;
                    transaction.device_info = "0";
                    transaction.appid = "0";
                    transaction.mch_id = "1";
                    transaction.trade_type = "0";
                    transaction.fee_type = "CNY";
                    transaction.bank_type = payBank;
                    transaction.time_end = PublicEvevt.GetTimeStamp();
                    transaction.coupon_total_money = "0";
                    transaction.coupon_count = "0";
                    transaction.coupon_id = "0";
                    transaction.coupon_fee_money = "0";
                    transaction.trade_no = trade_no;
                    transaction.out_trade_no = trade_no;
                    // fingerprint_template is a double MD5 of 20 characters taken from index 50 of
                    // the matched template's XML, not the template itself. XML shorter than 70
                    // characters makes Substring throw into the outer catch.
                    transaction.fingerprint_template=GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str(Fmd.SerializeXml(firstFinger).Substring(50, 20)));
                    transaction.action = "superpoint/fingerprint_pay_services";
                    transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
                    //-------------------------------
                    FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
                    //------------------------------
                    if (fb.status == true)
                    {
                        // The server's trade_no becomes transaction_id. The record is then stored
                        // locally through InsertTransctionBase as cashier_transaction_records
                        // before any upload.
                        transaction.transaction_id = (string)fb.result["trade_no"];
                        GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>((cashier_transaction_records)transaction);
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            UI_SuccessFingerPay();
                        }));
                        // Uploads run only when SearchNetworkConnections(1) is true. The store
                        // post is made on this thread. The customer post runs on its own thread,
                        // and so does the company post, once the customer post has finished, when
                        // license.company is set and not "0". No API upload is started on this path.
                        if (GlovalVariable.superclass.SearchNetworkConnections(1) == true)
                        {
                            //--------------------------
                            transaction.action = "transactions/add_transaction_records";
                            transaction.t_key = PublicEvevt.GetTKey();
                            GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);
                            //----返还交易记录给顾客----------
                            if (Customer_Thread != null)
                            {
                                Customer_Thread.Abort();
                                Customer_Thread = null;
                            }
                            Customer_Thread = new Thread(UpdateInfo_Customer);
                            Customer_Thread.IsBackground = true;
                            Customer_Thread.Start();
                            Customer_Thread.Join();
                            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
                            {
                                if (Company_Thread != null)
                                {
                                    Company_Thread.Abort();
                                    Company_Thread = null;
                                }
                                Company_Thread = new Thread(UpdateInfo_Company);
                                Company_Thread.IsBackground = true;
                                Company_Thread.Start();
                            }
                        }
                        //---------------
                        trade_no = PublicEvevt.GetTimeStamp() + new System.Random().Next(0, 999999) + staticVariable.license.store;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            BackHome();
                            sendmainHandler(104, fb.message);
                        }));
                    }
                   
                    //------------------------------
                    fingerFlag = false;
                    // Runs after both success and failure of the request and releases the reader.
                    // fingerFlag is reset so the next capture starts unmatched.
                    CancelCaptureAndCloseReader();
                }
            }
            catch (Exception ex)
            {
                // Any other error in this block, from extraction, the request or the local insert,
                // is shown in a message box.
                SendMessage(Action2.SendMessage, "异常!错误:  " + ex.Message);
            }

        }
        //==========================================================
        private static string EscapeSql(string value)
        {
            // Backslashes are doubled before quotes get a backslash; in the other order the
            // backslashes added for quotes would be doubled too. Example: a'b\c becomes a'b\\c and
            // then a\'b\\c. null stays null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        //==========================================================
        private bool CheckCaptureResult(CaptureResult captureResult)
        {
            // With data it returns true. With no data it throws on a non-success result code and
            // throws on any quality other than cancelled. It returns false only for a cancelled
            // capture, which CompareMatch treats as a quiet stop.
            if (captureResult.Data == null)
            {
                if (captureResult.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult.ResultCode);
                }

                if (captureResult.Quality != Constants.CaptureQuality.DP_QUALITY_CANCELED)
                {
                    throw new Exception("Quality - " + captureResult.Quality);
                }
                return false;
            }
            return true;
        }
        //==============================================================
        private void SendMessage(Action2 action, object payload)
        {
            try
            {
                // Only the SendMessage case shows anything, as a Windows Forms message box. Errors
                // while showing it are swallowed.
                switch (action)
                {
                    case Action2.SendBitmap:
                        //没用
                        break;
                    case Action2.SendMessage:
                        //发送
                        System.Windows.Forms.MessageBox.Show((string)payload);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 产生图片Raw数据
        /// </summary>
        private System.Drawing.Bitmap CreateBitmap(byte[] bytes, int width, int height)
        {
            //没用
            byte[] rgbBytes = new byte[bytes.Length * 3];
            
            // Each 8-bit grey value is written three times, giving equal blue, green and red.
            // rgbBytes therefore has three bytes per source pixel, and the row copy below reads
            // width×3 bytes per row from it.
            for (int i = 0; i <= bytes.Length - 1; i++)
            {
                rgbBytes[(i * 3)] = bytes[i];
                rgbBytes[(i * 3) + 1] = bytes[i];
                rgbBytes[(i * 3) + 2] = bytes[i];
            }

            // Width and height come from the view, so rgbBytes must hold at least width×height×3
            // bytes for the row copies to stay in range.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            for (int i = 0; i <= bmp.Height - 1; i++)
            {
                // Rows are copied one at a time because the bitmap's stride is padded to a
                // multiple of four bytes. For width 3 a row holds 9 bytes but the stride is 12, so
                // row 1 is written at Scan0 + 12 from rgbBytes offset 9.
                IntPtr p = new IntPtr(data.Scan0.ToInt64() + data.Stride * i);
                System.Runtime.InteropServices.Marshal.Copy(rgbBytes, i * bmp.Width * 3, p, bmp.Width * 3);
            }

            // UnlockBits commits the copied rows. The returned System.Drawing.Bitmap is disposable
            // and belongs to the caller.
            bmp.UnlockBits(data);

            return bmp;
        }
        //remove the current reader object
        private void CancelCaptureAndCloseReader()
        {
            // Cancels any pending capture before disposing. The currentReader reference itself is
            // kept, and CompareFingerPrint replaces it on the next attempt.
            if (currentReader != null)
            {
                currentReader.CancelCapture();
                currentReader.Dispose();
            }
        }
        //===================================================
        private void PassWord()
        {
            // Only notifies the host with code 110 and typeName; no request is made here.
            sendmainHandler(110, typeName);
        }
        //===================================================
        /***
         * 执行发送通知事件
        **/
        public void sendPayOK(string member_id, string member_name, string member_mobile)
        {
            // Makes the card payment on the calling thread and touches WPF elements directly, so
            // it must be called on the dispatcher thread. The body is a JSON string built by
            // concatenation. It carries cashier, card, order, trade_no, points and member data
            // under action store_vip_card_pay_services and key 5.
            vipcard_no=member_id;
            vipcard_name=member_name;
            vipcard_mobile=member_mobile;
            //------------------------------------
            FeedBack<JObject> fb = superclass.POSTInterface(staticVariable.API_Website, "{\"cashier\":\"" + staticVariable.license.cashier +
                                                                                        "\",\"vip_card\":\"" + vipcard_no + "\",\"order_sn\":\"" + order_sn + "\",\"out_trade_no\":\"" + trade_no +
                                                                                        "\",\"money\":\"" + Pay_Point + "\",\"member_name\":\"" + vipcard_name + "\",\"member_mobile\":\"" + vipcard_mobile +
                                                                                         "\",\"trade_type\":\"0" +
                                                                                        "\",\"action\":\"superpoint/store_vip_card_pay_services\",\"t_key\":\"" + "5_" + superclass.AESDecrypt(staticVariable.T_Key[5])
                                                                                        + "\"}", 5);
            // On success the payment is added to BuyPay.transaction_list with an empty
            // transaction_id, and UpdateInfo starts on MainPay_Thread. callbackinfo is set before
            // that thread starts, as UpdateTransaction needs it. No receipt is printed on this
            // path.
            if (fb.status == true)      //如果支付成功
            {
                UI_SuccessPay();
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>((string)fb.result["superpoint_response"].ToString());
                BuyMoneyList bml = new BuyMoneyList();
                bml.out_trade_no = trade_no;
                bml.transaction_id = "";
                bml.typename = typeName;
                bml.trade_type=true;
                bml.pay_type = PayType;
                bml.pay_time = DateTime.Now;
                bml.money = Pay_Point;
                GlovalVariable.BuyPay.transaction_list.Add(bml);
                //-------------------------------
                //将数据传入数据库
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                    MainPay_Thread = null;
                }
                MainPay_Thread = new Thread(UpdateInfo);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
            else
            {
                BackHome();
                sendmainHandler(104, fb.message);
            }
        }
        //==============================================
        private void UpdateInfo()
        {
            UpdateTransaction();
        }

        private FeedBack<JObject> UpdateTransaction()
        {
            // Fills the shared transaction from the current fields and callbackinfo and posts it
            // to the store server with POSTInterfaceTop. It then starts the customer and API
            // uploads, plus the company upload when license.company is set and not "0". Those
            // threads change transaction, and they start only after the store post has serialized
            // it; the API and company uploads start once the customer upload has finished.
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            transaction.company = staticVariable.license.company;
            transaction.filale = staticVariable.license.filiale;     //分店
            transaction.store = staticVariable.license.store;
            transaction.cashier = staticVariable.license.cashier;
            transaction.store_name = staticVariable.license.store_name;
            transaction.store_country = staticVariable.license.store_country;
            transaction.store_province = staticVariable.license.store_province;
            transaction.store_city = staticVariable.license.store_city;
            transaction.store_area = staticVariable.license.store_area;
            transaction.store_address = staticVariable.license.store_address;
            transaction.store_tel = staticVariable.license.store_tel;
            transaction.store_gps_x = staticVariable.license.store_gps_x;
            transaction.store_gps_y = staticVariable.license.store_gps_y;
            transaction.store_ip = "0:0:0:0";
            transaction.sales_user = "0";
            transaction.store_manager_user = "0";
            transaction.sales_guide_user = "0";
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            transaction.member_id = vipcard_no;
            transaction.member_name = vipcard_name;
            transaction.member_mobile = vipcard_mobile;
            transaction.member_url = "0";
            transaction.transaction_id = callbackinfo.transaction_id;
            transaction.device_info = "0";
            transaction.appid = "0";
            transaction.mch_id = "1";
            transaction.trade_type = "0";
            transaction.fee_type = "superpoint";
            transaction.bank_type = payBank;
            transaction.time_end = PublicEvevt.GetTimeStamp();
            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";
            transaction.trade_no = trade_no;
            transaction.out_trade_no = trade_no;
            transaction.action = "transactions/add_transaction_records";
            transaction.t_key = PublicEvevt.GetTKey();
            //---------------------------------
            FeedBack<JObject> fb =superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);
            //----返还交易记录给顾客----------
            if (Customer_Thread != null)
            {
                Customer_Thread.Abort();
                Customer_Thread = null;
            }
            Customer_Thread = new Thread(UpdateInfo_Customer);
            Customer_Thread.IsBackground = true;
            Customer_Thread.Start();
            Customer_Thread.Join();
            if (Api_Thread != null)
            {
                Api_Thread.Abort();
                Api_Thread = null;
            }
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                    Company_Thread = null;
                }
                Company_Thread = new Thread(UpdateInfo_Company);
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            //-----------------------
            return fb;
        }

        //========================================================
        private void UpdateInfo_Customer()
        {
            // Marks the record with trade_type "1" and sends it under key 3. The target is the
            // server RouteOperator returns for the first four characters of vipcard_no, and the
            // card number is the last argument. A card number shorter than four characters makes
            // Substring throw.
            transaction.trade_type = "1";
            transaction.t_key = transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[3]);
            superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(vipcard_no.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, vipcard_no);
        }
        //=========================================================
        private void UpdateInfo_Company()
        {
            // The company copy uses trade_type "0" and key 7, and is addressed with
            // license.company as the last argument.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }
        //=======================================================
        private void UpdateInfo_Api()
        {
            // The API copy uses trade_type "0" and key 5 and goes to API_Website like the payment
            // requests.
            transaction.trade_type = "0";
            transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
        }
    }
}
