/*
 * Lets the cashier confirm or edit an amount in a box prefixed with ￥, and on confirmation records
 * the payment and reports it in the background. The text box handlers keep PayMoney in step with
 * the typed text. The button handler adds a BuyMoneyList entry to the global list, notifies the
 * host through sendmainHandler, then starts a thread running UpdateInfo. That thread fills one
 * shared transaction object, saves it locally, posts it to the store site and then to the API,
 * member-card and company sites, with each post setting its own t_key on the same object just
 * before serializing it. Finally the printer is checked, and any failure message is sent back on
 * the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Threading;
using SuperClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvbeVio
{
    public partial class Bank : Page
    {
        /// <summary>
        /// Background workers for the local save and store upload, the company upload and the API
        /// upload. Each is aborted and replaced if a new run starts while an earlier one is still
        /// referenced, except MainPay_Thread, whose successor waits for it to finish.
        /// </summary>
        Thread MainPay_Thread;
        Thread Company_Thread;
        Thread Api_Thread;
        private String typeName = "bank";
        /// <summary>
        /// Built once in the constructor and reused as trade_no, out_trade_no and transaction_id,
        /// so every confirmation made on the same page reports the same number.
        /// </summary>
        private string trade_no;         //交易号
        /// <summary>
        /// Kept in step with the box by ModifyMoney_TextChanged; the confirm handler and
        /// UpdateTransaction read this field rather than parsing the text again.
        /// </summary>
        private decimal PayMoney;        //付款金额
        private decimal Pay_Point;       //积分
        private String payBank = "本店";
        //买单标识
        bool buymessage = false;
        private String order_sn = "";
        private int timeout = 90;
        private int PayType = 3;
        Transaction transaction = new Transaction();

        /// <summary>
        /// Filled only when the printer check in UpdateInfo succeeds, and stays null otherwise.
        /// </summary>
        CallbackInfo callbackinfo;//普通终端打印参数
        /// <summary>
        /// Assigned by the hosting code and called by the double-click and confirm handlers, so it
        /// must be set before the page takes input.
        /// </summary>
        public SendMainHandler sendmainHandler;
        /// <summary>
        /// The amount is shown in N format, and setting the text runs ModifyMoney_TextChanged:
        /// 1234.5 becomes "1,234.50", then "￥1,234.50", and PayMoney is parsed back as 1234.50
        /// under a culture that groups with commas.
        /// </summary>
        public Bank(decimal money, String order_Sn = "")
        {
            this.InitializeComponent();
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Timestamp, then a random number from 0 to 999998, then the store code, joined as
            // text.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
        }
        //返回主页
        public void backPayHome()
        {
            // Restores the entry state set in the XAML, including the same green as #FF3FB838, so
            // the page can take another amount.
            this.label_Top.Content = "请确认收款金额";
            this.lable_text.Content = "双击修改收款金额";
            this.enterButton.IsEnabled = true;
            this.ModifyMoney.IsEnabled = true;
            this.ModifyMoney.Opacity = 1;
            this.enterButton.Visibility = System.Windows.Visibility.Visible;
            this.text_back.Visibility = System.Windows.Visibility.Hidden;
            textBlock.Text = "确认金额";
            this.enterButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 63, 184, 56));
            this.enterButton.Opacity = 1;
            this.ModifyMoney.Focus();

        }
        #region 确认付款事件
        private void enterButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 0.6;
        }

        private void enterButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.enterButton.Opacity = 1;
            // The host is notified with code 102 before the amount is checked, so this call is
            // made even when the amount is then rejected.
            sendmainHandler(102, typeName);
            // Once the text is non-empty it starts with ￥, so a length of 1 means only the sign is
            // left and the amount counts as empty.
            if (ModifyMoney.Text.Length > 1)
            {
                // Substring(1) drops the ￥ sign for the zero check; the amount recorded below
                // comes from PayMoney.
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    BuyMoneyList buymoney = new BuyMoneyList();
                    buymoney.out_trade_no = this.trade_no;
                    buymoney.transaction_id = "";
                    buymoney.typename = this.typeName;
                    buymoney.trade_type = true;
                    buymoney.pay_type = PayType;
                    buymoney.pay_time = System.DateTime.Now;
                    buymoney.money = this.PayMoney;
                    // The entry is added to the global list on the UI thread, before any
                    // background work starts.
                    GlovalVariable.BuyPay.transaction_list.Add(buymoney);
                    sendmainHandler(108, typeName, order_sn, this.PayMoney);
                    #region 更新本地数据库
                    Thread previousPay_Thread = this.MainPay_Thread;
                    this.MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                    #endregion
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

        #endregion

        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Trims a third decimal digit as soon as it appears: typing 12.345 leaves 12.34.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // Adds the ￥ prefix, plus a leading zero when the text starts with a point, so "."
                // becomes "￥0.". Each assignment raises this handler again; that second pass finds
                // the prefix and only moves the caret and reparses.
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
                else if (ModifyMoney.Text == "￥.")
                {
                    ModifyMoney.Text = "￥0.";
                }
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    // Parses the text after the ￥ sign; "￥0." gives 0.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        private void ModifyMoney_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only digit keys, Enter, and a decimal point while the text has none are let through;
            // every other key is marked handled.
            bool isDigit = (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
            bool isFirstPoint = (e.Key == Key.Decimal || e.Key == Key.OemPeriod) && ModifyMoney.Text.IndexOf(".") == -1;
            if (!isDigit && e.Key != Key.Enter && !isFirstPoint)
            {
                e.Handled = true;
            }
        }

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }


        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.sendmainHandler(101, typeName);
        }
        //获取订单类型方便打印用
        private String GetPrintType()
        {
            String Type = "";
            // The print type is the type name plus "_se" when there is no order number, or "_hs"
            // when there is one; for this page that gives "bank_se" or "bank_hs".
            if (order_sn == "")
            {
                Type = this.typeName + "_se";
            }
            else
            {
                Type = this.typeName + "_hs";
            }
            return Type;
        }

        #region 异步更新数据库
        /// <summary>
        /// Callback into the host: a numeric code and a text, plus an optional order number,
        /// amounts and trade numbers, all with defaults so shorter calls are allowed.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, String barcode = "", decimal money = 0, decimal point = 0, String out_trade_no = "", String transaction_id = "");
        private void UpdateInfo()
        {
            // Runs on MainPay_Thread, so the local save and the store upload finish before the
            // printer is checked.
            UpdateTransaction();
            FeedBack<JObject> checkprinter = PublicEvevt.CheckPrinter("");
            if (checkprinter.status)
            {
                callbackinfo = new CallbackInfo();
                callbackinfo.type = GetPrintType();
                callbackinfo.order_sn = order_sn;
                callbackinfo.out_trade_no = trade_no;
            }
            else
            {
                // The failure message is handed to the host through the page's Dispatcher, so the
                // handler runs on the UI thread.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    sendmainHandler(104, checkprinter.message);
                }));
            }
        }
        private FeedBack<JObject> UpdateTransaction()
        {
            // Copies the amount and order number, then the store details from the license; fields
            // that have no value here are sent as "0".
            this.transaction.pay_money = this.PayMoney;
            this.transaction.order_sn = this.order_sn;
            this.transaction.pay_point = this.Pay_Point;
            this.transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);
            this.transaction.pay_style = PayType;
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
            // The local save comes first, so the record is stored before any of the uploads below
            // are attempted.
            GlovalVariable.superclass.InsertTransctionBase((cashier_transaction_records)transaction);
            this.transaction.action = "order/add_store_transaction_records_services";
            this.transaction.t_key = PublicEvevt.GetTKey();
            // The store upload runs synchronously on this thread, after action and t_key have been
            // set.
            FeedBack<JObject> storeFeedback = GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);
            if (this.Api_Thread != null)
            {
                this.Api_Thread.Abort();
            }
            this.Api_Thread = new Thread(new ThreadStart(UpdateInfo_Api));
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            // With a member card, a synchronous post goes to the server route looked up from the
            // card's first four characters, with trade_type set to "1".
            if (GlovalVariable.vip_card != null)
            {
                this.Api_Thread.Join();
                this.transaction.trade_type = "1";
                this.transaction.t_key = "3_"+new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company upload is started only when the license company is not null, empty or
            // "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (this.Company_Thread != null)
                {
                    this.Company_Thread.Abort();
                }
                this.Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return storeFeedback;
        }
        private void UpdateInfo_Company()
        {
            // Sets trade_type back to "0", because the member-card post may already have set it to
            // "1" on the same object.
            this.transaction.trade_type = "0";
            this.transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(this.transaction), 7, 5, staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {

            // Sets its own t_key on the shared transaction just before serializing it for the API
            // site.
            this.transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(this.transaction), 5);
        }
        #endregion
    }
}
