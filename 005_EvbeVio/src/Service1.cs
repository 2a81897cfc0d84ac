/*
 * Exposes cashier operations as methods that take JSON text and mostly return JSON-shaped strings.
 * Most of them check connectivity with SearchNetworkConnections(1), then either post to a remote
 * endpoint through superClass.POSTInterface or read and write local MySQL tables. Remote requests
 * carry a "t_key" built from a key index, an underscore and the decrypted staticVariable.T_Key
 * entry at that index, and member calls pick their server from the first four characters of a card
 * number. Refunds run OutOrder, then outorderEvent per payment row, then stock restore and the
 * order update. Recharges run MemberRecharge, memberrecharge, a local insert and a background
 * CashNetwork upload, all sharing the static transaction, BuyVipInfo and staticVariable fields.
 */
using System;
using System.Windows;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using SuperClass.Route;
using System.Threading;
using System.Windows.Threading;

namespace EvbeVio
{
    /// <summary>
    /// The handler delegates, member_charge_flag, and the transaction and BuyVipInfo values the
    /// methods read and write are static, so separate Service1 objects still work on one shared
    /// order and member context. Only memberpaytype, memberpayJson and uploadThread belong to a
    /// single instance.
    /// </summary>
    public class Service1 : IService
    {
        #region 声明
        /// <summary>
        /// Raised by OpenSimplePay. Like the other three handler fields, it is a plain static
        /// delegate: plain assignment replaces earlier subscribers unless they are combined with
        /// +=, and invoking it while unassigned throws NullReferenceException.
        /// </summary>
        public static SimpleHandler SimpleHandlerEvent;
        /// <summary>
        /// Raised by ClearEvbeVio with no arguments.
        /// </summary>
        public static ClearHandler ClearHandlerEvent;
        /// <summary>
        /// Raised by OpenEvbeVio with only the order number.
        /// </summary>
        public static SuperHandler SuperHandlerEvent;
        /// <summary>
        /// Raised by SendTotalMoney with money, point and num but no order number.
        /// </summary>
        public static SendTotalHandler SendTotalEvent;

        public static bool member_charge_flag = true;

        /// <summary>
        /// Local midnight of 1970-01-01 plus eight hours. Subtracting it from DateTime.Now gives
        /// the seconds count written to update_time and time_end. With the machine clock set to
        /// UTC+8 this equals a Unix timestamp; for example, local 1970-01-01 08:01:40 gives 100.
        /// Convert.ToInt32 rounds the fractional part to the nearest whole second.
        /// </summary>
        private DateTime DateStart = new System.DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// Holds the latest CashNetwork upload thread started by MemberRecharge. Each successful
        /// recharge replaces the reference with a new thread, and earlier threads keep running
        /// without a reference.
        /// </summary>
        private Thread uploadThread;

        //按支付类型代码(Refund_Button.logos / PublicEvevt.GetPay_Type)取退款分支
        private string[] pay_type = new string[25] { null, "alipay", "weixin", "zhongan", "yiqianbao", "superpoint", "bank", "cash", null, null, null, "coupon", null, "point", "vipcard", null, null, null, null, null, null, null, null, null, null };
        /// <summary>
        /// Signature shared by OpenSimplePay and SimpleHandlerEvent. The optional defaults let a
        /// caller pass only the order number, with money, point and num left at zero.
        /// </summary>
        public delegate void SimpleHandler(string order_sn, decimal money = 0, decimal point = 0, double num = 0);

        public delegate void ClearHandler();

        public delegate void SuperHandler(string order_sn);
        /// <summary>
        /// Set to false by the index-0 branch of MemberRecharge. As an instance field, the change
        /// is seen only through the same Service1 object.
        /// </summary>
        bool memberpaytype = true;

        /// <summary>
        /// Keeps the request of the last index-0 MemberRecharge call on this instance. It is the
        /// same JObject reference that was parsed there, not a copy.
        /// </summary>
        JObject memberpayJson;

        /// <summary>
        /// Same parameters as SimpleHandler without the order number, used by SendTotalEvent.
        /// </summary>
        public delegate void SendTotalHandler(decimal money, decimal point, double num);
        #endregion

        #region 支付

        //设置金额
        public string OpenSimplePay(string order_sn, decimal money = 0, decimal point = 0, double num = 0)
        {
            // The subscriber runs synchronously on this call's thread before the reply is built.
            // An exception thrown by it propagates to the caller instead of producing the status
            // string.
            SimpleHandlerEvent(order_sn, money, point, num);
            // The reply is fixed text and does not depend on what the handler did.
            return "{\"status\":\"true\",\"code\":\"8001\"}";
        }

        //清空
        public string ClearEvbeVio()
        {
            // Same synchronous pattern as OpenSimplePay; throws NullReferenceException if no
            // ClearHandler has been assigned.
            ClearHandlerEvent();
            return "{\"status\":\"true\",\"code\":\"8001\"}";
        }

        //打开超级模式
        public string OpenEvbeVio(string order_sn)
        {
            // Only the order number reaches the subscriber. The reply below is the same fixed
            // status string used by the other event-raising methods.
            SuperHandlerEvent(order_sn);
            return "{\"status\":\"true\",\"code\":\"8001\"}";
        }

        //发送金额
        public string SendTotalMoney(decimal money, decimal point, double num)
        {
            // Forwards the three totals unchanged; no rounding or validation happens here.
            SendTotalEvent(money, point, num);
            return "{\"status\":\"true\",\"code\":\"8001\"}";
        }

