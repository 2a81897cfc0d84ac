/*
 * Service contract of Service1: the operations the shop's cashier program calls on EvbeVio
 * through myserviceHost.
 */
using System.ServiceModel;

namespace EvbeVio
{
    /// <summary>
    /// Only the members marked OperationContract below are exposed to callers of the host. A method
    /// added here without that attribute stays invisible to the cashier program.
    /// </summary>
    [ServiceContract]
    public interface IService
    {
        [OperationContract]
        string OpenSimplePay(string order_sn, decimal money = 0, decimal point = 0, double num = 0);

        [OperationContract]
        string ClearEvbeVio();

        [OperationContract]
        string OpenEvbeVio(string order_sn);

        /// <summary>
        /// money, point and num have the same types as BuyMoney's total_money, total_point and num:
        /// decimal, decimal and double.
        /// </summary>
        [OperationContract]
        string SendTotalMoney(decimal money, decimal point, double num);

        [OperationContract]
        string OutOrder(string recData);

        [OperationContract]
        string MemberLogin(string recData);

        [OperationContract]
        string MemberLogout(string recData);

        [OperationContract]
        string MemberRecharge(string recData);

        [OperationContract]
        string GetMemberMoney(string recData);

        [OperationContract]
        string SendVipMobileCode(string recData);

        [OperationContract]
        string ModifyStoreCredit(string recData);

        [OperationContract]
        string MemberCredit(string recData);

        [OperationContract]
        string GetGoodsBarcodeInfo(string recData);

        /// <summary>
        /// OpenReport, OpenMember and RefundOrder answer with a plain bool, while every other
        /// operation here returns a string.
        /// </summary>
        [OperationContract]
        bool OpenReport();

        [OperationContract]
        bool OpenMember();

        [OperationContract]
        string InitService();

        [OperationContract]
        bool RefundOrder(string order_sn);
    }
}
