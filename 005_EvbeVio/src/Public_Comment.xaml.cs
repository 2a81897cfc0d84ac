/*
 * Takes the amount paid by this method from a text box that keeps it as a ￥-prefixed value with at
 * most two decimals, and on confirm adds a BuyMoneyList entry to the shared purchase and reports
 * to the host through sendmainHandler. A background thread then fills the single transaction
 * object from the license settings, posts it as JSON to the store website and writes a local
 * record. It then starts a post to the API website, posts to the member route when a vip card is
 * set, and starts a post to the company website when a company is set. All these sends reuse that
 * one transaction object, each changing only t_key and trade_type before serializing.
 * sendmainHandler starts as null and is called without a check, so the host must assign it before
 * any event here fires.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SuperClass;
using Newtonsoft.Json.Linq;
namespace EvbeVio
{
    /// <summary>
    /// public_comment.xaml 的交互逻辑
    /// </summary>
    public partial class Public_Comment : Page
    {
        /// <summary>
        /// Each field keeps the last worker of its kind, so a new run can abort the previous one
        /// (or, for MainPay_Thread, wait for it) before starting another.
        /// </summary>
        private Thread MainPay_Thread, Company_Thread, Api_Thread;
        private string typeName = "public_comment";
        private string payBank = "本店";
        private string trade_no;
        private string order_sn = "";
        /// <summary>
        /// Set by the TextChanged handler whenever the text after ￥ parses, so it always holds the
        /// last amount shown; the confirm handler records this value.
        /// </summary>
        private decimal PayMoney;
        /// <summary>
        /// Never assigned here, so it is always sent as 0.
        /// </summary>
        private decimal Pay_Point;
        private bool buymessage;
        private int timeout = 90;
        private CallbackInfo callbackinfo;
        private Transaction transaction = new Transaction();
        /// <summary>
        /// Never assigned here, so both the list entry and pay_style always carry 0.
        /// </summary>
        private int PayType;
        /// <summary>
        /// The "N" format adds group separators for the current culture, e.g. 1234.5 shows as
        /// "1,234.50", and the TextChanged handler then turns it into "￥1,234.50" and sets PayMoney
        /// to 1234.50.
        /// </summary>
        public Public_Comment(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Plain concatenation of the timestamp, a random number from 0 to 999998 with no zero
            // padding, and the store code, so its length can vary.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;//后台系统生成的商户订单号会有许多，这个号码无所谓
            order_sn = order_Sn;
        }

        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        }

        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Sent before any check, so the host hears of the press even when the amount is then
            // rejected.
            sendmainHandler(102, typeName);
            // Length above 1 means something follows the ￥ sign; an empty box or a bare "￥" gets
            // the empty-amount message.
            if (ModifyMoney.Text.Length > 1)
            {
                // Substring(1) drops the ￥, e.g. "￥0.00" parses to 0 and is rejected while
                // "￥12.50" goes on.
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    GlovalVariable.BuyPay.transaction_list.Add(new BuyMoneyList()
                    {
                        out_trade_no = trade_no,
                        transaction_id = "",
                        typename = typeName,
                        trade_type = true,
                        pay_type = PayType,
                        pay_time = DateTime.Now,
                        money = PayMoney,
                    });
                    sendmainHandler(108, typeName, order_sn, PayMoney);
                    // Waits for any earlier upload worker so only one runs at a time.
                    Thread previousPay_Thread = MainPay_Thread;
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

        /// <summary>
        /// Worker entry point; runs the whole upload chain off the UI thread.
        /// </summary>
        private void UpdateInfo()
        {
            bool StatusId = UpdateTransaction().status;
        }
        /// <summary>
        /// Returns only the store server's reply; the API, member and company posts run after it
        /// and their results are not passed back.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction()
        {
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            // Both pay_type and pay_status are looked up from typeName, while pay_style comes from
            // PayType.
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;
            transaction.pay_status = PublicEvevt.GetPay_Status(typeName);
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
            transaction.member_id = "0";
            transaction.member_name = "0";
            transaction.member_mobile = "0";
            transaction.member_url = "0";
            // The same trade_no goes into transaction_id, trade_no and out_trade_no, matching the
            // out_trade_no of the purchase list entry.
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
            // The key from GetTKey is used only for the store post; each later send overwrites
            // t_key with its own key.
            transaction.t_key = PublicEvevt.GetTKey();
            //事务服务器
            FeedBack<JObject> r = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), GlovalVariable.process);
            //本地交易流水
            GlovalVariable.superclass.InsertTransctionBase((cashier_transaction_records)transaction, null);

            // This worker serializes the same transaction object, so later sends set every field
            // they need again just before their own post.
            if (Api_Thread != null)
            {
                Api_Thread.Abort();
            }
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();

            //如果有会员号
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                // The member post runs on this thread; its route comes from the first four
                // characters of vip_card, so a shorter card value makes Substring throw.
                transaction.trade_type = "1";
                // The number in each prefix, 3 here and 5 and 7 below, is the T_Key index whose
                // decrypted value follows it.
                transaction.t_key = "3_" + (new superClass()).AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }

            // Skipped when company is null, empty or "0".
            if (SuperClass.staticVariable.license.company != null && SuperClass.staticVariable.license.company != "" && SuperClass.staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                }
                Company_Thread = new Thread(UpdateInfo_Company);
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return r;
        }
        private void UpdateInfo_Company()
        {
            // Resets trade_type because the member post may already have set it to "1" on the
            // shared object.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + (new superClass()).AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 7, 5, SuperClass.staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {
            // trade_type is not set here, so this post carries whatever value the shared object
            // holds when it is serialized.
            transaction.t_key = "5_" + (new superClass()).AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, Newtonsoft.Json.JsonConvert.SerializeObject(transaction), 5, 0);
        }
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // With more than two digits after the point the last character is dropped, e.g.
            // "￥1.234" becomes "￥1.23"; setting Text runs this handler again on the shorter text.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.ToString().Split('.')[1].Length > 2)//只保留两位小数
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // Adds the ￥ sign to text typed into an empty box, e.g. "5" becomes "￥5" and "."
                // becomes "￥0.".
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
                    // Covers a point typed straight after the sign, turning "￥." into "￥0.".
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                //光标位置调整
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // The caret is moved to the end because rewriting Text moves it; an empty box or a
                // bare "￥" leaves PayMoney at its last value.
                if (ModifyMoney.Text.Length > 1)
                {
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks every key except digits on both rows, Enter, and a point while the text has
            // none, so at most one point can be typed.
            if((Key.NumPad0 <= e.Key && e.Key <= Key.NumPad9) || (Key.D0 <= e.Key && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0))
            {
                //数字不处理
            }
            else if(Key.Enter == e.Key)
            {
                //回车不处理
            }
            else if(Key.Decimal == e.Key && ModifyMoney.Text.IndexOf(".") == -1 )
            {
                //数字键盘上的“.”不处理
            }
            else if(Key.OemPeriod == e.Key && ModifyMoney.Text.IndexOf(".") == -1)
            {
                //键盘上的“.”不处理
            }
            else
            {
                e.Handled = true;
            }
        }

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            if(ModifyMoney.Text == "" || ModifyMoney.Text == "￥0" || ModifyMoney.Text == "￥0.")
            {
            }
        }

        /// <summary>
        /// Reports code 101 with typeName to the host.
        /// </summary>
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            sendmainHandler(101, typeName);
        }

        /// <summary>
        /// Handlers here pass typeName in the typename slot, except code 104, which carries the
        /// message text there; only code 108 also passes order_sn and the amount.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        public SendMainHandler sendmainHandler = null;//声明一个委托出来
    }
}
