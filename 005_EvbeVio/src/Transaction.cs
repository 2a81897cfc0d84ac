/*
 * One row of the local table cashier_transaction_records (a recorded payment) and the record the
 * pages post to the servers. InsertTransctionBase<cashier_transaction_records> writes one column per
 * public property of the table class, so that class holds exactly the table's columns (id is
 * skipped by the insert); Transaction adds the fields that only the server posts carry.
 */
namespace EvbeVio
{
    /// <summary>
    /// InsertTransctionBase is given the whole Transaction object typed as this class, and the same
    /// object is then serialized for each post, so renaming a property here changes both the column
    /// written and the JSON key sent.
    /// </summary>
    public class cashier_transaction_records
    {
        public string order_sn { get; set; }
        /// <summary>
        /// In yuan, as entered on the payment page (Weixin sets it from PayMoney, not from the fen
        /// amount sent to WeChat).
        /// </summary>
        public decimal pay_money { get; set; }
        public decimal pay_point { get; set; }
        /// <summary>
        /// Filled from PublicEvevt.GetPay_Type(typeName); pay_style just below takes the page's own
        /// PayType, where 0 is customer-scans payment.
        /// </summary>
        public int pay_type { get; set; }
        public int pay_style { get; set; }
        public int pay_status { get; set; }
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
        /// <summary>
        /// From here to member_url the WeChat page writes the string "0" for every field, because
        /// it has no sales staff or member data.
        /// </summary>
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
        public string transaction_id { get; set; }
        public string device_info { get; set; }
        public string appid { get; set; }
        public string mch_id { get; set; }
        public string trade_type { get; set; }
        public string fee_type { get; set; }
        public string bank_type { get; set; }
        /// <summary>
        /// Holds a local timestamp from PublicEvevt.GetTimeStamp taken when the record is built,
        /// not the gateway's payment time.
        /// </summary>
        public string time_end { get; set; }
        public string coupon_total_money { get; set; }
        public string coupon_count { get; set; }
        public string coupon_id { get; set; }
        public string coupon_fee_money { get; set; }
        public string customer_flag { get; set; }
        public string company_flag { get; set; }
        public string store_flag { get; set; }
        public string collect_flag { get; set; }
        public string ladbrand_flag { get; set; }
        public string file_flag { get; set; }
    }

    /// <summary>
    /// Because it derives from the table class, one object can be written locally and then posted
    /// with these extra fields.
    /// </summary>
    public class Transaction : cashier_transaction_records
    {
        public string trade_no { get; set; }
        public string out_trade_no { get; set; }
        public string action { get; set; }
        /// <summary>
        /// Rewritten before each post in Weixin.Updaterecord with a different key prefix per
        /// destination, so it is only meaningful for the post that follows it.
        /// </summary>
        public string t_key { get; set; }
        public string fingerprint_template { get; set; }
    }
}
