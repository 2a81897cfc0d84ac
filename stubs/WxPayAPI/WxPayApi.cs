// Stand-in for the WeChat Pay SDK (namespace WxPayApi), which no package registry serves.
// Each call adds the merchant's ids, a nonce and the signature, posts the XML to the pay API and
// reads the reply. Only the calls the cashier program makes exist.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace WxPayApi
{
    public class WxPayApi
    {
        /// <summary>统一下单 (unified order).</summary>
        public static WxPayData UnifiedOrder(WxPayData inputObj, int timeOut = 6)
        {
            if (!inputObj.IsSet("notify_url"))
            {
                inputObj.SetValue("notify_url", WxPayConfig.NOTIFY_URL);
            }
            if (!inputObj.IsSet("spbill_create_ip"))
            {
                inputObj.SetValue("spbill_create_ip", WxPayConfig.IP);
            }
            return Call("https://api.mch.weixin.qq.com/pay/unifiedorder", inputObj, false, timeOut);
        }

        /// <summary>查询订单 (order query).</summary>
        public static WxPayData OrderQuery(WxPayData inputObj, int timeOut = 6)
        {
            return Call("https://api.mch.weixin.qq.com/pay/orderquery", inputObj, false, timeOut);
        }

        /// <summary>申请退款 (refund); this API needs the merchant certificate.</summary>
        public static WxPayData Refund(WxPayData inputObj, int timeOut = 6)
        {
            return Call("https://api.mch.weixin.qq.com/secapi/pay/refund", inputObj, true, timeOut);
        }

        /// <summary>A merchant order number: MCHID, the time and three random digits.</summary>
        public static string GenerateOutTradeNo()
        {
            return WxPayConfig.MCHID + DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(999).ToString("000");
        }

        private static WxPayData Call(string url, WxPayData inputObj, bool useCert, int timeOut)
        {
            inputObj.SetValue("appid", WxPayConfig.APPID);
            inputObj.SetValue("mch_id", WxPayConfig.MCHID);
            inputObj.SetValue("nonce_str", Guid.NewGuid().ToString("N"));
            inputObj.SetValue("sign", inputObj.MakeSign());

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Timeout = timeOut * 1000;
            if (useCert)
            {
                request.ClientCertificates.Add(new X509Certificate2(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, WxPayConfig.SSLCERT_PATH), WxPayConfig.SSLCERT_PASSWORD));
            }
            byte[] body = Encoding.UTF8.GetBytes(inputObj.ToXml());
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            string reply;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                reply = reader.ReadToEnd();
            }
            var result = new WxPayData();
            result.FromXml(reply);
            return result;
        }
    }

    /// <summary>The SDK's log: one line per call to the trace listeners.</summary>
    public static class Log
    {
        public static void Info(string className, string content)
        {
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " INFO " + className + ": " + content);
        }
    }
}
