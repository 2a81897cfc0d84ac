/*
 * A help page whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvbeVio
{
    /// <summary>
    /// SetHelp.xaml 的交互逻辑
    /// </summary>
    public partial class SetHelp : Page
    {
        public SetHelp()
        {
            InitializeComponent();
        }
    }
}
