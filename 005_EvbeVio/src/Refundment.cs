/*
 * Refunds every payment record of one order. GetOrderDetail posts the order number to the store
 * server and turns the returned list into OrderDetail objects, and RefundOrder walks that list.
 * For pay_type "1" it starts a thread that refunds through the Alipay SDK, using key files found
 * under the configured certificate folder. For "2" it starts a thread that calls the WeChat Pay
 * refund API through Wxrefund. When the provider reports success, that refund thread calls
 * UpdateTransaction to post a new transaction record for that detail to the store server.
 */
using Aop.Api;
using Aop.Api.Request;
using Aop.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using SuperClass.SetupSystem;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Media.Animation;
using WxPayApi;

namespace EvbeVio
{
    /// <summary>
    /// Holds the Alipay gateway settings as instance fields, so one instance carries the settings
    /// that were in force when it was created. Wxrefund is static and uses none of that state.
    /// </summary>
    class Refundment
    {
        /// <summary>
        /// 按订单号对各笔交易发起退款
        /// </summary>
        /// <param name="order_sn"></param>
        public bool RefundOrder(string order_sn)
        {

            // GetOrderDetail returns an empty list when the server reports failure, and then the
            // loop does nothing.
            List<OrderDetail> order_list = GetOrderDetail(order_sn);

            foreach (OrderDetail orderDetail in order_list)
            {
                // pay_type is the server's string code and is compared as text, so a value like
                // "01" or " 1" matches no case. Only "1" and "2" start a provider refund here.
                switch (orderDetail.pay_type)
                {
                    //支付宝
                    case "1":

                        // Each refund runs on its own new thread so the network call does not
                        // block the caller. The record is posted only when the refund succeeds.
                        new Thread(() => { if (RefundAlipay(orderDetail)) { UpdateTransaction(orderDetail); } }).Start();

                        break;
                    //微信
                    case "2":

                        new Thread(() => { if (RefundWechat(orderDetail)) { UpdateTransaction(orderDetail); } }).Start();

                        break;
                    //银联
                    case "0":




                        break;
                    //iBeacon支付
                    case "3":




                        break;
                    //Jallavex会员卡
                    case "4":




                        break;
                    //亿钱包AppPay
                    case "5":




                        break;
                    //亿钱包AliPay
                    case "6":




                        break;
                    //亿钱包WxPay
                    case "7":




                        break;
                    //亿钱包UnionPay
                    case "8":




                        break;
                    //亿钱包BestPay
                    case "9":




                        break;
                    //散生惠支付
                    case "10":




                        break;
                    //微力同
                    case "11":




                        break;
                    //京东
                    case "12":





                        break;
                    //好会员支付
                    case "13":




                        break;
                    //会员卡支付
                    case "14":




                        break;
                    //点评
                    case "15":




                        break;
                    //优惠券
                    case "16":




                        break;
                    //中银被扫
                    case "17":




                        break;
                    //中银主扫
                    case "18":




                        break;
                    //京东钱包主扫
                    case "19":




                        break;
                    //百度钱包主扫
                    case "20":




                        break;
                    //福建农信被扫
                    case "21":




                        break;
                    //福建农信主扫
                    case "22":





                        break;
                    //ApplePay
                    case "23":




                        break;
                    //银联验证卡
                    case "24":




                        break;
                }


            }

            return false;

        }

        /// <summary>
        /// 根据订单号获取交易对象集合
        /// </summary>
        /// <param name="order_sn"></param>
        /// <returns></returns>
        public List<OrderDetail> GetOrderDetail(string order_sn)
        {

            // Serialized to JSON with action, t_key and order_sn as its properties. t_key is
            // fetched from PublicEvevt.GetTKey on each call.
            OrderDetailSendInfo order_detail_send_info = new OrderDetailSendInfo();

            order_detail_send_info.action = "order/get_store_order_transaction_records";
            order_detail_send_info.t_key = PublicEvevt.GetTKey();
            order_detail_send_info.order_sn = order_sn;

            // Posts to the store website with the same trailing arguments that UpdateTransaction
            // uses.
            FeedBack<JObject> GetResult = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(order_detail_send_info), GlovalVariable.process, 0, "0");

