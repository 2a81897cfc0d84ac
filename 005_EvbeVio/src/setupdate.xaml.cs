/*
 * Shows the installed version, read from the file version of EvbeVio.exe in the startup folder,
 * and the newer version held in shared settings. Releasing the update label runs
 * evbeVio.AutoUpdate on a background thread, but only when no update thread has been stored yet.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvbeVio
{
    /// <summary>
    /// setupdate.xaml 的交互逻辑
    /// </summary>
    public partial class SetUpdate : Page
    {
        public SendSetup sendsetup;
        public delegate void SendSetup(int code, string message = "");

        public SetUpdate()
        {
            InitializeComponent();
            // Any failure to read the file version, such as a missing executable, falls back to a
            // fixed "not detected" text.
            try
            {
                soft_version.Text = "当前版本号：" + FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath + "\\EvbeVio.exe").FileVersion;
            }
            catch
            {
                soft_version.Text = "当前版本号：未检测出版本号";
            }
            // A null or empty soft_version is shown as already being the latest version.
            new_version.Text = SuperClass.SetupSystem.setupSystem.setupsystem.soft_version == null || SuperClass.SetupSystem.setupSystem.setupsystem.soft_version == "" ? "现有新版本：当前已是最新版本" : "现有新版本：" + SuperClass.SetupSystem.setupSystem.setupsystem.soft_version;
            update_desc.Text = "暂无说明。";
        }
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 0.5;
        }
        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 1;
            // The stored thread makes repeat clicks do nothing; this page never resets it to null.
            if (GlovalVariable.evbeVio.threadUpdate == null)
            {
                GlovalVariable.evbeVio.threadUpdate = new Thread(new ThreadStart(GlovalVariable.evbeVio.AutoUpdate));
                // A background thread does not keep the process alive once the foreground threads
                // end.
                GlovalVariable.evbeVio.threadUpdate.IsBackground = true;
                GlovalVariable.evbeVio.threadUpdate.Start();
            }
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            Label label = ((Label)sender);
            label.Opacity = 1;
        }

    }
}
