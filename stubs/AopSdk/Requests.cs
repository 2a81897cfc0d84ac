// Stand-in for the Alipay open-platform .NET SDK (namespace Aop.Api.Request), which no package registry
// serves. The trade requests the cashier program sends; each carries its business parameters as JSON.
namespace Aop.Api.Request
{
    using Aop.Api.Response;

    public class AlipayTradePrecreateRequest : IAopRequest<AlipayTradePrecreateResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName() { return "alipay.trade.precreate"; }
    }

    public class AlipayTradePayRequest : IAopRequest<AlipayTradePayResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName() { return "alipay.trade.pay"; }
    }

    public class AlipayTradeQueryRequest : IAopRequest<AlipayTradeQueryResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName() { return "alipay.trade.query"; }
    }

    public class AlipayTradeCancelRequest : IAopRequest<AlipayTradeCancelResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName() { return "alipay.trade.cancel"; }
    }

    public class AlipayTradeRefundRequest : IAopRequest<AlipayTradeRefundResponse>
    {
        public string BizContent { get; set; }

        public string GetApiName() { return "alipay.trade.refund"; }
    }
}