            if (GetResult.status)
            {
                // On success the records sit under the "list" key of the result object. Json.NET
                // maps each item onto OrderDetail by property name, so the item keys must match
                // the snake_case property names.
                return GetResult.result["list"].ToObject<List<OrderDetail>>();
            }
            else
            {
                return new List<OrderDetail>();
            }

        }

        /// <summary>
        /// 调用支付宝退款接口
        /// </summary>
        /// <param name="orderDetail"></param>
        private bool RefundAlipay(OrderDetail orderDetail)
        {

            // Returns false before any request is built when no certificate folder is configured,
            // since all three key paths in the fields are derived from it.
            if (string.IsNullOrWhiteSpace(setupSystem.setupsystem.alipay_certpath))
            {
                return false;
            }

            // Builds a client that requests JSON, version 1.0, with the sign type, charset and key
            // file paths captured in the fields when this instance was constructed.
            IAopClient client = new DefaultAopClient(serverUrl, app_Id, merchant_private_key, "json", "1.0", signType, alipay_public_key, charset);

            AlipayTradeRefundRequest request = new AlipayTradeRefundRequest();
            // The biz content is built by string concatenation. trade_no is the provider's
            // transaction_id, out_trade_no is the store's order number, and refund_amount is the
            // whole pay_money string, e.g.
            // {"trade_no":"T1","out_trade_no":"O1","refund_amount":"12.50"}.
            request.BizContent = "{" +
            "\"trade_no\":\"" + orderDetail.transaction_id + "\"," +
            "\"out_trade_no\":\"" + orderDetail.out_trade_no + "\"," +
            "\"refund_amount\":\"" + orderDetail.pay_money + "\"" +
            "}";

            //检测是否有网络连接
            if (!GlovalVariable.superclass.SearchNetworkConnections(1))
            {
                // The connectivity check runs after the client and request are built; with no
                // connection it returns false without calling Alipay.
                return false;
            }

            AlipayTradeRefundResponse response = client.Execute(request);
            if (response.IsError)
            {
                // An error response from the gateway makes the refund count as failed.
                return false;
            }

            // Counts as success only when the fee reported back differs from the text "0.00".
            return response.SendBackFee != "0.00";

        }

        /// <summary>
        /// 调用微信退款接口
        /// </summary>
        /// <param name="orderDetail"></param>
        private bool RefundWechat(OrderDetail orderDetail)
        {
            //退款结果
            bool result = false;

            // pay_money is passed as both the order total and the refund fee, so each WeChat
            // payment is refunded in full.
            FeedBack<JObject> weixin_result = Wxrefund(orderDetail.transaction_id, orderDetail.out_trade_no, orderDetail.pay_money, orderDetail.pay_money);

            // Only the status flag is used here; the message and the raw response that Wxrefund
            // builds are discarded.
            if (weixin_result.status)
            {
                result = true;
            }

            return result;

        }

