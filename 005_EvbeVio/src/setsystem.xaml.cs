/*
 * Shows four screen areas (amount, order number and two extra fields) from the shared
 * setupSystem.setupsystem object, each drawn as a red rectangle scaled into a 90 by 73 preview
 * canvas, with a check box and a pair of change/set labels. Page_Loaded rebuilds the whole display
 * from that object; it runs in the constructor and again after every check box click. A check box
 * click writes its area's opened flag back, saves through SetSystem(1) and redraws. Label clicks
 * change nothing here; they pass code 102 and the label's name to the sendsetup delegate, which
 * the host must assign before any label is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SuperClass;
using SuperClass.SetupSystem;
using EvbeVio;
using SetupSystem = SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// setsystem.xaml 的交互逻辑
    /// </summary>
    public partial class SetSystem : Page
    {
        /// <summary>
        /// Used only for GetScreen, whose [0,2] and [0,3] values set the preview scale in
        /// Page_Loaded.
        /// </summary>
        superClass superclass = new superClass();

        /// <summary>
        /// Button_MouseUp calls this without a check, so it must be assigned before a label is
        /// released.
        /// </summary>
        public SendSetup sendsetup;
        public delegate void SendSetup(int code, string message = "");

        public SetSystem()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because it writes to R1–R4, the check boxes and
            // the labels, which only exist once the XAML has loaded.
            Page_Loaded();
            GlovalVariable.setsystem = this;
        }

        internal void Page_Loaded()
        {
            #region 区域设置
            // The cast makes the division floating point, so a small canvas over a large divisor
            // does not truncate to zero. For example, with 1920 at [0,2] the scale is 90/1920 =
            // 0.046875.
            double width = (double)90 / superclass.GetScreen()[0, 2];
            double height = (double)73 / superclass.GetScreen()[0, 3];

                // Left and top are x1 and y1 times the scale, and the size is the x2-x1 and y2-y1
                // span times the scale. With the scale above, x1 = 100 and x2 = 500 give left
                // 4.6875 and width 18.75.
                if (SetupSystem.setupSystem.setupsystem.pay_money_point_opened)
                {
                    Canvas.SetLeft(R1, SetupSystem.setupSystem.setupsystem.pay_money_point.x1 * width);
                    Canvas.SetTop(R1, SetupSystem.setupSystem.setupsystem.pay_money_point.y1 * height);
                    R1.Width = (SetupSystem.setupSystem.setupsystem.pay_money_point.x2 - SetupSystem.setupSystem.setupsystem.pay_money_point.x1) * width; ;
                    R1.Height = (SetupSystem.setupSystem.setupsystem.pay_money_point.y2 - SetupSystem.setupSystem.setupsystem.pay_money_point.y1) * height; ;
                    R1.Visibility = Visibility.Visible;
                    // The opened branch ticks the check box; the closed branch clears it.
                    checkBox1.IsChecked = true;

                    // Exactly one label of each pair is enabled: "change" when the area is on,
                    // "set" when it is off. A disabled WPF element gets no mouse input, so only
                    // that label can raise code 102. FindResource throws if either style key is
                    // not in scope.
                    SetArea_Money_change.Style = (Style)this.FindResource("LabelStyleIsTrue");
                    SetArea_Money_set.Style = (Style)this.FindResource("LabelStyleIsFalse");

                    SetArea_Money_change.IsEnabled = true;
                    SetArea_Money_set.IsEnabled = false;
                }
                else
                {
                    R1.Visibility = Visibility.Collapsed;
                    checkBox1.IsChecked = false;
                    SetArea_Money_change.Style = (Style)this.FindResource("LabelStyleIsFalse");
                    SetArea_Money_set.Style = (Style)this.FindResource("LabelStyleIsTrue");

                    SetArea_Money_change.IsEnabled = false;
                    SetArea_Money_set.IsEnabled = true;
                }

                // Same steps as the amount area, using order_sn_point with R2, checkBox2 and the
                // Orderno labels.
                if (SetupSystem.setupSystem.setupsystem.order_sn_point_opened)
                {
                    Canvas.SetLeft(R2, SetupSystem.setupSystem.setupsystem.order_sn_point.x1 * width);
                    Canvas.SetTop(R2, SetupSystem.setupSystem.setupsystem.order_sn_point.y1 * height);
                    R2.Width = (SetupSystem.setupSystem.setupsystem.order_sn_point.x2 - SetupSystem.setupSystem.setupsystem.order_sn_point.x1) * width; ;
                    R2.Height = (SetupSystem.setupSystem.setupsystem.order_sn_point.y2 - SetupSystem.setupSystem.setupsystem.order_sn_point.y1) * height; ;
                    R2.Visibility = Visibility.Visible;
                    checkBox2.IsChecked = true;

                    SetArea_Orderno_change.Style = (Style)this.FindResource("LabelStyleIsTrue");
                    SetArea_Orderno_set.Style = (Style)this.FindResource("LabelStyleIsFalse");

                    SetArea_Orderno_change.IsEnabled = true;
                    SetArea_Orderno_set.IsEnabled = false;
                }
                else
                {
                    R2.Visibility = Visibility.Collapsed;
                    checkBox2.IsChecked = false;
                    SetArea_Orderno_change.Style = (Style)this.FindResource("LabelStyleIsFalse");
                    SetArea_Orderno_set.Style = (Style)this.FindResource("LabelStyleIsTrue");

                    SetArea_Orderno_change.IsEnabled = false;
                    SetArea_Orderno_set.IsEnabled = true;
                }

                // Same steps for extra1_point with R3, checkBox3 and the Point labels.
                if (SetupSystem.setupSystem.setupsystem.extra1_point_opened)
                {
                    Canvas.SetLeft(R3, SetupSystem.setupSystem.setupsystem.extra1_point.x1 * width);
                    Canvas.SetTop(R3, SetupSystem.setupSystem.setupsystem.extra1_point.y1 * height);
                    R3.Width = (SetupSystem.setupSystem.setupsystem.extra1_point.x2 - SetupSystem.setupSystem.setupsystem.extra1_point.x1) * width; ;
                    R3.Height = (SetupSystem.setupSystem.setupsystem.extra1_point.y2 - SetupSystem.setupSystem.setupsystem.extra1_point.y1) * height; ;
                    R3.Visibility = Visibility.Visible;
                    checkBox3.IsChecked = true;

                    SetArea_Point_change.Style = (Style)this.FindResource("LabelStyleIsTrue");
                    SetArea_Point_set.Style = (Style)this.FindResource("LabelStyleIsFalse");

                    SetArea_Point_change.IsEnabled = true;
                    SetArea_Point_set.IsEnabled = false;
                }
                else
                {
                    R3.Visibility = Visibility.Collapsed;
                    checkBox3.IsChecked = false;
                    SetArea_Point_change.Style = (Style)this.FindResource("LabelStyleIsFalse");
                    SetArea_Point_set.Style = (Style)this.FindResource("LabelStyleIsTrue");

                    SetArea_Point_change.IsEnabled = false;
                    SetArea_Point_set.IsEnabled = true;
                }

                // Same steps for extra2_point with R4, checkBox4 and the Num labels.
                if (SetupSystem.setupSystem.setupsystem.extra2_point_opened)
                {
                    Canvas.SetLeft(R4, SetupSystem.setupSystem.setupsystem.extra2_point.x1 * width);
                    Canvas.SetTop(R4, SetupSystem.setupSystem.setupsystem.extra2_point.y1 * height);
                    R4.Width = (SetupSystem.setupSystem.setupsystem.extra2_point.x2 - SetupSystem.setupSystem.setupsystem.extra2_point.x1) * width; ;
                    R4.Height = (SetupSystem.setupSystem.setupsystem.extra2_point.y2 - SetupSystem.setupSystem.setupsystem.extra2_point.y1) * height; ;
                    R4.Visibility = Visibility.Visible;
                    checkBox4.IsChecked = true;

                    SetArea_Num_change.Style = (Style)this.FindResource("LabelStyleIsTrue");
                    SetArea_Num_set.Style = (Style)this.FindResource("LabelStyleIsFalse");

                    SetArea_Num_change.IsEnabled = true;
                    SetArea_Num_set.IsEnabled = false;
                }
                else
                {
                    R4.Visibility = Visibility.Collapsed;
                    checkBox4.IsChecked = false;
                    SetArea_Num_change.Style = (Style)this.FindResource("LabelStyleIsFalse");
                    SetArea_Num_set.Style = (Style)this.FindResource("LabelStyleIsTrue");

                    SetArea_Num_change.IsEnabled = false;
                    SetArea_Num_set.IsEnabled = true;
                }
            #endregion
        }

        /// <summary>
        /// Dims the label as press feedback; MouseUp and MouseLeave both restore it, so dragging
        /// off the label does not leave it dim.
        /// </summary>
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 0.5;
        }
        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 1;
            // The receiver tells the area and the action apart only by the label's name, for
            // example "SetArea_Money_set", so renaming a label in the XAML changes what is sent.
            sendsetup(102, label.Name);
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 1;
        }

        /// <summary>
        /// Shared by all four check boxes; it finds the sender by reference to pick the matching
        /// area.
        /// </summary>
        private void isEnableUseArea(object sender, RoutedEventArgs e)
        {
            if (sender == checkBox1)
            {
                // A missing point is created first, so the x1 check below can read it.
                if (SetupSystem.setupSystem.setupsystem.pay_money_point == null)
                {
                    SetupSystem.setupSystem.setupsystem.pay_money_point = new RecognizePoint();
                }
                // The opened flag changes only when x1 is above zero; otherwise the click leaves
                // the stored flag as it was.
                if (SetupSystem.setupSystem.setupsystem.pay_money_point.x1 > 0 )
                {
                    // IsChecked cannot be null here, because the check box is not three-state.
                    SetupSystem.setupSystem.setupsystem.pay_money_point_opened = checkBox1.IsChecked.Value;
                }
            }
            else if (sender == checkBox2)
            {
                if (SetupSystem.setupSystem.setupsystem.order_sn_point == null)
                {
                    SetupSystem.setupSystem.setupsystem.order_sn_point = new RecognizePoint();
                }
                if (SetupSystem.setupSystem.setupsystem.order_sn_point.x1 > 0)
                {
                    SetupSystem.setupSystem.setupsystem.order_sn_point_opened = checkBox2.IsChecked.Value;
                }
            }
            else if (sender == checkBox3)
            {
                if (SetupSystem.setupSystem.setupsystem.extra1_point == null)
                {
                    SetupSystem.setupSystem.setupsystem.extra1_point = new RecognizePoint();
                }
                if (SetupSystem.setupSystem.setupsystem.extra1_point.x1 > 0)
                {
                    SetupSystem.setupSystem.setupsystem.extra1_point_opened = checkBox3.IsChecked.Value;
                }
            }
            else if (sender == checkBox4)
            {
                if (SetupSystem.setupSystem.setupsystem.extra2_point == null)
                {
                    SetupSystem.setupSystem.setupsystem.extra2_point = new RecognizePoint();
                }
                if (SetupSystem.setupSystem.setupsystem.extra2_point.x1 > 0)
                {
                    SetupSystem.setupSystem.setupsystem.extra2_point_opened = checkBox4.IsChecked.Value;
                }
            }

            // Saves on every click, even when the flag was left unchanged, then redraws so the
            // rectangles and labels match the stored flags.
            SetupSystem.setupSystem.SetSystem(1);
            Page_Loaded();
        }
    }
}
