/*
 * WeChat payment (customer scans). The confirm button places a NATIVE order through
 * WxPayApi.UnifiedOrder, as setWeixin does for its test order, and shows its code_url on the
 * customer window (103 + paycodepanel.OpenBarCode, as the Alipay page does). A worker thread then
 * polls the order with ReturnPay.Query every 400 ms until it is paid or the 90-s timer runs out
 * (107). When the platform collects the payments (GlovalVariable.Wxpay_services) the order, the
 * query and the close on time-out are posted to the platform instead, as on the Alipay page.
 * A paid order gives 106, a bill entry, the sale record (Updaterecord, as on the Alipay page)
 * and a receipt; the next press ("完成收款") sends 108 to the host.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace EvbeVio
{
    /// <summary>
    /// Weixin.xaml 的交互逻辑
    /// </summary>
    public partial class Weixin : Page
    {
        /// <summary>
        /// Codes this page sends: 101 edit amount, 102 button released, 103 show the pay code, 104
        /// error, 105 buyer paying, 106 paid, 107 timed out, 108 finish. For 104 and 105 the
        /// message text travels in the typename argument.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        /// <summary>
        /// The host must assign this before the page is used; every handler calls it directly.
        /// </summary>
        public SendMainHandler sendmainHandler;
        private Thread MainPay_Thread, Company_Thread, Transaction_Thread;
        /// <summary>
        /// Built once per page instance, so every attempt on the same page reuses it as
        /// out_trade_no, product_id and the bill entry key.
        /// </summary>
        private string trade_no;
        /// <summary>
        /// Amount in yuan, refreshed by ModifyMoney_TextChanged on each edit that leaves more than
        /// the ￥ sign.
        /// </summary>
        private decimal PayMoney;
        /// <summary>
        /// Keeps the "buyer is paying" notice (105) to one per polling loop.
        /// </summary>
        private bool buymessage;
        /// <summary>
        /// Assigned only after a payment succeeds; the 108 send and Updaterecord both read it.
        /// </summary>
        private CallbackInfo callbackinfo;
        //0 扫码支付
        private int PayType = 0;
        /// <summary>
        /// Ticks once a second to count down timeout; started only when polling begins.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();
        private string typeName = "weixin";
        private string order_sn = "";
        //支付二维码过期时间
        private int timeout = 90;
        /// <summary>
        /// Time of the last accepted press, used by enterMouseUp to ignore presses within 300 ms of
        /// it.
        /// </summary>
        private DateTime TempTime = DateTime.Now;
        /// <summary>
        /// A single object shared by Updaterecord and UpdateInfo_Company, which both rewrite
        /// trade_type and t_key on it.
        /// </summary>
        private Transaction transaction = new Transaction();

        public Weixin(decimal money, string order_Sn = "")
        {
            InitializeComponent();
            WxPaySettings.Load();
            ModifyMoney.Text = money.ToString("N");
            ModifyMoney.Focus();
            // Timestamp, then a random number from 0 to 999998 with no padding, then the store
            // code, so the length of trade_no varies.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            order_sn = order_Sn;
            screentimer.Tick += new EventHandler(screenTimer);
            screentimer.Interval = TimeSpan.FromSeconds(1);
        }
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        }
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Sent on every release, even one that enterMouseUp then ignores as too soon after the
            // last press.
            sendmainHandler(102, typeName, "", 0, 0, "", "");
            enterMouseUp();
        }
        /// <summary>
        /// Assigning Text inside this handler raises it again; the second pass finds the ￥ prefix
        /// already present and changes nothing more.
        /// </summary>
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            //小数点后面只能输入两位数字
            if (ModifyMoney.Text.IndexOf(".") != -1 && ModifyMoney.Text.Split('.')[1].Length > 2)
            {
                // Runs on each keystroke, so at most one surplus digit is ever present: "￥1.234"
                // becomes "￥1.23".
                ModifyMoney.Text = ModifyMoney.Text.Substring(0, ModifyMoney.Text.Length - 1);
            }
            //默认添加￥符号
            if (ModifyMoney.Text != "")
            {
                if (ModifyMoney.Text.Substring(0, 1) != "￥")
                {
                    // A leading dot gets a zero as well: typing "." yields "￥0.", typing "5"
                    // yields "￥5".
                    ModifyMoney.Text = (ModifyMoney.Text.Substring(0, 1) != "." ? "￥" : "￥0") + ModifyMoney.Text;
                }
                else if (ModifyMoney.Text == "￥.")
                {
                    ModifyMoney.Text = "￥0.";
                }
                // Rewriting Text moves the caret, so it is put back at the end for the next digit.
                ModifyMoney.SelectionStart = ModifyMoney.Text.Length;
                // A box holding only "￥" or nothing leaves PayMoney at its previous value;
                // enterMouseUp rejects that case by the text length.
                if (ModifyMoney.Text.Length > 1)
                {
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows unshifted top-row digits, keypad digits, Enter, and a decimal point only
            // while none is present; every other key is marked handled so the TextBox ignores it.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Enter || ((e.Key == Key.Decimal || e.Key == Key.OemPeriod) && ModifyMoney.Text.IndexOf(".") == -1))
            {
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
        private void enterMouseUp()
        {
            // Presses within 300 ms of the last accepted one do nothing, and TempTime moves only
            // when a press is accepted.
            if ((DateTime.Now - TempTime).TotalMilliseconds > 300)
            {
                if (ModifyMoney.Text.Length > 1)
                {
                    // After UI_SuccessPay the button reads "完成收款", so the next press reports
                    // completion instead of charging again; callbackinfo is set by then.
                    if (textBlock.Text == "完成收款")
                    {
                        sendmainHandler(108, typeName, order_sn, PayMoney, 0, trade_no, callbackinfo.transaction_id);
                    }
                    else if (Convert.ToDecimal(ModifyMoney.Text.Substring(1)) > 0)
                    {
                        // The button is disabled before the worker starts so a second press cannot
                        // start another charge; any earlier worker is aborted so only one polls at
                        // a time.
                        UI_StarMainPay();
                        if (MainPay_Thread != null)
                        {
                            MainPay_Thread.Abort();
                        }
                        MainPay_Thread = new Thread(new ThreadStart(MainPayEvent));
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
                TempTime = DateTime.Now;
            }
        }
        private void UI_StarMainPay()
        {
            enterButton.IsEnabled = false;
            ModifyMoney.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Visible;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 122, 122, 122));
            enterButton.Opacity = 0.2;
            label_Top.Content = "正在付款，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止收款操作";
            textBlock.Text = "收款中...";
        }
        /// <summary>
        /// Re-enables the button with the "完成收款" label that enterMouseUp checks for.
        /// </summary>
        private void UI_SuccessPay()
        {
            payok_icon.Visibility = Visibility.Visible;
            payok_text_1.Visibility = Visibility.Visible;
            payok_text_2.Visibility = Visibility.Visible;
            label_Top.Visibility = Visibility.Hidden;
            lable_text.Visibility = Visibility.Hidden;
            text_back.Visibility = Visibility.Hidden;
            enterButton.IsEnabled = true;
            textBlock.Text = "完成收款";
            enterButton.Opacity = 1.0;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
        }
        /// <summary>
        /// Restores the amount entry state after a failed order or a timed-out poll.
        /// </summary>
        private void BackHome()
        {
            enterButton.IsEnabled = true;
            ModifyMoney.Visibility = Visibility.Visible;
            text_back.Visibility = Visibility.Hidden;
            enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            enterButton.Opacity = 1;
            label_Top.Content = "请确认收款金额";
            lable_text.Content = "双击修改收款金额";
            textBlock.Text = "一键收款";
        }
        /// <summary>
        /// Starting from 90, ticks 1 to 90 count down to 0 and tick 91 raises
        /// GlovalVariable.overtime, so polling ends about 91 s after the timer starts; the counter
        /// is reset to 90 for the next payment.
        /// </summary>
        private void screenTimer(object sender, EventArgs e)
        {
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
        private string GetPrintType()//获取打印类型
        {
            // "weixin_se" when the page was opened without an order number, "weixin_hs" when one
            // was passed in.
            return order_sn == "" ? typeName + "_se" : typeName + "_hs";
        }
        /// <summary>
        /// 主扫收款线程：统一下单 → 顾客屏显示二维码 → 查询订单
        /// </summary>
        private void MainPayEvent()
        {
            // The host is told to show the code panel with a "0" barcode before the order exists.
            this.Dispatcher.Invoke(new Action(delegate { sendmainHandler(103, typeName, "0", PayMoney); }));
            var getPayBarcodeFeedback = GetPayBarcode();
            if (getPayBarcodeFeedback.status == true)
            {
                // Both the direct and platform order results must carry code_url, which the
                // customer window renders.
                this.Dispatcher.Invoke(new Action(delegate { GlovalVariable.paycodepanel.OpenBarCode(getPayBarcodeFeedback.result["code_url"].ToString()); }));
                var monitorFeedback = MonitorPayStatus();
                if (monitorFeedback.status == true)
                {
                    // Both the direct query and the platform notify result must hold a
                    // weixin_response object with the gateway's fields.
                    callbackinfo = JsonConvert.DeserializeObject<CallbackInfo>(monitorFeedback.result["weixin_response"].ToString());
                    callbackinfo.cash_fee = callbackinfo.cash_fee / 100;//微信返回的金额单位为分
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = order_sn;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        UI_SuccessPay();
                        sendmainHandler(106, typeName, order_sn, PayMoney);
                    }));
                    // Recording runs on its own thread so the bill entry and receipt do not wait
                    // for the server posts.
                    Transaction_Thread = new Thread(new ThreadStart(Updaterecord));
                    Transaction_Thread.IsBackground = true;
                    Transaction_Thread.Start();
                    GlovalVariable.BuyPay.transaction_list.Add(new BuyMoneyList
                    {
                        out_trade_no = trade_no,
                        transaction_id = callbackinfo.transaction_id,
                        typename = typeName,
                        trade_type = true,
                        pay_type = PayType,
                        pay_time = DateTime.Now,
                        money = PayMoney,
                    });
                    // Receipts are printed only when softvison is off; a missing printer is
                    // reported with 104 instead.
                    if (!GlovalVariable.softvison)
                    {
                        var checkprint = PublicEvevt.CheckPrinter();
                        if (checkprint.status == true)
                        {
                            new PrintPay(callbackinfo);
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(delegate { sendmainHandler(104, checkprint.message); }));
                        }
                    }
                }
                else
                {
                    // Both failure paths return the page to amount entry and show the failure
                    // text.
                    this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, monitorFeedback.message); }));
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate { BackHome(); sendmainHandler(104, getPayBarcodeFeedback.message); }));
            }
        }
        /// <summary>
        /// 统一下单（NATIVE），成功时 result 为微信返回的全部字段（含 code_url）
        /// </summary>
        private FeedBack<JObject> GetPayBarcode()
        {
            // When the platform collects payments the order is placed through it and the WeChat
            // API is not called.
            if (GlovalVariable.Wxpay_services)
            {
                return PostServices("/pay_services");
            }
            FeedBack<JObject> back = new FeedBack<JObject>();
            try
            {
                WxPayApi.WxPayData m_data = new WxPayApi.WxPayData();
                m_data.SetValue("body", staticVariable.license.store_name);
                m_data.SetValue("out_trade_no", trade_no);
                // Converted to fen: 12.34 yuan gives 1234; the int cast drops nothing because
                // TextChanged keeps at most two decimals.
                m_data.SetValue("total_fee", (int)(PayMoney * 100));//单位为分
                m_data.SetValue("trade_type", "NATIVE");
                m_data.SetValue("product_id", trade_no);
                m_data.SetValue("device_info", staticVariable.cashier);
                m_data.SetValue("fee_type", "CNY");
                WxPayApi.WxPayData result = WxPayApi.WxPayApi.UnifiedOrder(m_data, 6);//调用统一下单接口
                // The gateway reply is kept even on failure, so the caller can read any of its
                // fields.
                back.result = JObject.Parse(result.ToJson());
                // An order counts as placed only when both the communication result and the
                // business result are SUCCESS.
                if (result.GetValue("return_code").ToString() == "SUCCESS" && result.GetValue("result_code").ToString() == "SUCCESS")
                {
                    back.status = true;
                    back.code = 6001;
                    back.message = "获取成功";
                }
                else
                {
                    back.status = false;
                    // The gateway's error code is preferred; return_msg is the fallback when no
                    // err_code is present.
                    back.message = (result.GetValue("err_code") ?? result.GetValue("return_msg")).ToString();
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed FeedBack, which MainPayEvent turns into BackHome
                // and a 104 message.
                back.status = false;
                back.message = ex.Message;
            }
            return back;
        }
        /// <summary>
        /// 轮询订单（ReturnPay.Query），直到支付成功或 90 秒计时结束
        /// </summary>
        private FeedBack<JObject> MonitorPayStatus()
        {
            var feedback = new FeedBack<JObject>();
            // Flags and the counter are reset before the timer starts, so a leftover timeout flag
            // cannot end this poll at once.
            GlovalVariable.overtime = false;
            timeout = 90;
            buymessage = false;
            // The DispatcherTimer is started through the UI dispatcher because this method runs on
            // the worker thread.
            this.Dispatcher.Invoke(new Action(delegate { screentimer.Start(); }));
            while (true)
            {
                // Queries every 400 ms, about 225 queries within the 90-s window.
                Thread.Sleep(400);
                if (GlovalVariable.overtime == true)
                {
                    // Only the platform is asked to close the order on timeout; the direct path
                    // closes nothing.
                    if (GlovalVariable.Wxpay_services)
                    {
                        PostServices("/close_services");
                    }
                    feedback.status = false;
                    feedback.code = 6005;
                    feedback.message = "交易已超时";
                    // Cleared so the next payment starts with no pending timeout.
                    GlovalVariable.overtime = false;
                    this.Dispatcher.Invoke(new Action(delegate
                    {
                        sendmainHandler(107, typeName);
                        screentimer.Stop();
                    }));
                    break;
                }
                try
                {
                    var queryFeedback = GlovalVariable.Wxpay_services ? PostServices("/notify_services") : ReturnPay.Query(trade_no);
                    if (queryFeedback.status == true)
                    {
                        // A true status ends polling; its result, with weixin_response, becomes
                        // MainPayEvent's payment data.
                        feedback = queryFeedback;
                        this.Dispatcher.Invoke(new Action(delegate { screentimer.Stop(); }));
                        break;
                    }
                    // If the reply lacks weixin_response or trade_state, the lookup throws and the
                    // catch below lets polling continue.
                    if (!buymessage && (string)queryFeedback.result["weixin_response"]["trade_state"] == "USERPAYING")
                    {
                        this.Dispatcher.Invoke(new Action(delegate { sendmainHandler(105, "买家正在付款"); }));
                        buymessage = true;
                    }
                }
                catch { }
            }
            buymessage = false;
            return feedback;
        }
        /// <summary>
        /// 平台代收：下单、查询、关闭订单提交到平台（同支付宝页面）
        /// </summary>
        private FeedBack<JObject> PostServices(string action)
        {
            // The action joins the page type and the route, e.g. "weixin" + "/pay_services" gives
            // "weixin/pay_services"; the same payload serves ordering, querying and closing.
            var payinfo = new PayInfo { money = PayMoney, order_sn = order_sn, out_trade_no = trade_no, action = typeName + action, t_key = PublicEvevt.GetTKey() };
            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(payinfo), GlovalVariable.process);
        }
        /// <summary>
        /// 记录交易：本地数据库、API、门店、会员与公司服务器（同支付宝页面）
        /// </summary>
        private void Updaterecord()
        {
            // Fills the shared transaction from the license and the gateway reply before any
            // write.
            transaction.pay_money = PayMoney;
            transaction.order_sn = order_sn;
            transaction.pay_point = 0;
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
            transaction.transaction_id = callbackinfo.transaction_id;
            transaction.device_info = "0";
            transaction.appid = callbackinfo.appid;
            // The merchant id comes from the loaded WeChat settings, not from the gateway reply.
            transaction.mch_id = WxPayApi.WxPayConfig.MCHID;
            transaction.trade_type = "0";
            transaction.fee_type = "CNY";
            transaction.bank_type = callbackinfo.bank_type;
            transaction.time_end = PublicEvevt.GetTimeStamp();
            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";
            transaction.trade_no = trade_no;
            // trade_no and out_trade_no both carry the page's own order number.
            transaction.out_trade_no = trade_no;
            transaction.action = "transactions/add_transaction_records";

            // The local row is written first, before t_key is set; the posts that follow reuse the
            // same object.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction);
            // Each destination gets its own key: index 5 of T_Key, decrypted and prefixed "5_",
            // matching the process number 5 passed with it.
            transaction.t_key = "5_" + new superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);
            // The store server receives the record only when the platform did not collect the
            // payment.
            if (!GlovalVariable.Wxpay_services)
            {
                transaction.t_key = PublicEvevt.GetTKey();
                GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);
            }
            // For a member card the first four characters pick the server route, and trade_type is
            // switched to "1" for that post.
            if (GlovalVariable.vip_card != null)
            {
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new superClass().AESDecrypt(staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The company post runs only when a real company code is set, not null, empty or "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            }
        }
        private void UpdateInfo_Company()
        {
            // trade_type goes back to "0" because the member post above may have left it at "1".
            transaction.trade_type = "0";
            transaction.t_key = "7_" + new superClass().AESDecrypt(staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);
        }
    }
}
