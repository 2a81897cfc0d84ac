/*
 * Redeems a scanned electronic movie ticket on a WPF page. Pressing Return in the barcode box
 * copies its text and hides the box. A background thread then splits the text, posts a ticket-use
 * request and passes the outcome back to the UI thread. Success shows a panel with a confirm
 * button. Failure restores the prompt and sends code 104 to the host. The host receives every
 * result through the sendmainHandler delegate, which it must assign before any scan or button
 * release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using SuperClass;
using Newtonsoft.Json;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.ServiceModel;
using ThoughtWorks.QRCode.Codec;

namespace EvbeVio
{
    /// <summary>
    /// MovieTicket.xaml 的交互逻辑
    /// </summary>
    public partial class MovieTicket : Page
    {
        private System.Windows.Threading.DispatcherTimer screentimer = new System.Windows.Threading.DispatcherTimer();
        private System.Threading.Thread MainPay_Thread;
        private System.Threading.Thread Pay_Thread;
        private string trade_no;
        private decimal PayMoney;
        private decimal Pay_Point;
        private bool buymessage;
        private CallbackInfo callbackinfo;
        //传入消息委托
        public SendMainHandler sendmainHandler;
        private string typeName = "coupon";
        private string auth_code;
        private string vipcard_no;
        private string vipcard_name;
        private string vipcard_mobile;
        private string coupon_type;
        private decimal coupon_money;
        private int PayType;
        private string payBank = "Coupon";
        private string order_sn = "";
        /// <summary>
        /// Tick counter for screenTimer, starting at 90 and set back to 90 each time it runs out.
        /// </summary>
        private int timeout = 90;

        /// <summary>
        /// Signature the host implements. The codes sent here are 108 for the confirm button and
        /// 104 for a failed redemption, whose message travels in the typename slot.
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");

        public MovieTicket()
        {
            InitializeComponent();
            // Focus goes to the barcode box so scanner keystrokes, ending in Return, reach
            // barcode_KeyDown.
            barcode.Focus();
        }

        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 0.6;
        }

        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            enterButton.Opacity = 1;
            // Releasing the button restores full opacity and forwards code 108 with typeName and
            // the coupon fields to the host.
            sendmainHandler(108, typeName, coupon_type, coupon_money);
        }

        private DateTime TempTime = DateTime.Now;
        private void UI_SuccessPay()
        {

            payok_icon.Visibility = System.Windows.Visibility.Visible;
            payok_text_1.Visibility = System.Windows.Visibility.Visible;
            payok_text_2.Visibility = System.Windows.Visibility.Visible;

            label_Top.Visibility = System.Windows.Visibility.Hidden;
            lable_text.Visibility = System.Windows.Visibility.Hidden;
            enterButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void BackHome()
        {
            label_Top.Visibility = System.Windows.Visibility.Visible;
            lable_text.Visibility = System.Windows.Visibility.Visible;
            label_Top.Content = "请扫取优惠券条码";
            lable_text.Content = "使用多功能条码枪扫取二维码或条形码";
            barcode.Text = "";
            barcode.Visibility = System.Windows.Visibility.Visible;
            barcode.Focusable = true;
            barcode.Focus();
        }

        private void screenTimer(object sender, EventArgs e)
        {
            // Starting from 90, the first 90 ticks count down to 0. The 91st tick sets
            // GlovalVariable.overtime, resets the counter and stops the timer.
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
        /// 获取小票模板类型
        /// </summary>
        /// <returns></returns>
        private string GetPrintType()
        {
            string print_type = "";
            // Picks the receipt template suffix: with order_sn empty the result is "coupon_se",
            // otherwise "coupon_hs".
            if (order_sn == "")
            {
                print_type = typeName + "_se";
            }
            else
            {
                print_type = typeName + "_hs";
            }
            return print_type;
        }


        private void barcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // UI_SecondBarPay must run first on the UI thread, because it copies barcode.Text
                // into auth_code, which the worker thread then reads.
                UI_SecondBarPay();
                // Any earlier lookup thread is aborted, so only the newest request's result
                // reaches the screen.
                if (MainPay_Thread != null) { this.MainPay_Thread.Abort(); }
                MainPay_Thread = new System.Threading.Thread(new System.Threading.ThreadStart(BarpayEvent));
                // Runs as a background thread so a pending request does not keep the application
                // alive at exit.
                MainPay_Thread.IsBackground = true;
                MainPay_Thread.Start();
            }
        }

        /// <summary>
        /// 条码支付事件
        /// </summary>
        private void BarpayEvent()
        {
            FeedBack<Newtonsoft.Json.Linq.JObject> fb = GetBarPay();
            // status is tested first, so result is never indexed when the request failed or the
            // input was rejected before sending.
            if (fb.status && fb.result["code"].ToString() == "90000")
            {
                // Dispatcher.Invoke is needed because this code runs on the worker thread, and WPF
                // controls may only be touched by the thread that owns them.
                this.Dispatcher.Invoke(new Action(delegate
                {
                    UI_SuccessPay();
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    BackHome();
                    sendmainHandler(104, fb.message);
                }));
            }
        }

        private void UI_SecondBarPay()
        {
            barcode.Visibility = System.Windows.Visibility.Hidden;
            // Hiding the box and making it unfocusable stops further scans from re-entering
            // barcode_KeyDown while the request runs.
            barcode.Focusable = false;
            auth_code = barcode.Text;
            label_Top.Content = "正在获取信息，请耐心等待...";
            lable_text.Content = "如长时间无响应，请终止操作";
        }

        private FeedBack<Newtonsoft.Json.Linq.JObject> GetBarPay()
        {
            // Input must have exactly two comma-separated parts. "A,B" sends ticket_sn "B" and
            // passes "A" as the last POSTInterface argument. An empty string, "B" alone or "A,B,C"
            // fails here with the message and sends no request.
            string[] auth_code_arr = auth_code.Split(new char[] { ',' });
            if (auth_code_arr.Length != 2)
            {
                return new FeedBack<JObject>{status = false,message = "无效电影票"};
            }
            // The JSON body is built by string concatenation. Its t_key joins the prefix "3_" with
            // the decrypted fourth entry of T_Key.
            return GlovalVariable.superclass.POSTInterface(staticVariable.customer_Website, @"{""ticket_sn"": " + JsonConvert.ToString(auth_code_arr[1]) + @",""action"":""ticket/use_electronic_ticket"",""t_key"":""3_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[3]) + @"""}", 3, 2, auth_code_arr[0]);
        }
    }
}
