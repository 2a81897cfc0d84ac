/*
 * Shows the connection settings from the shared setupSystem.setupsystem object in five text boxes.
 * When the save label is released, it copies the boxes back into that object and calls
 * SetSystem(1).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SuperClass.SetupSystem;
namespace EvbeVio
{
    /// <summary>
    /// SetDatabase.xaml 的交互逻辑
    /// </summary>
    public partial class SetDatabase : Page
    {
        public SetDatabase()
        {
            InitializeComponent();
            // The fields are read only once, when the page is built, so later changes to the
            // shared object do not appear until a new page is created.
            this.textBox1.Text = setupSystem.setupsystem.ip;
            this.textBox2.Text = setupSystem.setupsystem.database;
            this.textBox3.Text = setupSystem.setupsystem.database_username;
            this.textBox4.Text = setupSystem.setupsystem.database_password;
            this.textBox5.Text = setupSystem.setupsystem.Chartset;
        }
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.5;
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            if (sender == this.save)
            {
                // All five fields are assigned before SetSystem(1) runs, so it sees the complete
                // new connection set.
                setupSystem.setupsystem.ip = this.textBox1.Text;
                setupSystem.setupsystem.database = this.textBox2.Text;
                setupSystem.setupsystem.database_username = this.textBox3.Text;
                setupSystem.setupsystem.database_password = this.textBox4.Text;
                setupSystem.setupsystem.Chartset = this.textBox5.Text;
                setupSystem.SetSystem(1);
            }
        }
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }
    }
}
