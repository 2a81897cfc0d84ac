/*
 * Cash payment page: it takes a typed amount, adds a line to the shared purchase list, tells the
 * host through sendmainHandler, and then reports the sale on background threads.
 * enterButton_MouseLeftButtonUp starts MainPay_Thread, which runs UpdateTransaction. That method
 * fills the one shared transaction object, stores it locally and posts it to the store site,
 * waiting for the reply. It then hands the same object to the API thread, to a member-server post
 * when a card is present, and to the company thread. Each of these sets its own t_key and
 * trade_type before serializing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Net.Sockets;
using SuperClass;
using SuperClass.Route;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Alipay.AopSdk;



namespace EvbeVio
{
    /// <summary>
    /// Cash.xaml 的交互逻辑
    /// </summary>
    public partial class Cash : Page
    {
        /// <summary>
        /// The host's only channel back from this page is this callback: a numeric code, the type
        /// name, and optional barcode, money and point values. This page sends codes 101, 102, 104
        /// and 108.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        private System.Threading.Thread MainPay_Thread; //下单线程
        private System.Threading.Thread Company_Thread;
        private System.Threading.Thread Api_Thread;
        /// <summary>
        /// "cash" tags every handler message and selects the pay type and status through
        /// PublicEvevt.GetPay_Type and GetPay_Status.
        /// </summary>
        private string typeName = "cash";
        private string trade_no = "";
        /// <summary>
        /// Kept in step with the text box by ModifyMoney_TextChanged, so it holds the amount
        /// without the "￥" prefix.
        /// </summary>
        private decimal PayMoney = 0;
        private decimal Pay_Point = 0;
        private string payBank = "本店";
        private string order_sn = "";
        private bool buymessage = false;
        private CallbackInfo callbackinfo;
        public SendMainHandler sendmainHandler;
        private int timeout = 90;
        /// <summary>
        /// One instance per page, shared by UpdateTransaction and both worker threads, so whatever
        /// one sets last is what the next serialization sends.
        /// </summary>
        private Transaction transaction = new Transaction();  //订单
        /// <summary>
        /// Written both to the purchase-list entry's pay_type and to the transaction's pay_style.
        /// </summary>
        private int PayType = 8;
        /// <summary>
        /// Setting ModifyMoney.Text runs ModifyMoney_TextChanged, so PayMoney is set here too. For
        /// example, money 12.5 formats as "12.50", becomes "￥12.50", and gives PayMoney 12.50.
        /// </summary>
        public Cash(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // The trade number is a timestamp, then a random number from 0 to 999998, then the
            // store code, all joined as text. It is made once per page, so every post for this
            // sale carries the same number.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
            order_sn = order_Sn;
        }
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        }

        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Sent on every release, before the amount is checked.
            sendmainHandler(102, typeName);
            // Length 1 means only the "￥" prefix is left, so there is no amount.
            if (ModifyMoney.Text.Length > 1)
            {
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    // Records the sale in the shared purchase list before any server is contacted.
                    // It is marked as an incoming trade and has no transaction id.
                    BuyMoneyList m = new BuyMoneyList();
                    m.out_trade_no = trade_no;
                    m.transaction_id = "";
                    m.typename = typeName;
                    m.trade_type = true;
                    m.pay_type = PayType;
                    m.pay_time = DateTime.Now;
                    m.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(m);
                    // The order number goes in the barcode slot and PayMoney in the money slot.
                    sendmainHandler(108, typeName, order_sn, PayMoney);
                    Thread previousPay_Thread = MainPay_Thread;
                    // Server posts run on a background thread so the page stays responsive, and
                    // the page does not wait for them; that thread first waits for an earlier one.
                    MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                }
                else
                {
                    sendmainHandler(104, "付款金额不能为'0'");
                }
            }
            else
            {
                sendmainHandler(104, "付款金额不能为空");
            }
        }
        #region ModifyMoney 文本框事件    
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps at most two decimals by dropping the last typed character. For example,
            // "￥12.345" becomes "￥12.34".
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.ToString().Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            // Setting Text here raises TextChanged again. The second pass finds the prefix already
            // present, so it stops after one extra run.
            if (ModifyMoney.Text != "")
            {
                if (ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    if (ModifyMoney.Text.Substring(0, 1) != ".")
                    {
                        ModifyMoney.Text = "￥" + ModifyMoney.Text;
                    }
                    else
                    {
                        // A leading point becomes "￥0.", so the text after the prefix still parses
                        // as a number.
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
                // Keeps the caret at the end after the text is rewritten.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    // "￥3." parses as 3, so PayMoney follows each keystroke.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }
        /// <summary>
        /// Allows only digit keys, Return, and a single decimal point. Any other key, including a
        /// second point, is marked handled and never reaches the box.
        /// </summary>
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            //屏蔽字母键，屏蔽非数字键，屏蔽千分位
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Return)
            {
                //不做操作，可输入的
            }
            else if ((e.Key == Key.Decimal || e.Key == Key.OemPeriod) && ModifyMoney.Text.IndexOf(".") == -1)
            {
                //允许输入点
            }
            else
            {
                e.Handled = true;
            }
        }
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sendmainHandler(101, typeName);
        }
        #endregion
        /// <summary>
        /// Runs on MainPay_Thread. The status of the store-site reply is read but not acted on.
        /// </summary>
        private void UpdateInfo()
        {
            FeedBack<JObject> fb = UpdateTransaction();
            bool result = fb.status;
        }
        /// <summary>
        /// All member, sales and WeChat fields are set to the placeholder "0", and the currency to
        /// CNY. Only the amount, order, store licence data and trade number carry real values.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction()
        {
            //更新支付方式
            transaction.pay_money = PayMoney; //金额（单位元）
            transaction.order_sn = order_sn;  //订单编号
            transaction.pay_point = Pay_Point;  //威望值
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName); ; //订单类型
            transaction.pay_style = PayType; //交易方式
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName); //支付状态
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
            transaction.store_ip ="0:0:0:0";
            transaction.sales_user = "0"; //销售用户
            transaction.store_manager_user = "0"; //店长
            transaction.sales_guide_user = "0";  //导购员
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            transaction.member_id = "0"; //会员id
            transaction.member_name = "0"; //姓名
            transaction.member_mobile = "0"; //手机号
            transaction.member_url = "0";
            transaction.transaction_id = trade_no; //交易单号
            transaction.device_info = "0"; //微信分配的终端设备号
            transaction.appid = "0"; //微信分配的公众账号ID
            transaction.mch_id = "0"; //微信支付分配的商户号
            transaction.trade_type = "0";  //入账
            transaction.fee_type = "CNY"; //货币
            transaction.bank_type = payBank; //支付工具
            transaction.time_end = PublicEvevt.GetTimeStamp(); //支付完成发起时间
            transaction.coupon_total_money = "0";  //优惠金额 
            transaction.coupon_count = "0"; //优惠券个数
            transaction.coupon_id = "0";    //优惠券代码
            transaction.coupon_fee_money = "0";  //优惠券价格                       
            transaction.trade_no = trade_no; //交易单号
            transaction.out_trade_no = trade_no; //微信订单号
            transaction.action = "order/add_store_transaction_records_services";
            // The local copy is written before t_key is set.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);
            transaction.t_key = PublicEvevt.GetTKey();
            // This is the only post this method waits for, and its reply is the method's result.
            // The API, member and company posts start only after it returns.
            FeedBack<JObject> fb = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0, "0");
            if (Api_Thread != null)
            {
                Api_Thread.Abort();
            }
            // The API thread serializes the same transaction object that the member branch below
            // also changes, so that branch first waits for it.
            Api_Thread = new Thread(new ThreadStart(UpdateInfo_Api));
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            // A member card is present, so the sale is also sent as trade_type "1" with key 3. The
            // server route is looked up from the card's first four characters, so the card must
            // have at least four characters.
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0,4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // Posts to the company site only when the licence has a company other than null, empty
            // or "0".
            if (SuperClass.staticVariable.license.company != null && SuperClass.staticVariable.license.company != "" && SuperClass.staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                }
                Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return fb;
        }
        /// <summary>
        /// Resets trade_type to "0" after the member branch may have set it to "1", then signs the
        /// post with key 7.
        /// </summary>
        private void UpdateInfo_Company()
        {
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, SuperClass.staticVariable.license.company);
        }
        /// <summary>
        /// Signs with key 5 and posts to the API site. trade_type is left as the shared object
        /// holds it at that moment.
        /// </summary>
        private void UpdateInfo_Api()
        {
            transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5, 0, "0");
        }
    }
}
