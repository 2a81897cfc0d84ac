/*
 * A setup window whose Agreement button opens a UserContent window as a modal dialog owned by this
 * window.
 */
using System.Windows;

namespace SuperSetup
{
    /// <summary>
    /// Supersetup.xaml 的交互逻辑
    /// </summary>
    public partial class Supersetup : Window
    {
        public Supersetup()
        {
            InitializeComponent();
        }

        private void Agreement_Click(object sender, RoutedEventArgs e)
        {
            UserContent usercontent = new UserContent();
            usercontent.Owner = this;
            // ShowDialog blocks this handler, and input to this window, until the dialog closes.
            usercontent.ShowDialog();
        }
    }
}
