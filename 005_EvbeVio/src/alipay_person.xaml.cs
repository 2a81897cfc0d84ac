/*
 * Runs a two-step mobile-wallet checkout. The amount box keeps a currency-prefixed value and
 * mirrors it into PayMoney. The first press of the button grid asks the host window to start
 * listening and switches the page to its waiting state, and the second press records the sale.
 * Every notice to the host goes through the sendmainHandler delegate as a numeric code, so the
 * host must assign it before the page takes input. Recording runs on a background thread that
 * fills the shared transaction object, posts it to the store server and saves it locally, then
 * sends it on to the platform, member and company servers.
 */
using SuperClass.Route;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WxPayApi;

namespace EvbeVio
{
    public partial class Alipay_person : Page
    {
        private DateTime TempTime = DateTime.Now;
        //定义DispatcherTimer
        DispatcherTimer screentimer = new DispatcherTimer();
        Thread MainPay_Thread;
        Thread Company_Thread;
        private Thread Api_Thread;


        /// <summary>
        /// Seconds left in the wait countdown; screenTimer lowers it once per tick and restores it
        /// to 90 when it runs out.
        /// </summary>
        private int timeout = 90;
        private int PayType;
        private decimal PayMoney, Pay_Point;
        /// <summary>
        /// Built once per page and used as both out_trade_no and transaction_id of the recorded
        /// sale.
        /// </summary>
        private string trade_no;
        private string order_sn="";
        /// <summary>
        /// One object is shared by the recording thread and the sender threads; each sender
        /// rewrites trade_type and t_key on it just before serializing, so each JSON body carries
        /// whatever values are set at that moment.
        /// </summary>
        private Transaction transaction = new Transaction();
        private string paycode = SuperClass.SetupSystem.setupSystem.setupsystem.alipay_code;
        private string typeName = "alipay_person";
        private string payBank = "支付宝";
        public SendMainHandler sendmainHandler;

        /// <summary>
        /// The first int picks the action the host takes; for code 104 the typename slot carries
        /// the message text instead of a type name.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0m, decimal point = 0m, string out_trade_no = "", string transaction_id = "");

