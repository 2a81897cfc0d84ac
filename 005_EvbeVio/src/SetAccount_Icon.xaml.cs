/*
 * Renders one channel tile: a coloured square holding an icon and caption, above a status line
 * with an optional check mark. Callers set PathName to pick the icon, caption and colour, then
 * assign IsSetButton. That setter restyles the status line and calls SettingType, which hides
 * every icon and shows only the one chosen by PathName. Because the setter reads PathName,
 * PathName must be set first, or the tile uses index 0. The control's Name also changes the
 * styling for a few specific instances.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Shapes;

namespace EvbeVio
{
    /// <summary>
    /// SetAccount_Icon.xaml 的交互逻辑
    /// </summary>
    public partial class SetAccount_Icon : UserControl
    {
        public SetAccount_Icon()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Blue background used when enabled by cases 0, 3, 7, 8 and 10.
        /// </summary>
        private Brush color_1 = new SolidColorBrush(Color.FromRgb(0x54, 0x8b, 0xe6));
        /// <summary>
        /// Green equal to #159B3A, the fill the XAML gives path_ok, so the enabled status text
        /// matches the check mark; it is also the background for cases 1 and 5.
        /// </summary>
        private Brush color_2 = new SolidColorBrush(Color.FromRgb(0x15, 0x9b, 0x3a));
        /// <summary>
        /// Near-black used only by case 4, whose enabled background is a light grey on which white
        /// would not show.
        /// </summary>
        private Brush color_3 = new SolidColorBrush(Color.FromRgb(0x0a, 0x0a, 0x0a));

        /// <summary>
        /// Default is false. No change callback is registered, so a value set only through SetValue
        /// or a binding is stored but does not restyle the tile; restyling happens only in the CLR
        /// setter below.
        /// </summary>
        public static readonly DependencyProperty IssetButtonProperty = DependencyProperty.RegisterAttached("IsSetButton", typeof(bool), typeof(SetAccount_Icon), new PropertyMetadata(false));
        /// <summary>
        /// Assigning true, or any value on the control named account_5, shows the enabled status.
        /// False shows the not-set status, except on account_2, which shows its own green label.
        /// Either way, SettingType then rebuilds the icon area from PathName.
        /// </summary>
        public bool IsSetButton
        {
            set
            {
                SetValue(IssetButtonProperty, value);
                // On account_5 the status line is always styled as enabled, while SettingType
                // still receives the raw value, so the icon area follows value.
                if (value || Name == "account_5")
                {
                    // This runs before SettingType changes visibility, so it whitens the Path left
                    // visible by the previous call (on first use, every Path, since the XAML
                    // leaves them Visible). That undoes a grey fill from an earlier not-set state.
                    // The path_2 Grid is not a Path, so its inner Paths are skipped.
                    foreach (var item in g_0.Children)
                    {
                        if (item is Path && ((Path)item).Visibility == Visibility.Visible)
                        {
                            ((Path)item).Fill = Brushes.White;
                        }
                        
                    }
                    tb.Text = "已开通";
                    tb.Foreground = color_2;
                    // The check mark sits at left 12 with width 14, ending at 26, so the text
                    // starts at 31 to leave a 5-unit gap; without the mark, the not-set branch
                    // uses 23.
                    tb.Margin = new Thickness(31, 4, 0, 4);
                    // On account_2 and account_4 the caption keeps its prior colour here; every
                    // other tile gets a white caption for the coloured background.
                    if(Name != "account_2" && Name != "account_4")
                    {
                        tb1.Foreground = Brushes.White;
                    }
                    path_ok.Visibility = Visibility.Visible;
                }
                else
                {
                    tb.Text = "未设置";
                    tb.Margin = new Thickness(23, 4, 0, 4);
                    // Grey 150 equals the XAML default #969696 of tb; the same grey marks disabled
                    // icons in SettingType.
                    tb.Foreground = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                    tb1.Foreground = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                    path_ok.Visibility = Visibility.Hidden;
                    // account_2 never shows the not-set label: it swaps in its own green text, the
                    // wider margin and the check mark. The icon area is still styled by
                    // SettingType with value false.
                    if(Name == "account_2")
                    {
                        tb.Text = "可记账";
                        tb.Margin = new Thickness(31,4, 0, 4);
                        tb.Foreground = color_2;
                        path_ok.Visibility = Visibility.Visible;
                    }
                }

                // Runs on every assignment, even of an unchanged value, and reads PathName at this
                // moment, so PathName must already hold the intended index.
                SettingType(PathName, value);
            }
            get
            {
                return (bool)GetValue(IssetButtonProperty);
            }
        }

        /// <summary>
        /// Index from 0 to 11 that selects the icon, caption and colour in SettingType; default 0.
        /// Setting it alone changes nothing visible until IsSetButton is assigned again.
        /// </summary>
        public static readonly DependencyProperty PathNameProperty = DependencyProperty.RegisterAttached("PathName", typeof(int), typeof(SetAccount_Icon), new PropertyMetadata(0));
        public int PathName
        {
            get
            {
                return (int)GetValue(PathNameProperty);
            }

            set
            {
                SetValue(PathNameProperty, value);
            }
        }

        /// <summary>
        /// value is the channel index and value2 the enabled flag. Disabled tiles get a grey-150
        /// icon on a grey-200 background, which equals the XAML default #C8C8C8 of g_0. Enabled
        /// tiles get a coloured background and keep the icon's current fill. An index outside 0 to
        /// 11 matches no case, leaving every icon hidden and the caption and background unchanged.
        /// </summary>
        private void SettingType(int value, bool value2)
        {
            // path_2 is a Grid of several Paths, so the Path-only loop below would miss it; it is
            // hidden explicitly.
            path_2.Visibility = Visibility.Hidden;
            // Hiding every icon first ensures only the chosen case's icon is visible, even if
            // PathName changed since the last call.
            foreach (var item in g_0.Children)
            {
                if(item is Path)
                {
                    ((Path)item).Visibility = Visibility.Hidden;
                }
            }
            switch (value)
            {
                case 0:
                    path.Visibility = Visibility.Visible;
                    tb1.Text = "支付宝";
                    if (!value2)
                    {
                        path.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_1;
                    }
                    break;
                case 1:
                    path_1.Visibility = Visibility.Visible;
                    tb1.Text = "微信支付";
                    if (!value2)
                    {
                        path_1.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_2;
                    }
                    break;
                case 2:
                    path_2.Visibility = Visibility.Visible;
                    tb1.Text = "银行卡";
                    // Case 2 ignores value2 and always takes the Gold background of the collapsed
                    // yellow grid, which serves only as a brush source.
                    g_0.Background = yellow.Background;
                    break;
                case 3:
                    path_3.Visibility = Visibility.Visible;
                    tb1.Text = "众安千单";
                    if (!value2)
                    {
                        path_3.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_1;
                    }
                    break;
                case 4:
                    path_4.Visibility = Visibility.Visible;
                    tb1.Text = "NFC支付";
                    if (!value2)
                    {
                        path_4.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        // The light grey-238 background set below needs the dark icon and caption
                        // for contrast.
                        path_4.Fill = color_3;
                        tb1.Foreground = color_3;
                        g_0.Background = new SolidColorBrush(Color.FromRgb(238, 238, 238));
                    }
                    break;
                // Case 5 ignores value2 and always shows a white icon and caption on green.
                case 5:
                    path_5.Visibility = Visibility.Visible;
                    tb1.Text = "会员卡";
                    path_5.Fill = Brushes.White;
                    tb1.Foreground = Brushes.White;
                    g_0.Background = color_2;
                    break;
                case 6:
                    path_6.Visibility = Visibility.Visible;
                    tb1.Text = "京东钱包";
                    if (!value2)
                    {
                        path_6.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        // Cases 6 and 11 share this red enabled background.
                        g_0.Background = new SolidColorBrush(Color.FromRgb(249, 48, 48));
                    }
                    break;
                case 7:
                    path_7.Visibility = Visibility.Visible;
                    tb1.Text = "百度钱包";
                    if (!value2)
                    {
                        path_7.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_1;
                    }
                    break;
                case 8:
                    path_8.Visibility = Visibility.Visible;
                    tb1.Text = "平安壹支付";
                    if (!value2)
                    {
                        path_8.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_1;
                    }
                    break;
                case 9:
                    path_9.Visibility = Visibility.Visible;
                    tb1.Text = "大众点评";
                    if (!value2)
                    {
                        path_9.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        // As in case 2, the colour comes from a collapsed grid's background, here
                        // Orange.
                        g_0.Background = orange.Background;
                    }
                    break;
                case 10:
                    path_10.Visibility = Visibility.Visible;
                    tb1.Text = "饿了么";
                    if (!value2)
                    {
                        path_10.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = color_1;
                    }
                    break;
                case 11:
                    path_11.Visibility = Visibility.Visible;
                    tb1.Text = "京东白条";
                    if (!value2)
                    {
                        path_11.Fill = new SolidColorBrush(Color.FromRgb(150, 150, 150));
                        g_0.Background = new SolidColorBrush(Color.FromRgb(200, 200, 200));
                    }
                    else
                    {
                        g_0.Background = new SolidColorBrush(Color.FromRgb(249, 48, 48));
                    }
                    break;
            }
        }
    }
}
