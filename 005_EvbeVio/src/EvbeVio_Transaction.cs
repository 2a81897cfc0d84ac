/*
 * Builds a finished sale as a flat JSON record and posts it to one or more servers. The static
 * transaction class holds process-wide defaults, and transaction2 copies several of them (company,
 * filale and the store_* fields) when it is constructed. upload_transaction fills a transaction2
 * from its parameters, then posts it to the shop server. For the "zhongan" service it always posts
 * to the member's home server and to the collection server as well. Otherwise it posts to the home
 * server only for a member id longer than four characters that has a known route, and follows up
 * with a post to the API server for some payment types. Only the shop server's reply decides the
 * return value.
 */
namespace EvbeVio
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Static initializers run once, when the type is first used, so order_sn, pay_money, pay_type
    /// and time_end keep the values of that moment until code assigns them again. Each new
    /// transaction2 reads company, filale and the store_* fields from here.
    /// </summary>
    public static class transaction
    {
        public static string sales_guide_user;
        public static string sales_guide_name;
        public static string order_sn = SuperClass.staticVariable.OrderSN;
        public static decimal pay_money = SuperClass.staticVariable.PayMoney;
        public static int pay_point = 0;
        public static string pay_type = SuperClass.staticVariable.PayType_id.ToString();
        public static string pay_style = "0";
        public static string pay_status = "0";
        public static string company = "";
        public static string filale = "";
        public static string store = SuperClass.staticVariable.license.store;
        /// <summary>
        /// cashier and device_info come from staticVariable.cashier, while EvbeVioInformation
        /// reads license.cashier.
        /// </summary>
        public static string cashier = SuperClass.staticVariable.cashier;
        public static string store_name = "";
        public static string store_country = "+86";
        public static string store_province = "";
        public static string store_city = "";
        public static string store_area = "";
        public static string store_address = "";
        public static string store_tel = "";
        public static string store_gps_x = "0";
        public static string store_gps_y = "0";
        public static string store_ip = "0";
        /// <summary>
        /// sales_user and sales_name both start from the setup's sales_user, and store_manager_user
        /// and store_manager_name both start from store_manager_name.
        /// </summary>
        public static string sales_user = SuperClass.SetupSystem.setupSystem.setupsystem.sales_user;
        public static string store_manager_user = SuperClass.SetupSystem.setupSystem.setupsystem.store_manager_name;
        public static string sales_name = SuperClass.SetupSystem.setupSystem.setupsystem.sales_user;
        public static string sales_url = "";
        public static string store_manager_name = SuperClass.SetupSystem.setupSystem.setupsystem.store_manager_name;
        public static string member_id = "";
        public static string member_name = "";
        public static string member_mobile = "";
        public static string member_url = "";
        public static string transaction_id = "0";
        public static string device_info = SuperClass.staticVariable.cashier;
        public static string appid = "";
        public static string mch_id = SuperClass.staticVariable.license.store;
        public static string trade_type = "0";
        public static string fee_type = "CNY";
        public static string bank_type = "";
        /// <summary>
        /// Counts seconds from 1970-01-01 08:00 to the local clock, which gives Unix time on a
        /// UTC+8 clock. For example, a local time of 1970-01-02 08:00 gives 86400. Convert.ToInt32
        /// rounds the fractional seconds. The value is fixed at type initialization, so it is not
        /// the time of each later sale unless it is reassigned.
        /// </summary>
        public static string time_end = Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1, 8, 0, 0)).TotalSeconds).ToString();
        public static string coupon_total_money = "0";
        public static string coupon_count = "0";
        public static string coupon_id = "";
        public static string coupon_fee_money = "0";
        public static string customer_flag = "0";
        public static string company_flag = "0";
        public static string store_flag = "0";
        public static string collect_flag = "0";
        public static string ladbrand_flag = "0";
        public static string file_flag = "0";
        public static string action = "0";
        public static string t_key = "0";
    }

    /// <summary>
    /// Json.NET serializes the public fields under their own names, so renaming a field changes the
    /// keys the servers receive. Most defaults are "0" rather than the empty strings used in
    /// transaction. Constructing an instance reads transaction's static fields, which also triggers
    /// their one-time initialization.
    /// </summary>
    public class transaction2
    {
        public string action = "0";
        public string appid = "0";
        public string bank_type = "0";
        public string cashier = SuperClass.staticVariable.cashier;
        public string collect_flag = "0";
        public string company = EvbeVio.transaction.company;
        public string company_flag = "0";
        public string coupon_count = "0";
        public string coupon_fee_money = "0";
        public string coupon_id = "0";
        public string coupon_total_money = "0";
        public string customer_flag = "0";
        public string device_info = SuperClass.staticVariable.cashier;
        public string fee_type = "CNY";
        public string file_flag = "0";
        public string filale = EvbeVio.transaction.filale;
        public string ladbrand_flag = "0";
        public string member_id = "0";
        public string member_mobile = "0";
        public string member_name = "0";
        public string member_url = "0";
        public string mch_id = SuperClass.staticVariable.license.store;
        public string order_sn = SuperClass.staticVariable.OrderSN;
        public decimal pay_money = SuperClass.staticVariable.PayMoney;
        /// <summary>
        /// pay_point starts at 0. The sales_guide_* fields stay null unless assigned, and Json.NET
        /// writes them as JSON null by default.
        /// </summary>
        public int pay_point;
        public string pay_status = "0";
        public string pay_style = "0";
        public string pay_type = SuperClass.staticVariable.PayType_id.ToString();
        public string sales_guide_name;
        public string sales_guide_user;
        public string sales_name = SuperClass.SetupSystem.setupSystem.setupsystem.sales_user;
        public string sales_url = "0";
        public string sales_user = SuperClass.SetupSystem.setupSystem.setupsystem.sales_user;
        public string store = SuperClass.staticVariable.license.store;
        public string store_address = EvbeVio.transaction.store_address;
        public string store_area = EvbeVio.transaction.store_area;
        public string store_city = EvbeVio.transaction.store_city;
        public string store_country = EvbeVio.transaction.store_country;
        public string store_flag = "0";
        public string store_gps_x = EvbeVio.transaction.store_gps_x;
        public string store_gps_y = EvbeVio.transaction.store_gps_y;
        public string store_ip = EvbeVio.transaction.store_ip;
        public string store_manager_name = SuperClass.SetupSystem.setupSystem.setupsystem.store_manager_name;
        public string store_manager_user = SuperClass.SetupSystem.setupSystem.setupsystem.store_manager_name;
        public string store_name = EvbeVio.transaction.store_name;
        public string store_province = EvbeVio.transaction.store_province;
        public string store_tel = EvbeVio.transaction.store_tel;
        public string t_key = "0";
        /// <summary>
        /// time_end starts at "0" here, not at the time computed in transaction.
        /// </summary>
        public string time_end = "0";
        public string trade_type = "0";
        public string transaction_id = "0";
    }

    internal class UploadOrderInfo
    {
        /// <summary>
        /// Provides AESDecrypt for the request keys and POSTInterface for every post in this class.
        /// </summary>
        private SuperClass.superClass superclass = new SuperClass.superClass();

        /// <summary>
        /// Copies each parameter into a new transaction2 field of the same name and posts it. The
        /// method returns true only when the shop server's reply has status 1. The replies from the
        /// home, collection and API servers never change the result, and all their posts are made
        /// on the caller's thread. services_type defaults to "store"; only "zhongan" is treated
        /// specially.
        /// </summary>
        public bool upload_transaction(string order_sn, decimal pay_money, int pay_point, string pay_type, string pay_style, string pay_status, string company, string filale, string store, string cashier, string store_name, string store_country, string store_province, string store_city, string store_area, string store_address, string store_tel, string store_gps_x, string store_gps_y, string store_ip, string sales_user, string store_manager_user, string sales_guide_user, string sales_name, string sales_url, string store_manager_name, string sales_guide_name, string member_id, string member_name, string member_mobile, string member_url, string transaction_id, string device_info, string appid, string mch_id, string trade_type, string fee_type, string bank_type, string time_end, string coupon_total_money, string coupon_count, string coupon_id, string coupon_fee_money, string customer_flag, string company_flag, string store_flag, string collect_flag, string ladbrand_flag, string file_flag, string services_type = "store")
        {
            bool shopAccepted = false;
            transaction2 transaction = new transaction2();
            transaction.order_sn = order_sn;
            transaction.pay_money = pay_money;
            transaction.pay_point = pay_point;
            transaction.pay_type = pay_type;
            transaction.pay_style = pay_style;
            transaction.pay_status = pay_status;
            transaction.company = company;
            transaction.filale = filale;
            transaction.store = store;
            transaction.cashier = cashier;
            transaction.store_name = store_name;
            transaction.store_country = store_country;
            transaction.store_province = store_province;
            transaction.store_city = store_city;
            transaction.store_area = store_area;
            transaction.store_address = store_address;
            transaction.store_tel = store_tel;
            transaction.store_gps_x = store_gps_x;
            transaction.store_gps_y = store_gps_y;
            transaction.store_ip = store_ip;
            transaction.sales_user = sales_user;
            transaction.store_manager_user = store_manager_user;
            transaction.sales_guide_user = sales_guide_user;
            transaction.sales_name = sales_name;
            transaction.sales_url = sales_url;
            transaction.store_manager_name = store_manager_name;
            transaction.sales_guide_name = sales_guide_name;
            transaction.member_id = member_id;
            transaction.member_name = member_name;
            transaction.member_mobile = member_mobile;
            transaction.member_url = member_url;
            transaction.transaction_id = transaction_id;
            transaction.device_info = device_info;
            transaction.appid = appid;
            transaction.mch_id = mch_id;
            transaction.trade_type = trade_type;
            transaction.fee_type = fee_type;
            transaction.bank_type = bank_type;
            transaction.time_end = time_end;
            transaction.coupon_total_money = coupon_total_money;
            transaction.coupon_count = coupon_count;
            transaction.coupon_id = coupon_id;
            transaction.coupon_fee_money = coupon_fee_money;
            transaction.customer_flag = customer_flag;
            transaction.company_flag = company_flag;
            transaction.store_flag = store_flag;
            transaction.collect_flag = collect_flag;
            transaction.ladbrand_flag = ladbrand_flag;
            transaction.file_flag = file_flag;
            transaction.action = "order/add_store_transaction_records";
            int index = 1;
            // The t_key is the index, an underscore and the decrypted T_Key entry at that index;
            // for example, index 1 gives "1_" plus the decrypted T_Key[1]. The same index is
            // passed to POSTInterface, so the key entry and the call must use the same number.
            transaction.t_key = index + "_" + this.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[index]);
            // A status of 1 sets shopAccepted. Any other status leaves the method returning false, but the
            // later posts are still made.
            if (Convert.ToInt32(this.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, JsonConvert.SerializeObject(transaction), index, 0, "0").result["status"]) == 1)
            {
                shopAccepted = true;
            }
            // On this path the home-server and collection posts run whatever the shop post
            // returned. The early return skips the trade_type reset at the end.
            if (services_type == "zhongan")
            {
                index = 3;
                transaction.action = "transactions/add_store_transaction_records";
                // The route is looked up from the first four characters of member_id; for example,
                // "12345678" gives "1234". An empty or short id, or a "false" url, skips the
                // home-server post.
                string url = (!string.IsNullOrEmpty(transaction.member_id) && (transaction.member_id.Length >= 4)) ? SuperClass.Route.RouteOperator.GetServerRouteByid(transaction.member_id.Substring(0, 4)).url : "false";
                transaction.t_key = index + "_" + this.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[index]);
                // The home server's status is converted but not used.
                if (url != "false")
                {
                    Convert.ToInt32(this.superclass.POSTInterface(url, JsonConvert.SerializeObject(transaction), index, 2, transaction.member_id).result["status"]);
                }
                index = 4;
                transaction.action = "order/add_store_transaction_records";
                // The same object is reused, so action and t_key must be overwritten before each
                // serialization, or the next post would carry the previous target's values.
                transaction.t_key = index + "_" + this.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[index]);
                // Goes to Collect_Website with key index 4. Its status is also discarded.
                Convert.ToInt32(this.superclass.POSTInterface(SuperClass.staticVariable.Collect_Website, JsonConvert.SerializeObject(transaction), index, 1, "10011").result["status"]);
                return shopAccepted;
            }
            // Needs a member_id of five or more characters; a four-character id such as "1234" is
            // skipped. Comparing null with "" does not throw in C#, so the check order is
            // harmless.
            if (((transaction.member_id != "") && (transaction.member_id != null)) && (transaction.member_id.Length > 4))
            {
                string url = SuperClass.Route.RouteOperator.GetServerRouteByid(transaction.member_id.Substring(0, 4)).url;
                // A url of "false" from the route lookup means no home server was found, and the
                // member posts are skipped.
                if (url != "false")
                {
                    index = 3;
                    transaction.action = "transactions/add_store_transaction_records";
                    transaction.t_key = index + "_" + this.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[index]);
                    // The API-server follow-up is made only after the home server accepts the
                    // record with status 1.
                    if (Convert.ToInt32(this.superclass.POSTInterface(url, JsonConvert.SerializeObject(transaction), index, 2, transaction.member_id).result["status"]) == 1)
                    {
                        // The follow-up is sent only when pay_type is "10" and pay_style is "2" or
                        // "3". For example, pay_type "10" with pay_style "1" sends nothing more.
                        if (transaction.pay_type == "10")
                        {
                            if ((transaction.pay_style == "3") || (transaction.pay_style == "2"))
                            {
                                transaction.action = "order/add_store_transaction_records";
                                // Key index 5 is written as a literal both here and in the
                                // POSTInterface call; index still holds 3, so both literals must
                                // change together.
                                transaction.t_key = 5 + "_" + this.superclass.AESDecrypt(SuperClass.staticVariable.T_Key[5]);
                                Convert.ToInt32(this.superclass.POSTInterface(SuperClass.staticVariable.API_Website, JsonConvert.SerializeObject(transaction), 5, 0, "0").result["status"]);
                            }
                        }
                    }
                }
            }
            // Resets the shared static trade_type, not the field on this record. transaction2
            // starts trade_type at its own literal "0", so this affects only code that reads
            // transaction.trade_type.
            EvbeVio.transaction.trade_type = "0";
            return shopAccepted;
        }
    }
}