        /// <summary>
        /// Refunds every trade_type 0 payment row of recData's order_sn, returns the sold
        /// quantities to stock and marks the order o_pay 6. It returns "true" after all steps. It
        /// returns "" when the order has no such rows or when any single refund fails; in that
        /// case, refunds already made for earlier rows stay in place while stock and order status
        /// are left untouched.
        /// </summary>
        public string OutOrder(string recData)
        {
            // The empty string is the failure reply; only the path that completes every step
            // replaces it with "true".
            string isout = "";

            // recData must contain order_sn. A missing key makes user["order_sn"] return null, and
            // the ToString calls on it throw NullReferenceException.
            JObject user = JObject.Parse(recData);

            superClass sclass = new superClass();
            // Only trade_type '0' rows are selected. The refund rows that outorderEvent inserts
            // carry trade_type '1' and never match this query.
            string sqlSelect = "select * from `cashier_transaction_records` where `order_sn`='" + SqlEscape(user["order_sn"].ToString()) + "' and `trade_type`='0'";

            FeedBack<DataTable> search = sclass.SelectMySQL(sqlSelect);

            // Zero rows means no payment is recorded under this order number, and the method
            // returns "" without touching stock or the order.
            if (search.result.Rows.Count != 0)
            {
                //退卡原会员还原
                BuyVipInfo.VIP_Card = search.result.Rows[0]["member_id"].ToString();

                // Before this loop, the first row's member_id becomes BuyVipInfo.VIP_Card.
                // outorderEvent stamps each refund record with that card and, in its "zhongan"
                // branch, routes its last request by the card's first four characters.
                for (int i = 0; i < search.result.Rows.Count; i++)
                {
                    // pay_type turns the row's numeric code into a branch name. For example, code
                    // 1 gives "alipay", 2 "weixin", 13 "point" and 14 "vipcard". Codes whose entry
                    // is null reach the final cash/refund branch of outorderEvent, and codes below
                    // 0 or above 24 throw IndexOutOfRangeException. pay_money is passed as both
                    // the total and the refund amount, so each row is refunded in full.
                    if (!outorderEvent(pay_type[Convert.ToInt32(search.result.Rows[i]["pay_type"])], user["order_sn"].ToString(), search.result.Rows[i]["transaction_id"].ToString(), search.result.Rows[i]["pay_money"].ToString(), search.result.Rows[i]["pay_money"].ToString(), Convert.ToInt32(search.result.Rows[i]["id"])))
                    {
                        // Returning here skips the stock restore and the order update below.
                        // Refunds already made for earlier rows are not reversed.
                        return isout;
                    }
                }

                //商品还原

                //退回商品数量
                FeedBack<DataTable> orderdetail = sclass.SelectMySQL("select `barcode`,`amount` from `cashier_order_detail` where `order_sn`='" + SqlEscape(user["order_sn"].ToString()) + "'");
                // Each order detail row gives its sold amount back to stock. Rows whose barcode is
                // "0" or empty are skipped.
                for (int j = 0; j < orderdetail.result.Rows.Count; j++)
                {
                    if (orderdetail.result.Rows[j]["barcode"].ToString() != "0" && orderdetail.result.Rows[j]["barcode"].ToString() != "")
                    {
                        // Reads the item's current stock together with its optional parent barcode
                        // and units-per-parent count.
                        string goods = "select num,parent_barcode,parent_num,child_barcode,child_num from `cashier_goods` where `barcode`='" + orderdetail.result.Rows[j]["barcode"].ToString() + "'";

                        FeedBack<DataTable> goodsdetail = sclass.SelectMySQL(goods);
                        // Exactly one goods row is required. A barcode with no match, or with
                        // several matches, leaves stock for that item unchanged.
                        if (goodsdetail.result.Rows.Count == 1)
                        {
                            // amount is parsed with Convert.ToInt32(string), so text with a
                            // decimal part such as "1.5" throws FormatException instead of being
                            // rounded.
                            double amount = Convert.ToInt32(orderdetail.result.Rows[j]["amount"].ToString());
                            // num is the stock after the return, current num plus the returned
                            // amount; for example, 3 in stock and 10 returned gives 13.
                            double num = Convert.ToInt32(goodsdetail.result.Rows[0]["num"]) + amount;
                            //判断父库条码
                            if (goodsdetail.result.Rows[0]["parent_barcode"].ToString() != "" && Convert.ToDouble(goodsdetail.result.Rows[0]["parent_num"]) != 0 && num >= Convert.ToDouble(goodsdetail.result.Rows[0]["parent_num"]))
                            {
                                // When the new count reaches one parent unit, whole parent units
                                // go to the parent barcode: with num 13 and parent_num 6,
                                // Math.Floor(13 / 6) adds 2 to the parent row. The condition above
                                // skips this when parent_barcode is empty or parent_num is 0,
                                // which also keeps the division from running with a zero divisor.
                                sclass.UpdateMySQL("update `cashier_goods` set `num`=num+" + Math.Floor(num / Convert.ToDouble(goodsdetail.result.Rows[0]["parent_num"])) + " where barcode='" + goodsdetail.result.Rows[0]["parent_barcode"].ToString() + "'");
                                // The item keeps only the remainder, 13 % 6 = 1 in the example, so
                                // the units moved to the parent are not counted twice.
                                num = num % Convert.ToDouble(goodsdetail.result.Rows[0]["parent_num"]);
                            }

                            //修改当前库位条码
                            sclass.UpdateMySQL("update `cashier_goods` set `num`='" + num + "' where barcode='" + orderdetail.result.Rows[j]["barcode"].ToString() + "'");
                        }
                    }
                }

                // Runs only after every payment row was refunded and every detail row processed.
                // The order is stamped with status '6' and the current seconds count since
                // DateStart.
                sclass.UpdateMySQL("update `cashier_orders` set `o_pay`='6',`update_time`='" + Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds) + "' where order_sn='" + SqlEscape(user["order_sn"].ToString()) + "'").ToString();

                isout = "true";
            }
            // Still "" here only when the order had no trade_type 0 payment row.
            return isout;
        }

