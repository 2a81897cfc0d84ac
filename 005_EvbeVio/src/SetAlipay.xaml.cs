/*
 * Runs a four-panel Alipay settings wizard for the cashier. A 1956-wide grid of 489-wide panels
 * slides left inside a clipped canvas. ClickEvent routes each labelled button by the number after
 * "setbt_" in its name, sets the target offset and starts the slide. Closepanel_Completed then
 * pins that offset and lights the matching step dot. From the first panel, the personal branch
 * reads a scanned payee code and saves it at once. The merchant branch collects account fields and
 * three uploaded certificate files before SaveInfo posts them to the store server, and every
 * choice lands in setupSystem.setupsystem and is written with SetSystem(1).
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Management;
using ThoughtWorks.QRCode.Codec;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Effects;
using System.Windows.Ink;
using SuperClass;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// SetAlipay.xaml 的交互逻辑
    /// </summary>
    public partial class SetAlipay : Page
    {
        /// <summary>
        /// Target Canvas.Left of store_vison for the current move: the panels sit at 0, 489, 978
        /// and 1467, so 0, -489, -978 and -1467 bring the first to fourth panel into view.
        /// </summary>
        private double LeftPoint;
        /// <summary>
        /// Second offset passed to AnimationEvent, always taken from the current Canvas.Left plus
        /// or minus 140 depending on the direction of the move.
        /// </summary>
        private double RightPoint;
        private Brush green = new SolidColorBrush(Color.FromRgb(21, 155, 58));
        /// <summary>
        /// Merchant details being edited, carried between the form and certificate panels and
        /// serialized whole as the request body in SaveInfo.
        /// </summary>
        private StoreInfo storeinfo;
        /// <summary>
        /// Last scanned payee code; it reaches the settings only when the save label on the scan
        /// panel is clicked.
        /// </summary>
        private string qr = "";
        public SetAlipay()
        {
            InitializeComponent();
            if (string.IsNullOrEmpty(setupSystem.setupsystem.alipay_code))
            {
                // Fetches a payee code from the store server on a separate thread when none is
                // stored locally; the constructor carries on without waiting for it.
                Thread thread = new Thread(GetOnlineAccount);
                thread.Start();
            }
            if (setupSystem.setupsystem.alipay_seller_email == null || setupSystem.setupsystem.alipay_seller_email == "")
            {
                account_num.Text = "无帐号";
            }
            else
            {
                account_num.Text = setupSystem.setupsystem.alipay_seller_email;
                // Preloads the merchant fields from the saved account; the three certificate paths
                // are rebuilt from the saved folder plus fixed file names.
                storeinfo.appid = setupSystem.setupsystem.alipay_appid;
                storeinfo.partner = setupSystem.setupsystem.alipay_partner;
                storeinfo.key = setupSystem.setupsystem.alipay_key;
                storeinfo.seller_email = setupSystem.setupsystem.alipay_seller_email;
                storeinfo.path1 = setupSystem.setupsystem.alipay_certpath + @"\alipay_rsa_public_key.pem";
                storeinfo.path2 = setupSystem.setupsystem.alipay_certpath + @"\rsa_public_key.pem";
                storeinfo.path3 = setupSystem.setupsystem.alipay_certpath + @"\rsa_private_key.pem";
            }
            shortcut.IsChecked = setupSystem.setupsystem.use_aliapy;
            // With Alipay switched off, both account choices and their setting links start
            // disabled; shortcut_Click toggles the same four controls.
            if (!setupSystem.setupsystem.use_aliapy)
            {
                business.IsEnabled = false;
                person.IsEnabled = false;
                setbt_1.IsEnabled = false;
                setbt_2.IsEnabled = false;
            }
            // An account type can only be chosen once its account exists: business needs a saved
            // appid and person needs a stored payee code.
            if (setupSystem.setupsystem.alipay_appid == ""
                || setupSystem.setupsystem.alipay_appid == null)
            {
                business.IsEnabled = false;
                business.IsChecked = false;
            }
            else
            {
                business.IsEnabled = true;
                business.IsChecked = setupSystem.setupsystem.alipay_type;
            }
            if (setupSystem.setupsystem.alipay_code == ""
                || setupSystem.setupsystem.alipay_code == null)
            {
                person.IsEnabled = false;
                person.IsChecked = false;
            }
            else
            {
                person.IsEnabled = true;
                person.IsChecked = setupSystem.setupsystem.alipay_person_type;
            }
        }

        #region 切换界面
        //鼠标抬起
        private void label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            // Label names follow "setbt_N", so Substring(6) yields N; for example "setbt_10" gives
            // 10, which ClickEvent handles as the scan panel's back step.
            ClickEvent(Convert.ToInt32((sender as Label).Name.Substring(6)));
        }
        //鼠标按下
        private void label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 0.5;
        }
        //鼠标离开
        private void label_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Opacity = 1;
        }
        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="index"></param>
        private void ClickEvent(int index)
        {
            // Cases that return leave the panels where they are; the others set LeftPoint and
            // RightPoint and fall through to the slide animation at the end.
            switch (index)
            {
                case 0://返回
                    evbevio.setstoredate.BackPage();
                    return;
                case 1://第二个界面
                    textBlock_1.Text = "扫描收款二维码";
                    textBlock_2.Text = "设置二维码";
                    // Personal branch: set_4 and set_1 share the second slot, so the scan panel is
                    // shown and the merchant form hidden, and the save label stays hidden until a
                    // code is scanned.
                    label2.Visibility = Visibility.Hidden;
                    setbt_10.Margin = new Thickness(135, 369, 0, 0);
                    setbt_9.Visibility = Visibility.Hidden;
                    set_1.Visibility = Visibility.Hidden;
                    set_4.Visibility = Visibility.Visible;
                    txt_qrcode.Focus();
                    LeftPoint = -489;
                    // Shows the already stored code so staff can see what is on file before
                    // scanning a new one.
                    if (setupSystem.setupsystem.alipay_code != "" && setupSystem.setupsystem.alipay_code != null)
                    {
                        image.Source = PublicEvevt.SetBarCode(setupSystem.setupsystem.alipay_code);
                    }
                    RightPoint = Canvas.GetLeft(store_vison) - 140;
                    break;
                case 2://第三个界面
                    textBlock_1.Text = "填写商户信息";
                    textBlock_2.Text = "安装证书";
                    // Merchant branch: refills the form from storeinfo so values typed earlier
                    // survive moving back and forth between panels.
                    set_1.Visibility = Visibility.Visible;
                    set_4.Visibility = Visibility.Hidden;
                    txt_appid.Focus();
                    LeftPoint = -489;
                    RightPoint = Canvas.GetLeft(store_vison) - 140;
                    txt_appid.Text = storeinfo.appid;
                    txt_partner.Text = storeinfo.partner;
                    txt_key.Text = storeinfo.key;
                    txt_seller_emal.Text = storeinfo.seller_email;
                    break;
                case 3://保存
                    // Saving with Alipay switched on is refused unless one account type is
                    // selected.
                    if (shortcut.IsChecked == true && person.IsChecked != true & business.IsChecked != true)
                    {
                        MessageBox.Show("未设置帐户无法开启支付宝");
                        return;
                    }
                    setupSystem.setupsystem.alipay_person_type = (bool)person.IsChecked;
                    setupSystem.setupsystem.alipay_type = (bool)business.IsChecked;
                    // If neither type is selected, Alipay is stored as off whatever the checkbox
                    // says.
                    if (setupSystem.setupsystem.alipay_type == true || setupSystem.setupsystem.alipay_person_type == true)
                    {
                        setupSystem.setupsystem.use_aliapy = (bool)shortcut.IsChecked;
                    }
                    else
                    {
                        setupSystem.setupsystem.use_aliapy = false;
                    }
                    setupSystem.SetSystem(1);
                    MessageBox.Show("保存成功");
                    evbevio.setstoredate.BackPage();
                    return;
                case 4://第三个界面返回
                    // Moves from the merchant form at -489 back to 0, keeping the typed fields in
                    // storeinfo first.
                    LeftPoint += 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    storeinfo.appid = txt_appid.Text;
                    storeinfo.partner = txt_partner.Text;
                    storeinfo.key = txt_key.Text;
                    storeinfo.seller_email = txt_seller_emal.Text;
                    break;
                case 5://下一步
                    // Moves from -489 to the certificate panel at -978. All upload buttons are
                    // shown again and the working save label is swapped for a grey one, so all
                    // three files must be uploaded afresh before saving.
                    LeftPoint -= 489;
                    RightPoint = Canvas.GetLeft(store_vison) - 140;
                    storeinfo.appid = txt_appid.Text;
                    storeinfo.partner = txt_partner.Text;
                    storeinfo.key = txt_key.Text;
                    storeinfo.seller_email = txt_seller_emal.Text;
                    txt_file1.Text = storeinfo.path1;
                    txt_file2.Text = storeinfo.path2;
                    txt_file3.Text = storeinfo.path3;
                    upload1.Visibility = Visibility.Visible;
                    upload2.Visibility = Visibility.Visible;
                    upload3.Visibility = Visibility.Visible;
                    setbt_7.Visibility = Visibility.Hidden;
                    setbt_7_Copy.Visibility = Visibility.Visible;
                    break;
                case 6://第四个界面返回
                    // Moves from -978 back to -489, keeping the chosen certificate paths in
                    // storeinfo.
                    LeftPoint += 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    txt_appid.Text = storeinfo.appid;
                    txt_partner.Text = storeinfo.partner;
                    txt_key.Text = storeinfo.key;
                    txt_seller_emal.Text = storeinfo.seller_email;
                    storeinfo.path1 = txt_file1.Text;
                    storeinfo.path2 = txt_file2.Text;
                    storeinfo.path3 = txt_file3.Text;
                    break;
                case 7://第四个界面保存
                    // On success moves from -978 to the completion panel at -1467; on failure the
                    // panel stays where it is.
                    if (SaveInfo())
                    {
                        LeftPoint -= 489;
                        RightPoint = Canvas.GetLeft(store_vison) - 140;
                    }
                    else
                    {
                        MessageBox.Show("信息填写不完整或信息上传失败");
                        return;
                    }
                    break;
                case 8://完成，回到第一个界面
                    // Returns to the first panel, shows the saved seller account and resets the
                    // form and storeinfo.
                    LeftPoint = 0;
                    RightPoint = -200;
                    account_num.Text = setupSystem.setupsystem.alipay_seller_email;
                    Clear();
                    break;
                case 9://扫码保存
                    // Does nothing until a code has been scanned.
                    if (qr != "" && qr != null)
                    {
                        // Jumps from the scan panel at -489 straight to completion: -489 - 978 =
                        // -1467, skipping the certificate slot. Saving a personal code also clears
                        // the business type.
                        LeftPoint = LeftPoint - (489 * 2);
                        RightPoint = Canvas.GetLeft(store_vison) - 489 - 140;
                        setupSystem.setupsystem.alipay_code = qr;
                        setupSystem.setupsystem.alipay_person_type = true;
                        setupSystem.setupsystem.alipay_type = false;
                        setupSystem.SetSystem(1);
                        person.IsEnabled = true;
                        person.IsChecked = true;
                        business.IsChecked = false;
                    }
                    else
                    {
                        return;
                    }
                    break;
                case 10://扫码返回
                    LeftPoint += 489;
                    RightPoint = Canvas.GetLeft(store_vison) + 140;
                    break;
                case 11://支付宝页面
                    try
                    {
                        // Opens the registration page with the system's default handler; launch
                        // failures are ignored and the panels do not move.
                        new Process
                        {
                            StartInfo = { FileName = "https://memberprod.alipay.com/account/reg/enterpriseIndex.htm" }
                        }.Start();
                    }
                    catch { }
                    return;
            }
            // Builds a fresh storyboard for each move. FillBehavior.Stop releases the animated
            // value when it ends, which is why Closepanel_Completed sets Canvas.Left itself.
            PublicEvevt.AESB = new Storyboard();
            PublicEvevt.AnimationEvent(store_vison, RightPoint, LeftPoint, 260, "Canvas.Left");
            PublicEvevt.AESB.Completed += new EventHandler(Closepanel_Completed);
            PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
            PublicEvevt.AESB.Begin();
        }
        private void Closepanel_Completed(object sender, EventArgs e)
        {
            // Pins the panel at LeftPoint, then greys all four dots and greens the one for this
            // offset; any offset other than the three listed, including 0, lights the first dot.
            Canvas.SetLeft(store_vison, LeftPoint);
            foreach (Ellipse ellipse in circle.Children)
            {
                ellipse.Fill = new SolidColorBrush(Color.FromRgb(181, 181, 181));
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
            // Empties the shared storyboard so the next move starts without this animation.
            PublicEvevt.AESB.Children.Clear();
        }
        #endregion
        #region 扫描二维码保存
        private void txt_qrcode_KeyDown(object sender, KeyEventArgs e)
        {
            // The scanner types into an offscreen textbox kept focused on the scan panel, and each
            // keystroke shows the recognizing label.
            label2.Visibility = Visibility.Visible;
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // The worker thread only hands the work back through Dispatcher.Invoke, so
                // everything below runs on the UI thread after this handler returns.
                Thread thread = new Thread(() =>
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        qr = txt_qrcode.Text;
                        // An empty box hides the label and leaves qr empty, so the save label
                        // stays hidden.
                        if (qr == "" || qr == null)
                        {
                            label2.Visibility = Visibility.Hidden;
                            return;
                        }
                        // Clears the box for the next scan, shows the code, lights the third dot
                        // and moves the back label aside so the save label can appear.
                        txt_qrcode.Text = null;
                        image.Source = PublicEvevt.SetBarCode(qr);
                        foreach (Ellipse ellipse in circle.Children)
                        {
                            ellipse.Fill = new SolidColorBrush(Color.FromRgb(181, 181, 181));
                        }
                        e_3.Fill = green;
                        setbt_10.Margin = new Thickness(30, 369, 0, 0);
                        setbt_9.Visibility = Visibility.Visible;
                    }));
                });
                thread.IsBackground = true;
                thread.Start();
            }
        }
        #endregion
        #region textbox是否为空
        private bool TextBoxInfo()
        {
            bool result = false;
            // Returns true only when all four fields and all three certificate paths hold
            // non-whitespace text.
            if (string.IsNullOrWhiteSpace(storeinfo.appid) ||
                string.IsNullOrWhiteSpace(storeinfo.partner) ||
                string.IsNullOrWhiteSpace(storeinfo.key) ||
                string.IsNullOrWhiteSpace(storeinfo.seller_email) ||
                string.IsNullOrWhiteSpace(storeinfo.path1) ||
                string.IsNullOrWhiteSpace(storeinfo.path2) ||
                string.IsNullOrWhiteSpace(storeinfo.path3)
                )
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
        #endregion

        #region 保存信息
        private bool SaveInfo()
        {
            bool result = false;
            // Upload buttons are hidden only after their upload succeeds, so all three being
            // hidden means every certificate reached the server.
            if (TextBoxInfo() && upload1.Visibility == Visibility.Hidden && upload2.Visibility == Visibility.Hidden && upload3.Visibility == Visibility.Hidden)
            {
                storeinfo.action = "route/alipay_set";
                storeinfo.t_key = PublicEvevt.GetTKey();
                // The whole storeinfo, with action and t_key added, is the JSON body; only a true
                // status makes the account local.
                if (GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(storeinfo), GlovalVariable.process, 0, "0").status)
                {
                    setupSystem.setupsystem.alipay_appid = storeinfo.appid;
                    setupSystem.setupsystem.alipay_partner = storeinfo.partner;
                    setupSystem.setupsystem.alipay_seller_email = storeinfo.seller_email;
                    setupSystem.setupsystem.alipay_key = storeinfo.key;
                    // The certificate folder is the Alipay folder under the application directory,
                    // where search_Click copies the chosen files.
                    setupSystem.setupsystem.alipay_certpath = AppDomain.CurrentDomain.BaseDirectory + @"\Alipay";
                    setupSystem.setupsystem.alipay_type = true;
                    setupSystem.setupsystem.alipay_person_type = false;
                    setupSystem.SetSystem(1);
                    business.IsEnabled = true;
                    business.IsChecked = true;
                    person.IsChecked = false;
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        #endregion
        #region 清空界面数据
        private void Clear()
        {
            txt_appid.Text = "";
            txt_partner.Text = "";
            txt_key.Text = "";
            txt_seller_emal.Text = "";
            txt_file1.Text = "";
            txt_file2.Text = "";
            txt_file3.Text = "";
            image.Source = null;
            // Also resets storeinfo, so a later visit to the merchant form starts empty until the
            // page is rebuilt.
            storeinfo = new StoreInfo();
        }
        #endregion
        #region 选择文件
        private void search_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "选择商户支付证书";
            dialog.Filter = "Cert Files (.pem)|*.pem";            dialog.FileName = string.Empty;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // Copies the chosen file into the application's Alipay folder, replacing any file of
            // the same name.
            string paths = AppDomain.CurrentDomain.BaseDirectory + "Alipay";
            if (!Directory.Exists(paths))
            {
                Directory.CreateDirectory(paths);
            }
            paths = paths + @"\" + System.IO.Path.GetFileName(dialog.FileName);
            try
            {
                // Copy failures are ignored, and the target path is still shown.
                File.Copy(dialog.FileName, paths, true);
            }
            catch
            {
            }
            // Button names are "search1" to "search3", so Substring(6) gives the digit that picks
            // the path box; anything other than 1 or 2 fills the third box.
            if ((sender as Button).Name.Substring(6) == "1")
            {
                txt_file1.Text = paths;
            }
            else if ((sender as Button).Name.Substring(6) == "2")
            {
                txt_file2.Text = paths;
            }
            else
            {
                txt_file3.Text = paths;
            }
        }
        #endregion
        #region 上传文件
        private void upload_Click(object sender, RoutedEventArgs e)
        {
            string paths = "";
            // Uses the same name scheme for "upload1" to "upload3". An empty path box leaves paths
            // empty, and a prompt is shown instead of an upload.
            if ((sender as Button).Name.Substring(6) == "1")
            {
                if (!string.IsNullOrWhiteSpace(txt_file1.Text))
                {
                    paths = txt_file1.Text;
                    storeinfo.path1 = txt_file1.Text;
                }
            }
            else if ((sender as Button).Name.Substring(6) == "2")
            {
                if (!string.IsNullOrWhiteSpace(txt_file2.Text))
                {
                    paths = txt_file2.Text;
                    storeinfo.path2 = txt_file2.Text;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(txt_file3.Text))
                {
                    paths = txt_file3.Text;
                    storeinfo.path3 = txt_file3.Text;
                }
            }
            if (paths != "")
            {
                var client = new WebClient();
                client.Credentials = CredentialCache.DefaultCredentials;
                // Uploads the file asynchronously with the cashier number in the query; the
                // completion handler is given the clicked button so it can hide it.
                client.UploadFileAsync(new Uri("https://store.example/user/up_load_cert?cashier=" + staticVariable.license.cashier), paths);
                client.UploadFileCompleted += new UploadFileCompletedEventHandler((s,args)=> {
                    MyUploadFileCompleted(sender as Button, s, args);
                    client.Dispose();
                });
            }
            else
            {
                MessageBox.Show("请先选择文件");
            }
        }

        private void MyUploadFileCompleted(Button button, object sender, UploadFileCompletedEventArgs e)
        {
            // On error the button stays visible, which keeps SaveInfo refusing to save.
            if (e.Error != null)
            {
                MessageBox.Show("上传失败：" + e.Error.Message);
                return;
            }
            button.Visibility = Visibility.Hidden;
            // Once all three files are uploaded, the grey save label gives way to the working one.
            if (upload1.Visibility == Visibility.Hidden && upload2.Visibility == Visibility.Hidden && upload3.Visibility == Visibility.Hidden)
            {
                setbt_7_Copy.Visibility = Visibility.Hidden;
                setbt_7.Visibility = Visibility.Visible;
            }
        }
        #endregion
        private void set_4_MouseEnter(object sender, MouseEventArgs e)
        {
            // Keeps focus on the offscreen textbox so scanner input lands there.
            txt_qrcode.Focus();
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears only the displayed code; qr and the stored code are unchanged.
            image.Source = null;
        }

        private void shortcut_Click(object sender, RoutedEventArgs e)
        {
            if (shortcut.IsChecked == true)
            {
                // Re-enables each account type only if its account exists, mirroring the
                // constructor's checks.
                if (setupSystem.setupsystem.alipay_appid != "" && setupSystem.setupsystem.alipay_appid != null)
                {
                    business.IsEnabled = true;
                }

                if (setupSystem.setupsystem.alipay_code != "" && setupSystem.setupsystem.alipay_code != null)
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

        //鼠标抬起
        private void setbt_7_Copy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
        }

        /// <summary>
        /// 获取后台管理系统设置
        /// </summary>
        private void GetOnlineAccount()
        {
            RequestAccountInfo requestAccountInfo;
            requestAccountInfo = new RequestAccountInfo();
            // Asks the store server for the store's Alipay settings.
            requestAccountInfo.action = "store/get_third_info";
            requestAccountInfo.type = "alipay";
            requestAccountInfo.t_key = PublicEvevt.GetTKey();
            FeedBack<JObject> feedBack = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(requestAccountInfo), GlovalVariable.process, 0, "0");
            // A failed request leaves the local payee code unset.
            if (feedBack.status)
            {
                var result = feedBack.result;
                // Reads pay_sets.personal_collect_img; a present, non-empty value becomes the
                // stored payee code and is saved at once.
                JToken personal_collect_img = result.SelectToken("pay_sets.personal_collect_img");
                if (personal_collect_img != null && !string.IsNullOrEmpty(personal_collect_img.ToString()))
                {
                    setupSystem.setupsystem.alipay_code = personal_collect_img.ToString();
                    setupSystem.SetSystem(1);
                }
            }
        }
    }
}
