/*
 * Takes a bank card payment for the amount in ModifyMoney, which always carries a leading "￥"
 * while it has text, and keeps PayMoney parsed from it on every change. Releasing the confirm
 * button reports to the host through sendmainHandler, charges the terminal through Union_pay, and
 * on response code "00" appends a BuyMoneyList entry and starts UpdateInfo on a background thread.
 * UpdateInfo runs UpdateTransaction, which stores the shared transaction locally, posts it to the
 * store server and fans it out to the API, member and company servers, and then prints a receipt
 * if the printer check passes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using SuperClass.Route;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;

namespace EvbeVio
{
    /// <summary>
    /// Unionpay.xaml 的交互逻辑
    /// </summary>
    public partial class Unionpay : Page
    {
        /// <summary>
        /// Api_Thread and Company_Thread are aborted before they are replaced, so a new payment run
        /// stops an earlier thread of the same kind still running; a new MainPay_Thread first waits
        /// for the earlier one to finish.
        /// </summary>
        System.Threading.Thread MainPay_Thread;
        System.Threading.Thread Company_Thread;
        System.Threading.Thread Api_Thread;
        /// <summary>
        /// Callback to the host page. Codes sent here are 101 on double-click, 102 on confirm, 104
        /// with an error text passed as typename, and 108 after a successful charge with order_sn
        /// as barcode and PayMoney as money.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0m, decimal point = 0m, string out_trade_no = "", string transaction_id = "");
        /// <summary>
        /// Must be assigned before the page handles input, because every handler calls it directly.
        /// </summary>
        public SendMainHandler sendmainHandler;
        
        private string typeName = "unionpay";
        private string trade_no;
        private string payBank = "银联";
        private string order_sn = "";
        private int timeout = 90;
        /// <summary>
        /// Kept in step with the text box by ModifyMoney_TextChanged; this is the amount recorded
        /// and sent to the servers.
        /// </summary>
        private decimal PayMoney;
        private decimal Pay_Point;
        /// <summary>
        /// A single instance filled by UpdateTransaction and then reused by the background threads,
        /// which change its t_key and trade_type before each serialization.
        /// </summary>
        private Transaction transaction = new Transaction();
        /// <summary>
        /// Written both to BuyMoneyList.pay_type and to transaction.pay_style.
        /// </summary>
        private int PayType = 3;
        private bool buymessage = false;
        private CallbackInfo callbackinfo;

        #region 银联二代POS方法
        //二代银联POS方法
        [DllImport("XGD_DLL.dll", EntryPoint = "Abmcs", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]//加载XGD_DLL.dll库中的函数
        private static extern int Abmcs(string request, ref UnionPosResponse_xgd pNetInfo);
        /// <summary>
        /// Filled by Abmcs through the ref argument; the click handler reads its ResponseCode after
        /// Union_pay returns.
        /// </summary>
        private UnionPosResponse_xgd response;//声明结构变量response,与动态链接库中变量类型相符
        /// <summary>
        ///二代银联POS支付方法
        /// </summary>
        private int Union_pay()
        {
            // The request fields are joined in order into one pipe-separated string for the DLL.
            UnionPosRequest_xgd request = new UnionPosRequest_xgd();
            request.OperationNo = "0|";//0表示支付，1表示撤销
            // Amount in fen, zero-padded to 12 digits: "￥12.50" gives 12.5 × 100 = 1250, which
            // becomes "000000001250|".
            request.TransAmount = ((Convert.ToDecimal(ModifyMoney.Text.Substring(1)) * 100).ToString("0")).PadLeft(12, '0') + "|";//金额
            request.Cashier = "000000|";
            // The last seven characters of trade_no serve as both transaction and reference
            // number, which needs trade_no to be at least seven long.
            request.TransactionNo = trade_no.Substring(trade_no.Length - 7) + "|";
            request.ReferenceNo = trade_no.Substring(trade_no.Length - 7) + "|";
            // Last field, so it has no trailing "|". A cashier value longer than 12 characters is
            // passed through unchanged.
            request.CasherNo = staticVariable.cashier.PadRight(12,'0');//收银员序号12位，以‘0’补位
            response = new UnionPosResponse_xgd();

            //开始交易
            // The caller ignores this value and checks response.ResponseCode instead.
            return Abmcs(request.OperationNo + request.TransAmount + request.Cashier + request.TransactionNo + request.ReferenceNo + request.CasherNo, ref response);//调用库中方法
        } 
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="money">支付金额</param>
        public Unionpay(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            // "N" gives two decimals with group separators, for example "1,234.50". Setting Text
            // raises TextChanged, which adds the "￥" prefix and sets PayMoney.
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Timestamp, then a random number from 0 to 999998, then the store code, with no
            // separators. The length therefore varies between payments.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
        }
        #endregion
        #region 返回支付主页 回调
        /// <summary>
        /// 返回支付主页 回调
        /// </summary>
        public void backPayHome()
        {
            // Puts the page back in its amount-entry state: labels, button text, the green colour
            // from the markup and full opacity all return to their starting values.
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            enterButton.IsEnabled = true;
            ModifyMoney.IsEnabled = true;
            ModifyMoney.Opacity = 1;
            enterButton.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            textBlock.Text = "确认金额";
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            ModifyMoney.Focus();
        }
        #endregion
        #region  确认金额按钮按下
        /// <summary>
        /// 确认金额按钮按下
        /// </summary>
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dimmed while pressed as visual feedback; restored on release.
            enterButton.Opacity = 0.6;
        }
        #endregion
        #region  确认金额按钮松开
        /// <summary>
        /// 确认金额按钮松开
        /// </summary>
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Sent before the amount is checked, so the host is notified even when validation
            // fails below.
            sendmainHandler(102, typeName);
            // A length above 1 means at least one character follows the "￥" prefix.
            if (ModifyMoney.Text.Length > 1)
            {
                if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                {
                    // Runs on the UI thread, so the page stops responding until the terminal call
                    // returns.
                    Union_pay();//银联POS调用点
                    // Any other response code leaves the page as it is and shows no message.
                    if (response.ResponseCode == "00")
                    {
                        BuyMoneyList TransactionList = new BuyMoneyList();
                        TransactionList.out_trade_no = trade_no;
                        TransactionList.transaction_id = "";
                        TransactionList.typename = typeName;
                        TransactionList.trade_type = true;
                        TransactionList.pay_type = PayType;
                        TransactionList.pay_time = DateTime.Now;
                        TransactionList.money = PayMoney;
                        // Appended to the shared purchase's transaction list before the servers
                        // are updated.
                        GlovalVariable.BuyPay.transaction_list.Add(TransactionList);
                        sendmainHandler(108, typeName, order_sn, PayMoney);

                        Thread previousPay_Thread = MainPay_Thread;
                        MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); }) { IsBackground = true };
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
        #endregion
        #region ModifyMoney TextBox输入检查
        /// <summary>
        /// ModifyMoney TextBox输入检查
        /// </summary>
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // More than two digits after the point drops the last character: "￥1.234" becomes
            // "￥1.23". Each assignment raises TextChanged again, and the repeats stop once no rule
            // changes the text.
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            if (ModifyMoney.Text != "")
            {
                // A missing prefix is added, and a leading "." becomes "￥0.".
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
                    // Handles the digits before the point being deleted, which leaves "￥.".
                    if (ModifyMoney.Text.Length == 2 && ModifyMoney.Text == "￥.")
                    {
                        ModifyMoney.Text = "￥0.";
                    }
                }
                // Changing Text from code moves the caret, so it is put back at the end for
                // further typing.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                if (ModifyMoney.Text.Length > 1)
                {
                    // When only "￥" is left, this is skipped and PayMoney keeps its previous
                    // value.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }
        #endregion
        #region ModifyMoney 键盘输入限制
        /// <summary>
        /// ModifyMoney 键盘输入限制
        /// </summary>
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows only digits from either keyboard, Return, and a decimal point (main or
            // numpad) while the text has none yet. All other keys are marked handled so they don't
            // reach the box.
            if (!(e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) && e.Key != Key.Return)
            {
                if (!(e.Key == Key.Decimal && ModifyMoney.Text.IndexOf(".") == -1) && !(e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1))
                {
                    e.Handled = true;
                }
            }
        }
        #endregion
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #region ModifyMoney 触发回调
        /// <summary>
        /// ModifyMoney 触发回调
        /// </summary>
        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the amount asks the host to handle editing, with code 101.
            sendmainHandler(101, typeName);
        }
        #endregion
        #region  打印类型
        /// <summary>
        /// 打印类型
        /// </summary>
        private string GetPrintType()
        {
            string type = "";
            // Receipt type is typeName plus "_se" with no order number, or "_hs" when one was
            // given.
            if (order_sn == "")
            {
                type = typeName + "_se";
            }
            else
            {
                type = typeName + "_hs";
            }
            return type;
        }
        #endregion
        #region 检查支付是否完成
        /// <summary>
        /// 检查支付是否完成
        /// </summary>
        private void UpdateInfo()
        {
            // Runs on MainPay_Thread. All server updates are started before the printer is
            // checked.
            SuperClass.FeedBack<JObject> result = UpdateTransaction();
            if (!GlovalVariable.softvison)
            {
                SuperClass.FeedBack<JObject> checkprint = PublicEvevt.CheckPrinter();
                if (checkprint.status)
                {
                    callbackinfo = new CallbackInfo { type = GetPrintType(), order_sn = order_sn, out_trade_no = trade_no };
                    new PrintPay(callbackinfo);
                }
                else
                {
                    // This runs on a background thread, so the error is reported through the
                    // page's dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        sendmainHandler(104, checkprint.message);
                    }));
                }
            }
        }
        #endregion
        #region 更新交易
        /// <summary>
        /// 更新交易
        /// </summary>
        /// <returns></returns>
        private FeedBack<JObject> UpdateTransaction()
        {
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
            // Stored locally before action and t_key are set on the object.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);
            transaction.action = "transactions/add_transaction_records";
            transaction.t_key = PublicEvevt.GetTKey();
            // Synchronous post to the store server. Its feedback is this method's result.
            FeedBack<JObject> result = GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0);
            // The API, member and company posts all serialize this same transaction object. Each
            // server therefore gets whatever trade_type and t_key the object holds when that post
            // runs.
            if (Api_Thread != null)
                Api_Thread.Abort();
            Api_Thread = new Thread(UpdateInfo_Api) { IsBackground = true };
            Api_Thread.Start();
            // Only for a member sale: the first four characters of vip_card select the member
            // server route, and the card is passed to the post.
            if (GlovalVariable.vip_card != null)
            {
                Api_Thread.Join();
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // Head office is updated only when the licence holds a company value other than empty
            // or "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                if (Company_Thread != null)
                    Company_Thread.Abort();
                Company_Thread = new Thread(UpdateInfo_Company) { IsBackground = true };
                Company_Thread.Start();
            }
            return result;
        }
        #endregion
        #region 更新总部
        /// <summary>
        /// 更新总部
        /// </summary>
        private void UpdateInfo_Company()
        {
            // Set back to "0" because the member block may already have set it to "1".
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }
        #endregion
        #region 更新子接口.
        /// <summary>
        /// 更新子接口.
        /// </summary>
        private void UpdateInfo_Api()
        {
            // Prefix "5_" goes with T_Key entry 5, just as the member and company posts pair 3 and
            // 7 with their own entries.
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
        }
        #endregion
    }
}
