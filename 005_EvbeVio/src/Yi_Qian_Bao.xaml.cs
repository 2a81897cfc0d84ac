/*
 * Charges the amount typed in ModifyMoney and reports the result. The constructor fills the box.
 * TextChanged keeps the text in "￥" form and copies it into PayMoney. Releasing enterButton checks
 * the text, calls the native MapService on the UI thread, and on a return of 0 with response code
 * "00" starts UpdateInfo on a background thread. UpdateInfo posts one shared transaction object to
 * several servers and then prints. Every outcome goes to the host through sendmainHandler, which
 * must be assigned before the first click or double-click.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using SuperClass;
using SuperClass.Route;
using System.Net.Sockets;
namespace EvbeVio
{
    /// <summary>
    /// yiqianbao.xaml 的交互逻辑
    /// </summary>
    public partial class Yi_Qian_Bao : Page
    {
        #region 参数设置
        /// <summary>
        /// 定义平安银行的平台编号 
        /// </summary>
        private string typeName = "yi_qian_bao";
        /// <summary>
        /// 定义平安银行的平安银行 
        /// </summary>
        private string payBank = "平安银行";
        /// <summary>
        /// 定义交易编号 
        /// </summary>
        private string order_sn = "";
        /// <summary>
        /// 定义平安银行的TIMEOUT-->90秒 
        /// </summary>
        private int timeout = 90;
        /// <summary>
        /// 本次交易的金额
        /// </summary>
        private decimal PayMoney = 0;
        /// <summary>
        /// 本次交易的积分
        /// </summary>
        private decimal Pay_Point = 0;
        /// <summary>
        /// create_transaction 移动
        /// </summary>
        private Transaction transaction = new Transaction();
        /// <summary>
        /// 回调类型
        /// </summary>
        private int PayType = 3;
        /// <summary>
        /// 交易流水号
        /// </summary>
        private string trade_no;
        /// <summary>
        /// 是否下载的购物清单
        /// </summary>
        private bool buymessage = false;
        /// <summary>
        /// 回调数据类型
        /// </summary>
        private CallbackInfo callbackinfo;
        /// <summary>
        /// 设置面板的线程
        /// </summary>
        private Thread MainPay_Thread = null;
        /// <summary>
        /// Kept in fields so that a later run can abort the earlier thread before it starts a new
        /// one.
        /// </summary>
        private Thread Company_Thread = null;
        private Thread Api_Thread = null;

        /// <summary>
        /// MapService fills this through its ref argument. enterButton_MouseLeftButtonUp reads
        /// ResponseCode from it once the call returns.
        /// </summary>
        private YiqianbaoResponse response;

        /// <summary>
        /// 通知主界面的委托
        /// </summary>
        public delegate void SendMainHandler(int code, string typename, string barcode = "", decimal money = 0, decimal point = 0, string out_trade_no = "", string transaction_id = "");
        /// <summary>
        /// Invoked with no null check. The page sends code 101 or 102 with typeName, 108 on
        /// success, and 104 with a message passed in the typename parameter.
        /// </summary>
        public SendMainHandler sendmainHandler;

        /// <summary>
        /// The request is marshalled as one ANSI string and the response struct is filled in place.
        /// The caller treats a return of 0 as a completed call and then checks ResponseCode.
        /// </summary>
        [DllImport(@"C:\pinganpay\prepay\p_mapservice.dll",CharSet=CharSet.Ansi)]   
        static extern int MapService(string request, ref YiqianbaoResponse response);

      

        #endregion
        #region //构造函数
        /// <summary>
        /// 构造函数-写入支付方式及金额
        /// </summary>
        /// <param name="money">收款金额</param>
        /// <param name="order_Sn">订单编号</param>
        public Yi_Qian_Bao(decimal money,string order_Sn="")
        {
            // InitializeComponent must run first, because the next line sets Text, which fires
            // ModifyMoney_TextChanged on controls that must already exist.
            InitializeComponent();
            // The "N" format gives two decimals, so 12.5 becomes "12.50". TextChanged then makes
            // it "￥12.50" and sets PayMoney to 12.50.
            this.ModifyMoney.Text = money.ToString("N");
            this.ModifyMoney.Focus();
            // Joins a timestamp, an unpadded random number from 0 to 999998 and the store code.
            // Its length therefore varies, and Yiqianbao_pay takes only its last characters.
            this.trade_no = PublicEvevt.GetTimeStamp() + (new Random()).Next(0, 999999) + SuperClass.staticVariable.license.store;
            this.order_sn = order_Sn;
        }
        #endregion

        #region //返回扫码界面调用的函数
        /// <summary>
        /// 返回扫码界面调用的函数
        /// </summary>
        public void backPayHome()
        {
            // Puts the page back in its starting state so the clerk can confirm an amount again.
            this.label_Top.Content = "请确认收款金额";
            this.lable_text.Content = "双击修改收款金额";
            this.enterButton.IsEnabled = true;
            this.ModifyMoney.IsEnabled = true;
            this.ModifyMoney.Opacity = 1;
            this.enterButton.Visibility = Visibility.Visible;
            this.text_back.Visibility = Visibility.Hidden;
            this.textBlock.Text = "确认金额";
            // The same green as the enterButton background in the XAML.
            this.enterButton.Background = new SolidColorBrush(Color.FromArgb(255, 63, 184, 56));
            this.enterButton.Opacity = 1;            
            this.ModifyMoney.Focus(); 
        }
        #endregion

        #region //委托事件注册协议
        /// <summary>
        /// 等于百分之六十的透明度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enterButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dims the button while it is held. MouseLeftButtonUp sets it back to full opacity.
            this.enterButton.Opacity = 0.6;
        }
        /// <summary>
        /// 等于百分之一百的透明度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void enterButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //"等于百分之一百的透明度
            this.enterButton.Opacity = 1;           
            // 调用通知主界面支付面板显示
            this.sendmainHandler(102, typeName);
            // A length of 1 or less means nothing follows "￥", so code 104 is sent with an
            // empty-amount message.
            if (this.ModifyMoney.Text.Length > 1)
            {
                // Skips the "￥" prefix. For example, "￥0.00" gives 0 and leads to the zero-amount
                // 104 message.
                if (Convert.ToDecimal(this.ModifyMoney.Text.Substring(1)) > 0)
                {
                    // This call blocks the UI thread until the native library returns. A non-zero
                    // return or a code other than "00" sends no further message.
                    if (Yiqianbao_pay() == 0)
                    {
                        if (response.ResponseCode == "00")
                        {
                            this.sendmainHandler(108, typeName, order_sn, PayMoney);
                            // Waits for any earlier recording thread so that only one UpdateInfo
                            // runs at a time per page.
                            Thread previousPay_Thread = MainPay_Thread;
                            MainPay_Thread = new Thread(() => { if (previousPay_Thread != null) previousPay_Thread.Join(); UpdateInfo(); });
                            // As a background thread it does not keep the process alive after the
                            // window closes.
                            MainPay_Thread.IsBackground = true;
                            MainPay_Thread.Start();
                        }                       
                    }  
                }
                else
                {
                    this.sendmainHandler(104, "付款金额不能为'0'");
                }
            }
            else
            {
                this.sendmainHandler(104, "付款金额不能为空");
            }
        }
        #endregion

        #region //文本框变化监听 
        private void ModifyMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the last character is removed. For example, "￥1.234" becomes "￥1.23".
            if (this.ModifyMoney.Text.IndexOf(".") != -1)
            {
                if (this.ModifyMoney.Text.Split('.')[1].Length > 2)
                {
                    // Assigning Text raises TextChanged again. The second pass finds the text
                    // already formed and makes no change, which ends the recursion.
                    this.ModifyMoney.Text = this.ModifyMoney.Text.Substring(0, this.ModifyMoney.Text.Length - 1);
                }
            }
            if (ModifyMoney.Text != "")
            {
                // Adds the currency sign. For example, typing "5" gives "￥5", and a leading "."
                // gives "￥0.".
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
                    if (ModifyMoney.Text.Length == 2)
                    {
                        // Covers the case where the box held only "￥" and "." was typed.
                        if(ModifyMoney.Text=="￥.")
                        {
                            this.ModifyMoney.Text = "￥0.";
                        }
                    }
                }
                // Rewriting Text moves the caret, so it is put back at the end for the next
                // keystroke.
                this.ModifyMoney.SelectionStart = this.ModifyMoney.Text.Length;

                if (ModifyMoney.Text.Length > 1)
                {
                    // Keeps PayMoney in step with the box. UpdateTransaction later records this
                    // value.
                    PayMoney = Convert.ToDecimal(ModifyMoney.Text.Substring(1));
                }
            }
        }
        #endregion 
        
        #region //屏蔽键盘非法输入 
        private void ModifyMoney_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows digits from either key row and Return. A decimal point is allowed only while
            // the text has none. Every other key is marked handled and never reaches the box.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Return || (e.Key == Key.Decimal && ModifyMoney.Text.IndexOf(".") == -1) || (e.Key == Key.OemPeriod && ModifyMoney.Text.IndexOf(".") == -1))
            {

            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion
        
        #region //文本框失去焦点
        private void ModifyMoney_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ModifyMoney.Text != "" && ModifyMoney.Text != "￥0" && ModifyMoney.Text != "￥0.")
            {

            }
        }
        #endregion

        #region 双击编辑界面，返回上级菜单

        private void ModifyMoney_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the amount sends code 101 to the host.
            this.sendmainHandler(101, typeName);
        }

        #endregion

        #region //扫描验证结束后通知服务器和平台
        /// <summary>
        /// 获取打印类型
        /// </summary>
        private string GetPrintType()
        {
             string type="";
             // An empty order_sn gives "yi_qian_bao_se", and any order number gives
             // "yi_qian_bao_hs".
             if (this.order_sn == "")
             {
                 type = this.typeName + "_se";
             }
             else
             {
                 type = this.typeName + "_hs";
             }
            return type;
        }
        /// <summary>
        /// Runs on MainPay_Thread. The sale is recorded first, and printing is tried only
        /// afterwards.
        /// </summary>
        private void UpdateInfo()
        {
            UpdateTransaction();
            // Printing happens only when GlovalVariable.softvison is false.
            if (!GlovalVariable.softvison)
            {
                //调用打印封装类来实现打印
                FeedBack<JObject> msg = PublicEvevt.CheckPrinter();
                if (msg.status)
                {
                    callbackinfo = new CallbackInfo();
                    callbackinfo.type = GetPrintType();
                    callbackinfo.order_sn = this.order_sn;
                    callbackinfo.out_trade_no = this.trade_no;
                    // Only the constructor is called, and the object is not kept.
                    new PrintPay(callbackinfo);
                }
                else
                {
                    // Runs on a worker thread, so the host call is marshalled to the UI thread
                    // through the Dispatcher.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.sendmainHandler(104, msg.message);
                    }));
                }
            }
        }
        private FeedBack<JObject> UpdateTransaction()
        {
            // Refills the single shared transaction field. The member, API and company posts all
            // serialize this same object after changing only t_key and trade_type.
            this.transaction.pay_money = this.PayMoney;
            this.transaction.order_sn = this.order_sn;
            this.transaction.pay_point = this.Pay_Point;
            this.transaction.pay_type = PublicEvevt.GetPay_Type(this.typeName);
            this.transaction.pay_style = PayType;
            this.transaction.pay_status = PublicEvevt.GetPay_Status(this.typeName);
            this.transaction.company = SuperClass.staticVariable.license.company;
            this.transaction.filale = SuperClass.staticVariable.license.filiale;
            this.transaction.store = SuperClass.staticVariable.license.store;
            this.transaction.cashier = SuperClass.staticVariable.license.cashier;
            this.transaction.store_name = SuperClass.staticVariable.license.store_name;
            this.transaction.store_country = SuperClass.staticVariable.license.store_country;
            this.transaction.store_province = SuperClass.staticVariable.license.store_province;
            this.transaction.store_city = SuperClass.staticVariable.license.store_city;
            this.transaction.store_area = SuperClass.staticVariable.license.store_area;
            this.transaction.store_address = SuperClass.staticVariable.license.store_address;
            this.transaction.store_tel = SuperClass.staticVariable.license.store_tel;
            //经营地址坐标
            this.transaction.store_gps_x = SuperClass.staticVariable.license.store_gps_x;
            this.transaction.store_gps_y = SuperClass.staticVariable.license.store_gps_y;

            // These fields are sent as the fixed text "0" in every record.
            this.transaction.store_ip = "0:0:0:0";
            this.transaction.sales_user = "0";//店员编号
            this.transaction.store_manager_user = "0";//管理人员编号
            this.transaction.sales_guide_user = "0";//导购编号
            this.transaction.sales_name = "0";//导购姓名
            this.transaction.sales_url = "0";//导购URL
            this.transaction.store_manager_name = "0";// 店长姓名
            this.transaction.sales_guide_name = "0";//导购姓名
            this.transaction.member_id = "0";
            this.transaction.member_name = "0";
            this.transaction.member_mobile = "0";
            this.transaction.member_url = "0";
            // transaction_id, trade_no and out_trade_no all carry the locally built trade_no.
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
            this.transaction.action = "transactions/add_transaction_records";
            this.transaction.t_key = PublicEvevt.GetTKey(); 
            // The store post runs on this thread, and its result is what the method returns.
            FeedBack<JObject> Message = GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(this.transaction), GlovalVariable.process);
            //会员VIP卡
            if (GlovalVariable.vip_card != null)
            {
                // Applies only when a member card is present. The server route is chosen from the
                // card's first four characters, and the post runs before the other threads start,
                // so it sends trade_type "1".
                this.transaction.trade_type = "1";
                this.transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0,4)).url, JsonConvert.SerializeObject(this.transaction), 3, 2, GlovalVariable.vip_card);
            }
            // The API and company posts run on their own threads. Both change t_key on the same
            // transaction object and serialize it, and both set trade_type back to "0".
            if (Api_Thread != null) Api_Thread.Abort();
            Api_Thread = new Thread(new ThreadStart(UpdateInfo_Api));
            Api_Thread.IsBackground = true;
            Api_Thread.Start();
            // Company records are sent only when the license company is set and is not "0".
            if (SuperClass.staticVariable.license.company != null && SuperClass.staticVariable.license.company != "" && SuperClass.staticVariable.license.company != "0")
            {
                if (Company_Thread != null) Company_Thread.Abort();
                Company_Thread = new Thread(new ThreadStart(UpdateInfo_Company));
                Company_Thread.IsBackground = true;
                Company_Thread.Start();
            } 
            return Message;
        }
        private void UpdateInfo_Company()
        {
            // trade_type is reset here because the member post may have left it at "1".
            this.transaction.trade_type = "0";
            this.transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[7]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.Company_Website, JsonConvert.SerializeObject(this.transaction), 7, 5, SuperClass.staticVariable.license.company);
        }
        private void UpdateInfo_Api()
        {
            this.transaction.trade_type = "0";
            this.transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(this.transaction), 5, 0, "0");
        }
        #endregion
        /// <summary>
        /// 平安易钱包付款
        /// </summary>
        /// <returns></returns>
        private int Yiqianbao_pay()
        {
            YiqianbaoRequest request;
            request = new YiqianbaoRequest();
            request.PlatNo = "12";
            request.CashRegNo = "1001M3"; //6
            request.CasherNo = "000000";  //6
            request.StoreNo = "0000000000000000000";  //19
            // Uses the last six characters of trade_no as the trace number.
            request.CashTraceNo = this.trade_no.Substring(this.trade_no.Length-6);  //6
            request.CardType = "01";
            request.TransType = "00";
            // Converts yuan to fen, left-padded to twelve digits. For example, "￥12.50" gives 12.5
            // × 100 = 1250, which becomes "000000001250".
            request.TransAmount = (Convert.ToDecimal(ModifyMoney.Text.Substring(1))*100).ToString("0").PadLeft(12,'0'); //12
            request.OriginAmount = "000000000000"; //12
            // BusinessDay and OriginDate are both set to today's local date.
            request.BusinessDay = System.DateTime.Now.ToString("yyyyMMdd"); //8
            request.OriginDate = System.DateTime.Now.ToString("yyyyMMdd"); //8
            // Uses only the last character of trade_no.
            request.OriginReference = this.trade_no.Substring(this.trade_no.Length - 1);
            request.OriginTraceNo = "123456";   //6
            request.NeedPrint = "00";  //2
            request.Trk2 = "1234567891234567891234567891234567890";
            request.Password = "123456"; //6
            request.Reserved1 = "123456789123456789123456789123456789012345678901";
            request.Reserved2 = "123456789123456789123456789123456789012345678901";
            request.Reserved3 = "123456789123456789123456789123456789012345678901";
            request.Reserved4 = "123456789123456789123456789123456789012345678901";
            request.Reserved5 = "123456789123456789123456789123456789012345678901";
            request.lrc = "012";

            // A new response struct is created for every call, so no earlier result can carry
            // over.
            response = new YiqianbaoResponse();
            // The fields are joined in a fixed order with no separators, so each field must have
            // exactly its width or every later field shifts.
            return MapService(request.PlatNo + request.CashRegNo + request.CasherNo + request.StoreNo + request.CashTraceNo + request.CardType + request.TransType + request.TransAmount + request.OriginAmount + request.BusinessDay + request.OriginDate + request.OriginReference + request.OriginTraceNo + request.NeedPrint + request.Trk2 + request.Password + request.Reserved1 + request.Reserved2 + request.Reserved3 + request.Reserved4 + request.Reserved5 + request.lrc, ref response);
        }
    }
}
