/*
 * Runs one checkout on a WPF page. The cashier confirms the amount typed into ModifyMoney, then
 * either asks the provider for a payment QR code (PayType 0) or reads a customer code from the
 * barcode box (PayType 1); each request is sent as a signed form post. Both paths run on a
 * background thread that posts the request and then calls MonitorPayStatus. That method polls the
 * order every 400 ms while a one-second DispatcherTimer counts down and raises
 * GlovalVariable.overtime, which makes the loop send a cancel request. Outcomes reach the host
 * through sendmainHandler with a numeric code, always marshalled to the UI thread with
 * Dispatcher.Invoke. sendmainHandler must be assigned before any button or double-click event
 * fires, because every handler calls it directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Newtonsoft.Json;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using SuperClass;

namespace EvbeVio
{
    public partial class JingDong : Page
    {
        /// <summary>
        /// enterMouseUp ignores calls less than 300 ms after the last one it handled. Because this
        /// starts at construction time, a click within 300 ms of the page being created is also
        /// dropped.
        /// </summary>
        private DateTime TempTime = DateTime.Now;//用于按钮过滤重复事件
        private string typeName = "jingdong";
        /// <summary>
        /// Besides choosing the ticket template in GetPrintType, this value is the order_no in
        /// every provider request, and it is reused as cancel_no and refund_no. When it is empty,
        /// trade_no takes its place (RequestOrderNo).
        /// </summary>
        private string order_sn = "";//增加订单号支持指定模式，为""默认生成x-z-完成模式，非空则为x-z-提交模式   
        /// <summary>
        /// Created and bound on the UI thread in the constructor, but only started by
        /// MonitorPayStatus. It stops itself once the countdown ends.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();
        /// <summary>
        /// Seconds left before the timeout fires. It is reset to 90 by MonitorPayStatus and by
        /// screenTimer when the countdown runs out.
        /// </summary>
        private int timeout = 90;

        /// <summary>
        /// Shared by the QR and barcode flows. Starting either flow aborts whatever thread is still
        /// stored here before replacing it.
        /// </summary>
        private Thread MainPay_Thread;
        private Thread Transaction_Thread;

        /// <summary>
        /// Generated once per page, so every attempt on this page reports the same value. It is
        /// sent to the host with code 108 and becomes both trade_no and out_trade_no in
        /// Updaterecord.
        /// </summary>
        private string trade_no;
        /// <summary>
        /// Parsed from the text after the ￥ sign on every text change. If the text is only "￥" or
        /// empty, the previous value is kept.
        /// </summary>
        private decimal PayMoney;
        /// <summary>
        /// Makes sure the host gets code 105 only once per monitoring run. MonitorPayStatus resets
        /// it at the start of each run.
        /// </summary>
        private bool buymessage;
        /// <summary>
        /// Its trade_no goes to the host with code 108, and its member and transaction fields fill
        /// the record built in Updaterecord.
        /// </summary>
        private CallbackInfo callbackinfo;
        /// <summary>
        /// Copied from the barcode box when Enter is pressed, then sent as the "seed" field by
        /// GetBarPay.
        /// </summary>
        private string auth_code;

        /// <summary>
        /// Selects what the confirm button does; only 0 and 1 start a payment. BuyPayType flips 0
        /// to 1 and back, and flips 3 to 2 and back.
        /// </summary>
        private int PayType = 0;

        public SendMainHandler sendmainHandler;
        /// <summary>
        /// The first argument is a status code for the host. For codes 104, 105 and 107 the second
        /// argument carries message text instead of a type name.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");

        //0.主扫经典，1.条码经典，2.指纹支付，3.密码键盘支付
        public JingDong(decimal money, string order_Sn = "")
        {
            this.InitializeComponent();
            // Setting Text raises ModifyMoney_TextChanged, which adds the ￥ prefix and fills
            // PayMoney. So PayMoney is set before any payment can start. The "N" format gives two
            // decimals, for example 12.5 becomes "12.50".
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Concatenates a timestamp, a random number from 0 to 999998 without padding, and the
            // store id. The length of the result can therefore vary.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
            screentimer.Tick += screenTimer; //绑定事件
            screentimer.Interval = TimeSpan.FromSeconds(1);
        }

        private void sao_MonseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click on the switch canvas advances to the next payment mode.
            this.BuyPayType();
        }

        //状态切换开始
        private void BuyPayType()
        {
            // Each branch loads the next icon into the Path that slides in, resets the page
            // through backPayHome, and then plays a storyboard. The outgoing icon moves from
            // Canvas.Top 14 to -36, out of the clipped 64-high canvas, while the incoming one
            // rises from 70. The mode caption fades from fully visible to hidden over 2 s.
            // Branches 0 and 2 move sao_1 out and bring sao_2 in; branches 1 and 3 do the reverse.
            if (PayType == 0)
            {
                //初始界面
                sao_2.Data = beisao.Data;
                sao_text.Text = "手机条码支付";
                this.backPayHome();

                Storyboard storyboard = new Storyboard();
                DoubleAnimation downAnimation = new DoubleAnimation();
                downAnimation.From = 14;
                downAnimation.To = -36;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_1);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 70;
                downAnimation.To = 14;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_2);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 1;
                downAnimation.To = 0;
                downAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(downAnimation, sao_text);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Opacity)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                storyboard.Begin();
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard = null;

                PayType = 1;
                return;
            }
            else if (PayType == 3)
            {
                //指纹支付
                sao_1.Data = zhiwen.Data;
                // The fingerprint icon is 30 by 43, not 36 by 36. A left offset of 6 centres it in
                // the 42-wide canvas: (42 - 30) / 2 = 6.
                sao_1.Width = 30;
                sao_1.Height = 43;
                Canvas.SetLeft(sao_1, 6);
                sao_text.Text = "指纹支付";
                this.backPayHome();

                Storyboard storyboard = new Storyboard();
                DoubleAnimation downAnimation = new DoubleAnimation();
                downAnimation.From = 14;
                downAnimation.To = -36;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_2);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 70;
                // Stops at 11 rather than 14 because the icon is 43 high: (64 - 43) / 2 = 10.5,
                // rounded to 11.
                downAnimation.To = 11;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_1);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 1;
                downAnimation.To = 0;
                downAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(downAnimation, sao_text);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Opacity)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                storyboard.Begin();
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard = null;

                PayType = 2;
                return;
            }
            else if (PayType == 2)
            {
                //密码键盘支付
                sao_2.Data = mima.Data;
                sao_text.Text = "密码键支付";
                this.backPayHome();

                Storyboard storyboard = new Storyboard();
                DoubleAnimation downAnimation = new DoubleAnimation();
                downAnimation.From = 14;
                downAnimation.To = -36;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_1);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 70;
                downAnimation.To = 14;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_2);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 1;
                downAnimation.To = 0;
                downAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(downAnimation, sao_text);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Opacity)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                storyboard.Begin();
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard = null;

                PayType = 3;
                return;
            }
            else if (PayType == 1)
            {
                sao_1.Data = zhusao.Data;
                sao_1.Width = 36;
                sao_1.Height = 36;
                // Restores the 36 by 36 size and a left offset of (42 - 36) / 2 = 3, undoing the
                // fingerprint sizing from the PayType 3 branch.
                Canvas.SetLeft(sao_1, 3);
                sao_text.Text = "顾客扫码支付";
                this.backPayHome();

                Storyboard storyboard = new Storyboard();
                DoubleAnimation downAnimation = new DoubleAnimation();
                downAnimation.From = 14;
                downAnimation.To = -36;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_2);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 70;
                downAnimation.To = 14;
                downAnimation.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(downAnimation, sao_1);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Canvas.Top)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                downAnimation = new DoubleAnimation();
                downAnimation.From = 1;
                downAnimation.To = 0;
                downAnimation.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(downAnimation, sao_text);
                Storyboard.SetTargetProperty(downAnimation, (new PropertyPath("(Opacity)")));
                storyboard.Children.Add(downAnimation);

                downAnimation = null;
                storyboard.Begin();
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard = null;

                PayType = 0;
            }

        }

        /// <summary>
        /// Returns the page to the amount-entry state. Because BuyPayType calls it, switching modes
        /// also clears any barcode entry in progress. The button caption it sets differs from
        /// BackHome's, but either caption still lets enterMouseUp start a payment, since that
        /// method only checks for "完成收款".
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
            textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x3F, 0xB8, 0x38));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        //状态切换结束

        //一键收款按钮按下
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the button only as press feedback; MouseLeftButtonUp restores it.
            enterButton.Opacity = 0.6;
        }

        //一键收款按钮抬起
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Code 102 goes to the host on every release, before enterMouseUp applies its debounce
            // or any checks.
            sendmainHandler(102, typeName);
            enterMouseUp();
        }

        //金额修改框内内容改变事件
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Drops the last typed character once more than two decimals are present, so "￥1.234"
            // becomes "￥1.23". Changing Text re-enters this handler with the shortened value.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // A first character that is not ￥ gets the prefix added; a leading "." becomes
                // "￥0.". Either change re-enters the handler, which then takes the else branch.
                if (ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    if (ModifyMoney.Text.Substring(0, 1) != ".")
                        ModifyMoney.Text = "￥" + ModifyMoney.Text;
                    else
                        ModifyMoney.Text = "￥0" + ModifyMoney.Text;
                }
                else
                {
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Puts the caret back at the end, since rewriting Text would otherwise leave it in
                // the wrong place for the next keystroke.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // Skips parsing when only "￥" is left, so Convert never sees an empty string. For
                // example, "￥12.5" sets PayMoney to 12.5.
                if (ModifyMoney.Text.Length > 1)
                {
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        //限制金额输入框只能输入数字、小数点和回车
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Marks every other key as handled, so the TextBox never receives it. A decimal point
            // is accepted only while the text has none, whether from the main keyboard or the
            // keypad.
            if (!((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Enter || (e.Key == Key.Decimal && (ModifyMoney.Text.IndexOf(".") == -1)) || (e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1)))
                e.Handled = true;
        }

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        // 输入框双击后通知主窗口修改金额
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click asks the host, with code 101, to handle changing the amount.
            sendmainHandler(101, typeName);
        }

        //按回车事件
        private void enterMouseUp()
        {
            // A worked case: a second click 200 ms after a handled one is ignored, and a click at
            // 350 ms goes through. TempTime is not updated on the 108 path, because that path
            // returns early.
            if ((DateTime.Now - TempTime).TotalMilliseconds > 300)
            {
                // A length above 1 means at least one character follows the ￥ sign.
                if (ModifyMoney.Text.Length > 1)
                {
                    // After UI_SuccessPay the button reads "完成收款". The next click then reports
                    // completion with code 108 instead of starting another payment.
                    if (textBlock.Text == "完成收款")
                    {
                        sendmainHandler(108, typeName, order_sn, PayMoney, 0, trade_no, callbackinfo.trade_no);
                        return;
                    }
                    else
                    {
                        // Re-parses the visible text rather than trusting PayMoney, so "￥0" or
                        // "￥0." is rejected here with code 104.
                        if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                        {
                            if (PayType == 0)
                            {
                                // The UI is locked before the thread starts, so the button cannot
                                // start a second request while this one runs.
                                this.UI_StarMainPay();
                                if (MainPay_Thread != null)
                                {
                                    // Aborts a thread left over from an earlier attempt before its
                                    // field is overwritten.
                                    MainPay_Thread.Abort();
                                }
                                MainPay_Thread = new Thread(MainPayEvent);
                                // A background thread does not keep the process alive if the
                                // window closes while it is polling.
                                MainPay_Thread.IsBackground = true;
                                MainPay_Thread.Start();
                            }
                            else if (PayType == 1)
                            {
                                // In barcode mode this click only opens the scan box; the request
                                // is sent later by barcode_KeyDown.
                                UI_StarBarPay();

                            }
                            else if (PayType == 2)
                            {
                                MessageBox.Show("表示指纹支付");

                            }
                            else if (PayType == 3)
                            {
                                MessageBox.Show("表示密码键盘支付");

                            }
                        }
                        else
                        {
                            // Code 104 carries a user-facing message in place of the type name.
                            sendmainHandler(104, "付款金额不能为'0'");
                        }
                    }
                }
                else
                {
                    sendmainHandler(104, "付款金额不能为空");
                }
                TempTime = DateTime.Now;
            }
        }

        //成功付款页
        private void UI_SuccessPay()
        {
            // Shows the success panel and re-enables the button with the "完成收款" caption that
            // enterMouseUp checks for. ModifyMoney stays hidden.
            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;
            label_Top.Visibility = Visibility.Hidden;
            lable_text.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Hidden;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x3F, 0xB8, 0x38));
        }

        //返回初始页
        private void BackHome()
        {
            // Used after a failed or cancelled payment. It re-enables the mode switch that
            // UI_StarMainPay and UI_StarBarPay disabled, and shows the amount box again so the
            // cashier can retry.
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x3F, 0xB8, 0x38));
            enterButton.Opacity = 1;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
            Qiehuan.IsEnabled = true;
        }

        //计时计满之后end界面
        private void screenTimer(object sender, EventArgs e)
        {
            // The alarm goes off on the tick after timeout reaches 0. Starting from 90, that is
            // the 91st tick, about 91 seconds after the timer starts. The timer then resets the
            // count and stops itself.
            if (timeout < 1)
            {
                GlovalVariable.overtime = true;
                timeout = 90;
                screentimer.Stop();
                return;
            }
            timeout--;
        }

        //获取小票模板
        private string GetPrintType()
        {
            // An empty order_sn gives "jingdong_se"; any other value gives "jingdong_hs".
            string Print_Type = "";
            if (order_sn == "")
            {
                Print_Type = typeName + "_se";
            }
            else
            {
                Print_Type = typeName + "_hs";
            }
            return Print_Type;
        }

        //检测支付状态
        private FeedBack<JObject> MonitorPayStatus()
        {
            // Runs on the worker thread. It clears the shared flags and starts the timer through
            // the page's Dispatcher, the thread that created the timer.
            FeedBack<JObject> queryFeedBack = new FeedBack<JObject>();
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                screentimer.Start();
            }));

            string merchant_no = "YOUR_MERCHANT_NO";
            string url = "https://payscc.jdpay.com/order/query";
            string key = "YOUR_SIGN_KEY";
            // Every request in this class signs its parameters as name=value pairs sorted by name
            // and joined with "&", with the key appended by md5LowerCase. A field added to the
            // form must be added to this string in the same order.
            string text = "merchant_no=" + merchant_no + "&order_no=" + RequestOrderNo();
            string sign = this.md5LowerCase(text, key);
            Encoding encode = Encoding.GetEncoding("UTF-8");

            IDictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("merchant_no", merchant_no);
            formData.Add("order_no", RequestOrderNo());
            formData.Add("sign", sign);


            do
            {
                // Waits 400 ms before each pass. The timeout flag is checked before each status
                // query, so a cancel is attempted first once time is up.
                Thread.Sleep(400);
                if (GlovalVariable.overtime)
                {
                    // A cancel answered with status "0" ends with code 6005 and tells the host
                    // through code 107. Status "1" ends with code 6014. Any other answer, or a
                    // failed post, leaves overtime set, so the cancel is tried again on the next
                    // pass.
                    FeedBack<JObject> stopFeedBack = StopPayMonitor();
                    if (stopFeedBack.status && stopFeedBack.result["data"]["status"].ToString() == "0")
                    {
                        queryFeedBack.status = false;
                        queryFeedBack.code = 6005;
                        queryFeedBack.result = stopFeedBack.result;
                        queryFeedBack.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            sendmainHandler(107, "");
                            screentimer.Stop();
                        }));
                        break;
                    }
                    else if (stopFeedBack.status && stopFeedBack.result["data"]["status"].ToString() == "1")
                    {
                        queryFeedBack.status = false;
                        queryFeedBack.code = 6014;
                        queryFeedBack.result = stopFeedBack.result;
                        queryFeedBack.message = "不允许撤销交易";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            screentimer.Stop();
                        }));
                        break;
                    }
                }

                // The loop exits only through its break statements. Status "2" or "3" stops it,
                // status "0" sends code 105 once, and any other answer keeps polling.
                queryFeedBack = GlovalVariable.superclass.POSTInterface_JD(url, formData, encode);
                if (queryFeedBack.status && queryFeedBack.result["data"]["status"].ToString() == "2")
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        screentimer.Stop();
                    }));
                    break;
                }
                else if (queryFeedBack.status && queryFeedBack.result["data"]["status"].ToString() == "0" && buymessage == false)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        sendmainHandler(105, "买家正在付款");
                    }));
                    buymessage = true;
                }
                else
                {
                    if (queryFeedBack.status && queryFeedBack.result["data"]["status"].ToString() == "3")
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            screentimer.Stop();
                        }));

                        break;
                    }
                }

            } while (true);
            // Returns the last feedback. Callers count it as success only when status is true and
            // data.status is "2"; a "3" ends up on the failure path with this feedback's message.
            return queryFeedBack;
        }

        //取消支付
        private FeedBack<JObject> StopPayMonitor()
        {
            // Cancels the current order for the full PayMoney. The cancel number reuses the order
            // number.
            string merchant_no = "YOUR_MERCHANT_NO";
            string url = "https://payscc.jdpay.com/order/cancel";
            string key = "YOUR_SIGN_KEY";
            // PayMoney goes through the same default ToString here and in the form field, so the
            // signed text and the posted value match. For example, 12.50m gives "12.50".
            string text = "amount=" + PayMoney + "&cancel_no=" + RequestOrderNo() + "&merchant_no=" + merchant_no + "&order_no=" + RequestOrderNo();

            string sign = this.md5LowerCase(text, key);
            Encoding encode = Encoding.GetEncoding("UTF-8");

            IDictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("amount", PayMoney.ToString());
            formData.Add("cancel_no", RequestOrderNo());
            formData.Add("merchant_no", merchant_no);
            formData.Add("order_no", RequestOrderNo());
            formData.Add("sign", sign);

            return GlovalVariable.superclass.POSTInterface_JD(url, formData, encode);
        }

        //反向撤销
        private FeedBack<JObject> refund_fee()
        {
            // Requests a refund of the full PayMoney. It reuses the order number as the refund
            // number and passes a loopback notify_url.
            string merchant_no = "YOUR_MERCHANT_NO";
            string url = "https://payscc.jdpay.com/order/refund";
            string key = "YOUR_SIGN_KEY";
            string text = "amount=" + PayMoney + "&merchant_no=" + merchant_no + "&notify_url=http://127.0.0.1&order_no=" + RequestOrderNo() + "&refund_no=" + RequestOrderNo();

            string sign = this.md5LowerCase(text, key);
            Encoding encode = Encoding.GetEncoding("UTF-8");

            IDictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("amount", PayMoney.ToString());
            formData.Add("merchant_no", merchant_no);
            formData.Add("notify_url", "http://127.0.0.1");
            formData.Add("order_no", RequestOrderNo());
            formData.Add("refund_no", RequestOrderNo());
            formData.Add("sign", sign);

            return GlovalVariable.superclass.POSTInterface_JD(url, formData, encode);
        }

        /// <summary>
        /// Builds a record from the store license, callbackinfo and this page's amount and
        /// trade_no, filling every unused field with "0".
        /// </summary>
        private void Updaterecord()//将记录插入订单表中
        {
            Transaction trancaction = new Transaction();
            trancaction.pay_money = this.PayMoney;
            trancaction.order_sn = this.order_sn;
            trancaction.pay_point = 0;
            trancaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            trancaction.pay_style = this.PayType;
            trancaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            trancaction.company = staticVariable.license.company;
            trancaction.filale = staticVariable.license.filiale;
            trancaction.store = staticVariable.license.store;
            trancaction.cashier = staticVariable.license.cashier;
            trancaction.store_name = staticVariable.license.store_name;
            trancaction.store_country = staticVariable.license.store_country;
            trancaction.store_province = staticVariable.license.store_province;
            trancaction.store_city = staticVariable.license.store_city;
            trancaction.store_area = staticVariable.license.store_area;
            trancaction.store_address = staticVariable.license.store_address;
            trancaction.store_tel = staticVariable.license.store_tel;
            trancaction.store_gps_x = staticVariable.license.store_gps_x;
            trancaction.store_gps_y = staticVariable.license.store_gps_y;
            trancaction.store_ip = "0:0:0:0";
            trancaction.sales_user = "0";
            trancaction.store_manager_user = "0";
            trancaction.sales_guide_user = "0";
            trancaction.sales_name = "0";
            trancaction.sales_url = "0";
            trancaction.store_manager_name = "0";
            trancaction.sales_guide_name = "0";
            trancaction.member_id = this.callbackinfo.member_id;
            trancaction.member_name = this.callbackinfo.member_name;
            trancaction.member_mobile = this.callbackinfo.member_mobile;
            trancaction.member_url = "0";
            trancaction.transaction_id = this.callbackinfo.transaction_id;
            trancaction.device_info = "0";
            trancaction.appid = "0";
            trancaction.mch_id = "1";
            trancaction.trade_type = "0";
            trancaction.fee_type = "CNY";
            trancaction.bank_type = "Alipay";
            trancaction.time_end = PublicEvevt.GetTimeStamp();
            trancaction.coupon_total_money = "0";
            trancaction.coupon_count = "0";
            trancaction.coupon_id = "0";
            trancaction.coupon_fee_money = "0";
            trancaction.trade_no = this.trade_no;
            trancaction.out_trade_no = this.trade_no;
            trancaction.action = "transactions/add_transaction_records";
            // Prefixes "7_" to the decrypted T_Key entry at index 7. The same 7 is passed to
            // POSTInterface below.
            trancaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            // The record is posted only when the license names a company that is neither empty nor
            // "0"; otherwise nothing is sent.
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                GlovalVariable.superclass.POSTInterface(staticVariable.Company_Website, JsonConvert.SerializeObject(trancaction), 7, 5, staticVariable.license.company);
            }
        }

        //线程主入口
        private void MainPayEvent()
        {
            // Worker entry for QR payment. Every control update and host call is marshalled with
            // Dispatcher.Invoke, because this runs off the UI thread.
            FeedBack<JObject> fb = this.GetPayBarcode();
            if (fb.status)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Sends the QR payload from data.qrcode and the amount to the host with code
                    // 103, then blocks on polling until the loop ends.
                    sendmainHandler(103, typeName, fb.result["data"]["qrcode"].ToString(), PayMoney);
                }));
                FeedBack<JObject> monitor = this.MonitorPayStatus();
                if (monitor.status && monitor.result["data"]["status"].ToString() == "2")
                {
                    callbackinfo = new CallbackInfo { type = GetPrintType(), order_sn = order_sn, trade_no = trade_no, transaction_id = trade_no };
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    Transaction_Thread = new Thread(Updaterecord) { IsBackground = true };
                    Transaction_Thread.Start();
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.BackHome();
                        sendmainHandler(104, monitor.message);
                    }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }

        //开启主扫支付
        private void UI_StarMainPay()//开启支付界面
        {
            // Locks the page while a QR payment runs. It disables the button and the mode switch
            // and hides the amount box; BackHome or UI_SuccessPay later unlocks it.
            enterButton.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x7A, 0x7A, 0x7A));
            enterButton.Opacity = 0.2;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }

        //获取主扫支付二维码
        private FeedBack<JObject> GetPayBarcode()
        {
            // The order expires with a value of 1 and a fixed trade name. All five fields appear
            // in sorted order in the signed text.
            string merchant_no = "YOUR_MERCHANT_NO";
            string url = "https://payscc.jdpay.com/req/code";//URI地址
            long expire = 1;
            string key = "YOUR_SIGN_KEY";
            string text = "amount=" + PayMoney + "&expire=" + expire + "&merchant_no=" + merchant_no + "&order_no=" + RequestOrderNo() + "&trade_name=LEAD";

            string sign = this.md5LowerCase(text, key);

            Encoding encode = Encoding.GetEncoding("UTF-8");

            IDictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("merchant_no", merchant_no);
            formData.Add("order_no", RequestOrderNo());
            formData.Add("amount", "" + PayMoney);
            formData.Add("trade_name", "LEAD");
            formData.Add("expire", "" + expire);
            formData.Add("sign", sign);

            return GlovalVariable.superclass.POSTInterface_JD(url, formData, encode);

        }



        //请求使用的订单号
        private string RequestOrderNo()
        {
            return order_sn == "" ? trade_no : order_sn;
        }

        //京东生成MD5
        public string md5LowerCase(string text, string salt)
        {
            // Appends the salt to the text, hashes the UTF-8 bytes and returns 32 lowercase hex
            // characters. BitConverter output such as "AB-CD" becomes "abcd".
            byte[] t = UTF8Encoding.UTF8.GetBytes(text + salt);
            MD5CryptoServiceProvider md5Salt = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5Salt.ComputeHash(t)).Replace("-", "").ToLower();
        }


        //按下回车之后执行
        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter submits, so the scanned text must be complete by then.
            if (e.Key == Key.Enter)
            {

                // Must run before the thread starts, because it copies barcode.Text into
                // auth_code, which GetBarPay reads.
                this.UI_SecondBarPay();
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                }
                MainPay_Thread = new Thread(BarpayEvent);
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }

        //条码支付线程
        private void BarpayEvent()
        {
            // Same flow as MainPayEvent, but there is no QR code to hand to the host, so it goes
            // straight to polling after the pay request succeeds.
            FeedBack<JObject> fb = this.GetBarPay();
            if (fb.status)
            {
                FeedBack<JObject> monitor = this.MonitorPayStatus();
                if (monitor.status && monitor.result["data"]["status"].ToString() == "2")
                {
                    callbackinfo = new CallbackInfo { type = GetPrintType(), order_sn = order_sn, trade_no = trade_no, transaction_id = trade_no };
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    Transaction_Thread = new Thread(Updaterecord) { IsBackground = true };
                    Transaction_Thread.Start();
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.BackHome();
                        sendmainHandler(104, monitor.message);
                    }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }

        //主动扫码点击一键收款按钮后状态
        private void UI_StarBarPay()
        {
            // Opens the scan box and gives it focus, so scanner input lands there instead of in
            // the amount box.
            enterButton.IsEnabled = false;
            Qiehuan.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x7A, 0x7A, 0x7A));
            enterButton.Opacity = 0.2;
            barcode.IsEnabled = true;
            barcode.Text = "";
            barcode.Focusable = true;
            barcode.Visibility = Visibility.Visible;
            barcode.Focus();
            label_Top.Content = "请扫取顾客手机条码";
            lable_text.Content = "使用多功能条码枪扫取二维码或条形码";
        }

        //回车之后状态
        private void UI_SecondBarPay()
        {
            // Hides the scan box and captures the code. The confirm button stays disabled from
            // UI_StarBarPay until BackHome or UI_SuccessPay runs.
            barcode.Visibility = Visibility.Hidden;
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }

        //获取被主扫支付二维码
        private FeedBack<JObject> GetBarPay()
        {
            // Charges the scanned customer code, which is sent as "seed", for PayMoney. The signed
            // text follows the same sorted-field rule as the other requests.
            string merchant_no = "YOUR_MERCHANT_NO";
            string url = "https://pcplatform.jdpay.com/api/pay";//URI地址
            string key = "YOUR_SIGN_KEY";
            string text = "amount=" + PayMoney + "&merchant_no=" + merchant_no + "&notify_url=http://127.0.0.1&order_no=" + RequestOrderNo() + "&seed=" + auth_code;

            string sign = this.md5LowerCase(text, key);

            Encoding encode = Encoding.GetEncoding("UTF-8");

            IDictionary<string, string> formData = new Dictionary<string, string>();
            formData.Add("amount", "" + PayMoney);
            formData.Add("merchant_no", merchant_no);
            formData.Add("notify_url", "http://127.0.0.1");
            formData.Add("order_no", RequestOrderNo());
            formData.Add("seed", auth_code);
            formData.Add("sign", sign);

            return GlovalVariable.superclass.POSTInterface_JD(url, formData, encode);
        }

    }
}
