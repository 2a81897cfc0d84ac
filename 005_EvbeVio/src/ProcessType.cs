/*
 * Process numbers for the member sync calls in MemberList.xaml.cs. The number is sent as the
 * POSTInterface process and picks the T_Key entry (0-16) for the t_key.
 */
namespace EvbeVio
{
    public enum ProcessType
    {
        basic = 0,
        light = 1
    }
}