        /// <returns>返回会员相关信息</returns>
        public string MemberLogin(string recData)
        {
            // Logs a member in by card number, phone or ID number. The member must already exist
            // in local cashier_users. When online, the remote server decides and its reply is
            // returned; when offline, the local row is returned with networks 0. Both success
            // paths make the member current in BuyVipInfo.
            string result = "";

            JObject json = JObject.Parse(recData);

            superClass sclass = new superClass();

            result = "{\"status\":\"0\",\"code\":\"100310\",\"message\":\"登录失败\"}";
            // The input's length picks the lookup column: 11 characters searches mobile_phone, 18
            // searches id_card, and any other length is treated as a card number. A missing
            // customer key throws NullReferenceException at the first Length check.
            string customer = "vip_card";
            string oldvipcard = "";
            if (json["customer"].ToString().Length == 11)
            {
                customer = "mobile_phone";
            }
            else if (json["customer"].ToString().Length == 18)
            {
                customer = "id_card";
            }
            else
            {
                customer = "vip_card";
                // Only the card-number case adds this alternative, so either vip_card or
                // old_vip_card may match. Phone and ID lookups search their single column.
                oldvipcard = " or `old_vip_card`= '" + SqlEscape(json["customer"].ToString()) + "'";
            }
            //本地有这个会员
            FeedBack<DataTable> token = sclass.SelectMySQL("select `vip_card` from `cashier_users` where `" + customer + "`='" + SqlEscape(json["customer"].ToString()) + "'" + oldvipcard);
            // A local row is required even when online. Without one, the reply is code 100309 and
            // the remote server is never asked.
            if (token.result.Rows.Count != 0)
            {
                //判断网络是否通畅
                if (sclass.SearchNetworkConnections(1))
                {
                    //发送会员商店
                    int index = 3;
                    // The password is replaced by its GetMD5Str digest, and company, filiale,
                    // action and t_key are added to the same JObject. The request therefore
                    // carries the caller's fields plus these. index 3 selects both the T_Key entry
                    // and the first POSTInterface argument.
                    json["password"] = sclass.GetMD5Str(json["password"].ToString());
                    json["company"] = staticVariable.license.company;
                    json["filiale"] = staticVariable.license.filiale;
                    json["action"] = "user/user_login";
                    json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);
                    // The route comes from the first four characters of the card stored locally,
                    // not from the typed customer value, so a phone or ID login still reaches that
                    // card's server. A stored card shorter than four characters makes Substring
                    // throw ArgumentOutOfRangeException.
                    RouteModel routeResult = RouteOperator.GetServerRouteByid(token.result.Rows[0]["vip_card"].ToString().Substring(0, 4));
                    string url = routeResult.url;
                    // The last two arguments, 2 and the stored card number, are passed the same
                    // way as in this file's other routed member calls.
                    FeedBack<JObject> user = sclass.POSTInterface(url, JsonConvert.SerializeObject(json), index, 2, token.result.Rows[0]["vip_card"].ToString());
                    // Convert.ToInt32 turns a missing status (null) into 0, which takes the
                    // failure branch below.
                    if (Convert.ToInt32(user.result["status"]) == 1)
                    {
                        // networks 1 marks the reply as coming from the remote server; the offline
                        // branch sets 0 instead.
                        user.result["networks"] = 1;
                        result = JsonConvert.SerializeObject(user.result);

                        // The current member is taken from the remote reply. Later refund and
                        // recharge records copy this card, name and mobile from BuyVipInfo.
                        BuyVipInfo.VIP_Card = user.result["vip_card"].ToString();
                        BuyVipInfo.VIP_Name = user.result["name"].ToString();
                        BuyVipInfo.VIP_Mobile = user.result["mobile_phone"].ToString();
                    }
                    else
                    {
                        // Four known status-0 codes are mapped to fixed messages. Codes 200301 and
                        // 100304 produce the same message text.
                        if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200303)
                        {
                            result = "{\"status\":\"0\",\"code\":\"200303\",\"message\":\"非免密用户\"}";
                        }
                        else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200301)
                        {
                            result = "{\"status\":\"0\",\"code\":\"200301\",\"message\":\"没有这个用户\"}";
                        }
                        else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200302)
                        {
                            result = "{\"status\":\"0\",\"code\":\"200302\",\"message\":\"密码错误\"}";
                        }
                        else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 100304)
                        {
                            result = "{\"status\":\"0\",\"code\":\"100304\",\"message\":\"没有这个用户\"}";
                        }
                        else
                        {
                            // Any other failure puts the server's code and message into the reply
                            // text exactly as received.
                            result = "{\"status\":\"0\",\"code\":\"" + user.result["code"] + "\",\"message\":\"" + user.result["message"] + "\"}";
                        }
                    }
                }
                else
                {
                    //无网络，不发送，直接从本地传参
                    FeedBack<DataTable> selectmysql = sclass.SelectMySQL("select * from `cashier_users` where `" + customer + "`='" + SqlEscape(json["customer"].ToString()) + "'");
                    // The offline re-read matches only the chosen column, without the old_vip_card
                    // alternative used in the first lookup.
                    if (selectmysql.result.Rows.Count != 0)
                    {
                        // The whole FeedBack wrapper is serialized, so the rows sit inside it
                        // under its result member as a JSON array. It is parsed back only to add
                        // networks 0 at the top level, which gives the offline reply a different
                        // shape from the online one.
                        result = JsonConvert.SerializeObject(selectmysql);
                        JObject resultjson = (JObject)JsonConvert.DeserializeObject(result);
                        resultjson["networks"] = 0;
                        result = JsonConvert.SerializeObject(resultjson);

                        // When several local rows match, the first one becomes the current member.
                        BuyVipInfo.VIP_Card = selectmysql.result.Rows[0]["vip_card"].ToString();
                        BuyVipInfo.VIP_Name = selectmysql.result.Rows[0]["name"].ToString();
                        BuyVipInfo.VIP_Mobile = selectmysql.result.Rows[0]["mobile_phone"].ToString();
                    }
                    else
                    {
                        result = "{\"status\":\"0\",\"code\":\"100308\",\"message\":\"无网络且本地无会员信息\"}";
                    }
                }
            }
            else
            {
                // Reached when no local row matched; no network check or remote call happens on
                // this path.
                result = "{\"status\":\"0\",\"code\":\"100309\",\"message\":\"本地库无信息或没有激活\"}";
            }
            return result;
        }

        /// <summary>
        /// Clears the current member from both GlovalVariable and BuyVipInfo whatever recData
        /// holds, and always answers "true".
        /// </summary>
        public string MemberLogout(string recData)
        {
            GlovalVariable.vip_card = null;
            BuyVipInfo.VIP_Card = null;
            BuyVipInfo.VIP_Name = null;
            BuyVipInfo.VIP_Mobile = null;
            return "true";
        }
        /// <summary>
        /// 会员充值，扫码充值
        /// </summary>
        /// <param name="recData"></param>
        /// <returns></returns>
        public string MemberRecharge(string recData)
        {
            //json数据
            JObject json = JObject.Parse(recData);
            superClass sclass = new superClass();

            // Stays "" when offline or when memberrecharge reports a failure; only the two success
            // paths assign a reply.
            string result = "";

            if (sclass.SearchNetworkConnections(1))
            {
                // index selects the recharge kind. 0 uploads a record built from this request
                // directly. 1 and 2 first go through memberrecharge and differ in pay type. Any
                // other value also goes through memberrecharge but keeps whatever pay type
                // transaction last held.
                if (Convert.ToInt32(json["index"]) == 0)
                {
                    // Makes the given member_id current and keeps the request on this instance
                    // before the shared transaction is filled.
                    BuyVipInfo.VIP_Card = json["member_id"].ToString();
                    memberpaytype = false;
                    memberpayJson = json;
                    // Connectivity was already confirmed by the outer check. Only a change in
                    // between sends this branch to the "no network" reply.
                    if (sclass.SearchNetworkConnections(1))
                    {
                        staticVariable.PayType_id = 14;
                        transaction.pay_type = "14";
                        transaction.bank_type = "VipCard";
                        transaction.pay_point = 0;
                        transaction.pay_style = "9";
                        transaction.pay_status = "1";
                        transaction.trade_type = "1";
                        // pay_money and pay_mmb go through Convert, so a missing key becomes 0 and
                        // non-numeric text throws FormatException before anything is uploaded.
                        transaction.pay_money = Convert.ToDecimal(json["pay_money"]);
                        transaction.pay_point = Convert.ToInt32(json["pay_mmb"]);
                        transaction.member_id = json["member_id"].ToString();
                        // Name and mobile come from BuyVipInfo, that is, from the member last made
                        // current by a login; setting VIP_Card above does not change them.
                        transaction.member_name = BuyVipInfo.VIP_Name;
                        transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                        transaction.member_url = "";
                        // transaction_id takes the current trade_no. This branch does not generate
                        // a new trade_no afterwards, unlike the memberrecharge path.
                        transaction.transaction_id = staticVariable.trade_no;
                        // Uploads right away on the calling thread and writes no local
                        // cashier_transaction_records row. Pay type "14", trade type "1" and the
                        // request's member_id are passed directly rather than read back from
                        // transaction.
                        UploadOrderInfo mOrderInfoHandler = new UploadOrderInfo();
                        mOrderInfoHandler.upload_transaction(transaction.order_sn, transaction.pay_money, transaction.pay_point, "14", transaction.pay_style,
                            transaction.pay_status, transaction.company, transaction.filale, transaction.store, transaction.cashier, transaction.store_name, transaction.store_country, transaction.store_province,
                            transaction.store_city, transaction.store_area, transaction.store_address, transaction.store_tel, transaction.store_gps_x,
                            transaction.store_gps_y, transaction.store_ip, transaction.sales_user, transaction.store_manager_user,
                            transaction.sales_guide_user, transaction.sales_name, transaction.sales_url, transaction.store_manager_name,
                            transaction.sales_guide_name, json["member_id"].ToString(), transaction.member_name, transaction.member_mobile,
                            transaction.member_url, transaction.transaction_id,
                            transaction.device_info, transaction.appid, transaction.mch_id, "1", transaction.fee_type,
                            transaction.bank_type, Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString(), transaction.coupon_total_money,
                            transaction.coupon_count, transaction.coupon_id,
                            transaction.coupon_fee_money, transaction.customer_flag, transaction.company_flag, transaction.store_flag,
                            transaction.collect_flag, transaction.ladbrand_flag, transaction.file_flag, "store");


                        // pay_money in the reply is read from the request again and formatted by
                        // Convert.ToDecimal, which keeps the given scale, so "100.50" appears as
                        // 100.50.
                        result = "{\"status\":\"1\",\"message\":\"充值成功\",\"order_sn\":\"" + json["order_sn"].ToString() + "\",\"pay_money\":\"" + Convert.ToDecimal(json["pay_money"]) + "\"}";
                    }
                    else
                    {
                        result = "{\"status\":\"0\",\"message\":\"没有连接网络\"}";
                    }
                }
                else
                {
                    // memberrecharge returns JSON text, which is parsed here only to read status.
                    // Any status other than 1 leaves result as "".
                    if (Convert.ToInt32(((JObject)JsonConvert.DeserializeObject(memberrecharge(json)))["status"]) == 1)
                    {
                        // order_sn is copied from the request so that the local insert and the
                        // later upload both refer to this recharge.
                        transaction.order_sn = json["order_sn"].ToString();

                        // index 1 writes pay type 14 and "VipCard"; index 2 writes 13 and
                        // "StorePoint". In both cases, the request values assigned after this
                        // block replace pay_point and pay_money.
                        if (Convert.ToInt32(json["index"]) == 1)
                        {
                            staticVariable.PayType_id = 14;
                            transaction.pay_type = "14";
                            transaction.bank_type = "VipCard";
                            transaction.pay_point = 0;
                        }
                        else if (Convert.ToInt32(json["index"]) == 2)
                        {
                            staticVariable.PayType_id = 13;
                            transaction.pay_type = "13";
                            transaction.bank_type = "StorePoint";
                            transaction.pay_money = 0;
                        }
                        // These style, status and trade type values are the same for every index.
                        transaction.pay_style = "9";
                        transaction.pay_status = "1";
                        transaction.trade_type = "1";
                        transaction.pay_money = Convert.ToDecimal(json["pay_money"]);
                        transaction.pay_point = Convert.ToInt32(json["pay_mmb"]);
                        transaction.member_id = json["member_id"].ToString();
                        transaction.member_name = BuyVipInfo.VIP_Name;
                        transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                        transaction.member_url = "";
                        transaction.transaction_id = staticVariable.trade_no;
                        #region 数据库
                        // Inserts the recharge into cashier_transaction_records with order_sn and
                        // member_id escaped, and uses the seconds count from DateStart at this
                        // moment as time_end. The upload thread starts only if the insert's
                        // message is not "false".
                        if (sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_point`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                    + SqlEscape(transaction.order_sn) + "'," + transaction.pay_money + "," + transaction.pay_point + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + SqlEscape(transaction.member_id) + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + transaction.trade_type + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds) + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')").message != "false")
                        {
                            // Connectivity is checked once more just before the upload thread is
                            // created.
                            if (sclass.SearchNetworkConnections(1))
                            {
                                //发送充值流水Thread
                                uploadThread = new Thread(new ThreadStart(CashNetwork));
                                // A background thread does not keep the process alive, so an
                                // upload still running when the application exits is abandoned.
                                uploadThread.IsBackground = true;
                                // CashNetwork reads the static transaction fields when it runs,
                                // not when it is started. Whatever another call writes into
                                // transaction before then is what gets uploaded.
                                uploadThread.Start();
                            }
                        }
                        #endregion


                        // The reply repeats the request's order_sn and pay_money and depends only
                        // on memberrecharge having reported status 1.
                        result = "{\"status\":\"1\",\"message\":\"充值成功\",\"order_sn\":\"" + json["order_sn"].ToString() + "\",\"pay_money\":\"" + Convert.ToDecimal(json["pay_money"]) + "\"}";

                        // Prepares a new trade_no for the next transaction: OrderSN followed by a
                        // number from 0 to 9998, because Random.Next excludes its upper bound.
                        // transaction.transaction_id already holds the previous string, so this
                        // assignment does not change the record being uploaded.
                        staticVariable.trade_no = staticVariable.OrderSN + (new Random()).Next(0, 9999);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Asks the remote server about the card in vip_card, routed by its first four characters,
        /// and returns the full reply on status 1. Failures and the offline case return status 0
        /// with a message. Nothing is read from or written to the local database.
        /// </summary>
        public string GetMemberMoney(string recData)
        {
            JObject json = JObject.Parse(recData);

            string result = "";

            superClass sclass = new superClass();
            if (sclass.SearchNetworkConnections(1))
            {
                // action and t_key are added to the caller's JObject, and every other field of
                // recData is sent as received. A vip_card shorter than four characters makes
                // Substring throw.
                int index = 3;

                json["action"] = "vipcard/get_store_card_info";
                json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);
                RouteModel routeResult = RouteOperator.GetServerRouteByid(json["vip_card"].ToString().Substring(0, 4));
                string url = routeResult.url;
                FeedBack<JObject> user = sclass.POSTInterface(url, JsonConvert.SerializeObject(json), index, 2, json["vip_card"].ToString());

                // A missing status converts to 0 and takes the failure branch.
                if (Convert.ToInt32(user.result["status"]) == 1)
                {
                    result = JsonConvert.SerializeObject(user.result);

                }
                else
                {
                    result = "{\"status\":\"0\",\"message\":\"" + user.result["message"] + "\"}";
                }
            }
            else
            {
                result = "{\"status\":\"0\",\"message\":\"没有连接网络\"}";
            }
            return result;
        }


        /// <summary>
        /// 使用会员卡
        /// </summary>
        /// <param name="recData">会员卡号或者会员手机号或者会员身份证号</param>
        /// <param name="recData">会员密码</param>
        /// <returns></returns>
        public string SendVipMobileCode(string recData)
        {
            // Works like MemberLogin, with four differences. It does not require a local member
            // row before going online. It sends the password without the GetMD5Str step. It routes
            // by the typed customer value itself. On the offline path it returns the local row
            // without making it the current member.
            string result = "";

            JObject json = JObject.Parse(recData);

            superClass sclass = new superClass();

            result = "{\"status\":\"0\",\"code\":\"100310\",\"message\":\"登录失败\"}";

            //本地有这个会员
            string customer = "vip_card";
            // Same length rule as MemberLogin, but the column is used only by the offline lookup
            // below, and there is no old_vip_card alternative.
            if (json["customer"].ToString().Length == 11)
            {
                customer = "mobile_phone";
            }
            else if (json["customer"].ToString().Length == 18)
            {
                customer = "id_card";
            }
            else
            {
                customer = "vip_card";
            }

            //判断网络是否通畅
            if (sclass.SearchNetworkConnections(1))
            {
                //发送会员商店
                int index = 3;

                // Routing uses the raw customer text, so an 11- or 18-character input is routed by
                // its own first four characters. Input shorter than four characters makes
                // Substring throw.
                RouteModel routeResult = RouteOperator.GetServerRouteByid(json["customer"].ToString().Substring(0, 4));
                string url = routeResult.url;
                string action = "user_login";
                // A ScanLogin object is filled field by field instead of forwarding recData. Only
                // customer and password come from the request; type "scan_user", store, cashier,
                // company, action "user/user_login" and t_key are added here.
                ScanLogin v = new ScanLogin();
                v.customer = json["customer"].ToString();
                v.password = json["password"].ToString();
                v.type = "scan_user";
                v.store_id = staticVariable.license.store;
                v.cashier_id = staticVariable.cashier;
                v.company = staticVariable.license.company;
                v.action = "user/" + action;
                v.t_key = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);
                // Reply handling below matches MemberLogin: status 1 sets networks 1 and
                // BuyVipInfo, and the same four codes map to fixed messages.
                FeedBack<JObject> user = sclass.POSTInterface(url, JsonConvert.SerializeObject(v), index, 2, json["customer"].ToString());
                if (Convert.ToInt32(user.result["status"]) == 1)
                {
                    user.result["networks"] = 1;
                    result = JsonConvert.SerializeObject(user.result);

                    BuyVipInfo.VIP_Card = user.result["vip_card"].ToString();
                    BuyVipInfo.VIP_Name = user.result["name"].ToString();
                    BuyVipInfo.VIP_Mobile = user.result["mobile_phone"].ToString();
                }
                else
                {
                    if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200303)
                    {
                        result = "{\"status\":\"0\",\"code\":\"200303\",\"message\":\"非免密用户\"}";
                    }
                    else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200301)
                    {
                        result = "{\"status\":\"0\",\"code\":\"200301\",\"message\":\"没有这个用户\"}";
                    }
                    else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 200302)
                    {
                        result = "{\"status\":\"0\",\"code\":\"200302\",\"message\":\"密码错误\"}";
                    }
                    else if (Convert.ToInt32(user.result["status"]) == 0 && Convert.ToInt32(user.result["code"]) == 100304)
                    {
                        result = "{\"status\":\"0\",\"code\":\"100304\",\"message\":\"没有这个用户\"}";
                    }
                    else
                    {
                        result = "{\"status\":\"0\",\"code\":\"" + user.result["code"] + "\",\"message\":\"" + user.result["message"] + "\"}";
                    }
                }
            }
            else
            {
                //无网络，不发送，直接从本地传参
                FeedBack<DataTable> selectmysql = sclass.SelectMySQL("select * from `cashier_users` where `" + customer + "`='" + SqlEscape(json["customer"].ToString()) + "'");
                // A successful offline lookup returns the FeedBack wrapper with networks 0, as
                // MemberLogin does, but BuyVipInfo is left unchanged.
                if (selectmysql.result.Rows.Count != 0)
                {
                    result = JsonConvert.SerializeObject(selectmysql);
                    JObject resultjson = (JObject)JsonConvert.DeserializeObject(result);
                    resultjson["networks"] = 0;
                    result = JsonConvert.SerializeObject(resultjson);
                }
                else
                {
                    result = "{\"status\":\"0\",\"code\":\"100308\",\"message\":\"无网络且本地无会员信息\"}";
                }
            }

            return result;
        }

        /// <summary>
        /// Posts a credit change for vip_card to the member's routed server. Success returns the
        /// bare string "true" rather than JSON and then, if still online, hands the same JObject,
        /// now carrying action and t_key, to StratOrderNetwork.ThreadOrderNetwork with the argument
        /// 40.
        /// </summary>
        public string ModifyStoreCredit(string recData)
        {
            string result = "";

            //json数据
            JObject json = JObject.Parse(recData);
            superClass sclass = new superClass();

            if (sclass.SearchNetworkConnections(1))
            {
                int index = 3;

                json["action"] = "user/change_on_credit";
                json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);

                // vip_card must have at least four characters for Substring; a missing key throws
                // NullReferenceException before any request is sent.
                RouteModel routeResult = RouteOperator.GetServerRouteByid(json["vip_card"].ToString().Substring(0, 4));
                string url = routeResult.url;
                FeedBack<JObject> user = sclass.POSTInterface(url, JsonConvert.SerializeObject(json), index, 2, json["vip_card"].ToString());
                if (Convert.ToInt32(user.result["status"]) == 1)
                {
                    result = "true";
                    if (sclass.SearchNetworkConnections(1))
                    {
                        StratOrderNetwork Stratnetwork = new StratOrderNetwork();
                        Stratnetwork.threadJSON = json;
                        Stratnetwork.ThreadOrderNetwork(40);
                    }
                }
                else
                {
                    result = "{\"status\":\"0\",\"message\":\"" + user.result["message"] + "\"}";
                }
            }
            else
            {
                result = "{\"status\":\"0\",\"message\":\"没有连接网络\"}";
            }
            return result;
        }

        /// <summary>
        /// Fetches the store credit list from Store_Website with key index 2. Unlike the member
        /// calls, it passes 0 and "0" as the last two POSTInterface arguments, so no card number is
        /// involved.
        /// </summary>
        public string MemberCredit(string recData)
        {
            string result = "";

            JObject json = JObject.Parse(recData);
            superClass sclass = new superClass();

            if (sclass.SearchNetworkConnections(1))
            {
                int index = 2;
                json["action"] = "storeuser/get_store_credit_list";
                json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);

                FeedBack<JObject> user = sclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(json), index, 0, "0");
                if (Convert.ToInt32(user.result["status"]) == 1)
                {
                    result = JsonConvert.SerializeObject(user.result);
                }
                else
                {
                    result = "{\"status\":\"0\",\"message\":\"" + user.result["message"] + "\"}";
                }
            }
            else
            {
                result = "{\"status\":\"0\",\"message\":\"没有连接网络\"}";
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Looks up a barcode on API_Website with key index 5. Any non-zero status counts as found,
        /// and the serialized reply is returned. Offline, or with status 0, the reply is the string
        /// "false".
        /// </summary>
        public string GetGoodsBarcodeInfo(string recData)
        {
            string result = "false";

            JObject json = JObject.Parse(recData);

            superClass sclass = new superClass();
            if (sclass.SearchNetworkConnections(1))
            {
                int index = 5;
                // The request body is built by string concatenation rather than by serializing a
                // JObject, so the barcode text is placed between the quotes as received. A missing
                // barcode key adds nothing between them.
                JObject user = sclass.POSTInterface(staticVariable.API_Website, "{\"barcode\":\"" + json["barcode"] + "\",\"action\":\"goods/info\",\"t_key\":\"" + index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]) + "\"}", index, 0, "0").result;
                if (Convert.ToInt32(user["status"]) != 0)
                {
                    result = JsonConvert.SerializeObject(user);
                }
            }
            return result;
        }

        /// <summary>
        /// Prepares a value for a single-quoted MySQL literal by doubling backslashes and then
        /// doubling single quotes: O'Neil becomes O''Neil and a\b becomes a\\b. Doubling
        /// backslashes matters because MySQL by default reads a backslash as an escape, so a
        /// trailing one would otherwise consume the closing quote. Null is returned unchanged, and
        /// concatenating null into the query adds nothing between the quotes.
        /// </summary>
        private static string SqlEscape(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Builds the text for the recharge log's content column: a deep copy of the request
        /// without t_key, written as indented JSON and passed through SqlEscape. Working on a copy
        /// leaves the caller's JObject, including its t_key, intact.
        /// </summary>
        private static string LogContent(JObject json)
        {
            JObject copy = (JObject)json.DeepClone();
            copy.Remove("t_key");
            return SqlEscape(copy.ToString());
        }

        /// <summary>
        /// 流水退款
        /// </summary>
        private bool outorderEvent(string paytype, string order_sn, string transaction_id, string total_fee, string refund_fee, int out_id)
        {
            // Refunds one payment through the endpoint that matches paytype. On success, it fills
            // the shared transaction fields and inserts a refund row into
            // cashier_transaction_records with trade_type '1'. It returns true once the refund
            // call reports status 1; for "zhongan", the last member-server call decides instead. A
            // failed refund writes nothing. The row's order_sn and store fields come from the
            // shared transaction object, not from the parameters.
            superClass sclass = new superClass();

            bool result = false;

            //支付宝
            if (paytype == "alipay")
            {
                // Uses key index 1 on Store_Website and sends transaction_id as out_trade_no
                // together with refund_fee; total_fee is not sent in this branch.
                JObject Refund = sclass.POSTInterface(staticVariable.Store_Website, "{\"out_trade_no\":\"" + transaction_id + "\",\"refund_amount\":\"" + refund_fee + "\",\"action\":\"alipay/refund\",\"t_key\":\"1_" + sclass.AESDecrypt(staticVariable.T_Key[1]) + "\"}", 1).result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    // A status-1 reply must contain the nested alipay_trade_refund_response
                    // object. Without it, these lookups throw NullReferenceException before the
                    // insert runs.
                    transaction.transaction_id = Refund["alipay_trade_refund_response"]["out_trade_no"].ToString();
                    transaction.appid = Refund["alipay_trade_refund_response"]["buyer_logon_id"].ToString();
                    transaction.pay_type = "1";
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();

                    // The amount column takes send_back_fee exactly as the reply gives it,
                    // unquoted. Unlike the recharge insert, this statement does not write
                    // pay_point.
                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + Refund["alipay_trade_refund_response"]["send_back_fee"].ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");

                    result = true;
                }
            }
            //微信
            else if (paytype == "weixin")
            {
                // Sends transaction_id, total_fee and refund_fee with key index 1 on
                // Store_Website.
                JObject Refund = sclass.POSTInterface(staticVariable.Store_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"weixin/refund\",\"t_key\":\"1_" + sclass.AESDecrypt(staticVariable.T_Key[1]) + "\"}", 1).result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    // The reply's refund_id becomes the record's transaction_id, and appid and
                    // mch_id are also copied from the reply.
                    transaction.transaction_id = Refund["refund_id"].ToString();
                    transaction.appid = Refund["appid"].ToString();
                    transaction.mch_id = Refund["mch_id"].ToString();
                    transaction.pay_type = "2";
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();

                    // The amount written is the reply's refund_fee divided by 100; for example, a
                    // reply value of 1250 is stored as 12.5.
                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + (Convert.ToDecimal(Refund["refund_fee"]) / 100).ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");

                    result = true;
                }
            }
            //中安
            else if (paytype == "zhongan")
            {
                // Uses Collect_Website with key index 4 and the trailing arguments 1 and "10011".
                // It stores the reply's refund_fee without the division applied in the "weixin"
                // branch.
                JObject Refund = sclass.POSTInterface(staticVariable.Collect_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"zhongan/refund\",\"t_key\":\"4_" + sclass.AESDecrypt(staticVariable.T_Key[4]) + "\"}", 4, 1, "10011").result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    transaction.transaction_id = Refund["out_refund_no"].ToString();
                    transaction.appid = Refund["app_id"].ToString();
                    transaction.pay_type = "3";
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();
                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + Refund["refund_fee"].ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");
                    // After the local insert, two more requests follow. The first is a cash/refund
                    // on Store_Website with key index 2, whose reply is not read. The second is a
                    // transactions/refund on the member's routed server carrying out_refund_no.
                    // Only that last status becomes the result, so the local row already exists
                    // even when the last call reports failure.
                    string outrefundno = Refund["out_refund_no"].ToString();

                    sclass.POSTInterface(staticVariable.Store_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"cash/refund\",\"t_key\":\"2_" + sclass.AESDecrypt(staticVariable.T_Key[2]) + "\"}", 2);

                    // Routing uses BuyVipInfo.VIP_Card, which OutOrder set from the order's
                    // member_id. A null card, or one shorter than four characters, throws here.
                    RouteModel routeResult = RouteOperator.GetServerRouteByid(BuyVipInfo.VIP_Card.Substring(0, 4));
                    string url = routeResult.url;
                    Refund = sclass.POSTInterface(url, "{\"transaction_id\":\"" + transaction_id + "\",\"out_refund_no\":\"" + outrefundno + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"transactions/refund\",\"t_key\":\"3_" + sclass.AESDecrypt(staticVariable.T_Key[3]) + "\"}", 3, 2, BuyVipInfo.VIP_Card).result;
                    result = Convert.ToInt32(Refund["status"]) == 1;
                }
            }
            //会员卡支付
            else if (paytype == "vipcard")
            {
                // Uses vipcard/refund with key index 1. On status 1, the record fields are read
                // from the reply's alipay_trade_refund_response object, the same as in the first
                // branch.
                JObject Refund = sclass.POSTInterface(staticVariable.Store_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"vipcard/refund\",\"t_key\":\"1_" + sclass.AESDecrypt(staticVariable.T_Key[1]) + "\"}", 1).result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    transaction.transaction_id = Refund["alipay_trade_refund_response"]["out_trade_no"].ToString();
                    transaction.appid = Refund["alipay_trade_refund_response"]["buyer_logon_id"].ToString();
                    transaction.pay_type = "1";
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();

                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + Refund["alipay_trade_refund_response"]["send_back_fee"].ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");

                    result = true;
                }
            }
            //积分支付
            else if (paytype == "point")
            {
                // Uses storepoint/refund with key index 1. On status 1, the record fields are
                // again read from alipay_trade_refund_response.
                JObject Refund = sclass.POSTInterface(staticVariable.Store_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"storepoint/refund\",\"t_key\":\"1_" + sclass.AESDecrypt(staticVariable.T_Key[1]) + "\"}", 1).result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    transaction.transaction_id = Refund["alipay_trade_refund_response"]["out_trade_no"].ToString();
                    transaction.appid = Refund["alipay_trade_refund_response"]["buyer_logon_id"].ToString();
                    transaction.pay_type = "1";
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();

                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + Refund["alipay_trade_refund_response"]["send_back_fee"].ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");

                    result = true;
                }
            }
            //现金
            else
            {
                // Every name without its own branch ends here, including "bank", "cash", "coupon",
                // "superpoint", "yiqianbao" and the null entries of pay_type. All of them use
                // cash/refund on Store_Website with key index 2.
                JObject Refund = sclass.POSTInterface(staticVariable.Store_Website, "{\"transaction_id\":\"" + transaction_id + "\",\"total_fee\":\"" + total_fee + "\",\"refund_fee\":\"" + refund_fee + "\",\"action\":\"cash/refund\",\"t_key\":\"2_" + sclass.AESDecrypt(staticVariable.T_Key[2]) + "\"}", 2).result;
                if (Convert.ToInt32(Refund["status"]) == 1)
                {
                    transaction.pay_status = "1";
                    transaction.transaction_id = Refund["out_refund_no"].ToString();
                    transaction.appid = Refund["app_id"].ToString();
                    // Only "cash" and "bank" set their own pay_type and pay_style here. Every
                    // other name reaching this branch keeps whatever values the shared transaction
                    // last held.
                    if (paytype == "cash")
                    {
                        transaction.pay_type = "7";
                        transaction.pay_style = "8";
                    }
                    else if (paytype == "bank")
                    {
                        transaction.pay_style = "7";
                        transaction.pay_type = "8";
                    }
                    else if (paytype == "point")
                    {
                        transaction.pay_style = "7";
                        transaction.pay_type = "10";
                    }
                    transaction.bank_type = paytype;
                    transaction.member_id = BuyVipInfo.VIP_Card;
                    transaction.member_name = BuyVipInfo.VIP_Name;
                    transaction.member_mobile = BuyVipInfo.VIP_Mobile;
                    transaction.member_url = "";
                    transaction.time_end = Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString();

                    // The amount column takes the reply's refund_fee as given, as the "zhongan"
                    // branch does.
                    sclass.InsertMySQL("INSERT INTO `cashier_transaction_records`(`order_sn`,`pay_money`,`pay_type`,`pay_style`,`pay_status`," +
                    "`company`,`filale`,`store`,`cashier`,`store_name`,`store_country`,`store_province`,`store_city`,`store_area`,`store_address`,`store_tel`,`store_gps_x`,`store_gps_y`,`store_ip`," +
                    "`sales_user`,`store_manager_user`,`sales_guide_user`,`sales_name`,`sales_url`,`store_manager_name`,`sales_guide_name`," +
                    "`member_id`,`member_name`,`member_mobile`,`member_url`,`transaction_id`,`device_info`,`appid`,`mch_id`,`trade_type`," +
                    "`fee_type`,`bank_type`,`time_end`,`coupon_total_money`,`coupon_count`,`coupon_id`,`coupon_fee_money`," +
                    "`customer_flag`,`company_flag`,`store_flag`,`collect_flag`,`ladbrand_flag`,`file_flag`)VALUES('"

                     + transaction.order_sn + "'," + Refund["refund_fee"].ToString() + ",'" + transaction.pay_type + "','" + transaction.pay_style + "','" +
                    transaction.pay_status + "','" + transaction.company + "','" + transaction.filale + "','" + transaction.store + "','" + transaction.cashier + "','"
                     + transaction.store_name + "','" + transaction.store_country + "','"
                     + transaction.store_province + "','" + transaction.store_city + "','" + transaction.store_area + "','" + transaction.store_address + "','" + transaction.store_tel + "','" + transaction.store_gps_x + "','" + transaction.store_gps_y + "', '"
                     + transaction.store_ip + "','" + transaction.sales_user + "','" + transaction.store_manager_user + "','" + transaction.sales_guide_user + "','" + transaction.sales_name + "','" + transaction.sales_url + "','" + transaction.store_manager_name + "','" + transaction.sales_guide_name + "','"
                     + transaction.member_id + "','" + transaction.member_name + "','" + transaction.member_mobile + "','" + transaction.member_url + "','" + transaction.transaction_id + "', '" + transaction.device_info + "', '" + transaction.appid + "', '" + transaction.mch_id + "', '"
                     + "1" + "', '" + transaction.fee_type + "', '" + transaction.bank_type + "', '" + transaction.time_end + "', '" + transaction.coupon_total_money + "', '" + transaction.coupon_count + "', '"
                     + transaction.coupon_id + "', '" + transaction.coupon_fee_money + "', '"
                     + transaction.customer_flag + "', '" + transaction.company_flag + "', '" + transaction.store_flag + "', '" + transaction.collect_flag + "', '" + transaction.ladbrand_flag + "', '" + transaction.file_flag + "')");

                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 会员充值
        /// </summary>
        private string memberrecharge(JObject Json)
        {
            // Runs a recharge in two remote steps. The first is vipcard/top_up on Store_Website
            // with key index 2. The second sends the same body with the t_key rebuilt from index 3
            // to the member's routed server. It returns JSON text with status 1 and the second
            // reply's message, or status 0 after logging the failed step to cashier_recharge_log.
            // Both steps add fields to the caller's JObject, so MemberRecharge sees store, action
            // and t_key in its json afterwards.
            superClass sclass = new superClass();

            int index = 2;
            // The licensed store is added to the body so that both requests carry it.
            Json["store"] = staticVariable.license.store;
            Json["action"] = "vipcard/top_up";
            Json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);
            JObject bank = sclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(Json), index).result;
            if (Convert.ToInt32(bank["status"]) == 1)
            {
                // Only t_key changes for the second request; action stays vipcard/top_up and store
                // remains in the body.
                index = 3;
                Json["t_key"] = index + "_" + sclass.AESDecrypt(staticVariable.T_Key[index]);
                // member_id must have at least four characters for Substring; a missing key throws
                // NullReferenceException here.
                RouteModel routeResult = RouteOperator.GetServerRouteByid(Json["member_id"].ToString().Substring(0, 4));
                string url = routeResult.url;
                JObject RefundBank = sclass.POSTInterface(url, JsonConvert.SerializeObject(Json), index, 2, Json["member_id"].ToString()).result;
                if (Convert.ToInt32(RefundBank["status"]) == 1)
                {
                    return "{\"status\":\"1\",\"message\":\"" + RefundBank["message"] + "\"}";
                }
                else
                {
                    // Records the member server's code and message, the routed url, the body
                    // without t_key, process 3, service '2' and the member_id, escaping the reply
                    // and request values. The first step already succeeded on Store_Website, and
                    // nothing here undoes it. DateTime.Now.ToString() follows the current
                    // culture's date format.
                    sclass.InsertMySQL("insert into `cashier_recharge_log` (`type`,`code`,`datetime`,`error_info`,`url`,`content`,`process`,`service`,`dataname`) values ('1','" + SqlEscape(Convert.ToString(RefundBank["code"])) + "','" + DateTime.Now.ToString() + "','" + SqlEscape(Convert.ToString(RefundBank["message"])) + "','" + url + "','" + LogContent(Json) + "','" + index + "','2','" + SqlEscape(Convert.ToString(Json["member_id"])) + "')");
                    return "{\"status\":\"0\",\"message\":\"" + RefundBank["message"] + "\"}";
                }
            }
            else
            {
                // A failure in the first step logs process 2 and the Store_Website url, and
                // supplies no service or dataname values.
                sclass.InsertMySQL("insert into `cashier_recharge_log` (`type`,`code`,`datetime`,`error_info`,`url`,`content`,`process`) values ('1','" + SqlEscape(Convert.ToString(bank["code"])) + "','" + DateTime.Now.ToString() + "','" + SqlEscape(Convert.ToString(bank["message"])) + "','" + staticVariable.Store_Website + "','" + LogContent(Json) + "','" + index + "')");
                return "{\"status\":\"0\",\"message\":\"" + bank["message"] + "\"}";
            }
        }

        /// <summary>
        ///网络重试线程代码段
        /// </summary>
        void CashNetwork()
        {
            //流水信息上传
            UploadOrderInfo mOrderInfoHandler = new UploadOrderInfo();
            // Runs on the thread that MemberRecharge starts and uploads the shared transaction
            // fields with "store" as the last argument. The time is computed again at upload, so
            // it can be later than the time_end written in the local insert.
            mOrderInfoHandler.upload_transaction(transaction.order_sn, transaction.pay_money, transaction.pay_point, transaction.pay_type, transaction.pay_style,
                transaction.pay_status, transaction.company, transaction.filale, transaction.store, transaction.cashier, transaction.store_name, transaction.store_country, transaction.store_province,
                transaction.store_city, transaction.store_area, transaction.store_address, transaction.store_tel,
                transaction.store_gps_x, transaction.store_gps_y, transaction.store_ip, transaction.sales_user, transaction.store_manager_user,
                transaction.sales_guide_user, transaction.sales_name, transaction.sales_url, transaction.store_manager_name,
                transaction.sales_guide_name, transaction.member_id, transaction.member_name, transaction.member_mobile,
                transaction.member_url, transaction.transaction_id,
                transaction.device_info, transaction.appid, transaction.mch_id, transaction.trade_type, transaction.fee_type,
                transaction.bank_type, Convert.ToInt32((DateTime.Now - DateStart).TotalSeconds).ToString(), transaction.coupon_total_money,
                transaction.coupon_count, transaction.coupon_id,
                transaction.coupon_fee_money, transaction.customer_flag, transaction.company_flag, transaction.store_flag,
                transaction.collect_flag, transaction.ladbrand_flag, transaction.file_flag, "store");
        }

        /// <summary>
        /// 打开报表
        /// </summary>
        /// <returns></returns>
        public bool OpenReport()
        {
            // Each call creates a new ReportForm window. Show returns at once without waiting for
            // the window to close, and the method always answers true.
            ReportForm mReportformHanlder = new ReportForm();
            mReportformHanlder.Topmost = true;
            mReportformHanlder.Show();
            return true;
        }

       

        /// <summary>
        /// 打开会员
        /// </summary>
        /// <returns></returns>
        public bool OpenMember()
        {
            // Member.Instance supplies one shared window, so repeated calls show that same window
            // again with its registration panel made visible.
            Member _member = Member.Instance;
            _member.registes_panel.Visibility = Visibility.Visible;
            _member.Topmost = true;
            _member.Show();
            return true;
        }

        public string InitService()
        {
            // Serializes a newly created EvbeVioInformation, so the reply holds whatever its
            // constructor sets.
            return JsonConvert.SerializeObject(new EvbeVioInformation());
        }

        public bool RefundOrder(string order_sn)
        {
            // Delegates to a new Refundment object and returns its result unchanged.
            return new Refundment().RefundOrder(order_sn);
        }
    }
}
