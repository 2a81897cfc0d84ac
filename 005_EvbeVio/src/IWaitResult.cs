/*
 * Contract of the cashier program's listener (net.pipe://localhost/payresult/waitresult) that
 * WaitResultClient sends payment results to.
 */
using System.ServiceModel;

namespace EvbeVio
{
    [ServiceContract]
    public interface IWaitResult
    {
        [OperationContract]
        void SetPayResult(string result);
    }
}
