/*
 * Runs one loyalty-point payment from amount entry to recorded transaction, in one of four modes
 * chosen by PayType: show a payment code and poll the server, send a scanned customer barcode,
 * match a live fingerprint against templates in the local database, or hand off to member password
 * entry through the host. UI events run on the dispatcher thread, while every network call and the
 * fingerprint match run on background threads that update controls only through Dispatcher.Invoke.
 * All outcomes, errors and requests to the host go through sendmainHandler as an integer code plus
 * strings. Success paths fill the one shared transaction object and post it to several servers, on
 * threads that each change and serialize that same object. The screentimer countdown and the
 * static GlovalVariable.overtime flag are the only link between the 90-second limit and the
 * polling loop.
 */
using DPUruNet;
using DPUruNet.Constants;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace EvbeVio
{
    public partial class StorePoint : Page
    {
        /// <summary>
        /// Worker for the payment-code flow, the barcode flow and, after password payment, the
        /// UpdateInfo upload; any running thread in this slot is aborted before a new one is
        /// stored.
        /// </summary>
        private Thread MainPay_Thread;

        /// <summary>
        /// Runs UpdateInfo after a payment-code or barcode payment succeeds.
        /// </summary>
        private Thread Pay_Thread;

        /// <summary>
        /// Posts the transaction to the company server; started only when the license has a company
        /// value other than null, empty or "0".
        /// </summary>
        private Thread Company_Thread;

        /// <summary>
        /// Posts the transaction to the API server once a payment is recorded.
        /// </summary>
        private Thread Api_Thread;

        /// <summary>
        /// Runs CompareFingerPrint so that opening the reader and starting the capture stay off the
        /// UI thread.
        /// </summary>
        private Thread FingerPay_Thread;

        /// <summary>
        /// Time of the last click that enterMouseUp acted on, used to ignore clicks less than 300
        /// ms apart.
        /// </summary>
        private DateTime TempTime = DateTime.Now;

        /// <summary>
        /// One-second countdown that sets GlovalVariable.overtime once timeout reaches zero;
        /// MonitorPayStatus starts it and stops it.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();

        /// <summary>
        /// Outgoing trade number sent as out_trade_no; it is rebuilt after each polled payment and
        /// after each successful fingerprint payment, so the next attempt uses a fresh number.
        /// </summary>
        private string trade_no;

        /// <summary>
        /// Copied into transaction.pay_money whenever a transaction record is built.
        /// </summary>
        private decimal PayMoney;

        /// <summary>
        /// One record object reused by every upload; UpdateTransaction, the fingerprint path,
        /// UpdateInfo_Api and UpdateInfo_Company all write to it before serializing it.
        /// </summary>
        private Transaction transaction = new Transaction();

        /// <summary>
        /// Prefix for every server action route ("storepoint/..."), the base of the print type, and
        /// the type name passed to the host.
        /// </summary>
        private string typeName = "storepoint";

        /// <summary>
        /// Points to charge, parsed from ModifyMoney on each text change; every request and record
        /// sends this value.
        /// </summary>
        private decimal Pay_Point;

        /// <summary>
        /// Order number passed in by the caller; empty means a standalone payment, and that choice
        /// decides the print type in GetPrintType.
        /// </summary>
        private string order_sn = "";

        /// <summary>
        /// Written into transaction.bank_type.
        /// </summary>
        private string payBank = "StorePoint";

        /// <summary>
        /// Seconds left before the polling loop is told to cancel; reset to 90 at each poll start
        /// and after it runs out.
        /// </summary>
        private int timeout = 90;

        /// <summary>
        /// Counts 0.1-second ticks while the wrong-fingerprint image is shown.
        /// </summary>
        private int timer_num;

        /// <summary>
        /// Ticks every 0.1 s to restore the fingerprint logo after a failed match.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Set once the "buyer is paying" notice has gone to the host, so a run of 6002 replies
        /// produces only one notice.
        /// </summary>
        private bool buymessage = false;

        /// <summary>
        /// Set by CompareMatch when a stored template matches the capture, and cleared after the
        /// payment request finishes.
        /// </summary>
        private bool fingerFlag = false;

        /// <summary>
        /// Server reply parsed from "storepoint_response"; it feeds the receipt printer, and
        /// UpdateTransaction reads its transaction_id, so it must be set before UpdateInfo runs.
        /// </summary>
        private CallbackInfo callbackinfo;

        /// <summary>
        /// Text read from the hidden barcode box when the scanner sends Enter, and sent as
        /// auth_code.
        /// </summary>
        private string auth_code;

        /// <summary>
        /// Member card number, taken from the server reply, from the matched database row, or from
        /// sendPayOK; UpdateTransaction routes on its first four characters.
        /// </summary>
        private string vipcard_no;

        private string vipcard_name;

        private string vipcard_mobile;

        /// <summary>
        /// Selected payment mode: 0 shown payment code, 1 phone barcode scan, 2 fingerprint, 3
        /// member password; BuyPayType cycles it 0→1→2→3→0.
        /// </summary>
        private int PayType = 0;

        /// <summary>
        /// Host callback for every status, error and navigation request; it is invoked without a
        /// null check, so the host must assign it before the user clicks anything.
        /// </summary>
        public StorePoint.SendMainHandler sendmainHandler;

        /// <summary>
        /// Fingerprint reader in use; it is replaced and disposed each time a fingerprint payment
        /// starts.
        /// </summary>
        private DPUruNet.Reader currentReader;

        private DPUruNet.ReaderCollection _readers;

        /// <summary>
        /// Template of the database row currently being compared; after a match it holds the
        /// matched member's template, which is hashed into the transaction.
        /// </summary>
        private Fmd firstFinger;

        /// <summary>
        /// Template extracted from the live capture; every stored template is compared against it.
        /// </summary>
        private Fmd secondFinger;

        /// <summary>
        /// Signature of the host callback: a numeric code, then a type name or message text, then
        /// optional barcode, money, point and trade fields.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0m, decimal point = 0m, string out_trade_no = "", string transaction_id = "");

        /// <summary>
        /// Signature matching SendMessage, for passing a bitmap or message from the capture
        /// callback.
        /// </summary>
        private delegate void SendMessageCallback(StorePoint.Action2 action, object payload);

        /// <summary>
        /// Tells SendMessage what kind of payload it receives; only SendMessage produces visible
        /// output.
        /// </summary>
        private enum Action2
        {
            SendBitmap,
            SendMessage
        }

        /// <summary>
        /// The amount is shown in the edit box, which raises TextChanged and so sets Pay_Point
        /// before the user does anything.
        /// </summary>
        public StorePoint(int money, string order_Sn = "")
        {
            this.InitializeComponent();
            this.ModifyMoney.Text = money.ToString();
            this.ModifyMoney.Focus();
            // Builds the trade number from a timestamp, a random number from 0 to 999998 and the
            // store code, joined with no padding; a random value of 42 adds two characters and
            // 512345 adds six, so the length varies.
            this.trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            this.order_sn = order_Sn;
            // Only the event handlers are attached here; MonitorPayStatus starts the countdown and
            // the fingerprint no-match path starts the 0.1 s timer.
            this.screentimer.Tick += new EventHandler(this.screenTimer);
            this.screentimer.Interval = TimeSpan.FromSeconds(1.0);
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Interval = TimeSpan.FromSeconds(0.1);
        }

        /// <summary>
        /// A click on the mode icons moves to the next payment mode.
        /// </summary>
        private void sao_MonseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.BuyPayType();
        }

        /// <summary>
        /// Moves PayType to the next mode and animates the switch. The icon on show slides up out
        /// of view, the other Path gets the next mode's icon data and slides in from Canvas.Top 70,
        /// and the caption fades out over 2 s. sao_1 and sao_2 take turns as the incoming icon, so
        /// each branch loads new data only into the Path that is currently hidden.
        /// </summary>
        private void BuyPayType()
        {
            // Mode 0 to 1: sao_2 gets the barcode icon and replaces sao_1.
            if (this.PayType == 0)
            {
                // Each branch first calls backPayHome, so switching modes also drops any
                // half-started barcode entry.
                this.sao_2.Data = this.beisao.Data;
                this.sao_text.Text = "手机条码支付";
                this.backPayHome();
                Storyboard storyboard = new Storyboard();
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = new double?(14.0);
                doubleAnimation.To = new double?(-36.0);
                doubleAnimation.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation, this.sao_1);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard.Children.Add(doubleAnimation);
                doubleAnimation = null;
                doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = new double?(70.0);
                doubleAnimation.To = new double?(14.0);
                doubleAnimation.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation, this.sao_2);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard.Children.Add(doubleAnimation);
                doubleAnimation = null;
                doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = new double?(1.0);
                doubleAnimation.To = new double?(0.0);
                doubleAnimation.Duration = TimeSpan.FromMilliseconds(2000.0);
                Storyboard.SetTarget(doubleAnimation, this.sao_text);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(Opacity)", new object[0]));
                storyboard.Children.Add(doubleAnimation);
                doubleAnimation = null;
                storyboard.Begin();
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard = null;
                this.PayType = 1;
                return;
            }
            // Mode 1 to 2: sao_1 gets the fingerprint icon, which is taller and narrower, so its
            // size, left offset and final Top of 11 differ from the other branches.
            if (this.PayType == 1)
            {
                this.sao_1.Data = this.zhiwen.Data;
                this.sao_1.Width = 30.0;
                this.sao_1.Height = 43.0;
                Canvas.SetLeft(this.sao_1, 6.0);
                this.sao_text.Text = "指纹支付";
                this.backPayHome();
                Storyboard storyboard2 = new Storyboard();
                DoubleAnimation doubleAnimation2 = new DoubleAnimation();
                doubleAnimation2.From = new double?(14.0);
                doubleAnimation2.To = new double?(-36.0);
                doubleAnimation2.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation2, this.sao_2);
                Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard2.Children.Add(doubleAnimation2);
                doubleAnimation2 = null;
                doubleAnimation2 = new DoubleAnimation();
                doubleAnimation2.From = new double?(70.0);
                doubleAnimation2.To = new double?(11.0);
                doubleAnimation2.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation2, this.sao_1);
                Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard2.Children.Add(doubleAnimation2);
                doubleAnimation2 = null;
                doubleAnimation2 = new DoubleAnimation();
                doubleAnimation2.From = new double?(1.0);
                doubleAnimation2.To = new double?(0.0);
                doubleAnimation2.Duration = TimeSpan.FromMilliseconds(2000.0);
                Storyboard.SetTarget(doubleAnimation2, this.sao_text);
                Storyboard.SetTargetProperty(doubleAnimation2, new PropertyPath("(Opacity)", new object[0]));
                storyboard2.Children.Add(doubleAnimation2);
                doubleAnimation2 = null;
                storyboard2.Begin();
                storyboard2.FillBehavior = FillBehavior.Stop;
                storyboard2 = null;
                this.PayType = 2;
                return;
            }
            // Mode 2 to 3: sao_2 gets the password icon; the outgoing sao_1 moves to -45 instead
            // of -36, presumably to clear its taller shape.
            if (this.PayType == 2)
            {
                this.sao_2.Data = this.mima.Data;
                this.sao_text.Text = "密码键支付";
                this.backPayHome();
                Storyboard storyboard3 = new Storyboard();
                DoubleAnimation doubleAnimation3 = new DoubleAnimation();
                doubleAnimation3.From = new double?(14.0);
                doubleAnimation3.To = new double?(-45.0);
                doubleAnimation3.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation3, this.sao_1);
                Storyboard.SetTargetProperty(doubleAnimation3, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard3.Children.Add(doubleAnimation3);
                doubleAnimation3 = null;
                doubleAnimation3 = new DoubleAnimation();
                doubleAnimation3.From = new double?(70.0);
                doubleAnimation3.To = new double?(14.0);
                doubleAnimation3.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation3, this.sao_2);
                Storyboard.SetTargetProperty(doubleAnimation3, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard3.Children.Add(doubleAnimation3);
                doubleAnimation3 = null;
                doubleAnimation3 = new DoubleAnimation();
                doubleAnimation3.From = new double?(1.0);
                doubleAnimation3.To = new double?(0.0);
                doubleAnimation3.Duration = TimeSpan.FromMilliseconds(2000.0);
                Storyboard.SetTarget(doubleAnimation3, this.sao_text);
                Storyboard.SetTargetProperty(doubleAnimation3, new PropertyPath("(Opacity)", new object[0]));
                storyboard3.Children.Add(doubleAnimation3);
                doubleAnimation3 = null;
                storyboard3.Begin();
                storyboard3.FillBehavior = FillBehavior.Stop;
                storyboard3 = null;
                this.PayType = 3;
                return;
            }
            // Mode 3 back to 0: sao_1 returns to the square 36×36 payment-code icon at left 3,
            // undoing the size change made for fingerprint mode.
            if (this.PayType == 3)
            {
                this.sao_1.Data = this.zhusao.Data;
                this.sao_1.Width = 36.0;
                this.sao_1.Height = 36.0;
                Canvas.SetLeft(this.sao_1, 3.0);
                this.sao_text.Text = "顾客扫码支付";
                this.backPayHome();
                Storyboard storyboard4 = new Storyboard();
                DoubleAnimation doubleAnimation4 = new DoubleAnimation();
                doubleAnimation4.From = new double?(14.0);
                doubleAnimation4.To = new double?(-36.0);
                doubleAnimation4.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation4, this.sao_2);
                Storyboard.SetTargetProperty(doubleAnimation4, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard4.Children.Add(doubleAnimation4);
                doubleAnimation4 = null;
                doubleAnimation4 = new DoubleAnimation();
                doubleAnimation4.From = new double?(70.0);
                doubleAnimation4.To = new double?(14.0);
                doubleAnimation4.Duration = TimeSpan.FromMilliseconds(250.0);
                Storyboard.SetTarget(doubleAnimation4, this.sao_1);
                Storyboard.SetTargetProperty(doubleAnimation4, new PropertyPath("(Canvas.Top)", new object[0]));
                storyboard4.Children.Add(doubleAnimation4);
                doubleAnimation4 = null;
                doubleAnimation4 = new DoubleAnimation();
                doubleAnimation4.From = new double?(1.0);
                doubleAnimation4.To = new double?(0.0);
                doubleAnimation4.Duration = TimeSpan.FromMilliseconds(2000.0);
                Storyboard.SetTarget(doubleAnimation4, this.sao_text);
                Storyboard.SetTargetProperty(doubleAnimation4, new PropertyPath("(Opacity)", new object[0]));
                storyboard4.Children.Add(doubleAnimation4);
                doubleAnimation4 = null;
                storyboard4.Begin();
                storyboard4.FillBehavior = FillBehavior.Stop;
                storyboard4 = null;
                this.PayType = 0;
            }
        }

        /// <summary>
        /// Puts the amount screen back in its editable state: the barcode box is hidden and
        /// disabled, the confirm button is green and reads "confirm amount", and focus returns to
        /// the amount box. Mode switches use it; it leaves the fingerprint panel and the success
        /// icons as they are.
        /// </summary>
        public void backPayHome()
        {
            this.barcode.Visibility = Visibility.Hidden;
            this.barcode.IsEnabled = false;
            this.label_Top.Content = "请确认收款金额";
            this.lable_text.Content = "双击修改收款金额";
            this.enterButton.IsEnabled = true;
            this.ModifyMoney.IsEnabled = true;
            this.ModifyMoney.Opacity = 1.0;
            this.enterButton.Visibility = Visibility.Visible;
            this.text_back.Visibility = Visibility.Hidden;
            this.sao_1.IsEnabled = true;
            this.sao_2.IsEnabled = true;
            this.textBlock.Text = "确认金额";
            // Opaque green (63,184,56) marks the button as active; the in-progress screens use
            // grey (122,122,122) at opacity 0.2.
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 63, 184, 56));
            this.enterButton.Opacity = 1.0;
            this.ModifyMoney.Focus();
        }

        /// <summary>
        /// Dims the button while it is held down, as press feedback.
        /// </summary>
        private void enterButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 0.6;
        }

        /// <summary>
        /// Code 102 goes to the host on every release, before enterMouseUp decides whether the
        /// click is acted on at all.
        /// </summary>
        private void enterButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 1.0;
            this.sendmainHandler.Invoke(102, this.typeName, "", 0m, 0m, "", "");
            this.enterMouseUp();
        }

        /// <summary>
        /// Drops one leading zero whenever the text is longer than one character. Setting Text
        /// raises this handler again, so "007" becomes "07" and then "7", while a lone "0" stays.
        /// The caret is then moved to the end and the value parsed into Pay_Point. Empty text
        /// leaves Pay_Point at its last value.
        /// </summary>
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ModifyMoney.Text != "")
            {
                if (this.ModifyMoney.Text.Substring(0, 1) == "0" && this.ModifyMoney.Text.Length > 1)
                {
                    this.ModifyMoney.Text = this.ModifyMoney.Text.Substring(1);
                }
                this.ModifyMoney.SelectionStart = this.ModifyMoney.Text.Length;
                this.Pay_Point = Convert.ToDecimal(this.ModifyMoney.Text);
            }
        }

        /// <summary>
        /// Accepts top-row digits, keypad digits and Enter; every other key is marked handled and
        /// never reaches the box.
        /// </summary>
        private void ModifyMoney_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key < Key.D0 || e.Key > Key.D9 || (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key != Key.Return)
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A double-click on the amount asks the host, with code 101, to handle editing the amount.
        /// </summary>
        private void ModifyMoney_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.sendmainHandler.Invoke(101, this.typeName, "", 0m, 0m, "", "");
        }

        /// <summary>
        /// Starts the selected payment once the amount is confirmed. Clicks within 300 ms of the
        /// last handled one are ignored: a second click 200 ms after the first does nothing. After
        /// a success the button reads "完成收款" (finish collection), and a click then sends code 108
        /// with the order and points instead of starting a payment.
        /// </summary>
        private void enterMouseUp()
        {
            if ((DateTime.Now - this.TempTime).TotalMilliseconds > 300.0)
            {
                if (this.ModifyMoney.Text.Length > 0)
                {
                    // This branch returns before TempTime is updated, so it is not counted for the
                    // 300 ms check.
                    if (this.textBlock.Text == "完成收款")
                    {
                        this.sendmainHandler.Invoke(108, this.typeName, this.order_sn, this.Pay_Point, 0m, "", "");
                        return;
                    }
                    // Zero points is refused; non-digit text cannot come from the keyboard because
                    // KeyDown filters it.
                    if (Convert.ToDecimal(this.ModifyMoney.Text) > 0m)
                    {
                        // Payment-code mode: the UI switches to waiting, and MainPayEvent requests
                        // the code and polls on its own thread, replacing any earlier one.
                        if (this.PayType == 0)
                        {
                            this.UI_StarMainPay();
                            if (this.MainPay_Thread != null)
                            {
                                this.MainPay_Thread.Abort();
                            }
                            this.MainPay_Thread = new Thread(new ThreadStart(this.MainPayEvent));
                            this.MainPay_Thread.IsBackground = true;
                            this.MainPay_Thread.Start();
                        }
                        else if (this.PayType == 1)
                        {
                            // Barcode mode only shows the scan box here; the request starts in
                            // barcode_KeyDown when the scanner sends Enter.
                            this.UI_StarBarPay();
                        }
                        else if (this.PayType == 2)
                        {
                            // Fingerprint mode needs the local database, because the member
                            // templates are read from it.
                            if (staticVariable.CheckMySQL)
                            {
                                try
                                {
                                    // Opens the first reader once as a presence check and then
                                    // cancels and disposes it; CompareFingerPrint, on the worker
                                    // thread, gets and opens the reader again for the actual
                                    // capture.
                                    this._readers = ReaderCollection.GetReaders();
                                    if (this.CurrentReader != null)
                                    {
                                        this.CurrentReader.Dispose();
                                        this.CurrentReader = null;
                                    }
                                    this.CurrentReader = this._readers[0];
                                    // A failure shows a message box with the result code and
                                    // ends in the catch below, like a missing reader.
                                    if (!this.OpenReader())
                                    {
                                        throw new InvalidOperationException();
                                    }
                                    if (this.currentReader != null)
                                    {
                                        this.currentReader.CancelCapture();
                                        this.currentReader.Dispose();
                                    }
                                    // Any exception while getting or opening the reader falls into
                                    // the catch below and is reported as the device not being
                                    // connected.
                                    this.UI_StartFingerPay();
                                    if (this.FingerPay_Thread != null)
                                    {
                                        this.FingerPay_Thread.Abort();
                                    }
                                    this.FingerPay_Thread = new Thread(new ThreadStart(this.FingerPayEvent));
                                    this.FingerPay_Thread.IsBackground = true;
                                    this.FingerPay_Thread.Start();
                                }
                                catch
                                {
                                    // Code 104 carries a message text in the type-name slot; every
                                    // error the page reports uses this form.
                                    this.sendmainHandler.Invoke(104, "指纹设备没有连接", "", 0m, 0m, "", "");
                                }
                            }
                            else
                            {
                                this.sendmainHandler.Invoke(104, "没有数据库不能使用指纹支付", "", 0m, 0m, "", "");
                            }
                        }
                        else if (this.PayType == 3)
                        {
                            // Password mode does no network work here: code 110 hands control to
                            // the host, which later reports the member through sendPayOK.
                            this.UI_StarMainPay();
                            this.PassWord();
                        }
                    }
                    else
                    {
                        this.sendmainHandler.Invoke(104, "付款积分不能为'0'", "", 0m, 0m, "", "");
                    }
                }
                else
                {
                    this.sendmainHandler.Invoke(104, "付款积分不能为空", "", 0m, 0m, "", "");
                }
                // Recorded for every outcome except the finish branch, including the empty and
                // zero-amount errors.
                this.TempTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Shows the success icon and texts and re-enables the button as "完成收款", which switches
        /// enterMouseUp to its finish branch.
        /// </summary>
        private void UI_SuccessPay()
        {
            this.payok_icon.Visibility = Visibility.Visible;
            this.payok_text_1.Visibility = Visibility.Visible;
            this.payok_text_2.Visibility = Visibility.Visible;
            this.label_Top.Visibility = Visibility.Hidden;
            this.lable_text.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Hidden;
            this.enterButton.IsEnabled = true;
            this.textBlock.Text = "完成收款";
            this.enterButton.Opacity = 1.0;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 63, 184, 56));
        }

        /// <summary>
        /// Restores the amount screen after a failed payment: the amount box, labels and mode
        /// switcher are back, the fingerprint panel is hidden with its default logo, and the button
        /// reads "一键收款" (one-click collection).
        /// </summary>
        private void BackHome()
        {
            this.enterButton.IsEnabled = true;
            this.ModifyMoney.Visibility = Visibility.Visible;
            this.text_back.Visibility = Visibility.Hidden;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 63, 184, 56));
            this.fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
            this.enterButton.Opacity = 1.0;
            this.label_Top.Visibility = Visibility.Visible;
            this.lable_text.Visibility = Visibility.Visible;
            this.label_Top.Content = "请确认收款金额";
            this.lable_text.Content = "双击修改收款金额";
            this.textBlock.Text = "一键收款";
            this.fin_panel.Visibility = Visibility.Hidden;
            this.Qiehuan.IsEnabled = true;
        }

        /// <summary>
        /// Counts timeout down once a second. Starting at 90, the 90th tick brings it to 0 and the
        /// 91st sets GlovalVariable.overtime, so cancelling begins about 91 s after polling starts.
        /// The counter is then reset and the timer stopped.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
            if (this.timeout < 1)
            {
                GlovalVariable.overtime = true;
                this.timeout = 90;
                this.screentimer.Stop();
            }
            else
            {
                this.timeout--;
            }
        }

        /// <summary>
        /// Restores the fingerprint logo on the second tick: the first tick raises timer_num from 0
        /// to 1, the second resets it and stops the timer, so the wrong-finger image stays about
        /// 0.2 s.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.timer_num == 1)
            {
                this.timer_num = 0;
                this.fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
                this.timer.Stop();
                return;
            }
            this.timer_num++;
        }

        /// <summary>
        /// Print type is "storepoint_se" when there is no order number and "storepoint_hs" when
        /// there is one; it is copied into callbackinfo.type for the receipt.
        /// </summary>
        private string GetPrintType()
        {
            string result = "";
            if (this.order_sn == "")
            {
                result = this.typeName + "_se";
                return result;
            }
            result = this.typeName + "_hs";
            return result;
        }

        /// <summary>
        /// Polls notify_services every 400 ms until the server settles the payment or the countdown
        /// forces a cancel. Status true ends with that reply as success; codes 6005 and 6003 end
        /// with the reply as a failure; 6002 sends the host one "buyer is paying" notice; any other
        /// code just polls again. Runs on a worker thread and touches the timer and the host only
        /// through Dispatcher.Invoke.
        /// </summary>
        private FeedBack<JObject> MonitorPayStatus(string transaction_id)
        {
            FeedBack<JObject> result = default(FeedBack<JObject>);
            // Clears the flag left over from any earlier poll, before the countdown starts.
            GlovalVariable.overtime = false;
            this.timeout = 90;
            this.buymessage = false;
            base.Dispatcher.Invoke(new Action(delegate
            {
                this.screentimer.Start();
            }), new object[0]);
            // Same request body for every poll; only t_key is renewed on each pass.
            PayInfo data = default(PayInfo);
            data.money = this.Pay_Point;
            data.order_sn = this.order_sn;
            data.out_trade_no = transaction_id;
            data.action = this.typeName + "/notify_services";
            while (true)
            {
                Thread.Sleep(400);
                // Once time runs out each pass first asks the server to close the trade. A
                // successful close returns code 6005 and sends code 107 to the host. A 6014 reply
                // means the trade cannot be closed and ends the loop with that code. Any other
                // reply leaves overtime set, so the close is tried again on the next pass,
                // together with another status poll.
                if (GlovalVariable.overtime)
                {
                    FeedBack<JObject> feedBack = this.StopPayMonitor(transaction_id);
                    if (feedBack.status)
                    {
                        result.status = false;
                        result.code = 6005;
                        result.result = feedBack.result;
                        result.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        base.Dispatcher.Invoke(new Action(delegate
                        {
                            this.sendmainHandler.Invoke(107, "", "", 0m, 0m, "", "");
                            this.screentimer.Stop();
                        }), new object[0]);
                        break;
                    }
                    if (feedBack.code == 6014)
                    {
                        result.status = false;
                        result.code = 6014;
                        result.result = feedBack.result;
                        result.message = "不允许撤销交易";
                        GlovalVariable.overtime = false;
                        base.Dispatcher.Invoke(new Action(delegate
                        {
                            this.screentimer.Stop();
                        }), new object[0]);
                        break;
                    }
                }
                // A fresh t_key is fetched for each request.
                data.t_key = PublicEvevt.GetTKey();
                FeedBack<JObject> feedBack2 = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(data), GlovalVariable.process, 0, "0");
                if (feedBack2.status)
                {
                    result = feedBack2;
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.screentimer.Stop();
                    }), new object[0]);
                    break;
                }
                // 6005 and 6003 end polling with the server's own reply, whose status is false, so
                // MainPayEvent treats them as failures and shows their message.
                if (feedBack2.code == 6005 || feedBack2.code == 6003)
                {
                    result = feedBack2;
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.screentimer.Stop();
                    }), new object[0]);
                    break;
                }
                // Codes other than 6002 are treated as not final and polled again.
                if (feedBack2.code != 6002)
                {
                    continue;
                }
                if (!this.buymessage)
                {
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.sendmainHandler.Invoke(105, "买家正在付款", feedBack2.message, 0m, 0m, "", "");
                    }), new object[0]);
                    this.buymessage = true;
                }
            }
            // A new trade number is made whatever the outcome, so a retry never reuses the number
            // that was just polled or closed.
            this.trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            this.buymessage = false;
            return result;
        }

        /// <summary>
        /// Asks the server to close the trade identified by the polled transaction id;
        /// MonitorPayStatus calls it only after the countdown runs out.
        /// </summary>
        private FeedBack<JObject> StopPayMonitor(string transaction_id)
        {
            PayInfo info = default(PayInfo);
            info.money = this.Pay_Point;
            info.order_sn = this.order_sn;
            info.out_trade_no = transaction_id;
            info.action = this.typeName + "/close_services";
            info.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(info), GlovalVariable.process, 0, "0");
        }

        /// <summary>
        /// Payment-code flow, on MainPay_Thread. It requests a code, has the host show it with code
        /// 103, polls with MonitorPayStatus, and on success records, uploads and prints. Any
        /// failure returns the screen to BackHome with the server's message.
        /// </summary>
        private void MainPayEvent()
        {
            FeedBack<JObject> barcodepay = this.GetPayBarcode();
            if (barcodepay.status)
            {
                base.Dispatcher.Invoke(new Action(delegate
                {
                    // The code URL goes in the barcode slot of the callback so the host can draw
                    // it for the customer, together with the points due.
                    this.sendmainHandler.Invoke(103, this.typeName, barcodepay.result["code_url"].ToString(), this.Pay_Point, 0m, "", "");
                }), new object[0]);
                // The transaction id from the code request, not trade_no, identifies the payment
                // for polling and for closing.
                FeedBack<JObject> feedBack = this.MonitorPayStatus(barcodepay.result["transaction_id"].ToString());
                if (feedBack.status)
                {
                    // The member's id, name and mobile come from the same storepoint_response
                    // object the receipt is built from.
                    this.callbackinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<CallbackInfo>(feedBack.result["storepoint_response"].ToString());
                    this.callbackinfo.type = this.GetPrintType();
                    this.callbackinfo.order_sn = this.order_sn;
                    this.vipcard_no = feedBack.result["storepoint_response"]["member_id"].ToString();
                    this.vipcard_name = feedBack.result["storepoint_response"]["member_name"].ToString();
                    this.vipcard_mobile = feedBack.result["storepoint_response"]["member_mobile"].ToString();
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.UI_SuccessPay();
                        this.sendmainHandler.Invoke(106, this.typeName, this.order_sn, this.Pay_Point, 0m, "", "");
                    }), new object[0]);
                    // Uploads run on their own thread so printing is not held up by them.
                    if (this.Pay_Thread != null)
                    {
                        this.Pay_Thread.Abort();
                    }
                    this.Pay_Thread = new Thread(new ThreadStart(this.UpdateInfo));
                    this.Pay_Thread.IsBackground = true;
                    this.Pay_Thread.Start();
                    // Adds the payment to the shared BuyPay list, with the server's trade number
                    // as its transaction id.
                    BuyMoneyList item = default(BuyMoneyList);
                    item.out_trade_no = this.trade_no;
                    item.transaction_id = this.callbackinfo.trade_no;
                    item.typename = this.typeName;
                    item.trade_type = true;
                    item.pay_type = this.PayType;
                    item.pay_time = DateTime.Now;
                    item.money = this.Pay_Point;
                    GlovalVariable.BuyPay.transaction_list.Add(item);
                    // Printing is skipped when GlovalVariable.softvison is set; if the printer
                    // check fails, the payment still stands and only the printer message is shown.
                    if (!GlovalVariable.softvison)
                    {
                        FeedBack<JObject> feedBack2 = PublicEvevt.CheckPrinter("");
                        if (feedBack2.status)
                        {
                            new PrintPay(this.callbackinfo);
                        }
                        else
                        {
                            base.Dispatcher.Invoke(new Action(delegate
                            {
                                this.sendmainHandler.Invoke(104, feedBack2.message, "", 0m, 0m, "", "");
                            }), new object[0]);
                        }
                    }
                    return;
                }
                base.Dispatcher.Invoke(new Action(delegate
                {
                    this.BackHome();
                    this.sendmainHandler.Invoke(104, feedBack.message, "", 0m, 0m, "", "");
                }), new object[0]);
                return;
            }
            else
            {
                base.Dispatcher.Invoke(new Action(delegate
                {
                    this.BackHome();
                    this.sendmainHandler.Invoke(104, barcodepay.message, "", 0m, 0m, "", "");
                }), new object[0]);
                return;
            }
        }

        /// <summary>
        /// Locks the screen while waiting: the amount is hidden, the button is disabled and grey,
        /// and the mode switcher is disabled so PayType cannot change during a payment.
        /// </summary>
        private void UI_StarMainPay()
        {
            this.enterButton.IsEnabled = false;
            this.ModifyMoney.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Visible;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 122, 122, 122));
            this.enterButton.Opacity = 0.2;
            this.label_Top.Content = "正在付款，请耐心等待...";
            this.lable_text.Content = "如长时间无响应，请终止收款操作";
            this.textBlock.Text = "收款中...";
            this.Qiehuan.IsEnabled = false;
        }

        /// <summary>
        /// Asks the server for a payment code for Pay_Point under the current trade_no; a
        /// successful reply carries code_url and transaction_id.
        /// </summary>
        private FeedBack<JObject> GetPayBarcode()
        {
            PayInfo data = default(PayInfo);
            data.money = this.Pay_Point;
            data.order_sn = this.order_sn;
            data.out_trade_no = this.trade_no;
            data.action = this.typeName + "/pay_services";
            data.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(data), GlovalVariable.process, 0, "0");
        }

        /// <summary>
        /// The scanner types the code into the hidden box and ends it with Enter, which starts
        /// BarpayEvent on MainPay_Thread.
        /// </summary>
        private void barcode_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Copies the box text into auth_code before the worker thread starts, so the
                // thread never reads the control.
                this.UI_SecondBarPay();
                if (this.MainPay_Thread != null)
                {
                    this.MainPay_Thread.Abort();
                }
                this.MainPay_Thread = new Thread(new ThreadStart(this.BarpayEvent));
                this.MainPay_Thread.IsBackground = true;
                this.MainPay_Thread.Start();
            }
        }

        /// <summary>
        /// Barcode flow, on MainPay_Thread. A status-true reply counts as paid only when its code
        /// is "40000" and its message is exactly "会员卡条码支付返回"; any other status-true reply returns
        /// without changing the screen. A failed reply goes back to BackHome with the server
        /// message.
        /// </summary>
        private void BarpayEvent()
        {
            FeedBack<JObject> barPay = this.GetBarPay();
            if (barPay.status)
            {
                // Parsed before the code check, so callbackinfo is updated even when the reply is
                // not treated as paid.
                this.callbackinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<CallbackInfo>(barPay.result["storepoint_response"].ToString());
                this.callbackinfo.type = this.GetPrintType();
                this.callbackinfo.order_sn = this.order_sn;
                // Success steps match MainPayEvent: success UI and code 106, UpdateInfo on
                // Pay_Thread, a BuyPay list entry, then the receipt unless softvison is set.
                if (barPay.result["code"].ToString() == "40000" && barPay.result["message"].ToString() == "会员卡条码支付返回")
                {
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.UI_SuccessPay();
                        this.sendmainHandler.Invoke(106, this.typeName, this.order_sn, this.Pay_Point, 0m, "", "");
                    }), new object[0]);
                    if (this.Pay_Thread != null)
                    {
                        this.Pay_Thread.Abort();
                    }
                    this.Pay_Thread = new Thread(new ThreadStart(this.UpdateInfo));
                    this.Pay_Thread.IsBackground = true;
                    this.Pay_Thread.Start();
                    BuyMoneyList item = default(BuyMoneyList);
                    item.out_trade_no = this.trade_no;
                    item.transaction_id = this.callbackinfo.trade_no;
                    item.typename = this.typeName;
                    item.trade_type = true;
                    item.pay_type = this.PayType;
                    item.pay_time = DateTime.Now;
                    item.money = this.Pay_Point;
                    GlovalVariable.BuyPay.transaction_list.Add(item);
                    if (!GlovalVariable.softvison)
                    {
                        FeedBack<JObject> feedBack = PublicEvevt.CheckPrinter("");
                        if (feedBack.status)
                        {
                            new PrintPay(this.callbackinfo);
                            return;
                        }
                        base.Dispatcher.Invoke(new Action(delegate
                        {
                            this.sendmainHandler.Invoke(104, feedBack.message, "", 0m, 0m, "", "");
                        }), new object[0]);
                        return;
                    }
                }
            }
            else
            {
                base.Dispatcher.Invoke(new Action(delegate
                {
                    this.BackHome();
                    this.sendmainHandler.Invoke(104, barPay.message, "", 0m, 0m, "", "");
                }), new object[0]);
            }
        }

        /// <summary>
        /// Shows and focuses the empty barcode box so the scanner's keystrokes land in it, and
        /// locks the amount, button and mode switcher.
        /// </summary>
        private void UI_StarBarPay()
        {
            this.enterButton.IsEnabled = false;
            this.Qiehuan.IsEnabled = false;
            this.ModifyMoney.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Visible;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 122, 122, 122));
            this.enterButton.Opacity = 0.2;
            this.barcode.IsEnabled = true;
            this.barcode.Text = "";
            this.barcode.Focusable = true;
            this.barcode.Visibility = Visibility.Visible;
            this.barcode.Focus();
            this.label_Top.Content = "请扫取顾客手机条码";
            this.lable_text.Content = "使用多功能条码枪扫取二维码或条形码";
        }

        /// <summary>
        /// Hides the barcode box and stores its text in auth_code, then shows the waiting texts.
        /// </summary>
        private void UI_SecondBarPay()
        {
            this.barcode.Visibility = Visibility.Hidden;
            this.barcode.Focusable = false;
            this.auth_code = this.barcode.Text;
            this.label_Top.Content = "正在付款，请耐心等待...";
            this.lable_text.Content = "如长时间无响应，请终止收款操作";
            this.textBlock.Text = "收款中...";
            this.Qiehuan.IsEnabled = false;
        }

        /// <summary>
        /// Sends the scanned code with the points and the current trade_no to barpay_services; the
        /// reply decides the result in BarpayEvent.
        /// </summary>
        private FeedBack<JObject> GetBarPay()
        {
            PayInfo data = default(PayInfo);
            data.money = this.Pay_Point;
            data.order_sn = this.order_sn;
            data.out_trade_no = this.trade_no;
            data.auth_code = this.auth_code;
            data.action = this.typeName + "/barpay_services";
            data.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(data), GlovalVariable.process, 0, "0");
        }

        public DPUruNet.Reader CurrentReader
        {
            get
            {
                return this.currentReader;
            }
            set
            {
                this.currentReader = value;
            }
        }

        /// <summary>
        /// Opens the reader in cooperative priority; a failure is shown in a message box and
        /// returns false, which stops the callers.
        /// </summary>
        private bool OpenReader()
        {
            ResultCode resultCode = this.currentReader.Open(DPUruNet.Constants.CapturePriority.DP_PRIORITY_COOPERATIVE);
            bool result;
            if (resultCode != ResultCode.DP_SUCCESS)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + resultCode);
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Swaps the amount labels for the fingerprint panel and locks the button and mode switcher
        /// until a match or an error.
        /// </summary>
        private void UI_StartFingerPay()
        {
            this.label_Top.Visibility = Visibility.Hidden;
            this.lable_text.Visibility = Visibility.Hidden;
            this.fin_panel.Visibility = Visibility.Visible;
            this.enterButton.IsEnabled = false;
            this.ModifyMoney.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Visible;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 122, 122, 122));
            this.enterButton.Opacity = 0.2;
            this.textBlock.Text = "收款中...";
            this.Qiehuan.IsEnabled = false;
        }

        /// <summary>
        /// Same end state as UI_SuccessPay, and in addition hides the fingerprint panel and resets
        /// its logo.
        /// </summary>
        private void UI_SuccessFingerPay()
        {
            this.fin_panel.Visibility = Visibility.Hidden;
            this.fin_image.Source = new BitmapImage(new Uri("zhiwenlogo.png", UriKind.RelativeOrAbsolute));
            this.payok_icon.Visibility = Visibility.Visible;
            this.payok_text_1.Visibility = Visibility.Visible;
            this.payok_text_2.Visibility = Visibility.Visible;
            this.label_Top.Visibility = Visibility.Hidden;
            this.lable_text.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Hidden;
            this.enterButton.IsEnabled = true;
            this.textBlock.Text = "完成收款";
            this.enterButton.Opacity = 1.0;
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 63, 184, 56));
        }

        /// <summary>
        /// Thread entry for fingerprint payment; the match runs later in CompareMatch when the
        /// reader reports a capture.
        /// </summary>
        private void FingerPayEvent()
        {
            this.CompareFingerPrint();
        }

        /// <summary>
        /// Disposes any previous reader, takes the first connected reader, opens it (or stops),
        /// and starts one asynchronous capture handled by CompareMatch. The return value of
        /// StartCaptureAsync is not checked; a failed start has already shown a message box.
        /// </summary>
        private void CompareFingerPrint()
        {
            this._readers = ReaderCollection.GetReaders();
            if (this.CurrentReader != null)
            {
                this.CurrentReader.Dispose();
                this.CurrentReader = null;
            }
            this.CurrentReader = this._readers[0];
            if (!this.OpenReader())
            {
                return;
            }
            this.StartCaptureAsync(new DPUruNet.Reader.CaptureCallback(this.CompareMatch));
        }

        /// <summary>
        /// Subscribes the handler to the reader's On_Captured event before starting the capture, so
        /// the first capture result cannot be missed.
        /// </summary>
        private bool StartCaptureAsync(DPUruNet.Reader.CaptureCallback OnCaptured)
        {
            this.currentReader.On_Captured += new DPUruNet.Reader.CaptureCallback(OnCaptured.Invoke);
            bool result;
            if (!this.CaptureFingerAsync())
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Checks the reader state, then starts a capture of an ANSI image at the reader's first
        /// listed resolution. Errors from either step become message boxes and a false result.
        /// </summary>
        private bool CaptureFingerAsync()
        {
            bool result;
            try
            {
                this.GetStatus();
                ResultCode resultCode = this.currentReader.CaptureAsync(DPUruNet.Constants.Formats.Fid.ANSI, DPUruNet.Constants.CaptureProcessing.DP_IMG_PROC_DEFAULT, this.currentReader.Capabilities.Resolutions[0]);
                if (resultCode != ResultCode.DP_SUCCESS)
                {
                    throw new Exception(string.Concat(resultCode));
                }
                result = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error:  " + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Throws on a failed status query or on any state other than busy, needing calibration or
        /// ready. Busy is let through without waiting, and a reader that needs calibration is
        /// calibrated here before the capture starts.
        /// </summary>
        private void GetStatus()
        {
            ResultCode status = this.currentReader.GetStatus();
            if (status != ResultCode.DP_SUCCESS)
            {
                throw new Exception(string.Concat(status));
            }
            if (this.currentReader.Status.Status == DPUruNet.Constants.ReaderStatuses.DP_STATUS_BUSY)
            {
                return;
            }
            if (this.currentReader.Status.Status == DPUruNet.Constants.ReaderStatuses.DP_STATUS_NEED_CALIBRATION)
            {
                this.currentReader.Calibrate();
                return;
            }
            if (this.currentReader.Status.Status != DPUruNet.Constants.ReaderStatuses.DP_STATUS_READY)
            {
                throw new Exception("Reader Status - " + this.currentReader.Status.Status);
            }
        }

        /// <summary>
        /// Capture callback. It checks the capture, extracts a template from it, reads every member
        /// with a stored template from cashier_users and compares each one until one scores below
        /// 21474. A match sends the fingerprint payment and uploads the record; no match flashes
        /// the wrong-finger image. Errors are shown as message boxes.
        /// </summary>
        private void CompareMatch(CaptureResult captureResult)
        {
            try
            {
                // The first try handles the image views; SendMessage ignores SendBitmap, so the
                // bitmaps built here are not displayed.
                if (!this.CheckCaptureResult(captureResult))
                {
                    return;
                }
                foreach (DPUruNet.Fid.Fiv fiv in captureResult.Data.Views)
                {
                    this.SendMessage(StorePoint.Action2.SendBitmap, this.CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height));
                }
            }
            catch (Exception ex)
            {
                this.SendMessage(StorePoint.Action2.SendMessage, "Error:  " + ex.Message);
            }
            try
            {
                // Checked again because a cancelled capture makes CheckCaptureResult return false
                // without an exception, and the first try block has no return path into this one.
                if (!this.CheckCaptureResult(captureResult))
                {
                    return;
                }
                // A failed extraction is shown and then thrown, so the outer catch reports it a
                // second time.
                DataResult<Fmd> dataResult = FeatureExtraction.CreateFmdFromFid(captureResult.Data, DPUruNet.Constants.Formats.Fmd.ANSI);
                if (dataResult.ResultCode != ResultCode.DP_SUCCESS)
                {
                    this.SendMessage(StorePoint.Action2.SendMessage, dataResult.ResultCode.ToString());
                    throw new Exception(dataResult.ResultCode.ToString());
                }
                this.secondFinger = dataResult.Data;
                // Only rows with a non-empty template are read; they are compared in the order the
                // database returns them, and the first match wins.
                FeedBack<DataTable> feedBack = GlovalVariable.superclass.SelectMySQL("select id,name,mobile_phone,fingerprint_template,vip_card,mobile_fingerprint from `cashier_users` where `fingerprint_template` !=''");
                if (feedBack.status)
                {
                    int num = 0;
                    while (num < feedBack.result.Rows.Count)
                    {
                        try
                        {
                            // A value starting with "<?xml" is an unencrypted template: it is
                            // encrypted, written back to the row with quotes and backslashes
                            // escaped, and only used for comparison when that update succeeds. A
                            // value shorter than five characters throws here and is skipped by the
                            // row's catch.
                            if (feedBack.result.Rows[num]["fingerprint_template"].ToString().Substring(0, 5) == "<?xml")
                            {
                                string str = GlovalVariable.superclass.AESEncrypt(feedBack.result.Rows[num]["fingerprint_template"].ToString());
                                if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `fingerprint_template`='" + StorePoint.EscapeSql(str) + "' where `id`='" + StorePoint.EscapeSql(feedBack.result.Rows[num]["id"].ToString()) + "'").status)
                                {
                                    this.firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(str));
                                }
                                else
                                {
                                    num++;
                                    continue;
                                }
                            }
                            else
                            {
                                // Stored values that are not plain XML are taken as encrypted and
                                // decrypted before the template is parsed.
                                GlovalVariable.superclass.AESDecrypt(feedBack.result.Rows[num]["fingerprint_template"].ToString());
                                this.firstFinger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(feedBack.result.Rows[num]["fingerprint_template"].ToString()));
                            }
                            // The score is treated as a distance: 0 means identical, and any value
                            // below 21474 is taken as a match.
                            DPUruNet.CompareResult compareResult = DPUruNet.Comparison.Compare(this.firstFinger, 0, this.secondFinger, 0);
                            if (compareResult.ResultCode != ResultCode.DP_SUCCESS)
                            {
                                throw new Exception(compareResult.ResultCode.ToString());
                            }
                            if (compareResult.Score < 21474)
                            {
                                this.vipcard_mobile = feedBack.result.Rows[num]["mobile_phone"].ToString();
                                this.vipcard_no = feedBack.result.Rows[num]["vip_card"].ToString();
                                this.vipcard_name = feedBack.result.Rows[num]["name"].ToString();
                                // The match is recorded here and the loop stops; the payment is
                                // sent after the loop, with this row's member details.
                                this.fingerFlag = true;
                                base.Dispatcher.Invoke(new Action(delegate
                                {
                                    this.fin_image.Source = new BitmapImage(new Uri("zhiwenlogo_wite.png", UriKind.RelativeOrAbsolute));
                                }), new object[0]);
                                break;
                            }
                        }
                        catch
                        {
                        }
                        num++;
                    }
                }
                // Builds the shared transaction from the license, the matched member and trade_no,
                // with placeholder "0" values for the sales and device fields, and posts it to
                // fingerprint_pay_services.
                if (this.fingerFlag)
                {
                    this.transaction.pay_money = this.PayMoney;
                    this.transaction.order_sn = this.order_sn;
                    this.transaction.pay_point = this.Pay_Point;
                    this.transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);
                    this.transaction.pay_style = this.PayType;
                    this.transaction.pay_status = PublicEvevt.GetPay_Status(this.typeName);
                    this.transaction.company = staticVariable.license.company;
                    this.transaction.filale = staticVariable.license.filiale;
                    this.transaction.store = staticVariable.license.store;
                    this.transaction.cashier = staticVariable.license.cashier;
                    this.transaction.store_name = staticVariable.license.store_name;
                    this.transaction.store_country = staticVariable.license.store_country;
                    this.transaction.store_province = staticVariable.license.store_province;
                    this.transaction.store_city = staticVariable.license.store_city;
                    this.transaction.store_area = staticVariable.license.store_area;
                    this.transaction.store_address = staticVariable.license.store_address;
                    this.transaction.store_tel = staticVariable.license.store_tel;
                    this.transaction.store_gps_x = staticVariable.license.store_gps_x;
                    this.transaction.store_gps_y = staticVariable.license.store_gps_y;
                    this.transaction.store_ip = "0:0:0:0";
                    this.transaction.sales_user = "0";
                    this.transaction.store_manager_user = "0";
                    this.transaction.sales_guide_user = "0";
                    this.transaction.sales_name = "0";
                    this.transaction.sales_url = "0";
                    this.transaction.store_manager_name = "0";
                    this.transaction.sales_guide_name = "0";
                    this.transaction.member_id = this.vipcard_no;
                    this.transaction.member_name = this.vipcard_name;
                    this.transaction.member_mobile = this.vipcard_mobile;
                    this.transaction.member_url = "0";
                    this.transaction.transaction_id = this.trade_no;
                    this.transaction.device_info = "0";
                    this.transaction.appid = "0";
                    this.transaction.mch_id = "1";
                    this.transaction.trade_type = "0";
                    this.transaction.fee_type = "CNY";
                    this.transaction.bank_type = this.payBank;
                    this.transaction.time_end = PublicEvevt.GetTimeStamp();
                    this.transaction.coupon_total_money = "0";
                    this.transaction.coupon_count = "0";
                    this.transaction.coupon_id = "0";
                    this.transaction.coupon_fee_money = "0";
                    this.transaction.trade_no = this.trade_no;
                    this.transaction.out_trade_no = this.trade_no;
                    // Sends a double MD5 of the 20 characters at index 50 of the matched
                    // template's XML in place of the template itself; serialized XML shorter than
                    // 70 characters would throw here.
                    this.transaction.fingerprint_template = GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str(Fmd.SerializeXml(this.firstFinger).Substring(50, 20)));
                    this.transaction.action = "storepoint/fingerprint_pay_services";
                    this.transaction.t_key = PublicEvevt.GetTKey();
                    // The payment request uses the store server; the later uploads use the
                    // customer, API and company servers.
                    FeedBack<JObject> feedBack2 = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), GlovalVariable.process, 0, "0");
                    if (feedBack2.status)
                    {
                        // After success, the server's trade number replaces trade_no as
                        // transaction_id before the local record is inserted and the uploads are
                        // sent.
                        this.transaction.transaction_id = feedBack2.result["trade_no"].ToString();
                        GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(this.transaction, null);
                        base.Dispatcher.Invoke(new Action(delegate
                        {
                            this.UI_SuccessFingerPay();
                        }), new object[0]);
                        // Uploads are attempted only when the network check passes; the local
                        // record has already been written by then.
                        if (GlovalVariable.superclass.SearchNetworkConnections(1))
                        {
                            this.transaction.action = "transactions/add_transaction_records";
                            // Each upload target takes its own key from a different T_Key slot,
                            // and the slot number is also its prefix.
                            this.transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.customer_Website, Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 3, 2, this.vipcard_no);
                            if (this.Api_Thread != null)
                            {
                                this.Api_Thread.Abort();
                            }
                            this.Api_Thread = new Thread(new ThreadStart(this.UpdateInfo_Api));
                            this.Api_Thread.IsBackground = true;
                            this.Api_Thread.Start();
                            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
                            {
                                if (this.Company_Thread != null)
                                {
                                    this.Company_Thread.Abort();
                                }
                                this.Company_Thread = new Thread(new ThreadStart(this.UpdateInfo_Company));
                                this.Company_Thread.IsBackground = true;
                                this.Company_Thread.Start();
                            }
                        }
                        // A new trade number for the next payment; only successful payments
                        // rebuild it here.
                        this.trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
                    }
                    else
                    {
                        base.Dispatcher.Invoke(new Action(delegate
                        {
                            this.BackHome();
                            this.sendmainHandler.Invoke(104, feedBack2.message, "", 0m, 0m, "", "");
                        }), new object[0]);
                    }
                    // Reached after the payment request whatever its result: the match flag is
                    // cleared and the reader is released. The no-match branch below keeps the
                    // reader open.
                    this.fingerFlag = false;
                    this.CancelCaptureAndCloseReader();
                }
                else
                {
                    // The relative path here includes "Resources/", unlike the other logo paths;
                    // timer_Tick puts the default logo back after two ticks.
                    base.Dispatcher.Invoke(new Action(delegate
                    {
                        this.fin_image.Source = new BitmapImage(new Uri("Resources/zhiwenlogo_wrong.png", UriKind.RelativeOrAbsolute));
                        this.timer.Start();
                    }), new object[0]);
                }
            }
            catch (Exception ex)
            {
                this.SendMessage(StorePoint.Action2.SendMessage, "异常!错误:  " + ex.Message);
            }
        }

        /// <summary>
        /// Doubles each backslash and single quote for use inside a quoted MySQL string literal;
        /// null becomes an empty string. For example, O'Neil\ becomes O''Neil\\.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns true when the capture holds data. With no data, a failed result code or any
        /// quality other than cancelled throws, and a cancelled capture returns false so the caller
        /// skips it silently.
        /// </summary>
        private bool CheckCaptureResult(CaptureResult captureResult)
        {
            if (captureResult.Data == null)
            {
                if (captureResult.ResultCode != ResultCode.DP_SUCCESS)
                {
                    throw new Exception(captureResult.ResultCode.ToString());
                }
                if (captureResult.Quality != DPUruNet.Constants.CaptureQuality.DP_QUALITY_CANCELED)
                {
                    throw new Exception("Quality - " + captureResult.Quality);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows string payloads in a message box for Action2.SendMessage only; bitmaps are
        /// dropped, and any exception here, such as a non-string payload, is swallowed.
        /// </summary>
        private void SendMessage(StorePoint.Action2 action, object payload)
        {
            try
            {
                if (action != StorePoint.Action2.SendBitmap)
                {
                    if (action == StorePoint.Action2.SendMessage)
                    {
                        System.Windows.Forms.MessageBox.Show((string)payload);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns an 8-bit grayscale image into a 24-bit bitmap by writing each gray byte three
        /// times as blue, green and red. It needs at least width × height input bytes.
        /// </summary>
        private System.Drawing.Bitmap CreateBitmap(byte[] bytes, int width, int height)
        {
            // A 3-pixel-wide row of gray bytes 10, 20, 30 becomes 10,10,10,20,20,20,30,30,30.
            byte[] array = new byte[bytes.Length * 3];
            for (int i = 0; i <= bytes.Length - 1; i++)
            {
                array[i * 3] = bytes[i];
                array[i * 3 + 1] = bytes[i];
                array[i * 3 + 2] = bytes[i];
            }
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // Copies row by row because Stride is padded to a multiple of 4 bytes: a 3-pixel row
            // holds 9 bytes but takes 12 in the bitmap, so one block copy would skew every later
            // row.
            for (int j = 0; j <= bitmap.Height - 1; j++)
            {
                IntPtr destination = new IntPtr(bitmapData.Scan0.ToInt64() + (long)(bitmapData.Stride * j));
                Marshal.Copy(array, j * bitmap.Width * 3, destination, bitmap.Width * 3);
            }
            bitmap.UnlockBits(bitmapData);
            return bitmap;
        }

        /// <summary>
        /// Cancels any capture in progress and disposes the reader; the field keeps the disposed
        /// object until the next CompareFingerPrint replaces it.
        /// </summary>
        private void CancelCaptureAndCloseReader()
        {
            if (this.currentReader != null)
            {
                this.currentReader.CancelCapture();
                this.currentReader.Dispose();
            }
        }

        /// <summary>
        /// Asks the host with code 110 to collect the member's password; the host is expected to
        /// report the result through sendPayOK.
        /// </summary>
        private void PassWord()
        {
            this.sendmainHandler.Invoke(110, this.typeName, "", 0m, 0m, "", "");
        }

        /// <summary>
        /// Completes a password payment for the member the host identified. It touches controls
        /// directly, so it must be called on the UI thread. On success it shows the result, adds a
        /// BuyPay entry with no transaction id, and starts UpdateInfo on MainPay_Thread; on failure
        /// it returns to BackHome with the server message.
        /// </summary>
        public void sendPayOK(string member_id, string member_name, string member_mobile)
        {
            this.vipcard_no = member_id;
            this.vipcard_name = member_name;
            this.vipcard_mobile = member_mobile;
            // The request body is built as a JSON string by hand rather than by serializing
            // PayInfo, with the points in decimal string form and a t_key from T_Key slot 1.
            FeedBack<JObject> feedBack = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, "{\"cashier\":\"" + staticVariable.license.cashier + "\",\"vip_card\":\"" + this.vipcard_no + "\",\"order_sn\":\"" + this.order_sn + "\",\"out_trade_no\":\"" + this.trade_no + "\",\"money\":\"" + this.Pay_Point + "\",\"member_name\":\"" + this.vipcard_name + "\",\"member_mobile\":\"" + this.vipcard_mobile + "\",\"trade_type\":\"0\",\"action\":\"storepoint/store_vip_card_pay_services\",\"t_key\":\"1_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[1]) + "\"}", 1, 0, "0");
            if (feedBack.status)
            {
                // callbackinfo must be set here, because the UpdateInfo thread started below reads
                // its transaction_id.
                this.callbackinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<CallbackInfo>(feedBack.result["storepoint_response"].ToString());
                this.UI_SuccessPay();
                BuyMoneyList item = default(BuyMoneyList);
                item.out_trade_no = this.trade_no;
                item.transaction_id = "";
                item.typename = this.typeName;
                item.trade_type = true;
                item.pay_type = this.PayType;
                item.pay_time = DateTime.Now;
                item.money = this.Pay_Point;
                GlovalVariable.BuyPay.transaction_list.Add(item);
                if (this.MainPay_Thread != null)
                {
                    this.MainPay_Thread.Abort();
                }
                this.MainPay_Thread = new Thread(new ThreadStart(this.UpdateInfo));
                this.MainPay_Thread.IsBackground = true;
                this.MainPay_Thread.Start();
                return;
            }
            this.BackHome();
            this.sendmainHandler.Invoke(104, feedBack.message, "", 0m, 0m, "", "");
        }

        /// <summary>
        /// Thread entry used after code, barcode and password payments; the result of
        /// UpdateTransaction is discarded.
        /// </summary>
        private void UpdateInfo()
        {
            this.UpdateTransaction();
        }

        /// <summary>
        /// Fills the shared transaction with license, member and callback data and sends it to the
        /// customer server chosen from the first four characters of vipcard_no. It then starts the
        /// API upload and, when the license has a real company value, the company upload.
        /// vipcard_no must have at least four characters or the route lookup throws.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction()
        {
            this.transaction.pay_money = this.PayMoney;
            this.transaction.order_sn = this.order_sn;
            this.transaction.pay_point = this.Pay_Point;
            this.transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);
            this.transaction.pay_style = this.PayType;
            this.transaction.pay_status = PublicEvevt.GetPay_Status(this.typeName);
            this.transaction.company = staticVariable.license.company;
            this.transaction.filale = staticVariable.license.filiale;
            this.transaction.store = staticVariable.license.store;
            this.transaction.cashier = staticVariable.license.cashier;
            this.transaction.store_name = staticVariable.license.store_name;
            this.transaction.store_country = staticVariable.license.store_country;
            this.transaction.store_province = staticVariable.license.store_province;
            this.transaction.store_city = staticVariable.license.store_city;
            this.transaction.store_area = staticVariable.license.store_area;
            this.transaction.store_address = staticVariable.license.store_address;
            this.transaction.store_tel = staticVariable.license.store_tel;
            this.transaction.store_gps_x = staticVariable.license.store_gps_x;
            this.transaction.store_gps_y = staticVariable.license.store_gps_y;
            this.transaction.store_ip = "0:0:0:0";
            this.transaction.sales_user = "0";
            this.transaction.store_manager_user = "0";
            this.transaction.sales_guide_user = "0";
            this.transaction.sales_name = "0";
            this.transaction.sales_url = "0";
            this.transaction.store_manager_name = "0";
            this.transaction.sales_guide_name = "0";
            this.transaction.member_id = this.vipcard_no;
            this.transaction.member_name = this.vipcard_name;
            this.transaction.member_mobile = this.vipcard_mobile;
            this.transaction.member_url = "0";
            // Taken from callbackinfo, so a null callbackinfo throws here.
            this.transaction.transaction_id = this.callbackinfo.transaction_id;
            this.transaction.device_info = "0";
            this.transaction.appid = "0";
            this.transaction.mch_id = "1";
            // Sent as "1" to the customer server; UpdateInfo_Api and UpdateInfo_Company change it
            // to "0" on the same object before their own sends.
            this.transaction.trade_type = "1";
            this.transaction.fee_type = "CNY";
            this.transaction.bank_type = this.payBank;
            this.transaction.time_end = PublicEvevt.GetTimeStamp();
            this.transaction.coupon_total_money = "0";
            this.transaction.coupon_count = "0";
            this.transaction.coupon_id = "0";
            this.transaction.coupon_fee_money = "0";
            this.transaction.trade_no = this.trade_no;
            this.transaction.out_trade_no = this.trade_no;
            this.transaction.action = "transactions/add_transaction_records";
            this.transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
            // Runs synchronously, so the API and company uploads start only after this post
            // returns.
            FeedBack<JObject> result = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(this.vipcard_no.Substring(0, 4)).url, Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 3, 2, this.vipcard_no);
            if (this.Api_Thread != null)
            {
                this.Api_Thread.Abort();
            }
            this.Api_Thread = new Thread(new ThreadStart(this.UpdateInfo_Api));
            this.Api_Thread.IsBackground = true;
            this.Api_Thread.Start();
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (this.Company_Thread != null)
                {
                    this.Company_Thread.Abort();
                }
                this.Company_Thread = new Thread(new ThreadStart(this.UpdateInfo_Company));
                this.Company_Thread.IsBackground = true;
                this.Company_Thread.Start();
            }
            return result;
        }

        /// <summary>
        /// Posts the shared transaction to the company server after setting trade_type to "0" and a
        /// t_key from slot 7; it writes to the same object as the API upload thread.
        /// </summary>
        private void UpdateInfo_Company()
        {
            this.transaction.trade_type = "0";
            this.transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 7, 5, staticVariable.license.company);
        }

        /// <summary>
        /// Posts the shared transaction to the API server after setting trade_type to "0" and a
        /// t_key from slot 5.
        /// </summary>
        private void UpdateInfo_Api()
        {
            this.transaction.trade_type = "0";
            this.transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 5, 0, "0");
        }
    }
}
