/*
 * Holds the cashier client's shared state and record shapes: a static class of process-wide
 * settings, keys and session values, plus structs and a class for licence, login, failed-call and
 * service-reply data. None of it runs logic. Any code can read or overwrite the static fields at
 * any time, so their values depend on the order in which other code assigns them. Some field sets
 * repeat, such as the four key strings in staticVariable, License and SuperClassFile.
 */
namespace SuperClass
{
    using MySql.Data.MySqlClient;
    using Newtonsoft.Json;
    using System;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Principal;
    using System.Windows.Forms;

    /// <summary>
    /// Every field is public, static and writable, and the whole process shares it. Fields without
    /// an initializer start as null, 0 or false, and license and postlinkinfo start as default
    /// structs, until other code sets them.
    /// </summary>
    public static class staticVariable
    {
        public static bool CheckMySQL = false;
        public static string cashier = "10001M1";
        /// <summary>
        /// Points at the local MySQL database supercashier with the gbk character set. Because the
        /// field is not readonly, it can be replaced at run time.
        /// </summary>
        public static string ConnStr = "Database='supercashier';Data Source='localhost';User Id='root';Password='';charset='gbk';";
        public static string DecryptKey;
        public static string EncryptKey;
        public static int flag;
        public static string InterfaceKey;
        /// <summary>
        /// License is a struct held in a field, so its members can be assigned in place through
        /// staticVariable.license. Copying it to a local and editing the copy leaves the static
        /// value unchanged.
        /// </summary>
        public static License license;
        public static string loginname = null;
        public static string loginpassword = null;
        public static string MySQLKey;
        public static string OrderSN;
        public static decimal PayMoney;
        public static int PayType_id;
        public static PostLinkInfo postlinkinfo;
        public static string POSTKey;
        public static string rootDirectory = @"C:\SuperCashier\";
        public static int ScreenNum = 1;
        public static string trade_no;
        /// <summary>
        /// Key handed to PublicEvevt.CheckPrinter when the external cashier's order is printed.
        /// </summary>
        public static string use_md5_key;

        /// <summary>
        /// These are bare host names with no scheme or path.
        /// </summary>
        public static string API_Website = "api.payments.example";
        public static string Store_Website = "store.payments.example";
        public static string Collect_Website = "collect.payments.example";
        public static string customer_Website = "customer.payments.example";
        public static string Leadbrand_Website = "leadbrand.payments.example";
        public static string File_Website = "file.payments.example";
        public static string Company_Website = "company.payments.example";
        public static string NGO_Website = "ngo.payments.example";

        public static string iiv = "12345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890123456789012345678";
        public static string iKey = "12345678";
        public static string TokenKey = null;
        public static string[] T_Key = null;
    }

    /// <summary>
    /// Generic envelope for a service reply. Because it is a struct, default(FeedBack&lt;T&gt;) has
    /// status false, code 0, a null message and the default of T.
    /// </summary>
    public struct FeedBack<T>
    {
        public bool status { get; set; }
        public int code { get; set; }
        public T result { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Has the same fields as PostLinkInfo except feedbackInfo, fbInfo and t_key. As a class, it is
    /// passed by reference and can be null.
    /// </summary>
    public class cashier_net_error
    {
        public DateTime datatime { get; set; }
        public int process { get; set; }
        public string ip { get; set; }
        public string action { get; set; }
        public string content { get; set; }
        public int services { get; set; }
        public string dataname { get; set; }
        public string errorurl { get; set; }
        public string message { get; set; }
        public int status { get; set; }
        public int updatetime { get; set; }
        public int rows { get; set; }
        public string formname { get; set; }
        public int erroetype { get; set; }

    }

    /// <summary>
    /// Internal, so it is visible only inside this assembly.
    /// </summary>
    internal struct InterfaceINIFile
    {
        public string OrderNamePipe;
        public string MenberNamePipe;
        public string company;
        public string filiale;
        public string Store;
        public string Cashier;
        public string TokenKey;
    }

    /// <summary>
    /// In a default License every string is null and money_collection is 0.
    /// </summary>
    public struct License
    {
        public string aeskey;
        public string company;
        public string filiale;
        public string store;
        public string cashier;
        public string store_name;
        public string store_country;
        public string store_province;
        public string store_city;
        public string store_area;
        public string store_address;
        public string store_tel;
        public string store_gps_x;
        public string store_gps_y;
        public string cpu;
        public string hd;
        public string mac;
        public string mac2;
        public string activate_sn;
        public string torlarix_account;
        public string bank_account;
        public string equipment;
        public string install_user;
        public string install_name;
        public string install_mobile;
        public string starttime;
        public string endtime;
        public string iv;
        public string tokenkey;
        public string key;
        public string t_key;
        public int money_collection;
        public string EncryptKey;
        public string DecryptKey;
        public string POSTKey;
        public string MySQLKey;
        public string NamedPipeID;
        public string MenberNamePipeID;
        public string user_name;
        public string password;
    }

    public struct LoginInfo
    {
        public string loginname;
        public string loginpassword;
        public string mobile_phone;
        public string time;
        public string action;
        public string t_key;
    }

    /// <summary>
    /// Assigning this struct copies every field, so a changed copy does not update
    /// staticVariable.postlinkinfo.
    /// </summary>
    public struct PostLinkInfo
    {
        /// <summary>
        /// Holds DateTime.MinValue when the struct is left unfilled.
        /// </summary>
        public DateTime datatime;
        public int process;
        public string ip;
        public string action;
        public string content;
        public int services;
        public string dataname;
        public string feedbackInfo;
        public string fbInfo;
        public string t_key;
        public string errorurl;
        public string message;
        public int status;
        public int updatetime;
        public int rows;
        public string formname;
        public int erroetype;
    }

    /// <summary>
    /// These four fields are separate from the same-named fields in License and staticVariable, so
    /// setting one copy does not change the others.
    /// </summary>
    internal struct SuperClassFile
    {
        public string EncryptKey;
        public string DecryptKey;
        public string POSTKey;
        public string MySQLKey;
    }
}
