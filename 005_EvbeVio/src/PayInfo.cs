/*
 * Small request bodies of the payment pages. PayInfo and PayInfo_zhongan are serialized with
 * JsonConvert and posted to the platform servers; the two *Request classes only hold the fixed-width
 * fields that Unionpay and Yi_Qian_Bao join into the string passed to the device DLL.
 */
namespace EvbeVio
{
    /// <summary>
    /// 支付请求信息 (StorePoint creates it with default(PayInfo))
    /// </summary>
    public struct PayInfo
    {
        public decimal money;
        public string order_sn;
        public string out_trade_no;
        public string auth_code;
        public string action;
        public string t_key;
    }

    /// <summary>
    /// 众安千单请求信息
    /// </summary>
    public class PayInfo_zhongan
    {
        public string partnerOrderId;
        public string orderName;
        public string partnerMerId;
        public string partnerMerName;
        public string partnerSubMerId;
        public string partnerSubMerName;
        public decimal orderAmt;
        public decimal payAmt;
        public string store;
        public string sales_name;
        public int pay_style;
        public string action;
        public string t_key;
    }

    /// <summary>
    /// 新国都银联POS请求字段
    /// </summary>
    public class UnionPosRequest_xgd
    {
        public string OperationNo;
        public string TransAmount;
        public string Cashier;
        public string TransactionNo;
        public string ReferenceNo;
        public string CasherNo;
    }

    /// <summary>
    /// 平安壹钱包请求字段
    /// </summary>
    public class YiqianbaoRequest
    {
        public string PlatNo;
        public string CashRegNo;
        public string CasherNo;
        public string StoreNo;
        public string CashTraceNo;
        public string CardType;
        public string TransType;
        public string TransAmount;
        public string OriginAmount;
        public string BusinessDay;
        public string OriginDate;
        public string OriginReference;
        public string OriginTraceNo;
        public string NeedPrint;
        public string Trk2;
        public string Password;
        public string Reserved1;
        public string Reserved2;
        public string Reserved3;
        public string Reserved4;
        public string Reserved5;
        public string lrc;
    }
}
