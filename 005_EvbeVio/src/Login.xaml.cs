/*
 * Decides at start-up whether this machine can sign in from a stored licence or must first be
 * activated, and drives a five-step registration wizard for new merchants. The constructor starts
 * background threads for the device fingerprint, server addresses and other start-up checks, then
 * runs AutoLogin on the UI thread. The wizard is a 1610-wide grid of five 322-wide columns inside
 * a clipped 322x376 canvas: it slides vertically in and out through Canvas.Top and between steps
 * through Canvas.Left. LeftPoint, RightPoint and the static storyboard AESB are shared by every
 * animation path. Worker threads read and write controls only through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SuperClass;
using SuperClass.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass.Route;
using System.Windows.Media.Animation;
using System.Threading;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// Login.xaml 的互動邏輯
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// One-second timer that hides the message label on its first tick, so each MessageInfo
        /// text stays visible for about one second.
        /// </summary>
        DispatcherTimer errorMessage = new DispatcherTimer();//消息提示timer
        /// <summary>
        /// Ticks once a second while the SMS resend countdown runs; phonecode_Tick decrements
        /// countdownSeconds and restores the send button when it runs out.
        /// </summary>
        DispatcherTimer phonecode = new DispatcherTimer();//发送验证码timer
        /// <summary>
        /// Holds the most recent animation built by AnimationEvent; being static, it is shared by
        /// every Login instance.
        /// </summary>
        static DoubleAnimation AE;
        /// <summary>
        /// Current storyboard. AnimationEvent appends to it, so each caller assigns a new
        /// Storyboard first and the Completed handlers clear its children afterwards.
        /// </summary>
        internal static Storyboard AESB;//动画 
        /// <summary>
        /// Key handed to GetSystemKey when the stored licence is read in GetLicenseFile.
        /// </summary>
        string tokenkey = "<TOKEN_KEY>";//前后端交互密码
        /// <summary>
        /// Non-null only while a registration submit runs. RegEvent case 7 starts a thread only
        /// when this is null and registevent resets it at the end, so repeated clicks do not send a
        /// second registration.
        /// </summary>
        Thread registerThread = null;//注册线程
        /// <summary>
        /// Canvas.Left where the next horizontal slide starts, read from the grid's current
        /// position before animating.
        /// </summary>
        double RightPoint;
        /// <summary>
        /// Target Canvas.Left of the wizard grid: 0, -322, -644, -966 and -1288 show columns 0 to
        /// 4. Each step adds or subtracts exactly one column width.
        /// </summary>
        double LeftPoint;
        /// <summary>
        /// Same guard as registerThread, for the SMS-code thread; GetCode sets it back to null when it
        /// finishes.
        /// </summary>
        Thread PhoneCode = null;//验证码线程
        /// <summary>
        /// Seconds left in the resend countdown, restarted at 60 whenever a code is sent.
        /// </summary>
        int countdownSeconds = 60;


        public Login()
        {
            // Must run before any named control is touched below.
            InitializeComponent();//对界面做初始化操作
            // Has to be set before AutoLogin, because CheckLiceseFile builds every licence file
            // path from it, giving the SuperCashier folder under the user's local application
            // data.
            staticVariable.rootDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\SuperCashier\\";

            //检查序列号激活等功能移到线程中执行
            Thread check = new Thread(new ThreadStart(Activate_SN));
            // Background threads do not keep the process alive once every window has closed.
            check.IsBackground = true;
            check.Start();
            // Runs on its own background thread so the window does not wait for it.
            Thread canet = new Thread(GlovalVariable.superclass.CheckMySql);
            canet.IsBackground = true;
            canet.Start();

            // Fills screen count and server addresses in parallel with AutoLogin below.
            Thread init = new Thread(InitializeSystem);
            init.IsBackground = true;
            init.Start();

            // Runs synchronously; when a licence is found it shows the main window and closes this
            // one through login().
            AutoLogin();

            // Fills the static province, city and district lists. Setting the province index to 0
            // raises SelectionChanged, which cascades to fill the city and then the district
            // combo.
            new GetDistrict().get_district();
            comboBox_province.ItemsSource = GetDistrict.province_list;
            comboBox_province.DisplayMemberPath = "region_name";
            comboBox_province.SelectedValuePath = "region_id";
            comboBox_province.SelectedIndex = 0;

            errorMessage.Tick += new EventHandler(errorMessage_Tick);
            // The handlers are attached here once, so every later Start reuses the same one-second
            // interval.
            errorMessage.Interval = TimeSpan.FromSeconds(1);
            phonecode.Tick += new EventHandler(phonecode_Tick);
            phonecode.Interval = TimeSpan.FromSeconds(1);
        }

        #region 界面操作
        /// <summary>
        /// 鼠标离开窗口控件事件
        /// </summary>
        private void click_MouseLeave(object sender, MouseEventArgs e)
        {
            // Shared by the close Grid and the Label buttons; the sender's runtime type name picks
            // the cast, so only Grid or Label senders may be wired to it.
            if (sender.GetType().Name == "Grid")
                ((Grid)sender).Opacity = 1.0;
            else
                ((Label)sender).Opacity = 1.0;
        }

        /// <summary>
        /// 鼠标按住窗口控件上事件
        /// </summary>
        private void click_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same Grid-or-Label rule as click_MouseLeave; half opacity marks the pressed state
            // until mouse-up or mouse-leave restores it.
            if (sender.GetType().Name == "Grid")
                ((Grid)sender).Opacity = 0.5;
            else
                ((Label)sender).Opacity = 0.5;
        }

        /// <summary>
        /// 关闭事件窗口控件
        /// </summary>
        private void Close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Restores the pressed look before closing, in case the window is kept and shown
            // again.
            closeAuto.Opacity = 1.0;
            this.Close();
        }


        /// <summary>
        /// 鼠标左键按下主窗口动作事件
        /// </summary>
        private void more_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // With no system title bar, the transparent 40-pixel strip at the top acts as the drag
            // handle; DragMove needs the left button held down, which this event guarantees.
            this.DragMove();
        }
        #endregion

        #region 白服界面独有------注册事件，激活事件
        /// <summary>
        /// 激活事件
        /// </summary>
        private void activation_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up replaces the mouse-leave reset as the normal way the pressed look ends.
            activation_button.Opacity = 1.0;

            // Keys shorter than 29 characters are rejected before any network call; longer keys
            // are sent as typed.
            if (activation_num.Text.Length < 29)
            {
                MessageBox.Show("你的激活密钥位数不正确");
                return;
            }
            // Sends the key together with the device fingerprint JSON that Activate_SN stored in
            // TokenKey.
            FeedBack<JObject> res = GlovalVariable.superclass.POSTActivateSend("api.cashdesk.example", activation_num.Text, staticVariable.TokenKey);


            // Only a successful activation switches the window from the activation panel to the
            // sign-in panel.
            if (res.status == true)
            {
                Login_Panel.Visibility = System.Windows.Visibility.Visible;
                Active_Panel.Visibility = System.Windows.Visibility.Hidden;
                // Same start sequence as AutoLogin: read the licence, create the main window, show
                // it from a helper thread that marshals back to the UI, then login() closes this
                // window.
                if (GetLicenseFile() == true)
                {
                    GlovalVariable.evbeVio = new evbevio();
                    Thread openevbevio = new Thread(new ThreadStart(OpenEvbevio));
                    openevbevio.IsBackground = true;
                    openevbevio.Start();
                    login();
                }
                else
                    MessageBox.Show("注册成功,但文件无法解密,请联系领美软件科技 400 000 0000");
            }
            else
            {
                // The server's own failure text is shown unchanged.
                MessageBox.Show(res.message);
            }
        }
        /// <summary>
        /// 注册事件(白服独有)
        /// </summary>
        private void regist_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clears every wizard field and error marker so a new registration starts blank.
            regist_store.Opacity = 1.0;
           
            activation_num.Text = "";
            
            store_name.Text = "";
            name.Text = "";
            mobile_phone.Text = "";
            mobile_phone_code.Text =  "";

            company.Text = "";
            filiale.Text = "";
            store.Text = "";
            store_tel.Text = "";

            services_error.Visibility = System.Windows.Visibility.Hidden;
            company_error.Visibility = System.Windows.Visibility.Hidden;
            filiale_error.Visibility = System.Windows.Visibility.Hidden;
            store_error.Visibility = System.Windows.Visibility.Hidden;

            // Clearing the province re-runs the cascade with a null value, which Convert.ToInt32
            // turns into 0, so the city list is rebuilt from entries whose parent_id is 0.
            comboBox_province.SelectedIndex = -1;
            comboBox_city.SelectedIndex = -1;
            comboBox_district.SelectedIndex = -1;

            reg_addr.Text = "";
            tonken.Content = "";



            // Resets the wizard to column 0 and parks it just below the view; AEbutton sees Top
            // 376 and therefore slides it up.
            LeftPoint = 0.0;
            RightPoint = 0.0;
            Canvas.SetLeft(regist, LeftPoint);
            Canvas.SetTop(regist, 376.0);
            AEbutton();
            // The small button above the panel becomes its close control while the wizard is open.
            button.Visibility = System.Windows.Visibility.Visible;
        }
        #endregion
        #region 设备信息函数调用和用户信息等函数调用--------------------------------
        //激活SN
        private void Activate_SN()
        {

            // Builds the fingerprint from CPU, disk and MAC values plus the current local time.
            // The time is formatted with the current culture, so the JSON differs on every call.
            staticVariable.TokenKey = JsonConvert.SerializeObject(new Activate
            {
                cpu = GlovalVariable.superclass.GetCPU(),
                hd = GlovalVariable.superclass.GetHD(),
                mac = GlovalVariable.superclass.GetMAC(),
                time = System.DateTime.Now.ToString()

            });

        }

        /// <summary>
        /// Runs on a background thread at start-up; it only writes static configuration values.
        /// </summary>
        private void InitializeSystem()
        {
            //获取当前显示器数量
            staticVariable.ScreenNum = GlovalVariable.superclass.GetScreen().GetLength(0);

            //获取下位机信息
            staticVariable.Store_Website = RouteOperator.GetServerRouteByid(staticVariable.cashier.Substring(0, 4)).url;
            staticVariable.Collect_Website = "collect.cashdesk.example";
            staticVariable.customer_Website = "customer.cashdesk.example";
            staticVariable.Leadbrand_Website = "brand.cashdesk.example";
            staticVariable.File_Website = "file.cashdesk.example";
            staticVariable.Company_Website = "company.cashdesk.example";
            staticVariable.NGO_Website = "ngo.cashdesk.example";

            // Stored for later use by code outside this window.
            staticVariable.InterfaceKey = "<INTERFACE_KEY>";//自动生产机密文件

        }


        /// <summary>
        /// 自动登录,物理机里有Record时自动登录
        /// </summary>
        private void AutoLogin()
        {
            //检测是否注册(文件是否存在)
            if (CheckLiceseFile())
            {
                //检测是否记住密码
                if (GetLicenseFile() == true)
                {
                    // The main window is created here on the UI thread, but shown from a helper
                    // thread through the dispatcher.
                    GlovalVariable.evbeVio = new evbevio();
                    Thread openevbevio = new Thread(new ThreadStart(OpenEvbevio));
                    openevbevio.IsBackground = true;
                    openevbevio.Start();

                    // Both branches end in login(); they differ only in how the remember-password
                    // and auto-login boxes are ticked. The password box gets placeholder
                    // asterisks, never the stored password.
                    if (GlovalVariable.userinfo.auto_login == false)
                    {
                        if (GlovalVariable.userinfo.remember_pass == true)
                        {
                            password.Password = "******";
                            checkPassword.IsChecked = true;
                        }
                        else
                        {
                            password.Password = "";
                            checkPassword.IsChecked = false;
                        }
                        checkAutoLogin.IsChecked = false;
                        login();
                    }
                    else
                    {
                        checkAutoLogin.IsChecked = true;
                        login();
                    }
                }
            }

        }

        /// <summary>
        /// 获取系统许可证
        /// </summary>
        /// <returns></returns>
        private bool GetLicenseFile()
        {
            // Starts as false so every failing path reports no licence.
            bool status = false;
            // Called with 2 before the key is read on every call, from auto-login and from
            // activation alike.
            setupSystem.SetSystem(2);
            try
            {
                // A false result is reported quietly as false; only an exception produces the
                // message box.
                if (GlovalVariable.superclass.GetSystemKey(tokenkey))
                {

                    staticVariable.license = GlovalVariable.superclass.GetLicense();
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception er)
            {
                // The message box blocks the calling thread until dismissed, then the method
                // returns false.
                MessageBox.Show("获取解密的License文件失败,请确保是一机一个用户," + er.Message);
                status = false;
            }
            return status;

        }

        /// <summary>
        /// 检查关键文件是否存在，并且更新UI
        /// </summary>
        /// <returns></returns>
        private bool CheckLiceseFile()
        {

            // All four data files must exist in rootDirectory; if any one is missing, the
            // activation panel is shown instead.
            if (File.Exists(staticVariable.rootDirectory + "SuperClass.dat") == true &&
            File.Exists(staticVariable.rootDirectory + "SuperLicense.dat") == true &&
            File.Exists(staticVariable.rootDirectory + "InterfaceINI.dat") == true &&
            File.Exists(staticVariable.rootDirectory + "UserData.dat") == true)
            {
                // Copies the stored user name into the static login fields (the file holds no
                // password; GetLicense sets it from the licence) and keeps the whole record for
                // AutoLogin's checkbox decisions.
                UserInfo userinfo = UserInfo.GetUserInfo(staticVariable.rootDirectory + "UserData.dat");  //获取UserData信息
                GlovalVariable.userinfo = userinfo;
                staticVariable.loginname = userinfo.user;
                staticVariable.loginpassword = userinfo.pass;

                Login_Panel.Visibility = System.Windows.Visibility.Visible;
                Active_Panel.Visibility = System.Windows.Visibility.Hidden;
                // Focus goes to the field the user most likely needs next: the password on
                // sign-in, the key on activation.
                password.Focus();
                return true;
            }
            else
            {
                Login_Panel.Visibility = System.Windows.Visibility.Hidden;
                Active_Panel.Visibility = System.Windows.Visibility.Visible;
                activation_num.Focus();
                return false;
            }
        }
        /// <summary>
        /// 打开登录界面
        /// </summary>
        private void login()
        {
            // Fresh 17-slot array on every login; only slot 0 is filled here, from iKey, and the
            // other slots stay null.
            staticVariable.T_Key = new string[17];
            staticVariable.T_Key[0] = staticVariable.iKey;

            // Network sign-in runs in the background and this window closes at once without
            // waiting; LoginStatus turns true only later, if OpenSystem succeeds.
            Thread serlogin = new Thread(new ThreadStart(SetNetLogin));
            serlogin.IsBackground = true;
            serlogin.Start();
            this.Close();
        }

        /// <summary>
        /// 在线程里面打开EvbeVio窗口
        /// </summary>
        private void OpenEvbevio()
        {
            // Invoke blocks the helper thread until Show has run on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                GlovalVariable.evbeVio.Show();
            }));
        }

        /// <summary>
        /// 打开系统，并设置登录状态
        /// </summary>
        private void SetNetLogin()
        {
            PublicEvevt evevt = new PublicEvevt();

            // On failure LoginStatus keeps whatever value it already had.
            if (evevt.OpenSystem() == true)
            {
                GlovalVariable.LoginStatus = true;
            }

        }

        #endregion

        #region 发送验证码和寻呼机倒数，注册流程函数，错误弹窗
        /// <summary>
        /// 发送验证码
        /// </summary>
        public void GetCode()
        {
            // Runs on the PhoneCode thread, so the phone number is read back on the UI thread
            // through the dispatcher.
            string mp = null;
            this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
            {
                mp = mobile_phone.Text;
            }));
            System.Threading.Thread.Sleep(50);
            // Only length is checked: any 11-character entry is sent, digits or not.
            if (string.IsNullOrEmpty(mp) == false && mp.Length == 11)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("mobile", mp);
                FeedBack<JObject> a = GlovalVariable.superclass.POST("https://api.cashdesk.example/loanapp/check_mobile_onlys", param);
                if (a.status == false)
                {
                    this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                    {
                        MessageInfo("网络错误" + a.message, 1);
                    }));
                }

                // A result code of "200" means the SMS went out; the send button then gives way to
                // the countdown label for the next 60 seconds.
                if (a.result["code"].ToString() == "200")
                {
                    this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                    {
                        MessageInfo("短信发送成功", 1);
                        miao.Visibility = System.Windows.Visibility.Visible;
                        regist_1.Visibility = System.Windows.Visibility.Hidden;
                        countdownSeconds = 60;//倒数60秒随手机验证码发送状态变化
                        phonecode.Start();

                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                    {
                        MessageInfo(a.message, 1);
                    }));

                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                {
                    MessageInfo("请填写正确的手机号", 1);

                }));
            }
            // Clearing the guard lets RegEvent case 1 start a new send thread on the next click.
            PhoneCode = null;
        }

        /// <summary>
        /// 消息弹窗
        /// </summary>
        /// <param name="info">弹窗信息</param>
        /// <param name="color">1 red消息,0 白色消息</param>
        private void MessageInfo(string info, int color = 1)
        {

            // Must be called on the UI thread; worker threads reach it through Dispatcher.Invoke.
            messagebox.Content = info;
            // 1 gives light text on a dark background and any other value gives dark text on a
            // light background; both are hidden by the same timer.
            if (color == 1)
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));
                messagebox.Visibility = System.Windows.Visibility.Visible;
                errorMessage.Start();
            }
            else
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
                messagebox.Visibility = System.Windows.Visibility.Visible;
                errorMessage.Start();
            }


        }
        void errorMessage_Tick(object sender, System.EventArgs e)
        {

            // Stopping on the first tick makes the timer a one-shot delay.
            messagebox.Visibility = System.Windows.Visibility.Hidden;

            errorMessage.Stop();

        }

        void phonecode_Tick(object sender, System.EventArgs e)
        {
            // Shows the value before decrementing: from 60, the label reads 60 down to 0 over 61
            // ticks; on the tick showing 0 the count drops to -1, resets to 60 and the send button
            // returns.
            miao.Text = countdownSeconds + " 秒后重获";
            countdownSeconds = countdownSeconds - 1;
            if (countdownSeconds < 0)
            {
                countdownSeconds = 60;
                miao.Visibility = System.Windows.Visibility.Hidden;
                regist_1.Visibility = System.Windows.Visibility.Visible;
                phonecode.Stop();
            }

        }

        /// <summary>
        /// 验证码检测,立即检测
        /// </summary>
        /// <returns></returns>
        public bool CheckCode()
        {
            // Runs on the UI thread from RegEvent case 3, so the window waits for the reply.
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("mobile", mobile_phone.Text);
            param.Add("code", mobile_phone_code.Text);
            FeedBack<JObject> a = GlovalVariable.superclass.POST("https://api.cashdesk.example/loanapp/check_code", param);
              // Only result code "100200" counts as a match; on any other code the server message
              // is shown, and RegEvent then replaces it with its own.
              if (a.result["code"].ToString() == "100200")
                return true;
            MessageInfo(a.message, 1);
             return false;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <returns></returns>
        private bool Register()
        {
            // Runs on registerThread. All fields are copied inside a single Invoke so the whole form is
            // read in one UI pass.
            Dictionary<string, string> param = new Dictionary<string, string>();

            this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
            {
                param.Add("store_name", store_name.Text);
                param.Add("legal_person", name.Text);
                param.Add("mobile_phone", mobile_phone.Text);

                //服务商号和企业名称不是必填项目
                param.Add("services_no", services_no.Text);
                // Optional fields are always sent, as empty strings when left blank.
                param.Add("company", company.Text);
                param.Add("filiale", filiale.Text);
                param.Add("store", store.Text);
                param.Add("company_tel", store_tel.Text);

                param.Add("reg_addr", reg_addr.Text);
                // Combo Text gives the displayed region name, not the region id.
                param.Add("province", comboBox_province.Text);
                param.Add("city", comboBox_city.Text);
                param.Add("district", comboBox_district.Text);
            }));

            FeedBack<JObject> a = GlovalVariable.superclass.POST("https://api.cashdesk.example/webreg/busi_easy_reg", param);
            // Result code "10000" is success; the returned activation key is placed both in the
            // activation box and on the final wizard column, so it is ready once the wizard
            // closes.
            if (a.result["code"].ToString() == "10000")
            {
                this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                {
                    activation_num.Text = a.result["activat_sn"].ToString();
                    tonken.Content = a.result["activat_sn"].ToString();
                    loding.Visibility = System.Windows.Visibility.Hidden;

                }));
                return true;
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                {
                    MessageInfo(a.message, 1);
                }));
                return false;
            }
        }

        /// <summary>
        /// 服务商号验证
        /// </summary>
        /// <returns></returns>
        private bool CheckServersNumber()
        {
            bool status = false;

            // A blank service number passes without any request, since the field is optional.
            if (string.IsNullOrEmpty(services_no.Text) == true)
                status = true;
            else
            {
                FeedBack<JObject> res = GlovalVariable.superclass.POST("https://api.cashdesk.example/webreg/check_salesman?services_no=" + services_no.Text, null);
                // On success any earlier error marker is cleared; on failure the marker and the
                // server message are shown and the wizard stays on its step.
                if (res.status == true)
                {
                    services_error.Visibility = System.Windows.Visibility.Hidden;
                    status = true;
                }
                else
                {
                    status = false;
                    services_error.Visibility = System.Windows.Visibility.Visible;
                    MessageInfo(res.message, 1);
                }
            }

            return status;

        }


        /// <summary>
        /// 检测公司信息有效性
        /// </summary>
        /// <returns></returns>
        private bool CheckCompanyInfo()
        {
            bool status = false;

            // All three fields blank means the optional company step is skipped without a request.
            if (string.IsNullOrEmpty(company.Text) && string.IsNullOrEmpty(filiale.Text) && string.IsNullOrEmpty(store.Text))
                status = true;

            else
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("company", company.Text);
                param.Add("filiale", filiale.Text);
                param.Add("store", store.Text);
                FeedBack<JObject> res = GlovalVariable.superclass.POST("https://api.cashdesk.example/webreg/check_store_info", param);

                if (res.status == true)
                {
                    company_error.Visibility = System.Windows.Visibility.Hidden;
                    filiale_error.Visibility = System.Windows.Visibility.Hidden;
                    store_error.Visibility = System.Windows.Visibility.Hidden;
                    status = true;
                }
                else
                {

                    // The server's res value names the rejected field: "1" company, "2" branch,
                    // "3" store. Any other value only shows the message.
                    if (res.result["res"].ToString() == "1")
                    {
                        company_error.Visibility = System.Windows.Visibility.Visible;

                    }
                    else if (res.result["res"].ToString() == "2")
                    {
                        filiale_error.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (res.result["res"].ToString() == "3")
                    {

                        store_error.Visibility = System.Windows.Visibility.Visible;

                    }

                    status = false;
                    MessageInfo(res.message, 1);


                }
            }

            return status;

        }


        /// <summary>
        /// The index comes from the digit at the end of the clicked button's name. Cases that pass
        /// their checks set LeftPoint and RightPoint and fall through to the shared slide at the
        /// bottom; every return skips it.
        /// </summary>
        public void RegEvent(int index)
        {
            switch (index)
            {
                case 0:
                    // Step 0 to 1 needs store name, legal person and phone number.
                    if (string.IsNullOrEmpty(store_name.Text) || string.IsNullOrEmpty(name.Text) || string.IsNullOrEmpty(mobile_phone.Text))
                    {
                        MessageInfo("请填写必要信息", 1);
                        return;
                    }
                    else
                    {
                        regist_1.Visibility = System.Windows.Visibility.Visible;
                        // Leaves column 0 for column 1: LeftPoint 0 becomes -322, and RightPoint
                        // is fixed at 0 because this button only exists in column 0.
                        LeftPoint = LeftPoint - 322;
                        RightPoint = 0.0;
                        
                    }
                    break;
                case 1:
                    // Sending a code never moves the wizard, so this case always returns.
                    if (!GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        MessageInfo("无网络连接", 1);
                        return;
                    }
                    else
                    {
                        if (PhoneCode == null)
                        {
                            PhoneCode = new Thread(new ThreadStart(GetCode)); 
                            PhoneCode.IsBackground = true;
                            PhoneCode.Start();
                        }
                    }
                    return;
                case 2:
                    // Back from column 1 to 0, e.g. -322 becomes 0; the countdown is stopped and
                    // the send button shown again so the step is clean on return.
                    LeftPoint = LeftPoint + 322;
                    RightPoint = Canvas.GetLeft(regist);
                    regist_1.Visibility = System.Windows.Visibility.Visible;
                    miao.Visibility = System.Windows.Visibility.Hidden;
                    phonecode.Stop();
                    break;
                case 3:
                    if (!GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        MessageInfo("无网络连接", 1);
                        return;
                    }
                    else if (mobile_phone_code.Text.Length == 4)
                    {
                        if (CheckServersNumber() == true)
                        {
                            if (CheckCode() == true)
                            {
                                
                                // Column 1 to 2, e.g. -322 becomes -644; the company markers are
                                // cleared before that step is shown.
                                LeftPoint = LeftPoint - 322;
                                RightPoint = Canvas.GetLeft(regist);
                                company_error.Visibility = System.Windows.Visibility.Hidden;
                                filiale_error.Visibility = System.Windows.Visibility.Hidden;
                                store_error.Visibility = System.Windows.Visibility.Hidden;
                                phonecode.Stop();
                                regist_1.Visibility = System.Windows.Visibility.Visible;
                                miao.Visibility = System.Windows.Visibility.Hidden;
                            }
                            else
                            {
                                MessageInfo("验证码错误", 1);
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        MessageInfo("请正确填写验证码", 1);
                        return;
                    }
                    break;
                case 4:
                    // Back from column 2 to 1.
                    LeftPoint = LeftPoint + 322;
                    RightPoint = Canvas.GetLeft(regist);
                    break;
                case 5:
                    
                    // Column 2 to 3 only after the optional company data passes CheckCompanyInfo.
                    if (CheckCompanyInfo() == true)
                    {                      
                        LeftPoint = LeftPoint - 322;
                        RightPoint = Canvas.GetLeft(regist);
                    }
                    else
                        return;
                    break;
                case 6:
                    // Back from column 3 to 2.
                    LeftPoint = LeftPoint + 322;
                    RightPoint = Canvas.GetLeft(regist);
                    break;
                case 7:
                    // The button is disabled only during validation and re-enabled right after the
                    // thread starts; repeated submits are blocked by the registerThread check instead.
                    regist_7.IsEnabled = false;
                    if (string.IsNullOrEmpty(comboBox_province.Text) || string.IsNullOrEmpty(comboBox_city.Text) || string.IsNullOrEmpty(comboBox_district.Text) || string.IsNullOrEmpty(reg_addr.Text))
                    {
                        MessageInfo("请填写必要信息", 1);
                        regist_7.IsEnabled = true;
                        return;
                    }
                   
                        loding.Visibility = System.Windows.Visibility.Visible;
                        if (registerThread == null)
                        {
                            registerThread = new Thread(new ThreadStart(registevent));
                            registerThread.IsBackground = true;
                            registerThread.Start();
                        }
                        regist_7.IsEnabled = true;
                     
                    return;
                case 8://打开上传资料
                    // Closes the wizard after success; LeftPoint is left as it is until
                    // regist_MouseUp resets it.
                    AEbutton();
                    button.Visibility = System.Windows.Visibility.Hidden;
                    return;
                case 9://返回登录
                    // Back to sign-in from column 1 closes the wizard the same way as completion.
                    AEbutton();
                    button.Visibility = System.Windows.Visibility.Hidden;
                    return;
            }



            // 200 ms slide from RightPoint to LeftPoint. FillBehavior.Stop drops the animated
            // value at the end, so Closepanel_Completed has to write the final position itself.
            AESB = new Storyboard();
            AnimationEvent(regist, RightPoint, LeftPoint, 200, "Canvas.Left");
            AESB.Completed += new EventHandler(Closepanel_Completed);
            AESB.FillBehavior = FillBehavior.Stop;
            AESB.Begin();

        }

        private void Closepanel_Completed(object sender, EventArgs e)
        {

            // Commits the slide's end value, without which the grid would jump back to its old
            // Left when the animation stops.
            Canvas.SetLeft(regist, LeftPoint);
            AESB.Children.Clear();
        }

        /// <summary>
        /// 注册线程运行中
        /// </summary>
        private void registevent()
        {

            // Register blocks this thread on the request; on success the slide from column 3 to 4
            // is built on the UI thread, because it reads and animates controls.
            if (Register() == true)
            {
                this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                {
                    LeftPoint = LeftPoint - 322;
                    RightPoint = Canvas.GetLeft(regist);
                    AESB = new Storyboard();
                    AnimationEvent(regist, RightPoint, LeftPoint, 200, "Canvas.Left");
                    AESB.Completed += new EventHandler(Closepanel_Completed);
                    AESB.FillBehavior = FillBehavior.Stop;
                    AESB.Begin();
                }));

            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>//返回线程获取界面数据
                {
                    MessageInfo("注册失败，请联系领美", 1);

                }));
            }
            // Reset after either outcome, so a failed registration can be submitted again.
            registerThread = null;

        }
        #endregion

        #region 上传文件按钮的方法
        /// <summary>
        /// 按钮测试
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The panel is open whenever this button is visible, so toggling here slides it down.
            AEbutton();
        }
        /// <summary>
        /// 打开或者关闭面板
        /// </summary>
        private void AEbutton()
        {
            // Top 376 means parked below the view, so it slides up; otherwise it slides down. The
            // duration equals the 376-pixel distance in milliseconds, a speed of 1 pixel per ms.
            AESB = new Storyboard();
            // Made visible first so the upward slide is seen; after a downward slide
            // Updatepanel_Completed2 hides it again.
            regist_panel.Visibility = System.Windows.Visibility.Visible;
            if (Canvas.GetTop(regist) == 376.0)
            {
                AnimationEvent(regist, 376.0, 0.0, 376.0, "Canvas.Top");
                AESB.Completed += new EventHandler(Updatepanel_Completed);
            }
            else
            {
                AnimationEvent(regist, 0.0, 376.0, 376.0, "Canvas.Top");
                AESB.Completed += new EventHandler(Updatepanel_Completed2);
            }
            AESB.FillBehavior = FillBehavior.Stop;
            AESB.Begin();

        }
        private void Updatepanel_Completed2(object sender, EventArgs e)
        {
            // Commits the parked position that AEbutton tests for, since FillBehavior.Stop dropped
            // the animated value.
            Canvas.SetTop(regist, 376.0);
            AESB.Children.Clear();
            regist_panel.Visibility = System.Windows.Visibility.Hidden;
        }
        private void Updatepanel_Completed(object sender, EventArgs e)
        {
            // Commits the open position so the next AEbutton call chooses the closing slide.
            Canvas.SetTop(regist, 0.0);
            AESB.Children.Clear();
        }
        #endregion

        #region 动画事件定义
        /// <summary>
        /// Duration is in milliseconds. The animation is added to the static AESB, so callers must
        /// assign a fresh storyboard first.
        /// </summary>
        internal static void AnimationEvent(DependencyObject sender, double from, double to, double duration, string property)//位移动画
        {
            AE = new DoubleAnimation();
            AE.From = from;
            AE.To = to;
            AE.Duration = TimeSpan.FromMilliseconds(duration);
            Storyboard.SetTarget(AE, sender);
            // Parentheses make the path resolve as an attached property, e.g. "(Canvas.Left)".
            Storyboard.SetTargetProperty(AE, new PropertyPath("(" + property + ")"));
            AESB.Children.Add(AE);

        }

        #endregion

        #region 省市区切换事件
        /// <summary>
        /// One handler serves all three combos: a province change rebuilds the city list, a city
        /// change rebuilds the district list, and a district change does nothing.
        /// </summary>
        private void comboBox_district_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == comboBox_province)
            {
                List<_City_List> list = new List<_City_List>();
                // Cities whose parent_id equals the selected province id are collected by a linear
                // scan over the first city_num entries.
                int p_id = Convert.ToInt32(comboBox_province.SelectedValue);
                for (int i = 0; i < GetDistrict.city_num; i++)
                {
                    if (GetDistrict.city_list[i].parent_id == p_id)
                    {
                        list.Add(new _City_List { region_id = GetDistrict.city_list[i].region_id, region_name = GetDistrict.city_list[i].region_name });
                    }
                }
                comboBox_city.ItemsSource = list;
                comboBox_city.DisplayMemberPath = "region_name";
                comboBox_city.SelectedValuePath = "region_id";
                // Selecting the first city raises this handler again for comboBox_city, so one
                // province change also refreshes the districts.
                comboBox_city.SelectedIndex = 0;
            }
            else if (sender == comboBox_city)
            {
                List<_District_List> list = new List<_District_List>();
                // Same parent_id filter, applied to the first district_num district entries.
                int p_id = Convert.ToInt32(comboBox_city.SelectedValue);
                for (int i = 0; i < GetDistrict.district_num; i++)
                {
                    if (GetDistrict.district_list[i].parent_id == p_id)
                    {
                        list.Add(new _District_List { region_id = GetDistrict.district_list[i].region_id, region_name = GetDistrict.district_list[i].region_name });
                    }
                }
                comboBox_district.ItemsSource = list;
                comboBox_district.DisplayMemberPath = "region_name";
                comboBox_district.SelectedValuePath = "region_id";
                comboBox_district.SelectedIndex = 0;
            }
        }
        #endregion

        #region 点击事件合集
        /// <summary>
        /// 鼠标离开窗口控件事件
        /// </summary>
        private void reg_MouseLeave(object sender, MouseEventArgs e)
        {
            ((FrameworkElement)sender).Opacity = 1.0;
        }

        /// <summary>
        /// 鼠标按住窗口控件上事件
        /// </summary>
        private void reg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).Opacity = 0.5;
        }
        /// <summary>
        /// 注册流程点击动作
        /// </summary>
        private void reg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((FrameworkElement)sender).Opacity = 1.0;
            // Substring(7) takes what follows "regist_", e.g. "regist_3" gives 3, so every wizard
            // button must keep that name pattern.
            RegEvent(Convert.ToInt32(((FrameworkElement)sender).Name.Substring(7)));
        }

        private void servno_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Help text explaining where to get a service number and what it adds.
            MessageBox.Show("服务商号可通过400 000 0000 或拨打021-00000000向领美客户服务取得，填写服务商号后会获得更多晋级功能和更新服务。");
        }

        private void services_no_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The error marker disappears as soon as the user edits the field; it is shown again
            // only by the next check.
            if (services_error.Visibility == System.Windows.Visibility.Visible)
               services_error.Visibility = System.Windows.Visibility.Hidden;
        }

        private void company_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same pattern as the service number field, for company.
            if (company_error.Visibility == System.Windows.Visibility.Visible)
                company_error.Visibility = System.Windows.Visibility.Hidden;
        }

        private void filiale_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same pattern, for branch.
            if (filiale_error.Visibility == System.Windows.Visibility.Visible)
                filiale_error.Visibility = System.Windows.Visibility.Hidden;
        }

        private void store_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same pattern, for store.
            if (store_error.Visibility == System.Windows.Visibility.Visible)
                store_error.Visibility = System.Windows.Visibility.Hidden;
        }
        #endregion

        #region 结构体相关
        /// <summary>
        /// 区域结构体
        /// </summary>
        private class _City_List
        {
            /// <summary>
            /// Property names must match the DisplayMemberPath and SelectedValuePath strings set on
            /// the city combo.
            /// </summary>
            public int region_id { get; set; }
            public string region_name { get; set; }
        }
        /// <summary>
        /// 区域结构体
        /// </summary>
        private class _District_List
        {
            /// <summary>
            /// Property names must match the paths bound on the district combo, as for _City_List.
            /// </summary>
            public int region_id { get; set; }
            public string region_name { get; set; }
        }



        #endregion

    }
}
