/*
 * Coupon page: a scanner types a comma-separated code into the barcode box and ends it with
 * Return. barcode_KeyDown copies the code on the UI thread, then starts BarpayEvent on a
 * background thread. BarpayEvent asks the store site to redeem the coupon. The result comes back
 * to the UI through Dispatcher.Invoke, either as the success view with code 106 or as a reset with
 * code 104. The confirm button then passes the saved coupon type and amount to the host with code
 * 108.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using ThoughtWorks.QRCode.ExceptionHandle;
using ThoughtWorks.QRCode.ErrorCorrect;
using ThoughtWorks.QRCode.Codec.Reader;
using ThoughtWorks.QRCode.Codec.Data;
using System.Web;
using SuperClass;
using Newtonsoft.Json.Linq;
using Alipay.AopSdk;
using SuperClass.Route;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace EvbeVio
{
    /// <summary>
    /// Coupon.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class Coupon : Page
    {
        /// <summary>
        /// The host callback, with the same signature as the cash page. This page sends codes 104,
        /// 106 and 108.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");

        private System.Threading.Thread MainPay_Thread; //下单线程
        private System.Threading.Thread Pay_Thread;
        private string typeName = "coupon";
        private string trade_no = "";

        private decimal PayMoney = 0;
        private decimal Pay_Point = 0;
        private string payBank = "Coupon";
        private string order_sn = "";
        private bool buymessage = false;

        private DateTime TempTime = DateTime.Now;

        /// <summary>
        /// Ticks once a second and counts timeout down. It sets GlovalVariable.overtime when the
        /// count runs out.
        /// </summary>
        private DispatcherTimer screentimer = new DispatcherTimer();
        private CallbackInfo callbackinfo;
        public SendMainHandler sendmainHandler;

        private int timeout = 90;
        /// <summary>
        /// The scanned text, copied out of the box on the UI thread so the worker thread never
        /// reads the control.
        /// </summary>
        private string auth_code = "";
        private string vipcard_no;
        private string vipcard_name;
        private string vipcard_mobile;
        /// <summary>
        /// Set only by a successful redemption in BarpayEvent and read by the confirm button, so
        /// they stay at their defaults until a coupon succeeds.
        /// </summary>
        private string coupon_type;
        private decimal coupon_money;
        private int PayType = 0;
        public Coupon(int money, string order_Sn = "")
        {
            InitializeComponent();
            barcode.Focus();
            // Timestamp, a random number from 0 to 999998 and the store code, joined as text.
            trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + SuperClass.staticVariable.license.store;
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
            // Sends the coupon type in the barcode slot and the coupon amount in the money slot.
            sendmainHandler(108, typeName, coupon_type, coupon_money);
        }
        /// <summary>
        /// Shows the success marks and the confirm button, and hides the prompt labels.
        /// </summary>
        private void UI_SuccessPay()
        {
            payok_icon.Visibility = System.Windows.Visibility.Visible;
            payok_text_1.Visibility = System.Windows.Visibility.Visible;
            payok_text_2.Visibility = System.Windows.Visibility.Visible;

            label_Top.Visibility = System.Windows.Visibility.Hidden;
            lable_text.Visibility = System.Windows.Visibility.Hidden;            
            enterButton.Visibility = System.Windows.Visibility.Visible;
        }

        
        //回到首页
        private void BackHome()
        {
            // Restores the scan prompts after a failed or invalid scan.
            label_Top.Visibility = System.Windows.Visibility.Visible;
            lable_text.Visibility = System.Windows.Visibility.Visible;
            label_Top.Content = "请扫取优惠券条码";
            lable_text.Content = "使用多功能条码枪扫取二维码或条形码";
            barcode.Text = "";
            barcode.Visibility = System.Windows.Visibility.Visible;
            barcode.Focusable = true;
            barcode.Focus();
        }
        //支付计时器
        private void screenTimer(object sender, EventArgs e)
        {            
            // Counting starts at 90. Ticks 1 to 90 bring it to 0, and tick 91 sets overtime,
            // resets the count to 90 and stops the timer.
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
        /// <summary>
        /// An empty order number gives "coupon_se"; any other gives "coupon_hs".
        /// </summary>
        private string GetPrintType()
        {
            string typename = "";
            if (order_sn == "")
            {
                typename = typeName + "_se";
            }
            else
            {
                typename = typeName + "_hs";
            }
            return typename;
        }
        //条码枪
        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            // The scanner ends each code with Return.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Must run first: it copies the text into auth_code, which the thread reads.
                UI_SecondBarPay();
                if (MainPay_Thread != null)
                {
                    MainPay_Thread.Abort();
                }
                MainPay_Thread = new Thread(new ThreadStart(BarpayEvent));
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }
        /// <summary>
        /// Runs on MainPay_Thread, so every UI change and handler call goes through
        /// Dispatcher.Invoke.
        /// </summary>
        private void BarpayEvent()
        {            
            // Needs at least four comma-separated fields. "a,b,c" is rejected without contacting
            // the server.
            if (auth_code.Split(',').Length < 4)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BackHome();
                    sendmainHandler(104, "优惠券条码无效");
                }));
                return;
            }
            FeedBack<JObject> fb = GetBarPay();            
            PostLinkInfo postlink = SuperClass.staticVariable.postlinkinfo;
            // Success needs a good status, code "90000", and exactly this message text. Any other
            // reply shows the server's message.
            if (fb.status == true && ((JObject)fb.result)["code"].ToString() == "90000" && ((JObject)fb.result)["message"].ToString() == "优惠券使用成功")
            {
                coupon_type = ((JObject)fb.result)["type"].ToString();
                coupon_money = Convert.ToDecimal(((JObject)fb.result)["keyword"]);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    UI_SuccessPay();
                    // Type "2" also passes the reply's "money" value in the point slot. Other
                    // types send only "keyword" as the money.
                    if (((JObject)fb.result)["type"].ToString() == "2")
                    {
                        sendmainHandler(106, typeName, ((JObject)fb.result)["type"].ToString(), Convert.ToDecimal(((JObject)fb.result)["keyword"]), Convert.ToDecimal(((JObject)fb.result)["money"]));
                    }
                    else
                    {
                        sendmainHandler(106, typeName, ((JObject)fb.result)["type"].ToString(), Convert.ToDecimal(((JObject)fb.result)["keyword"]));
                    }
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }

        //条码枪第二步
        private void UI_SecondBarPay()
        {
            // Hides the box and takes its focus away, so a second scan cannot be typed while the
            // request runs.
            barcode.Visibility = System.Windows.Visibility.Hidden;
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在获取信息，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止操作";

        }
        
        /// <summary>
        /// For "a,b,c,d", customer is "a", coupon_sn is "c" and series is "d". The second field is
        /// not sent. The request is signed with key 1.
        /// </summary>
        private FeedBack<JObject> GetBarPay()
        {
            string[] data = auth_code.Split(',');
            JObject request = new JObject(
                new JProperty("cashier", Convert.ToString(SuperClass.staticVariable.license.cashier)),
                new JProperty("series", data[3].ToString()),
                new JProperty("customer", data[0].ToString()),
                new JProperty("coupon_sn", data[2].ToString()),
                new JProperty("action", "coupon/use_coupon"),
                new JProperty("t_key", "1_" + GlovalVariable.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[1])));
            // Posts to the store site and waits for the reply.
            return GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request.ToString(Formatting.None), 1, 0, "0");
        }
        /// <summary>
        /// Builds a fresh transaction with member and transaction ids taken from callbackinfo, in
        /// the currency "storepoint". It posts it to the customer site with key 3, keyed by
        /// member_id.
        /// </summary>
        private void Updaterecord()
        {
            Transaction transaction = new Transaction();
            //更新支付方式
            transaction.pay_money = PayMoney; //金额（单位元）
            transaction.order_sn = order_sn;  //订单编号
            transaction.pay_point = Pay_Point;  //威望值
            transaction.pay_type = PublicEvevt.GetPay_Type(typeName); //订单类型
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
            transaction.store_ip = "0:0:0:0";
            transaction.sales_user = "0"; //销售用户
            transaction.store_manager_user = "0"; //店长
            transaction.sales_guide_user = "0";  //导购员
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            transaction.member_id = callbackinfo.member_id; //会员id
            transaction.member_name = callbackinfo.member_name; //姓名
            transaction.member_mobile = callbackinfo.member_mobile; //手机号
            transaction.member_url = "0";
            transaction.transaction_id = callbackinfo.transaction_id; //交易单号
            transaction.device_info = "0"; //微信分配的终端设备号
            transaction.appid = "0"; //微信分配的公众账号ID
            transaction.mch_id = "1"; //微信支付分配的商户号
            transaction.trade_type = "0";  //入账
            transaction.fee_type = "storepoint"; //货币
            transaction.bank_type = payBank; //支付工具
            transaction.time_end = PublicEvevt.GetTimeStamp(); //支付完成发起时间
            transaction.coupon_total_money = "0";  //优惠金额 
            transaction.coupon_count = "0"; //优惠券个数
            transaction.coupon_id = "0";    //优惠券代码
            transaction.coupon_fee_money = "0";  //优惠券价格                       
            transaction.trade_no = trade_no; //交易单号
            transaction.out_trade_no = trade_no; //微信订单号
            transaction.action = "transactions/add_transaction_records";
            transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
            GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.customer_Website, JsonConvert.SerializeObject(transaction), 3, 2, callbackinfo.member_id);
        }
    }
}
