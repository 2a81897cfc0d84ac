/*
 * Builds a card top-up window. The operator adds up an amount with quick buttons, reads a card,
 * and confirms a cash-balance or points change. Each confirmed change then files transaction
 * records on background threads. Recharge9/Recharge10 must run before commit, since they read the
 * card, choose cash or points mode through card_pointORmoney and fill commit_addmoney, which
 * commit then parses. Read_card keeps card_No, money_Now and point_Now current and mirrors them
 * into the member panel. A member can also log in by typing a username and password or by scanning
 * a "user,password" string; isvipLogin records the result for the recharge-type tabs.
 */
using System;
using System.Threading;
using SuperClass;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvbeVio
{
    public partial class SetReCharge : Window
    {
        /// <summary>
        /// Written only by btUI_Effect_choose; Recharge9/Recharge10 read the card and open the
        /// confirm panel only while it is 1.
        /// </summary>
        int select_type = 1;    //选择的充值方式
        public SetReCharge()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The close_memberlogin button only hides the member login overlay; any other sender bound
        /// to this handler closes the whole window.
        /// </summary>
        void close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == close_memberlogin)
            {
                Member_Login.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.Close();
            }
        }
        /// <summary>
        /// DragMove needs the left button to be down, which is why it sits in a MouseLeftButtonDown
        /// handler.
        /// </summary>
        void bj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void Recharge_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }
        /// <summary>
        /// Dims the label while pressed; MouseLeave and MouseLeftButtonUp put it back to 1, so a
        /// press dragged off the label does not stay dim.
        /// </summary>
        private void Recharge_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.6;
        }
        /// <summary>
        /// 快速充金额
        /// </summary>
        private string card_No = null;      //卡号
        /// <summary>
        /// Balance in hundredths, as returned by sensencard.GetMoney; every display divides by
        /// 100.0, so 1234 shows as 12.34.
        /// </summary>
        private uint money_Now = 0;         //现金
        /// <summary>
        /// Points figure written by the GetPoint call inside read_card.
        /// </summary>
        private uint point_Now = 0;         //积分
        /// <summary>
        /// True after Recharge9 (points mode) and false after Recharge10 (cash mode); the commit
        /// branch picks Repoint/point or Recharge/charge from it.
        /// </summary>
        private bool card_pointORmoney = false;//某一种充值方式
        /// <summary>
        /// Set by a successful VIP_Login and cleared by Recharge99; btUI_Effect_choose uses it to
        /// decide whether to show Member_Login.
        /// </summary>
        bool isvipLogin = false;
        /// <summary>
        /// One handler serves every action label and dispatches on which label raised the event;
        /// each label is reset to full opacity first.
        /// </summary>
        private void Recharge_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            // Quick-amount labels: the label's content is parsed as a number and added to
            // Charge_money, e.g. "10.00" plus a label reading "50" gives "60.00". The N2 output
            // may carry group separators, which double.Parse accepts.
            if (sender == Recharge1 || sender == Recharge2 || sender == Recharge3 || sender == Recharge4 || sender == Recharge5 || sender == Recharge6 || sender == Recharge7 || sender == Recharge8)
            {
                double done = double.Parse(Charge_money.Text);//快速充值
                double dtwo = double.Parse((sender as Label).Content.ToString());
                Charge_money.Text = (done + dtwo).ToString("N2");
            }
            else if (sender == Recharge11 || sender == Recharge12)//加减号
            {
                double done = double.Parse(Charge_money.Text);//快速充值
                // Recharge12 adds 1 and Recharge11 subtracts 1. The total may go below zero, and
                // commit then treats it as a deduction.
                double dtwo = (sender == Recharge12) ? 1 : -1;//加减
                Charge_money.Text = (done + dtwo).ToString("N2");
            }
            else if (sender == Recharge9 || sender == Recharge10)//金额还是积分
            {
                // Recharge9 selects points, Recharge10 cash.
                card_pointORmoney = (sender == Recharge9) ? true : false;
                if (select_type == 1)
                {
                    // Refreshes card_No, money_Now and point_Now before they are shown in the
                    // confirm panel.
                    read_card();//读卡
                    // An untouched amount opens no confirm panel.
                    if (Charge_money.Text == "0.00")
                    {
                        return;
                    }
                    // The confirm panel appears only once some card number has been read.
                    commit_ReCharge.Visibility = card_No == null ? Visibility.Hidden : Visibility.Visible;
                    string showMoney = Charge_money.Text;
                    // In points mode the amount is shown as a whole number, e.g. "1,200.00"
                    // becomes "1,200"; this text is what commit parses.
                    commit_addmoney.Content = (sender == Recharge9) ? double.Parse(showMoney).ToString("N0") : Charge_money.Text;//显示修改的余额
                    // Shows the balance and points that read_card just stored.
                    moneyNow.Content = "余额：" + (money_Now / 100.0) + "  积分：" + point_Now;
                    cardNo.Content = "卡号：" + card_No;
                }
            }
            else if (sender == commit)//确定修改余额
            {
                // Cash path: the confirmed text is turned into hundredths, e.g. "12.34" gives 1234
                // and "-5.00" gives -500. Negative amounts go to charge and positive ones to
                // Recharge; zero changes nothing and files no record.
                if (!card_pointORmoney)
                {
                    string moneyText = commit_addmoney.Content.ToString();
                    double moneyreal = Math.Round(double.Parse(moneyText) * 100);
                    uint money = (uint)moneyreal;
                    if (moneyreal < 0)
                    {
                        charge(0 - money);
                        // Each change files two records on background threads, trade_type "0" and
                        // "1". The amount text has its minus sign stripped, so the posted figure
                        // is unsigned.
                        new Thread(() =>
                        {
                            UpdateTransaction(moneyText.TrimStart(new char[] { '-' }), "0","0");
                        })
                        { IsBackground = true }.Start();
                        new Thread(() =>
                        {
                            UpdateTransaction(moneyText.TrimStart(new char[] { '-' }), "0","1");
                        })
                        { IsBackground = true }.Start();
                    }
                    else if(moneyreal>0)//充值
                    {
                        // Top-up branch: the card call runs first on the UI thread, then both
                        // records are started.
                        Recharge(money);
                        new Thread(() =>
                        {
                            UpdateTransaction(moneyText, "0", "0");
                        })
                        { IsBackground = true }.Start();
                        new Thread(() =>
                        {
                            UpdateTransaction(moneyText, "0", "1");
                        })
                        { IsBackground = true }.Start();
                    }
                }
                else
                {
                    string pointText = commit_addmoney.Content.ToString();
                    // Parses the N0 text from commit_addmoney; AllowThousands accepts "1,200" and
                    // Integer accepts a leading sign, as in "-3".
                    int pointreal = int.Parse(pointText, System.Globalization.NumberStyles.Integer | System.Globalization.NumberStyles.AllowThousands);
                    uint pointvalue = (uint)pointreal;
                    if (pointreal < 0)
                    {
                        // A negative points figure goes to point, a positive one to Repoint, each
                        // followed by the same pair of unsigned records.
                        point(0 - pointvalue);
                        new Thread(() =>
                        {
                            UpdateTransaction("0", pointText.TrimStart(new char[] { '-' }), "0");
                        })
                        { IsBackground = true }.Start();
                        new Thread(() =>
                        {
                            UpdateTransaction("0", pointText.TrimStart(new char[] { '-' }),"1");
                        })
                        { IsBackground = true }.Start();
                    }
                    else if (pointreal > 0)
                    {
                        Repoint(pointvalue);
                        new Thread(() =>
                        {
                            UpdateTransaction("0", pointText, "0");
                        })
                        { IsBackground = true }.Start();
                        new Thread(() =>
                        {
                            UpdateTransaction("0", pointText, "1");
                        })
                        { IsBackground = true }.Start();
                    }
                }

                // Closes the panel and zeroes the amount, so the next change starts from "0.00".
                commit_ReCharge.Visibility = Visibility.Hidden;
                Charge_money.Text = "0.00";
            }
            else if (sender == Recharge13 || sender == Recharge14)
            {
                // Switches between the two login tabs: the chosen tab turns blue and the other a
                // translucent black. Only Recharge14 shows the QR login panel.
                Brush brush_me = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 89, 140, 231)); //用于快速充值
                Brush brush_grey= new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 0, 0, 0));
                Recharge13.Foreground = (sender == Recharge14) ? brush_grey : brush_me;
                Recharge13.BorderBrush = (sender == Recharge14) ? brush_grey : brush_me;
                Recharge14.Foreground = (sender == Recharge14) ? brush_me : brush_grey;
                Recharge14.BorderBrush = (sender == Recharge14) ? brush_me : brush_grey;
                QRcode_Login.Visibility = sender == Recharge14 ? Visibility.Visible : Visibility.Hidden;
                // Focus goes to the text box so scanner input lands where QRcodeLogin_KeyDown
                // reads it.
                QRcodeLogin_textbox.Focus();//扫码登陆传递焦点
            }
            else if (sender == Recharge15)//VIP登陆事件
            {
                if (sender == Recharge15)    //VIP登陆
                {
                    // The typed password is MD5-hashed by GetMD5Str before login. On success the
                    // panel hides and the username goes back to the placeholder that
                    // clear_MouseDown checks. The password box is cleared either way.
                    string password = GlovalVariable.superclass.GetMD5Str(this.vipLogin_password.Password.ToString());
                    bool istrue = VIP_Login(this.vipLogin_customer.Text, password);
                    Member_Login.Visibility = istrue ? Visibility.Hidden : Visibility.Visible;
                    vipLogin_customer.Text = istrue ? "请输入用户名" : vipLogin_customer.Text;
                    vipLogin_password.Password = "";
                }
            }
            else if (sender == Recharge99)  //登出VIP
            {
                // Passing six empty strings resets the member panel and hides both Recharge99 and
                // card_info.
                this.isvipLogin = false;
                UI_VIP_Login("", "", "", "", "", "");
            }
        }
        /// <summary>
        ///执行扣钱
        /// </summary>
        void charge(UInt32 money)
        {
            // The balance read here only refreshes card_info. If it fails, the out text is shown,
            // but the deduction is still attempted.
            string cards = "";      //卡号
            uint value = 0;     //卡余额
            bool flagTemp = sensencard.GetMoney(out cards, out value);  //读取卡余额信息
            card_info.Content = flagTemp ? ("卡号：" + sensencard.SearchCard() + "  余额:" + (value / 100.0).ToString() + "    ") : ("卡片不能识别");
            if (!flagTemp)
                MessageBox.Show(cards);
            // On success read_card reloads the card fields and member panel; on failure the out
            // text from Charge is shown as the message.
            if (sensencard.Charge(money, out cards))     //卡操作，卡上扣钱
            {
                read_card();
            }
            else
            {
                MessageBox.Show(cards);
            }
        }
        void Recharge(uint money)
        {
            // Same steps as charge, with ReCharge adding the amount instead of taking it off.
            string cards = "";      //卡号
            uint value = 0;     //卡余额
            bool flagTemp = sensencard.GetMoney(out cards, out value);  //读取卡余额信息
            card_info.Content = flagTemp ? ("卡号：" + sensencard.SearchCard() + "  余额:" + (value / 100.0).ToString() + "    ") : ("卡片不能识别");
            if (!flagTemp)
                MessageBox.Show(cards);
            if (sensencard.ReCharge(money, out cards))     //卡操作，卡上充钱
            {
                read_card();
            }
            else
            {
                MessageBox.Show(cards);
            }
        }
        void point(uint point)
        {
            // Same steps as charge, using GetPoint to refresh the label and Point to take points
            // off.
            string cards = "";      //卡号
            uint value = 0;     //卡积分
            bool flagTemp = sensencard.GetPoint(out cards, out value);  //读取卡积分信息
            card_info.Content = flagTemp ? ("卡号：" + sensencard.SearchCard() + "  余额:" + (value / 100.0).ToString() + "    ") : ("卡片不能识别");
            if (!flagTemp)
                MessageBox.Show(cards);
            if (sensencard.Point(point, out cards))     //卡操作，卡上扣积分
            {
                read_card();
            }
            else
            {
                MessageBox.Show(cards);
            }
        }
        void Repoint(uint point)
        {
            // Same steps as point, with RePoint adding points.
            string cards = "";      //卡号
            uint value = 0;     //卡积分
            bool flagTemp = sensencard.GetPoint(out cards, out value);  //读取卡积分信息
            card_info.Content = flagTemp ? ("卡号：" + sensencard.SearchCard() + "  余额:" + (value / 100.0).ToString() + "    ") : ("卡片不能识别");
            if (!flagTemp)
                MessageBox.Show(cards);
            if (sensencard.RePoint(point, out cards))     //卡操作，卡上充积分
            {
                read_card();
            }
            else
            {
                MessageBox.Show(cards);
            }
        }
        /// <summary>
        /// 读卡操作
        /// </summary>
        void read_card()
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so this can update
            // the labels whichever thread calls it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    string cards = "";      //卡号
                    uint value = 0;     //卡余额
                    if (sensencard.GetMoney(out cards, out value))     //读取卡余额信息
                    {
                        // The card number comes from SearchCard, not from the out string of
                        // GetMoney.
                        this.card_No = sensencard.SearchCard();
                        this.money_Now = value;
                        card_info.Content = "卡号：" + this.card_No + "      余额:" + (value / 100.0).ToString("N2");
                        // value is reused as the out target of GetPoint, so point_Now below takes
                        // whatever that call wrote, while the points text is added only when it
                        // reports success.
                        card_info.Content += sensencard.GetPoint(out cards, out value) ? "      积分:" + value : "";
                        this.point_Now = value;

                        // Fills the member panel with card data only; name, phone and super points
                        // stay empty.
                        UI_VIP_Login(this.card_No, "", "", (this.money_Now / 100.0).ToString("N2"), "", this.point_Now.ToString());
                    }
                    else
                    {
                        // A failed read blanks the label but keeps card_No and the stored figures
                        // from the last good read.
                        card_info.Content = "";//前台界面显示设置为空
                    }
                }
                catch (Exception)
                {
                    // Any exception from the card calls ends the same way as a failed read.
                    card_info.Content = "";//前台界面显示设置为空
                }
            }));
        }
        /// <summary>
        /// Serialized as-is by JsonConvert, so each public field becomes a JSON key; VIP_Login sets
        /// only customer, password, action, process and t_key, and the rest go out as null.
        /// </summary>
        private class regist_info
        {
            public string customer;
            public string password;
            public string no_password;

            public string company;
            public string filiale;
            public string store;
            public string action;

            public int process;
            public string t_key;
        }
        /// <summary>
        /// Target of the login response; name, mobile_phone, money and avatar, read by
        /// UI_VIP_Login, come from cashier_users.
        /// </summary>
        private class vipLogin_info:cashier_users
        {
            public string card_no;
            public string private_integral;
            public string general_integral;
        }
        /// <summary>
        /// VIP登陆
        /// </summary> 
        private bool VIP_Login(string customer, string password)
        {
            // Login request for process 0. The same index picks the T_Key entry and is passed to
            // POSTInterface.
            regist_info login_data = new regist_info();
            login_data.action = "storeuser/user_login";
            login_data.process = 0;
            login_data.customer = customer;
            login_data.password = password;
            // t_key is the process number, an underscore, then the decrypted T_Key entry, e.g.
            // "0_" followed by that text.
            login_data.t_key = login_data.process + "_" + new SuperClass.superClass().AESDecrypt(SuperClass.staticVariable.T_Key[login_data.process]);//加入时间戳
            FeedBack<JObject> feedback = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(login_data), login_data.process, 0, "0");
            // Only a true status marks the member as logged in; the result object is deserialized
            // and shown in the panel.
            if (feedback.status)
            {
                this.isvipLogin = true;
                vipLogin_info info = JsonConvert.DeserializeObject<vipLogin_info>(feedback.result.ToString());
                UI_VIP_Login(info);
                return true;
            }
            return false;
        }
        //扫码登陆步骤
        void QRcodeLogin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == (Key.Return))
            {
                // The scan is split on commas; "u1,xyz" logs in user "u1" with "xyz". Extra parts
                // are ignored and fewer than two parts skip login. Unlike the typed path, the
                // second part is passed without hashing.
                string[] data = QRcodeLogin_textbox.Text.Split(',');
                if (data.Length >= 2)
                {
                    Member_Login.Visibility = VIP_Login(data[0], data[1]) ? Visibility.Hidden : Visibility.Visible;
                }
                // Clears and refocuses the box whether or not login ran, ready for the next scan.
                QRcodeLogin_textbox.Text = "";
                QRcodeLogin_textbox.Focus();
            }
        }
        /// <summary>
        /// 充值界面用户登陆显示
        /// </summary>
        /// <param name="account"></param>
        /// <param name="name"></param>
        /// <param name="phone"></param>
        /// <param name="money"></param>
        /// <param name="super_point"></param>
        /// <param name="point"></param>
        /// <param name="image"></param>
        void UI_VIP_Login(string account, string name, string phone, string money, string super_point, string point, string image = "")
        {
            // With no image, the default resource is turned into a GDI bitmap, wrapped as a WPF
            // source, and the GDI handle is released with DeleteObject.
            if (image == "")
            {
                IntPtr hBitmap = Resource.default_vipimage.GetHbitmap();
                this.UI_vipimage.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                NativeMethods.DeleteObject(hBitmap);
            }
            else {
                // Otherwise the image string is used as a relative or absolute URI.
                this.UI_vipimage.Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute));
            }
            this.UI_account.Text = "帐号：" + account;
            this.UI_name.Text = "姓名：" + name;
            this.UI_phone.Text = "手机号：" + phone;
            this.UI_money.Text = "余额：" + money;
            this.UI_super_point.Text = "超级积分：" + super_point;
            this.UI_point.Text = "卡内积分：" + point;
            // The logout label and card_info show unless all six text fields are empty; the image
            // plays no part in this test.
            this.Recharge99.Visibility = (account == "" && name == "" && phone == "" && money == "" && super_point == "" && point == "") ? Visibility.Hidden : Visibility.Visible;
            this.card_info.Visibility = (account == "" && name == "" && phone == "" && money == "" && super_point == "" && point == "") ? Visibility.Hidden : Visibility.Visible;
        }
        void UI_VIP_Login(vipLogin_info vipLogin_info)
        {
            // Both branches load the default picture, so the avatar value only decides which
            // identical branch runs.
            if (vipLogin_info.avatar == "")
            {
                IntPtr hBitmap = Resource.default_vipimage.GetHbitmap();
                this.UI_vipimage.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                NativeMethods.DeleteObject(hBitmap);
            }
            else {
                IntPtr hBitmap = Resource.default_vipimage.GetHbitmap();
                this.UI_vipimage.Source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                NativeMethods.DeleteObject(hBitmap);
            }
            this.UI_account.Text = "帐号：" + vipLogin_info.card_no;
            this.UI_name.Text = "姓名：" + vipLogin_info.name;
            this.UI_phone.Text = "手机号：" + vipLogin_info.mobile_phone;
            this.UI_money.Text = "余额：" + vipLogin_info.money;
            this.UI_super_point.Text = "超级积分：" + vipLogin_info.private_integral;
            this.UI_point.Text = "卡内积分：" + vipLogin_info.general_integral;
            // Same visibility test as the string overload, except money is compared with the
            // number 0.
            this.Recharge99.Visibility = (vipLogin_info.card_no == "" && vipLogin_info.name == "" && vipLogin_info.mobile_phone == "" && vipLogin_info.money == 0 && vipLogin_info.private_integral == "" && vipLogin_info.general_integral == "") ? Visibility.Hidden : Visibility.Visible;
            this.card_info.Visibility = (vipLogin_info.card_no == "" && vipLogin_info.name == "" && vipLogin_info.mobile_phone == "" && vipLogin_info.money == 0 && vipLogin_info.private_integral == "" && vipLogin_info.general_integral == "") ? Visibility.Hidden : Visibility.Visible;
        }
        /// <summary>
        /// 切换充值类型 充值方式 效果
        /// </summary>
        private void btUI_Effect_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Label).Opacity = 1;
        }
        private void btUI_Effect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 0.6;
        }
        /// <summary>
        /// The label name after its eighth character is the type index, e.g. "viptype_3" gives 3; a
        /// name without a numeric tail makes int.Parse throw.
        /// </summary>
        private void btUI_Effect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            btUI_Effect_choose(int.Parse((sender as Label).Name.Substring(8)));
        }
        /// <summary>
        /// 切换当前充值方式
        /// </summary>
        /// <param name="index"></param>
        private void btUI_Effect_choose(int index)
        {
            // Every tab is reset to the idle colours, then only the chosen one is highlighted; an
            // index outside 1 to 4 leaves none highlighted.
            select_type = index;
            Brush bg = new SolidColorBrush(Color.FromRgb(56, 56, 56));
            Brush bgGrid = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            Brush bgFront = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            Brush bgFrontGrid = new SolidColorBrush(Color.FromRgb(100, 100, 100));
            viptype_1.Background = bgGrid;
            viptype_2.Background = bgGrid;
            viptype_3.Background = bgGrid;
            viptype_4.Background = bgGrid;
            viptype_1.Foreground = bgFrontGrid;
            viptype_2.Foreground = bgFrontGrid;
            viptype_3.Foreground = bgFrontGrid;
            viptype_4.Foreground = bgFrontGrid;
            switch (index)
            {
                case 1:
                    {
                        viptype_1.Background = bg;
                        viptype_1.Foreground = bgFront;
                    }; break;
                case 2:
                    {
                        viptype_2.Background = bg;
                        viptype_2.Foreground = bgFront;
                    }; break;
                case 3:
                    {
                        viptype_3.Background = bg;
                        viptype_3.Foreground = bgFront;
                    }; break;
                case 4:
                    {
                        viptype_4.Background = bg;
                        viptype_4.Foreground = bgFront;
                    }; break;
            }
            // Types 2 to 4 need a member: the login overlay shows unless isvipLogin is already
            // true. Type 1 leaves the overlay as it was.
            if (index == 2 || index == 3 || index == 4)
            {
                if (isvipLogin )//如果已经登陆
                {
                    Member_Login.Visibility = Visibility.Hidden;
                }
                else {
                    Member_Login.Visibility = Visibility.Visible;
                }
            }
        }
        //强制上传支付信息
        private void UpdateTransaction(string PayMoney, string Pay_Point, string trade_type)
        {
            // The ID joins a timestamp, a random number from 0 to 999998 and the store code, and
            // is reused for transaction_id, trade_no and out_trade_no.
            string ID = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;
            Transaction transaction = new Transaction();

            // Amounts arrive as unsigned text; decimal.Parse accepts group separators such as
            // "1,200".
            transaction.pay_money = decimal.Parse(PayMoney);
            transaction.order_sn = "";
            transaction.pay_point = decimal.Parse(Pay_Point);
            transaction.pay_type = 14;
            transaction.pay_style = 8;

            transaction.pay_status = 1;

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

            transaction.transaction_id = ID;
            transaction.device_info = "0";
            transaction.appid = "0";
            transaction.mch_id = "0";

            transaction.trade_type = trade_type;
            transaction.fee_type = "CNY";
            transaction.bank_type = "0";
            transaction.time_end = PublicEvevt.GetTimeStamp();

            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";

            transaction.trade_no = ID;
            transaction.out_trade_no = ID;

            transaction.action = "transactions/add_transaction_records";

            // The record is stored locally through InsertTransctionBase before any upload.
            GlovalVariable.superclass.InsertTransctionBase<cashier_transaction_records>(transaction, null);

            #region 上报信息
            // The same object is serialized once per endpoint, with t_key and sometimes trade_type
            // changed in between; each payload holds the values set just before its own
            // serialization.
            transaction.t_key = "5_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[5]);
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5);//BO          
            transaction.t_key = PublicEvevt.GetTKey();
            GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process);//门店
            // A member-server copy goes out only when vip_card is set. The server is routed by its
            // first four characters, and trade_type is forced to "1" whatever the caller passed.
            if (GlovalVariable.vip_card != null)
            {
                transaction.trade_type = "1";
                transaction.t_key = "3_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[3]);
                GlovalVariable.superclass.POSTInterfaceTop(SuperClass.Route.RouteOperator.GetServerRouteByid(GlovalVariable.vip_card.Substring(0, 4)).url, JsonConvert.SerializeObject(transaction), 3, 2, GlovalVariable.vip_card);//会员服务器
            }
            // A company copy goes out only when a company code other than "" or "0" is set, always
            // with trade_type "0".
            if (staticVariable.license.company != null && staticVariable.license.company != "" && staticVariable.license.company != "0")
            {
                transaction.trade_type = "0";
                transaction.t_key = "7_" + new SuperClass.superClass().AESDecrypt(staticVariable.T_Key[7]);
                GlovalVariable.superclass.POSTInterfaceTop(staticVariable.Company_Website, JsonConvert.SerializeObject(transaction), 7, 5, staticVariable.license.company);//公司
            }
            #endregion
        }
        /// <summary>
        /// Dismisses the confirm panel without changing the card; Charge_money keeps its amount.
        /// </summary>
        private void close_ReCharge_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            commit_ReCharge.Visibility = System.Windows.Visibility.Hidden;
        }
        private void clear_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears only the placeholder text, so a real username is left intact.
            if (this.vipLogin_customer.Text == "请输入用户名")
            {
                this.vipLogin_customer.Text = "";
            }
        }
    }
}
