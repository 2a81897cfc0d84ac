// Stand-in for the WeChat Pay SDK (namespace WxPayApi), which no package registry serves.
// The merchant's credentials; the cashier program assigns them from its settings before each call.
namespace WxPayApi
{
    public static class WxPayConfig
    {
        public static string APPID;
        public static string MCHID;
        public static string KEY;
        public static string APPSECRET;
        public static string SSLCERT_PATH;
        public static string SSLCERT_PASSWORD;

        // The cashier program sets no notification address or machine IP; unified orders need both.
        // No notification is received here, so both name this machine (as jingdong.xaml.cs does).
        public static string NOTIFY_URL = "http://127.0.0.1";
        public static string IP = "127.0.0.1";
    }
}
