/*
 * Runs a windowed member desk that registers new members and activates existing ones, with the
 * steps shown as a series of panels. Registration checks the phone and its SMS code, takes
 * identity data from an ID card reader or the form, and registers with the API site. It then
 * writes the member to local MySQL and offers old-card binding, card level, password and
 * fingerprint setup. Every button, label and Enter key funnels into regist_nemu with a step number
 * taken from the control's name. Steps share state through fields: registvip gathers registration
 * data, rvcp carries the card number, salt and edited fields, and password_count counts retries.
 * Fingerprint captures return on a reader callback (CompareSave), which reaches the UI through the
 * Dispatcher.
 */
using AopSdk;
using DPUruNet;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RecognizeNumber;
using SuperClass;
using SuperClass.SetupSystem;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace EvbeVio
{
    /// <summary>
    /// Member.xaml 的交互逻辑
    /// </summary>
    public partial class Member : Window
    {
        /// <summary>
        /// Built once when the type is first used; the private constructor means Instance is the
        /// only window, so each new session is reset through regist_vip_clear instead of creating a
        /// new window.
        /// </summary>
        private static readonly Member instance = new Member();
        public static Member Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// One-shot hide timer for the message banner: MessageInfo starts it and the first tick,
        /// one second later, hides the banner and stops it.
        /// </summary>
        DispatcherTimer errorMessage = new DispatcherTimer();
        /// <summary>
        /// Drives the 120-second SMS code countdown shown in timeline, one decrement per second
        /// until expiry shows the resend control regist_6.
        /// </summary>
        DispatcherTimer mobile_no_Timer = new DispatcherTimer();
        /// <summary>
        /// Restores the second-finger image 300 ms after a fingerprint mismatch flashed the error
        /// image.
        /// </summary>
        DispatcherTimer errorfinger = new DispatcherTimer();
        /// <summary>
        /// Gathers the new member's data across steps 4 to 11 and 34; it is serialized whole as the
        /// body of reg/check_idcard and reg/register, and step 34 also passes it to the local
        /// insert as a cashier_users row.
        /// </summary>
        registvipcard registvip = new registvipcard();
        /// <summary>
        /// Carries the current member's card number, salt, password hashes, fingerprint template
        /// and level fields for every edit request after registration or activation; steps blank
        /// the fields they do not mean to change before each send.
        /// </summary>
        registvipcard_password rvcp = new registvipcard_password();
        /// <summary>
        /// Filled by the card reader's GetPersonMsgW in step 9; its name, sex, nation, birthday,
        /// address, card ID, police and validity fields feed registvip and the display labels.
        /// </summary>
        private Card2.PERSONINFOW person;
        /// <summary>
        /// Disposed and cleared at the start of each ID card read in step 9.
        /// </summary>
        private System.Drawing.Image idimage;
        /// <summary>
        /// Birthday read from the ID card, formatted by ConvertDate mode 1 as yyyy-MM-dd.
        /// </summary>
        private string birthday = "";
        /// <summary>
        /// Validity range from the ID card, built as start and end joined by a hyphen, e.g.
        /// 2015.01.01-2025.01.01, or with the end given as the card's long-term marker.
        /// </summary>
        private string validDate = "";
        /// <summary>
        /// Epoch base for add_time: DateTime.Now minus this value in seconds equals Unix seconds
        /// only when the machine's local offset is +8 hours, since the base is 08:00 rather than
        /// midnight.
        /// </summary>
        private DateTime DateStart = new DateTime(1970, 1, 1, 8, 0, 0);
        /// <summary>
        /// Capacity of the StringBuilder that receives the card reader's error text; the
        /// GetErrorTextW calls pass the same length 32 as a literal, so both must change together.
        /// </summary>
        private const int maxErrorTextLen = 32;
        /// <summary>
        /// Path of the ID photo once renamed into the temp folder as &lt;card id&gt;.bmp; step 9
        /// loads the transparent-background preview from it.
        /// </summary>
        private string sfz_img = "0";
        /// <summary>
        /// Remaining retries, shared by the password re-entry checks in steps 20 and 21 and the
        /// fingerprint match in CompareSave; most steps reset it to 3, and a failure at 0 resets
        /// the flow instead of decrementing.
        /// </summary>
        private int password_count = 3;
        /// <summary>
        /// Background thread running member_regist_recharge; a previous one is aborted before a new
        /// one starts, so at most one gift top-up runs from this window.
        /// </summary>
        private Thread regist_recharge;
        /// <summary>
        /// First accepted fingerprint capture; null means the next capture is treated as the first
        /// one, set only after it matched no stored template.
        /// </summary>
        private Fmd GetFistFinger;
        /// <summary>
        /// Second capture, compared against GetFistFinger to confirm the same finger was placed
        /// twice.
        /// </summary>
        private Fmd GetsecondFinger;
        /// <summary>
        /// Scratch slot for each stored template while it is deserialized and compared.
        /// </summary>
        private Fmd GetTh3Finger;
        /// <summary>
        /// Candidate template compared against all stored ones: the new capture in CompareSave, or
        /// the template downloaded during activation in step 24.
        /// </summary>
        private Fmd GetTh4Finger;

        /// <summary>
        /// Only wires the three timers to their handlers and intervals; none is started until a
        /// step needs it.
        /// </summary>
        private Member()
        {
            InitializeComponent();
            this.ShowInTaskbar = false;
            errorMessage.Tick += new EventHandler(errorMessage_Tick);
            errorMessage.Interval = TimeSpan.FromSeconds(1);
            mobile_no_Timer.Tick += new EventHandler(mobile_no_Timer_Tick);
            mobile_no_Timer.Interval = TimeSpan.FromSeconds(1);
            errorfinger.Tick += new EventHandler(errorfinger_Tick);
            errorfinger.Interval = TimeSpan.FromMilliseconds(300);
        }

        /// <summary>
        /// Shows info in the banner: color 1 gives a dark background with light text, any other
        /// value a light background with dark text. Both paths start errorMessage, so every message
        /// hides itself after one second.
        /// </summary>
        private void MessageInfo(string info, int color = 1)
        {
            messagebox.Content = info;
            if (color == 1)
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));
                messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
            else
            {
                messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
                messagebox.Foreground = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
                messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
        }
        /// <summary>
        /// Fires once per message: hiding the banner and stopping the timer here is what makes
        /// MessageInfo's display one-shot.
        /// </summary>
        private void errorMessage_Tick(object sender, EventArgs e)
        {
            messagebox.Visibility = Visibility.Collapsed;
            errorMessage.Stop();
        }
        /// <summary>
        /// Highlights the pressed label while the mouse button is down; the matching up handler
        /// restores the white background.
        /// </summary>
        private void regist_button_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = new SolidColorBrush(Color.FromRgb(0, 139, 255));
        }
        /// <summary>
        /// Every release resets the registration session; only a label whose text is the exit
        /// caption also hides the whole registes_panel.
        /// </summary>
        private void regist_button_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Background = Brushes.White;
            if (((Label)sender).Content.ToString() == "退出")
            {
                this.registes_panel.Visibility = Visibility.Collapsed;
            }
            regist_vip_clear();//清空界面中的信息
        }

        /// <summary>
        /// Resets the window for a new registration: a fresh registvip clears is_mobile and
        /// is_idcard, only panel 1 stays visible, and every form field is emptied and re-enabled.
        /// rvcp and the fingerprint fields are not touched here, so they keep the last member's
        /// values until a step overwrites them.
        /// </summary>
        private void regist_vip_clear()
        {
            registvip = null;
            registvip = new registvipcard();
            vip_1_panel.Visibility = Visibility.Visible;
            vip_2_panel.Visibility = Visibility.Collapsed;
            vip_3_panel.Visibility = Visibility.Collapsed;
            vip_4_panel.Visibility = Visibility.Collapsed;
            vip_5_panel.Visibility = Visibility.Collapsed;
            vip_6_panel.Visibility = Visibility.Collapsed;
            vip_7_panel.Visibility = Visibility.Collapsed;
            vip_8_panel.Visibility = Visibility.Collapsed;
            vip_9_panel.Visibility = Visibility.Collapsed;
            vip_10_panel.Visibility = Visibility.Collapsed;
            vip_11_panel.Visibility = Visibility.Collapsed;
            vip_12_panel.Visibility = Visibility.Collapsed;
            check_password.Visibility = Visibility.Collapsed;

            // Hides the resend control and shows the countdown reset to 120, so panel 3 starts
            // fresh if reached again.
            regist_6.Visibility = Visibility.Collapsed;
            timeline.Visibility = Visibility.Visible;
            timeline1.Visibility = Visibility.Visible;
            modife_password.Visibility = Visibility.Collapsed;
            card_type_icon.Visibility = Visibility.Collapsed;
            regist_finger.Visibility = Visibility.Collapsed;
            regist_22.Visibility = Visibility.Collapsed;
            timeline.Text = "120";

            name.Text = "";
            sex.SelectedIndex = 0;
            // Default birthday is today in the long date pattern ("D") of the current culture.
            v_birthday.Text = DateTime.Now.ToString("D");
            address.Text = "";

            id_card.Text = "";
            professional.Text = "";
            working_place.Text = "";
            e_mail.Text = "";
            weixin_no.Text = "";
            qq_no.Text = "";
            monthly_income.Text = "";
            online_shopping.Text = "";
            note.Text = "";
            introducer.Text = "";

            // Step 9 disables these fields after a card read; re-enabling them here keeps a later
            // manual entry editable.
            name.IsEnabled = true;
            id_card.IsEnabled = true;
            sex.IsEnabled = true;
            v_birthday.IsEnabled = true;
            address.IsEnabled = true;
        }

        /// <summary>
        /// Dims the pressed label to 0.4 opacity as press feedback; the up handler restores it.
        /// </summary>
        private void regist_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.4;
        }
        /// <summary>
        /// The step number is everything after the first seven characters of the label name, e.g. a
        /// label named regist_14 becomes step 14; a name whose suffix is not a number throws
        /// FormatException here.
        /// </summary>
        private void regist_MouseLeftUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            regist_nemu(Convert.ToInt32(((Label)sender).Name.Substring(7)));
        }
        /// <summary>
        /// Single dispatcher for every step of registration, activation and editing, chosen by
        /// index; the blocks are separate ifs on distinct values, so one call runs one block,
        /// though some blocks call regist_nemu(16) to reset the password panel. All network and
        /// database calls run synchronously on the UI thread.
        /// </summary>
        private void regist_nemu(int index)
        {
            // Step 1 opens the phone number panel for a new registration.
            if (index == 1)
            {
                vip_1_panel.Visibility = Visibility.Collapsed;
                vip_2_panel.Visibility = Visibility.Visible;
                mobile_phone.Focus();
            }
            // Step 2 opens the activation panel, where an existing card number is entered for step
            // 24.
            if (index == 2)
            {
                vip_1_panel.Visibility = Visibility.Collapsed;
                vip_10_panel.Visibility = Visibility.Visible;
                amp_24.Focus();
            }
            // Step 3 only shows a notice and changes nothing.
            if (index == 3)
            {
                MessageInfo("即将开放\"众安千单\"消费授信");
                return;
            }
            // Step 4 checks that the phone number has the right form and is not yet registered,
            // then starts the SMS code countdown.
            if (index == 4)//下一步
            {
                if (GlovalVariable.superclass.SearchNetworkConnections(1))//判断网络是否链接
                {
                    // Picks entry 5 of T_Key; the t_key sent is this index, an underscore and the
                    // decrypted key, and the same index is passed to POSTInterface.
                    int yzm_num = 5;
                    char[] det = mobile_phone.Text.ToArray();
                    // Counts down once per leading digit and stops at the first non-digit, so 0
                    // means exactly 11 leading digits: 13800138000 gives 0 and is accepted, ten
                    // digits leave 1, and twelve digits give -1, both rejected.
                    int digitsLeft = 11;
                    foreach (char c in det)
                    {
                        if (!Regex.IsMatch(c.ToString(), @"[0-9]"))
                        {
                            break;
                        }
                        digitsLeft--;
                    }
                    if (digitsLeft == 0)
                    {
                        // The JSON body is built by concatenation, so the phone text goes in as
                        // typed; a true status means the server accepts the number as
                        // unregistered.
                        FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                            staticVariable.API_Website,
                            "{\"mobile_phone\":\"" + mobile_phone.Text + "\",\"action\":\"reg/check_mobile\",\"t_key\":\"" + yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]) + "\"}",
                            yzm_num
                            );
                        if (feedback.status)
                        {
                            // On acceptance the number is copied to th2, which every later step
                            // reads as the member's phone, and the 120-second countdown starts.
                            vip_2_panel.Visibility = Visibility.Collapsed;
                            vip_3_panel.Visibility = Visibility.Visible;
                            timeline.Text = "120";
                            th2.Text = mobile_phone.Text;
                            timeline.Visibility = Visibility.Visible;
                            timeline1.Visibility = Visibility.Visible;
                            mobile_no_Timer.Start();
                        }
                        else
                        {
                            MessageInfo("手机已经被注册");
                        }
                    }
                    else
                    {
                        MessageInfo("号码格式或长度不正确");
                    }
                    // The phone box is cleared in every outcome once the network check passed, so
                    // only th2 keeps the number.
                    this.mobile_phone.Text = null;
                }
                else
                {
                    MessageInfo("没有网络暂时不能注册用户");
                }
            }
            // Step 5 moves straight to the ID panel (panel 4) with an empty code box and sets
            // is_mobile back to 0; it sends no request itself.
            if (index == 5)//重新发送短信
            {
                timeline.Text = "120";
                regist_6.Visibility = Visibility.Collapsed;
                vip_3_panel.Visibility = Visibility.Collapsed;
                vip_4_panel.Visibility = Visibility.Visible;
                timeline.Visibility = Visibility.Visible;
                timeline1.Visibility = Visibility.Visible;
                this.mobile_no.Text = null;
                registvip.is_mobile = 0;
            }
            // Step 6, reached from regist_6 after the countdown expired, repeats the
            // reg/check_mobile request for the number kept in th2 and restarts the countdown.
            if (index == 6)//下一步
            {
                int yzm_num = 5;
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                    staticVariable.API_Website,
                    "{\"mobile_phone\":\"" + th2.Text + "\",\"action\":\"reg/check_mobile\",\"t_key\":\"" + yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]) + "\"}",
                    yzm_num
                    );
                if (feedback.status)
                {
                    mobile_no.Focus();
                    regist_6.Visibility = Visibility.Collapsed;
                    timeline.Text = "120";
                    timeline.Visibility = Visibility.Visible;
                    timeline1.Visibility = Visibility.Visible;
                    mobile_no_Timer.Start();
                }
                else
                {
                    MessageInfo("手机已经被注册");
                }
                // Clears the phone entry box; the number in th2 is kept.
                this.mobile_phone.Text = null;
            }
            // Step 7 verifies the SMS code and sets is_mobile to 1 only when the server accepts
            // it.
            if (index == 7)//下一步
            {
                registvip.is_mobile = 0;
                int yzm_num = 6;
                char[] det = this.mobile_no.Text.ToArray();//用户输入的数字大于４位就放弃检索
                // Same leading-digit countdown as step 4 but for four characters: 1234 gives 0 and
                // is sent, while 12345 gives -1 and 12a4 stops at 2, both rejected without a
                // request.
                int digitsLeft = 4;
                foreach (char c in det)
                {
                    if (!Regex.IsMatch(c.ToString(), @"[0-9]"))
                    {
                        break;
                    }
                    digitsLeft--;
                }
                if (digitsLeft == 0)
                {
                    // Sends the phone from th2 together with the code under action reg/check_code,
                    // using T_Key entry 6.
                    FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                        staticVariable.API_Website,
                        "{\"mobile_phone\":\"" + th2.Text + "\",\"code\":\"" + mobile_no.Text + "\",\"action\":\"reg/check_code\",\"t_key\":\"" + yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]) + "\"}",
                        yzm_num
                        );
                    if (feedback.status)
                    {
                        timeline.Text = "120";
                        regist_6.Visibility = Visibility.Collapsed;
                        vip_3_panel.Visibility = Visibility.Collapsed;
                        vip_4_panel.Visibility = Visibility.Visible;
                        timeline.Visibility = Visibility.Visible;
                        timeline1.Visibility = Visibility.Visible;
                        this.mobile_no.Text = null;
                        registvip.is_mobile = 1;
                    }
                    else
                    {
                        // On rejection the server's own message is shown and the panel stays open
                        // for another try.
                        MessageInfo(feedback.message);
                    }
                }
                else
                {
                    MessageInfo("验证码格式或长度不正确");
                }
            }
            // Step 8 switches to manual entry: identity fields are cleared and enabled and
            // is_idcard is 0, so step 34 takes identity data from the form instead of the card.
            if (index == 8)//手动录入
            {
                name.Text = "";
                id_card.Text = "";
                sex.SelectedIndex = 0;
                v_birthday.Text = "";
                address.Text = "";
                name.IsEnabled = true;
                id_card.IsEnabled = true;
                sex.IsEnabled = true;
                v_birthday.IsEnabled = true;
                address.IsEnabled = true;

                registvip.is_idcard = 0;
                vip_6_panel.Visibility = Visibility.Visible;
                vip_4_panel.Visibility = Visibility.Collapsed;
                registvip.is_idcard = 0;
            }
            // Step 9 reads the ID card, checks it with the server and fills both the card display
            // (panel 5) and the form; any exception in this block only shows the device fault
            // message.
            if (index == 9)//读取身份证
            {
                registvip.is_idcard = 0;
                int yzm_num = 6;
                try
                {
                    StringBuilder errtext = new StringBuilder(maxErrorTextLen);
                    // A return of 0 means the reader opened; the error text is fetched after each
                    // reader call but is not shown here.
                    var ret1 = Card2.NativeMethods.OpenCardReader(0, 2, 115200);
                    Card2.NativeMethods.GetErrorTextW(errtext, 32);
                    if (0 == ret1) //打开串口设备
                    {
                        // When the network check fails, the step ends with no message and the
                        // panel stays as it was.
                        if (GlovalVariable.superclass.SearchNetworkConnections(1))//判断网络是否链接
                        {
                            if (idimage != null)
                            {
                                idimage.Dispose();
                                idimage = null;
                            }
                            // The reader writes the ID photo to image.bmp in the temp folder; it
                            // is renamed below to a file named after the card ID.
                            string path = Path.GetTempPath() + "image.bmp";

                            ret1 = Card2.NativeMethods.GetPersonMsgW(ref person, path);
                            Card2.NativeMethods.GetErrorTextW(errtext, 32);

                            if (0 == ret1)//读身份证信息
                            {
                                // Example: birthday 19900102 becomes 1990-01-02, and start
                                // 20150101 with end 20250101 gives validDate
                                // 2015.01.01-2025.01.01.
                                birthday = ConvertDate(person.birthday, 1);
                                validDate = ConvertDate(person.validStart, 2) + "-";
                                validDate += ConvertDate(person.validEnd, 2);
                                // registvip is filled from the card and th2, then serialized whole
                                // with action reg/check_idcard and T_Key entry 6.
                                registvip.mobile_phone = th2.Text;
                                registvip.vip_name = person.name.ToString();
                                registvip.vip_sex = person.sex.ToString();
                                registvip.vip_nation = person.nation.ToString();
                                registvip.vip_birthday = birthday.ToString();
                                registvip.vip_address = person.address.ToString();
                                registvip.vip_cardId = person.cardId.ToString();
                                registvip.vip_police = person.police.ToString();
                                registvip.vip_validDate = validDate.ToString();
                                registvip.push_address = 0;
                                registvip.action = "reg/check_idcard";
                                registvip.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                                       staticVariable.API_Website,
                                       JsonConvert.SerializeObject(registvip),
                                       yzm_num);
                                // A true status marks the ID as read (is_idcard = 1); a positive
                                // num only warns that the ID is bound to another phone and does
                                // not stop the step.
                                if (feedback.status)
                                {
                                    registvip.is_idcard = 1;
                                    if (Convert.ToInt32(feedback.result["num"]) > 0)
                                    {
                                        MessageInfo("此证件绑定过其它手机");
                                    }
                                    vip_name.Content = person.name.ToString();
                                    // A two-character name is shown with three spaces between its
                                    // characters; other names are shown unchanged.
                                    if (person.name.Length == 2)
                                    {
                                        vip_name.Content = vip_name.Content.ToString().Substring(0, 1) + "   " + vip_name.Content.ToString().Substring(1, 1);
                                    }
                                    vip_sex.Content = person.sex.ToString();
                                    vip_nation.Content = person.nation.ToString();
                                    // The birthday is parsed by appending a midnight time; if
                                    // ConvertDate returned an empty string this throws, and the
                                    // outer catch reports a device fault.
                                    vip_birthday_year.Content = Convert.ToDateTime(birthday + " 00:00:00").Year.ToString();
                                    vip_birthday_month.Content = Convert.ToDateTime(birthday + " 00:00:00").Month.ToString();
                                    vip_birthday_day.Content = Convert.ToDateTime(birthday + " 00:00:00").Day.ToString();
                                    vip_address.Text = person.address.ToString();
                                    vip_cardId.Content = person.cardId.ToString();
                                    vip_police.Content = person.police.ToString();
                                    vip_validDate.Content = validDate.ToString();
                                    sfz_img = (Path.GetTempPath() + person.cardId.ToString() + ".bmp");
                                    #region 保存读卡账户信息
                                    // Copies the card data into the manual form and locks those
                                    // fields, so step 10's review panel shows the card values
                                    // without allowing edits.
                                    name.Text = person.name.ToString();
                                    id_card.Text = person.cardId.ToString();
                                    sex.Text = person.sex.ToString();
                                    v_birthday.Text = Convert.ToDateTime(birthday + " 00:00:00").ToString("D");
                                    address.Text = person.address.ToString();

                                    name.IsEnabled = false;
                                    id_card.IsEnabled = false;
                                    sex.IsEnabled = false;
                                    v_birthday.IsEnabled = false;
                                    address.IsEnabled = false;
                                    #endregion
                                    // File.Move throws when the target exists, e.g. when the same
                                    // card is read a second time; the empty catch keeps the
                                    // earlier file at sfz_img, which is then shown.
                                    try
                                    {
                                        File.Move(path, sfz_img);
                                    }
                                    catch
                                    {
                                    }
                                    // Pixels of exactly (254,254,254) are made transparent before
                                    // the photo is converted for the Image control.
                                    System.Drawing.Bitmap bmppic = new System.Drawing.Bitmap(sfz_img);
                                    bmppic.MakeTransparent(System.Drawing.Color.FromArgb(254, 254, 254));
                                    sfz_bmp.Source = BitmapToBitmapSource(bmppic);

                                    vip_4_panel.Visibility = Visibility.Collapsed;
                                    vip_5_panel.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                MessageInfo("读取不到身份证");
                            }
                        }
                    }
                    else
                    {
                        MessageInfo("没有找到身份证设备");
                    }
                }
                catch
                {
                    MessageInfo("设备出现故障");
                }
            }
            // Step 10 leaves the card display for the form panel (panel 6), where step 34 confirms
            // the registration.
            if (index == 10)//重新读取身份证
            {
                vip_5_panel.Visibility = Visibility.Collapsed;
                vip_6_panel.Visibility = Visibility.Visible;
            }
            // Step 11 registers the member with the data already in registvip, then inserts a
            // local cashier_users row built from the server's answer, with the levels and balances
            // at fixed defaults.
            if (index == 11)//确定录入用户信息
            {
                int yzm_num = 5;
                registvip.is_song_money = 0;
                registvip.is_song_point = 0;

                registvip.action = "reg/register";
                registvip.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                    staticVariable.API_Website,
                    JsonConvert.SerializeObject(registvip),
                    yzm_num);
                if (feedback.status)
                {
                    // The salt is kept in rvcp because steps 20 and 21 hash new passwords with it
                    // before writing them to the local table.
                    rvcp.salt= ((JObject)feedback.result)["salt"].ToString();

                    //插入V7会员表
                    FeedBack<int> feedback2 = PublicEvevt.pInsertTransctionBase(new cashier_users()
                        {

                            user_id = Convert.ToInt32(((JObject)feedback.result)["user_id"]),
                            user_name = ((JObject)feedback.result)["card_no"].ToString(),
                            name = registvip.vip_name,
                            nickname = ((JObject)feedback.result)["card_no"].ToString(),
                            password = ((JObject)feedback.result)["password"].ToString(),
                            pay_password = ((JObject)feedback.result)["pay_password"].ToString(),
                            salt = ((JObject)feedback.result)["salt"].ToString(),//---------这个插入时没有
                            card_type = "0",
                            id_card = (registvip.vip_cardId),
                            mobile_phone = registvip.mobile_phone,
                            email = "",
                            birthday = registvip.vip_birthday,
                            sex = registvip.vip_sex,
                            home_addr = registvip.vip_address,
                            reg_ip = ((JObject)feedback.result)["ip"].ToString(),
                            reg_time = Convert.ToInt32(((JObject)feedback.result)["reg_time"]),
                            add_time = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds),
                            is_useable = "正常",
                            fingerprint_template = "",
                            fingerprint_img = "",
                            working_place = "",//--------------是填写的
                            sources = ((JObject)feedback.result)["sources"].ToString(),//---------这个插入时没有
                            nation = registvip.vip_nation,
                            expiry_date = registvip.vip_validDate,
                            vip_card = ((JObject)feedback.result)["card_no"].ToString(),
                            issuing_authority = registvip.vip_police,
                            professional = "",//---------------------这个是填写的
                            is_real_checked = Convert.ToInt32(((JObject)feedback.result)["is_real_checked"]),
                            avatar = ((JObject)feedback.result)["avatar"].ToString(),
                            mobile_fingerprint = "",
                            money = 0,
                            integral = 0,
                            discount = "100",
                            cash_back = 0,
                            card_level = "普通会员卡",
                            old_vip_card = "",
                            store_credit = 0

                        });
                    // Empties and focuses the old-card box for step 12; the account label's prefix
                    // is five characters, which step 12 strips again.
                    vip_12.Text = null;
                    vip_12.Focus();

                    vip_account.Text = "会员账号：" + ((JObject)feedback.result)["card_no"];

                    vip_5_panel.Visibility = Visibility.Collapsed;
                    vip_7_panel.Visibility = Visibility.Visible;
                }
                else
                {
                    MessageInfo(feedback.message);
                }
            }
            // Step 12 optionally binds an old card number, then loads the card levels for panel 8.
            if (index == 12)//确定
            {
                // Strips the five-character label prefix to get the card number back, e.g. the
                // prefix followed by 12345678 yields 12345678.
                rvcp.card_no = vip_account.Text.Substring(5);
                // Default hashes use the phone from its sixth character on; for an 11-digit phone
                // such as 13800138000 that is 138000, and the pay hash adds the same fixed prefix
                // that steps 19, 21, 32 and 33 use.
                rvcp.pwd = GlovalVariable.superclass.GetMD5Str(registvip.mobile_phone.Substring(5));
                rvcp.paypwd = GlovalVariable.superclass.GetMD5Str("oin" + registvip.mobile_phone.Substring(5));
                // An empty old-card box skips the binding and goes straight to the card level
                // list.
                if (vip_12.Text != "")
                {
                    // Asks the store site, with T_Key entry 2, whether the old card number may be
                    // bound; on success it is written locally and then pushed to the member's
                    // route server.
                    FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                        staticVariable.Store_Website,
                        "{\"old_vip_card\":\"" + vip_12.Text + "\",\"action\":\"storeuser/check_old_vip_card\",\"t_key\":\"" + 2 + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[2]) + "\"}",
                        2
                        );
                    if (feedback.status)
                    {
                        // The typed old card number passes through SqlText before going into the
                        // statement; the card number comes from the label text.
                        if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `old_vip_card`='" + SqlText(vip_12.Text) + "' where `vip_card`='"+ rvcp.card_no + "'").status)
                        {
                            MessageInfo("绑定成功");
                            int yzm_num1 = 3;
                            // The route server is chosen from the first four characters of the
                            // card number, so card numbers must have at least four characters here
                            // and in every later route call.
                            string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                            rvcp.old_vip_card = vip_12.Text;
                            // These are blanked so the edit sent to the route server carries
                            // old_vip_card with empty values for the password, fingerprint and
                            // level fields.
                            rvcp.password = "";
                            rvcp.pay_password = "";
                            rvcp.fingerprint_template = "";
                            rvcp.card_level = "";
                            rvcp.discount = "";
                            rvcp.cash_back = "";
                            rvcp.action = "user/edit_register";
                            rvcp.t_key = yzm_num1 + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num1]);
                            FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                                url,
                                JsonConvert.SerializeObject(rvcp),
                                yzm_num1, 2,rvcp.card_no
                            );
                            if (feedback2.status)
                            {

                            }
                        }
                    }
                    else
                    {
                        // A rejected old card clears the box and returns, leaving panel 7 open so
                        // another number can be tried.
                        MessageInfo(feedback.message);
                        vip_12.Text = "";
                        return;
                    }
                }
                // Fills the level list with every cashier_cards row showing card_name; selecting
                // index 0 raises SelectionChanged, which shows that level's discount.
                FeedBack<DataTable> feedback3 = GlovalVariable.superclass.SelectMySQL("select * from `cashier_cards`");
                regist_cardtype.ItemsSource = feedback3.result.AsDataView();
                regist_cardtype.DisplayMemberPath = "card_name";
                regist_cardtype.SelectedIndex = 0;
                vip_7_panel.Visibility = Visibility.Collapsed;
                vip_8_panel.Visibility = Visibility.Visible;
            }
            // Step 13 goes back from the level panel to the old-card panel.
            if (index == 13)
            {
                vip_8_panel.Visibility = Visibility.Collapsed;
                vip_7_panel.Visibility = Visibility.Visible;
            }
            // Step 14 pushes the new member's local row to the store site and starts the
            // registration gift top-up, without changing the level.
            if (index == 14)//是否指定等级
            {
                #region 开通钱包账户
                int yzm_num = 1;
                // The local row is serialized as a JSON array and its first and last characters
                // are cut off, so "[{...}]" becomes "{...}"; this expects exactly one row for the
                // card.
                FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select * from `cashier_users` where `vip_card`='" + rvcp.card_no + "'");
                string card_str = JsonConvert.SerializeObject(feedback.result);
                JObject jo = (JObject)JsonConvert.DeserializeObject(card_str.Substring(1, card_str.Length - 2));
                // fingerprint_template is stored encrypted in the local table and decrypted before
                // it is sent.
                jo["fingerprint_template"] = GlovalVariable.superclass.AESDecrypt(jo["fingerprint_template"].ToString());
                jo["action"] = "storeuser/add_user";
                jo["t_key"] = PublicEvevt.GetTKey();
                FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                    staticVariable.Store_Website,
                    JsonConvert.SerializeObject(jo),
                    yzm_num
                    );

                // Only a successful store push starts the gift thread; a running one is aborted
                // first so two top-ups do not run at once from this window.
                if (feedback2.status)
                {
                    if (regist_recharge != null)
                    {
                        regist_recharge.Abort();
                    }
                    regist_recharge = new Thread(new ThreadStart(member_regist_recharge));
                    regist_recharge.IsBackground = true;
                    regist_recharge.Start();
                }
                #endregion
                // The panel moves on to panel 9 whether or not the store push succeeded.
                vip_8_panel.Visibility = Visibility.Collapsed;
                vip_9_panel.Visibility = Visibility.Visible;
            }
            // Step 15 applies the level selected in regist_cardtype: first to the API site, then
            // to the local row, then to the member's route server.
            if (index == 15 )
            {
                int yzm_num = 5;
                rvcp.old_vip_card = "";
                rvcp.password = "";
                rvcp.pay_password = "";
                rvcp.fingerprint_template = "";
                rvcp.card_level = ((DataRowView)regist_cardtype.SelectedItem)["card_name"].ToString();
                // Example: a discount of 95.50 becomes "95.5" and 100 becomes "100"; a cash_back
                // of 2 becomes "2.00" with the "N" format of the current culture.
                rvcp.discount = Convert.ToDouble(((DataRowView)regist_cardtype.SelectedItem)["discount"]).ToString("0.##");
                rvcp.cash_back = Convert.ToDecimal(((DataRowView)regist_cardtype.SelectedItem)["cash_back"]).ToString("N");
                password_count = 3;
                rvcp.action = "reg/edit_register";
                rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                    staticVariable.API_Website, 
                JsonConvert.SerializeObject(rvcp),
                    yzm_num);
                if (feedback.status)
                {
                    MessageInfo("修改成功");
                    // The local update and the route call run only after the API site accepted the
                    // change, so a rejection leaves both untouched.
                    if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `card_level`='" + rvcp.card_level + "',`discount`='" + rvcp.discount + "',`cash_back`='" + rvcp.cash_back + "' where `vip_card`='" + rvcp.card_no + "'").status)
                    {
                        string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                        yzm_num = 3;
                        rvcp.action = "user/edit_register";
                        rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                        GlovalVariable.superclass.POSTInterface(
                            url,
                            JsonConvert.SerializeObject(rvcp),
                            yzm_num, 2, rvcp.card_no
                            );
                    }
                    // The tick icon only shows on API success; a rejection shows no message.
                    card_type_icon.Visibility = Visibility.Visible;
                }
            }
            // Step 16 resets the password panel to new-password entry for a just-registered
            // member: the set buttons (18, 19) are shown and the verify-original buttons (31, 32)
            // and confirm buttons (20, 21) are hidden.
            if (index == 16)//修改密码
            {
                password_count = 3;
                login_pwd_icon.Visibility = Visibility.Collapsed;
                pay_pwd_icon.Visibility = Visibility.Collapsed;
                pay_password.Visibility = Visibility.Visible;
                login_password.Visibility = Visibility.Visible;
                login_password.Password =  null;
                pay_password.Password =  null;
                regist_18.Visibility = Visibility.Visible;
                regist_19.Visibility = Visibility.Visible;
                this.regist_31.Visibility = Visibility.Collapsed;
                this.regist_32.Visibility = Visibility.Collapsed;
                this.regist_20.Visibility = Visibility.Collapsed;
                this.regist_21.Visibility = Visibility.Collapsed;
                this.login_pwd_info.Text = "开始输入密码";
                this.pay_pwd_info.Text = "开始输入密码";
                modife_password.Visibility = Visibility.Visible;
            }
            // Step 17 opens the first fingerprint reader and starts capture for a new member; with
            // no reader, indexing _readers[0] throws and the catch reports that the device is not
            // connected.
            if (index == 17)
            {
                try
                {
                    evbevio.Fingerprint._readers = ReaderCollection.GetReaders();
                    if (evbevio.Fingerprint.CurrentReader != null)
                    {
                        evbevio.Fingerprint.CurrentReader.Dispose();
                        evbevio.Fingerprint.CurrentReader = null;
                    }
                    evbevio.Fingerprint.CurrentReader = evbevio.Fingerprint._readers[0];
                    if (!evbevio.Fingerprint.OpenReader()) throw new InvalidOperationException();
                    if (evbevio.Fingerprint.currentReader != null)
                    {
                        evbevio.Fingerprint.currentReader.CancelCapture();
                        evbevio.Fingerprint.currentReader.Dispose();
                    }
                    // Both finger images go back to the waiting picture and their ticks are
                    // hidden, so CompareSave starts from the first capture.
                    this.fist_fingers_ok.Visibility = Visibility.Collapsed;
                    this.last_fingers_ok.Visibility = Visibility.Collapsed;
                    this.fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                    this.last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                    this.regist_finger.Visibility = Visibility.Visible;
                    this.regist_22.Visibility = Visibility.Collapsed;
                    password_count = 3;
                    this.FingerPrintSave();
                }
                catch
                {
                    MessageInfo("指纹设备没有连接");
                }
            }
            // Step 18 takes a new six-character login password, keeps only its MD5 in
            // rvcp.password and asks for it again for step 20.
            if (index == 18)//修改登录密码
            {
                if (login_password.Password.Length == 6)
                {
                    // The other edit fields are blanked so the later edit request carries only the
                    // login password change.
                    rvcp.old_vip_card = "";
                    rvcp.password = GlovalVariable.superclass.GetMD5Str(login_password.Password);
                    rvcp.pay_password = "";
                    rvcp.fingerprint_template = "";
                    rvcp.card_level = "";
                    rvcp.discount = "";
                    rvcp.cash_back = "";
                    password_count = 3;
                    login_password.Password = null;
                    login_pwd_info.Text = "再次输入";
                    this.regist_18.Visibility = Visibility.Collapsed;
                    this.regist_20.Visibility = Visibility.Visible;
                }
                else
                {
                    MessageInfo("密码需要6位");
                }
            }
            // Step 19 does the same for the pay password, hashing it with the fixed prefix, and
            // hands over to step 21.
            if (index == 19)//修改付款密码
            {
                if (pay_password.Password.Length == 6)
                {
                    rvcp.old_vip_card = "";
                    rvcp.password = "";
                    rvcp.pay_password = GlovalVariable.superclass.GetMD5Str("oin" + pay_password.Password);
                    rvcp.fingerprint_template = "";
                    rvcp.card_level = "";
                    rvcp.discount = "";
                    rvcp.cash_back = "";
                    password_count = 3;
                    pay_password.Password = null;
                    pay_pwd_info.Text = "再次输入";
                    this.regist_19.Visibility = Visibility.Collapsed;
                    this.regist_21.Visibility = Visibility.Visible;
                }
                else
                {
                    MessageInfo("密码需要6位");
                }
            }
            // Step 20 compares the re-entered password's MD5 with the one kept by step 18.
            if (index == 20)//验证登录密码
            {
                if (rvcp.password == GlovalVariable.superclass.GetMD5Str(login_password.Password))
                {
                    int yzm_num = 5;
                    rvcp.action = "reg/edit_register";
                    rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                    // Sends the change with T_Key entry 5; on success the local row gets
                    // MD5(MD5(password) + salt), the same form step 31 checks against pwd_ok.
                    FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                        staticVariable.API_Website, 
                    JsonConvert.SerializeObject(rvcp),
                        yzm_num
                    );
                    if (feedback.status)
                    {
                        if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `password`='" + GlovalVariable.superclass.GetMD5Str(rvcp.password + rvcp.salt) + "' where `vip_card`='" + rvcp.card_no + "'").status)
                        {
                            string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                            yzm_num = 3;
                            rvcp.action = "user/edit_register";
                            rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                            FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                                url,
                            JsonConvert.SerializeObject(rvcp),
                                yzm_num, 2, rvcp.card_no
                            );
                            if (feedback2.status)
                            {

                            }
                        }
                        // rvcp.pwd now holds the new password's MD5, replacing the default set in
                        // step 12 or the value verified in step 31.
                        rvcp.pwd = rvcp.password;
                        login_password.Visibility = Visibility.Collapsed;
                        login_password.Password = null;
                        login_pwd_info.Text = "修改成功";
                        this.regist_20.Visibility = Visibility.Collapsed;
                        this.login_pwd_icon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // A rejected request resets the password panel through step 16 before
                        // showing the error.
                        this.regist_nemu(16);
                        MessageInfo("修改失败，请重试");
                    }
                }
                else
                {
                    // Retries count down from the current password_count: with 3, wrong entries
                    // show 3, 2, 1 and 0 remaining, and the next wrong entry resets the panel
                    // through step 16, so five wrong entries are allowed in all.
                    if (password_count > 0)
                    {
                        MessageInfo("验证错误,还剩(" + password_count + ")次");
                        password_count--;
                    }
                    else
                    {
                        this.regist_nemu(16);
                        password_count = 3;
                        MessageInfo("请重新输入密码");
                    }
                }
            }
            // Step 21 is step 20 for the pay password: T_Key entry 6 and MD5 of the prefixed
            // password, stored locally as MD5(hash + salt) to match the checks in steps 32 and 33.
            if (index == 21)//验证支付密码
            {
                if (rvcp.pay_password == GlovalVariable.superclass.GetMD5Str("oin" + pay_password.Password))
                {
                    int yzm_num = 6;
                    rvcp.action = "reg/edit_register";
                    rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                    FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                        staticVariable.API_Website, 
                    JsonConvert.SerializeObject(rvcp),
                        yzm_num
                    );
                    if (feedback.status)
                    {
                        if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `pay_password`='" + GlovalVariable.superclass.GetMD5Str(rvcp.pay_password + rvcp.salt) + "' where `vip_card`='" + rvcp.card_no + "'").status)
                        {
                            string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                            yzm_num = 3;
                            rvcp.action = "user/edit_register";
                            rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                            FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                                url,
                            JsonConvert.SerializeObject(rvcp),
                                yzm_num, 2, rvcp.card_no
                            );
                            if (feedback2.status)
                            {

                            }
                        }
                        // Setting paypwd here means step 30 can start a fingerprint change without
                        // first asking for the original pay password.
                        rvcp.paypwd = rvcp.pay_password;
                        pay_password.Visibility = Visibility.Collapsed;
                        pay_password.Password = null;
                        pay_pwd_info.Text = "修改成功";
                        this.regist_21.Visibility = Visibility.Collapsed;
                        this.pay_pwd_icon.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        this.regist_nemu(16);
                        MessageInfo("修改失败，请重试");
                    }
                }
                else
                {
                    if (password_count > 0)
                    {
                        MessageInfo("验证错误,还剩(" + password_count + ")次");
                        password_count--;
                    }
                    else
                    {
                        this.regist_nemu(16);
                        password_count = 3;
                        MessageInfo("请重新输入密码");
                    }
                }
            }
            // Step 22 sends the fingerprint template that CompareSave put in
            // rvcp.fingerprint_template, then updates the local row and the route server, and on
            // route success posts the edit to Collect_Website with T_Key entry 4.
            if (index == 22)//修改指纹
            {
                int yzm_num = 5;
                // fingerprint_template is the only edit field not blanked, so this request carries
                // just the fingerprint change.
                rvcp.old_vip_card = "";
                rvcp.password = "";
                rvcp.pay_password = "";
                rvcp.card_level = "";
                rvcp.discount = "";
                rvcp.cash_back = "";
                password_count = 3;
                rvcp.action = "reg/edit_register";
                rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                    staticVariable.API_Website, 
                JsonConvert.SerializeObject(rvcp),
                    yzm_num);
                if (feedback.status)
                {
                    regiser_info.Text = "指纹支付已开通";
                    this.open_finger.Source = new BitmapImage(new Uri("Resources/zw_regist2.png", UriKind.RelativeOrAbsolute));
                    open_finger1.Source = new BitmapImage(new Uri("Resources/zw_regist2.png", UriKind.RelativeOrAbsolute));
                    this.regist_finger.Visibility = Visibility.Collapsed;
                    // The captures are dropped once the template is sent, so a later enrolment
                    // starts from the first finger again.
                    this.GetFistFinger = null;
                    this.GetsecondFinger = null;
                    this.GetTh3Finger = null;
                    this.GetTh4Finger = null;
                    // The template is stored locally in encrypted form, matching the decryption in
                    // FingerPrintPD, CompareSave and steps 14, 25 and 27.
                    if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `fingerprint_template`='" + GlovalVariable.superclass.AESEncrypt(rvcp.fingerprint_template) + "' where `vip_card`='" + rvcp.card_no + "'").status)
                    {
                        string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                        yzm_num = 3;
                        rvcp.action = "user/edit_register";
                        rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                        FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                            url,
                        JsonConvert.SerializeObject(rvcp),
                            yzm_num, 2, rvcp.card_no
                        );
                        if (feedback2.status)
                        {
                            yzm_num = 4;
                            rvcp.action = "zhongan/edit_register";
                            rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                            FeedBack<JObject> feedback3 = GlovalVariable.superclass.POSTInterface(
                                staticVariable.Collect_Website,
                            JsonConvert.SerializeObject(rvcp),
                                yzm_num, 1, "10011"
                            );
                            if (feedback3.status)
                            {

                            }
                        }
                    }
                }
                else
                {
                    MessageInfo(feedback.message);
                }
            }
            // Step 23 hides the registration panel and resets the session.
            if (index == 23)//退出
            {
                this.registes_panel.Visibility = Visibility.Collapsed;
                regist_vip_clear();
            }
            // Step 24 activates an existing member in this store: it fetches the member by card
            // number, refuses when the member's fingerprint already matches a local one, then
            // writes the local row, pushes it to the store site and creates the wallet on the
            // route server.
            if (index == 24)//激活
            {
                int yzm_num = 5;
                if (GlovalVariable.superclass.SearchNetworkConnections(1))
                {
                    char[] det = amp_24.Text.ToArray();
                    // Any non-digit character blocks the request; an empty entry passes this check
                    // and is sent as is.
                    int nonDigit = 0;
                    foreach (char c in det)
                    {
                        if (!Regex.IsMatch(c.ToString(), @"[0-9]"))
                        {
                            nonDigit = 1;
                            break;
                        }
                    }
                    if (nonDigit == 0)
                    {
                        FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                            staticVariable.API_Website,
                            "{\"vip_card\":\"" + amp_24.Text + "\",\"action\":\"reg/get_user\",\"t_key\":\"" + yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]) + "\"}",
                            yzm_num
                            );
                        string finger_template = "";
                        int is_finger = 0;
                        this.GetTh4Finger = null;
                        this.regist_30.Visibility = Visibility.Visible;
                        // A successful reg/get_user answer must carry a fingerprint_template
                        // field, even if it is empty, for the checks below.
                        if (feedback.status)
                        {
                            if (((JObject)feedback.result)["fingerprint_template"].ToString() != "" &&
                                ((JObject)feedback.result)["fingerprint_template"].ToString() != null)
                            {
                                // A downloaded template is compared against every local one; if
                                // none matches, it is kept encrypted for the local row and shown
                                // as downloaded, and if one matches, is_finger stops the
                                // activation.
                                this.GetTh4Finger = Fmd.DeserializeXml(((JObject)feedback.result)["fingerprint_template"].ToString());
                                if (!this.FingerPrintPD())
                                {
                                    finger_template = GlovalVariable.superclass.AESEncrypt(((JObject)feedback.result)["fingerprint_template"].ToString());
                                    this.regist_30.Visibility = Visibility.Collapsed;
                                    this.open_finger1.Source = new BitmapImage(new Uri("Resources/zw_regist2.png", UriKind.RelativeOrAbsolute));
                                    regiser_info1.Text = "指纹下载成功";
                                }
                                else
                                {
                                    is_finger = 1;
                                }
                            }
                            else
                            {
                                this.open_finger1.Source = new BitmapImage(new Uri("Resources/zw_regist.png", UriKind.RelativeOrAbsolute));
                                regiser_info1.Text = "指纹识别未开通";
                            }
                            // Clearing pwd and paypwd means later password or fingerprint changes
                            // for this member first ask for the original passwords (steps 31 to
                            // 33), checked against the server hashes saved in pwd_ok and
                            // paypwd_ok.
                            if (is_finger == 0)
                            {
                                rvcp.paypwd = null;
                                rvcp.pwd = null;
                                FeedBack<int> feedback1 = default(FeedBack<int>);
                                rvcp.card_no = ((JObject)feedback.result)["vip_card"].ToString();
                                rvcp.pwd_ok = ((JObject)feedback.result)["password"].ToString();
                                rvcp.paypwd_ok = ((JObject)feedback.result)["pay_password"].ToString();
                                rvcp.salt = ((JObject)feedback.result)["salt"].ToString();
                                #region   插入会员表
                                // Inserts a new local row when none has this card number,
                                // otherwise overwrites the existing one, so activating the same
                                // card twice does not create a duplicate row.
                                FeedBack<DataTable> feedbackda = GlovalVariable.superclass.SelectMySQL("select id from `cashier_users` where `vip_card`='" + ((JObject)feedback.result)["vip_card"] + "'");
                                if (feedbackda.result.Rows.Count == 0)
                                {
                                    feedback1 = PublicEvevt.pInsertTransctionBase(new cashier_users()
                                    {
                                        user_id = Convert.ToInt32(((JObject)feedback.result)["user_id"]),
                                        user_name = ((JObject)feedback.result)["user_name"].ToString(),
                                        name = ((JObject)feedback.result)["name"].ToString(),
                                        nickname = ((JObject)feedback.result)["nickname"].ToString(),
                                        password = ((JObject)feedback.result)["password"].ToString(),
                                        pay_password = ((JObject)feedback.result)["pay_password"].ToString(),
                                        salt = ((JObject)feedback.result)["salt"].ToString(),//---------这个插入时没有
                                        card_type = "0",
                                        id_card = ((JObject)feedback.result)["id_card"].ToString(),
                                        mobile_phone = ((JObject)feedback.result)["mobile_phone"].ToString(),
                                        email = "",
                                        birthday = ((JObject)feedback.result)["birthday"].ToString(),
                                        sex = ((JObject)feedback.result)["sex"].ToString(),
                                        home_addr = ((JObject)feedback.result)["home_addr"].ToString(),
                                        reg_ip = ((JObject)feedback.result)["reg_ip"].ToString(),
                                        reg_time = Convert.ToInt32(((JObject)feedback.result)["reg_time"]),
                                        add_time = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds),
                                        is_useable = "正常",
                                        fingerprint_template = finger_template,
                                        fingerprint_img = "",
                                        working_place = "",//--------------是填写的
                                        sources = ((JObject)feedback.result)["from"].ToString(),
                                        nation = ((JObject)feedback.result)["nation"].ToString(),
                                        expiry_date = ((JObject)feedback.result)["expiry_date"].ToString(),
                                        vip_card = ((JObject)feedback.result)["vip_card"].ToString(),
                                        issuing_authority = ((JObject)feedback.result)["issuing_authority"].ToString(),
                                        professional = "",//---------------------这个是填写的
                                        is_real_checked = Convert.ToInt32(((JObject)feedback.result)["is_real_checked"]),
                                        avatar = ((JObject)feedback.result)["avatar"].ToString(),
                                        mobile_fingerprint = "",
                                        money = 0,
                                        integral = 0,
                                        discount = "100",
                                        cash_back = 0,
                                        card_level = "普通会员卡",
                                        old_vip_card = "",
                                        store_credit = 0

                                    });
                                }
                                else
                                {
                                    // Server values go in as MySQL parameters, each taken as a
                                    // string from the answer field of the same name, with the
                                    // server's "from" field writing the sources column; add_time
                                    // and the template are concatenated in, and balances and level
                                    // go back to their defaults.
                                    if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `user_id`=@user_id,`user_name`=@user_name,`name`=@name,`nickname`=@nickname,`password`=@password,`pay_password`=@pay_password,`salt`=@salt,`card_type`=@card_type,`id_card`=@id_card,`mobile_phone`=@mobile_phone,`email`=@email,`birthday`=@birthday,`sex`=@sex,`home_addr`=@home_addr,`reg_ip`=@reg_ip,`reg_time`=@reg_time,`add_time`='" + Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds) + "',`is_useable`=@is_useable,`fingerprint_template`='" + finger_template + "',`fingerprint_img`=@fingerprint_img,`working_place`=@working_place,`sources`=@from,`nation`=@nation,`expiry_date`=@expiry_date,`vip_card`=@vip_card,`issuing_authority`=@issuing_authority,`professional`=@professional,`is_real_checked`=@is_real_checked,`avatar`=@avatar,`mobile_fingerprint`='',`money`='0.00',`integral`='0',`discount`='100',`cash_back`='0',`card_level`='普通会员卡' where `vip_card`=@vip_card",
                                        new[] { "user_id", "user_name", "name", "nickname", "password", "pay_password", "salt", "card_type", "id_card", "mobile_phone", "email", "birthday", "sex", "home_addr", "reg_ip", "reg_time", "is_useable", "fingerprint_img", "working_place", "from", "nation", "expiry_date", "vip_card", "issuing_authority", "professional", "is_real_checked", "avatar" }
                                        .Select(key => new MySqlParameter("@" + key, Convert.ToString(((JObject)feedback.result)[key]))).ToArray()).status)
                                    {
                                        feedback1.status = true;
                                    }
                                    else
                                    {
                                        feedback1.status = false;
                                    }
                                }
                                #endregion
                                // On a successful local write, the row is read back and pushed to
                                // the store site, which answers with the balances it holds for the
                                // card.
                                if (feedback1.status)
                                {
                                    yzm_num = 1;
                                    FeedBack<DataTable> feedback2 = GlovalVariable.superclass.SelectMySQL("select * from `cashier_users` where `vip_card`='" + ((JObject)feedback.result)["vip_card"] + "'");
                                    string card_str = JsonConvert.SerializeObject(feedback2.result);
                                    // As in step 14, cutting the outer brackets turns the
                                    // single-row array into one JSON object and expects exactly
                                    // one local row.
                                    JObject jo = (JObject)JsonConvert.DeserializeObject(card_str.Substring(1, card_str.Length - 2));
                                    jo["action"] = "storeuser/add_user";
                                    jo["t_key"] = PublicEvevt.GetTKey();
                                    FeedBack<JObject> feedback3 = GlovalVariable.superclass.POSTInterface(
                                        staticVariable.Store_Website,
                                        JsonConvert.SerializeObject(jo),
                                        GlovalVariable.process
                                        );
                                    if (feedback3.status)
                                    {
                                        string is_quota = "";
                                        // A non-zero quota from the store site is stored as
                                        // store_credit "1", zero as "0".
                                        if(Convert.ToDecimal( feedback3.result["list"]["quota"] )!= 0)
                                        {
                                            is_quota = "1";
                                        }
                                        else
                                        {
                                            is_quota = "0";
                                        }
                                        // The store's balances, discount, level and old card
                                        // number are copied onto the local row when it exists.
                                        feedbackda = GlovalVariable.superclass.SelectMySQL("select id from `cashier_users` where `vip_card`='"+ feedback3.result["list"]["vip_card"]+"'");
                                        if (feedbackda.result.Rows.Count != 0)
                                        {
                                            GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `mobile_fingerprint`='" + feedback3.result["list"]["mobile_fingerprint"] + "',`money`='" + feedback3.result["list"]["money"] + "', `integral`='" + feedback3.result["list"]["general_integral"] + "',`discount`='" + feedback3.result["list"]["discount"] + "',`cash_back`='" + feedback3.result["list"]["cash_back"] + "',`card_level`='" + feedback3.result["list"]["card_level"] + "',`old_vip_card`='" + feedback3.result["list"]["old_vip_card"] + "',`store_credit`='" + is_quota + "' where `vip_card`='" + feedback3.result["list"]["vip_card"] + "'");
                                        }
                                        //插入钱包
                                        string url = GetiporUrl(((JObject)feedback.result)["vip_card"].ToString().Substring(0, 4));
                                        // The wallet is created on the route server chosen by the
                                        // card's first four characters, with T_Key entry 3.
                                        yzm_num = 3;
                                        superwallet sw = new superwallet();
                                        sw.company = staticVariable.license.company;
                                        sw.filiale = staticVariable.license.filiale;
                                        sw.store = staticVariable.license.store;
                                        // The wallet card number is the old card number when one
                                        // is bound, otherwise the member's card number.
                                        if (feedback2.result.Rows[0]["old_vip_card"].ToString() != "")
                                        {
                                            sw.card_no = feedback2.result.Rows[0]["old_vip_card"].ToString();
                                        }
                                        else
                                        {
                                            sw.card_no = feedback2.result.Rows[0]["vip_card"].ToString();
                                        }
                                        sw.card_name = feedback2.result.Rows[0]["card_level"].ToString();
                                        sw.card_level = feedback2.result.Rows[0]["card_level"].ToString();
                                        // The card image comes from the level's cashier_cards row;
                                        // when the query status is false the image is left empty.
                                        FeedBack<DataTable> feedback4 = GlovalVariable.superclass.SelectMySQL("select `card_img` from `cashier_cards` where `card_name`='" + feedback2.result.Rows[0]["card_level"].ToString() + "'");
                                        if (feedback4.status)
                                        {
                                            sw.card_img = feedback4.result.Rows[0][0].ToString();
                                        }
                                        else
                                        {
                                            sw.card_img = "";
                                        }
                                        sw.name = feedback2.result.Rows[0]["name"].ToString();
                                        sw.id_card = feedback2.result.Rows[0]["id_card"].ToString();
                                        sw.money = feedback3.result["list"]["money"].ToString();
                                        sw.freeze_money = feedback3.result["list"]["freeze_money"].ToString();
                                        sw.general_integral = feedback3.result["list"]["general_integral"].ToString();
                                        sw.private_integral = feedback3.result["list"]["private_integral"].ToString();
                                        sw.discount = feedback3.result["list"]["discount"].ToString();
                                        sw.cash_back = feedback3.result["list"]["cash_back"].ToString();
                                        sw.money_collection = feedback3.result["money_collection"].ToString();
                                        // The wallet expires three years from now, using the local
                                        // time of this machine.
                                        sw.expiration_time = DateTime.Now.AddYears(3).ToString();
                                        sw.no_password = "0";
                                        sw.action = "user/add_register";
                                        sw.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                                        FeedBack<JObject> feedback5 = GlovalVariable.superclass.POSTInterfaceTop(
                                            url,
                                            JsonConvert.SerializeObject(sw),
                                            yzm_num, 2, feedback2.result.Rows[0]["vip_card"].ToString()
                                            );
                                        // On wallet success the level list for activated members
                                        // is filled and panel 11 opens; on failure the activation
                                        // panel stays open with no message.
                                        if (feedback5.status)
                                        {
                                            //插卡等级
                                            FeedBack<DataTable> feedback6 = GlovalVariable.superclass.SelectMySQL("select * from `cashier_cards`");
                                            regist_cardtype1.ItemsSource = feedback6.result.AsDataView();
                                            regist_cardtype1.DisplayMemberPath = "card_name";
                                            regist_cardtype1.SelectedIndex = 0;
                                            vip_10_panel.Visibility = Visibility.Collapsed;
                                            vip_11_panel.Visibility = Visibility.Visible;

                                        }
                                        // An is_store_users of 0 starts the registration gift
                                        // top-up for this card, as for a newly registered member.
                                        if (Convert.ToInt32(feedback3.result["is_store_users"]) == 0)
                                        {
                                            rvcp.card_no = ((JObject)feedback.result)["vip_card"].ToString();
                                            if (regist_recharge != null)
                                            {
                                                regist_recharge.Abort();
                                            }
                                            regist_recharge = new Thread(new ThreadStart(member_regist_recharge));
                                            regist_recharge.IsBackground = true;
                                            regist_recharge.Start();
                                        }
                                    }
                                    
                                }
                            }
                            else
                            {
                                MessageInfo("本店激活已存在此用户");
                            }
                        }
                        else
                        {
                            // Failure text comes from the message field of the result, not from
                            // feedback.message as in other steps.
                            MessageInfo(((JObject)feedback.result)["message"].ToString());
                        }
                    }
                    else
                    {
                        MessageInfo("只能填写数字");
                    }
                    // The card number box is cleared after every activation attempt made with a
                    // network.
                    amp_24.Text = null;
                }
                else
                {
                    MessageInfo("没有网络不能激活用户");
                }
            }
            // Step 25 pushes the member's local row to the store site again, with T_Key entry 1,
            // and moves to panel 9 whatever the answer.
            if (index == 25)//修改信息
            {
                #region 更改卡开户信息
                int yzm_num = 1;
                FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select * from `cashier_users` where `vip_card`='" + rvcp.card_no + "'");
                string card_str = JsonConvert.SerializeObject(feedback.result);
                JObject jo = (JObject)JsonConvert.DeserializeObject(card_str.Substring(1, card_str.Length - 2));
                jo["fingerprint_template"] = GlovalVariable.superclass.AESDecrypt(jo["fingerprint_template"].ToString());
                jo["action"] = "storeuser/add_user";
                jo["t_key"] = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                    staticVariable.Store_Website,
                    JsonConvert.SerializeObject(jo),
                    yzm_num
                    );
                #endregion
                vip_11_panel.Visibility = Visibility.Collapsed;
                vip_9_panel.Visibility = Visibility.Visible;
            }
            // Step 26 leaves the form panel for the card display when a card was read (is_idcard
            // 1), otherwise for the ID choice panel.
            if (index == 26)//重新读取身份证
            {
                if (registvip.is_idcard == 1)
                {
                    vip_5_panel.Visibility = Visibility.Visible;
                }
                else
                {
                    vip_4_panel.Visibility = Visibility.Visible;
                }
                vip_6_panel.Visibility = Visibility.Collapsed;
            }
            // Step 27 does the same push as step 25 but takes its t_key from PublicEvevt.GetTKey
            // and the process value from GlovalVariable.
            if (index == 27)//确定录入用户信息
            {
                #region 更改卡开户信息
                FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select * from `cashier_users` where `vip_card`='" + rvcp.card_no + "'");
                string card_str = JsonConvert.SerializeObject(feedback.result);
                JObject jo = (JObject)JsonConvert.DeserializeObject(card_str.Substring(1, card_str.Length - 2));
                jo["fingerprint_template"] = GlovalVariable.superclass.AESDecrypt(jo["fingerprint_template"].ToString());
                jo["action"] = "storeuser/add_user";
                jo["t_key"] = PublicEvevt.GetTKey();
                FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                    staticVariable.Store_Website,
                    JsonConvert.SerializeObject(jo),
                    GlovalVariable.process
                    );
                #endregion
                vip_11_panel.Visibility = Visibility.Collapsed;
                vip_9_panel.Visibility = Visibility.Visible;
            }
            // Step 28 is step 15 for activated members: it reads regist_cardtype1 and shows
            // card_type_icon1 on success.
            if (index == 28)//修改等级
            {
                int yzm_num = 5;
                rvcp.old_vip_card = "";
                rvcp.password = "";
                rvcp.pay_password = "";
                rvcp.fingerprint_template = "";
                rvcp.card_level = ((DataRowView)regist_cardtype1.SelectedItem)["card_name"].ToString();
                rvcp.discount = Convert.ToDouble(((DataRowView)regist_cardtype1.SelectedItem)["discount"]).ToString("0.##");
                rvcp.cash_back = Convert.ToDecimal(((DataRowView)regist_cardtype1.SelectedItem)["cash_back"]).ToString("N");
                password_count = 3;
                rvcp.action = "reg/edit_register";
                rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                    staticVariable.API_Website, 
                    JsonConvert.SerializeObject(rvcp),
                    yzm_num);
                if (feedback.status)
                {
                    MessageInfo("修改成功");
                    if (GlovalVariable.superclass.UpdateMySQL("update `cashier_users` set `card_level`='" + rvcp.card_level + "',`discount`='" + rvcp.discount + "',`cash_back`='" + rvcp.cash_back + "' where `vip_card`='" + rvcp.card_no + "'").status)
                    {
                        string url = GetiporUrl(rvcp.card_no.Substring(0, 4));
                        yzm_num = 3;
                        rvcp.action = "user/edit_register";
                        rvcp.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                        FeedBack<JObject> feedback2 = GlovalVariable.superclass.POSTInterface(
                            url,
                            JsonConvert.SerializeObject(rvcp),
                            yzm_num, 2, rvcp.card_no
                        );
                        if (feedback2.status)
                        {

                        }
                    }
                    card_type_icon1.Visibility = Visibility.Visible;
                }
            }
            // Step 29 opens the password panel for an activated member with the verify-original
            // buttons (31, 32) shown instead of the set buttons (18, 19).
            if (index == 29)//修改密码
            {
                password_count = 3;
                login_pwd_icon.Visibility = Visibility.Collapsed;
                pay_pwd_icon.Visibility = Visibility.Collapsed;
                pay_password.Visibility = Visibility.Visible;
                login_password.Visibility = Visibility.Visible;
                login_password.Password = null;
                pay_password.Password =  null;
                regist_18.Visibility = Visibility.Collapsed;
                regist_19.Visibility = Visibility.Collapsed;
                this.regist_31.Visibility = Visibility.Visible;
                this.regist_32.Visibility = Visibility.Visible;
                this.regist_20.Visibility = Visibility.Collapsed;
                this.regist_21.Visibility = Visibility.Collapsed;
                this.login_pwd_info.Text = "开始输入密码";
                this.pay_pwd_info.Text = "开始输入密码";
                modife_password.Visibility = Visibility.Visible;
            }
            // Step 30 changes an activated member's fingerprint: if the original pay password has
            // not been verified yet (paypwd null), it shows the check dialog for step 33 and
            // returns.
            if (index == 30)///修改指纹
            {
                if (rvcp.paypwd == null)
                {
                    check_password.Visibility = Visibility.Visible;
                    return;
                }
                // Clears any pending pay password change so the panel goes back to new pay
                // password entry (regist_19).
                pay_password.Password =  null;
                rvcp.pay_password = null;
                regist_32.Visibility = Visibility.Collapsed;
                regist_19.Visibility =  Visibility.Visible;
                try
                {
                    #region 修改指纹打开串口
                    evbevio.Fingerprint._readers = ReaderCollection.GetReaders();
                    if (evbevio.Fingerprint.CurrentReader != null)
                    {
                        evbevio.Fingerprint.CurrentReader.Dispose();
                        evbevio.Fingerprint.CurrentReader = null;
                    }
                    evbevio.Fingerprint.CurrentReader = evbevio.Fingerprint._readers[0];
                    if (!evbevio.Fingerprint.OpenReader()) throw new InvalidOperationException();
                    if (evbevio.Fingerprint.currentReader != null)
                    {
                        evbevio.Fingerprint.currentReader.CancelCapture();
                        evbevio.Fingerprint.currentReader.Dispose();
                    }
                    this.fist_fingers_ok.Visibility = Visibility.Collapsed;
                    this.last_fingers_ok.Visibility = Visibility.Collapsed;
                    this.fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                    this.last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                    this.regist_finger.Visibility = Visibility.Visible;
                    this.regist_22.Visibility = Visibility.Collapsed;
                    password_count = 3;
                    // Both captures are cleared so CompareSave treats the next capture as the
                    // first one.
                    this.GetFistFinger = null;
                    this.GetsecondFinger = null;
                    this.FingerPrintSave();
                    #endregion
                }
                catch
                {
                    MessageInfo("指纹设备没有连接");
                }
            }
            // Step 31 checks the original login password: the typed value's MD5 is hashed again
            // with the salt and compared with pwd_ok from step 24.
            if (index == 31)//验证原始登录密码
            {
                if (GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str(login_password.Password) + rvcp.salt) == rvcp.pwd_ok)
                {
                    // Keeps the verified MD5 in rvcp.pwd and opens new password entry through
                    // regist_18.
                    rvcp.pwd = GlovalVariable.superclass.GetMD5Str(login_password.Password);
                    login_password.Password = null;
                    rvcp.password = null;
                    regist_31.Visibility = Visibility.Collapsed;
                    regist_18.Visibility = Visibility.Visible;
                }
                else
                {
                    MessageInfo("原始登录密码错误");
                }
            }
            // Step 32 is step 31 for the pay password, using the fixed prefix and paypwd_ok.
            if (index == 32)//验证原始支付密码
            {
                if (GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str("oin" + pay_password.Password) + rvcp.salt) == rvcp.paypwd_ok)
                {
                    rvcp.paypwd = GlovalVariable.superclass.GetMD5Str("oin" + pay_password.Password);
                    pay_password.Password =  null;
                    rvcp.pay_password = null;
                    regist_32.Visibility = Visibility.Collapsed;
                    regist_19.Visibility = Visibility.Visible;
                }
                else
                {
                    MessageInfo("原始支付密码错误");
                }
            }
            // Step 33 checks the original pay password typed in the check dialog and, on a match,
            // opens the fingerprint reader as step 30 does.
            if (index == 33)//验证原始支付密码
            {
                if (GlovalVariable.superclass.GetMD5Str(GlovalVariable.superclass.GetMD5Str("oin" + oldpay_password.Password) + rvcp.salt) == rvcp.paypwd_ok)
                {
                    check_password.Visibility = Visibility.Collapsed;
                    try
                    {
                        #region 修改指纹打开串口
                        evbevio.Fingerprint._readers = ReaderCollection.GetReaders();
                        if (evbevio.Fingerprint.CurrentReader != null)
                        {
                            evbevio.Fingerprint.CurrentReader.Dispose();
                            evbevio.Fingerprint.CurrentReader = null;
                        }
                        evbevio.Fingerprint.CurrentReader = evbevio.Fingerprint._readers[0];
                        if (!evbevio.Fingerprint.OpenReader()) throw new InvalidOperationException();
                        if (evbevio.Fingerprint.currentReader != null)
                        {
                            evbevio.Fingerprint.currentReader.CancelCapture();
                            evbevio.Fingerprint.currentReader.Dispose();
                        }
                        this.fist_fingers_ok.Visibility = Visibility.Collapsed;
                        this.last_fingers_ok.Visibility = Visibility.Collapsed;
                        this.fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                        this.last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                        this.regist_finger.Visibility = Visibility.Visible;
                        this.regist_22.Visibility = Visibility.Collapsed;
                        password_count = 3;
                        this.GetFistFinger = null;
                        this.GetsecondFinger = null;
                        this.FingerPrintSave();
                        #endregion

                    }
                    catch
                    {
                        MessageInfo("指纹设备没有连接");
                    }
                }
                else
                {
                    MessageInfo("原始支付密码错误");
                }
                // The pay password box is cleared on both outcomes; paypwd is not set here, so
                // step 30 asks for the original pay password again next time.
                pay_password.Password =  null;
            }
            // Step 34 confirms the registration from the form panel: without a card read
            // (is_idcard 0) the identity comes from the form, and the extra profile fields always
            // do.
            if (index == 34)//确认录入用户信息
            {
                registvip.mobile_phone = th2.Text;
                if (this.name.Text != "" && this.name.Text != null)
                {
                    if (registvip.is_idcard == 0)
                    {
                        registvip.vip_name = this.name.Text;
                        registvip.vip_sex = this.sex.Text;
                        registvip.vip_nation = "汉";
                        // With no date picked, today is sent as the birthday, in yyyy-MM-dd form.
                        if (this.v_birthday.SelectedDate != null)
                        {
                            registvip.vip_birthday = ((DateTime)this.v_birthday.SelectedDate).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            registvip.vip_birthday = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        registvip.vip_address = this.address.Text;
                        registvip.vip_cardId = this.id_card.Text;
                        registvip.vip_police = "公安局";
                        registvip.vip_validDate = "0";
                        registvip.push_address = 0;
                    }
                    registvip.professional = this.professional.Text;
                    registvip.working_place = this.working_place.Text;
                    registvip.e_mail = this.e_mail.Text;
                    registvip.weixin_no = this.weixin_no.Text;
                    registvip.qq_no = this.qq_no.Text;
                    registvip.monthly_income = this.monthly_income.Text;
                    registvip.online_shopping = this.online_shopping.Text;
                    registvip.note = this.note.Text;
                    registvip.introducer = this.introducer.Text;

                    // Registers with T_Key entry 5 and action reg/register, as in step 11.
                    int yzm_num = 5;
                    registvip.is_song_money = 0;
                    registvip.is_song_point = 0;
                    registvip.action = "reg/register";
                    registvip.t_key = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                    FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(
                        staticVariable.API_Website,
                        JsonConvert.SerializeObject(registvip),
                        yzm_num);
                    if (feedback.status)
                    {
                        // The server's answer is copied into registvip so it can be passed to the
                        // local insert below as a cashier_users row.
                        registvip.user_id = int.Parse(((JObject)feedback.result)["user_id"].ToString());
                        registvip.user_name = ((JObject)feedback.result)["card_no"].ToString();
                        registvip.nickname = ((JObject)feedback.result)["card_no"].ToString();
                        registvip.password = ((JObject)feedback.result)["password"].ToString();
                        registvip.pay_password = ((JObject)feedback.result)["pay_password"].ToString();
                        registvip.salt = ((JObject)feedback.result)["salt"].ToString();
                        registvip.sources = ((JObject)feedback.result)["sources"].ToString();
                        registvip.reg_ip = ((JObject)feedback.result)["ip"].ToString();
                        registvip.vip_card = ((JObject)feedback.result)["card_no"].ToString();
                        registvip.reg_time = int.Parse(((JObject)feedback.result)["reg_time"].ToString());
                        registvip.is_real_checked = short.Parse(((JObject)feedback.result)["is_real_checked"].ToString());
                        registvip.avatar = ((JObject)feedback.result)["avatar"].ToString();
                        // add_time uses the same +8-hour epoch base as the other local rows.
                        registvip.add_time = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds);
                        //插入V7会员表
                        registvip.email = "";
                        registvip.is_useable = "";
                        registvip.fingerprint_template = "";
                        registvip.fingerprint_img = "";
                        registvip.is_useable = "正常";
                        registvip.professional = "";
                        registvip.card_type = "0";
                        registvip.mobile_fingerprint = "";
                        registvip.money = 0;
                        registvip.integral = 0;
                        registvip.discount = "";
                        registvip.cash_back = 0;
                        registvip.card_level = "普通会员卡";

                        registvip.MySql();
                        FeedBack<int> feedback2 = PublicEvevt.pInsertTransctionBase<cashier_users>(registvip);

                        // As in step 11, the salt, empty old-card box and account label set up
                        // step 12 on panel 7.
                        rvcp.salt = ((JObject)feedback.result)["salt"].ToString();
                        vip_12.Text = null;
                        vip_12.Focus();
                        vip_account.Text = "会员账号：" + ((JObject)feedback.result)["card_no"].ToString();
                        vip_6_panel.Visibility = Visibility.Collapsed;
                        vip_7_panel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageInfo(feedback.message);
                    }
                }
                else
                {
                    MessageInfo("没有填写会员姓名");
                }
            }
            // Step 35 switches the transfer panel to password entry and focuses the password box.
            if(index == 35)//开始转账
            {
                pwd_info.Text = "请输入密码";
                pwd_1.Visibility = Visibility.Collapsed;
                pwd_2.Visibility = Visibility.Visible;
                no_36.Focus();
            }
            // Step 36 looks up the entered value as card number, phone or old card number, each
            // passed through SqlText; only a failed lookup does anything here, clearing both boxes
            // and going back to the first panel.
            if(index == 36)//确认转账
            {
                FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select * from `cashier_users` where `vip_card`='" + SqlText(no_35.Text) + "' or `mobile_phone`='"+ SqlText(no_35.Text) + "' or `old_vip_card`='" + SqlText(no_35.Text) + "'");
                if (!feedback.status)
                {
                    no_35.Text = null;
                    no_36.Password = null;
                    pwd_2.Visibility = Visibility.Collapsed;
                    pwd_1.Visibility = Visibility.Visible;
                    MessageInfo("本店无此用户,或没有激活");
                }
            }
        }

        /// <summary>
        /// Escapes text for a quoted MySQL literal by doubling backslashes and single quotes, e.g.
        /// O'Neil\x becomes O''Neil\\x; null comes back as null.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Posts the registration gift top-up for rvcp.card_no on the background thread, to the
        /// store site and then, when set, to the company site and the member's route server.
        /// </summary>
        private void member_regist_recharge()
        {//{"code":"11","order_sn":"","pay_money":"","pay_mmb":"","money":"","superpoint":"","member_id":"","index":"1","store":""}
            // Order number is store code + timestamp + a random number from 0 to 9998, so it has
            // no fixed length; the same order number is reused for all three posts.
            string order_sn = staticVariable.license.store + PublicEvevt.GetTimeStamp() + GlovalVariable.random.Next(0, 9999);
            // Pay amount, points and super points come from the system setup, and money is fixed
            // at 0.
            JObject jo = (JObject)JsonConvert.DeserializeObject("{\"code\":\"11\",\"order_sn\":\"" + order_sn + "\",\"pay_money\":\"" + setupSystem.setupsystem.reg_money + "\",\"pay_mmb\":\"" + setupSystem.setupsystem.reg_point + "\",\"money\":\"0\",\"superpoint\":\"" + setupSystem.setupsystem.reg_superpoint + "\",\"member_id\":\"" + rvcp.card_no + "\",\"index\":\"1\"}");
            jo["store"] = staticVariable.license.store;
            jo["note"] = "注册赠送";
            jo["action"] = "vipcard/top_up";/////////////充值
            jo["t_key"] = PublicEvevt.GetTKey();
            string json = JsonConvert.SerializeObject(jo);
            bool err = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, json, GlovalVariable.process).status;///发送数据
            // The company site is only used when the licence names a company other than empty or
            // "0".
            if (staticVariable.license.company != "0" && staticVariable.license.company != "" && staticVariable.license.company != null)
            {
                int yzm_num = 7;
                // Only t_key changes between posts; the rest of the body is identical for every
                // receiver.
                jo["t_key"] = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                json = JsonConvert.SerializeObject(jo);
                err = GlovalVariable.superclass.POSTInterface(staticVariable.Company_Website, json, yzm_num, 5, staticVariable.license.company).status;///发送数据
            }
            // The route post needs a member id of at least four characters, since the route is
            // chosen from its first four.
            if (jo["member_id"].ToString() != "0" && jo["member_id"].ToString() != "" && jo["member_id"].ToString() != null)
            {
                int yzm_num = 3;
                jo["t_key"] = yzm_num + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[yzm_num]);
                json = JsonConvert.SerializeObject(jo);
                err = GlovalVariable.superclass.POSTInterface(GetiporUrl(jo["member_id"].ToString().Substring(0, 4)), json, yzm_num, 2, jo["member_id"].ToString()).status;///发送数据
            }
        }
        /// <summary>
        /// Returns the url of the server route registered for the given id, the first four
        /// characters of a card number.
        /// </summary>
        private string GetiporUrl(string id)
        {
            return SuperClass.Route.RouteOperator.GetServerRouteByid(id).url;
        }
        /// <summary>
        /// Enter in the phone box runs step 4.
        /// </summary>
        private void mobile_phone_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                regist_nemu(4);
            }
        }
        /// <summary>
        /// Each tick lowers the countdown by one; once it has shown 0, the next tick hides it,
        /// shows the resend control for step 6, clears the code box and stops, so 120 runs for 121
        /// ticks.
        /// </summary>
        private void mobile_no_Timer_Tick(object sender, EventArgs e)
        {
            if (Convert.ToInt32(timeline.Text) < 1)
            {
                timeline.Visibility = Visibility.Collapsed;
                timeline1.Visibility = Visibility.Collapsed;
                regist_6.Visibility = Visibility.Visible;
                timeline.Text = "120";
                mobile_no.Text = null;
                mobile_no_Timer.Stop();
            }
            else
            {
                timeline.Text = (Convert.ToInt32(timeline.Text) - 1).ToString(); ;
            }
        }

        /// <summary>
        /// Turns a yyyyMMdd value into yyyy-MM-dd (mode 1) or yyyy.MM.dd (mode 2); mode 2 passes
        /// the card's long-term marker through unchanged. Values shorter than 8 characters, and any
        /// other mode, give an empty string.
        /// </summary>
        private string ConvertDate(string str, int mode)
        {
            string year;
            string month;
            string day;
            if (1 == mode)
            {
                if (str.Length >= 8)
                {
                    year = str.Substring(0, 4);
                    month = str.Substring(4, 2);
                    day = str.Substring(6, 2);
                    return string.Format("{0}-{1}-{2}", year, month, day);
                }
            }
            else if (2 == mode)
            {
                if (str.Equals("长期"))
                {
                    return "长期";
                }
                else
                {
                    if (str.Length >= 8)
                    {
                        year = str.Substring(0, 4);
                        month = str.Substring(4, 2);
                        day = str.Substring(6, 2);
                        return string.Format("{0}.{1}.{2}", year, month, day);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Converts a GDI+ bitmap for WPF display by way of a GDI handle.
        /// </summary>
        private BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr bitmapHandle = bitmap.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                (bitmapHandle
                , IntPtr.Zero, Int32Rect.Empty
                , BitmapSizeOptions.FromEmptyOptions());
            // GetHbitmap creates a new GDI object on each call, so its handle is deleted once the
            // BitmapSource has been built.
            NativeMethods.DeleteObject(bitmapHandle);
            return bitmapSource;
        }

        /// <summary>
        /// Closing the password panel colours the login and pay captions green when that change
        /// succeeded and grey otherwise, then resets the panel to its step 16 state.
        /// </summary>
        private void password_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            if (this.login_pwd_icon.Visibility == Visibility.Visible)
            {
                login_pwd_pwd1.Foreground = new SolidColorBrush(Color.FromRgb(63, 184, 56));
                login_pwd_pwd.Foreground = new SolidColorBrush(Color.FromRgb(63, 184, 56));
            }
            else
            {
                login_pwd_pwd1.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
                login_pwd_pwd.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
            }
            if (pay_pwd_icon.Visibility == Visibility.Visible)
            {
                pay_pwd_pwd1.Foreground = new SolidColorBrush(Color.FromRgb(63, 184, 56));
                pay_pwd_pwd.Foreground = new SolidColorBrush(Color.FromRgb(63, 184, 56));
            }
            else
            {
                pay_pwd_pwd1.Foreground = new SolidColorBrush(Color.FromRgb(58, 58, 85));
                pay_pwd_pwd.Foreground = new SolidColorBrush(Color.FromRgb(58, 58, 85));
            }
            this.modife_password.Visibility = Visibility.Collapsed;
            password_count = 3;
            this.login_pwd_icon.Visibility = Visibility.Collapsed;
            this.pay_pwd_icon.Visibility = Visibility.Collapsed;
            pay_password.Visibility = Visibility.Visible;
            login_password.Visibility = Visibility.Visible;
            login_password.Password =  null;
            pay_password.Password =  null;
            this.regist_18.Visibility = Visibility.Visible;
            this.regist_19.Visibility = Visibility.Visible;
            this.regist_20.Visibility = Visibility.Collapsed;
            this.regist_21.Visibility = Visibility.Collapsed;
            this.login_pwd_info.Text = "开始输入密码";
            this.pay_pwd_info.Text = "开始输入密码";
        }
        /// <summary>
        /// Shows the selected level's discount, e.g. 88.00 as 88%, and hides the success tick until
        /// step 15 runs again; the empty catch covers moments with no selection.
        /// </summary>
        private void regist_cardtype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.regist_discount.Text = Convert.ToDouble(((DataRowView)this.regist_cardtype.SelectedItem)["discount"]).ToString("0.##") + "%";
                this.card_type_icon.Visibility = Visibility.Collapsed;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same as regist_cardtype_SelectionChanged for the activation list and step 28.
        /// </summary>
        private void regist_cardtype1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.regist_discount1.Text = Convert.ToDouble(((DataRowView)this.regist_cardtype1.SelectedItem)["discount"]).ToString("0.##") + "%";
                this.card_type_icon1.Visibility = Visibility.Collapsed;
            }
            catch
            {
            }
        }
        #region//指纹录入
        /// <summary>
        /// Opens the first reader and starts asynchronous capture with CompareSave as the callback;
        /// a reader that fails to open throws InvalidOperationException, which steps 17, 30 and 33
        /// catch.
        /// </summary>
        public void FingerPrintSave()
        {
            //初始化设备
            evbevio.Fingerprint._readers = ReaderCollection.GetReaders();
            if (evbevio.Fingerprint.CurrentReader != null)
            {
                evbevio.Fingerprint.CurrentReader.Dispose();
                evbevio.Fingerprint.CurrentReader = null;
            }
            evbevio.Fingerprint.CurrentReader = evbevio.Fingerprint._readers[0];

            if (!evbevio.Fingerprint.OpenReader()) throw new InvalidOperationException();

            //开始录入指纹
            evbevio.Fingerprint.StartCaptureAsync(this.CompareSave);
        }
        /// <summary>
        /// Returns true when GetTh4Finger matches any fingerprint stored in the local table, and
        /// clears both work slots on a match.
        /// </summary>
        private bool FingerPrintPD()
        {
            bool is_finger = false;
            try
            {
                if (GetTh4Finger != null)
                {
                    // Only rows with a non-empty template are read; each is decrypted and
                    // deserialized before comparison.
                    FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select `fingerprint_template` from `cashier_users` where `fingerprint_template` !=''");
                    if (feedback.status)
                    {
                        for (int i = 0; i < feedback.result.Rows.Count; i++)
                        {
                            try
                            {
                                GetTh3Finger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(feedback.result.Rows[i]["fingerprint_template"].ToString()));
                                CompareResult sr = Comparison.Compare(GetTh4Finger, 0, GetTh3Finger, 0);
                                if (sr.ResultCode != Constants.ResultCode.DP_SUCCESS)
                                {
                                    throw new Exception(sr.ResultCode.ToString());
                                }
                                // The code treats a comparison score below 21474 as the same
                                // finger; the same limit is used in CompareSave.
                                if (sr.Score < 21474)
                                {
                                    is_finger = true;
                                    GetTh4Finger = null;
                                    GetTh3Finger = null;
                                    break;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                evbevio.Fingerprint.SendMessage(FingerPrint.Action2.SendMessage, "异常!错误:  " + ex.Message);
            }
            return is_finger;
        }
        /// <summary>
        /// Runs on the reader's callback for each capture: shows the image, extracts an ANSI
        /// template, and treats it as either the first finger (checked against all stored ones) or
        /// the confirmation (compared with the first). UI changes go through Dispatcher.Invoke
        /// because this is not the UI thread.
        /// </summary>
        private void CompareSave(DPUruNet.CaptureResult captureResult)
        {
            try
            {
                // Check capture quality and throw an error if bad.
                if (!evbevio.Fingerprint.CheckCaptureResult(captureResult))
                {
                    return;
                }

                // Each view of the capture is sent out as a bitmap through SendMessage for
                // display.
                foreach (DPUruNet.Fid.Fiv fiv in captureResult.Data.Views)
                {
                    evbevio.Fingerprint.SendMessage(FingerPrint.Action2.SendBitmap, evbevio.Fingerprint.CreateBitmap(fiv.RawImage, fiv.Width, fiv.Height));
                }
            }
            catch (Exception ex)
            {
                evbevio.Fingerprint.SendMessage(FingerPrint.Action2.SendMessage, "Error:  " + ex.Message);
            }

            try
            {
                // Check capture quality and throw an error if bad.
                if (!evbevio.Fingerprint.CheckCaptureResult(captureResult))
                {
                    return;
                }//FMD format
                // The template is extracted in ANSI format; stored templates are compared against
                // captures made this way.
                DataResult<Fmd> resultConversion = FeatureExtraction.CreateFmdFromFid(captureResult.Data, Constants.Formats.Fmd.ANSI);
                if (resultConversion.ResultCode != Constants.ResultCode.DP_SUCCESS)
                {
                    evbevio.Fingerprint.SendMessage(FingerPrint.Action2.SendMessage, resultConversion.ResultCode.ToString());
                    throw new Exception(resultConversion.ResultCode.ToString());
                }
                // With no first finger yet, this capture is checked against every stored template;
                // the message stays the re-confirm text unless a match turns it into the duplicate
                // warning.
                if (GetFistFinger == null)
                {
                    GetTh4Finger = resultConversion.Data;
                    string ErrorInfo = "再次确认指纹";
                    FeedBack<DataTable> feedback = GlovalVariable.superclass.SelectMySQL("select `fingerprint_template` from `cashier_users` where `fingerprint_template` !=''");
                    if (feedback.status)
                    {
                        for (int i = 0; i < feedback.result.Rows.Count; i++)
                        {
                            try
                            {
                                GetTh3Finger = Fmd.DeserializeXml(GlovalVariable.superclass.AESDecrypt(feedback.result.Rows[i]["fingerprint_template"].ToString()));
                                CompareResult sr = Comparison.Compare(GetTh4Finger, 0, GetTh3Finger, 0);
                                if (sr.ResultCode != Constants.ResultCode.DP_SUCCESS)
                                {
                                    throw new Exception(sr.ResultCode.ToString());
                                }
                                if (sr.Score < 21474)
                                {
                                    ErrorInfo = "此指纹已经被注册过";
                                    break;
                                }
                            }
                            catch { }
                        }
                    }
                    // Only a finger that matched no stored template becomes the first finger; a
                    // duplicate leaves GetFistFinger null, so the next capture is again treated as
                    // the first.
                    if (ErrorInfo == "再次确认指纹")
                    {
                        this.GetFistFinger = GetTh4Finger;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist4.png", UriKind.RelativeOrAbsolute));
                            fist_fingers_ok.Visibility = Visibility.Visible;
                        }));
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageInfo(ErrorInfo);
                    }));
                }
                else
                {
                    // Second capture: a score below 21474 against the first finger confirms it.
                    GetsecondFinger = resultConversion.Data;
                    CompareResult sr = Comparison.Compare(GetFistFinger, 0, GetsecondFinger, 0);
                    if (sr.ResultCode != Constants.ResultCode.DP_SUCCESS)
                    {
                        throw new Exception(sr.ResultCode.ToString());
                    }
                    if (sr.Score < 21474)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // The first capture's template is serialized to XML for step 22, which
                            // shows its confirm button regist_22.
                            rvcp.fingerprint_template = Fmd.SerializeXml(GetFistFinger);
                            last_fingers_ok.Visibility = Visibility.Visible;
                            last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist4.png", UriKind.RelativeOrAbsolute));
                            regist_22.Visibility = Visibility.Visible;
                        }));
                        this.GetFistFinger = null;
                        this.GetsecondFinger = null;
                        // The reader is closed after a confirmed match, so a new enrolment must
                        // open it again through step 17, 30 or 33.
                        evbevio.Fingerprint.CancelCaptureAndCloseReader();
                    }
                    else
                    {
                        // Mismatches share password_count with the password steps: from 3 the
                        // error image flashes for four mismatches, and the next one clears both
                        // captures and asks for a new first finger.
                        if (password_count > 0)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist5.png", UriKind.RelativeOrAbsolute));
                                errorfinger.Start();
                            }));
                            password_count--;
                        }
                        else
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                fist_fingers_ok.Visibility = Visibility.Collapsed;
                                last_fingers_ok.Visibility = Visibility.Collapsed;
                                fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                                last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
                                regist_22.Visibility = Visibility.Collapsed;
                                MessageInfo("请重新录入指纹");
                                this.GetFistFinger = null;
                                this.GetsecondFinger = null;
                            }));
                            password_count = 3;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                evbevio.Fingerprint.SendMessage(FingerPrint.Action2.SendMessage, "异常!错误:  " + ex.Message);
            }
        }

        /// <summary>
        /// Closing the fingerprint panel drops all four captures, hides the confirm button and
        /// closes the reader.
        /// </summary>
        private void finger_close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.fist_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
            this.last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
            this.GetFistFinger = null;
            this.GetsecondFinger = null;
            this.GetTh3Finger = null;
            this.GetTh4Finger = null;
            this.regist_finger.Visibility = Visibility.Collapsed;
            this.regist_22.Visibility = Visibility.Collapsed;
            evbevio.Fingerprint.CancelCaptureAndCloseReader();
        }
        /// <summary>
        /// Puts the waiting picture back after the 300 ms mismatch flash and stops, so each
        /// mismatch flashes once.
        /// </summary>
        private void errorfinger_Tick(object sender, EventArgs e)
        {
            last_fingers.Source = new BitmapImage(new Uri("Resources/zw_regist3.png", UriKind.RelativeOrAbsolute));
            errorfinger.Stop();
        }
        #endregion
        /// <summary>
        /// Enter in the SMS code box runs step 7.
        /// </summary>
        private void mobile_no_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                regist_nemu(7);
            }
        }

        /// <summary>
        /// Enter moves keyboard focus to the next control, so forms can be filled without the
        /// mouse.
        /// </summary>
        private void vip_card2_KeyDown(object sender, KeyEventArgs e)
        {
            FrameworkElement obj = e.Source as FrameworkElement;
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                obj.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Closing the original pay password dialog clears its password box.
        /// </summary>
        private void password_close_Copy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            check_password.Visibility = Visibility.Collapsed;
            oldpay_password.Password = null;
        }

        /// <summary>
        /// The step number follows the first three characters of the control name, e.g. no_36 runs
        /// step 36; controls that are not a TextBox are cast to PasswordBox, so any other type
        /// throws.
        /// </summary>
        private void card_no_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                if(sender.GetType().Name == "TextBox")
                {
                    regist_nemu(Convert.ToInt32(((TextBox)sender).Name.Substring(3)));
                }
                else
                {
                    regist_nemu(Convert.ToInt32(((PasswordBox)sender).Name.Substring(3)));
                }
            }
        }

        /// <summary>
        /// Starts the Windows touch keyboard from its fixed install path.
        /// </summary>
        private void keybutton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe");
        }

        /// <summary>
        /// Closing the password panel also cancels capture and closes the fingerprint reader.
        /// </summary>
        private void pwdnum_37_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            evbevio.Fingerprint.CancelCaptureAndCloseReader();
            password_panel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The step number follows the first four characters of the TextBox name, e.g. amp_24 runs
        /// step 24 and vip_12 runs step 12.
        /// </summary>
        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                regist_nemu(Convert.ToInt32(((TextBox)sender).Name.Substring(4)));
            }
        }
        /// <summary>
        /// Puts the grid back to full opacity when the mouse leaves it.
        /// </summary>
        private void Pay_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Grid)sender).Opacity = 1;
        }
        /// <summary>
        /// Same reset of the grid's opacity when a touch leaves it.
        /// </summary>
        private void Pay_TouchLeave(object sender, TouchEventArgs e)
        {
            ((Grid)sender).Opacity = 1;
        }
    }
}
