/*
 * Draws one payment tile with two layouts and toggles between them when clicked. Collapsed, the
 * amount sits at the left (3), the refund label at 94, and the chosen logo panel is parked off the
 * left edge at -100. Expanded, the logo slides in to 0, the refund label moves to 144, and the
 * amount right-aligns against 144. PathData picks which logo panel is shown and makes it the one
 * the animation moves, while MoneyOrPoint sizes and places the amount text. Clicking the refund
 * label raises RefundHandlerEvent for the owner to act on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace EvbeVio
{
    /// <summary>
    /// Refund_Button.xaml 的交互逻辑
    /// </summary>
    public partial class Refund_Button : UserControl
    {
        public Refund_Button()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared by every tile. AnimationEvent writes the newest animation into AE and appends it
        /// to AESB, and AEbutton replaces AESB with a fresh storyboard on each click.
        /// </summary>
        static DoubleAnimation AE;
        internal static Storyboard AESB;

        /// <summary>
        /// logo定义
        /// </summary>
        public enum logos
        {
            /// <summary>
            /// 支付宝
            /// </summary>
            alipay = 1,
            /// <summary>
            /// 微信
            /// </summary>
            weixin = 2,
            /// <summary>
            /// 众安在线
            /// </summary>
            zhongan = 3,
            /// <summary>
            /// 亿钱包
            /// </summary>
            yiqianbao = 4,
            /// <summary>
            /// 超级积分
            /// </summary>
            superpoint = 5,
            /// <summary>
            /// 银行卡
            /// </summary>
            bank = 6,
            /// <summary>
            /// 现金
            /// </summary>
            cash = 7,
            /// <summary>
            /// 电子会员卡
            /// </summary>
            vipcard = 14,
            /// <summary>
            /// 店铺积分
            /// </summary>
            storepoint = 13,
            /// <summary>
            /// 京东
            /// </summary>
            jingdong = 22,
            /// <summary>
            /// 大众点评
            /// </summary>
            dzdp = 15,
            /// <summary>
            /// 京东钱包
            /// </summary>
            jingdongqianbao = 23,
            /// <summary>
            /// 百度钱包
            /// </summary>
            baiduqianbao = 20,
            /// <summary>
            /// 饿了么
            /// </summary>
            eleme = 17,
            /// <summary>
            /// 苹果支付
            /// </summary>
            applepay = 24,
            /// <summary>
            /// 优惠券
            /// </summary>
            coupon = 11
        }


        #region 依赖属性
        /// <summary>
        /// 定义依赖属性：logo
        /// </summary>
        public static readonly DependencyProperty PathDataProperty = DependencyProperty.Register("PathData", typeof(logos), typeof(Refund_Button), new PropertyMetadata());
        /// <summary>
        /// 依赖属性包装器：logo
        /// </summary>
        public logos PathData
        {
            get { return (logos)GetValue(PathDataProperty); }
            // WPF bindings, styles and XAML attribute values set the property through SetValue
            // directly and bypass this setter, so the panel switching below happens only when
            // PathData is assigned in code.
            set
            {
                SetValue(PathDataProperty, value);
                // Every logo panel is hidden first so that at most one remains visible after the
                // switch.
                zhifubao_panel.Visibility = Visibility.Hidden;
                weixin_panel.Visibility = Visibility.Hidden;
                zhongan_panel.Visibility = Visibility.Hidden;
                huiyuanka_panel.Visibility = Visibility.Hidden;
                eleme_panel.Visibility = Visibility.Hidden;
                wanlitong_panel.Visibility = Visibility.Hidden;
                jingdong_panel.Visibility = Visibility.Hidden;
                apple_panel.Visibility = Visibility.Hidden;
                dazhongdianping_panel.Visibility = Visibility.Hidden;
                jingdongqianbao_panel.Visibility = Visibility.Hidden;
                baiduqianbao_panel.Visibility = Visibility.Hidden;
                yinhangka_panel.Visibility = Visibility.Hidden;
                zhifubao_panel.Visibility = Visibility.Hidden;
                huiyuanjifen_panel.Visibility = Visibility.Hidden;
                cash_panel.Visibility = Visibility.Hidden;
                coupon_panel.Visibility = Visibility.Hidden;

                // Besides showing the matching panel, each case repoints the logos_panel field at
                // it; this is how AEbutton and the completion handlers find the panel to slide.
                // Values without a case here, such as yiqianbao, fall through to the Alipay panel.
                switch (value)
                {
                    case logos.cash:
                        logos_panel = cash_panel;
                        cash_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.alipay:
                        logos_panel = zhifubao_panel;
                        zhifubao_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.weixin:
                        logos_panel = weixin_panel;
                        weixin_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.zhongan:
                        logos_panel = zhongan_panel;
                        zhongan_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.vipcard:
                        logos_panel = huiyuanka_panel;
                        huiyuanka_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.storepoint:
                        logos_panel = huiyuanjifen_panel;
                        huiyuanjifen_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.eleme:
                        logos_panel = eleme_panel;
                        eleme_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.applepay:
                        logos_panel = apple_panel;
                        apple_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.superpoint:
                        // superpoint shows wanlitong_panel and bank shows yinhangka_panel; neither
                        // panel holds a Path.
                        logos_panel = wanlitong_panel;
                        wanlitong_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.jingdong:
                        logos_panel = jingdong_panel;
                        jingdong_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.dzdp:
                        logos_panel = dazhongdianping_panel;
                        dazhongdianping_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.jingdongqianbao:
                        logos_panel = jingdongqianbao_panel;
                        jingdongqianbao_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.baiduqianbao:
                        logos_panel = baiduqianbao_panel;
                        baiduqianbao_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.bank:
                        logos_panel = yinhangka_panel;
                        yinhangka_panel.Visibility = Visibility.Visible;
                        break;
                    case logos.coupon:
                        logos_panel = coupon_panel;
                        coupon_panel.Visibility = Visibility.Visible;
                        break;
                    default:
                        logos_panel = zhifubao_panel;
                        zhifubao_panel.Visibility = Visibility.Visible;
                        break;
                }
            }
        }
        /// <summary>
        /// 定义依赖属性：金额或积分
        /// </summary>
        public static readonly DependencyProperty MoneyOrPointProperty = DependencyProperty.Register("MoneyOrPoint", typeof(string), typeof(Refund_Button), new PropertyMetadata("0.00"));
        /// <summary>
        /// 依赖属性包装器：金额或积分
        /// </summary>
        public string MoneyOrPoint
        {
            get { return (string)GetValue(MoneyOrPointProperty); }
            set
            {
                // The font size steps down as the text gets longer: under 7 characters 21, 7 to 9
                // characters 16, 10 to 13 characters 14, and longer text 10. value must not be
                // null, because its Length is read first.
                if (value.Length < 7)
                {
                    money_or_point.FontSize = 21;
                }
                else if (value.Length < 10 && value.Length >= 7)
                {
                    money_or_point.FontSize = 16;
                }
                else if (value.Length < 14 && value.Length >= 10)
                {
                    money_or_point.FontSize = 14;
                }
                else
                {
                    money_or_point.FontSize = 10;
                }

                // The font size is set before the position below because the left offset is
                // computed from it.
                SetValue(MoneyOrPointProperty, value);
                money_or_point.Content = value;
                // In the collapsed layout the text sits at 3. Expanded, it estimates the text width
                // as length × font size × 0.6 and right-aligns the text at 144. For example,
                // "128.00" has 6 characters at size 21, so the width is 6 × 21 × 0.6 = 75.6 and
                // Left = 68.4.
                Canvas.SetLeft(money_or_point, (double)refund.GetValue(Canvas.LeftProperty) == 94 ? 3 : 144 - value.Length * money_or_point.FontSize * 0.6);
            }
        }

        /// <summary>
        /// OutTradeNo, order_sn and Transaction_id default to "0" and hold the payment's
        /// identifiers for whoever handles RefundHandlerEvent; this control never reads them.
        /// </summary>
        public static readonly DependencyProperty OutTradeNoProperty = DependencyProperty.Register("OutTradeNo", typeof(string), typeof(Refund_Button), new PropertyMetadata("0"));

        public string OutTradeNo
        {
            get { return (string)GetValue(OutTradeNoProperty); }
            set
            {
                SetValue(OutTradeNoProperty, value);
            }
        }

        /// <summary>
        /// 定义依赖属性：流水号
        /// </summary>
        public static readonly DependencyProperty order_snProperty = DependencyProperty.Register("order_sn", typeof(string), typeof(Refund_Button), new PropertyMetadata("0"));

        /// <summary>
        /// 依赖属性包装器：流水号
        /// </summary>
        /// <returns></returns>
        public string order_sn
        {
            get { return (string)GetValue(order_snProperty); }
            set
            {
                SetValue(order_snProperty, value);
            }
        }

        public static readonly DependencyProperty Transaction_idProperty = DependencyProperty.Register("Transaction_id", typeof(string), typeof(Refund_Button), new PropertyMetadata("0"));

        public string Transaction_id
        {
            get { return (string)GetValue(Transaction_idProperty); }
            set
            {
                SetValue(Transaction_idProperty, value);
            }
        }
        #endregion

        //切换显示退款按钮
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AEbutton();
        }

        #region 动画方法
        /// <summary>
        /// Picks the direction from the refund label's current Canvas.Left. Exactly 94 means
        /// collapsed, so the tile expands; any other value collapses it. All three moves last 150
        /// ms and run together in one storyboard.
        /// </summary>
        private void AEbutton()
        {
            AESB = new Storyboard();
            if ((double)refund.GetValue(Canvas.LeftProperty) == 94)
            {
                AnimationEvent(refund, 94, 144, 150, "Canvas.Left");
                // The amount's target is recomputed from its current text and font size, using the
                // same width estimate as MoneyOrPoint.
                AnimationEvent(money_or_point, 3, 144 - money_or_point.Content.ToString().Length * money_or_point.FontSize * 0.6, 150, "Canvas.Left");
                AnimationEvent(logos_panel, -100, 0, 150, "Canvas.Left");
                AESB.Completed += Updatepanel_Completed;
                // With FillBehavior.Stop the animated values are released when the storyboard
                // ends. The Completed handler therefore writes the final positions as local
                // values, and the next click's check for 94 relies on them.
                AESB.FillBehavior = FillBehavior.Stop;
            }
            else
            {
                AnimationEvent(refund, 144, 94, 150, "Canvas.Left");
                AnimationEvent(money_or_point, 144 - money_or_point.Content.ToString().Length * money_or_point.FontSize * 0.6, 3, 150, "Canvas.Left");
                AnimationEvent(logos_panel, 0, -100, 150, "Canvas.Left");
                AESB.Completed += Updatepanel_Completed2;
                AESB.FillBehavior = FillBehavior.Stop;
            }
            AESB.Begin();
        }

        /// <summary>
        /// Pins the expanded layout once the animation ends and empties the shared storyboard's
        /// children.
        /// </summary>
        private void Updatepanel_Completed(object sender, EventArgs e)
        {
            Canvas.SetLeft(refund, 144);
            Canvas.SetLeft(money_or_point, 144 - money_or_point.Content.ToString().Length * money_or_point.FontSize * 0.6);
            Canvas.SetLeft(logos_panel, 0);
            AESB.Children.Clear();

        }

        /// <summary>
        /// Pins the collapsed layout, putting the refund label back at exactly 94 so that the next
        /// click expands the tile again.
        /// </summary>
        private void Updatepanel_Completed2(object sender, EventArgs e)
        {
            Canvas.SetLeft(refund, 94);
            Canvas.SetLeft(money_or_point, 3);
            Canvas.SetLeft(logos_panel, -100);
            AESB.Children.Clear();
        }

        /// <summary>
        /// 动画事件处理
        /// </summary>
        /// <param name="sender">动画控件</param>
        /// <param name="from">从哪值</param>
        /// <param name="to">到哪个值</param>
        /// <param name="duration">动画时长</param>
        /// <param name="property">动画属性</param>
        internal static void AnimationEvent(DependencyObject sender, double from, double to, double duration, string property)
        {
            // Each call creates an animation from from to to over duration milliseconds and
            // appends it to AESB, so AESB must already exist. The parentheses make the path name
            // an attached property such as Canvas.Left.
            AE = new DoubleAnimation();
            AE.From = from;
            AE.To = to;
            AE.Duration = TimeSpan.FromMilliseconds(duration);
            Storyboard.SetTarget(AE, sender);
            Storyboard.SetTargetProperty(AE, new System.Windows.PropertyPath("(" + property + ")"));
            AESB.Children.Add(AE);
        }
        #endregion


        public delegate void RefundHandler(object sender, MouseButtonEventArgs e);
        public event RefundHandler RefundHandlerEvent;

        private void refund_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Raises the event only when a handler is subscribed. The MouseUp also bubbles to the
            // outer Grid, so the same click toggles the layout.
            RefundHandlerEvent?.Invoke(this, e);
        }

        
    }
}
