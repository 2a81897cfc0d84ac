/*
 * The settings window's "buy" page (menu 3). Nothing is known of its content, so its constructor
 * only loads its XAML layout.
 */
using System.Windows.Controls;

namespace EvbeVio
{
    public partial class SetBuyEvbeVio : Page
    {
        public SetBuyEvbeVio()
        {
            InitializeComponent();
        }
    }
}
