/*
 * The cashier program's entry: App.xaml opens the Login window, whose constructor signs in from the
 * stored licence (or shows activation), opens the main window evbevio and closes itself.
 */
using System.Windows;

namespace EvbeVio
{
    public partial class App : Application
    {
    }
}
