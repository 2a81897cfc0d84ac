/*
 * Takes a confirmed card-sale amount from a money text box and, once confirmed, records and sends
 * the sale from a background thread. The key and text-change handlers keep the box in the form
 * "￥digits.dd" and copy its value into PayMoney, which the worker thread reads later. The worker
 * fills one shared Transaction object, saves it locally and posts it to the head office. It then
 * starts separate threads for the API and company servers, and each of them sets its own t_key on
 * that same object before serializing it. All progress and error reports reach the host only
 * through sendmainHandler, as numeric codes such as 101, 102, 104 and 108.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SuperClass;
using ThoughtWorks.QRCode.Codec;
using ThoughtWorks.QRCode.Codec.Data;
using ThoughtWorks.QRCode.Codec.Util;
using WxPayApi;
using SuperClass.SetupSystem;
using RouteOperator = SuperClass.Route.RouteOperator;

namespace EvbeVio
{
    /// <summary>
    /// Applepay.xaml 的交互逻辑
    /// </summary>
    public partial class Applepay : Page
    {
        [System.Runtime.InteropServices.DllImport("XGD_DLL.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private extern static Int32 Abmcs(String request, ref UnionPosResponse_xgd pNetInfo);

        /// <summary>
        /// Each worker thread is kept in a field so that a later start can abort the one before it
        /// (MainPay_Thread's successor waits for it instead).
        /// </summary>
        private Thread MainPay_Thread;
        private Thread Company_Thread;
        private Thread Api_Thread;

        /// <summary>
        /// typeName feeds the pay type and pay status lookups and the print type. payBank is stored
        /// as the transaction's bank_type.
        /// </summary>
        String typeName = "applepay";
        String payBank = "银联";
        /// <summary>
        /// trade_no is built once per page and used as trade_no, out_trade_no and transaction_id,
        /// so every send from this page carries the same number.
        /// </summary>
        string trade_no;
        string order_sn = "";
        /// <summary>
        /// PayMoney is written by ModifyMoney_TextChanged on the UI thread and read by
        /// UpdateTransaction on the worker thread.
        /// </summary>
        decimal PayMoney;
        /// <summary>
        /// One Transaction instance is filled once and then serialized again by several threads,
        /// each of which first changes t_key or trade_type.
        /// </summary>
        Transaction transaction = new Transaction();
        decimal Pay_Point;
        int PayType = 3;

        /// <summary>
        /// Messages travel in the typename parameter, as in sendmainHandler(104, "text").
        /// </summary>
        public delegate void SendMainHandler(int code,string typename, String barcode = "", decimal money = 0, decimal point = 0, String out_trade_no = "", String transaction_id = "");

        CallbackInfo callbackinfo;
        UnionPosResponse_xgd response;

        public SendMainHandler sendmainHandler;

        public Applepay(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            // The "N" format turns 12.5 into "12.50". Assigning Text fires
            // ModifyMoney_TextChanged, which adds the ￥ prefix and sets PayMoney.
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Joins the timestamp, a random number from 0 to 999998 with no padding, and the store
            // id. With random 42 and store S, the id ends in "42S", and its length varies from
            // sale to sale.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
        }

        /// <summary>
        /// Puts the page back into its amount-entry state: it restores the labels, enables the box
        /// and the button, restores the green background and moves focus to the box.
        /// </summary>
        public void backPayHome() {
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            enterButton.IsEnabled = true;
            ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;
            enterButton.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Collapsed;
            textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();

        }

        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the button while it is pressed; the mouse-up handler restores full opacity.
            enterButton.Opacity = 0.6;
        }

        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;

            // Code 102 is sent on every release, before the amount is checked.
            sendmainHandler(102, typeName, "", 0, 0, "", "");

            // A length above 1 means something follows the ￥ sign, and Substring(1) strips that
            // sign. For example, "￥0.00" parses to 0 and reports the zero-amount message.
            if (ModifyMoney.Text.Length > 1 )
            {
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    // Charges through the XGD terminal with the same request as Unionpay (0 = pay,
                    // amount in fen padded to 12, trade_no tail as trace and reference, cashier).
                    response = new UnionPosResponse_xgd();
                    Abmcs("0|" + (PayMoney * 100).ToString("0").PadLeft(12, '0') + "|000000|" + trade_no.Substring(trade_no.Length - 7) + "|" + trade_no.Substring(trade_no.Length - 7) + "|" + staticVariable.cashier.PadRight(12, '0'), ref response);
                    // The worker starts only when response carries response code "00". Otherwise
                    // nothing happens after code 102.
                    if (response.ResponseCode == "00")
                    {
                        sendmainHandler(108, typeName, order_sn, PayMoney);
                        // A new UpdateInfo thread first waits for an earlier one to finish.
                        Thread previousPay_Thread = MainPay_Thread;
                        MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                        // As a background thread it does not keep the process alive when the
                        // application exits.
                        MainPay_Thread.IsBackground = true;
                        MainPay_Thread.Start();
                    }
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
        /// Assigning Text inside this handler raises it again, so each rewrite below runs as a new
        /// pass until the text stops changing.
        /// </summary>
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A third decimal digit is removed, so "￥1.234" becomes "￥1.23".
            if (ModifyMoney.Text.IndexOf(".") != -1)
            {
                if (ModifyMoney.Text.ToString().Split('.')[1].Length > 2)
                {
                    ModifyMoney.Text = ModifyMoney.Text.Substring(0,ModifyMoney.Text.Length - 1);
                }
            }

            if (ModifyMoney.Text != "")
            {
                // Adds the currency sign: "5" becomes "￥5" and ".5" becomes "￥0.5".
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
                    // "￥." becomes "￥0." so the decimal parse below gets a number.
                    if (ModifyMoney.Text.Length == 2)
                    {
                        if (ModifyMoney.Text == "￥.")
                        {
                            ModifyMoney.Text = "￥0.";
                        }
                    }
                }
                // Keeps the caret at the end after the text is rewritten.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // PayMoney changes only when something follows the sign, so clearing the box
                // leaves the last value in place.
                if (ModifyMoney.Text.Length > 1)
                {
                     PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }

        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // In WPF's Key enum, values 34–43 are D0–D9 and 74–83 are NumPad0–NumPad9. These keys,
            // Return and the first decimal point from either keyboard get through, and every other
            // key is marked handled.
            if ((int)e.Key < 34 || (int)e.Key > 43 || (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                if ((int)e.Key < 74 || (int)e.Key > 83)
                {
                    if (e.Key != Key.Return)
                    {
                        if (e.Key != Key.Decimal || ModifyMoney.Text.IndexOf(".") != -1)
                        {
                            if (e.Key != Key.OemPeriod || ModifyMoney.Text.IndexOf(".") != -1)
                            {
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ModifyMoney.Text != "" && ModifyMoney.Text != "￥0" && ModifyMoney.Text != "￥0.")
            {
            }
        }

        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click only sends code 101 to the host; the box itself is not changed here.
            sendmainHandler(101, typeName, "", 0, 0, "", "");
        }

        /// <summary>
        /// Returns typeName plus "_se" when the page has no order number and "_hs" when it has one,
        /// for example "applepay_se".
        /// </summary>
        string GetPrintType()
        {
            string strType = "";
            if (order_sn == "")
            {
                strType = typeName + "_se";
            }
            else
            {
                strType = typeName + "_hs";
            }
            return strType;
        }

        /// <summary>
        /// Runs on MainPay_Thread. It saves and sends the sale, then checks the printer unless
        /// GlovalVariable.softvison is set.
        /// </summary>
        void UpdateInfo()
        {
            var backinfo = UpdateTransaction();
            if (!GlovalVariable.softvison)
            {
                FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter("");
                if (checkprint.status)
                {
                    // callbackinfo carries the print type, the order number and the trade number,
                    // and constructing PrintPay with it is the only print step taken here.
                    callbackinfo = new CallbackInfo();
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;
                    callbackinfo.out_trade_no = trade_no;
                    PrintPay printPay = new PrintPay(callbackinfo);
                }
                else {
                    // The printer message goes to the UI thread through Dispatcher.Invoke, because
                    // this code runs on a worker thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        sendmainHandler(104, checkprint.message);
                    }));
                }
            }
        }

        /// <summary>
        /// Fills the shared transaction from the amount, the order and the store license, saves it
        /// locally and posts it to the head office synchronously. It returns that post's result;
        /// the API, membership and company sends play no part in it.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction()
        {
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = Pay_Point;
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName);
            transaction.pay_style = PayType;//3 第三方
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
            // Staff, member and merchant fields are all set to "0" on this page.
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
            // The local insert runs before action and t_key are assigned below.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);


            transaction.action = "order/add_store_transaction_records_services";
            // action and t_key are set here for the head-office post; each later send replaces
            // t_key with its own prefixed key.
            transaction.t_key = PublicEvevt.GetTKey();
            //对提交总部api处理
            var strPost = GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0, "0");
            // The API thread serializes the shared transaction when it runs, so it sees whatever
            // trade_type is set at that moment.
            if (Api_Thread != null)
            {
                Api_Thread.Abort();
            }
            Api_Thread = new Thread(new ThreadStart(UpdateInfo_Api));
            Api_Thread.IsBackground = true;
            Api_Thread.Start();

            // The membership send happens only when a card is set. The card's first four
            // characters pick the server route, and trade_type becomes "1" for this send.
            if (GlovalVariable.vip_card !=null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_"+new superClass().AESDecrypt(staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0,4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company send is skipped when the license company is null, empty or "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                {
                    Company_Thread.Abort();
                }
                Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
            return strPost;
        }

        private void UpdateInfo_Company()
        {
            // Sets trade_type back to "0" and uses key slot 7 with a "7_" prefix. The company id
            // goes to POSTInterfaceTop with it.
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }

        private void UpdateInfo_Api()
        {
            // Uses key slot 5 with a "5_" prefix and leaves trade_type as it stands on the shared
            // object.
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5, 0, "0");
        }

    }
}
