/*
 * Takes a payment amount typed at the till, adds it to the shared purchase list, and reports it in
 * the background to several servers. The text box keeps a currency-prefixed amount with at most
 * two decimals and mirrors its value into PayMoney. The confirm button checks the amount, notifies
 * the host through sendmainHandler and starts UpdateInfo on a thread. UpdateTransaction fills the
 * shared transaction object from the licence, posts it to the store website and saves it locally.
 * It then sends it to the API, member and company servers, re-stamping t_key and trade_type on
 * that same object before each post.
 */
using DPUruNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace EvbeVio
{
    public class EntityCardReader
    {

    }

    /// <summary>
    /// Ele_me.xaml 的交互逻辑
    /// </summary>
    public partial class Ele_me : Page
    {
        /// <summary>
        /// Callback to the hosting screen; the int code selects the action, and with code 104 the
        /// second argument carries a message text rather than a type name.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        string typeName = "ele";
        Thread MainPay_Thread;
        Thread Company_Thread;     //公司服务器
        Thread Api_Thread;        //分平台服务器
        string trade_no;
        decimal PayMoney;
        decimal Pay_Point;
        string payBank = "本店";    //付款账户
        string order_sn = "";
        bool buymessage;

        int timeout = 90;

        //缓存对象
        CallbackInfo callbackinfo;
        Transaction transaction = new Transaction();
        int PayType;

        public SendMainHandler sendmainHandler;

        public Ele_me(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            // Setting Text raises TextChanged, which adds the currency prefix and loads PayMoney
            // from the formatted amount.
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Concatenates a timestamp, a random number from 0 to 999998 and the store id as
            // strings; the result serves as trade_no, transaction_id and out_trade_no in every
            // post of this payment.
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
            // Code 102 is sent on every click, before the amount is checked.
            sendmainHandler(102, typeName);
            // A length above 1 means something follows the currency sign; Substring(1) drops that
            // sign, so "￥12.50" is checked as 12.50.
            if (ModifyMoney.Text.Length > 1)
            {
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    BuyMoneyList comfrim_model = new BuyMoneyList();
                    comfrim_model.out_trade_no = trade_no;
                    comfrim_model.transaction_id = "";
                    comfrim_model.typename = typeName;
                    comfrim_model.trade_type = true;
                    comfrim_model.pay_type = PayType;
                    comfrim_model.pay_time = DateTime.Now;
                    // Uses PayMoney, kept in step with the text box by ModifyMoney_TextChanged,
                    // rather than parsing the text again.
                    comfrim_model.money = PayMoney;
                    GlovalVariable.BuyPay.transaction_list.Add(comfrim_model);
                    sendmainHandler(108, typeName, order_sn, PayMoney);
                    // Waits for an earlier report that is still running before starting a new one,
                    // so at most one UpdateInfo thread per page runs at a time.
                    Thread previousPay_Thread = MainPay_Thread;
                    MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                }
                else
                {
                    sendmainHandler(104, "付款金额不能为\'0\'");
                }
            }
            else
            {
                sendmainHandler(104, "付款金额不能为空");
            }
        }

        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Drops the last typed character when it would make a third decimal: "￥1.234" becomes
            // "￥1.23"; the assignment raises TextChanged again, which then finds nothing to trim.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // Restores the currency prefix; a leading point also gets a zero, so ".5" becomes
                // "￥0.5".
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
                else if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                {
                    // A lone point after the prefix becomes "￥0." so the amount starts with a
                    // digit.
                    ModifyMoney.Text = "￥0.";
                }
                // Moves the caret to the end because rewriting Text resets it.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Lets through digits from the main row and the number pad, Return, and a decimal
            // point only while the text has none; every other key is marked handled and swallowed.
            if ((e.Key < Key.D0 || e.Key > Key.D9 || (Keyboard.Modifiers & ModifierKeys.Shift) != 0) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Return
               && (e.Key != Key.Decimal || ModifyMoney.Text.IndexOf(".")!=-1) && (e.Key != Key.OemPeriod || ModifyMoney.Text.IndexOf(".")!=-1))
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

        private void UpdateInfo()
        {
            var FeedBackifo = UpdateTransaction();
            var totals = FeedBackifo.status;
        }

        /// <summary>
        /// 添加交易记录
        /// </summary>
        SuperClass.FeedBack<JObject> UpdateTransaction()
        {
            // Copies the payment into the shared transaction; store and location fields come from
            // the licence, while the sales, member and device fields are sent as "0".
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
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
            // The same trade_no fills transaction_id, trade_no and out_trade_no, linking every
            // server record to the entry added in the confirm handler.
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
            transaction.action = "order/add_store_transaction_records_services";
            transaction.t_key = PublicEvevt.GetTKey();
            //平台服务器添加交易记录（眼镜）
            FeedBack<JObject> FeedBackifo = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);

            // The local insert runs only after the store post call has returned.
            cashier_transaction_records cashier_data = (cashier_transaction_records)transaction;
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(cashier_data);
            //仓库平台添加交易记录（钱包）

            if (Api_Thread != null)
            {
                Api_Thread.Abort();
            }
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();

            // The member post runs synchronously when a card is set, after the API thread has
            // finished; its server is looked up from the card's first four characters, and
            // trade_type becomes "1" on the shared object.
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company report starts only when the licence names a company that is not null,
            // empty or "0".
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

            return FeedBackifo;
        }

        void UpdateInfo_Company()
        {
            // Resets trade_type to "0" because the member post may have set it to "1" on the same
            // object.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, SuperClass.staticVariable.license.company);
        }

        void UpdateInfo_Api()
        {
            // Each t_key is an index prefix joined to the decrypted T_Key entry at that index: 5
            // here, 3 for the member post, 7 for the company post.
            transaction.t_key = "5_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
        }
    }
}
