/*
 * Runs the mobile-wallet payment settings page: a wide strip of panels slides left and right
 * inside a clipped canvas, and the row of dots under it shows the current step. Every clickable
 * label routes through ClickEvent by the number in its name. Each case sets a target offset,
 * copies data between the form and the shared storeinfo record, and then starts the slide
 * animation. There are two ways to set up an account. The personal-QR path scans a code into a
 * hidden text box and saves it. The merchant path first places a test order
 * (GetPayBarcode_Directly), then picks, installs and uploads the certificate files, and finally
 * posts the collected record to the store server in SaveInfo. All settings live in
 * setupSystem.setupsystem and are persisted with SetSystem.
 */
using SuperClass;
using SuperClass.SetupSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media.Animation;
using WxPayApi;

namespace EvbeVio
{
    /// <summary>
    /// setWeixin.xaml 的交互逻辑
    /// </summary>
    public partial class SetWeixin : Page
    {
        /// <summary>
        /// Target Canvas.Left of store_vison for the current slide, always a multiple of 489 (the
        /// width of one panel): 0 is the chooser, -489 is the merchant form or the QR panel, -978
        /// is the certificate panel and -1467 is the finished panel. Closepanel_Completed reads it
        /// to pick the lit dot.
        /// </summary>
        double LeftPoint = 0;
        /// <summary>
        /// Second offset handed to PublicEvevt.AnimationEvent with LeftPoint; it is usually 140
        /// past the current position in the direction of travel.
        /// </summary>
        double RightPoint = 0;
        /// <summary>
        /// Working copy of the merchant account that the wizard steps fill and read back; SaveInfo
        /// serializes it as the request body.
        /// </summary>
        StoreWeixinInfo storeinfo;
        /// <summary>
        /// Fill for the active step dot; inactive dots are reset to grey 181,181,181.
        /// </summary>
        private Brush green = new SolidColorBrush(Color.FromRgb(21, 155, 58));

        public SetWeixin()
        {
            InitializeComponent();
            // With no personal collection code stored locally, it is fetched from the server on a
            // worker thread so construction is not blocked by the request.
            if (string.IsNullOrEmpty(setupSystem.setupsystem.weixin_code))
            {
                new Thread(new ThreadStart(GetOnlineAccount)).Start();
            }
            // A stored merchant ID counts as an existing merchant account, so the working record
            // is preloaded from the saved settings.
            if (setupSystem.setupsystem.weixin_mchid == null || setupSystem.setupsystem.weixin_mchid == "")
            {
                account_num.Text = "无帐号";
            }
            else
            {
                account_num.Text = setupSystem.setupsystem.weixin_mchid;
                storeinfo.appid = setupSystem.setupsystem.weixin_appid;
                storeinfo.mchid = setupSystem.setupsystem.weixin_mchid;
                storeinfo.key = setupSystem.setupsystem.weixin_key;
                storeinfo.appsecret = setupSystem.setupsystem.weixin_appsecret;
                // Certificate paths are rebuilt from the saved folder plus the four fixed file
                // names that the server upload and installation expect.
                storeinfo.path1 = setupSystem.setupsystem.weixin_certpath + "\\" + "apiclient_cert.pem";
                storeinfo.path2 = setupSystem.setupsystem.weixin_certpath + "\\" + "apiclient_key.pem";
                storeinfo.path3 = setupSystem.setupsystem.weixin_certpath + "\\" + "rootca.pem";
                storeinfo.path4 = setupSystem.setupsystem.weixin_certpath + "\\" + "apiclient_cert.p12";
            }

            shortcut.IsChecked = setupSystem.setupsystem.use_weixin;
            // With the method switched off, both account choices and both setup buttons stay
            // disabled until shortcut_Click enables them.
            if (!setupSystem.setupsystem.use_weixin)
            {
                business.IsEnabled = false;
                person.IsEnabled = false;
                setbt_1.IsEnabled = false;
                setbt_2.IsEnabled = false;
            }
            // A radio button is only usable once its kind of account has data: an app ID for
            // merchant collection, a scanned code for personal collection.
            if (setupSystem.setupsystem.weixin_appid == "" || setupSystem.setupsystem.weixin_appid == null)
            {
                business.IsEnabled = false;
                business.IsChecked = false;
            }
            else
            {
                business.IsEnabled = true;
                business.IsChecked = setupSystem.setupsystem.weixin_type;
            }
            if (setupSystem.setupsystem.weixin_code == "" || setupSystem.setupsystem.weixin_code == null)
            {
                person.IsEnabled = false;
                person.IsChecked = false;
            }
            else
            {
                person.IsEnabled = true;
                person.IsChecked = setupSystem.setupsystem.weixin_person_type;
            }
        }