        public Alipay_person(decimal money, string order_Sn="", decimal point=0)
        {
            InitializeComponent(); 
            // Setting Text here already fires ModifyMoney_TextChanged, which adds the currency
            // prefix and sets PayMoney; for example 12.5 becomes "12.50", then "￥12.50" with
            // PayMoney 12.50.
            this.ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();//文本框获取焦点
                                //生成流水号
            trade_no = PublicEvevt.GetTimeStamp().ToString() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            order_sn = order_Sn;
            Pay_Point = point;
            #region 计时器模块
            // The timer is only wired here; screenTimer counts down once the timer is started.
            screentimer.Tick += new EventHandler(screenTimer);
            screentimer.Interval = new TimeSpan(0, 0, 0, 1);//间隔1秒
            #endregion
        }

 
        /// <summary>
        /// Dims the button while pressed; the release handler restores full opacity.
        /// </summary>
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        } 


        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Code 102 goes out on every release, before the amount is checked.
            sendmainHandler(102, typeName);
            // A length above 1 means something follows the currency prefix; a box holding only the
            // prefix counts as empty.
            if (ModifyMoney.Text.Length > 1)
            {
                // The button text marks the step: UI_StarMainPay sets this label, so this branch
                // runs only on a press after the waiting state has begun.
                if (textBlock.Text == "完成收款")
                {
                    BuyMoneyList list = new BuyMoneyList();
                    list.out_trade_no = trade_no;
                    list.transaction_id = "";
                    list.typename = typeName;
                    list.trade_type = true;
                    list.pay_type = PayType;
                    list.pay_time = DateTime.Now;
                    list.money = PayMoney;
                    // The sale is added to the shared purchase list before the host is told to
                    // close the window and before background recording starts.
                    GlovalVariable.BuyPay.transaction_list.Add(list);
                    //主界面-关闭付款窗口按钮
                    sendmainHandler(108, typeName, order_sn, PayMoney, 0, "", "");
                    // A new recording thread first waits for any earlier one to finish, so a
                    // repeated press records each sale in turn.
                    Thread previousPay_Thread = MainPay_Thread;
                    MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); this.UpdateInfo(); });
                    MainPay_Thread.IsBackground = true; MainPay_Thread.Start();
                }
                else
                {
                    // Substring(1) drops the prefix; for "￥0.00" the value is 0, so the host gets
                    // a 104 message instead of the listening request.
                    if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                    {
                        //开启监听
                        sendmainHandler(103, typeName, paycode, PayMoney, 0, "", "");
                        //执行按钮转换动画
                        UI_StarMainPay();
                    }
                    else { sendmainHandler(104, "付款金额不能为'0'", "", 0, 0, "", ""); }
                }
            }
            else
            { //提示付款金额不能为空
                sendmainHandler(104, "付款金额不能为空", "", 0, 0, "", "");
            }
        }
        //实时监听
        #region 付款金额录入
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Trims a third decimal digit, so "￥12.345" becomes "￥12.34"; the assignment re-enters
            // this handler, which then finds two digits and leaves the text alone.
            if (ModifyMoney.Text.IndexOf(".") != -1)
            {
                if (ModifyMoney.Text.ToString().Split('.')[1].Length > 2)
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
                }
            }

            if (!string.IsNullOrEmpty(ModifyMoney.Text))
            {
                // Adds the prefix to the first typed character, so "5" becomes "￥5" and a leading
                // "." becomes "￥0."; the re-entered handler then sees the prefix and skips this
                // branch.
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
                    // Covers a "." typed right after a lone prefix, giving the same "￥0." form.
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Rewriting Text moves the caret to the start, so it is put back at the end for
                // the next keystroke to append.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // PayMoney follows the box on every change; "￥0." converts to 0.
                if (ModifyMoney.Text.Length > 1) PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
            }
        }

        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Digits, keypad digits and Return always pass, while the decimal and period keys pass
            // only while the text has no point yet; every other key is marked handled so the box
            // ignores it.
            if (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0 || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Return || e.Key == Key.Decimal && ModifyMoney.Text.IndexOf(".") == -1 || e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1)
            {
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ModifyMoney.Text != "" && ModifyMoney.Text != "￥0" && ModifyMoney.Text != "￥0.")
            {
            }
        }

        /// <summary>
        /// Code 101 asks the host for the on-screen number pad.
        /// </summary>
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //用于弹出数字键盘
            sendmainHandler(101, typeName);
        }

        private void screenTimer(object sender, EventArgs e)
        {
            // Reaching zero sets the global overtime flag, resets the counter to 90 and stops the
            // timer, so a restarted wait begins a full count.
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
        ////////////////// 检测交易流水结果 /////////////////////
        private void UpdateInfo()
        {
            // The result is only tested here; all recording and sending happens inside
            // UpdateTransaction.
            if (UpdateTransaction().status)
            {
            }
        }
        private SuperClass.FeedBack<Newtonsoft.Json.Linq.JObject> UpdateTransaction()
        {
            // Fields come from this page's amount, order and points, then from the license data
            // for company and store; the staff and member fields are filled with "0".
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
            //用戶基本信息
            transaction.company = SuperClass.staticVariable.license.company;
            transaction.filale = SuperClass.staticVariable.license.filiale;
            transaction.store = SuperClass.staticVariable.license.store;
            transaction.cashier = SuperClass.staticVariable.license.cashier;
            //门店信息
            transaction.store_name = SuperClass.staticVariable.license.store_name;
            transaction.store_country = SuperClass.staticVariable.license.store_country;
            transaction.store_province = SuperClass.staticVariable.license.store_province;
            transaction.store_city = SuperClass.staticVariable.license.store_city;
            transaction.store_area = SuperClass.staticVariable.license.store_area;
            transaction.store_address = SuperClass.staticVariable.license.store_address;
            transaction.store_tel = SuperClass.staticVariable.license.store_tel;
            transaction.store_gps_x = SuperClass.staticVariable.license.store_gps_x;
            transaction.store_gps_y = SuperClass.staticVariable.license.store_gps_y;
            //店务人员信息Operational information
            transaction.store_ip = "0:0:0:0";
            transaction.sales_user = "0";
            transaction.store_manager_user = "0";
            transaction.sales_guide_user = "0";
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            //会员信息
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
            transaction.out_trade_no = trade_no;
            transaction.action = "order/add_store_transaction_records_services";
            transaction.t_key = PublicEvevt.GetTKey();
            //存入本地数据库
            var backs = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), GlovalVariable.process);
            //插入单据
            GlovalVariable.superclass.InsertTransctionBase((cashier_transaction_records)transaction);
            // The platform send runs on its own background thread, aborting any earlier one
            // started by this page.
            if (Api_Thread != null) { this.Api_Thread.Abort(); }
            Api_Thread = new Thread(new ThreadStart(this.UpdateInfo_Api));
            Api_Thread.IsBackground = true; Api_Thread.Start();
            // When a member card is set, its first four characters pick the server route, and the
            // record goes there with trade_type "1" on this thread.
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            //通知公司
            if (SuperClass.staticVariable.license.company != null && SuperClass.staticVariable.license.company != "" && SuperClass.staticVariable.license.company != "0")
            {
                if(Company_Thread!=null) { this.Company_Thread.Abort(); }
                Company_Thread = new Thread(new ThreadStart(this.UpdateInfo_Company));
                Company_Thread.IsBackground = true; Company_Thread.Start();
            }
            return backs;
        }
        /// <summary>
        /// 单据发送公司
        /// </summary>
        private void UpdateInfo_Company()
        {
            // Resets trade_type to "0", since the member branch may have set it to "1" on the same
            // object.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 7, 5, SuperClass.staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {
            #region 订单数据发往平台API方法;
            //单据发往平台
            transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 5);
            #endregion
        }

        ///////////////////////生活号动作/////////////////////
        //按钮变换动画执行
        private void UI_StarMainPay()
        {
            //数字键盘
            ModifyMoney.Visibility = System.Windows.Visibility.Hidden;
            //返回键盘
            text_back.Visibility = System.Windows.Visibility.Visible;
            //等待付款界面
            label_Top.Content = "正在等待付款，请耐心等待...";
            lable_text.Content = "如果您的手机没有打开，请终止收款操作";
            // enterButton_MouseLeftButtonUp compares against this exact text, so changing it in
            // only one place stops the recording branch from running.
            textBlock.Text = "完成收款";
        }
    }
}
