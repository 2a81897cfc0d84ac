/*
 * Member menu item 1 "activate a member": hands the cashier to the member window's own activation
 * step (card number box vip_10_panel -> regist_24 -> reg/get_user), the same place its "激活"
 * choice (regist_2) leads to, and closes itself.
 */
using System.Windows;

namespace EvbeVio
{
    public partial class Activate_member : Window
    {
        public Activate_member()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Member member = Member.Instance;
            member.registes_panel.Visibility = Visibility.Visible;
            member.vip_1_panel.Visibility = Visibility.Collapsed;
            member.vip_10_panel.Visibility = Visibility.Visible;
            member.amp_24.Focus();
            this.Close();
        }
    }
}
