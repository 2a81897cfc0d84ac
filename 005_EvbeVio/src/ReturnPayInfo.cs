/*
 * A refund request posted to the shop server (alipay/refund_services, weixin/refund_services) and
 * the look-up of the record to refund (transactions/get_transaction_records).
 */
namespace EvbeVio
{
    public class ReturnPayInfo
    {
        public string order_sn;
        public decimal refund_amount;
        public int pay_type;
        public decimal refund_fee;
        public decimal total_fee;
        public string out_trade_no;
        public string transaction_id;
        public string t_key;
        public string action;
    }
}
