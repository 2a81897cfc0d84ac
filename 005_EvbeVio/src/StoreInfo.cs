/*
 * Bodies posted to the store server by the Alipay and WeChat account pages (route/alipay_set,
 * route/weixin_set). Structs, because the pages write fields of their storeinfo field without
 * creating it first; Clear() resets one with new.
 */
namespace EvbeVio
{
    public struct StoreInfo
    {
        public string appid;
        public string partner;
        public string key;
        public string seller_email;
        public string path1;
        public string path2;
        public string path3;
        public string action;
        public string t_key;
    }

    public struct StoreWeixinInfo
    {
        public string appid;
        public string mchid;
        public string key;
        public string appsecret;
        public string path1;
        public string path2;
        public string path3;
        public string path4;
        public string action;
        public string t_key;
    }
}
