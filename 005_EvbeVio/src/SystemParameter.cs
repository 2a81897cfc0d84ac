/*
 * setWeixin saves with setupSystem.setupsystem.SetSystem(SystemParameter.use_all) where SetAlipay
 * calls setupSystem.SetSystem(1); use_all is that whole save. The enum sits in EvbeVio because
 * SetReCharge's "using SystemParameter.Company;" makes SystemParameter a global namespace too.
 * SuperClass.Cashier (setWeixin) and SystemParameter.Company (SetReCharge) are only imported.
 */
using SuperClass.SetupSystem;

namespace EvbeVio
{
    public enum SystemParameter
    {
        use_all
    }

    public static class SystemParameterExtensions
    {
        public static void SetSystem(this ConfigParameters config, SystemParameter parameter)
        {
            setupSystem.SetSystem(1);
        }
    }
}

namespace SuperClass.Cashier
{
}

namespace SystemParameter.Company
{
}
