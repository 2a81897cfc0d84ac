/*
 * Copies the saved WeChat Pay settings into the WeChat SDK's static WxPayConfig. Called before the
 * SDK is used: by ReturnPay's constructor, by Refundment before a refund, and by the WeChat
 * payment page.
 */
using WxPayApi;

namespace EvbeVio
{
    public static class WxPaySettings
    {
        public static void Load()
        {
            WxPayConfig.APPID = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_appid;//微信公众号身份的唯一标识。审核通过后，在微信发送的邮件中查看
            WxPayConfig.MCHID = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_mchid;//受理商ID，身份标识
            WxPayConfig.KEY = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_key;//商户支付密钥Key。审核通过后，在微信发送的邮件中查看
            WxPayConfig.APPSECRET = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_appsecret;//JSAPI接口中获取openid，审核后在公众平台开启开发模式后可查看
            WxPayConfig.SSLCERT_PATH = "Weixin/apiclient_cert.p12";//证书路径（仅退款、撤销订单时需要，可登录商户平台下载）
            WxPayConfig.SSLCERT_PASSWORD = SuperClass.SetupSystem.setupSystem.setupsystem.weixin_mchid;//证书密码 商户id
        }
    }
}
