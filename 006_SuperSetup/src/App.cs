/*
 * On startup the app kills one earlier-started copy of its own process, then asks the user whether
 * to close any running EvbeVio processes before normal startup continues; dispatcher exceptions
 * are marked handled.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace SuperSetup
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // A copy matches when it started at the same time as this one or earlier: one
                // started 5000 ms before gives -5000, which is <= 0, so the older copy is killed
                // and this newer one keeps running.
                if ((process.Id != current.Id) && ((process.StartTime - current.StartTime).TotalMilliseconds <= 0.0))
                {
                    process.Kill();
                    // Only the first such copy is killed.
                    break;
                }
            }
            KillExecute("EvbeVio");
            base.OnStartup(e);
        }

        void KillExecute(string name)
        {
            //EvbeVio.exe
            Process[] processes = System.Diagnostics.Process.GetProcessesByName(name);
            if (processes != null && processes.Length != 0)
            {
                // Answering No leaves EvbeVio running and setup continues.
                if (System.Windows.MessageBox.Show("检测超级支付正在运行中，是否关闭?", "请关闭超级支付", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    foreach (Process item in processes)
                    {
                        item.Kill();
                    }
                }    
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps WPF from shutting the app down; the error is
            // dropped without logging.
            e.Handled = true;
        }

        public App()
        {
            System.AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }
    }
}
