/*
 * The member signed in for the current sale (set by Service1.MemberLogin / SendVipMobileCode,
 * cleared by MemberLogout); refund and recharge records take the member fields from here.
 */
namespace EvbeVio
{
    public static class BuyVipInfo
    {
        public static string VIP_Card;
        public static string VIP_Name;
        public static string VIP_Mobile;
    }
}