        /// <summary>
        /// 调用微信退款接口
        /// </summary>
        public static FeedBack<JObject> Wxrefund(string transaction_id, string out_trade_no, string total_fee, string refund_fee)
        {
            Log.Info("Refund", "Refund is processing...");
            // The SDK reads the merchant settings from its static WxPayConfig.
            WxPaySettings.Load();

            WxPayData data = new WxPayData();

            // WeChat needs one of the two identifiers. The provider's transaction_id takes
            // precedence, and out_trade_no is sent only when transaction_id is null or empty.
            if (!string.IsNullOrEmpty(transaction_id))//有交易订单号时按交易订单号退款
            {
                data.SetValue("transaction_id", transaction_id);
            }
            else//否则按商户订单号退款
            {
                data.SetValue("out_trade_no", out_trade_no);
            }

            // Amounts arrive as yuan strings and WeChat takes integer fen: "12.50" parses to 12.5,
            // and times 100 gives 1250. A null or non-numeric string makes double.Parse throw
            // here, outside the try block below.
            data.SetValue("total_fee", (int)Math.Round(double.Parse(total_fee) * 100));//总金额
            data.SetValue("refund_fee", (int)Math.Round(double.Parse(refund_fee) * 100));//退款金额
            // A new merchant refund number is generated on every call, so a repeated call does not
            // reuse the previous refund number.
            data.SetValue("out_refund_no", WxPayApi.WxPayApi.GenerateOutTradeNo());//商户退款单号
            data.SetValue("op_user_id", WxPayConfig.MCHID);//操作员

            WxPayData result = null;
            bool request_ok = true;
            try
            {
                // Any exception from the request is caught and turned into the failed result built
                // below.
                result = WxPayApi.WxPayApi.Refund(data, 6);//提交退款申请给API，接收返回数据
            }
            catch
            {
                request_ok = false;
            }


            FeedBack<JObject> refund_result = new FeedBack<JObject>();
            if (request_ok)
            {
                Log.Info("Refund", "Refund process complete, result : " + result.ToXml());
                // The whole response is wrapped as {'weixin_response': {...}}; Json.NET's parser
                // accepts the single-quoted key. Success then needs return_code and result_code to
                // both equal "SUCCESS" and return_msg to be exactly "OK".
                refund_result.result = JObject.Parse("{'weixin_response':" + result.ToJson() + "}");
                //成功
                if (result.GetValue("return_code").ToString().Equals("SUCCESS") && result.GetValue("result_code").ToString().Equals("SUCCESS") && result.GetValue("return_msg").ToString().Equals("OK"))
                {
                    refund_result.status = true;
                }
                else
                {
                    // Reached when any of the three checks fails; the message is taken from
                    // err_code_des in the response.
                    refund_result.status = false;
                    refund_result.message = result.GetValue("err_code_des").ToString();
                }
            }
            else
            {
                // Reached only when the request threw. result is still null, so only a fixed
                // message is returned and no response is attached.
                refund_result.status = false;
                refund_result.message = "退款失败";
            }

            return refund_result;

        }

