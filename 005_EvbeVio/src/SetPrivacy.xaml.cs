/*
 * Edits thirteen panel lock flags and a lock password in the shared setupSystem.setupsystem
 * object. The constructor copies each flag into its matching check box. The save label copies the
 * boxes back and calls SetSystem(1), while the password label stores the value GetMD5Str returns
 * for the typed password as lock_password. Both labels share one set of mouse handlers, which dim
 * on press and pick their action by comparing the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// SetPrivacy.xaml 的交互逻辑
    /// </summary>
    public partial class SetPrivacy : Page
    {
        public SetPrivacy()
        {
            InitializeComponent();

            // Check box n mirrors panel_lockn, for example checkBox5 shows panel_lock5, and the
            // same pairing must hold when saving.
            this.checkBox1.IsChecked = setupSystem.setupsystem.panel_lock1;
            this.checkBox2.IsChecked = setupSystem.setupsystem.panel_lock2;
            this.checkBox3.IsChecked = setupSystem.setupsystem.panel_lock3;
            this.checkBox4.IsChecked = setupSystem.setupsystem.panel_lock4;
            this.checkBox5.IsChecked = setupSystem.setupsystem.panel_lock5;
            this.checkBox6.IsChecked = setupSystem.setupsystem.panel_lock6;
            this.checkBox7.IsChecked = setupSystem.setupsystem.panel_lock7;
            this.checkBox8.IsChecked = setupSystem.setupsystem.panel_lock8;
            this.checkBox9.IsChecked = setupSystem.setupsystem.panel_lock9;
            this.checkBox10.IsChecked = setupSystem.setupsystem.panel_lock10;
            this.checkBox11.IsChecked = setupSystem.setupsystem.panel_lock11;
            this.checkBox12.IsChecked = setupSystem.setupsystem.panel_lock12;
            this.checkBox13.IsChecked = setupSystem.setupsystem.panel_lock13;

          
        }
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.5;
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;

            // Both labels use this handler, so comparing the sender picks the branch.
            if (sender == this.save)
            {
                setupSystem.setupsystem.panel_lock1 = this.checkBox1.IsChecked.Value;
                setupSystem.setupsystem.panel_lock2 = this.checkBox2.IsChecked.Value;
                setupSystem.setupsystem.panel_lock3 = this.checkBox3.IsChecked.Value;
                setupSystem.setupsystem.panel_lock4 = this.checkBox4.IsChecked.Value;
                setupSystem.setupsystem.panel_lock5 = this.checkBox5.IsChecked.Value;
                setupSystem.setupsystem.panel_lock6 = this.checkBox6.IsChecked.Value;
                setupSystem.setupsystem.panel_lock7 = this.checkBox7.IsChecked.Value;
                setupSystem.setupsystem.panel_lock8 = this.checkBox8.IsChecked.Value;
                setupSystem.setupsystem.panel_lock9 = this.checkBox9.IsChecked.Value;
                setupSystem.setupsystem.panel_lock10 = this.checkBox10.IsChecked.Value;
                setupSystem.setupsystem.panel_lock11 = this.checkBox11.IsChecked.Value;
                setupSystem.setupsystem.panel_lock12 = this.checkBox12.IsChecked.Value;
                setupSystem.setupsystem.panel_lock13 = this.checkBox13.IsChecked.Value;
                // Only this branch calls SetSystem(1), after all thirteen flags are set.
                setupSystem.SetSystem(1);
            }else if(sender == this.pwd_change)
            {
                // Only the GetMD5Str result of the typed password is kept in lock_password, and
                // this branch assigns it without calling SetSystem.
                setupSystem.setupsystem.lock_password = GlovalVariable.superclass.GetMD5Str(this.passwordBox.Password);
            }     
        }
        /// <summary>
        /// Restores opacity when the pointer leaves mid-press, since the mouse-up will then not
        /// reach the label.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }
    }
}
