/*
 * Runs the Alipay checkout page of a WPF cashier. The cashier confirms an amount in ModifyMoney,
 * picks a collection mode with the toggle, and presses the confirm button, which starts a worker
 * thread to collect payment. Each mode has two paths, chosen by GlovalVariable.Alipay_services:
 * one relays precreate, barcode-pay, query and close calls as JSON posts to the store server, and
 * the other calls Alipay's gateway directly through the Aop SDK with local key files. Both paths
 * poll until the trade is paid, closed or cancelled after the 90-second screentimer countdown sets
 * GlovalVariable.overtime. On success they switch the UI, start an upload thread, append to the
 * live list and print a receipt. Worker threads share trade_no, callbackinfo, auth_code and
 * PayMoney with the UI thread, reach the UI only through Dispatcher.Invoke, and call
 * sendmainHandler without a null check, so the host must assign it before any button is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using Aop.Api;
using Aop.Api.Domain;
using Aop.Api.Util;
using Aop.Api.Response;
using Aop.Api.Request;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace EvbeVio
{
    /// <summary>
    /// Alipay.xaml 的交互逻辑
    /// </summary>
    public partial class Alipay : Page
    {
        /// <summary>
        /// 初始化参数
        /// </summary>
        private Thread MainPay_Thread, Company_Thread, Api_Thread, Transaction_Thread;
        /// <summary>
        /// Merchant order number sent as out_trade_no on the server-relayed path; it is built in
        /// the constructor and rebuilt at the end of every MonitorPayStatus run, so each run that
        /// ends leaves a fresh number for the next attempt.
        /// </summary>
        private string trade_no;
        /// <summary>
        /// Amount parsed from ModifyMoney by ModifyMoney_TextChanged and read by worker threads for
        /// every request; it keeps the last parsed value even while the box shows only the ￥ sign.
        /// </summary>
        private decimal PayMoney;
        /// <summary>
        /// Makes the code 105 buyer-is-paying notice go out at most once per polling run; both
        /// monitor methods clear it at the start and at the end.
        /// </summary>
        private bool buymessage;
        /// <summary>
        /// Gateway result for the current trade, deserialized from the precreate, pay or query
        /// response; the direct query and cancel requests read its trade_no, so it must be set
        /// before MonitorPayStatus_Directly or StopPayMonitor_Directly runs, and Updaterecord
        /// copies its member and trade fields.
        /// </summary>
        private CallbackInfo callbackinfo;
        /// <summary>
        /// Customer code captured from the scan box by UI_SecondBarPay and copied into the
        /// barcode-pay request by GetBarPay and BarpayEvent_Directly.
        /// </summary>
        private string auth_code;
        //0保存的是顾客的收款码信息，1保存的是顾客的二维码信息,2指纹，3密码
        private int PayType;
        /// <summary>
        /// One-second UI timer that counts timeout down; when the count runs out it sets
        /// GlovalVariable.overtime, which the polling loops check to cancel the trade.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();
        /// <summary>
        /// Prefix for the server action routes such as alipay/pay_services and
        /// alipay/notify_services, for the print type, and for the pay type and status lookups in
        /// Updaterecord.
        /// </summary>
        private string typeName = "alipay";
        /// <summary>
        /// Order number passed in by the caller; the empty default marks a standalone collection
        /// and decides both the print type and trade_order.
        /// </summary>
        private string order_sn = "";
        //支付二维码过期时间
        private int timeout = 90;
        /// <summary>
        /// Time of the last accepted confirm click, used by enterMouseUp to drop clicks that come
        /// within 300 ms; since it starts at construction time, a click within 300 ms of opening
        /// the page is also dropped.
        /// </summary>
        private DateTime TempTime = DateTime.Now;
        /// <summary>
        /// out_trade_no for every direct Aop request: the caller's order number when it is not
        /// blank, otherwise trade_no as first built in the constructor; nothing in this class
        /// reassigns it later.
        /// </summary>
        private string trade_order;
        //开放平台路由
        private string serverUrl = "https://openapi.alipay.com/gateway.do";
        /// <summary>
        /// The application id and key file paths are read once from the system setup when the page
        /// is created, so later setup changes do not reach a page that is already open.
        /// </summary>
        private string app_Id = SuperClass.SetupSystem.setupSystem.setupsystem.alipay_appid;
        /// <summary>
        /// Each key path joins the configured certificate folder with a fixed file name; the direct
        /// clients pass merchant_private_key and alipay_public_key to DefaultAopClient.
        /// </summary>
        private string alipay_public_key = SuperClass.SetupSystem.setupSystem.setupsystem.alipay_certpath + "\\alipay_rsa_public_key.pem";
        private string merchant_private_key = SuperClass.SetupSystem.setupSystem.setupsystem.alipay_certpath + "\\rsa_private_key.pem";
        private string merchant_public_key = SuperClass.SetupSystem.setupSystem.setupsystem.alipay_certpath + "\\rsa_public_key.pem";
        /// <summary>
        /// Signing type and charset go to every DefaultAopClient, together with the json format and
        /// version 1.0.
        /// </summary>
        private string signType = "RSA";
        private string charset = "GBK";
        /// <summary>
        /// Subject text sent in the direct precreate and pay requests.
        /// </summary>
        private string subject = "EvbeVio";
        /// <summary>
        /// One record object reused for every upload; Updaterecord fills it, and UpdateInfo_Company
        /// later changes trade_type and t_key on the same object from another thread.
        /// </summary>
        private Transaction transaction = new Transaction();

        /// <summary>
        /// Callback to the hosting window: the first argument is an integer event code and the rest
        /// are optional details; some error calls put their message text in the typename slot, so
        /// the host must read it from there.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        public SendMainHandler sendmainHandler;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="money"></param>
        public Alipay(decimal money, string order_Sn = "")
        {
            InitializeComponent();

            // The N format adds group separators and two decimals, so 1234.5 shows as 1,234.50 in
            // a culture that groups with commas; the text-changed handler adds the ￥ sign and
            // parses the amount into PayMoney.
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Random.Next(0, 999999) yields 0 to 999998; the value is combined with the timestamp
            // and the licensed store id to form the out_trade_no for the first attempt.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            order_sn = order_Sn;

            // A whitespace-only order number counts as absent here but not in GetPrintType, which
            // compares with the empty string; for example, " " gives trade_order = trade_no but
            // still produces a _hs print type.
            if (!String.IsNullOrWhiteSpace(order_sn))
            {
                trade_order = order_sn;//收款
            }
            else
            {
                trade_order = trade_no;
            }

            // The timer is wired here but started only by the two monitor methods.
            screentimer.Tick += new EventHandler(screenTimer);
            screentimer.Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Clicking the mode icon moves to the next collection mode.
        /// </summary>
        private void sao_MonseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BuyPayType();
        }

        /// <summary>
        /// Swaps the mode icons and label and flips PayType: 0 and 1 toggle with each other, and 2
        /// and 3 toggle with each other, so from the default 0 each click alternates between QR
        /// display and barcode scan. Each branch calls backPayHome first, then slides the outgoing
        /// icon up from Canvas.Top 14 to -36 and the incoming one from 70 to its resting top over
        /// 250 ms, and fades the label from 1 to 0 over 2 s.
        /// </summary>
        private void BuyPayType()
        {
            if (PayType == 0)
            {
                // PayType 0 becomes 1: the second icon takes the barcode shape and slides in while
                // the first slides out.
                sao_2.Data = beisao.Data;//正扫变为背扫
                sao_text.Text = "手机条码支付";
                backPayHome();
                Storyboard sto = new Storyboard();
                DoubleAnimation db = new DoubleAnimation();
                db.From = 14;
                db.To = -36;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_1);//sao_1为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 70;
                db.To = 14;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_2);//sao_2为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 1;
                db.To = 0;
                db.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(db, sao_text);//sao_text为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Opacity)"));
                sto.Children.Add(db);
                db = null;

                sto.Begin();
                sto.FillBehavior = FillBehavior.Stop;//当动画完成后返回原始值
                sto = null;
                // The new mode is stored after the animation starts; enterMouseUp reads PayType to
                // choose the payment path.
                PayType = 1;
            }
            else if (PayType == 3)
            {
                // PayType 3 becomes 2: the first icon is reshaped to 30 by 43 at left 6 for
                // fingerprint mode and comes to rest at top 11 rather than 14.
                sao_1.Data = zhiwen.Data;
                sao_1.Width = 30;
                sao_1.Height = 43;
                Canvas.SetLeft(sao_1, 6);
                sao_text.Text = "指纹支付";
                backPayHome();
                Storyboard sto = new Storyboard();

                DoubleAnimation db = new DoubleAnimation();
                db.From = 14;
                db.To = -36;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_2);//sao_2为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 70;
                db.To = 11;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_1);//sao_1为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 1;
                db.To = 0;
                db.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(db, sao_text);//sao_text为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Opacity)"));
                sto.Children.Add(db);
                db = null;
                sto.Begin();
                sto.FillBehavior = FillBehavior.Stop;//当动画完成后返回原始值
                sto = null;
                PayType = 2;
            }
            else if (PayType == 2)
            {
                // PayType 2 becomes 3, with the keypad shape on the second icon.
                sao_2.Data = mima.Data;
                sao_text.Text = "密码键支付";
                backPayHome();
                Storyboard sto = new Storyboard();

                DoubleAnimation db = new DoubleAnimation();
                db.From = 14;
                db.To = -36;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_1);//sao_1为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 70;
                db.To = 14;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_2);//sao_2为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 1;
                db.To = 0;
                db.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(db, sao_text);//sao_text为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Opacity)"));
                sto.Children.Add(db);
                db = null;

                sto.Begin();
                sto.FillBehavior = FillBehavior.Stop;//当动画完成后返回原始值
                sto = null;
                PayType = 3;
            }
            else if (PayType == 1)
            {
                // PayType 1 becomes 0: the first icon is reset to 36 by 36 at left 3, because the
                // fingerprint branch may have resized it, before it slides back in.
                sao_1.Data = zhusao.Data;//背扫变为正扫
                sao_1.Width = 36;
                sao_1.Height = 36;
                Canvas.SetLeft(sao_1, 3);
                sao_text.Text = "顾客扫码支付";
                backPayHome();
                Storyboard sto = new Storyboard();

                DoubleAnimation db = new DoubleAnimation();
                db.From = 14;
                db.To = -36;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_2);//sao_2为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 70;
                db.To = 14;
                db.Duration = TimeSpan.FromMilliseconds(250);
                Storyboard.SetTarget(db, sao_1);//sao_1为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Canvas.Top)"));
                sto.Children.Add(db);
                db = null;

                db = new DoubleAnimation();
                db.From = 1;
                db.To = 0;
                db.Duration = TimeSpan.FromMilliseconds(2000);
                Storyboard.SetTarget(db, sao_text);//sao_text为添加到动画的控件
                Storyboard.SetTargetProperty(db, new PropertyPath("(Opacity)"));
                sto.Children.Add(db);
                db = null;

                sto.Begin();
                sto.FillBehavior = FillBehavior.Stop;//当动画完成后返回原始值
                sto = null;
                PayType = 0;
            }
        }
        /// <summary>
        /// Returns the page to amount entry: hides and disables the scan box, re-enables the
        /// confirm button and the amount box, and restores the prompts, the 确认金额 caption and the
        /// green button colour.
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
            // Green marks the ready button; the waiting states in UI_StarMainPay and UI_StarBarPay
            // use grey at 0.2 opacity.
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Gives press feedback only; the action runs when the button is released.
            enterButton.Opacity = 0.6;
        }
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Code 102 is sent on every release, before the 300 ms filter in enterMouseUp decides
            // whether the click counts.
            sendmainHandler(102, typeName, "", 0, 0, "", "");
            enterMouseUp();
        }
        /// <summary>
        /// Keeps ModifyMoney in the form ￥ followed by the amount and parses the amount into
        /// PayMoney; each assignment to Text raises this handler again, so the rules repeat until
        /// the text stops changing.
        /// </summary>
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            //***************小数点后面只能输入两位数字****************
            if (ModifyMoney.Text.IndexOf(".") != -1)
            {
                // With more than two decimals the last character is dropped: typing 5 into ￥12.34
                // gives ￥12.345, which is cut back to ￥12.34, leaving PayMoney at 12.34.
                if (ModifyMoney.Text.ToString().Split('.')[1].Length > 2)
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
                }
            }
            //***************默认添加￥符号用于方便修改金额****************
            if (ModifyMoney.Text != "")
            {
                if (ModifyMoney.Text.Substring(0, 1) != "￥")//对第一位是否为￥判断，如果不是添加￥,如果是则不做任何修改
                {
                    // A leading point gets a zero so the text still parses: ".5" becomes "￥0.5".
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
                    // Covers a point typed right after the sign: "￥." becomes "￥0.".
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Moves the caret back to the end after a rewrite, so typing continues after the
                // last digit.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // A lone ￥ means no amount; PayMoney then keeps its previous value, and
                // enterMouseUp rejects the empty amount by checking text length instead.
                if (ModifyMoney.Text.Length > 1)
                {
                    // Substring(1) skips the sign; for example "￥0.5" parses to 0.5.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }
        /// <summary>
        /// Filters keys before they reach the box: top-row digits without Shift, keypad digits and
        /// Enter pass, a decimal point passes only while the text has none, and every other key is
        /// marked handled so the box ignores it.
        /// </summary>
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key == Key.Enter))
            {

            }
            else
            {
                // Keypad decimal point, accepted only when the text has no point yet.
                if (e.Key == Key.Decimal && ModifyMoney.Text.IndexOf(".") == -1)
                {

                }
                else
                {
                    // Main-keyboard period, under the same one-point rule, so typing alone never
                    // produces a second point.
                    if (e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1)
                    {

                    }
                    else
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
        /// Double-click only reports code 101 to the host; the label that backPayHome sets ties
        /// double-click to changing the amount.
        /// </summary>
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sendmainHandler(101, typeName);
        }
        /// <summary>
        /// Handles a confirm click. It ignores the click within 300 ms of the last accepted one and
        /// reports completion when the button reads 完成收款. Otherwise it checks the amount and starts
        /// the path for the current PayType.
        /// </summary>
        private void enterMouseUp()
        {
            #region "双击按钮收款"
            // For example, with clicks at 0 ms and 200 ms the second is ignored and TempTime stays
            // at 0, so a third click at 350 ms is accepted.
            if ((DateTime.Now - TempTime).TotalMilliseconds > 300)
            {
                // A length of 1 is the bare ￥ sign, so this is the empty-amount check.
                if (ModifyMoney.Text.Length > 1)
                {
                    // UI_SuccessPay sets this caption, so a click after a success reports code 108
                    // with the order number, the amount, the local trade_no and the gateway trade
                    // number from callbackinfo.
                    if (textBlock.Text == "完成收款")
                    {
                        sendmainHandler(108, typeName, order_sn, PayMoney, 0, trade_no, callbackinfo.trade_no);
                    }
                    else
                    {
                        // Parses the text again instead of reading PayMoney, so a zero amount such
                        // as ￥0.00 is caught here.
                        if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                        {
                            if (PayType == 0)
                            {
                                // QR mode: the UI switches to the waiting state before the worker
                                // starts, and any earlier pay thread is aborted first so only one
                                // collection runs.
                                UI_StarMainPay();
                                if (MainPay_Thread != null)
                                {
                                    MainPay_Thread.Abort();
                                }
                                // The flag picks the server-relayed path or the direct SDK path;
                                // barcode_KeyDown makes the same choice for barcode mode.
                                if (GlovalVariable.Alipay_services)
                                {
                                    MainPay_Thread = new Thread(new ThreadStart(MainPayEvent));
                                }
                                else
                                {
                                    MainPay_Thread = new Thread(new ThreadStart(MainPayEvent_Directly));
                                }

                                // As background threads, pay workers do not keep the process alive
                                // after the window closes.
                                MainPay_Thread.IsBackground = true;
                                MainPay_Thread.Start();
                            }
                            else if (PayType == 1)
                            {
                                // Barcode mode only opens the scan box here; the payment starts
                                // when Enter arrives in barcode_KeyDown.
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
                            // The message travels in the typename argument of the handler.
                            sendmainHandler(104, "付款金额不能为'0'");
                        }
                    }
                }
                else
                {
                    sendmainHandler(104, "付款金额不能为空");
                }
                // Updated only for clicks that pass the 300 ms filter.
                TempTime = DateTime.Now;
            }
            #endregion
        }
        /// <summary>
        /// Shows the success icon and texts and re-enables the button with the 完成收款 caption, which
        /// enterMouseUp checks to report completion.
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
            enterButton.Opacity = 1.0;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        /// <summary>
        /// Restores the entry state after a failed or cancelled payment, with the 一键收款 caption and
        /// the mode toggle enabled again; it does not touch the scan box.
        /// </summary>
        private void BackHome()
        {
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
            Qiehuan.IsEnabled = true;
        }
        /// <summary>
        /// Counts down once per second. Starting from 90, timeout takes 90 ticks to reach 0, and
        /// the 91st tick sets overtime, so the countdown lasts about 91 seconds. It then resets
        /// timeout to 90 and stops itself, and overtime stays set until a monitor method clears it.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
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
        /// <summary>
        /// Picks the receipt type: "alipay_se" when order_sn is the empty string, otherwise
        /// "alipay_hs", which includes a null order_sn.
        /// </summary>
        private string GetPrintType()//获取打印类型
        {
            string result = "";
            if (order_sn == "")
            {
                result = typeName + "_se";
            }
            else
            {
                result = typeName + "_hs";
            }


            return result;
        }
        /// <summary>
        /// Polls the store server every 400 ms with the notify action until the trade is paid,
        /// closed, or cancelled on timeout, and returns the last feedback. It clears overtime and
        /// restarts the countdown before the first poll. After the loop it builds a new trade_no,
        /// so after the call returns, trade_no no longer names the trade that was polled.
        /// </summary>
        private SuperClass.FeedBack<JObject> MonitorPayStatus()
        {
            var feedback = new SuperClass.FeedBack<JObject>();
            // Clears a timeout left over from an earlier run, so the loop does not cancel at once.
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;
            // The timer is a DispatcherTimer, so it is started on the UI thread.
            this.Dispatcher.Invoke(new Action(delegate
            {
                screentimer.Start();    // 启动支付二维码过程计时器
            }));
            // One request object serves every poll; only t_key is refreshed each time.
            var payinfo = new PayInfo();// 获取支付信息
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/notify_services";
            while (true)
            {
                Thread.Sleep(400);
                // On timeout the close call is tried. Success or code 6014 ends the loop. Any
                // other close failure leaves overtime set, so the next pass tries to close again
                // and still queries the status in between.
                if (GlovalVariable.overtime == true)//*********倒计时停止后终止支付并撤销交易方法********
                {
                    var stopPayMonitor_feedback = StopPayMonitor();// 结束支付接口监控
                    // A successful close comes back with status false and code 6005, so callers
                    // treat it as a failed payment and show 交易撤销成功.
                    if (stopPayMonitor_feedback.status == true)//交易撤销成功
                    {
                        feedback.status = false;
                        feedback.code = 6005;
                        feedback.result = stopPayMonitor_feedback.result;
                        feedback.message = "交易撤销成功";
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            sendmainHandler(107, typeName);
                            screentimer.Stop();
                        }));
                        break;//将状态改外取消支付监听状态
                    }
                    else//交易撤销失败
                    {
                        if (stopPayMonitor_feedback.code == 6014)
                        {
                            feedback.status = false;
                            feedback.code = 6014;
                            feedback.result = stopPayMonitor_feedback.result;
                            feedback.message = "不允许撤销交易";
                            GlovalVariable.overtime = false;
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                screentimer.Stop();
                            }));
                            break;//将状态改外取消支付监听状态
                        }
                    }
                }
                // Each request gets a fresh t_key.
                payinfo.t_key = PublicEvevt.GetTKey();
                var serverfeedback = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo),
                    GlovalVariable.process);
                if (serverfeedback.status == true)//交易成功
                {
                    feedback = serverfeedback;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        screentimer.Stop();    // 关闭支付二维码过程计时器
                    }));
                    break;
                }
                else//交易失败处理，有交易关闭和未支付这两种情况
                {
                    // Codes 6005 and 6003 end polling with the server's feedback; any other
                    // failure code keeps the loop running.
                    if (serverfeedback.code == 6005 || serverfeedback.code == 6003)
                    {
                        feedback = serverfeedback;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            screentimer.Stop();    // 关闭支付二维码过程计时器
                        }));
                        break;
                    }
                    else
                    {
                        // Code 6002 sends code 105 once, with the server message in the barcode
                        // argument.
                        if (serverfeedback.code == 6002)////买家正在付款
                        {
                            if (!buymessage)
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                 {
                                     sendmainHandler(105, "买家正在付款", serverfeedback.message);
                                 }));
                                buymessage = true;
                            }
                        }
                    }
                }
            }
            #region "初始化支付参数"
            // Rebuilt after every run, whether the trade was paid, closed or cancelled.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            buymessage = false;
            #endregion
            return feedback;
        }
        /// <summary>
        /// Posts the close action for the current trade_no and amount to the store server and
        /// returns its feedback unchanged.
        /// </summary>
        private SuperClass.FeedBack<JObject> StopPayMonitor()//停止支付接口监控
        {
            var payinfo = new PayInfo();// 获取支付信息
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/close_services";
            payinfo.t_key = PublicEvevt.GetTKey();

            return GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo), GlovalVariable.process);
        }
        /// <summary>
        /// Runs on Transaction_Thread after a success. It fills the shared transaction from
        /// PayMoney, the license and callbackinfo, stores it locally, and then posts it to each
        /// destination. t_key is set just before each post because each destination takes its own
        /// key, matched with the number passed to POSTInterfaceTop.
        /// </summary>
        private void Updaterecord()
        {
            this.transaction.pay_money = PayMoney;
            this.transaction.order_sn = order_sn;
            this.transaction.pay_point = 0;
            this.transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);//支付方式
            // pay_style records the PayType value at the time of upload.
            this.transaction.pay_style = PayType;//支付类型
            //0为待支付，2为支付成功，4为支付失败
            this.transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            this.transaction.company = SuperClass.staticVariable.license.company;
            this.transaction.filale = SuperClass.staticVariable.license.filiale;
            this.transaction.store = SuperClass.staticVariable.license.store;
            this.transaction.cashier = SuperClass.staticVariable.license.cashier;
            this.transaction.store_name = SuperClass.staticVariable.license.store_name;
            this.transaction.store_country = SuperClass.staticVariable.license.store_country;
            this.transaction.store_province = SuperClass.staticVariable.license.store_province;
            this.transaction.store_city = SuperClass.staticVariable.license.store_city;
            this.transaction.store_area = SuperClass.staticVariable.license.store_area;
            this.transaction.store_address = SuperClass.staticVariable.license.store_address;
            this.transaction.store_tel = SuperClass.staticVariable.license.store_tel;
            this.transaction.store_gps_x = SuperClass.staticVariable.license.store_gps_x;
            this.transaction.store_gps_y = SuperClass.staticVariable.license.store_gps_y;
            this.transaction.store_ip = "0:0:0:0";
            this.transaction.sales_user = "0";
            this.transaction.store_manager_user = "0";
            this.transaction.sales_guide_user = "0";
            this.transaction.sales_name = "0";
            this.transaction.sales_url = "0";
            this.transaction.store_manager_name = "0";
            this.transaction.sales_guide_name = "0";
            // Member and trade fields come from the gateway response held in callbackinfo.
            this.transaction.member_id = callbackinfo.member_id;
            this.transaction.member_name = callbackinfo.member_name;
            this.transaction.member_mobile = callbackinfo.member_mobile;
            this.transaction.member_url = "0";
            this.transaction.transaction_id = callbackinfo.trade_no;
            this.transaction.device_info = "0";
            this.transaction.appid = "0";
            this.transaction.mch_id = "1";
            this.transaction.trade_type = "0";
            this.transaction.fee_type = "CNY";
            this.transaction.bank_type = "Alipay";
            this.transaction.time_end = PublicEvevt.GetTimeStamp();
            this.transaction.coupon_total_money = "0";
            this.transaction.coupon_count = "0";
            this.transaction.coupon_id = "0";
            this.transaction.coupon_fee_money = "0";
            // Both trade_no and out_trade_no get the local trade_no as it stands when this thread
            // runs.
            this.transaction.trade_no = trade_no;
            this.transaction.out_trade_no = trade_no;
            this.transaction.action = "transactions/add_transaction_records";

            // The local insert happens before any post.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(this.transaction);
            // Each key is the decrypted T_Key entry at the destination's index, prefixed with that
            // index and an underscore, here 5.
            transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(this.transaction), 5);

            // Only the direct path also posts the record to the store server.
            if (!GlovalVariable.Alipay_services)
            {
                transaction.t_key = PublicEvevt.GetTKey();
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(this.transaction), GlovalVariable.process);
            }
            // For a member card, trade_type becomes "1" and the record goes to the server route
            // found from the card's first four characters, so the card value must be at least four
            // characters long.
            if (GlovalVariable.vip_card != null)
            {
                this.transaction.trade_type = "1";
                transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(this.transaction), 3, 2, GlovalVariable.vip_card);
            }
            // A company id that is null, empty or "0" skips the company upload.
            if (SuperClass.staticVariable.license.company != null && SuperClass.staticVariable.license.company != "" && SuperClass.staticVariable.license.company != "0")
            {
                // Any company upload still running is aborted before a new one starts.
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                }

                Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));

                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
        }
        /// <summary>
        /// Posts the shared record to the company site with trade_type set back to "0" and key 7,
        /// then clears Company_Thread; Updaterecord starts it after all of its own posts.
        /// </summary>
        private void UpdateInfo_Company()
        {
            this.transaction.trade_type = "0";
            transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, JsonConvert.SerializeObject(this.transaction), 7, 5, SuperClass.staticVariable.license.company);
            Company_Thread = null;
        }
        /// <summary>
        /// 主扫收款（使用正扫设备/二维码）
        /// </summary>
        private void MainPayEvent()// 主扫支付
        {
            // Server-relayed QR flow on MainPay_Thread: reports code 103 with the amount, gets a
            // QR string from the server, shows it on the pay code panel, polls with
            // MonitorPayStatus, and on success runs the finish steps; each failure restores the
            // entry UI and reports the message with code 104.
            this.Dispatcher.Invoke(new Action(delegate { sendmainHandler(103, typeName, "0", PayMoney); }));
            var getPayBarcodeFeedback = GetPayBarcode();
            var linkinfo = SuperClass.staticVariable.postlinkinfo;
            if (getPayBarcodeFeedback.status == true)
            {
                // The QR text is read from alipay_trade_precreate_response.qr_code in the server
                // result; the panel call goes through the dispatcher because it touches the UI.
                this.Dispatcher.Invoke(new Action(delegate { GlovalVariable.paycodepanel.OpenBarCode(getPayBarcodeFeedback.result["alipay_trade_precreate_response"]["qr_code"].ToString()); }));
                var monitorFeedback = MonitorPayStatus();
                if (monitorFeedback.status == true)
                {
                    // The query response becomes the new callbackinfo; type and order_sn are added
                    // before it is handed to PrintPay and Updaterecord.
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(monitorFeedback.result["alipay_trade_query_response"].ToString());
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;


                    #region "支付成功"
                    // Success UI and code 106 come first; the upload, the list entry and printing
                    // follow on this worker.
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    #endregion
                    #region"写上传消费信息"
                    // An earlier upload still running is aborted, so Transaction_Thread holds only
                    // the newest.
                    if (Transaction_Thread != null)
                    {
                        Transaction_Thread.Abort();
                    }

                    Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                    Transaction_Thread.IsBackground = true;
                    Transaction_Thread.Start();
                    #endregion
                    #region"实时列表的添加"
                    // Live list entry; on this path it also records the buyer logon id from the
                    // query response.
                    var BuyPay = new BuyMoneyList
                    {
                        out_trade_no = trade_no,
                        transaction_id = callbackinfo.trade_no,
                        typename = typeName,
                        trade_type = true,
                        pay_type = PayType,
                        account = callbackinfo.buyer_logon_id,
                        pay_time = DateTime.Now,
                        money = PayMoney,
                    };
                    // transaction_list is global state appended to from this worker thread.
                    GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                    #endregion
                    #region "打印小票"
                    // When softvison is set, printing is skipped; otherwise the printer is checked
                    // first, and a failed check is reported with code 104 instead of printing.
                    if (!GlovalVariable.softvison)
                    {
                        var checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                sendmainHandler(104, checkprint.message);
                            }));
                        }
                    }
                    #endregion
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, monitorFeedback.message); }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, getPayBarcodeFeedback.message); }));
            }
        }
        /// <summary>
        /// Waiting state for QR collection: the button is greyed and disabled until UI_SuccessPay
        /// or BackHome, the amount box is hidden, and the mode toggle stays locked until BackHome.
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
        /// Asks the store server to create the QR trade for trade_no and PayMoney with the pay
        /// action; MainPayEvent expects the result to contain alipay_trade_precreate_response.
        /// </summary>
        private SuperClass.FeedBack<JObject> GetPayBarcode() // 获取支付二维码
        {
            var payinfo = new PayInfo();// 获取支付二维码串串
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.action = typeName + "/pay_services";
            payinfo.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo), GlovalVariable.process);
        }

        /// <summary>
        /// Enter from the scanner ends the code; UI_SecondBarPay runs first because it copies the
        /// box text into auth_code, which the worker thread then reads.
        /// </summary>
        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                UI_SecondBarPay();
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                }

                // Same path choice as in enterMouseUp.
                if (GlovalVariable.Alipay_services)
                {
                    MainPay_Thread = new Thread(new ThreadStart(BarpayEvent));
                }
                else
                {
                    MainPay_Thread = new Thread(new ThreadStart(BarpayEvent_Directly));
                }

                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }
        /// <summary>
        /// Server-relayed barcode flow: posts the scanned code, finishes at once on gateway code
        /// 10000 with msg Success, polls with MonitorPayStatus on code 10003, and for any other
        /// result restores the entry UI and reports the gateway message.
        /// </summary>
        private void BarpayEvent()
        {
            var feedback = GetBarPay();
            if (feedback.status == true)
            {
                // The pay response section becomes callbackinfo; its trade_no is the gateway
                // number used for the list entry and the upload.
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(feedback.result["alipay_trade_pay_response"].ToString());
                callbackinfo.type = GetPrintType();
                callbackinfo.order_sn = order_sn;
                if (callbackinfo.code == 10000 && callbackinfo.msg == "Success")
                {
                    #region "支付成功"
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    #endregion
                    #region"写上传消费信息"
                    if (Transaction_Thread != null)
                    {
                        Transaction_Thread.Abort();
                    }

                    Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                    Transaction_Thread.IsBackground = true;
                    Transaction_Thread.Start();
                    #endregion

                    #region"实时列表的添加"
                    // Unlike the QR path, this entry records no buyer account.
                    var BuyPay = new BuyMoneyList();
                    BuyPay.out_trade_no = trade_no;
                    BuyPay.transaction_id = callbackinfo.trade_no;
                    BuyPay.typename = typeName;
                    BuyPay.trade_type = true;
                    BuyPay.pay_type = PayType;
                    BuyPay.pay_time = DateTime.Now;
                    BuyPay.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                    #endregion
                    #region "打印小票"
                    if (!GlovalVariable.softvison)
                    {
                        var checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                sendmainHandler(104, checkprint.message);
                            }));
                        }
                    }
                    #endregion

                }
                else
                {
                    if (callbackinfo.code == 10003)
                    {
                        // MonitorPayStatus renews trade_no, so the paid one is kept first.
                        string paid_trade_no = trade_no;
                        var monitorFeedback = MonitorPayStatus();
                        if (monitorFeedback.status == true)
                        {
                            // On success the query response replaces the pay response as
                            // callbackinfo.
                            callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(monitorFeedback.result["alipay_trade_query_response"].ToString());
                            callbackinfo.type = GetPrintType();
                            callbackinfo.order_sn = order_sn;
                            #region "支付成功"
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                UI_SuccessPay();
                                sendmainHandler(106, typeName, order_sn, PayMoney);
                            }));
                            #endregion
                            #region"写上传消费信息"
                            if (Transaction_Thread != null)
                            {
                                Transaction_Thread.Abort();
                            }
                            Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                            Transaction_Thread.IsBackground = true;
                            Transaction_Thread.Start();
                            #endregion
                            #region"实时列表的添加"
                            var BuyPay = new BuyMoneyList();
                            BuyPay.out_trade_no = paid_trade_no;
                            BuyPay.transaction_id = callbackinfo.trade_no;
                            BuyPay.typename = typeName;
                            BuyPay.trade_type = true;
                            BuyPay.pay_type = PayType;
                            BuyPay.pay_time = DateTime.Now;
                            BuyPay.money = PayMoney;
                            GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                            #endregion
                            #region "打印小票"
                            if (!GlovalVariable.softvison)
                            {
                                var checkprint = PublicEvevt.CheckPrinter();
                                if (checkprint.status == true)
                                {
                                    new PrintPay(callbackinfo);
                                }
                                else
                                {
                                    this.Dispatcher.Invoke(new Action(delegate
                                    {
                                        sendmainHandler(104, checkprint.message);
                                    }));
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, monitorFeedback.message); }));
                        }
                    }
                    else
                    {
                        // Any result other than 10003 that is not 10000 with Success ends here
                        // with the gateway msg.
                        this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, callbackinfo.msg); }));
                    }
                }
            }
            else
            {
                // The server call itself failed.
                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, feedback.message); }));
            }

        }
        /// <summary>
        /// Opens the scan box: clears and focuses it so the scanner's keystrokes land there, greys
        /// the button and locks the mode toggle.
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
        /// Hides the scan box, takes its text as auth_code and shows the waiting prompt and
        /// caption.
        /// </summary>
        private void UI_SecondBarPay()
        {
            barcode.Visibility = Visibility.Hidden;
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
            Qiehuan.IsEnabled = false;
        }
        /// <summary>
        /// Posts the barcode action with auth_code, trade_no and PayMoney; BarpayEvent expects
        /// alipay_trade_pay_response in the result.
        /// </summary>
        private SuperClass.FeedBack<JObject> GetBarPay()
        {
            var payinfo = new PayInfo();// 获取条码支付信息
            payinfo.money = PayMoney;
            payinfo.order_sn = order_sn;
            payinfo.out_trade_no = trade_no;
            payinfo.auth_code = auth_code;
            payinfo.action = typeName + "/barpay_services";
            payinfo.t_key = PublicEvevt.GetTKey();
            return GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo), GlovalVariable.process);
        }



        /// <summary>
        /// 直接直连支付宝服务
        /// </summary>
        /// <returns></returns>
        private SuperClass.FeedBack<JObject> MonitorPayStatus_Directly()
        {
            // Direct counterpart of MonitorPayStatus: queries Alipay every 300 ms through the SDK
            // until the trade leaves WAIT_BUYER_PAY or the countdown runs out. It does not rebuild
            // trade_no, and when a cancel fails it shows the message in a box and stops polling,
            // returning status false with no code set.
            var feedback = new SuperClass.FeedBack<JObject>();
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;
            this.Dispatcher.Invoke(new Action(delegate
            {
                screentimer.Start();    // 启动支付二维码过程计时器
            }));

            // One client and one request are built per run and reused for every poll.
            AlipayTradeQueryRequest request = new AlipayTradeQueryRequest();

            Aop.Api.IAopClient client = new Aop.Api.DefaultAopClient(serverUrl, app_Id, merchant_private_key,
                "json", "1.0", signType, alipay_public_key, charset);

            // The query names both the merchant number trade_order and the gateway trade_no from
            // callbackinfo, so callbackinfo must not be null here; a null field is sent as an
            // empty string.
            request.BizContent = JsonConvert.SerializeObject(new
            {
                out_trade_no = trade_order ?? "",
                trade_no = callbackinfo.trade_no ?? ""
            });

            while (true)
            {
                Thread.Sleep(300);
                if (GlovalVariable.overtime == true)//*********倒计时停止后终止支付并撤销交易方法********
                {
                    var stopPayMonitor_feedback = StopPayMonitor_Directly();// 结束支付接口监控
                    if (stopPayMonitor_feedback.status == true)//交易撤销成功
                    {
                        // The cancel reply's code and message are passed on, so callers see 6005
                        // and the cancel text.
                        feedback.status = false;
                        feedback.code = stopPayMonitor_feedback.code;
                        feedback.result = stopPayMonitor_feedback.result;
                        feedback.message = stopPayMonitor_feedback.message;
                        GlovalVariable.overtime = false;
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            sendmainHandler(107, typeName);
                            screentimer.Stop();
                        }));
                        break;//将状态改外取消支付监听状态
                    }
                    else//交易撤销失败
                    {
                        // A failed cancel leaves overtime set and ends the loop with
                        // feedback.status false.
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            MessageBox.Show(stopPayMonitor_feedback.message);
                        }));
                        break;

                    }
                }
                else
                {
                    //调用支付宝查询方法
                    try
                    {
                        AlipayTradeQueryResponse response = client.Execute(request);
                        // Code 10000 only means the query succeeded, and the trade status then
                        // decides; other codes and thrown exceptions are ignored and the poll
                        // repeats.
                        if (response.Code == "10000")
                        {
                            #region"判断用户是否在支付"
                            // WAIT_BUYER_PAY keeps polling and sends code 105 once, with the
                            // buyer's logon id.
                            if (response.TradeStatus == "WAIT_BUYER_PAY")
                            {

                                if (!buymessage)
                                {
                                    this.Dispatcher.Invoke(new Action(delegate
                                    {
                                        sendmainHandler(105, "买家正在付款", response.BuyerLogonId);
                                    }));
                                    buymessage = true;
                                }
                            }
                            else
                            {
                                // Any other trade status ends the loop as a success with code 6001
                                // and the raw response body, which callers read at
                                // alipay_trade_query_response.
                                feedback.status = true;
                                feedback.code = 6001;
                                feedback.message = "交易成功";
                                feedback.result = (JObject)JsonConvert.DeserializeObject(response.Body);
                                break;
                            }
                            #endregion
                        }
                    }
                    catch { }
                }
            }
            #region "初始化支付参数"
            buymessage = false;
            #endregion
            return feedback;
        }

        /// <summary>
        /// Cancels the trade through the SDK using the same trade_order and callbackinfo.trade_no
        /// as the query. A non-error reply counts as success with code 6005, and a non-empty Action
        /// field switches the message to cancelled-with-refund. An error reply gives code 6006 with
        /// the sub message.
        /// </summary>
        private SuperClass.FeedBack<JObject> StopPayMonitor_Directly()//直连支付宝服务结束支付接口监控
        {
            var feedback = new SuperClass.FeedBack<JObject>();

            AlipayTradeCancelRequest request = new AlipayTradeCancelRequest();

            Aop.Api.IAopClient client = new Aop.Api.DefaultAopClient(serverUrl, app_Id, merchant_private_key,
                "json", "1.0", signType, alipay_public_key, charset);

            request.BizContent = JsonConvert.SerializeObject(new
            {
                out_trade_no = trade_order ?? "",
                trade_no = callbackinfo.trade_no ?? ""
            });
            AlipayTradeCancelResponse response = client.Execute(request);
            if (!response.IsError)
            {
                #region"撤销成功"
                // Both branches report success with code 6005; only the message differs.
                if (string.IsNullOrWhiteSpace(response.Action))
                {
                    #region"交易自动撤销，不退款不会产生退款单"
                    feedback.status = true;
                    feedback.code = 6005;
                    feedback.result = (JObject)JsonConvert.DeserializeObject(response.Body);
                    feedback.message = "交易撤销成功";
                    #endregion
                }
                #region"交易产生退款，会有退款单号"
                else
                {
                    feedback.status = true;
                    feedback.code = 6005;
                    feedback.result = (JObject)JsonConvert.DeserializeObject(response.Body);
                    feedback.message = "交易撤销成功,已退款";
                }

                #endregion
                #endregion
            }
            else
            {
                feedback.status = false;
                feedback.code = 6006;
                feedback.result = (JObject)JsonConvert.DeserializeObject(response.Body);
                feedback.message = "支付宝返回错误：" + response.SubMsg;
            }

            return feedback;
        }
        /// <summary>
        /// 直连支付宝服务
        /// </summary>
        private void MainPayEvent_Directly()// 主扫支付
        {
            // Direct QR flow: creates the trade through the SDK, shows the QR, keeps the precreate
            // response as callbackinfo, polls with MonitorPayStatus_Directly, and then runs the
            // same finish steps as MainPayEvent.
            this.Dispatcher.Invoke(new Action(delegate { sendmainHandler(103, typeName, "0", PayMoney); }));
            var getPayBarcodeFeedback = GetPayBarcode_Directly();
            if (getPayBarcodeFeedback.status == true)
            {
                this.Dispatcher.Invoke(new Action(delegate { GlovalVariable.paycodepanel.OpenBarCode(getPayBarcodeFeedback.result["alipay_trade_precreate_response"]["qr_code"].ToString()); }));
                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(getPayBarcodeFeedback.result["alipay_trade_precreate_response"].ToString());// 查询与撤销读取 callbackinfo.trade_no
                var monitorFeedback = MonitorPayStatus_Directly();
                if (monitorFeedback.status == true)
                {
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(monitorFeedback.result["alipay_trade_query_response"].ToString());
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;


                    #region "支付成功"
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    #endregion
                    #region"写上传消费信息"
                    if (Transaction_Thread != null)
                    {
                        Transaction_Thread.Abort();
                    }

                    Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                    Transaction_Thread.IsBackground = true;
                    Transaction_Thread.Start();
                    #endregion
                    #region"实时列表的添加"
                    // Unlike MainPayEvent, this entry records no buyer account.
                    var BuyPay = new BuyMoneyList
                    {
                        out_trade_no = trade_no,
                        transaction_id = callbackinfo.trade_no,
                        typename = typeName,
                        trade_type = true,
                        pay_type = PayType,
                        pay_time = DateTime.Now,
                        money = PayMoney,
                    };
                    GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                    #endregion
                    #region "打印小票"
                    if (!GlovalVariable.softvison)
                    {
                        var checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate
                            {
                                sendmainHandler(104, checkprint.message);
                            }));
                        }
                    }
                    #endregion
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, monitorFeedback.message); }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, getPayBarcodeFeedback.message); }));
            }
        }
        /// <summary>
        /// Calls the precreate API with trade_order, PayMoney as text and the subject. Success
        /// wraps the whole response body with code 6001; an error reply gives code 6016 with the
        /// gateway sub code as message; an exception gives code 6006 with its text. Both failure
        /// cases leave the result null.
        /// </summary>
        private SuperClass.FeedBack<JObject> GetPayBarcode_Directly() // 获取支付二维码
        {
            var feedback = new SuperClass.FeedBack<JObject>();


            AlipayTradePrecreateRequest request = new AlipayTradePrecreateRequest();

            Aop.Api.IAopClient client = new Aop.Api.DefaultAopClient(serverUrl, app_Id, merchant_private_key,
                "json", "1.0", signType, alipay_public_key, charset);

            // total_amount uses decimal.ToString, which keeps the scale, so 12.50m is sent as
            // 12.50 in a culture that uses a point as the decimal separator.
            request.BizContent = JsonConvert.SerializeObject(new
            {
                out_trade_no = trade_order ?? "",
                total_amount = PayMoney.ToString(),
                subject = subject ?? ""
            });
            try
            {
                AlipayTradePrecreateResponse response = client.Execute(request);

                if (!response.IsError)
                {
                    feedback.status = true;
                    feedback.code = 6001;
                    feedback.message = "获取成功";
                    feedback.result = (JObject)JsonConvert.DeserializeObject(response.Body);


                }
                else
                {
                    //错误处理
                    feedback.status = false;
                    feedback.code = 6016;               //  SubCode
                    feedback.message = response.SubCode;//支付宝返回错误代码
                    feedback.result = null;
                }
            }
            catch (Exception ex)
            {
                feedback.status = false;
                feedback.code = 6006;
                feedback.message = "异常：" + ex.Message;

                feedback.result = null;
            }

            return feedback;
        }
        /// <summary>
        /// Direct barcode flow: checks the network first, sends a bar_code pay request with the
        /// scanned auth_code, and finishes at once on 10000 with Success; 10003 with the in-process
        /// message polls with MonitorPayStatus_Directly, which reads the callbackinfo set from the
        /// pay reply.
        /// </summary>
        private void BarpayEvent_Directly()
        {           
            AlipayTradePayRequest request = new AlipayTradePayRequest();

            Aop.Api.IAopClient client = new Aop.Api.DefaultAopClient(serverUrl, app_Id, merchant_private_key,
                "json", "1.0", signType, alipay_public_key, charset);

            request.BizContent = JsonConvert.SerializeObject(new
            {
                out_trade_no = trade_order ?? "",
                scene = "bar_code",
                auth_code = auth_code ?? "",
                subject = subject ?? "",
                total_amount = PayMoney.ToString()
            });

            // Without a network connection nothing is sent, and the entry UI is restored with
            // 网络异常.
            if (GlovalVariable.superclass.SearchNetworkConnections(1))
            {

                AlipayTradePayResponse response = client.Execute(request);
                if (!response.IsError)
                {
                    #region"支付成功"
                    var feedback = (JObject)JsonConvert.DeserializeObject(response.Body);
                    // The pay response section is re-serialized to JSON and read as callbackinfo;
                    // order_sn is not set on it on this path.
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(JsonConvert.SerializeObject(feedback["alipay_trade_pay_response"]));
                    callbackinfo.type = GetPrintType();
                    if (callbackinfo.code == 10000 && callbackinfo.msg == "Success")
                    {
                        #region "支付成功"
                        this.Dispatcher.Invoke(new Action(delegate
                        {
                            UI_SuccessPay();
                            sendmainHandler(106, typeName, order_sn, PayMoney);
                        }));
                        #endregion
                        #region"写上传消费信息"
                        if (Transaction_Thread != null)
                        {
                            Transaction_Thread.Abort();
                        }

                        Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                        Transaction_Thread.IsBackground = true;
                        Transaction_Thread.Start();
                        #endregion

                        #region"实时列表的添加"
                        var BuyPay = new BuyMoneyList();
                        // In the direct barcode flow, the list entry's out_trade_no is the
                        // caller's order number.
                        BuyPay.out_trade_no = order_sn;
                        BuyPay.transaction_id = callbackinfo.trade_no;
                        BuyPay.typename = typeName;
                        BuyPay.trade_type = true;
                        BuyPay.pay_type = PayType;
                        BuyPay.pay_time = DateTime.Now;
                        BuyPay.money = PayMoney;
                        GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                        #endregion
                        #region "打印小票"
                        if (!GlovalVariable.softvison)
                        {
                            var checkprint = PublicEvevt.CheckPrinter();
                            if (checkprint.status == true)
                            {
                                new PrintPay(callbackinfo);
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    sendmainHandler(104, checkprint.message);
                                }));
                            }
                        }
                        #endregion

                    }
                    else
                    {
                        // Only this exact code and message lead to polling.
                        if (callbackinfo.code == 10003 && callbackinfo.msg == "order success pay inprocess")
                        {
                            var monitorFeedback = MonitorPayStatus_Directly();//检测方法，如没支付自动退款
                            if (monitorFeedback.status == true)
                            {
                                var iresponse = (JObject)JsonConvert.DeserializeObject(response.Body);//重新执行返回结果集
                                // callbackinfo is read again from the pay reply parsed before
                                // polling.
                                callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(JsonConvert.SerializeObject(feedback["alipay_trade_pay_response"]));
                                callbackinfo.type = GetPrintType();
                                #region "支付成功"
                                this.Dispatcher.Invoke(new Action(delegate
                                {
                                    UI_SuccessPay();
                                    sendmainHandler(106, typeName, order_sn, PayMoney);
                                }));
                                #endregion
                                #region"写上传消费信息"
                                if (Transaction_Thread != null)
                                {
                                    Transaction_Thread.Abort();
                                }
                                Transaction_Thread = new Thread(new ThreadStart(Updaterecord));

                                Transaction_Thread.IsBackground = true;
                                Transaction_Thread.Start();
                                #endregion
                                #region"实时列表的添加"
                                var BuyPay = new BuyMoneyList();
                                BuyPay.out_trade_no = order_sn;
                                BuyPay.transaction_id = callbackinfo.trade_no;
                                BuyPay.typename = typeName;
                                BuyPay.trade_type = true;
                                BuyPay.pay_type = PayType;
                                BuyPay.pay_time = DateTime.Now;
                                BuyPay.money = PayMoney;
                                GlovalVariable.BuyPay.transaction_list.Add(BuyPay);
                                #endregion
                                #region "打印小票"
                                if (!GlovalVariable.softvison)
                                {
                                    var checkprint = PublicEvevt.CheckPrinter();
                                    if (checkprint.status == true)
                                    {
                                        new PrintPay(callbackinfo);
                                    }
                                    else
                                    {
                                        this.Dispatcher.Invoke(new Action(delegate
                                        {
                                            sendmainHandler(104, checkprint.message);
                                        }));
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                // A failed or cancelled poll restores the entry UI and reports the
                                // monitor's message.
                                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, monitorFeedback.message); }));
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    //支付失败错误处理
                    this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, "支付宝返回错误：" + response.SubMsg); }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, "网络异常"); }));
            }
        }
    }

}
