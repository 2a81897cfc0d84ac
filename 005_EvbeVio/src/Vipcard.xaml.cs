/*
 * Runs a member-card checkout page with four charge modes that the switch canvas cycles through,
 * and reports every state change to its host through sendmainHandler as an integer code plus text.
 * The amount box keeps PayMoney in sync. The button dispatches on PayType: mode 0 fetches a code
 * URL and polls, mode 1 charges a scanned code, mode 2 matches a live fingerprint against
 * cashier_users rows, and mode 3 hands off to the host, which later calls sendPayOK. Network work
 * runs on background threads, which touch controls only through Dispatcher.Invoke. Success fills
 * trade_no, callbackinfo, the member fields and the shared transaction, which upload threads then
 * send on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using System.Threading;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Windows.Resources;
using System.Drawing;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DPUruNet;
using Path = System.Windows.Shapes.Path;
using Color = System.Windows.Media.Color;
using SuperClass;

namespace EvbeVio
{
    /// <summary>
    /// Vipcard.xaml 的交互逻辑
    /// </summary>
    public partial class Vipcard : Page
    {
        /// <summary>
        /// Signature of the host callback. Every call from this page passes an integer code and a
        /// type or message text, and the other parameters are optional. Seen here: 101 on
        /// double-click of the amount, 102 on button release, 103 with the code URL, 104 with an
        /// error text, 105 once while the buyer is paying, 106 on success, 107 after a timed-out
        /// trade is closed, 108 to finish the sale, and 110 to hand off to password entry.
        /// </summary>
        public delegate void SendMainHandler(int code,string typename,string barcode = "",decimal money = 0, decimal point = 0,string out_trade_no = "",string transaction_id = "");

        /// <summary>
        /// MainPay_Thread is reused by the code-display charge, the scanned-code charge and the
        /// record upload in sendPayOK. Each start first aborts whatever the field still holds, so
        /// only the latest of these runs.
        /// </summary>
        Thread MainPay_Thread;
        Thread Pay_Thread;
        Thread Company_Thread;
        Thread Api_Thread;
        Thread FingerPay_Thread;
        /// <summary>
        /// Merchant-side trade number sent as out_trade_no. It is regenerated after every
        /// monitoring loop and after every successful fingerprint charge, so each new attempt gets
        /// a fresh value.
        /// </summary>
        private string trade_no;
        /// <summary>
        /// Time of the last accepted button press, used by enterMouseUp to drop presses that come
        /// within 300 ms of it. It starts at construction, so a press in the first 300 ms of the
        /// page's life is also dropped.
        /// </summary>
        private DateTime TempTime = DateTime.Now;
        private decimal PayMoney;
        private DispatcherTimer screentimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before a polled payment is treated as timed out. screenTimer counts it down
        /// and MonitorPayStatus resets it to 90 at the start of each poll.
        /// </summary>
        private int timeout = 90;//断开连接时间：90S
        /// <summary>
        /// Ticks every 0.1 s and only times how long the failed-fingerprint image stays visible
        /// (see timer_Tick).
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        private int timer_num = 0;
        private string order_sn = "";

        /// <summary>
        /// Makes sure the 105 "buyer is paying" message goes to the host at most once per
        /// monitoring loop, however many polls return 6002.
        /// </summary>
        private bool buymessage = false;

        /// <summary>
        /// Set by CompareMatch when a stored template matches the live finger, and cleared again
        /// once that charge attempt ends.
        /// </summary>
        bool fingerFlag = false;
 
        /// <summary>
        /// Parsed payment response of the latest successful charge. Printing, Updaterecord and
        /// UpdateTransaction read it after the pay thread has filled it.
        /// </summary>
        CallbackInfo callbackinfo;
        private string typeName = "vipcard";
        private string auth_code;
        /// <summary>
        /// Selected charge mode, 0 to 3. BuyPayType advances it cyclically and enterMouseUp
        /// branches on it. Its value is also sent as pay_style and pay_type in the records.
        /// </summary>
        private int PayType = 0;
        private decimal Pay_Point = 0;
        private string vipcard_no;
        private string vipcard_name;
        private string vipcard_mobile;
        private string payBank = "Vipcard";
        /// <summary>
        /// One Transaction instance shared by the fingerprint path, UpdateTransaction,
        /// UpdateInfo_Api and UpdateInfo_Company. Each of these writes fields into it and then
        /// serializes it, so what a post carries depends on which thread last changed trade_type
        /// and t_key.
        /// </summary>
        Transaction transaction = new Transaction();
        /// <summary>
        /// Must be assigned by the host before any user input, because every handler here calls it
        /// without a null check.
        /// </summary>
        public SendMainHandler sendmainHandler;
        /// <summary>
        /// Setting ModifyMoney.Text raises TextChanged right away, so PayMoney is already set when
        /// the constructor returns. Example: money 12.5 formats as "12.50", which the handler turns
        /// into "￥12.50", giving PayMoney 12.50. Group separators from "N" stay in the text, so
        /// 1234.5 becomes "￥1,234.50".
        /// </summary>
        public Vipcard(decimal money, string order_Sn = "")
        {
            InitializeComponent();

            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();

            // Plain string concatenation of timestamp, random number and store. The random part is
            // 0 to 999998 with no padding, so its width varies: timestamp "1500000000", random 42
            // and store "88" give "15000000004288".
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
            // The two timers are only configured here. screentimer starts in MonitorPayStatus and
            // timer starts after a failed fingerprint match.
            screentimer.Tick += new EventHandler(screenTimer);
            screentimer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(0.1);
        }
        private void sao_MonseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BuyPayType();
        }
        /// <summary>
        /// Advances PayType 0→1→2→3→0. Each step loads the next mode's icon geometry into whichever
        /// of sao_1 or sao_2 is currently hidden, slides the visible icon up from Canvas.Top 14 and
        /// the new one up from 70, and fades the caption from 1 to 0 over 2 s. backPayHome runs
        /// first on every step, so switching modes always returns the page to amount entry.
        /// </summary>
        private void BuyPayType()
        {
            if (PayType == 0)
            {
                // sao_1 and sao_2 take turns as the visible icon. The one entering below gets its
                // Data swapped to the new mode's glyph, copied from the hidden PathStyle paths.
                sao_2.Data = beisao.Data;
                sao_text.Text = "手机条码支付";
                backPayHome();
                Storyboard storyboard = new Storyboard();
                DoubleAnimation DAnimation = new DoubleAnimation();
                DAnimation.From = 14;
                DAnimation.To = -36;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_1);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 70;
                DAnimation.To = 14;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_2);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 1;
                DAnimation.To = 0;
                DAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(DAnimation, sao_text);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Opacity)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                storyboard.Begin();
                storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                storyboard = null;
                PayType = 1;
            }
            else if (PayType == 1)
            {
                // The fingerprint glyph has a different shape, so sao_1 is resized to 30×43 and
                // moved to left 6. Its slide ends at 11, not 14. Step 3 below restores 36×36 at
                // left 3.
                sao_1.Data = zhiwen.Data;
                sao_1.Width = 30;
                sao_1.Height = 43;
                Canvas.SetLeft(sao_1, 6);
                sao_text.Text = "指纹支付";
                backPayHome();
                Storyboard storyboard = new Storyboard();
                DoubleAnimation DAnimation = new DoubleAnimation();
                DAnimation.From = 14;
                DAnimation.To = -36;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_2);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 70;
                DAnimation.To = 11;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_1);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 1;
                DAnimation.To = 0;
                DAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(DAnimation, sao_text);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Opacity)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                storyboard.Begin();
                storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                storyboard = null;
                PayType = 2;
            }
            else if (PayType == 2)
            {
                // Here the outgoing icon slides to -45, not -36; that is the only difference from
                // the other steps' outgoing slide.
                sao_2.Data = mima.Data;
                sao_text.Text = "密码键支付";
                backPayHome();
                Storyboard storyboard = new Storyboard();
                DoubleAnimation DAnimation = new DoubleAnimation();
                DAnimation.From = 14;
                DAnimation.To = -45;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_1);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 70;
                DAnimation.To = 14;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_2);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 1;
                DAnimation.To = 0;
                DAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(DAnimation, sao_text);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Opacity)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                storyboard.Begin();
                storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                storyboard = null;
                PayType = 3;
            }
            else if (PayType == 3)
            {
                // Going back to mode 0 means restoring sao_1's size and position, which step 1
                // changed for the fingerprint glyph.
                sao_1.Data = zhusao.Data;
                sao_1.Width = 36;
                sao_1.Height = 36;
                Canvas.SetLeft(sao_1, 3);
                sao_text.Text = "顾客扫码支付";
                backPayHome();
                Storyboard storyboard = new Storyboard();
                DoubleAnimation DAnimation = new DoubleAnimation();
                DAnimation.From = 14;
                DAnimation.To = -36;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_2);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 70;
                DAnimation.To = 14;
                DAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(DAnimation, sao_1);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Canvas.Top)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                DAnimation = new DoubleAnimation();
                DAnimation.From = 1;
                DAnimation.To = 0;
                DAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(DAnimation, sao_text);
                Storyboard.SetTargetProperty(DAnimation, new PropertyPath("(Opacity)"));
                storyboard.Children.Add(DAnimation);
                DAnimation = null;

                storyboard.Begin();
                storyboard.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                storyboard = null;
                PayType = 0;
            }
        }
        /// <summary>
        /// Resets the page to amount entry: it hides and disables the scan box and re-enables the
        /// button and amount box. It doesn't change payok_* or fin_panel visibility; BackHome is
        /// the reset used after failures.
        /// </summary>
        public void backPayHome()
        {
            barcode.Visibility = Visibility.Hidden;
            barcode.IsEnabled = false;

            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";


            enterButton.IsEnabled = true;
            ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;

            enterButton.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            sao_1.IsEnabled = true;
            sao_2.IsEnabled = true;
            // This wording differs from BackHome's "一键收款". Neither matches "完成收款", so after either
            // reset the next press starts a new charge instead of finishing the sale.
            textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        //按钮提交  -  主扫
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        }
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Code 102 goes to the host on every release, before enterMouseUp and its 300 ms gate
            // decide whether the press counts.
            this.sendmainHandler(102, typeName);
            enterMouseUp();
        }
        //收款金额
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Allows at most two decimals by cutting the last character once a third is typed.
            // Example: "￥1.234" has fraction "234", so the text becomes "￥1.23". Assigning Text
            // raises this handler again, and that second pass finishes the normalization.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // Keeps a leading ￥ on the text. A bare leading "." becomes "￥0.", so "." typed
                // into an empty box gives "￥0.".
                if (ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    if (ModifyMoney.Text.Substring(0, 1) != ".")
                    {
                        ModifyMoney.Text = "￥" + ModifyMoney.Text;
                    }
                    else
                    {
                        ModifyMoney.Text = "￥0" + ModifyMoney.Text;
                    }
                }
                else
                {
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Moves the caret to the end, because rewriting Text would otherwise leave it at
                // the start.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    // PayMoney is parsed from everything after the ￥, so the text must hold only
                    // what Convert.ToDecimal accepts in the current culture. A lone "￥" leaves
                    // PayMoney at its previous value.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }

        }
        //收款金额
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Digits, numpad digits and Enter pass. Numpad Decimal and OemPeriod pass only while
            // no "." is present yet. Every other key is marked handled here.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {

            }
            else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {

            }
            else if (e.Key == Key.Enter)
            {
            }
            else if (e.Key == Key.Decimal)
            {
                if (ModifyMoney.Text.IndexOf(".") != -1)
                {
                    e.Handled = true;
                }
            }
            else
            {
                if (e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1)
                {

                }
                else
                {
                    e.Handled = true;
                }
            }
        }
        //收款金额
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ModifyMoney.Text == "" || ModifyMoney.Text == "￥0" || ModifyMoney.Text == "￥0.")
            {
                return;
            }
        }
        //收款金额
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the amount only sends 101 to the host; the text itself isn't changed
            // here.
            this.sendmainHandler(101, typeName);
        }
        /// <summary>
        /// Runs one charge attempt for the current PayType. A press within 300 ms of the last
        /// accepted one is dropped, and TempTime moves only when a press gets past that gate.
        /// Example: presses at 0 ms and 200 ms run once, while presses at 0 ms and 350 ms run
        /// twice. Empty or zero amounts send 104 instead of charging.
        /// </summary>
        private void enterMouseUp()
        {
            if (((TimeSpan)(DateTime.Now - TempTime)).TotalMilliseconds > 300)
            {
                if (ModifyMoney.Text.Length > 1)
                {
                    // The button caption doubles as a state flag. UI_SuccessPay sets "完成收款", so
                    // the next press sends 108 with PayMoney and never charges twice. Changing
                    // this literal in one place only would break that link.
                    if (textBlock.Text == "完成收款")
                    {
                        this.sendmainHandler(108, typeName, order_sn, PayMoney);
                        return;
                    }
                    else
                    {
                        // Length > 1 only proves there is something after the ￥. This compares the
                        // amount itself, so "￥0" and "￥0.00" both end in the zero-amount message.
                        if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                        {
                            if (PayType == 0)
                            {
                                UI_StarMainPay();
                                // Mode 0: the UI shows the waiting state first, then a fresh
                                // worker runs MainPayEvent.
                                if (MainPay_Thread != null)
                                {
                                    MainPay_Thread.Abort();
                                }
                                MainPay_Thread = new Thread(MainPayEvent);
                                MainPay_Thread.IsBackground = true;
                                MainPay_Thread.Start();
                            }
                            else if (PayType == 1)
                            {
                                // Mode 1 only shows the scan box here. The charge starts in
                                // barcode_KeyDown when the scanner ends its input with Enter.
                                UI_StarBarPay();

                            }
                            else if (PayType == 2)
                            {
                                // Fingerprint mode needs the local database, because CompareMatch
                                // reads the stored templates from cashier_users.
                                if (staticVariable.CheckMySQL == true)
                                {
                                    try
                                    {
                                        // This block opens the first reader to check that a device
                                        // is there, then cancels and disposes it;
                                        // CompareFingerPrint on the worker opens it again. With no
                                        // reader attached, _readers[0] throws and the catch
                                        // reports "指纹设备没有连接".
                                        _readers = ReaderCollection.GetReaders();

                                        if (null != CurrentReader)
                                        {
                                            CurrentReader.Dispose();
                                            CurrentReader = null;
                                        }
                                        CurrentReader = _readers[0];

                                        // A failed open shows a modal message box and ends in the
                                        // catch below, like a missing reader.
                                        if (!OpenReader())
                                        {
                                            throw new InvalidOperationException();
                                        }

                                        if (null != currentReader)
                                        {
                                            currentReader.CancelCapture();
                                            currentReader.Dispose();
                                        }
                                        UI_StartFingerPay();
                                        if (FingerPay_Thread != null)
                                        {
                                           FingerPay_Thread.Abort();
                                        }
                                        FingerPay_Thread = new System.Threading.Thread(FingerPayEvent);
                                        FingerPay_Thread.IsBackground = true;
                                        FingerPay_Thread.Start();
                                    }
                                    catch
                                    {
                                        sendmainHandler(104, "指纹设备没有连接",  "");
                                    }
                                }
                                else
                                {
                                    sendmainHandler(104, "没有数据库不能使用指纹支付",  "");
                                }
                            }
                            else if (PayType == 3)
                            {
                                // Mode 3 only switches the UI to waiting and sends 110. The charge
                                // itself happens when the host later calls sendPayOK.
                                UI_StarMainPay();
                                PassWord();//密码键输入支付               
                            }
                        }
                        else
                        {
                            this.sendmainHandler(104, "付款金额不能为'0'", "");
                        }
                    }
                }
                else
                {
                    this.sendmainHandler(104, "付款金额不能为空", "");
                }
                // Updated only for presses that got past the gate, including those that ended in
                // an error message.
                TempTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Shows the success marks and turns the button into "完成收款", which enterMouseUp reads as
        /// the signal to finish the sale. Being a UI method, it must run on the UI thread.
        /// </summary>
        private void UI_SuccessPay()
        {
            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;

            label_Top.Visibility = Visibility.Hidden;
            lable_text.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Hidden;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        /// <summary>
        /// Undoes the waiting and fingerprint states after a failure: it shows the amount again,
        /// resets the fingerprint image and panel, restores the prompts and re-enables mode
        /// switching.
        /// </summary>
        private void BackHome()
        {
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
            enterButton.Opacity = 1;

            label_Top.Visibility = Visibility.Visible;
            lable_text.Visibility = Visibility.Visible;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
            fin_panel.Visibility = Visibility.Hidden;
            Qiehuan.IsEnabled = true;
        }
        /// <summary>
        /// Ticks once per second while a payment is polled. Starting from 90, timeout reaches 0
        /// after 90 ticks and the 91st tick raises GlovalVariable.overtime, so the timeout comes
        /// after about 91 s. It then resets to 90 and stops itself.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
            if (timeout < 1)
            {
                GlovalVariable.overtime = true;
                timeout = 90;
                screentimer.Stop();
                return;
            }
            timeout--;
        }
        /// <summary>
        /// Shows the red failure image for two ticks. The first tick sets timer_num to 1 and the
        /// second restores the normal logo and stops, so the image stays about 0.2 s.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (timer_num == 1)
            {
                timer_num = 0;
                fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
                timer.Stop();
            }
            else
            {
                timer_num++;
            }
        }
        /// <summary>
        /// Picks the receipt type from whether an order number came in: an empty order_sn gives
        /// typeName + "_se" ("vipcard_se"), any other gives "vipcard_hs".
        /// </summary>
        private string GetPrintType()
        {
            string printtype = "";
            if (order_sn == "")
            {
                printtype = typeName + "_se";
            }
            else
            {
                printtype = typeName + "_hs";
            }
            return printtype;
        }
        //监控支付
        private FeedBack<JObject> MonitorPayStatus(string transaction_id)
        {
            FeedBack<JObject> ms = new FeedBack<JObject>();
            // Clears the timeout flag and state from any earlier loop before the timer starts, so
            // an old timeout can't cancel this trade.
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;
            // The DispatcherTimer belongs to the UI thread, so starting and stopping it here goes
            // through Dispatcher.Invoke.
            this.Dispatcher.Invoke(new Action(delegate
            {
                screentimer.Start();
            }));
            PayInfo m = new PayInfo();
            m.money = PayMoney;
            m.order_sn = order_sn;
            m.out_trade_no = transaction_id;
            m.action = typeName + "/notify_services";
            while (true)
            {
                Thread.Sleep(400);
                if (GlovalVariable.overtime == true)
                {
                    FeedBack<JObject> f = StopPayMonitor(transaction_id);
                    if (f.status)
                    {
                        ms.status = false;
                        ms.code = 6005;
                        ms.result = f.result;
                        ms.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            this.sendmainHandler(107, "");
                            screentimer.Stop();
                        }));
                        break;
                    }
                    else if (f.code == 6014)
                    {
                        ms.status = false;
                        ms.code = 6014;
                        ms.result = f.result;
                        ms.message = "不允许撤销交易";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            screentimer.Stop();
                        }));
                        break;
                    }
                }
                // t_key is fetched again for every request, not once for the whole loop.
                m.t_key = PublicEvevt.GetTKey();
                FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(m), GlovalVariable.process);
                if (fb.status == true)
                {
                    ms = fb;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        screentimer.Stop();
                    }));
                    break;
                }
                else
                {
                    if (fb.code == 6005 || fb.code == 6003)
                    {
                        ms = fb;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            screentimer.Stop();
                        }));
                        break;
                    }
                    else if (fb.code == 6002)//买家正在支付
                    {
                        if (buymessage == false)
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                this.sendmainHandler(105, "买家正在付款", fb.message);
                            }));
                            buymessage = true;
                        }
                    }
                }
            }
            // A new trade_no is made whenever the loop ends, whatever the result, so the next
            // attempt doesn't reuse this out_trade_no.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            buymessage = false;
            return ms;
        }
        /*?    关闭监控                                                  */
        private FeedBack<JObject> StopPayMonitor(string transaction_id)
        {
            // Asks the server to close the trade identified by transaction_id. The caller reads
            // status, code 6014 or anything else from the reply.
            PayInfo m = new PayInfo();
            m.money = PayMoney;
            m.order_sn = order_sn;
            m.out_trade_no = transaction_id;
            m.action = typeName + "/close_services";
            m.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(m), GlovalVariable.process);
        }
        /// <summary>
        /// Worker for mode 0. It asks pay_services for a code URL, hands it to the host with 103,
        /// and polls with the transaction_id from the same response. On success it stores the
        /// member data, updates the UI and sends 106, then starts the record upload, adds an entry
        /// to GlovalVariable.BuyPay.transaction_list and prints. Either failure resets the page
        /// with BackHome and sends the server message as 104.
        /// </summary>
        private void MainPayEvent()
        {
            FeedBack<JObject> f = GetPayBarcode();
            if (f.status == true)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    this.sendmainHandler(103, typeName, f.result["code_url"].ToString(), PayMoney);
                }));
                //匹配交易状态

                FeedBack<JObject> fb_monitor = MonitorPayStatus(f.result["transaction_id"].ToString());
                // Only a status-true result counts as paid. The cancel and refusal results carry
                // status false and come here with their message.
                if (fb_monitor.status)
                {
                    // callbackinfo must be filled before UpdateInfo starts, because
                    // UpdateTransaction reads callbackinfo.transaction_id.
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(fb_monitor.result["vipcard_response"].ToString());
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;
                    vipcard_no = fb_monitor.result["vipcard_response"]["member_id"].ToString();
                    vipcard_name = fb_monitor.result["vipcard_response"]["member_name"].ToString();
                    vipcard_mobile = fb_monitor.result["vipcard_response"]["member_mobile"].ToString();

                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        this.sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    // UpdateInfo posts the record on its own thread, so receipt printing below
                    // doesn't wait for it.
                    if (Pay_Thread != null)
                    {
                        Pay_Thread.Abort();
                    }
                    Pay_Thread = new Thread(UpdateInfo);
                    Pay_Thread.IsBackground = true;
                    Pay_Thread.Start();

                    BuyMoneyList bml = new BuyMoneyList();
                    bml.out_trade_no = trade_no;
                    bml.transaction_id = callbackinfo.trade_no;
                    bml.typename = typeName;
                    bml.trade_type = true;
                    bml.pay_type = PayType;
                    bml.pay_time = DateTime.Now; 
                    bml.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(bml);

                    // A receipt is printed only when softvison is false and CheckPrinter reports
                    // success. Otherwise the printer message goes to the host as 104.
                    if (GlovalVariable.softvison == false)
                    {
                        FeedBack<JObject> fbPrinterinfo = PublicEvevt.CheckPrinter();
                        if (fbPrinterinfo.status)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                this.sendmainHandler(104, fbPrinterinfo.message, "");
                            }));
                        }
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        BackHome();
                        this.sendmainHandler(104, fb_monitor.message, "");
                    }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    BackHome();
                    this.sendmainHandler(104, f.message, "");
                }));
            }
        }
        /// <summary>
        /// Waiting state for the charge modes: it hides the amount, greys out and disables the
        /// button, and blocks mode switching so PayType can't change during the charge.
        /// </summary>
        private void UI_StarMainPay()
        {
            enterButton.IsEnabled = false;

            ModifyMoney.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;

            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";

            Qiehuan.IsEnabled = false;
        }
        /*?    获取付款二维码                                    */
        private FeedBack<JObject> GetPayBarcode()
        {
            // Starts a charge for PayMoney under the current trade_no. The reply carries code_url
            // and transaction_id, which MainPayEvent reads.
            PayInfo m = new PayInfo();
            m.money = PayMoney;
            m.order_sn = order_sn;
            m.out_trade_no = trade_no;
            m.action = typeName + "/pay_services";
            m.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(m), GlovalVariable.process);
        }
        /*?    输入条码付款                                    */
        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs when the scanner ends its input with Enter; in WPF Key.Return is the same value
            // as Key.Enter. The scanned text is copied in UI_SecondBarPay before the worker
            // starts.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                UI_SecondBarPay();
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                }
                MainPay_Thread = new Thread(BarpayEvent);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }
        /// <summary>
        /// Worker for mode 1. It charges the scanned code once. A reply with code "40000" and
        /// exactly that message text counts as paid at once. A callbackinfo.code of 10003 instead
        /// switches to MonitorPayStatus. A transport failure or any other reply code resets the
        /// page with BackHome and sends 104.
        /// </summary>
        private void BarpayEvent()
        {
            FeedBack<JObject> fb = GetBarPay();
            if (fb.status == true)
            {
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(fb.result["vipcard_response"].ToString());
                callbackinfo.type = GetPrintType();
                callbackinfo.order_sn = order_sn;
                // Both the code and the exact Chinese message text must match. Any change to the
                // server's wording sends the reply to the 10003 test below.
                if (fb.result["code"].ToString() == "40000" && fb.result["message"].ToString() == "会员卡条码支付返回")
                {
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        this.sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    if (Pay_Thread != null)
                    {
                        Pay_Thread.Abort();
                    }

                    Pay_Thread = new Thread(Updaterecord);
                    Pay_Thread.IsBackground = true;
                    Pay_Thread.Start();

                    BuyMoneyList bml = new BuyMoneyList();
                    bml.out_trade_no = trade_no;
                    bml.transaction_id = callbackinfo.trade_no;
                    bml.typename = typeName;
                    bml.trade_type = true;
                    bml.pay_type = PayType;
                    bml.pay_time = DateTime.Now; 
                    bml.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(bml);

                    if (GlovalVariable.softvison == false)
                    {
                        FeedBack<JObject> fbPrinterinfo = PublicEvevt.CheckPrinter();
                        if (fbPrinterinfo.status)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                this.sendmainHandler(104, fbPrinterinfo.message,  "");
                            }));
                        }
                    }
                }
                else
                {
                    if (callbackinfo.code == 10003)
                    {
                        // MonitorPayStatus renews trade_no, so the paid one is kept first.
                        string paid_trade_no = trade_no;
                        FeedBack<JObject> fb_monitor = MonitorPayStatus(fb.result["transaction_id"].ToString());
                        if (fb_monitor.status)
                        {
                            // This branch updates the UI, sends 106, adds a BuyPay entry and
                            // prints; it doesn't start Updaterecord.
                            callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(fb_monitor.result["vipcard_response"].ToString());
                            callbackinfo.type = GetPrintType();
                            callbackinfo.order_sn = order_sn;
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                UI_SuccessPay();
                                this.sendmainHandler(106, typeName, order_sn, PayMoney);
                            }));

                            BuyMoneyList bml = new BuyMoneyList();
                            bml.out_trade_no = paid_trade_no;
                            bml.transaction_id = callbackinfo.trade_no;
                            bml.typename = typeName;
                            bml.trade_type = true;
                            bml.pay_type = PayType;
                            bml.pay_time = DateTime.Now;
                            bml.money = PayMoney;
                            GlovalVariable.BuyPay.transaction_list.Add(bml);
                            if (GlovalVariable.softvison == false)
                            {
                                FeedBack<JObject> fbPrinterinfo = PublicEvevt.CheckPrinter();
                                if (fbPrinterinfo.status)
                                {
                                    new PrintPay(callbackinfo);
                                }
                                else
                                {
                                    this.Dispatcher.Invoke(new Action(delegate
                                    {
                                        this.sendmainHandler(104, fbPrinterinfo.message, "");
                                    }));
                                }
                            }
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                BackHome();
                                this.sendmainHandler(104, fb_monitor.message, "");
                            }));
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            BackHome();
                            this.sendmainHandler(104, callbackinfo.msg, "");
                        }));
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    BackHome();
                    this.sendmainHandler(104, fb.message, "");
                }));
            }
        }
        /// <summary>
        /// Prepares mode 1. It disables the button and mode switching, then clears, shows and
        /// focuses the scan box so the scanner's keystrokes go into it.
        /// </summary>
        private void UI_StarBarPay()
        {
            enterButton.IsEnabled = false;
            Qiehuan.IsEnabled = false;

            ModifyMoney.Visibility = Visibility.Hidden;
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
        /// <summary>
        /// Hides the scan box and copies the scanned text into auth_code, which GetBarPay sends.
        /// </summary>
        private void UI_SecondBarPay()
        {
            barcode.Visibility = Visibility.Hidden;
            barcode.Focusable = false;
            // Must run before BarpayEvent starts, because the worker reads auth_code and not the
            // text box.
            auth_code = barcode.Text;
            //UI变量
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        /*?    条码付款                                    */
        private FeedBack<JObject> GetBarPay()
        {
            // Charges auth_code directly for PayMoney under the current trade_no. The response
            // decides between immediate success and monitoring.
            PayInfo m = new PayInfo();
            m.money = PayMoney;
            m.order_sn = order_sn;
            m.out_trade_no = trade_no;
            m.auth_code = auth_code;
            m.action = typeName + "/barpay_services";
            m.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(m), GlovalVariable.process);
        }
        /// <summary>
        /// Posts the record of a successful scanned-code charge to customer_Website. Unlike
        /// UpdateTransaction, it builds its own local Transaction, so it doesn't touch the shared
        /// transaction field. Member and transaction_id fields come from callbackinfo, and fields
        /// this page doesn't collect are sent as "0".
        /// </summary>
        private void Updaterecord()
        {
            Transaction transaction = new Transaction();
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            transaction.company = staticVariable.license.company;
            transaction.filale = staticVariable.license.filiale;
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
            transaction.member_id = callbackinfo.member_id;
            transaction.member_name = callbackinfo.member_name;
            transaction.member_mobile = callbackinfo.member_mobile;
            transaction.member_url = "0";
            transaction.transaction_id = callbackinfo.transaction_id;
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
            transaction.action = "transactions/add_transaction_records";
            // Each target site pairs a numbered prefix with the decrypted T_Key entry of the same
            // index: 3 here, 1, 5 and 7 elsewhere.
            transaction.t_key = "3_"+ new superClass().AESDecrypt(staticVariable.T_Key[3]);
            GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.customer_Website, JsonConvert.SerializeObject(transaction), 3, 2, callbackinfo.member_id);
        }

        /*--------------------------fingerPay---------------------------------------------*/
        private DPUruNet.ReaderCollection _readers;

        /// <summary>
        /// Wraps currentReader. Methods in this region use the property and the field
        /// interchangeably.
        /// </summary>
        public DPUruNet.Reader CurrentReader
        {
            get { return currentReader; }
            set { currentReader = value; }
        }
        private DPUruNet.Reader currentReader;
        private DPUruNet.Fmd firstFinger;
        private DPUruNet.Fmd secondFinger;
        /// <summary>
        /// Opens currentReader in cooperative priority. A failure shows the SDK result code in a
        /// modal box and returns false, which stops the caller.
        /// </summary>
        private bool OpenReader()
        {
            DPUruNet.Constants.ResultCode result = DPUruNet.Constants.ResultCode.DP_DEVICE_FAILURE;

            result = currentReader.Open(DPUruNet.Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);

            if (result != DPUruNet.Constants.ResultCode.DP_SUCCESS)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + result);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fingerprint waiting state: it swaps the prompts for the fingerprint panel and locks the
        /// button and mode switching.
        /// </summary>
        private void UI_StartFingerPay()
        {
            label_Top.Visibility = Visibility.Hidden;
            lable_text.Visibility = Visibility.Hidden;
            fin_panel.Visibility = Visibility.Visible;
            enterButton.IsEnabled = false;

            ModifyMoney.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        /// <summary>
        /// Same end state as UI_SuccessPay, and it also hides the fingerprint panel and resets its
        /// logo.
        /// </summary>
        private void UI_UI_SuccessFingerPay()
        {
            fin_panel.Visibility = Visibility.Hidden;
            fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));

            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;

            label_Top.Visibility = Visibility.Hidden;
            lable_text.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Hidden;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        /// <summary>
        /// Thread entry for mode 2. CompareFingerPrint only opens the reader and starts an
        /// asynchronous capture, so this thread returns quickly and CompareMatch does the matching
        /// in the capture callback.
        /// </summary>
        private void FingerPayEvent()
        {
            CompareFingerPrint();
        }
        private void CompareFingerPrint()
        {
            // The reader is looked up and opened again here, because enterMouseUp disposed the one
            // it opened for its check. With no device, _readers[0] throws on this worker thread.
            _readers = ReaderCollection.GetReaders();

            if (null != CurrentReader)
            {
                CurrentReader.Dispose();
                CurrentReader = null;
            }
            CurrentReader = _readers[0];

            if (!OpenReader())
            {
                return;
            }

            //Start Capture
            if (!StartCaptureAsync(this.CompareMatch))
            {
                return;
            }
        }
        /// <summary>
        /// Starts an asynchronous capture operation.
        /// </summary>
        /// <param name="OnCaptured">The CaptureCallback to call when a fingertip image has been captured.</param>
        /// <returns>Returns true if the capture operation has been successfully start, else false.</returns>
        private bool StartCaptureAsync(Reader.CaptureCallback OnCaptured)
        {
            // Activate capture handler
            currentReader.On_Captured += new Reader.CaptureCallback(OnCaptured);

            // Call capture
            if (!CaptureFingerAsync())
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 捕获异步操作。调用此方法前必须使用 Reader.On_Captured CaptureCallback 事件
        /// </summary>
        /// <returns>如果捕获操作已成功启动，返回 true，否则返回 false</returns>
        private bool CaptureFingerAsync()
        {
            // GetStatus can throw, and a failed start throws too. Both are caught below, shown in
            // a message box and returned as false.
            try
            {
                GetStatus();

                // Asks for one ANSI image at the reader's first listed resolution. The result
                // arrives later through On_Captured, which StartCaptureAsync subscribed before
                // this call.
                Constants.ResultCode captureResult = currentReader.CaptureAsync(Constants.Formats.Fid.ANSI, Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, currentReader.Capabilities.Resolutions[0]);
                if (captureResult != Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Send error message
                System.Windows.Forms.MessageBox.Show("Error:  " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Throws unless the reader can capture. A busy reader passes without checks, a reader
        /// needing calibration is calibrated, and any other status besides ready throws with the
        /// status in the message.
        /// </summary>
        private void GetStatus()
        {
            DPUruNet.Constants.ResultCode result = currentReader.GetStatus();

            if ((DPUruNet.Constants.ResultCode.DP_SUCCESS != result))
            {
                throw new System.Exception("" + result);
            }

            if (DPUruNet.Constants.ReaderStatuses.DP_STATUS_BUSY != currentReader.Status.Status)
            {
                if (DPUruNet.Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION == currentReader.Status.Status)
                {
                    currentReader.Calibrate();
                }
                else if (DPUruNet.Constants.ReaderStatuses.DP_STATUS_READY != currentReader.Status.Status)
                {
                    throw new System.Exception("Reader Status - " + currentReader.Status.Status);
                }
            }
        }
        /// <summary>
        /// Capture callback. It checks the capture and extracts an ANSI template of the live
        /// finger. It compares this against each stored template in cashier_users and takes the
        /// first match's mobile_phone, vip_card and name. On a match it charges through
        /// fingerprint_pay_services, records the sale and starts the uploads. With no match it
        /// flashes the failure image. Errors from the whole second block end in one message box.
        /// </summary>
        private void CompareMatch(DPUruNet.CaptureResult captureResult)
        {
            try
            {
                // 检查抓取结果
                if (!CheckCaptureResult(captureResult)) return;

                // 画出每个指纹方框
                foreach (DPUruNet.Fid.Fiv fiv in captureResult.Data.Views)
                {
                    // Each captured view is turned into a bitmap and passed with SendBitmap, and
                    // SendMessage does nothing with that action.
                    SendMessage(Action2.SendBitmap, CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height));
                }
            }
            catch (Exception ex)
            {
                // Send Error Msg to Form
                SendMessage(Action2.SendMessage, "Error:  " + ex.Message);
            }



            try
            {
                // Check quality - 检查质量
                if (!CheckCaptureResult(captureResult)) return;

                // The live image is turned into an ANSI template (Fmd), the form
                // Comparison.Compare needs. Any result other than success is shown and then
                // thrown.
                DPUruNet.DataResult<DPUruNet.Fmd> resultConversion = DPUruNet.FeatureExtraction.CreateFmdFromFid(captureResult.Data, DPUruNet.Constants.Formats.Fmd.ANSI);
                if (resultConversion.ResultCode != DPUruNet.Constants.ResultCode.DP_SUCCESS)
                {
                    SendMessage(Action2.SendMessage, "" + resultConversion.ResultCode);
                    throw new Exception("" + resultConversion.ResultCode);
                }


                // Set Second Fingerprint
                secondFinger = resultConversion.Data;

                // Only rows with a non-empty template are read. Each template is stored either as
                // plain XML or as AES-encrypted text.
                FeedBack<System.Data.DataTable> fbResult = GlovalVariable.superclass.SelectMySQL("select id,name,mobile_phone,fingerprint_template,vip_card,mobile_fingerprint from `cashier_users` where `fingerprint_template` !=''");
                if (fbResult.status)
                {
                    for (int i = 0; i < fbResult.result.Rows.Count; i++)
                    {
                        try
                        {
                            // A plain XML template (starting "<?xml") is encrypted and written
                            // back. Only when that update succeeds is it deserialized for
                            // comparing, so later reads go through the else branch. Templates
                            // shorter than five characters make Substring throw, and the empty
                            // catch below skips that row.
                            if (fbResult.result.Rows[i]["fingerprint_template"].ToString().Substring(0, 5) == "<?xml")
                            {
                                string encryptedTemplate = GlovalVariable.superclass.AESEncrypt(fbResult.result.Rows[i]["fingerprint_template"].ToString());
                                if(GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `fingerprint_template`='"+ encryptedTemplate + "' where `id`='"+fbResult.result.Rows[i]["id"].ToString()+"'").status)
                                {
                                    firstFinger = DPUruNet.Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(encryptedTemplate));
                                }
                                else
                                {
                                    continue;
                                }
                                
                            }
                            else
                            {
                               // Encrypted rows are decrypted and deserialized into firstFinger.
                               // Any row that fails to decrypt, parse or compare is skipped by the
                               // empty catch.
                               string k = GlovalVariable.superclass.AESDecrypt(fbResult.result.Rows[i]["fingerprint_template"].ToString());
                               firstFinger = DPUruNet.Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(fbResult.result.Rows[i]["fingerprint_template"].ToString()));
                            }

                            // Compare Fingerprints
                            DPUruNet.CompareResult resultCompare = DPUruNet.Comparison.Compare(firstFinger, 0, secondFinger, 0);
                            if (resultCompare.ResultCode != Constants.ResultCode.DP_SUCCESS)
                            {
                                throw new Exception("" + resultCompare.ResultCode);
                            }

                            // 比较结果。与 2147483647 越接近，那么匹配的机会就越小
                            if (resultCompare.Score < 21474)
                            {
                                // Scores below 21474 count as a match, and the first matching row
                                // wins (break). The member fields taken here are sent as
                                // member_id, member_name and member_mobile.
                                vipcard_mobile = fbResult.result.Rows[i]["mobile_phone"].ToString();
                                vipcard_no = fbResult.result.Rows[i]["vip_card"].ToString();
                                vipcard_name = fbResult.result.Rows[i]["name"].ToString();
                                fingerFlag = true;

                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    fin_image.Source = new BitmapImage(new Uri("zhiwenlogo_wite.png", UriKind.RelativeOrAbsolute));
                                }));
                                break;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                // Charging uses the shared transaction object, and transaction_id starts as
                // trade_no until the server returns its own trade_no.
                if (fingerFlag)
                {
                    transaction.pay_money = PayMoney;
                    transaction.order_sn = order_sn;
                    transaction.pay_point = Pay_Point;
                    transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
                    transaction.pay_style = PayType;
                    transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
                    transaction.company = staticVariable.license.company;
                    transaction.filale = staticVariable.license.filiale;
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
                   // The matched stored template is serialized again, and the 20 characters from
                   // index 50 are MD5-hashed twice. The serialized XML must be at least 70
                   // characters long, or Substring throws into the outer catch.
                   transaction.fingerprint_template = GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str(DPUruNet.Fmd.SerializeXml(firstFinger).Substring(50, 20)));
                    transaction.action = "vipcard/fingerprint_pay_services";
                    transaction.t_key = PublicEvevt.GetTKey();
                    FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);
                    if (fb.status)
                    {
                        // The server's trade_no replaces the local one before the record is stored
                        // in the local transaction table.
                        transaction.transaction_id = fb.result["trade_no"].ToString();
                        GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction);
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UI_UI_SuccessFingerPay();

                        }));
                       
                    
                        // The customer-site post and the API and head-office uploads run only
                        // while SearchNetworkConnections(1) reports a connection. The local insert
                        // above happens either way.
                        if (GlovalVariable.superclass.SearchNetworkConnections(1) == true)
                        {
                            transaction.action = "transactions/add_transaction_records";
                            transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                            GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.customer_Website, JsonConvert.SerializeObject(transaction), 3,2, vipcard_no);
                            if (Api_Thread != null)
                            {
                                Api_Thread.Abort();
                            }
                            Api_Thread = new Thread(UpdateInfo_Api);
                            Api_Thread.IsBackground = true;
                            Api_Thread.Start();

                            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
                            {
                                if (Company_Thread != null)
                                {
                                    Company_Thread.Abort();
                                }
                                Company_Thread = new Thread(UpdateInfo_Company);
                                Company_Thread.IsBackground = true;
                                Company_Thread.Start();
                            }
                        }
                        // A new trade_no after a successful fingerprint charge keeps the next
                        // attempt from reusing this out_trade_no. On failure it is kept.
                        trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;

   
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            BackHome();
                            this.sendmainHandler(104, fb.message, "");
                        }));
                    }
                    // Runs after every matched attempt, successful or not. It clears the flag for
                    // the next capture and releases the reader.
                    fingerFlag = false;
                    CancelCaptureAndCloseReader();
                }
                else
                {
                    
                    // No stored template matched: the failure image shows, and timer restores the
                    // normal logo after about 0.2 s.
                    this.Dispatcher.Invoke(new Action(delegate {
                        fin_image.Source = new BitmapImage(new Uri("Resources/zhiwenlogo_wrong.png", UriKind.RelativeOrAbsolute));
                        timer.Start();
                    }));

                }
            }
            // Catch any error.
            catch (Exception ex)
            {
                SendMessage(Action2.SendMessage, "异常!错误:  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns true when image data is present. With no data, a failing result code or any
        /// quality other than canceled throws. A canceled capture returns false, so the callback
        /// ends quietly.
        /// </summary>
        private bool CheckCaptureResult(DPUruNet.CaptureResult captureResult)
        {
            if (captureResult.Data == null)
            {
                if (captureResult.ResultCode != DPUruNet.Constants.ResultCode.DP_SUCCESS)
                {
                    throw new Exception("" + captureResult.ResultCode);
                }

                if ((captureResult.Quality != DPUruNet.Constants.CaptureQuality.DP_QUALITY_CANCELED))
                {
                    throw new Exception("Quality - " + captureResult.Quality);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only SendMessage payloads have an effect: they are shown in a WinForms message box, and
        /// the payload must be a string. Exceptions from showing it are swallowed.
        /// </summary>
        private void SendMessage(Action2 action, object payload)
        {
            try
            {
                if (action == Action2.SendBitmap)
                {
                }
                else if (action == Action2.SendMessage)
                {
                    System.Windows.Forms.MessageBox.Show((string)payload);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// convert bitmap
        /// </summary>
        /// <param name="bytes">原始指纹字节数组</param>
        /// <param name="width">宽</param>
        /// <param name="height">高</param>
        /// <returns></returns>
        private Bitmap CreateBitmap(byte[] bytes, int width, int height)
        {
            //num convert
            byte[] rgbBytes = new byte[bytes.Length * 3];

            // Turns each 8-bit grey byte into three equal RGB bytes, so pixel i fills rgbBytes[3i]
            // to [3i+2]. bytes.Length must be at least width×height, or the row copy below throws.
            for (int i = 0; i <= bytes.Length - 1; i++)
            {
                rgbBytes[(i * 3)] = bytes[i];
                rgbBytes[(i * 3) + 1] = bytes[i];
                rgbBytes[(i * 3) + 2] = bytes[i];
            }

            Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Rows are copied one by one, because Stride is padded to a multiple of 4 bytes.
            // Example: width 357 gives 1071 bytes of pixels per row but a stride of 1072.
            for (int i = 0; i <= bmp.Height - 1; i++)
            {
                IntPtr pDataRow = new IntPtr(data.Scan0.ToInt64() + (data.Stride * i));
                System.Runtime.InteropServices.Marshal.Copy(rgbBytes, i * bmp.Width * 3, pDataRow, bmp.Width * 3);
            }
            bmp.UnlockBits(data);
            return bmp;
        }
        //Cancel Capture And Close Reader
        private void CancelCaptureAndCloseReader()
        {
            if (null != currentReader)
            {
                currentReader.CancelCapture();
                currentReader.Dispose();
            }
        }
        private void PassWord()
        {
            this.sendmainHandler(110, typeName);
        }
        /// <summary>
        /// Finishes a mode-3 charge once the host gives the member identity. The request is posted
        /// synchronously on the calling thread. UI_SuccessPay and BackHome touch controls, so this
        /// must be called on the UI thread. On success it stores the response, adds a BuyPay entry
        /// with an empty transaction_id and starts UpdateInfo on MainPay_Thread.
        /// </summary>
        public void sendPayOK(string member_id, string member_name,string member_mobile)
        {
            vipcard_no = member_id;
            vipcard_name = member_name;
            vipcard_mobile = member_mobile;
            JObject payload = new JObject();
            payload["cashier"] = Convert.ToString(staticVariable.license.cashier);
            payload["vip_card"] = vipcard_no ?? "";
            payload["order_sn"] = order_sn ?? "";
            payload["out_trade_no"] = trade_no ?? "";
            payload["money"] = PayMoney.ToString();
            payload["trade_type"] = "0";
            payload["action"] = "vipcard/store_vip_card_pay_services";
            // This post uses prefix 1 with T_Key[1] and passes 1 instead of
            // GlovalVariable.process.
            payload["t_key"] = "1_" + GlovalVariable.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[1]);
            string data = JsonConvert.SerializeObject(payload);
            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, data, 1);
            if (fb.status == true)
            {
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(fb.result["vipcard_response"].ToString());

                UI_SuccessPay();
                BuyMoneyList bml = new BuyMoneyList();
                bml.out_trade_no = trade_no;
                bml.transaction_id = "";
                bml.typename = typeName;
                bml.trade_type = true;
                bml.pay_type = PayType;
                bml.pay_time = DateTime.Now;
                bml.money = PayMoney;
                GlovalVariable.BuyPay.transaction_list.Add(bml);
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                }
                MainPay_Thread = new Thread(UpdateInfo);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();

            }
            else
            {
                // A failed charge resets the page and sends the server message to the host as 104.
                BackHome();
                this.sendmainHandler(104, fb.message, "");
            }
        }

        /// <summary>
        /// Thread body for the mode 0 and mode 3 uploads. The result of UpdateTransaction is not
        /// read here.
        /// </summary>
        private void UpdateInfo()
        {
            FeedBack<JObject> fb_transaction = UpdateTransaction();
        }
        /// <summary>
        /// Fills the shared transaction from the member fields and callbackinfo.transaction_id,
        /// then posts it with trade_type "1" to the server chosen by the member number. After that
        /// it starts the API upload and, when a company is set, the head-office upload. Those
        /// threads write to the same object.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction()
        {
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            transaction.company = staticVariable.license.company;
            transaction.filale = staticVariable.license.filiale;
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
            transaction.trade_type = "1";
            transaction.fee_type = "CNY";
            transaction.bank_type = payBank;
            transaction.time_end = PublicEvevt.GetTimeStamp();
            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";
            transaction.trade_no = trade_no;
            transaction.out_trade_no = trade_no;
            transaction.action = "transactions/add_transaction_records";
            transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
            // The first four characters of vipcard_no select the server route, so vipcard_no must
            // hold at least four characters or Substring throws on this thread.
            FeedBack<JObject> fbResult = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(vipcard_no.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction),3,2, vipcard_no);

            // The route post has already serialized the object with trade_type "1". The threads
            // started next set trade_type to "0" and change t_key before their own posts.
            if (Api_Thread != null)
            {
                Api_Thread.Abort();
            }
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();

            // Head office gets a copy only when the license names a company other than null, "" or
            // "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                }
                Company_Thread = new Thread(UpdateInfo_Company);
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return fbResult;
        }
        /// <summary>
        /// Sends the shared transaction to Company_Website with trade_type "0" and the prefix-7
        /// key, passing the license company as the last argument.
        /// </summary>
        private void UpdateInfo_Company()
        {
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7,5, staticVariable.license.company);
        }
        /// <summary>
        /// Sends the shared transaction to API_Website with trade_type "0" and the prefix-5 key.
        /// </summary>
        private void UpdateInfo_Api()
        {
            transaction.trade_type = "0";
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
        }


        private delegate void SendMessageCallback(Action2 action, object payload);

        /// <summary>
        /// Tells SendMessage what to do with the payload: SendBitmap payloads are Bitmaps,
        /// SendMessage payloads are strings.
        /// </summary>
        private enum Action2
        {
            SendBitmap,
            SendMessage
        }
    }
}
