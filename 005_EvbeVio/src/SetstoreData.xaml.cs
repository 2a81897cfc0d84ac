/*
 * Runs the settings window, where two frames take turns showing setup pages that slide in over the
 * payment-icon grid. Window_Loaded marks menu_0 and the icon grid as current; a click on a menu
 * item or icon builds a page, ShowInFreeFrame loads it into whichever frame is hidden, and a
 * storyboard slides it in. The completion handlers then fix the final Canvas.Left values and
 * rotate PagePanel, NextPanel and PrvePanel. The menucick flag blocks further menu clicks until a
 * slide ends. Setup pages report back through SetupEvent, which may open one area-picking window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EvbeVio
{
    public partial class SetstoreData
    {
        private CutAreaMoney cutarea;
        /// <summary>
        /// The panel on screen now; every slide starts from it, so it must be set before any menu
        /// or icon click.
        /// </summary>
        private UIElement PagePanel;
        private UIElement NextPanel;
        /// <summary>
        /// The panel shown before PagePanel, and the one BackPage slides back into view.
        /// </summary>
        private UIElement PrvePanel;
        private SetUpdate setupdate;
        private SetSystem setsystem;
        private SetBuyEvbeVio setbuyevbevio;
        private SetHelp sethelp;
        private SetPrint setprint;
        private SetDatabase setdatabase;
        private SetPrivacy setprivacy;
        private SetAlipay setalipay;
        private SetWeixin setweixin;
        private Grid menu;
        /// <summary>
        /// Set while a menu slide runs and cleared by either completion handler, so a second menu
        /// click can't start an overlapping slide.
        /// </summary>
        private bool menucick;

        public SetstoreData()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            menu = menu_0;
            PagePanel = set_account_Page;
            SettingsPayStye();
        }

        /// <summary>
        /// Clears every icon first, then marks only those whose flag is set in the shared settings,
        /// so a flag turned off since the last pass is shown off too. The number comes from the
        /// name: "account_10".Substring(8) gives 10.
        /// </summary>
        private void SettingsPayStye()
        {
            foreach (object child in pay_style.Children)
            {
                SetAccount_Icon icon = child as SetAccount_Icon;
                if (icon != null)
                {
                    icon.PathName = Convert.ToInt32(icon.Name.Substring(8));
                    icon.IsSetButton = false;
                }
            }
            var setup = SuperClass.SetupSystem.setupSystem.setupsystem;
            if (setup.use_aliapy)
            {
                account_0.IsSetButton = true;
            }
            if (setup.use_weixin)
            {
                account_1.IsSetButton = true;
            }
            if (setup.use_pos)
            {
                account_2.IsSetButton = true;
            }
            if (setup.use_zhongan)
            {
                account_3.IsSetButton = true;
            }
            if (setup.use_applepay)
            {
                account_4.IsSetButton = true;
            }
            if (setup.use_member)
            {
                account_5.IsSetButton = true;
            }
            if (setup.use_jdqianbao)
            {
                account_6.IsSetButton = true;
            }
            if (setup.use_baiduqianbao)
            {
                account_7.IsSetButton = true;
            }
            if (setup.use_yiqianbao)
            {
                account_8.IsSetButton = true;
            }
            if (setup.use_dazhongdianping)
            {
                account_9.IsSetButton = true;
            }
            if (setup.use_ele)
            {
                account_10.IsSetButton = true;
            }
            if (setup.use_jdbaitiao)
            {
                account_11.IsSetButton = true;
            }
        }

        /// <summary>
        /// Any index outside 0 to 11 returns null.
        /// </summary>
        private string GetaccountName(int index)
        {
            switch (index)
            {
                case 0:
                    return "use_aliapy";
                case 1:
                    return "use_weixin";
                case 2:
                    return "use_pos";
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    return "use_weixin";
                default:
                    return null;
            }
        }

        private void close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void bj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void cutarea_Closed(object sender, EventArgs e)
        {
            cutarea = null;
        }

        /// <summary>
        /// Leaves the current menu item's highlight in place and turns any other item white once
        /// the pointer leaves it.
        /// </summary>
        private void Menu_MouseLeave(object sender, MouseEventArgs e)
        {
            if (menu != (Grid)sender || menu == null)
            {
                ((Grid)sender).Background = Brushes.White;
            }
        }

        /// <summary>
        /// Casts every child of content to Grid, so content must hold only menu grids.
        /// </summary>
        private void Menu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            foreach (UIElement item in content.Children)
            {
                if (item != sender)
                {
                    ((Grid)item).Background = Brushes.White;
                }
            }
            ((Grid)sender).Background = new SolidColorBrush(Color.FromRgb(223, 223, 223));
        }

        /// <summary>
        /// Takes the item number from the name, e.g. "menu_3".Substring(5) gives 3. Clicking the
        /// current item, or clicking while a slide runs, does nothing.
        /// </summary>
        private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (menu != (Grid)sender && !menucick)
            {
                menucick = true;
                MenuEvent(Convert.ToInt32(((Grid)sender).Name.Substring(5)));
                menu = (Grid)sender;
            }
        }

        private void Account_MouseLeave(object sender, MouseEventArgs e)
        {
            ((SetAccount_Icon)sender).Opacity = 1d;
        }

        private void Account_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((SetAccount_Icon)sender).Opacity = 0.5;
        }

        /// <summary>
        /// Restores the opacity that Account_MouseDown dimmed, then opens the setup page for the
        /// icon's number.
        /// </summary>
        private void Account_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((SetAccount_Icon)sender).Opacity = 1d;
            AccountEvent(Convert.ToInt32(((SetAccount_Icon)sender).Name.Substring(8)));
        }

        /// <summary>
        /// The frame sitting at Canvas.Left 0 is the one on screen, so the page goes into the other
        /// frame. If frame has no Left set, GetLeft returns NaN, the test fails and frame is used.
        /// </summary>
        private void ShowInFreeFrame(object page)
        {
            if (Canvas.GetLeft(frame) == 0d)
            {
                frame2.Navigate(page);
                NextPanel = frame2;
            }
            else
            {
                frame.Navigate(page);
                NextPanel = frame;
            }
        }

        /// <summary>
        /// FillBehavior.Stop drops the animated values when the storyboard ends, so
        /// Closepanel_Completed must set the final positions itself.
        /// </summary>
        private void SlideToNextPanel()
        {
            PublicEvevt.AESB = new Storyboard();
            PublicEvevt.AnimationEvent(PagePanel, -100d, -489d, 300d, "Canvas.Left");
            PublicEvevt.AnimationEvent(NextPanel, 389d, 0d, 300d, "Canvas.Left");
            PublicEvevt.AESB.Completed += new EventHandler(Closepanel_Completed);
            PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
            PublicEvevt.AESB.Begin();
        }

        /// <summary>
        /// Index 0 goes back to the icon grid without building a page. Indices 1 to 7 each build a
        /// new page and slide it in; any other index still runs the slide with NextPanel unchanged.
        /// </summary>
        internal void MenuEvent(int index)
        {
            // Removes the latest back-journal entry from each frame, so pages already left behind
            // aren't kept in the frames' history.
            if (frame != null)
            {
                frame.RemoveBackEntry();
            }
            if (frame2 != null)
            {
                frame2.RemoveBackEntry();
            }
            switch (index)
            {
                case 0:
                    PrvePanel = set_account_Page;
                    BackPage();
                    return;
                case 1:
                    setupdate = new SetUpdate();
                    setupdate.sendsetup = new SetUpdate.SendSetup(SetupEvent);
                    ShowInFreeFrame(setupdate);
                    break;
                case 2:
                    setsystem = new SetSystem();
                    setsystem.sendsetup = new SetSystem.SendSetup(SetupEvent);
                    ShowInFreeFrame(setsystem);
                    break;
                case 3:
                    setbuyevbevio = new SetBuyEvbeVio();
                    ShowInFreeFrame(setbuyevbevio);
                    break;
                case 4:
                    sethelp = new SetHelp();
                    ShowInFreeFrame(sethelp);
                    break;
                case 5:
                    setprint = new SetPrint();
                    ShowInFreeFrame(setprint);
                    break;
                case 6:
                    setdatabase = new SetDatabase();
                    ShowInFreeFrame(setdatabase);
                    break;
                case 7:
                    setprivacy = new SetPrivacy();
                    ShowInFreeFrame(setprivacy);
                    break;
            }
            SlideToNextPanel();
        }

        /// <summary>
        /// Only icons 0 and 1 have setup pages; every other index returns before any slide. This
        /// path sets menucick only when it starts a slide, and does nothing while one runs.
        /// </summary>
        private void AccountEvent(int index)
        {
            if (menucick)
            {
                return;
            }
            if (frame != null)
            {
                frame.RemoveBackEntry();
            }
            if (frame2 != null)
            {
                frame2.RemoveBackEntry();
            }
            switch (index)
            {
                case 0:
                    setalipay = new SetAlipay();
                    ShowInFreeFrame(setalipay);
                    break;
                case 1:
                    setweixin = new SetWeixin();
                    ShowInFreeFrame(setweixin);
                    break;
                default:
                    return;
            }
            menucick = true;
            SlideToNextPanel();
        }

        /// <summary>
        /// Pins the new page at 0 and the old one off screen at -489, then shifts the roles: the
        /// old page becomes PrvePanel and the new one PagePanel.
        /// </summary>
        private void Closepanel_Completed(object sender, EventArgs e)
        {
            Canvas.SetLeft(NextPanel, 0d);
            Canvas.SetLeft(PagePanel, -489d);
            PublicEvevt.AESB.Children.Clear();
            PrvePanel = PagePanel;
            PagePanel = NextPanel;
            menucick = false;
        }

        /// <summary>
        /// Puts the page being left at 489 and the previous page at 0, then makes the previous page
        /// current again.
        /// </summary>
        private void back_Completed(object sender, EventArgs e)
        {
            Canvas.SetLeft(PagePanel, 489d);
            Canvas.SetLeft(PrvePanel, 0d);
            PublicEvevt.AESB.Children.Clear();
            PagePanel = PrvePanel;
            menucick = false;
        }

        /// <summary>
        /// Only code 102 is handled. The message picks the mode passed to CutAreaMoney: money 1,
        /// order number 2, point 3, num 4. An area window that is still open is reused rather than
        /// replaced.
        /// </summary>
        public void SetupEvent(int code, string message = "")
        {
            if (code == 102)
            {
                if (message == "SetArea_Money_change" || message == "SetArea_Money_set")
                {
                    if (cutarea == null)
                    {
                        cutarea = new CutAreaMoney(1);
                    }
                }
                else if (message == "SetArea_Orderno_change" || message == "SetArea_Orderno_set")
                {
                    if (cutarea == null)
                    {
                        cutarea = new CutAreaMoney(2);
                    }
                }
                else if (message == "SetArea_Point_change" || message == "SetArea_Point_set")
                {
                    if (cutarea == null)
                    {
                        cutarea = new CutAreaMoney(3);
                    }
                }
                else if (message == "SetArea_Num_change" || message == "SetArea_Num_set")
                {
                    if (cutarea == null)
                    {
                        cutarea = new CutAreaMoney(4);
                    }
                }
                cutarea.Owner = setup_windows;
                // Clearing the field on close makes the next request build a new window.
                cutarea.Closed += new EventHandler(cutarea_Closed);
                cutarea.Show();
            }
        }

        /// <summary>
        /// Refreshes the icon marks as well, so flags changed on a setup page show once the grid
        /// comes back.
        /// </summary>
        internal void BackPage()
        {
            PublicEvevt.AESB = new Storyboard();
            PublicEvevt.AnimationEvent(PrvePanel, -289d, 0d, 300d, "Canvas.Left");
            PublicEvevt.AnimationEvent(PagePanel, 200d, 489d, 300d, "Canvas.Left");
            PublicEvevt.AESB.Completed += new EventHandler(back_Completed);
            PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
            PublicEvevt.AESB.Begin();
            SettingsPayStye();
        }
    }
}
