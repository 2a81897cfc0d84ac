/*
 * Body of order/get_store_order_transaction_records: asks the store server for every payment
 * record of one order.
 */
namespace EvbeVio
{
    public class OrderDetailSendInfo
    {
        public string action;
        public string t_key;
        public string order_sn;
    }
}
