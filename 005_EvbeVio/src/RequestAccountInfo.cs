/*
 * Body of store/get_third_info: asks the store server for the store's settings of one wallet
 * ("alipay" or "weixin").
 */
namespace EvbeVio
{
    public class RequestAccountInfo
    {
        public string action;
        public string type;
        public string t_key;
    }
}
