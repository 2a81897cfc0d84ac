// Stand-in for the Alipay open-platform .NET SDK (namespace Aop.Api.Response), which no package registry
// serves. The replies to the trade requests, read from the reply's JSON; only the fields the cashier
// program reads are named (the rest stays in Body).
using Newtonsoft.Json;

namespace Aop.Api.Response
{
    public class AlipayTradePrecreateResponse : AopResponse { }

    public class AlipayTradePayResponse : AopResponse { }

    public class AlipayTradeQueryResponse : AopResponse
    {
        [JsonProperty("trade_status")]
        public string TradeStatus { get; set; }

        [JsonProperty("buyer_logon_id")]
        public string BuyerLogonId { get; set; }
    }

    public class AlipayTradeCancelResponse : AopResponse
    {
        [JsonProperty("action")]
        public string Action { get; set; }
    }

    public class AlipayTradeRefundResponse : AopResponse
    {
        [JsonProperty("send_back_fee")]
        public string SendBackFee { get; set; }
    }
}
