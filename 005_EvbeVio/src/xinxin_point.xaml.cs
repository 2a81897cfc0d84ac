/*
 * Deducts loyalty points from a member card and records the deduction as a bill payment. The
 * constructor keeps the card number and balance, which the Loaded handler shows in the labels.
 * Typing is limited to digits, and each change is parsed into Pay_Point. On a press, a positive
 * amount is deducted through sensencard.Point. If that works, a BuyMoneyList entry with pay type 7
 * is added, the host gets code 108, and a background thread saves the record locally and sends it
 * to the store, API, member-card and company servers, in the same pattern as the transfer page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;

namespace EvbeVio
{
    /// <summary>
    /// xinxin_point.xaml 的交互逻辑
    /// </summary>
    public partial class Xinxin_Point : Page
    {
        /// <summary>
        /// Host callback with the same signature as the transfer page; the code 104 calls carry the
        /// message text in the typename slot.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        public SendMainHandler sendmainHandler;
        private string Card_no;
        private uint Card_point;
        private Thread MainPay_Thread;
        private Thread Company_Thread;
        private Thread Api_Thread;
        private string trade_no;
        private decimal PayMoney, Pay_Point;
        private bool buymessage;
        private string typeName = "xinxin_point";
        private string payBank = "本店";
        private CallbackInfo callbackinfo;
        private string order_sn = "";
        private int timeout = 90;
        private Transaction transaction = new Transaction();
        /// <summary>
        /// Fixed at 7 and written both to the bill entry (pay_type) and to the transaction
        /// (pay_style).
        /// </summary>
        private int PayType = 7;
        private string msg = "";
        public Xinxin_Point(int money, string card_no, uint card_point, string order_Sn = "")
        {
            InitializeComponent();
            this.ModifyMoney.Text = money.ToString();
            this.ModifyMoney.Focus();
            // Timestamp, a random number from 0 to 999998 and the store code, concatenated as
            // strings and reused as every trade id on this page.
            this.trade_no = PublicEvevt.GetTimeStamp() + (new Random()).Next(0, 999999) + staticVariable.license.store;
            this.order_sn = order_Sn;
            this.Card_no = card_no;
            this.Card_point = card_point;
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
            sendmainHandler(102, typeName);
            // Unlike the transfer page there is no currency prefix here, so any text at all counts
            // as an entered amount.
            if (ModifyMoney.Text.Length > 0)
            {
                if (Convert.ToDecimal(ModifyMoney.Text) > 0)
                {
                    // The explicit decimal-to-uint conversion throws OverflowException above
                    // uint.MaxValue; the key filter allows only digits, so the value is a whole
                    // number and not negative.
                    uint money = (uint)Pay_Point;
                    // Returns true when the deduction succeeds; otherwise msg holds the text that
                    // is passed to the host with code 104.
                    if (sensencard.Point(money, out msg))
                    {
                        // The success message goes to the host first, and then the payment is
                        // added to the bill.
                        sendmainHandler(104, "扣款成功");
                        BuyMoneyList BuyList = new BuyMoneyList();
                        BuyList.out_trade_no = trade_no;
                        BuyList.transaction_id = "";
                        BuyList.typename = typeName;
                        BuyList.trade_type = true;
                        BuyList.pay_type = PayType;
                        BuyList.pay_time = DateTime.Now;
                        BuyList.money = PayMoney;
                        GlovalVariable.BuyPay.transaction_list.Add(BuyList);
                        sendmainHandler(108, typeName, order_sn, PayMoney);
                        // A new upload thread first waits for one from an earlier press that is
                        // still running.
                        Thread previousPay_Thread = MainPay_Thread;
                        MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                        MainPay_Thread.IsBackground = true;
                        MainPay_Thread.Start();
                    }
                    else
                    {
                        sendmainHandler(104, msg);
                    }
                }
                else
                {
                    this.sendmainHandler(104, "付款积分不能为'0'");
                }
            }
            else
            {
                this.sendmainHandler(104, "付款积分不能为空");
            }
        }
        //改变收款金额事件
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ModifyMoney.Text != "")
            {
                // Strips one leading zero per pass, and setting Text raises this handler again, so
                // "007" becomes "07" and then "7"; a lone "0" is kept and rejected later by the
                // button handler.
                if (ModifyMoney.Text.Substring(0, 1) == "0" && ModifyMoney.Text.Length > 1)
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(1);
                }
                // Rewriting Text moves the caret, so it is put back at the end.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // Convert.ToDecimal throws OverflowException for very long digit strings (29
                // digits or more can exceed decimal's range); an empty box leaves Pay_Point at its
                // last value.
                this.Pay_Point = Convert.ToDecimal(ModifyMoney.Text);
                // The deducted points are also the amount booked on the bill (as SuperPoint sends them).
                this.PayMoney = this.Pay_Point;
            }
        }

        //改变收款金额事件
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            //限制输入为数字
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Return)
            {

            }
            else
            {
                // Only digits and Return pass, so the box never holds a sign or a decimal point.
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
        /// Shows the card number and the points balance that were passed to the constructor.
        /// </summary>
        private void pay_pay_Loaded(object sender, RoutedEventArgs e)
        {
            this.cardNo.Content = "卡号：" + Card_no;
            this.moneyNow.Content = "积分: " + Card_point.ToString();
        }
        /// <summary>
        /// Runs on MainPay_Thread after a successful deduction.
        /// </summary>
        private void UpdateInfo()
        {
            FeedBack<JObject> postResult = UpdateTransaction();
            bool status = postResult.status;
        }

        //上传交易记录
        private FeedBack<JObject> UpdateTransaction()
        {
            // Fills the shared transaction from the page fields and the store license, sending "0"
            // for fields with no local source.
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
            // The action is set before the local insert, so the stored record includes it.
            transaction.action = "order/add_store_transaction_records_services";
            // Saved locally before t_key is set and before the store POST.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);
            transaction.t_key = PublicEvevt.GetTKey();
            // The store POST runs on this thread, and its feedback is the return value.
            FeedBack<JObject> postResult = GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0, "0");
            if (Api_Thread != null && Api_Thread.IsAlive)
            {
                Api_Thread.Abort();
            }
            // The API upload runs on its own thread, which reads this same transaction object, so
            // the member branch waits for it first.
            Api_Thread = new Thread(UpdateInfo_Api);
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                // Synchronous send to the member-card server; the route comes from the first four
                // characters of vip_card, which must therefore be at least four characters long.
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company upload is started only when the license has a company other than null,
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
            // Resets trade_type to "0", because the member-card send may have left it at "1".
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {
            // Overwrites t_key with the API key before serializing the shared transaction.
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5, 0, "0");
        }
    }
}
