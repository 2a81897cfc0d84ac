/*
 * A pop-up keypad window edits one number in its own text box and copies it, formatted, into the
 * ModifyMoney field of whichever payment window opened it. The constructor reads a type string and
 * uses it to pick which typed field holds the caller, then places the window next to a given
 * point. On-screen key labels and the physical keyboard both only edit textBox. Every edit raises
 * TextChanged, which tidies leading zeros and dots and then pushes the value to the caller. The
 * three point types ("storepoint", "superpoint", "xinxin_point") refuse a decimal point and are
 * written without decimals.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvbeVio
{
    /// <summary>
    /// 按键盘 鼠标交互类
    /// </summary>
    public partial class KeyBoard : Window
    {
        #region 支付方式事件对应信息设置

        /// <summary>
        /// Set once in the constructor and read on every key press and text change. It picks which
        /// caller field is filled and read, and which input rules apply. A name not matched by the
        /// switches is treated as "alipay".
        /// </summary>
        private string typeName;
        /// <summary>
        /// typeName 为 alipay 是支付宝静态码
        /// </summary>
        private Alipay alipay;
        /// <summary>
        /// typeName 为 alipay_person 是支付宝动态码
        /// </summary>
        private Alipay_person alipay_person;
        /// <summary>
        /// typeName 为 weixin 是微信支付
        /// </summary>
        private Weixin weixin;
        /// <summary>
        /// typeName 为 weixin_person 是微信支付
        /// </summary>
        private Weixin_person weixin_person;
        /// <summary>
        /// typeName 为 cash  是现金支付
        /// </summary>
        private Cash cash;
        /// <summary>
        /// typeName 为 bank 是银行支付
        /// </summary>
        private Bank bank;

        /// <summary>
        /// typeName 为 ele 是饿了么支付
        /// </summary>
        private Ele_me ele;

        /// <summary>
        /// typeName 为 public_comment 是美团支付
        /// </summary>
        private Public_Comment public_comment;

        /// <summary>
        /// typeName 为 unionpay 是银联二维码支付
        /// </summary>
        private Unionpay unionpay;

        /// <summary>
        /// typeName 为 applepay 是苹果支付
        /// </summary>
        private Applepay applepay;

        /// <summary>
        /// typeName 为 yi_qian_bao 是易钱包支付
        /// </summary>
        private Yi_Qian_Bao yi_qian_bao;

        /// <summary>
        /// typeName 为 zhongan 是众安支付
        /// </summary>
        private Zhongan zhongan;

        /// <summary>
        /// typeName 为 vipcard 是次卡
        /// </summary>
        private Vipcard vipcard;

        /// <summary>
        /// typeName 为 storepoint  是门店积分
        /// </summary>
        private StorePoint storepoint;

        /// <summary>
        /// typeName 为 storedvalue  是储值支付
        /// </summary>
        private Stored_Value storedvalue;

        /// <summary>
        /// typeName 为 superpoint  是核销顾客积分
        /// </summary>
        private SuperPoint superpoint;

        /// <summary>
        /// typeName 为 jingdong 是京东支付
        /// </summary>
        private JingDong jingdong;

        /// <summary>
        /// typeName 为 xinxin_point; like the other point types it accepts no decimal point and is
        /// written back with N0.
        /// </summary>
        private Xinxin_Point xinxin_point;

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="typename"></param>
        /// <param name="sp"></param>
        /// <param name="coordinates"></param>
        public KeyBoard(string typename, object sp,Point coordinates)
        {
            InitializeComponent();
            // Must be set before FeedBackObject, whose switch reads typeName to decide which field
            // gets the caller.
            typeName = typename;//事件名称
            FeedBackObject(sp);//传进来的对象
            // The window opens 200 units left of and 200 below the given point, e.g. (500, 300)
            // gives Left 300, Top 500.
            this.Left = coordinates.X - 200;
            this.Top = coordinates.Y + 200;
        }

        #region UI效果

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window has WindowStyle None, so the coloured top strip is the only way to drag
            // it.
            this.DragMove();
        }

        private void Key_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region 数字键盘按键事件

        private void KeyMouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }

        /// <summary>
        /// Each on-screen key is a Label, and its Content text is the key's identity. Digits and
        /// "." are added to textBox, and the editing keys change it. Changing the text raises
        /// textBox_TextChanged, which does the write-back, so this method never calls
        /// FeedBackTypeEvent.
        /// </summary>
        private void KeyMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.4;
            string keys = ((Label)sender).Content.ToString();
            // Operator and memory keys ("+", "-", "×", "÷", "=", "AA", "M+", "M-") go to the else
            // branch, where nothing matches them. They only dim and undim.
            if (keys != "clear" && keys != "+" && keys != "-" && keys != "enter" && keys != "×" && keys != "÷" && keys != "=" && keys != "AA" && keys != "M+" && keys != "M-" && keys != "清空")
            {
                if ((typeName == "storepoint" || typeName == "superpoint" || typeName == "xinxin_point") && keys == ".")//当是门店积分时不能添加小数点
                {
                    return;
                }
                else
                {
                    // At most one decimal point, e.g. "12.5" plus "." stays "12.5".
                    if (keys == "." && textBox.Text.IndexOf(".") != -1)//已有小数点时不能再添加
                    {
                        return;
                    }
                    // A lone "0" is replaced, not extended, so "0" then "7" gives "7" rather than
                    // "07".
                    if (Convert.ToDecimal(textBox.Text) == 0 && textBox.Text.Length == 1)//首位是零，直接替换
                    {
                        textBox.Text = keys;
                    }
                    else
                    {
                        // Text longer than 10 characters is never built from the keypad; extra key
                        // presses are dropped.
                        if (textBox.Text.Length < 10)//最多输入10个字符
                        {
                            textBox.Text += keys;//输入字符
                        }
                            return;
                    }
                }
            }
            else
            {
                if (keys == "清空")
                {
                    // 清空 resets to "0", not to empty, so the caller receives 0.00.
                    textBox.Text = "0";
                    return;
                }
                if (keys=="clear")
                {
                    // Removes one character but never leaves the box empty: "12.5" becomes "12.",
                    // and "7" becomes "0".
                    if (textBox.Text.Length == 1)
                    {
                        textBox.Text = "0";
                    }
                    else
                    {
                        textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                    }
                    return;
                }
                if (keys == "enter")
                {
                    // Enter only closes the window; the caller already holds the value from the
                    // last text change.
                    this.Close();
                }
            }
        }
        /// <summary>
        /// Restores the full opacity set back to 0.4 on press; KeyMouseLeave does the same if the
        /// pointer leaves while still pressed.
        /// </summary>
        private void KeyMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }
        #endregion

        #region 输入框的处理

        /// <summary>
        /// Assigning textBox.Text here raises TextChanged again, so each fix runs through this
        /// method once more before the outer call goes on. Both calls then write the same value to
        /// the caller. Examples: ".5" becomes "0.5", "05" becomes "5", and an empty box becomes
        /// "0".
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox.Text != "" && textBox.Text != null)
            {

                if (textBox.Text.Substring(0, 1)==".")
                {
                    textBox.Text = "0" + textBox.Text;
                }
                else if (textBox.Text.Length > 1 && textBox.Text.Substring(0, 1) == "0" && textBox.Text.Substring(0, 2)!="0.")
                {
                    // Only one leading zero is removed per pass, but the re-raised event repeats
                    // the step: "007" becomes "07", then "7". "0.5" is kept because of the "0."
                    // check.
                    textBox.Text = textBox.Text.Substring(1, textBox.Text.Length - 1);//当首位有 0 时，而且之后没有小数点，那么0删除
                }
            }
            else
            {
                textBox.Text = "0";
            }
            // Runs on every change, including each normalizing pass, so the payment window follows
            // the keypad live.
            FeedBackTypeEvent();
            // Keeps the caret at the end after a programmatic change, so typed digits are appended
            // instead of inserted at the start.
            textBox.SelectionStart = textBox.Text.Length;
        }

        /// <summary>
        /// Lets through only digits from the main row and number pad, Enter, and a dot key while no
        /// dot is present. Every other key, Backspace and arrows included, is marked handled and
        /// never reaches the text box.
        /// </summary>
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Enter || (e.Key == Key.Decimal && ((TextBox)sender).Text.IndexOf(".") == -1) || (e.Key == Key.OemPeriod && ((TextBox)sender).Text.IndexOf(".") == -1))//0-9 0小键盘-9小键盘
            {
                       //当是积分时不能添加小数点
                if ((typeName == "storepoint" || typeName == "superpoint" || typeName == "xinxin_point") && ((e.Key == Key.Decimal && ((TextBox)sender).Text.IndexOf(".") == -1) || (e.Key == Key.OemPeriod && ((TextBox)sender).Text.IndexOf(".") == -1)))
                {
                    // For point types a dot key is blocked even though the check above allowed it,
                    // so points stay whole numbers.
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        #endregion

        #region 关闭按钮

        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The close glyph dims on press; the window only closes on release over it, in
            // Close_MouseUp.
            this.closeAuto.Opacity = 0.5;
        }

        private void Close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.closeAuto.Opacity = 1;
            this.Close();
        }

        #endregion

        private void keynote_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to textBox at load, so keyboard typing works without clicking the box
            // first.
            textBox.Focus();
        }

        #region 支付方式对象与金额回传

        /// <summary>
        /// 根据事件名称保存传进来的支付窗口
        /// </summary>
        /// <param name="sp"></param>
        private void FeedBackObject(object sp)
        {
            // sp is cast to the class that matches typeName. A caller of a different class throws
            // InvalidCastException while the keypad is being built. Unknown names cast sp to
            // Alipay.
            switch (typeName)
            {
                case "alipay": alipay = (Alipay)sp; break;
                case "alipay_person": alipay_person = (Alipay_person)sp; break;
                case "weixin": weixin = (Weixin)sp; break;
                case "weixin_person": weixin_person = (Weixin_person)sp; break;
                case "cash": cash = (Cash)sp; break;
                case "bank": bank = (Bank)sp; break;
                case "unionpay": unionpay = (Unionpay)sp; break;
                case "applepay": applepay = (Applepay)sp; break;
                case "ele": ele = (Ele_me)sp; break;
                case "public_comment": public_comment = (Public_Comment)sp; break;
                case "yi_qian_bao": yi_qian_bao = (Yi_Qian_Bao)sp; break;
                case "zhongan": zhongan = (Zhongan)sp; break;
                case "vipcard": vipcard = (Vipcard)sp; break;
                case "storepoint": storepoint = (StorePoint)sp; break;
                case "superpoint": superpoint = (SuperPoint)sp; break;
                case "storedvalue": storedvalue = (Stored_Value)sp; break;
                case "jingdong": jingdong = (JingDong)sp; break;
                case "xinxin_point": xinxin_point = (Xinxin_Point)sp; break;
                default: alipay = (Alipay)sp; break;
            }
        }

        /// <summary>
        /// 把输入的金额写回对应的支付窗口（积分不带小数）
        /// </summary>
        private void FeedBackTypeEvent()
        {
            // Money types use the "N" format: group separators and the current culture's default
            // decimal digits. Under a culture with two decimals and comma grouping, "1234.5" is
            // written as "1,234.50". Each case checks for null, so nothing is written if the field
            // for that typeName was never set.
            switch (typeName)
            {
                case "alipay":
                    if (alipay != null) alipay.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "alipay_person":
                    if (alipay_person != null) alipay_person.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "weixin":
                    if (weixin != null) weixin.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "weixin_person":
                    if (weixin_person != null) weixin_person.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "cash":
                    if (cash != null) cash.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "bank":
                    if (bank != null) bank.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "unionpay":
                    if (unionpay != null) unionpay.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "applepay":
                    if (applepay != null) applepay.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "ele":
                    if (ele != null) ele.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "public_comment":
                    if (public_comment != null) public_comment.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "yi_qian_bao":
                    if (yi_qian_bao != null) yi_qian_bao.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "zhongan":
                    if (zhongan != null) zhongan.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "vipcard":
                    if (vipcard != null) vipcard.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "storepoint":
                    // Point types use "N0", which has no decimals but keeps group separators, so
                    // "12345" becomes "12,345" under such a culture.
                    if (storepoint != null) storepoint.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N0");
                    break;
                case "superpoint":
                    if (superpoint != null) superpoint.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N0");
                    break;
                case "storedvalue":
                    if (storedvalue != null) storedvalue.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "jingdong":
                    if (jingdong != null) jingdong.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
                case "xinxin_point":
                    if (xinxin_point != null) xinxin_point.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N0");
                    break;
                // Matches FeedBackObject's fallback: unknown type names were stored in the alipay
                // field, so they are written back there.
                default:
                    if (alipay != null) alipay.ModifyMoney.Text = Convert.ToDecimal(textBox.Text).ToString("N");
                    break;
            }
        }

        #endregion
    }
}
