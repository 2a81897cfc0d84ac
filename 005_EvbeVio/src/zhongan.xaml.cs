/*
 * Runs a payment page: it takes and cleans up an amount, lets the cashier cycle through four pay
 * modes, and on confirm starts a background worker that contacts the payment server and reports
 * progress to the host page. In mode 0 the worker requests a pay code, hands it to the pay-code
 * panel, then polls the server every 400 ms. The barcode path posts a scanned code instead, and
 * polls only if the server says the buyer is still paying. A one-second DispatcherTimer counts
 * down and raises the global overtime flag, which makes either polling loop ask the server to
 * close the trade. Results go back to the host through sendmainHandler with integer codes. Success
 * records the trade in a global list, posts a transaction record and may print a receipt. The
 * fields trade_no, PayMoney, PayType, order_sn and callbackinfo are shared between the UI thread
 * and the worker thread.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SuperClass;

namespace EvbeVio
{
    public partial class Zhongan : Page
    {
        /// <summary>
        /// Signature of the host callback. The first argument is an integer code and the second
        /// usually the type name. For code 104 calls in this class, the second slot carries the
        /// message text to show instead.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        /// <summary>
        /// Holds whichever background payment worker was started last, from either the pay-code
        /// path or the barcode path. Any earlier worker is aborted before a new one is stored here.
        /// </summary>
        Thread MainPay_Thread;//一键付款线程
        Thread Pay_Thread;
        /// <summary>
        /// Merchant trade number: a timestamp, then Random.Next(0, 999999), which yields 0 to
        /// 999998, then the store id, joined as text with no padding. It is rebuilt after every
        /// polling loop, so each attempt gets a new number.
        /// </summary>
        string trade_no;//商户订单号
        /// <summary>
        /// Kept in step with the amount box by ModifyMoney_TextChanged, with the leading currency
        /// sign stripped off.
        /// </summary>
        decimal PayMoney;
        /// <summary>
        /// Ticks once a second on the UI thread and counts down timeout. Only the polling loops
        /// start it, through the Dispatcher.
        /// </summary>
        readonly System.Windows.Threading.DispatcherTimer screentimer = new System.Windows.Threading.DispatcherTimer();//超时定时
        /// <summary>
        /// Guards the "buyer is paying" notice (code 105) so it is sent at most once per polling
        /// loop.
        /// </summary>
        bool buymessage;
        /// <summary>
        /// Set when a payment succeeds. It is later read by Updaterecord and by receipt printing.
        /// </summary>
        CallbackInfo callbackinfo;
        string typeName = "zhongan";
        /// <summary>
        /// Copied from the barcode box by UI_SecondBarPay before the barcode worker starts, so the
        /// worker never reads the control itself.
        /// </summary>
        string auth_code;
        /// <summary>
        /// Time of the last confirm press that was handled. enterMouseUp ignores presses that come
        /// within 300 ms of it.
        /// </summary>
        DateTime TempTime = DateTime.Now;
        public SendMainHandler sendmainHandler;
        /// <summary>
        /// Empty for a standalone collection. A non-empty value picks the "_hs" print type and is
        /// used as the partner order id in place of trade_no.
        /// </summary>
        string order_sn = "";
        /// <summary>
        /// Seconds left before a polling loop gives up. screenTimer counts it down and resets it to
        /// 90.
        /// </summary>
        int timeout = 90;
        /// <summary>
        /// Pay mode. BuyPayType cycles it 0, 1, 2, 3, 0, and enterMouseUp only starts a payment
        /// when it is 0.
        /// </summary>
        int PayType;
        decimal Pay_Point;
        /// <summary>
        /// Written into transaction.bank_type by Updaterecord.
        /// </summary>
        string payBank = "Zhongan";

        /// <summary>
        /// 构造函数，初始化传值
        /// </summary>
        /// <param name="money">收款金额</param>
        /// <param name="order_Sn">订单号</param>
        public Zhongan(decimal money, string order_Sn = "")
        {
            // Must run before any named control below is touched, because it creates them.
            InitializeComponent();

            // The "N" format gives two decimals. Setting Text fires ModifyMoney_TextChanged, which
            // adds the currency sign and sets PayMoney, so PayMoney is filled in through that
            // handler rather than here.
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Same construction as the rebuilds in MonitorPayStatus and NetListen, so the first
            // attempt follows the same format.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            order_sn = order_Sn;
            // The Tick handler is attached once, here. Start and Stop are done later by the
            // polling loops.
            screentimer.Tick += screenTimer;
            screentimer.Interval = TimeSpan.FromSeconds(1);
        }



        #region 支付用户控件处理
        /// <summary>
        /// Each click on the mode icon moves to the next pay mode.
        /// </summary>
        private void sao_MonseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BuyPayType();
        }

        /// <summary>
        /// 切换支付方式
        /// </summary>
        private void BuyPayType()
        {
            // Every branch does the same things. It loads the next mode's icon into one of the two
            // path controls and resets the page with backPayHome. It then slides one icon up out
            // of view (Canvas.Top 14 to -36) and the other up into place, fades the caption out
            // over two seconds, and finally stores the next PayType.
            if (PayType == 0)
            {
                // The icon for the mode being switched to goes into sao_2, which then slides in
                // while sao_1 slides out.
                sao_2.Data = beisao.Data;//设置为用户扫
                sao_text.Text = "手机条码支付";

                backPayHome();

                var sb = new System.Windows.Media.Animation.Storyboard();
                var da1 = new System.Windows.Media.Animation.DoubleAnimation();
                // From is set explicitly, so the icon always starts at 14 whatever position it was
                // left in.
                da1.From = 14;
                da1.To = -36;
                da1.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da1, sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da1, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da1);
                da1 = null;

                var da2 = new System.Windows.Media.Animation.DoubleAnimation();
                da2.From = 70;
                da2.To = 14;
                da2.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da2, sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da2, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da2);
                da2 = null;

                var da3 = new System.Windows.Media.Animation.DoubleAnimation();
                da3.From = 1;
                da3.To = 0;
                // A 2000 ms fade, so the new mode name shows briefly and then disappears.
                da3.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da3, sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da3, new System.Windows.PropertyPath("(Opacity)"));
                sb.Children.Add(da3);
                da3 = null;

                sb.Begin();
                sb.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                sb = null;

                // Mode 0 becomes 1 here. enterMouseUp reads this value to decide what a confirm
                // press does.
                PayType = 1;
            }
            else if (PayType == 2)
            {
                // The fingerprint icon has a different shape, so sao_1 is resized to 30 by 43 and
                // moved to left 6 before it slides in to Top 11.
                sao_1.Data = zhiwen.Data;//设置为扫顾客
                sao_1.Width = 30;
                sao_1.Height = 43;
                sao_1.SetValue(Canvas.LeftProperty, 6.0);
                sao_text.Text = "指纹支付";

                backPayHome();

                var sb = new System.Windows.Media.Animation.Storyboard();
                var da1 = new System.Windows.Media.Animation.DoubleAnimation();
                da1.From = 14;
                da1.To = -36;
                da1.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da1, sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da1, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da1);
                da1 = null;

                var da2 = new System.Windows.Media.Animation.DoubleAnimation();
                da2.From = 70;
                da2.To = 11;
                da2.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da2, sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da2, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da2);
                da2 = null;

                var da3 = new System.Windows.Media.Animation.DoubleAnimation();
                da3.From = 1;
                da3.To = 0;
                da3.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da3, sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da3, new System.Windows.PropertyPath("(Opacity)"));
                sb.Children.Add(da3);
                da3 = null;

                sb.Begin();
                sb.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                sb = null;

                // Mode 2 becomes 3. The next click restores the default icon through the PayType 3
                // branch.
                PayType = 3;
            }
            else if (PayType == 1)
            {
                // From mode 1, sao_2 takes the keypad icon and slides in over sao_1 again.
                sao_2.Data = mima.Data;//设置为扫顾客
                sao_text.Text = "密码键支付";

                backPayHome();

                var sb = new System.Windows.Media.Animation.Storyboard();
                var da1 = new System.Windows.Media.Animation.DoubleAnimation();
                da1.From = 14;
                da1.To = -36;
                da1.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da1, sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da1, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da1);
                da1 = null;

                var da2 = new System.Windows.Media.Animation.DoubleAnimation();
                da2.From = 70;
                da2.To = 14;
                da2.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da2, sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da2, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da2);
                da2 = null;

                var da3 = new System.Windows.Media.Animation.DoubleAnimation();
                da3.From = 1;
                da3.To = 0;
                da3.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da3, sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da3, new System.Windows.PropertyPath("(Opacity)"));
                sb.Children.Add(da3);
                da3 = null;

                sb.Begin();
                sb.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                sb = null;

                PayType = 2;
            }
            else if (PayType == 3)
            {
                // Puts sao_1 back to the 36 by 36 default icon at left 3, undoing the fingerprint
                // sizing from the mode 2 branch.
                sao_1.Data = zhusao.Data;
                sao_1.Width = 36;
                sao_1.Height = 36;
                sao_1.SetValue(Canvas.LeftProperty, 3.0);
                sao_text.Text = "顾客扫码支付";

                backPayHome();

                var sb = new System.Windows.Media.Animation.Storyboard();
                var da1 = new System.Windows.Media.Animation.DoubleAnimation();
                da1.From = 14;
                da1.To = -36;
                da1.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da1, sao_2);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da1, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da1);
                da1 = null;

                var da2 = new System.Windows.Media.Animation.DoubleAnimation();
                da2.From = 70;
                da2.To = 14;
                da2.Duration = TimeSpan.FromMilliseconds(250);
                System.Windows.Media.Animation.Storyboard.SetTarget(da2, sao_1);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da2, new System.Windows.PropertyPath("(Canvas.Top)"));
                sb.Children.Add(da2);
                da2 = null;

                var da3 = new System.Windows.Media.Animation.DoubleAnimation();
                da3.From = 1;
                da3.To = 0;
                da3.Duration = TimeSpan.FromMilliseconds(2000);
                System.Windows.Media.Animation.Storyboard.SetTarget(da3, sao_text);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(da3, new System.Windows.PropertyPath("(Opacity)"));
                sb.Children.Add(da3);
                da3 = null;

                sb.Begin();
                sb.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
                sb = null;

                // Back to mode 0, the only mode that confirm actually starts a payment in.
                PayType = 0;
            }
        }

        /// <summary>
        /// 返回收款首页
        /// </summary>
        public void backPayHome()
        {
            //BarPanel
            barcode.Visibility = Visibility.Hidden;
            // The barcode box is hidden and disabled, so scanner or keyboard input goes to the
            // amount box instead.
            barcode.IsEnabled = false;

            //ModifyMoney
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";

            //确认付款按钮
            enterButton.IsEnabled = true;
            // Undoes UI_StarMainPay: the amount box and confirm button become usable again and the
            // mode icons are re-enabled.
            ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;
            enterButton.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            sao_1.IsEnabled = true;
            sao_2.IsEnabled = true;
            textBlock.Text = "确认金额";
            // Restores the same green (ARGB 255, 63, 184, 56) that UI_SuccessPay and BackHome use.
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            // Focus goes back to the amount box so typed digits land there.
            ModifyMoney.Focus();
        }
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the button while it is held. The mouse-up handler restores full opacity.
            enterButton.Opacity = 0.6;
        }

        /// <summary>
        /// 鼠标释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Code 102 is sent on every release, before enterMouseUp decides whether the press is
            // handled or ignored.
            this.sendmainHandler(102, this.typeName);
            enterMouseUp();
        }

        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Caps the fraction at two digits by dropping the last character. For example
            // "￥12.345" becomes "￥12.34". Every assignment to Text re-enters this handler, so each
            // fix is checked again.
            if (ModifyMoney.Text.IndexOf(".") != -1)
            {
                if (ModifyMoney.Text.Split('.')[1].Length > 2)
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
                }
            }
            // An empty box is left as it is, and PayMoney keeps its previous value.
            if (ModifyMoney.Text != "")
            {
                // Adds the currency sign at the front. For example "5" becomes "￥5", and ".5"
                // becomes "￥0.5" so the number still parses.
                if (ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    if (ModifyMoney.Text.Substring(0, 1) != ".") ModifyMoney.Text = "￥" + ModifyMoney.Text;
                    else ModifyMoney.Text = "￥0" + ModifyMoney.Text;
                }
                else//开头的 "0"不能去掉.  现在处理一个特殊情况  "￥.",  把他变成0.
                {
                    // Handles the one remaining odd form: a sign followed only by a point becomes
                    // "￥0.".
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.") ModifyMoney.Text = "￥0.";
                }
                // Rewriting Text resets the caret, so it is moved back to the end for further
                // typing.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
            }
            // A length above 1 means at least one character follows the sign. For example "￥12.3"
            // sets PayMoney to 12.3.
            if (ModifyMoney.Text.Length > 1)
            {
                PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
            }
        }

        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Lets through top-row digits without Shift, numpad digits, Return, and a decimal
            // point from the numpad or period key, but only while the text has no "." yet. Every
            // other key is marked handled.
            if ((e.Key < Key.D0 || e.Key > Key.D9 || (Keyboard.Modifiers & ModifierKeys.Shift) != 0) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Return && (e.Key != Key.Decimal || ModifyMoney.Text.IndexOf(".") != -1) && (e.Key != Key.OemPeriod || ModifyMoney.Text.IndexOf(".") != -1))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// 金额修改框失效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 金额修改框双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the amount is passed to the host as code 101 with the type name.
            this.sendmainHandler(101, this.typeName);
        }

        #endregion

        /// <summary>
        /// 确认付款
        /// </summary>
        private void enterMouseUp()
        {
            // Presses within 300 ms of the last handled one are ignored. TempTime is updated only
            // at the end of this branch, and the "完成收款" return skips that update.
            if ((DateTime.Now - TempTime).TotalMilliseconds > 300)
            {
                // A length of 1 or less means only the sign or nothing at all, which is reported
                // as an empty amount.
                if (ModifyMoney.Text.Length > 1)
                {
                    // The button caption doubles as state. After UI_SuccessPay sets it, the next
                    // press sends 108 with the order and amount instead of collecting again.
                    if (textBlock.Text == "完成收款")
                    {
                        this.sendmainHandler(108, this.typeName, order_sn, PayMoney);
                        return;
                    }
                    else if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                    {

                        // Only mode 0 starts work. Modes 1 to 3 report a code 104 message that the
                        // feature is not available.
                        if (PayType == 0)
                        {
                            // The UI switches to the busy state first, which disables the confirm
                            // button before the worker starts.
                            UI_StarMainPay();
                            if (MainPay_Thread != null) MainPay_Thread.Abort();
                            MainPay_Thread = new Thread(MainPayEvent);
                            // A background thread, so a worker still polling does not keep the
                            // process alive on exit.
                            MainPay_Thread.IsBackground = true;
                            MainPay_Thread.Start();
                        }
                        else if (PayType == 1)
                        {
                            sendmainHandler(104, "扫顾客手机功能暂未开通");
                        }
                        else if (PayType == 2)
                        {
                            sendmainHandler(104, "密码键盘支付暂未开通");
                        }
                        else if (PayType == 3)
                        {
                            sendmainHandler(104, "指纹支付暂未开通");
                        }
                    }
                    else
                    {
                        this.sendmainHandler(104, "付款金额不能为'0'");
                    }
                }
                else
                {
                    this.sendmainHandler(104, "付款金额不能为空");
                }
                // Restarts the 300 ms debounce window from this press.
                this.TempTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 支付成功后的界面
        /// </summary>
        private void UI_SuccessPay()
        {
            // Shows the success icon and texts and hides the prompt labels. Setting the caption to
            // "完成收款" is what enterMouseUp checks on the next press.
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
        /// 返回主界面
        /// </summary>
        private void BackHome()
        {
            // Restores the idle page after a failed or cancelled payment. It sets the caption
            // "一键收款", shows the amount box again, hides fin_panel and re-enables the mode switch
            // Qiehuan.
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;

            label_Top.Visibility = Visibility.Visible;
            lable_text.Visibility = Visibility.Visible;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
            fin_panel.Visibility = Visibility.Hidden;
            Qiehuan.IsEnabled = true;
        }

        private void screenTimer(object sender, EventArgs e)
        {
            // Counts down once a second. Starting at 90, the tick that finds timeout below 1 is
            // about the 91st, so the overtime flag is raised roughly 91 seconds after the loop
            // starts the timer. The timer then resets the count and stops itself.
            if (timeout < 1)
            {
                // This global flag is the only signal the worker-thread polling loops use to
                // notice the timeout.
                GlovalVariable.overtime = true;
                timeout = 90;
                screentimer.Stop();
            }
            else
            {
                timeout -= 1;
            }
        }


        /// <summary>
        /// 返回打印的交易类型
        /// </summary>
        /// <returns></returns>
        private string GetPrintType()
        {
            // Appends "_se" when there is no order number and "_hs" when one was given. The result
            // is stored in callbackinfo.type for printing.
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

        /// <summary>
        /// 监控支付状态
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> MonitorPayStatus(string transaction_id)
        {
            // Used by the barcode path. It resets the overtime flag, timeout and buymessage, then
            // starts the timer on the UI thread, since a DispatcherTimer belongs to that thread.
            FeedBack<JObject> backInfo = new FeedBack<JObject>();
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;

            Dispatcher.Invoke(
            new Action(() =>
            {
                screentimer.Start();//启动超时定时器
            }));

            // The query body is built once, with the caller's transaction_id as out_trade_no. Only
            // t_key is refreshed on each pass.
            PayInfo payinfo = new PayInfo();
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = transaction_id;
            payinfo.action = typeName + "/notify_services";
            while (true)
            {
                // Sleeps 400 ms between server queries, so a 91-second timeout allows a little
                // over 200 polls.
                Thread.Sleep(400);
                // On timeout it asks the server to close the trade. A successful close ends the
                // loop with status false and code 6005, and tells the host 107. A 6014 reply ends
                // it with that code. Any other failure leaves overtime set, so the next pass tries
                // to close again while still polling.
                if (GlovalVariable.overtime == true)
                {
                    ///////////取消交易
                    FeedBack<JObject> fb2 = this.StopPayMonitor();
                    if (fb2.status)
                    {
                        backInfo.status = false;
                        backInfo.code = 6005;
                        backInfo.result = fb2.result;
                        backInfo.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            this.sendmainHandler(107, "");
                            screentimer.Stop();//停止超时定时器
                        }));
                        break;
                    }
                    else
                    {
                        if (fb2.code == 6014)
                        {
                            backInfo.status = false;
                            backInfo.code = 6014;
                            backInfo.result = fb2.result;
                            backInfo.message = "不允许撤销交易";
                            GlovalVariable.overtime = false;
                            Dispatcher.Invoke(
                            new Action(() =>
                            {
                                screentimer.Stop();//停止超时定时器
                            }));
                            break;
                        }
                    }
                }
                // The request key is decrypted again on every pass, just before the query that
                // uses it.
                payinfo.t_key = "4_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[4]);

                FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(payinfo), 4, 1, "10011");//查询
                // A successful query ends the loop and returns the server's reply as it is.
                if (fb.status)
                {
                    backInfo = fb;
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        screentimer.Stop();//停止超时定时器
                    }));
                    break;
                }
                else
                {
                    // Codes 6005 and 6003 also end the loop and are passed back unchanged. Any
                    // other failure code simply polls again.
                    if (fb.code == 6005 || fb.code == 6003)
                    {
                        backInfo = fb;
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            screentimer.Stop();//停止超时定时器
                        }));
                        break;
                    }
                    else if (fb.code == 6002)
                    {
                        // Code 6002 shows the "buyer is paying" notice once and then keeps
                        // polling.
                        if (!buymessage)
                        {
                            Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    this.sendmainHandler(105, "买家正在付款", fb.message);
                                }));
                            buymessage = true;
                        }
                    }
                }
            }
            // A new trade number is built once the loop ends, so the next attempt uses a fresh
            // one. Callers that need the paid number must copy trade_no before calling.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            buymessage = false;
            return backInfo;
        }


        /// <summary>
        /// 监控支付状态
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> NetListen(string transaction_id)
        {
            // The pay-code path's poller. It follows the same loop, timeout and exit codes as
            // MonitorPayStatus but sends a different action with a partner order id.
            PayInfo_zhongan payinfo = new PayInfo_zhongan();

            // Built the same way as in NetGetPaycode, so the query names the same order the pay
            // code was requested for. trade_no does not change until this loop ends.
            payinfo.partnerOrderId = order_sn == "" ? trade_no : order_sn;

            payinfo.action = "zhongan_api_md/is_scanning";

            FeedBack<JObject> backInfo = new FeedBack<JObject>();
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;

            Dispatcher.Invoke(
            new Action(() =>
            {
                screentimer.Start();//启动超时定时器
            }));


            while (true)
            {
                Thread.Sleep(400);
                // Here the key is refreshed before the timeout check. In MonitorPayStatus it is
                // refreshed after it.
                payinfo.t_key = "4_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[4]);
                if (GlovalVariable.overtime == true)
                {
                    ///////////取消交易
                    FeedBack<JObject> fb2 = this.StopPayMonitor();
                    // A successful close is reported to the host as 107 and returned as status
                    // false with code 6005. A 6014 reply is returned as is, and other close
                    // failures fall through to the next query.
                    if (fb2.status)
                    {
                        backInfo.status = false;
                        backInfo.code = 6005;
                        backInfo.result = fb2.result;
                        backInfo.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            this.sendmainHandler(107, "");
                            screentimer.Stop();//停止超时定时器
                        }));
                        break;
                    }
                    else if (fb2.code == 6014)
                    {
                        backInfo.status = false;
                        backInfo.code = 6014;
                        backInfo.result = fb2.result;
                        backInfo.message = "不允许撤销交易";
                        GlovalVariable.overtime = false;
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            screentimer.Stop();//停止超时定时器
                        }));
                        break;
                    }
                }


                FeedBack<JObject> fb5 = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(payinfo), 4, 1, "10011");//查询
                // A successful query stops the timer and returns the server's reply.
                if (fb5.status)
                {
                    backInfo = fb5;
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        screentimer.Stop();//停止超时定时器
                    }));
                    break;
                }
                else
                {
                    // Codes 6005 and 6003 end the loop. Code 6002 triggers the one-time 105
                    // notice. Any other code keeps polling.
                    if (fb5.code == 6005 || fb5.code == 6003)
                    {
                        backInfo = fb5;
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            screentimer.Stop();//停止超时定时器
                        }));
                        break;
                    }
                    else if (fb5.code == 6002)
                    {
                        if (!buymessage)
                        {
                            Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    this.sendmainHandler(105, "买家正在付款", fb5.message);
                                }));
                            buymessage = true;
                        }
                    }
                }



            }
            // Same rebuild as in MonitorPayStatus. It runs after the order id above has been used
            // for the whole loop.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            buymessage = false;
            return backInfo;
        }


        /// <summary>
        /// 停止监控交易状态
        /// </summary>
        private FeedBack<JObject> StopPayMonitor()
        {
            // Asks the server to close the trade named by the current trade_no and amount. Both
            // polling loops call it on timeout and interpret its status and code.
            PayInfo payinfo = new PayInfo();
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/close_services";
            payinfo.t_key = "4_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[4]);
            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(payinfo), 4, 1, "10011");//查询
            return fb;
        }

        /// <summary>
        /// 一键收款线程
        /// </summary>
        private void MainPayEvent()
        {
            //生成二维码
            Dispatcher.Invoke(
            new Action(() =>
            {
                // The host is told with code 103, a "0" barcode and the amount before any network
                // request is made.
                this.sendmainHandler(103, this.typeName, "0", PayMoney);
            }));

            // Asks the server for the pay code. A failure goes straight back to the idle page with
            // the server's message.
            FeedBack<JObject> fb = NetGetPaycode();
            if (fb.status)
            {
                this.Dispatcher.Invoke(
                 new Action(delegate
                 {
                     // The "data" part of the reply is encrypted with EncryptDes and passed to the
                     // global pay-code panel. This runs on the UI thread because it touches UI
                     // objects.
                     GlovalVariable.paycodepanel.OpenBarCode(GlovalVariable.superclass.EncryptDes((fb.result["data"]).ToString(), System.Text.Encoding.Default.GetBytes("CHANGEME"), System.Text.Encoding.Default.GetBytes("CHANGEME")));

                 }));



                // Blocks this worker thread until payment, cancellation or a final failure code.
                FeedBack<JObject> monitor = NetListen("");


                if (monitor.status)
                {
                    // Built from the page's own state rather than from the server reply, and it is
                    // read after NetListen has replaced trade_no.
                    callbackinfo = new CallbackInfo { trade_no = trade_no };
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        UI_SuccessPay();
                        this.sendmainHandler(106, this.typeName, order_sn, PayMoney);
                    }));

                    ///////////////////////////
                    BuyMoneyList S = new BuyMoneyList();
                    S.out_trade_no = this.trade_no;
                    S.transaction_id = callbackinfo.trade_no;
                    S.typename = typeName;
                    S.trade_type = true;//收款
                    S.pay_type = PayType;
                    S.pay_time = DateTime.Now;
                    S.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(S);
                    // Updaterecord runs on its own background thread and reads callbackinfo and
                    // the page fields while this worker continues.
                    new Thread(Updaterecord) { IsBackground = true }.Start();
                    // Printing is attempted only when softvison is false, and only if CheckPrinter
                    // succeeds. Otherwise the printer message is shown as code 104.
                    if (!GlovalVariable.softvison)
                    {
                        FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status)
                        {
                            PrintPay P = new PrintPay(callbackinfo);
                        }
                        else
                        {
                            Dispatcher.Invoke(
                            new Action(() =>
                            {
                                this.sendmainHandler(104, checkprint.message);//返回主页面
                            }));
                        }
                    }
                }
                else
                {
                    // The server did not report success (for example a close or a 6014 reply), so
                    // the page returns to idle and shows the monitor's message.
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        this.BackHome();
                        this.sendmainHandler(104, monitor.message);//返回主页面
                    }));
                }
            }
            else
            {
                Dispatcher.Invoke(
                new Action(() =>
                {
                    this.BackHome();
                    this.sendmainHandler(104, fb.message);//返回主页面
                }));
            }
        }

        /// <summary>
        /// 付款中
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

        /// <summary>
        /// 获取付款二维码<参数查看Super_Collect接口文档>
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> GetPayBarcode()
        {
            PayInfo payinfo = new PayInfo();
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/pay_services";
            payinfo.t_key = "4_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[4]);

            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(payinfo), 4, 1, "10011");
            return fb;
        }

        /// <summary>
        /// 获取付款二维码<参数查看Super_Collect接口文档>
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> NetGetPaycode()
        {
            PayInfo_zhongan payinfo = new PayInfo_zhongan();
            payinfo.partnerOrderId = order_sn == "" ? trade_no : order_sn;
            payinfo.orderName = SuperClass.staticVariable.license.store_name;
            payinfo.partnerMerId = "10000001";
            payinfo.partnerMerName = "DemoMerchant";
            payinfo.partnerSubMerId = "10000001";
            payinfo.partnerSubMerName = "DemoMerchant";
            payinfo.orderAmt = PayMoney;
            payinfo.payAmt = PayMoney;
            payinfo.store = SuperClass.staticVariable.license.store;
            payinfo.sales_name = "demo_sales";
            payinfo.pay_style = PayType;
            payinfo.action = "zhongan_api_md/api_put_raldato_c";
          
            payinfo.t_key = "4_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[4]);

            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(payinfo), 4, 1, "10011");
            return fb;
        }

        /// <summary>
        /// Updaterecord交易记录
        /// </summary>
        private void Updaterecord()
        {
            // Builds a transaction record from the page state, the license's store data and
            // callbackinfo. It posts the record to the customer site, and only if that succeeds
            // posts the same object to the store site.
            Transaction transaction = new Transaction();
            #region 交易数据记录 每个指令的差异
            transaction.pay_money = this.PayMoney;
            transaction.order_sn = this.order_sn;
            transaction.pay_point = this.Pay_Point;
            // Pay type and status are looked up from the type name by PublicEvevt.
            transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);
            transaction.pay_style = this.PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(this.typeName);
            #endregion
            #region 门店信息
            transaction.company = SuperClass.staticVariable.license.company;
            transaction.filale = SuperClass.staticVariable.license.filiale;
            transaction.store = SuperClass.staticVariable.license.store;
            transaction.cashier = SuperClass.staticVariable.license.cashier;
            transaction.store_name = SuperClass.staticVariable.license.store_name;
            transaction.store_country = SuperClass.staticVariable.license.store_country;
            transaction.store_province = SuperClass.staticVariable.license.store_province;
            transaction.store_city = SuperClass.staticVariable.license.store_city;
            transaction.store_area = SuperClass.staticVariable.license.store_area;
            transaction.store_address = SuperClass.staticVariable.license.store_address;
            transaction.store_tel = SuperClass.staticVariable.license.store_tel;
            transaction.store_gps_x = SuperClass.staticVariable.license.store_gps_x;
            transaction.store_gps_y = SuperClass.staticVariable.license.store_gps_y;
            transaction.store_ip = "0:0:0:0";
            transaction.sales_user = "0";
            transaction.store_manager_user = "0";
            transaction.sales_guide_user = "0";
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            #endregion
            #region 用户信息
            // callbackinfo must already be set. MainPayEvent assigns it before starting this
            // thread.
            transaction.member_id = this.callbackinfo.member_id;
            transaction.member_name = this.callbackinfo.member_name;
            transaction.member_mobile = this.callbackinfo.member_mobile;
            transaction.member_url = "0";
            #endregion 
            #region 支付成功后的回调字段 data对应的元素
            transaction.transaction_id = this.callbackinfo.trade_no;//支付成功方返回的流水订单号
            transaction.device_info = "0";
            transaction.appid = "0";
            transaction.mch_id = "1";//合作商账户
            transaction.trade_type = "0";//构造函数传入的值
            transaction.fee_type = "CNY";
            #endregion
            #region 支付方式信息
            transaction.bank_type = payBank;//取值根据构造类的成员变量
            #endregion
            #region 付款时间
            // The time this record is built, not a time taken from the server reply.
            transaction.time_end = PublicEvevt.GetTimeStamp();
            #endregion
            #region 优惠信息（暂时弃用或保留默认值）
            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";
            #endregion
            #region 公共请求参数和公共响应参数（对应的是交易表的序号和外部交易单号）
            // Both the trade number and the outside trade number are filled from the current
            // trade_no.
            transaction.trade_no = this.trade_no;//订单号
            transaction.out_trade_no = this.trade_no;//外部订单号
            #endregion
            #region 请求folder和校验码
            transaction.action = "transactions/add_transaction_records";  //string 0                          
            // Key index 3 goes with the customer-site post. Its "3_" prefix matches the 3 passed
            // to POSTInterface.
            transaction.t_key = "3_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);//string 0                     
            #endregion
            FeedBack<JObject> fb3 = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.customer_Website,
                JsonConvert.SerializeObject(transaction), 3, 2, callbackinfo.member_id);
            // The store-site copy is sent only after the customer site accepts the record. The
            // same object is reused with only t_key switched to index 1.
            if (fb3.status)
            {
                transaction.t_key = "1_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[1]);
                GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website,
                JsonConvert.SerializeObject(transaction), 1, 0, "0");
            }
        }

        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            // The scanner ends its input with Enter. The code is captured into auth_code by
            // UI_SecondBarPay before the worker starts.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                UI_SecondBarPay();
                // Any running worker is aborted first, so only one payment thread is active at a
                // time.
                if (MainPay_Thread != null) MainPay_Thread.Abort();
                MainPay_Thread = new Thread(BarpayEvent);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }

        }


        /// <summary>
        /// 扫描条码枪
        /// </summary>
        private void BarpayEvent()
        {
            // Posts the scanned code. A failed post goes back to idle with the server's message.
            FeedBack<JObject> fb = GetBarPay();
            if (fb.status)
            {
                // The nested pay-response object is parsed into callbackinfo and tagged with the
                // print type and order.
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>((fb.result["alipay_trade_pay_response"]).ToString());
                callbackinfo.type = GetPrintType();
                callbackinfo.order_sn = order_sn;
                // Code 10000 with msg "Success" means the payment finished at once. It is recorded
                // and printed just like a polled success.
                if (callbackinfo.code == 10000 && callbackinfo.msg == "Success")//交易成功
                {
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        UI_SuccessPay();
                        this.sendmainHandler(106, this.typeName, order_sn, PayMoney);
                    }));

                    ///////////////////////////
                    BuyMoneyList S = new BuyMoneyList();
                    S.out_trade_no = this.trade_no;
                    S.transaction_id = callbackinfo.trade_no;
                    S.typename = typeName;
                    S.trade_type = true;//收款
                    S.pay_type = PayType;
                    S.pay_time = DateTime.Now;
                    S.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(S);
                    if (!GlovalVariable.softvison)
                    {
                        FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status)
                        {
                            PrintPay P = new PrintPay(callbackinfo);
                        }
                        else
                        {
                            Dispatcher.Invoke(
                            new Action(() =>
                            {
                                this.sendmainHandler(104, checkprint.message);//返回主页面
                            }));
                        }
                    }
                }
                else if (callbackinfo.code == 10003)//等待用户付款
                {
                    //监听支付结果
                    string paid_trade_no = this.trade_no;
                    // The server's transaction_id from the first reply is what the poller queries
                    // with.
                    FeedBack<JObject> monitor = MonitorPayStatus((fb.result["transaction_id"]).ToString());
                    if (monitor.status)
                    {
                        // On success the query-response object replaces callbackinfo, so printing
                        // uses the final trade data.
                        callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>((monitor.result["alipay_trade_query_response"]).ToString());
                        callbackinfo.type = GetPrintType();
                        callbackinfo.order_sn = order_sn;

                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            UI_SuccessPay();
                            this.sendmainHandler(106, this.typeName, order_sn, PayMoney);
                        }));

                        BuyMoneyList S = new BuyMoneyList();
                        S.out_trade_no = paid_trade_no;
                        S.transaction_id = callbackinfo.trade_no;
                        S.typename = typeName;
                        S.trade_type = true;//收款
                        S.pay_type = PayType;
                        S.pay_time = DateTime.Now;
                        S.money = PayMoney;
                        GlovalVariable.BuyPay.transaction_list.Add(S);
                        if (!GlovalVariable.softvison)
                        {
                            FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                            if (checkprint.status)
                            {
                                new PrintPay(callbackinfo);
                            }
                            else
                            {
                                Dispatcher.Invoke(
                                new Action(() =>
                                {
                                    this.sendmainHandler(104, checkprint.message);//返回主页面
                                }));
                            }
                        }
                    }
                    else
                    {
                        // Timeout, close or final failure codes from the poller return the page to
                        // idle with the poller's message.
                        Dispatcher.Invoke(
                        new Action(() =>
                        {
                            this.BackHome();
                            this.sendmainHandler(104, monitor.message);//返回主页面
                        }));
                    }
                }
                else
                {
                    // Any code other than 10000 or 10003 is treated as a failure and shows the
                    // server's msg text.
                    Dispatcher.Invoke(
                    new Action(() =>
                    {
                        this.BackHome();
                        this.sendmainHandler(104, callbackinfo.msg);//返回主页面
                    }));
                }
            }
            else
            {
                Dispatcher.Invoke(
                new Action(() =>
                {
                    this.BackHome();
                    this.sendmainHandler(104, fb.message);//返回主页面
                }));
            }
        }

        /// <summary>
        /// 条码支付钱的中间界面
        /// </summary>
        private void UI_StarBarPay()
        {
            // Puts the page into scanning mode. It locks the confirm button and mode switch, then
            // clears, shows and focuses the barcode box so scanner keystrokes land in it.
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
        /// 条码支付提示
        /// </summary>
        private void UI_SecondBarPay()
        {
            // Hides the barcode box and takes its focus away, then captures the scanned text into
            // auth_code before the worker thread reads it.
            barcode.Visibility = Visibility.Hidden;
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }

        /// <summary>
        /// 获取条码支付结果
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> GetBarPay()
        {
            // Unlike the other requests, this one goes to the store site with PublicEvevt.GetTKey
            // and GlovalVariable.process, and it carries auth_code from the scan.
            PayInfo payinfo = new PayInfo();
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.auth_code = auth_code;
            payinfo.action = typeName + "/barpay_services";
            payinfo.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo), GlovalVariable.process, 0, "0");
            return fb;
        }
    }
}