        /// <summary>
        /// Builds a store transaction record from one payment detail and posts it to the store
        /// server, returning the server's feedback, which RefundOrder ignores.
        /// </summary>
        private FeedBack<JObject> UpdateTransaction(OrderDetail orderDetail)
        {

            // The local trade number is three strings joined together: the timestamp, a random
            // number from 0 to 999998 written without padding, and the store id. For example,
            // timestamp T, random 42 and store S1 give T + "42" + "S1", so its length varies with
            // the random part.
            string trade_no = PublicEvevt.GetTimeStamp() + new Random().Next(0, 999999) + staticVariable.license.store;

            Transaction transaction = new Transaction();

            // Each numeric field from the server is a string. A null becomes "0" before
            // conversion, but an empty or non-numeric string makes the conversion throw a
            // FormatException.
            transaction.pay_money = Convert.ToDecimal(orderDetail.pay_money ?? "0"); ;
            transaction.order_sn = orderDetail.order_sn;
            transaction.pay_point = Convert.ToDecimal(orderDetail.pay_point ?? "0"); ;
            transaction.pay_type = Convert.ToInt32(orderDetail.pay_type ?? "0"); ;
            transaction.pay_style = Convert.ToInt32(orderDetail.pay_style ?? "0"); ;
            transaction.pay_status = Convert.ToInt32(orderDetail.pay_status ?? "0"); ;
            // Store identity and location come from the loaded license rather than the order
            // detail, so the record names the terminal that made the call.
            transaction.company = staticVariable.license.company;
            transaction.filale = staticVariable.license.filiale;
            transaction.store = staticVariable.license.store;
            transaction.cashier = staticVariable.license.cashier;
            transaction.store_name = staticVariable.license.store_name;
            transaction.store_country = staticVariable.license.store_country;
            transaction.store_province = staticVariable.license.store_province;
            transaction.store_city = staticVariable.license.store_city;
            transaction.store_area = staticVariable.license.store_area;
            transaction.store_address = staticVariable.license.store_address;
            transaction.store_tel = staticVariable.license.store_tel;
            transaction.store_gps_x = staticVariable.license.store_gps_x;
            transaction.store_gps_y = staticVariable.license.store_gps_y;
            transaction.store_ip = PublicEvevt.GetAddressIP();
            // The staff and member fields are sent as the string "0" whatever the order detail
            // holds.
            transaction.sales_user = "0";
            transaction.store_manager_user = "0";
            transaction.sales_guide_user = "0";
            transaction.sales_name = "0";
            transaction.sales_url = "0";
            transaction.store_manager_name = "0";
            transaction.sales_guide_name = "0";
            transaction.member_id = "0";
            transaction.member_name = "0";
            transaction.member_mobile = "0";
            transaction.member_url = "0";
            transaction.transaction_id = orderDetail.transaction_id;
            transaction.device_info = "0";
            // appid and mch_id always come from the WeChat settings, whatever the payment type.
            transaction.appid = setupSystem.setupsystem.weixin_appid;
            transaction.mch_id = setupSystem.setupsystem.weixin_mchid;
            transaction.trade_type = "1";
            transaction.fee_type = orderDetail.fee_type;
            transaction.bank_type = orderDetail.bank_type;
            // time_end is stamped with the current time, not copied from the original payment.
            transaction.time_end = PublicEvevt.GetTimeStamp();
            transaction.coupon_total_money = "0";
            transaction.coupon_count = "0";
            transaction.coupon_id = "0";
            transaction.coupon_fee_money = "0";
            transaction.trade_no = trade_no;
            transaction.out_trade_no = orderDetail.out_trade_no;
            // The action selects the server's add-record handler, and t_key is fetched per request
            // as in GetOrderDetail.
            transaction.action = "order/add_store_transaction_records_services";
            transaction.t_key = PublicEvevt.GetTKey();

            return GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), GlovalVariable.process, 0, "0");


        }

        /// <summary>
        /// These initializers run when a Refundment is constructed, so the app id and key paths
        /// reflect setupSystem at that moment; later changes to the settings don't reach an
        /// existing instance. Each key path joins the certificate folder and a fixed file name with
        /// a backslash.
        /// </summary>
        private string serverUrl = "https://openapi.alipay.com/gateway.do";
        private string app_Id = setupSystem.setupsystem.alipay_appid;
        private string alipay_public_key = setupSystem.setupsystem.alipay_certpath + "\\alipay_rsa_public_key.pem";
        private string merchant_private_key = setupSystem.setupsystem.alipay_certpath + "\\rsa_private_key.pem";
        private string merchant_public_key = setupSystem.setupsystem.alipay_certpath + "\\rsa_public_key.pem";
        //签名方式
        private string signType = "RSA";
        //字符编码格式
        private string charset = "GBK";

        /// <summary>
        /// 通过服务器进行退款操作
        /// </summary>
        private bool RefundByServer(OrderDetail orderDetail)
        {
            return false;
        }

    }

    /// <summary>
    /// Deserialization target for one payment record of an order. Every value, including amounts,
    /// points and codes, is a string, and UpdateTransaction and Wxrefund convert the ones they
    /// need.
    /// </summary>
    public class OrderDetail
    {
        public string id { get; set; }
        public string order_sn { get; set; }
        public string pay_money { get; set; }
        public string pay_point { get; set; }
        public string refund_money { get; set; }
        public string pay_type { get; set; }
        public string pay_style { get; set; }
        public string pay_status { get; set; }
        public string company { get; set; }
        public string filale { get; set; }
        public string store { get; set; }
        public string cashier { get; set; }
        public string store_name { get; set; }
        public string store_country { get; set; }
        public string store_province { get; set; }
        public string store_city { get; set; }
        public string store_area { get; set; }
        public string store_address { get; set; }
        public string store_tel { get; set; }
        public string store_gps_x { get; set; }
        public string store_gps_y { get; set; }
        public string store_ip { get; set; }
        public string sales_user { get; set; }
        public string store_manager_user { get; set; }
        public string sales_guide_user { get; set; }
        public string sales_name { get; set; }
        public string sales_url { get; set; }
        public string store_manager_name { get; set; }
        public string sales_guide_name { get; set; }
        public string member_id { get; set; }
        public string member_name { get; set; }
        public string member_mobile { get; set; }
        public string member_url { get; set; }
        public string out_trade_no { get; set; }
        public string transaction_id { get; set; }
        public string device_info { get; set; }
        public string appid { get; set; }
        public string mch_id { get; set; }
        public string trade_type { get; set; }
        public string fee_type { get; set; }
        public string bank_type { get; set; }
        public string time_end { get; set; }
        public string coupon_total_money { get; set; }
        public string coupon_count { get; set; }
        public string coupon_id { get; set; }
        public string coupon_fee_money { get; set; }
        public string deal_user_img { get; set; }
        public string deal_sales_img { get; set; }
        public string note { get; set; }
    }
}
