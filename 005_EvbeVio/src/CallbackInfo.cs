/*
 * A pay server's answer to a payment (read from the *_response JSON objects) and the data a receipt
 * prints: PrintPay picks the receipt layout by type ("alipay_se", "weixin_hs", "order_sn", ...).
 */
namespace EvbeVio
{
    public class CallbackInfo
    {
        public string type;
        public string order_sn;
        public string out_trade_no;
        public string trade_no;
        public string transaction_id;
        public string member_id;
        public string member_name;
        public string member_mobile;
        public string buyer_logon_id;
        /// <summary>
        /// 10000 = paid, 10003 = waiting for the buyer (Alipay codes).
        /// </summary>
        public int code;
        public string msg;
        public decimal buyer_pay_amount;
        public decimal cash_fee;
        public string point_amount;
        public string bank_type;
        public string appid;
        public string mch_id;
        public string fee_type;
    }
}