        #region 点击
        /// <summary>
        /// Every wizard label is named "setbt_" plus a number; Substring(6) strips those six
        /// characters, so "setbt_10" becomes case 10.
        /// </summary>
        private void label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.Label).Opacity = 1;
            // setbt_7_Copy has its own mouse-up handler, which only restores opacity, so it never
            // reaches this line; its suffix "7_Copy" would make Convert.ToInt32 throw.
            ClickEvent(Convert.ToInt32((sender as System.Windows.Controls.Label).Name.Substring(6)));
        }

        private void label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.Label).Opacity = 0.5;
        }

        private void label_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Label).Opacity = 1;
        }

        /// <summary>
        /// Dispatches a wizard action by label number. Cases that only navigate away or show a
        /// message return early; every case that breaks falls through to the slide animation at the
        /// end, which moves store_vison toward LeftPoint.
        /// </summary>
        private void ClickEvent(int index)
        {
            switch (index)
            {
                // setbt_0 leaves the page without saving.
                case 0:
                    evbevio.setstoredate.BackPage();
                    return;
                // set_1 and set_4 share the second slot (offset 489), so only one of them is made
                // visible before sliding there. The footer captions are relabelled for the QR
                // path.
                case 1: //扫码支付
                    textBlock_1.Text = "扫描收款二维码";
                    textBlock_2.Text = "设置二维码";
                    label2.Visibility = Visibility.Hidden;
                    setbt_10.Margin = new Thickness(135, 369, 0, 0);
                    setbt_9.Visibility = Visibility.Hidden;
                    set_1.Visibility = Visibility.Hidden;
                    set_4.Visibility = Visibility.Visible;
                    txt_qrcode.Focus();
                    LeftPoint = -489;
                    if (setupSystem.setupsystem.weixin_code != "" && setupSystem.setupsystem.weixin_code != null)
                    {
                        this.image.Source = PublicEvevt.SetBarCode(setupSystem.setupsystem.weixin_code);
                    }
                    // Starts 140 to the left of the current position, on the side the strip is
                    // moving toward.
                    RightPoint = Canvas.GetLeft(store_vison) - 140;
                    break;
                // Opens the merchant form and fills it from storeinfo, so values loaded in the
                // constructor or typed earlier reappear.
                case 2: //setup1
                    textBlock_1.Text = "填写商户信息";
                    textBlock_2.Text = "安装证书";
                    set_1.Visibility = Visibility.Visible;
                    set_4.Visibility = Visibility.Hidden;
                    txt_appid.Focus();
                    LeftPoint = -489;
                    RightPoint = Canvas.GetLeft(store_vison) - 140;

                    this.txt_appid.Text = storeinfo.appid;
                    this.txt_partner.Text = storeinfo.mchid;
                    this.txt_key.Text = storeinfo.key;
                    this.txt_seller_emal.Text = storeinfo.appsecret;
                    break;
                case 3://确认
                    // Refuses to enable the method when neither account kind is selected, for
                    // example after a scanned code was never confirmed.
                    if (shortcut.IsChecked == true && person.IsChecked != true && business.IsChecked != true)
                    {
                        System.Windows.MessageBox.Show("未设置帐户无法开启微信支付");
                        return;
                    }
                    setupSystem.setupsystem.weixin_person_type = (bool)person.IsChecked;
                    setupSystem.setupsystem.weixin_type = (bool)business.IsChecked;
                    // use_weixin is forced off whenever no account kind is chosen, even if the
                    // checkbox is ticked, so saved settings never claim an enabled method without
                    // an account.
                    if (setupSystem.setupsystem.weixin_type || setupSystem.setupsystem.weixin_person_type)
                    {
                        setupSystem.setupsystem.use_weixin = (bool)shortcut.IsChecked;
                    }
                    else
                    {
                        setupSystem.setupsystem.use_weixin = false;
                    }
                    setupSystem.SetSystem(1);
                    System.Windows.MessageBox.Show("保存成功");
                    evbevio.setstoredate.BackPage();
                    return;
                // setbt_4 on the merchant form: keeps what was typed in storeinfo and slides back
                // one panel (+489) to the chooser, without validating or saving to the server.
                case 4: //扫码支付-保存
                    this.LeftPoint = LeftPoint + 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    storeinfo.appid = this.txt_appid.Text;
                    storeinfo.mchid = this.txt_partner.Text;
                    storeinfo.key = this.txt_key.Text;
                    storeinfo.appsecret = this.txt_seller_emal.Text;
                    break;
                case 5: //直连
                    // The credentials are only accepted after a real test order succeeds. On
                    // failure the payment API message is shown and the wizard stays on the form.
                    FeedBack<JObject> order_ret = GetPayBarcode_Directly();
                    if (!order_ret.status)
                    {
                        System.Windows.MessageBox.Show(order_ret.message);
                        return;
                    }
                    this.LeftPoint = LeftPoint - 489;
                    RightPoint = Canvas.GetLeft(store_vison) - 140;
                    storeinfo.appid = this.txt_appid.Text;
                    storeinfo.mchid = this.txt_partner.Text;
                    storeinfo.key = this.txt_key.Text;
                    storeinfo.appsecret = this.txt_seller_emal.Text;
                    this.txt_file1.Text = storeinfo.path1;
                    this.txt_file2.Text = storeinfo.path2;
                    this.txt_file3.Text = storeinfo.path3;
                    this.txt_file4.Text = storeinfo.path4;
                    // Every upload button is shown again and the active confirm label is swapped
                    // for the grey copy, so all four files must be uploaded again on each pass;
                    // MyUploadFileCompleted restores setbt_7.
                    this.upload1.Visibility = Visibility.Visible;
                    this.upload2.Visibility = Visibility.Visible;
                    this.upload3.Visibility = Visibility.Visible;
                    this.upload4.Visibility = Visibility.Visible;
                    this.setbt_7.Visibility = Visibility.Hidden;
                    this.setbt_7_Copy.Visibility = Visibility.Visible;
                    break;

                // Goes back from the certificate panel to the form. The currently shown file paths
                // are kept in storeinfo so they survive the round trip.
                case 6: //直连-上一步
                    this.LeftPoint = LeftPoint + 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    txt_appid.Text = storeinfo.appid;
                    txt_partner.Text = storeinfo.mchid;
                    txt_key.Text = storeinfo.key;
                    txt_seller_emal.Text = storeinfo.appsecret;
                    storeinfo.path1 = this.txt_file1.Text;
                    storeinfo.path2 = this.txt_file2.Text;
                    storeinfo.path3 = this.txt_file3.Text;
                    storeinfo.path4 = this.txt_file4.Text;
                    break;
                // Advances to the finished panel only when SaveInfo both validates and posts
                // successfully; otherwise the merchant stays on the certificate panel.
                case 7: //直连-确认上传
                    if (SaveInfo())
                    {
                        this.LeftPoint = LeftPoint - 489;
                        RightPoint = Canvas.GetLeft(store_vison) - 140;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("信息填写不完整或信息上传失败");
                        return;
                    }
                    break;
                // setbt_8 on the finished panel: jumps straight back to the chooser at offset 0
                // and wipes the form and working record. The account label is refreshed from the
                // settings that SaveInfo just wrote.
                case 8: //解绑
                    LeftPoint = 0;
                    RightPoint = -200;
                    account_num.Text = setupSystem.setupsystem.weixin_mchid;
                    Clear();
                    break;
                // Confirms the scanned personal code. qr is filled by saoma, and an empty value
                // does nothing.
                case 9://个人二维码
                    if (this.qr == "" || this.qr == null)
                    {
                        return;
                    }
                    // Skips the certificate panel: from the QR slot at -489 it moves two panels to
                    // -1467, the finished panel. Personal mode replaces merchant mode in the saved
                    // settings.
                    this.LeftPoint = LeftPoint - 489 * 2;
                    RightPoint = Canvas.GetLeft(store_vison) - 140 - 489;
                    setupSystem.setupsystem.weixin_code = this.qr;
                    setupSystem.setupsystem.weixin_person_type = true;
                    setupSystem.setupsystem.weixin_type = false;
                    setupSystem.SetSystem(1);
                    person.IsEnabled = true;
                    person.IsChecked = true;
                    business.IsChecked = false;
                    break;
                // setbt_10 goes back from the QR panel to the chooser.
                case 10: //返回
                    LeftPoint = LeftPoint + 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    break;
                // Opens the help page in the default browser; any failure to start the process is
                // ignored.
                case 11: //扫码支付帮助
                    try
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = "http://kf.qq.com/faq/120911VrYVrA150905zeYjMZ.html";
                        p.Start();
                    }
                    catch { }
                    return;
            }
            // A new storyboard is created for each slide, and its completion handler snaps the
            // strip to LeftPoint and updates the dots.
            PublicEvevt.AESB = new Storyboard();
            PublicEvevt.AnimationEvent(this.store_vison, RightPoint, LeftPoint, 260, "Canvas.Left");
            PublicEvevt.AESB.Completed += new EventHandler(Closepanel_Completed);
            // With FillBehavior.Stop, Canvas.Left drops back to its base value when the animation
            // ends, which is why Closepanel_Completed sets the final position explicitly.
            PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
            PublicEvevt.AESB.Begin();
        }

        /// <summary>
        /// Checks the typed merchant credentials by placing a test order through the payment SDK's
        /// unified-order call. It returns a FeedBack whose status is true only when both
        /// return_code and result_code are SUCCESS.
        /// </summary>
        private FeedBack<JObject> GetPayBarcode_Directly()
        {
            // The SDK reads its credentials from static WxPayConfig fields, so assigning the text
            // boxes here changes them for every later SDK call in the process.
            Log.Info(GetType().ToString(), "Native pay mode 2 url is producing...");
            //初始化值对象 
            WxPayApi.WxPayConfig.APPID = txt_appid.Text;
            WxPayApi.WxPayConfig.MCHID = txt_partner.Text;
            WxPayApi.WxPayConfig.KEY = txt_key.Text;
            WxPayApi.WxPayConfig.APPSECRET = txt_seller_emal.Text;
            WxPayData m_data = new WxPayData();
            m_data.SetValue("body", staticVariable.license.store_name+"ceshi");
            // Order number is a timestamp with "11" appended, so each test attempt gets a new one.
            m_data.SetValue("out_trade_no", PublicEvevt.GetTimeStamp() + "11");
            // total_fee is in the smallest currency unit (fen), so 100 is one yuan.
            m_data.SetValue("total_fee", 100);
            m_data.SetValue("trade_type", "NATIVE");
            m_data.SetValue("product_id", "123456789");
            m_data.SetValue("time_stamp", PublicEvevt.GetTimeStamp());
            m_data.SetValue("attach", "testwxpay");
            m_data.SetValue("device_info", staticVariable.cashier);
            m_data.SetValue("fee_type", "CNY");
            m_data.SetValue("time_start", DateTime.Now.ToString("yyyyMMddHHmmss"));
            // The order is valid for ten minutes from now, both times formatted as yyyyMMddHHmmss.
            m_data.SetValue("time_expire", DateTime.Now.AddMinutes(10).ToString("yyyyMMddHHmmss"));
            
            // 6 is passed as the request timeout.
            WxPayData result = WxPayApi.WxPayApi.UnifiedOrder(m_data,6);//调用统一下单接口
            Log.Info(GetType().ToString(), "Get native pay mode 2 url : " + result.ToPrintStr());

            FeedBack<JObject> back = new FeedBack<JObject>();
            try
            {
                // return_code reports whether the call itself went through and result_code whether
                // the order was created; a missing field makes GetValue return null, and the
                // resulting exception lands in the catch below.
                if (result.GetValue("return_code").ToString() == "SUCCESS")
                {
                    if (result.GetValue("result_code").ToString() == "SUCCESS" && result.GetValue("return_code").ToString() == "SUCCESS")
                    {
                        back.status = true;
                        back.code = 6001;
                        back.result = JObject.Parse(result.ToJson());
                        back.message = "获取成功";
                    }
                    else
                    {
                        back.status = false;
                        back.result = JObject.Parse(result.ToJson());
                        back.message = result.GetValue("err_code_des").ToString();
                    }
                }
                else
                {
                    back.status = false;
                    back.result = JObject.Parse(result.ToJson());
                    back.message = result.GetValue("return_msg").ToString();
                }

            }
            catch (Exception ex)
            {
                back.status = false;
                back.message = ex.Message;
            }
            return back;
        }

        /// <summary>
        /// Runs when a slide finishes: it fixes the strip at its target and lights the dot that
        /// matches the offset; any other value, including 0, lights the first dot.
        /// </summary>
        private void Closepanel_Completed(object sender, EventArgs e)
        {
            // Sets the base value that the stopped animation falls back to, so the panel stays
            // where it slid.
            Canvas.SetLeft(this.store_vison, LeftPoint);
            foreach (var ctl in circle.Children)
            {
                (ctl as System.Windows.Shapes.Ellipse).Fill = new SolidColorBrush(Color.FromRgb(181, 181, 181));
            }
            if (LeftPoint == -489)
            {
                e_2.Fill = green;
            }
            else if (LeftPoint == -978)
            {
                e_3.Fill = green;
            }
            else if (LeftPoint == -1467)
            {
                e_4.Fill = green;
            }
            else
            {
                e_1.Fill = green;
            }
            PublicEvevt.AESB.Children.Clear();
        }

        #endregion

        #region 扫码抢单
        /// <summary>
        /// The scanner types into the invisible 1x1 txt_qrcode box and ends with Enter. Any key
        /// shows the "recognising" label, and Enter hands the collected text to saoma.
        /// </summary>
        private void txt_qrcode_KeyDown(object sender, KeyEventArgs e)
        {
            label2.Visibility = Visibility.Visible;
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                Thread t = new Thread(new ThreadStart(saoma));
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// Last scanned personal code; it is read and saved by ClickEvent case 9.
        /// </summary>
        private string qr = "";
        /// <summary>
        /// Runs on a background thread but does all of its work inside Dispatcher.Invoke, because
        /// it reads and changes controls that belong to the UI thread.
        /// </summary>
        private void saoma()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                qr = this.txt_qrcode.Text;
                if (qr == "" || qr == null)
                {
                    label2.Visibility = Visibility.Hidden;
                    return;
                }
                // Clears the box so the next scan starts from empty instead of appending to this
                // code.
                this.txt_qrcode.Text = null;
                this.image.Source = PublicEvevt.SetBarCode(qr);
                foreach (var ctl in circle.Children)
                {
                    (ctl as System.Windows.Shapes.Ellipse).Fill = new SolidColorBrush(Color.FromRgb(181, 181, 181));
                }
                // Lights the third dot and reveals the confirm button, moving the back button left
                // to make room for it.
                e_3.Fill = green;
                setbt_10.Margin = new Thickness(30, 369, 0, 0);
                setbt_9.Visibility = Visibility.Visible;
            }));
        }
        #endregion

        #region 证书上传
        /// <summary>
        /// True only when all four credentials and all four certificate paths in storeinfo are
        /// non-blank. It checks storeinfo, not the text boxes, so it relies on case 5 and
        /// upload_Click having copied the values over.
        /// </summary>
        private bool TextBoxInfo()
        {
            bool complete = false;
            if (string.IsNullOrWhiteSpace(storeinfo.appid) || string.IsNullOrWhiteSpace(storeinfo.mchid) || string.IsNullOrWhiteSpace(storeinfo.key) || string.IsNullOrWhiteSpace(storeinfo.appsecret) ||
                string.IsNullOrWhiteSpace(storeinfo.path1) || string.IsNullOrWhiteSpace(storeinfo.path2) || string.IsNullOrWhiteSpace(storeinfo.path3)
                || string.IsNullOrWhiteSpace(storeinfo.path4))
            {
                complete = false;
            }
            else
            {
                complete = true;
            }
            return complete;
        }

        /// <summary>
        /// Validates storeinfo and posts it to the store server; only after a successful reply does
        /// it write the account to local settings and switch to merchant mode. Returns false both
        /// for incomplete input and for a failed post.
        /// </summary>
        private bool SaveInfo()
        {
            bool saved = false;
            // Only the first three upload buttons are checked here; the fourth is covered because
            // setbt_7, the only label that reaches case 7, becomes visible only after all four are
            // hidden.
            if (TextBoxInfo() && upload1.Visibility == Visibility.Hidden &&
                upload2.Visibility == Visibility.Hidden && upload3.Visibility == Visibility.Hidden)
            {
                // action and t_key travel inside the serialized storeinfo itself, alongside the
                // account fields.
                storeinfo.action = "route/weixin_set";
                storeinfo.t_key = PublicEvevt.GetTKey();
                if (GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(storeinfo), GlovalVariable.process, 0).status)
                {
                    setupSystem.setupsystem.weixin_appid = storeinfo.appid;
                    setupSystem.setupsystem.weixin_mchid = storeinfo.mchid;
                    setupSystem.setupsystem.weixin_appsecret = storeinfo.appsecret;
                    setupSystem.setupsystem.weixin_key = storeinfo.key;
                    // Points the saved certificate folder at the directory where search_Click
                    // copies the chosen files.
                    setupSystem.setupsystem.weixin_certpath = AppDomain.CurrentDomain.BaseDirectory + "\\Weixin";
                    setupSystem.setupsystem.weixin_type = true;
                    setupSystem.setupsystem.weixin_person_type = false;
                    setupSystem.SetSystem(1);
                    business.IsEnabled = true;
                    business.IsChecked = true;
                    person.IsChecked = false;
                    saved = true;
                }
                else
                {
                    saved = false;
                }
            }
            return saved;
        }

        /// <summary>
        /// Resets the merchant form, the QR image and the working record so that a later pass
        /// starts empty.
        /// </summary>
        private void Clear()
        {
            this.txt_appid.Text = "";
            this.txt_partner.Text = "";
            this.txt_key.Text = "";
            this.txt_seller_emal.Text = "";
            this.txt_file1.Text = "";
            this.txt_file2.Text = "";
            this.txt_file3.Text = "";
            this.txt_file4.Text = "";
            this.image.Source = null;
            storeinfo = new StoreWeixinInfo();
        }

        /// <summary>
        /// Copies the chosen certificate into a Weixin folder under the application directory and
        /// shows the copy's path in the matching box. The button name "search" is six characters
        /// long, so Substring(6) gives the slot number.
        /// </summary>
        private void search_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = "选择商户支付证书";
            fileDialog.Filter = "Cert Files (.pem)|*.pem;*.p12";
            fileDialog.FileName = string.Empty;
            System.Windows.Forms.DialogResult result = fileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel) return;

            //设置默认目录
            string certpath = AppDomain.CurrentDomain.BaseDirectory + "Weixin";
            // The folder is created on first use. A file with the same name overwrites the earlier
            // copy.
            if (!Directory.Exists(certpath))
            {
                Directory.CreateDirectory(certpath);
            }
            certpath = certpath + "\\" + System.IO.Path.GetFileName(fileDialog.FileName);

            // Copying and the certificate install below are not wrapped in a try, so a failure
            // propagates out of the click handler.
            File.Copy(fileDialog.FileName, certpath, true);
            if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "1")
            {
                txt_file1.Text = certpath;
            }
            else if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "2")
            {
                txt_file2.Text = certpath;
            }
            else if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "3")
            {
                txt_file3.Text = certpath;
            }
            else
            {
                txt_file4.Text = certpath;
                // Only the .p12 file is installed into the certificate store, opened with the
                // merchant ID typed on the form as its password.
                Installation_Certificate(txt_file4.Text, storeinfo.mchid);
            }
        }

        /// <summary>
        /// Uploads one certificate file to the store server's certificate endpoint, keyed by the
        /// cashier from the license, and records its path in storeinfo. The slot comes from the
        /// button name "uploadN".
        /// </summary>
        private void upload_Click(object sender, RoutedEventArgs e)
        {
            string local_uri = "";
            string cashier = staticVariable.license.cashier;
            string url = "";
            if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "1")
            {
                if (txt_file1.Text != "")
                {
                    local_uri = txt_file1.Text;
                    storeinfo.path1 = txt_file1.Text;
                    url = "https://store.example/user/up_load_cert?cashier=" + cashier;//apiclient_cert.pem path1
                }
            }
            else if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "2")
            {
                if (txt_file2.Text != "")
                {
                    local_uri = txt_file2.Text;
                    storeinfo.path2 = txt_file2.Text;
                    url = "https://store.example/user/up_load_cert?cashier=" + cashier;//apiclient_key.pem path2
                }
            }
            else if ((sender as System.Windows.Controls.Button).Name.Substring(6) == "3")
            {
                if (txt_file3.Text != "")
                {
                    local_uri = txt_file3.Text;
                    storeinfo.path3 = txt_file3.Text;
                    url = "https://store.example/user/up_load_cert?cashier=" + cashier;//rootca.pem path3
                }
            }
            else
            {
                if (txt_file4.Text != "")
                {
                    local_uri = txt_file4.Text;
                    storeinfo.path4 = txt_file4.Text;
                    url = "https://store.example/user/up_load_cert?cashier=" + cashier;//apiclient_cert.p12 path4
                }
            }
            // An empty path in the chosen slot leaves local_uri empty, and the merchant is asked
            // to pick a file first.
            if (local_uri != "")
            {
                WebClient myWebClient = new WebClient();//初始化WebClient对象
                myWebClient.Credentials = CredentialCache.DefaultCredentials;//获取或设置用于对向Internet资源的请求进行身份验证的网络凭据
                // The upload is asynchronous. The completion handler captures the clicked button
                // so that MyUploadFileCompleted can hide exactly that one.
                myWebClient.UploadFileAsync(new Uri(url), local_uri);//调用UploadFileAsync方法上传
                myWebClient.UploadFileCompleted += (s, args)=>
                {
                    MyUploadFileCompleted((Button)sender, s, args);
                    myWebClient.Dispose();
                };//请求完成时执行
            }
            else
            {
                System.Windows.MessageBox.Show("请先选择文件");
            }
        }

        /// <summary>
        /// 上传成功时触发上传成功后代码
        /// 移除相应的按钮
        /// 如果所有的按钮都移除完毕就移除右上角的上传按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyUploadFileCompleted(Button button, object sender, UploadFileCompletedEventArgs e)
        {
            // On error the button stays visible so that the same file can be uploaded again.
            if (e.Error != null)
            {
                System.Windows.MessageBox.Show("上传失败：" + e.Error.Message);
                return;
            }
            button.Visibility = Visibility.Hidden;
            // When all four files are up, the grey placeholder is replaced by the live confirm
            // label that leads to SaveInfo.
            if (upload1.Visibility == Visibility.Hidden && upload2.Visibility == Visibility.Hidden
                && upload3.Visibility == Visibility.Hidden && upload4.Visibility == Visibility.Hidden)
            {
                this.setbt_7_Copy.Visibility = Visibility.Hidden;
                this.setbt_7.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 拉起专用输入框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void set_4_MouseEnter(object sender, MouseEventArgs e)
        {
            // Keeps keyboard focus in the hidden scanner box whenever the pointer is over the QR
            // panel, so scanner input is not lost.
            txt_qrcode.Focus();
        }
        /// <summary>
        /// 设置二维码界面点击二维码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removes only the displayed image.
            image.Source = null;
        }
        /// <summary>
        /// 点击开启二维码支付
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shortcut_Click(object sender, RoutedEventArgs e)
        {
            // Ticking re-enables only the account kinds that already have saved data; unticking
            // disables all choices. Nothing is persisted until case 3.
            if (shortcut.IsChecked == true)
            {
                if (setupSystem.setupsystem.weixin_appid != "" && setupSystem.setupsystem.weixin_appid != null)
                {
                    business.IsEnabled = true;
                }
                if (setupSystem.setupsystem.weixin_code != "" && setupSystem.setupsystem.weixin_code != null)
                {
                    person.IsEnabled = true;
                }
                setbt_1.IsEnabled = true;
                setbt_2.IsEnabled = true;
            }
            else
            {
                business.IsEnabled = false;
                person.IsEnabled = false;
                setbt_1.IsEnabled = false;
                setbt_2.IsEnabled = false;
            }
        }

        private void setbt_7_Copy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.Label).Opacity = 1;
        }
        /// <summary>
        /// 安装证书
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="PassWord"></param>
        private static void Installation_Certificate(string Path, string PassWord)
        {
            // Loading a .p12 with the wrong password throws here before the store is touched.
            var certificate2 = new X509Certificate2(Path, PassWord);
            // The certificate goes into the current user's personal store, not the machine store.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // Removing before adding replaces any matching entry already in the store.
            store.Remove(certificate2);
            store.Add(certificate2);
            store.Close();
        }
        #endregion

        #region 获取线上的帐号
        /// <summary>
        /// Runs on a worker thread started by the constructor. It asks the store server for this
        /// store's wallet settings and, if a personal collection code is present, saves it locally
        /// as weixin_code.
        /// </summary>
        private void GetOnlineAccount()
        {
            RequestAccountInfo m_request = new RequestAccountInfo();
            m_request.action = "store/get_third_info";
            m_request.type = "weixin";
            m_request.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> back = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(m_request), GlovalVariable.process, 0);
            if (back.status)
            {
                // Expects the reply to contain pay_sets.personal_collect_img; an empty or missing
                // image value leaves the local settings unchanged.
                JToken token = back.result.SelectToken("pay_sets.personal_collect_img");
                if (token != null && !string.IsNullOrEmpty(token.ToString()))
                {
                    setupSystem.setupsystem.weixin_code = token.ToString();
                    setupSystem.SetSystem(1);
                }
            }
        }
        #endregion
    }
}
