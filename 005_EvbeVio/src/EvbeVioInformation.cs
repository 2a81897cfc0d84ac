/*
 * Gathers the six printer settings, the shop's code, name, address and phone, the cashier and the
 * running program's path into one object. The field initializers run each time an instance is
 * built, so an instance holds whatever the shared setup and license fields held at that moment.
 * Assigning new values to those shared fields later does not change the fields of an instance that
 * already exists.
 */
namespace EvbeVio
{
    using System.Runtime.CompilerServices;

    public class EvbeVioInformation
    {
        public SuperClass.SetupSystem.Printers print1 = SuperClass.SetupSystem.setupSystem.setupsystem.printer1;
        public SuperClass.SetupSystem.Printers print2 = SuperClass.SetupSystem.setupSystem.setupsystem.printer2;
        public SuperClass.SetupSystem.Printers print3 = SuperClass.SetupSystem.setupSystem.setupsystem.printer3;
        public SuperClass.SetupSystem.Printers print4 = SuperClass.SetupSystem.setupSystem.setupsystem.printer4;
        public SuperClass.SetupSystem.Printers print5 = SuperClass.SetupSystem.setupSystem.setupsystem.printer5;
        public SuperClass.SetupSystem.Printers print6 = SuperClass.SetupSystem.setupSystem.setupsystem.printer6;
        public string store = SuperClass.staticVariable.license.store;
        public string cashier = SuperClass.staticVariable.license.cashier;
        /// <summary>
        /// Assembly.Location is the full path of the entry executable, file name included, not just
        /// its folder.
        /// </summary>
        public string evbeviodir = System.Reflection.Assembly.GetEntryAssembly().Location;
        public string storename = SuperClass.staticVariable.license.store_name;
        public string storeaddress = SuperClass.staticVariable.license.store_address;
        public string storetel = SuperClass.staticVariable.license.store_tel;
    }
}
