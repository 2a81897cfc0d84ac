/*
 * One row of the local member table `cashier_users`, and the registration objects that member.xaml.cs
 * fills. superClass.InsertTransctionBase inserts every public property of cashier_users (except id)
 * into the table named after the type, so the columns are properties here and nothing else is.
 */
namespace EvbeVio
{
    public class cashier_users
    {
        public int user_id { get; set; }
        public string user_name { get; set; }
        public string name { get; set; }
        public string nickname { get; set; }
        public string password { get; set; }
        public string pay_password { get; set; }
        public string salt { get; set; }
        public string card_type { get; set; }
        public string id_card { get; set; }
        public string mobile_phone { get; set; }
        public string email { get; set; }
        public string birthday { get; set; }
        public string sex { get; set; }
        public string home_addr { get; set; }
        public string reg_ip { get; set; }
        public int reg_time { get; set; }
        public int add_time { get; set; }
        public string is_useable { get; set; }
        public string fingerprint_template { get; set; }
        public string fingerprint_img { get; set; }
        public string working_place { get; set; }
        public string sources { get; set; }
        public string nation { get; set; }
        public string expiry_date { get; set; }
        public string vip_card { get; set; }
        public string issuing_authority { get; set; }
        public string professional { get; set; }
        public int is_real_checked { get; set; }
        public string avatar { get; set; }
        public string mobile_fingerprint { get; set; }
        public decimal money { get; set; }
        public int integral { get; set; }
        public string discount { get; set; }
        public decimal cash_back { get; set; }
        public string card_level { get; set; }
        public string old_vip_card { get; set; }
        public int store_credit { get; set; }
    }

    /// <summary>
    /// The registration in progress: the body of reg/check_idcard and reg/register, and, as a
    /// cashier_users, the local row inserted after registering from the form.
    /// </summary>
    public class registvipcard : cashier_users
    {
        public int is_mobile;
        public int is_idcard;
        public int push_address;
        public int is_song_money;
        public int is_song_point;
        public string vip_name;
        public string vip_sex;
        public string vip_nation;
        public string vip_birthday;
        public string vip_address;
        public string vip_cardId;
        public string vip_police;
        public string vip_validDate;
        public string e_mail;
        public string weixin_no;
        public string qq_no;
        public string monthly_income;
        public string online_shopping;
        public string note;
        public string introducer;
        public string action;
        public string t_key;

        /// <summary>
        /// Copies the person's data into the table columns, as the ID-card path maps them
        /// explicitly before its insert.
        /// </summary>
        public void MySql()
        {
            name = vip_name;
            sex = vip_sex;
            id_card = vip_cardId;
            birthday = vip_birthday;
            home_addr = vip_address;
            nation = vip_nation;
            expiry_date = vip_validDate;
            issuing_authority = vip_police;
        }
    }

    /// <summary>
    /// Body of reg/edit_register and user/edit_register (card level, passwords, fingerprint).
    /// </summary>
    public class registvipcard_password
    {
        public string salt;
        public string card_no;
        public string pwd;
        public string paypwd;
        public string pwd_ok;
        public string paypwd_ok;
        public string old_vip_card;
        public string password;
        public string pay_password;
        public string fingerprint_template;
        public string card_level;
        public string discount;
        public string cash_back;
        public string action;
        public string t_key;
    }
}
