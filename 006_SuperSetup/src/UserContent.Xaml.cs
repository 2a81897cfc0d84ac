/*
 * Window whose close control dims to half opacity while pressed and restores on leave or release;
 * releasing it closes the window, and a left press on dr drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace SuperSetup
{
    /// <summary>
    /// UserContent.xaml 的交互逻辑
    /// </summary>
    public partial class UserContent : Window
    {
        public UserContent()
        {
            InitializeComponent();
        }

        private void Close_MouseLeave(object sender, MouseEventArgs e)
        {
            this.closeAuto.Opacity = 1;
        }

        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.closeAuto.Opacity = 0.5;
        }

        private void Close_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.closeAuto.Opacity = 1;
            // Closing happens on release rather than press, so the dimmed state is visible first.
            this.Close();
        }

        private void dr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so it is called from the left-button-down
            // handler.
            this.DragMove();
        }
    }
}
