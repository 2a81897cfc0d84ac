/*
 * Lets staff choose an installed printer and a copy count for six print slots held in
 * setupSystem.setupsystem. On load, every printer combo is filled with the installed printer
 * names, and each existing slot is shown by looking up its saved name and count; null slots are
 * created empty instead. Releasing the save label rebuilds all six slots from the combos' text and
 * calls SetSystem(1). The label acts as a button by dimming on press and restoring on release or
 * leave.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// SetPrint.xaml 的交互逻辑
    /// </summary>
    public partial class SetPrint : Page
    {
        public SetPrint()
        {
            InitializeComponent();
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // All six combos get the same names in the same order, so a saved name sits at the
            // same position in every combo.
            foreach (string sPrint in PrinterSettings.InstalledPrinters)//获取所有打印机名称
            {
                PrinterComboBox1.Items.Add(sPrint );
                PrinterComboBox2.Items.Add(sPrint);
                PrinterComboBox3.Items.Add(sPrint);
                PrinterComboBox4.Items.Add(sPrint);
                PrinterComboBox5.Items.Add(sPrint);
                PrinterComboBox6.Items.Add(sPrint);
            }
            // With no printers installed, the slots are neither created nor shown. A null slot
            // gets a new Printers and its combos stay unselected. A saved name that is no longer
            // installed gives IndexOf -1, which leaves that combo with no selection.
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                if (setupSystem.setupsystem.printer1 == null)
                {
                    setupSystem.setupsystem.printer1 = new Printers();
                }
                else
                {
                    PrinterComboBox1.SelectedIndex = PrinterComboBox1.Items.IndexOf(setupSystem.setupsystem.printer1.printName);
                    // The parsed count is used directly as the index because the count combo lists
                    // 0 to 5 in order, so amount "3" selects index 3, whose content is 3.
                    PrinterComboBox1_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer1.amount);
                }
                if (setupSystem.setupsystem.printer2 == null)
                {
                    setupSystem.setupsystem.printer2 = new Printers();
                }
                else
                {
                    PrinterComboBox2.SelectedIndex = PrinterComboBox2.Items.IndexOf(setupSystem.setupsystem.printer2.printName);
                    PrinterComboBox2_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer2.amount);
                }
                if (setupSystem.setupsystem.printer3 == null)
                {
                    setupSystem.setupsystem.printer3 = new Printers();
                }
                else
                {
                    PrinterComboBox3.SelectedIndex = PrinterComboBox3.Items.IndexOf(setupSystem.setupsystem.printer3.printName);
                    PrinterComboBox3_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer3.amount);
                }
                if (setupSystem.setupsystem.printer4 == null)
                {
                    setupSystem.setupsystem.printer4 = new Printers();
                }
                else
                {
                    PrinterComboBox4.SelectedIndex = PrinterComboBox4.Items.IndexOf(setupSystem.setupsystem.printer4.printName);
                    PrinterComboBox4_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer4.amount);
                }
                if (setupSystem.setupsystem.printer5 == null)
                {
                    setupSystem.setupsystem.printer5 = new Printers();
                }
                else
                {
                    PrinterComboBox5.SelectedIndex = PrinterComboBox5.Items.IndexOf(setupSystem.setupsystem.printer5.printName);
                    PrinterComboBox5_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer5.amount);
                }
                if (setupSystem.setupsystem.printer6 == null)
                {
                    setupSystem.setupsystem.printer6 = new Printers();
                }
                else
                {
                    PrinterComboBox6.SelectedIndex = PrinterComboBox6.Items.IndexOf(setupSystem.setupsystem.printer6.printName);
                    PrinterComboBox6_num.SelectedIndex = ParseAmount(setupSystem.setupsystem.printer6.amount);
                }
            }
        }
        /// <summary>
        /// Returns 0 for null or non-numeric text, so "2" gives 2 and "abc" gives 0, which selects
        /// the 0 entry.
        /// </summary>
        private static int ParseAmount(string amount)
        {
            int n;
            return int.TryParse(amount, out n) ? n : 0;
        }
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 0.5;
        }

        /// <summary>
        /// This handler only runs when the button is released over the label, so moving off while
        /// pressed saves nothing.
        /// </summary>
        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            SevePrinters();
        }
        /// <summary>
        /// Restores full opacity when the pointer leaves mid-press, since no mouse-up will reach
        /// this label then.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Label)sender).Opacity = 1;
        }
        private void SevePrinters()
        {
            // Each slot gets a fresh Printers object rather than an edited one. The combo text is
            // stored, so a count such as "2" stays a string that ParseAmount reads back on the
            // next load.
            Printers p = new Printers();
            p.printName = PrinterComboBox1.Text;
            p.amount = PrinterComboBox1_num.Text;
            setupSystem.setupsystem.printer1 = p;

            p = new Printers();
            p.printName = PrinterComboBox2.Text;
            p.amount = PrinterComboBox2_num.Text;
            setupSystem.setupsystem.printer2 = p;

            p = new Printers();
            p.printName = PrinterComboBox3.Text;
            p.amount = PrinterComboBox3_num.Text;
            setupSystem.setupsystem.printer3 = p;

            p = new Printers();
            p.printName = PrinterComboBox4.Text;
            p.amount = PrinterComboBox4_num.Text;
            setupSystem.setupsystem.printer4 = p;

            p = new Printers();
            p.printName = PrinterComboBox5.Text;
            p.amount = PrinterComboBox5_num.Text;
            setupSystem.setupsystem.printer5 = p;

            p = new Printers();
            p.printName = PrinterComboBox6.Text;
            p.amount = PrinterComboBox6_num.Text;
            setupSystem.setupsystem.printer6 = p;

            // SetSystem(1) runs once, after all six slots are assigned.
            setupSystem.SetSystem(1);
        }
    }
}
