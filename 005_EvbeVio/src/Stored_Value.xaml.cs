/*
 * Lets a cashier charge an amount to a stored-value card and then distribute the resulting
 * transaction record. The ModifyMoney text box always shows a "￥"-prefixed amount, and its change
 * handler keeps PayMoney in step with it. The confirm button charges the card through sensencard,
 * adds a BuyMoneyList entry, reports progress to the host through sendmainHandler, and hands the
 * upload work to a background thread. That thread fills the shared transaction object, saves it
 * locally, and posts it to the store server. It then posts to the API, the member route and the
 * company server, the API and company posts each on their own thread.
 */
namespace EvbeVio
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using SuperClass;
    using SuperClass.Route;
    
    /// <summary>
    /// Stored_Value.xaml 的交互逻辑
    /// </summary>
    public partial class Stored_Value : System.Windows.Controls.Page
    {
        /// <summary>
        /// Callback signature for the host page: an integer code plus optional type name, barcode,
        /// amounts and trade ids.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0m, decimal point = 0m, string out_trade_no = "", string transaction_id = "");

        /// <summary>
        /// Invoked without a null check by the confirm and double-click handlers, so the host must
        /// assign it before the page takes input.
        /// </summary>
        public Stored_Value.SendMainHandler sendmainHandler;

        private string typeName = "storedvalue";

        private string payBank = "本店";

        private string order_sn = "";

        private int timeout = 90;

        /// <summary>
        /// One record reused for every upload target; each target overwrites t_key (and sometimes
        /// trade_type) before serializing it.
        /// </summary>
        private Transaction transaction = new Transaction();

        private string Card_no;

        private decimal Card_money;

        /// <summary>
        /// Built once per page, so every confirmation and every upload from this page carries the
        /// same number.
        /// </summary>
        private string trade_no;

        private int PayType = 7;

        private Thread MainPay_Thread;

        private Thread Company_Thread;

        private Thread Api_Thread;

        /// <summary>
        /// Amount in yuan, parsed from ModifyMoney's text after the "￥" prefix.
        /// </summary>
        private decimal PayMoney;

        /// <summary>
        /// Never assigned in this page, so transaction.pay_point is always sent as zero.
        /// </summary>
        private decimal Pay_Point;

        private string msg = "";

        private bool buymessage;

        private CallbackInfo callbackinfo;

        public Stored_Value(decimal money, string card_no, decimal card_money, string order_Sn = "")
        {
            this.InitializeComponent();
            // Setting Text here fires ModifyMoney_TextChanged, which adds the "￥" prefix and sets
            // PayMoney; for example 25 becomes "25.00", then "￥25.00", and PayMoney becomes 25.00.
            this.ModifyMoney.Text = money.ToString("N");
            this.ModifyMoney.Focus();
            // Timestamp, a random number from 0 to 999998 and the store id are concatenated with
            // no separator.
            this.trade_no = string.Concat(new object[]
            {
                PublicEvevt.GetTimeStamp(),
                new Random().Next(0, 999999),
                staticVariable.license.store
            });
            this.order_sn = order_Sn;
            this.Card_no = card_no;
            this.Card_money = card_money;
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void enterButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 0.6;
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void enterButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 1;
            // Code 102 is sent on every release, before any validation.
            this.sendmainHandler(102, this.typeName, "", decimal.Zero, decimal.Zero, "", "");
            // A length of 1 means only "￥" is present, which counts as an empty amount.
            if (this.ModifyMoney.Text.Length > 1)
            {
                // The text check skips the prefix, but the charge below uses PayMoney, which
                // TextChanged keeps equal to this value.
                if (Convert.ToDecimal(this.ModifyMoney.Text.Substring(1)) > decimal.Zero)
                {
                    // Charge takes the amount in hundredths, for example 12.34 becomes 1234. The
                    // point deduction that follows casts PayMoney straight to uint, so 12.34
                    // removes 12 points. Only Charge's result decides success; any message from
                    // RePoint overwrites msg but is not shown.
                    if (sensencard.Charge((uint)(this.PayMoney * 100m), out this.msg))
                    {
                        //扣积分
                        sensencard.RePoint((uint)this.PayMoney, out this.msg);

                        this.sendmainHandler(104, "扣款成功", "", decimal.Zero, decimal.Zero, "", "");
                        // Entry appended to GlovalVariable.BuyPay.transaction_list, keyed by this
                        // page's trade_no, with an empty transaction_id.
                        BuyMoneyList item = default(BuyMoneyList);
                        item.out_trade_no = this.trade_no;
                        item.transaction_id = "";
                        item.typename = this.typeName;
                        item.trade_type = true;
                        item.pay_type = this.PayType;
                        item.pay_time = DateTime.Now;
                        item.money = this.PayMoney;
                        GlovalVariable.BuyPay.transaction_list.Add(item);
                        // Code 108 passes the order number and charged amount to the host after
                        // the local list is updated.
                        this.sendmainHandler(108, this.typeName, this.order_sn, this.PayMoney, decimal.Zero, "", "");
                        Thread previousPay_Thread = this.MainPay_Thread;
                        // Uploads run on a background thread so the UI stays responsive; a
                        // previous upload thread from this page is waited for first.
                        this.MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); this.UpdateInfo(); });
                        this.MainPay_Thread.IsBackground = true;
                        this.MainPay_Thread.Start();
                    }
                    else
                    {
                        // Failure text produced by Charge is forwarded with code 104.
                        this.sendmainHandler(104, this.msg, "", decimal.Zero, decimal.Zero, "", "");
                    }
                }
                else
                {
                    this.sendmainHandler(104, "付款金额不能为'0'", "", decimal.Zero, decimal.Zero, "", "");
                }
            }
            else
            {
                this.sendmainHandler(104, "付款金额不能为空", "", decimal.Zero, decimal.Zero, "", "");
            }
        }

        private void ModifyMoney_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Keeps at most two decimal places by dropping the last typed character. For example
            // "￥1.234" becomes "￥1.23"; assigning Text re-enters this handler.
            if (this.ModifyMoney.Text.IndexOf(".") != -1 && this.ModifyMoney.Text.ToString().Split(new char[]
			{
				'.'
			})[1].Length > 2)
            {
                this.ModifyMoney.Text = this.ModifyMoney.Text.Substring(0, this.ModifyMoney.Text.Length - 1);
            }
            if (this.ModifyMoney.Text != "")
            {
                // Adds the currency prefix to the first character typed, and adds a leading zero
                // when that character is a dot: "." becomes "￥0.".
                if (this.ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    if (this.ModifyMoney.Text.Substring(0, 1) != ".")
                    {
                        this.ModifyMoney.Text = "￥" + this.ModifyMoney.Text;
                    }
                    else
                    {
                        this.ModifyMoney.Text = "￥0" + this.ModifyMoney.Text;
                    }
                }
                else
                {
                    // Handles a dot typed after the prefix alone: "￥." becomes "￥0.".
                    if (this.ModifyMoney.Text.Length == 2 && this.ModifyMoney.Text == "￥.")
                    {
                        this.ModifyMoney.Text = "￥0.";
                    }
                }
                // Rewriting Text moves the caret, so it is put back at the end to keep typing in
                // order.
                this.ModifyMoney.SelectionStart = this.ModifyMoney.Text.Length;
                if (this.ModifyMoney.Text.Length > 1)
                {
                    // When the text shrinks to "￥" or empty, PayMoney keeps its last value.
                    this.PayMoney = Convert.ToDecimal(this.ModifyMoney.Text.Substring(1));
                }
            }
        }

        private void ModifyMoney_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Blocks every key except top-row digits, numpad digits and Enter. A decimal or period
            // key is allowed only while the text has no "." yet, so only one point can be entered.
            if ((e.Key < System.Windows.Input.Key.D0 || e.Key > System.Windows.Input.Key.D9 || (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) && (e.Key < System.Windows.Input.Key.NumPad0 || e.Key > System.Windows.Input.Key.NumPad9) && e.Key != System.Windows.Input.Key.Return && (e.Key != System.Windows.Input.Key.Decimal || this.ModifyMoney.Text.IndexOf(".") != -1) && (e.Key != System.Windows.Input.Key.OemPeriod || this.ModifyMoney.Text.IndexOf(".") != -1))
            {
                e.Handled = true;
            }
        }

        private void ModifyMoney_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void ModifyMoney_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double-clicking the amount sends code 101 with the type name to the host.
            this.sendmainHandler(101, this.typeName, "", decimal.Zero, decimal.Zero, "", "");
        }

        private void pay_pay_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.cardNo.Content = "卡号：" + this.Card_no;
            // Card_money is held in hundredths and shown in yuan, for example 1234 becomes 12.34.
            this.moneyNow.Content = "余额: " + ((double)this.Card_money/100).ToString();
        }

        private void UpdateInfo()
        {
            // Thread entry point that discards UpdateTransaction's feedback.
            this.UpdateTransaction();
        }

        //write to base and post to store, api, member and company servers
        private SuperClass.FeedBack<JObject> UpdateTransaction()
        {
            // The amount and order come from this page; the company, store and cashier details
            // come from staticVariable.license. Fields this page has no data for are filled with
            // "0".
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
            this.transaction.member_id = "0";
            this.transaction.member_name = "0";
            this.transaction.member_mobile = "0";
            this.transaction.member_url = "0";
            this.transaction.transaction_id = this.trade_no;
            this.transaction.device_info = "0";
            this.transaction.appid = "0";
            this.transaction.mch_id = "0";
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
            this.transaction.action = "order/add_store_transaction_records_services";
            // Saved locally before t_key is assigned, then posted to the store server
            // synchronously.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(this.transaction, null);
            // The store post uses PublicEvevt.GetTKey(); each later target replaces t_key with its
            // own index prefix and a value decrypted from staticVariable.T_Key.
            this.transaction.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterfaceTop(
                staticVariable.Store_Website,
                Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), GlovalVariable.process, 0, "0");

            if (this.Api_Thread != null)
            {
                this.Api_Thread.Abort();
            }
            // The API post runs on its own thread; the member post below waits for it first.
            this.Api_Thread = new Thread(new ThreadStart(this.UpdateInfo_Api));
            this.Api_Thread.IsBackground = true;
            this.Api_Thread.Start();

            // When a member card is set, its first four characters pick the server route, and the
            // post is sent with trade_type "1".
            if (GlovalVariable.vip_card != null)
            {
                this.Api_Thread.Join();
                this.transaction.trade_type = "1";
                this.transaction.t_key = "3_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(
                    RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url,
                    Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 3, 2, GlovalVariable.vip_card);
            }

            // The company post runs only when license.company is non-null, non-empty and not "0".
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
            // Only the store server's response is returned; the other posts' results are not
            // collected.
            return feedback;
        }

        private void UpdateInfo_Company()
        {
            // Resets trade_type to "0", which the member post may have set to "1".
            this.transaction.trade_type = "0";
            this.transaction.t_key = "7_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website,
                Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 7, 5, staticVariable.license.company);
        }

        private void UpdateInfo_Api()
        {
            // Uses the API index 5 for both the key prefix and the T_Key entry, with target "0".
            this.transaction.t_key = "5_" + new superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website,
                Newtonsoft.Json.JsonConvert.SerializeObject(this.transaction), 5, 0, "0");
        }

    }
}
