/*
 * Process-wide state shared by the windows and pages of the cashier program. superclass, BuyPay and
 * paycodepanel are read before anything assigns them, so they start filled; paycodepanel (the
 * customer's QR window) is created on first use, on the UI thread that first reads it.
 */
using System;
using SuperClass;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    public static class GlovalVariable
    {
        public static superClass superclass = new superClass();
        /// <summary>
        /// The windows are held as object, so that the members that need no window load where WPF is absent.
        /// </summary>
        static object _evbeVio, _paycodepanel, _setsystem;
        public static evbevio evbeVio { get { return (evbevio)_evbeVio; } set { _evbeVio = value; } }
        public static UserInfo userinfo;
        public static bool LoginStatus;
        /// <summary>
        /// True while an order handed over by the external cashier program is being paid.
        /// </summary>
        public static bool softvison;
        public static BuyMoney BuyPay = new BuyMoney();
        public static PayCodePanel paycodepanel
        {
            get { return (PayCodePanel)(_paycodepanel ?? (_paycodepanel = new PayCodePanel())); }
        }
        /// <summary>
        /// Set by the pages' 90-second countdown; the pay loops stop and cancel when it is true.
        /// </summary>
        public static bool overtime;
        /// <summary>
        /// T_Key index and Process number of the shop server (Store_Website).
        /// </summary>
        public static int process = 1;
        public static object _userlevel;
        /// <summary>
        /// Card number of the member of the current order (BuyVipInfo.VIP_Card); null when there is none.
        /// </summary>
        public static string vip_card { get { return BuyVipInfo.VIP_Card; } set { BuyVipInfo.VIP_Card = value; } }
        /// <summary>
        /// The platform collects the payments (licence money_collection non-zero): pay and refund through the platform server.
        /// </summary>
        public static bool Alipay_services { get { return staticVariable.license.money_collection != 0; } }
        public static bool Wxpay_services { get { return staticVariable.license.money_collection != 0; } }
        public static SetSystem setsystem { get { return (SetSystem)_setsystem; } set { _setsystem = value; } }
        public static Random random = new Random();
    }
}
