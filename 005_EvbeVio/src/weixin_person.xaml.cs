/*
 * Confirms an amount for a personal-transfer payment and then records it on the bill and sends it
 * to the servers. The constructor formats the starting amount and builds one trade number, which
 * the page reuses as out_trade_no, transaction_id and trade_no. The text handlers keep the box as
 * "￥" plus at most two decimals and mirror the value into PayMoney. The button works in two steps,
 * with its caption as the state flag: the first press validates and switches to the waiting view,
 * and the second adds a BuyMoneyList entry and starts a background upload. The host receives every
 * event through sendmainHandler, so it must be assigned before any button or double-click event
 * fires.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Threading;
namespace EvbeVio
{
    /// <summary>
    /// Weixin_person.xaml 的交互逻辑
    /// </summary>
    public partial class Weixin_person : Page
    {
        /// <summary>
        /// Callback to the host: the int is an event code, and the code 104 calls put their message
        /// text in the typename slot.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        public SendMainHandler sendmainHandler;
        private Thread MainPay_Thread;
        private Thread Company_Thread;
        private Thread Api_Thread;
        private string trade_no;
        private DateTime TempTime = DateTime.Now;  //点击显示的时间
        /// <summary>
        /// The one-second tick is set up in the constructor, and screenTimer counts timeout down on
        /// each tick.
        /// </summary>
        DispatcherTimer screentimer = new DispatcherTimer();  //倒计时器
        private decimal PayMoney, Pay_Point;
        private bool buymessage;
        private Transaction transaction = new Transaction();
        /// <summary>
        /// Read once from the setup system when the page is created, and passed to the host in the
        /// barcode slot with code 103.
        /// </summary>
        private string paycode = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_code;
        private string typeName = "weixin_person";
        private string payBank = "财富通";
        /// <summary>
        /// Filled on the upload thread by UpdateTransaction and then rewritten by the API and
        /// company threads before each of them serializes it.
        /// </summary>
        private CallbackInfo callbackinfo;
        private string order_sn = "";
        private int timeout = 90;
        private int PayType;//付款方式 1:现金  2:银联卡  3:储值卡  4:团购卷  5:微信  6:支付宝 7:积分  8:优惠券 
        public Weixin_person(decimal money, string order_Sn = "", decimal point = 0)
        {
            InitializeComponent();
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Concatenates a timestamp, a random number from 0 to 999998 and the store code as
            // strings, with no padding, so the length can vary; for example, a random value of 42
            // contributes just "42".
            this.trade_no = PublicEvevt.GetTimeStamp() + (new Random()).Next(0, 999999) + staticVariable.license.store;
            this.order_sn = order_Sn;
            this.Pay_Point = point;
            // screenTimer decrements timeout once per second and raises GlovalVariable.overtime
            // once it drops below 1.
            screentimer.Tick += new EventHandler(screenTimer);  //设置刷新计时器事件
            screentimer.Interval = TimeSpan.FromSeconds(1);  //计时器一秒钟
        }
        //回到付款首页
        public void backPayHome()
        {
            // Puts the page back to the confirm step; setting the caption back to "确认金额" makes the
            // next button press validate again rather than record.
            this.label_Top.Content = "请确认收款金额";
            this.lable_text.Content = "双击修改收款金额";
            this.enterButton.IsEnabled = true;
            this.ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;
            this.enterButton.Visibility = Visibility.Visible;
            this.text_back.Visibility = Visibility.Hidden;
            this.sao_1.IsEnabled = true;
            this.sao_2.IsEnabled = true;
            this.textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        //确认金额按钮事件
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 0.6;
        }
        //确认金额按钮事件
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 1;
            // Code 102 goes to the host on every press, before any validation.
            sendmainHandler(102, typeName);
            // A length of 1 means only the "￥" prefix is left, so there are no digits.
            if (ModifyMoney.Text.Length > 1)
            {
                // UI_StarMainPay sets this caption after the first valid press, so a second press
                // records the payment.
                if (this.textBlock.Text == "完成收款")
                {
                    BuyMoneyList BuyList = new BuyMoneyList();
                    BuyList.out_trade_no = trade_no;
                    BuyList.transaction_id = "";
                    BuyList.typename = typeName;
                    BuyList.trade_type = true;
                    BuyList.pay_type = PayType;
                    BuyList.pay_time = DateTime.Now;
                    BuyList.money = PayMoney;
                    // Adds the payment to the bill's shared list before the host is told (108) and
                    // before the upload starts.
                    GlovalVariable.BuyPay.transaction_list.Add(BuyList);
                    sendmainHandler(108, typeName, order_sn, PayMoney);
                    // A new upload thread first waits for one from an earlier press that is still
                    // running.
                    Thread previousPay_Thread = MainPay_Thread;
                    MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                }
                else
                {
                    // Substring(1) drops the "￥"; for example, "￥0.00" gives 0 and leads to the
                    // 104 message.
                    if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                    {
                        // PayMoney was already set by ModifyMoney_TextChanged, so it matches the
                        // value checked just above.
                        sendmainHandler(103, typeName, paycode, this.PayMoney);
                        this.UI_StarMainPay();
                    }
                    else
                    {
                        this.sendmainHandler(104, "付款金额不能为'0'");
                    }
                }
            }
            else
            {
                this.sendmainHandler(104, "付款金额不能为空");
            }
        }
        //改变收款金额事件
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            //小数点只有两位
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                // Removes one trailing character, for example "￥12.345" becomes "￥12.34"; setting
                // Text raises this handler again, so longer tails are trimmed one pass at a time.
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // Adds the prefix when it is missing, for example "5" becomes "￥5" and ".5"
                // becomes "￥0.5"; the handler then runs again on the new text and takes the
                // prefixed branch.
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
                    // A lone decimal point after the prefix gets a leading zero, so "￥." becomes
                    // "￥0.".
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Rewriting Text moves the caret, so it is put back at the end to keep typing in
                // order.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    // PayMoney is the only stored copy of the amount, for example "￥12.5" gives
                    // 12.5; when only "￥" is left it keeps its last value.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        //改变收款金额事件
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            //限制输入为数字
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Return || (e.Key == Key.Decimal && ModifyMoney.Text.IndexOf(".") == -1) || (e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1))
            {

            }
            else
            {
                // Only digits, Return and a single decimal point get through (Decimal or
                // OemPeriod, and only while the text has no "."); every other key is marked
                // handled.
                e.Handled = true;
            }
        }

        //退出文本框事件
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        //改变收款金额框双击事件
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sendmainHandler(101, typeName);
        }

        /// <summary>
        /// With timeout starting at 90, the flag is set on the 91st tick; the counter is then reset
        /// to 90 and the timer stops.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
            if (this.timeout < 1)
            {
                GlovalVariable.overtime = true;
                this.timeout = 90;
                screentimer.Stop();
            }
            else
            {
                this.timeout--;
            }
        }

        /// <summary>
        /// 获取精确打印小票的方式
        /// </summary>
        /// <returns></returns>
        private string GetPrintType()
        {
            // Adds "_se" when there is no order number and "_hs" otherwise, for example
            // "weixin_person_hs".
            string typeName = "";
            if (order_sn == "")
            {
                typeName = this.typeName + "_se";
            }
            else
            {
                typeName = this.typeName + "_hs";
            }
            return typeName;
        }

        /// <summary>
        /// Runs on MainPay_Thread, so all the sends below are made off the UI thread.
        /// </summary>
        private void UpdateInfo()
        {
            FeedBack<JObject> postResult = UpdateTransaction();
            bool status = postResult.status;
        }

        //上传交易记录
        private FeedBack<JObject> UpdateTransaction()
        {
            // Fills the shared transaction from the page's fields and the store license; fields
            // with no local source are sent as "0".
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
            transaction.member_id = "0";
            transaction.member_name = "0";
            transaction.member_mobile = "0";
            transaction.member_url = "0";
            transaction.transaction_id = trade_no;
            transaction.device_info = "0";
            transaction.appid = "0";
            transaction.mch_id = "0";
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
            transaction.t_key = PublicEvevt.GetTKey();
            // The store POST is made first, on this thread, and its feedback is what this method
            // returns.
            FeedBack<JObject> postResult = GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0, "0");
            // The local insert runs after the store POST, using the same transaction object.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);
            if (Api_Thread != null && Api_Thread.IsAlive)
            {
                Api_Thread.Abort();
            }
            // The API upload runs on its own thread, which reads the same transaction object this
            // method keeps changing below, so the member branch waits for it first.
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                // Runs synchronously on this thread; the server route is chosen by the first four
                // characters of the member card, so vip_card must be at least four characters
                // long.
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company upload happens only when the license has a company other than null,
            // empty or "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (Company_Thread != null && Company_Thread.IsAlive)
                {
                    Company_Thread.Abort();
                }
                Company_Thread = new Thread(UpdateInfo_Company);
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return postResult;
        }

        private void UpdateInfo_Company()
        {
            // Sets trade_type back to "0", because the member-card send may have set it to "1"
            // just before this thread starts.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {
            // Replaces t_key with its own key before serializing, and leaves every other field as
            // it is when this thread reads it.
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5, 0, "0");
        }
        #region
        /// <summary>
        /// Hides the amount box and sets the caption that the button handler reads as "already
        /// confirmed".
        /// </summary>
        private void UI_StarMainPay()
        {
            this.ModifyMoney.Visibility = Visibility.Hidden;
            this.text_back.Visibility = Visibility.Visible;
            this.label_Top.Content = "正在等待付款，请耐心等待...";
            this.lable_text.Content = "如果您的手机没有打开，请终止收款操作";
            this.textBlock.Text = "完成收款";
        }
        #endregion
    }
}
