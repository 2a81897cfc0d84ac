/*
 * Holds the cashier program's settings in one object: staff permission switches, database login,
 * member point and upgrade rules, payment credentials, printer entries, panel locks and
 * recognition areas. setupSystem keeps one shared instance and turns it into JSON with Json.NET.
 * Json.NET writes public fields and public properties alike, so the member names here become the
 * keys of the stored file. The private _use_* fields reach the file only through their public
 * use_* properties. Those setters also raise PropertyChanged, so a bound view can follow the
 * payment method switches, while plain fields raise nothing when changed.
 */
using System;
using System.ComponentModel;

namespace SuperClass.SetupSystem
{
   /// <summary>
   /// Implements INotifyPropertyChanged, but only the use_* payment switches notify; the fields are
   /// read and written directly by whoever holds the shared instance in setupSystem.
   /// </summary>
   public class ConfigParameters : INotifyPropertyChanged
    {
       /// <summary>
       /// Internal, so instances are created inside this assembly, as SetSystem does when it
       /// serializes a fresh instance to write the defaults; the field initializers below are those
       /// defaults.
       /// </summary>
       internal ConfigParameters()
       {

       }
       /// <summary>
       /// Evaluated per instance at construction and matches the folder SetSystem writes
       /// SetupSystem.ini into; the trailing backslash lets a file name be appended directly, and a
       /// value loaded from the file replaces this one.
       /// </summary>
       public string rootDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+@"\SuperCashier\";//系统路径
       /// <summary>
       /// The permission switches are ints that default to 1, while the feature switches further
       /// down, such as inventory, guide and setpoint, default to 0.
       /// </summary>
       public int  salesmodifeprice = 1;//销售员权限： 销售员是否允许改价
       public int salesorder = 1;//销售员权限： 销售员是否允许挂单
       public int open_camera = 1;//销售员权限： 销售员是否允许启用摄像头
       public int  recharge = 1;//销售员权限： 销售员是否允许手动充值
       public int  refund = 1;//销售员权限： 销售员是否允许退货
       public int  managepassword = 1;//管理员权限： 管理员是否启动高级权限
       public int  guidepassword = 1;//导购员权限： 导购员是否启动高级权限
       public string vip_card = "0";//会员卡号 
       public string password = "0";//登录密码 
       public string ip = "127.0.0.1";//当前本机IP地址 
       public string database = "supercashier";//放弃不用 
       public string database_username = "root";//当前登录的数据库用户 
       public string database_password = "";//当前登录的数据库密码 
       public string Chartset = "gbk";//数据库编码格式
       public int delay = 90;//断电恢复的等待时间放弃不用
       public int inventory = 0;//控制库存 
       public int guide = 0;//设置导购 
       public int setpoint = 0;//开启或关闭会员优惠 
       /// <summary>
       /// Fields without an initializer, like this one and superpoint_money, cash_money, exp_money,
       /// superpoint and exp, start at zero and are stored as 0 until set.
       /// </summary>
       public decimal money;//积分规则 
      public int point = 0;//赠送积分 
       public int setsuperpoint = 0;//开启积分赠送 
       public decimal superpoint_money;//升级规则(会员消费多少升级一级) 
       public double superpoint;//会员升级等级 
       public int setcash = 0;//开启现金赠送 
       public decimal cash_money;//赠送规则（消费达到多少） 
       public int setexp = 0;//开启经验赠送 
       public decimal exp_money;//经验赠送规则（消费达到多少） 
       public double exp;//赠送经验 
       public decimal cash = 0;//赠送现金 
       public decimal reg_money = 0;//注册会员成为会员条件（单笔消费达到多少） 
       public int reg_point = 0;//注册会员成为会员条件（购物积分的赠送数量）
       public int reg_superpoint = 0;//注册会员成为会员条件（升级积分达到多少）
      /// <summary>
      /// Display names for the three staff roles; the matching staff ids further down start at 0.
      /// </summary>
      public string sales_user = "收银员";//销售员名称 
       public string salesman = "导购员";//营业员名称 
       public string store_manager_name = "店长";
       /// <summary>
       /// Strings without an initializer, including these and the payment credential fields below,
       /// start as null and are written to the JSON as null.
       /// </summary>
       public string alipay_code;//支付宝监听器 
       public string weixin_code;//微信监听器 
       public bool auto_money = false;//支付方式默认金额输入 
       /// <summary>
       /// Unset bools such as alipay_type and weixin_type start as false, the same as the ones
       /// given false explicitly.
       /// </summary>
       public bool alipay_type;//支付宝转入对公账户类型 
       public bool alipay_person_type = false;//支付宝转入对私账户类型 
       public bool weixin_type;//微信转入对公账户类型 
       public bool weixin_person_type = false;//微信转入对私账户类型  
       public string lock_password ="e1eaefff2b0db057ead93db2a5259b52" ;//锁定界面密码 
       /// <summary>
       /// edition and single_screen have no initializer, so both start at 0.
       /// </summary>
       public int edition; //appsoft 的具体值，即权限号 
       public string fingerprint_password;
       public string soft_version;//当前版本号 
       public string servicer_no;
       public string alipay_appid;//支付宝信息appid 
       public string alipay_partner;//支付宝信息partner 
       public string alipay_seller_email;//支付宝email 
       public string alipay_key;//支付宝key 
       public string alipay_certpath;//支付宝安全认证 
       public string weixin_appid; //微信支付appid 
       public string weixin_mchid;//微信支付mchid 
       public string weixin_key;//微信支付key 
       public string weixin_appsecret;//微信支付secret 
       public string weixin_certpath;//微信支付证书 

       public short single_screen;//是否开启单屏模式

       public int sales_id = 0;//销售员id
       public int sales_guide_id = 0;//导购员id
      
       public int store_manager_id = 0;//店长id
       /// <summary>
       /// The six printer entries have no initializer, so a default configuration stores them as
       /// null, and they stay null after loading unless the file holds an object for them.
       /// </summary>
       public Printers printer1;//小票打印机 
       public  Printers printer2;//后厨打印机1
       public  Printers printer3;//后厨打印机2
       public  Printers printer4;//后厨打印机3
       public  Printers printer5;//后厨打印机4
       public  Printers printer6;//后厨打印机5
       /// <summary>
       /// Fifteen numbered panel lock flags plus is_lock, all false by default and kept as plain
       /// fields with no change notification.
       /// </summary>
       public   bool panel_lock1 = false;//主界面上的是否加锁 
       public   bool panel_lock2 = false;//主界面上的是否加锁 
       public   bool panel_lock3 = false;//主界面上的是否加锁 
       public   bool panel_lock4 = false;//主界面上的是否加锁 
       public   bool panel_lock5 = false;//主界面上的是否加锁 
       public   bool panel_lock6 = false;//主界面上的是否加锁 
       public   bool panel_lock7 = false;//主界面上的是否加锁 
       public   bool panel_lock8 = false;//主界面上的是否加锁 
       public   bool panel_lock9 = false;//主界面上的是否加锁 
       public   bool panel_lock10 = false;//主界面上的是否加锁 
       public   bool panel_lock11 = false;//主界面上的是否加锁 
       public   bool panel_lock12 = false;//主界面上的是否加锁 
       public   bool panel_lock13 = false;//主界面上的是否加锁 
       public   bool panel_lock14 = false;//主界面上的是否加锁 
       public   bool panel_lock15 = false;//主界面上的是否加锁 
       public   bool is_lock = false;//主界面是否是锁定状态 


       /// <summary>
       /// Each *_opened flag pairs with the RecognizePoint of the same prefix below; by default the
       /// flags are false and the areas are null.
       /// </summary>
       public   bool pay_money_point_opened = false;//是否开启支付金额的自动识别
       public   bool order_sn_point_opened = false;//是否开启订单号的自动识别
       public   bool extra1_point_opened = false;//是否开启扩展项1的自动识别
       public   bool extra2_point_opened = false;//是否开启扩展项2的自动识别


       public   RecognizePoint  pay_money_point;//支付金额的识别区域
       public   RecognizePoint order_sn_point;//订单号的识别区域
       public   RecognizePoint extra1_point;//扩展项1的识别区域
       public   RecognizePoint extra2_point;//扩展项2的识别区域

       /// <summary>
       /// The four model strings default to null.
       /// </summary>
       public   string pos_model; //POS机一直话配置（默认固态，存储类型）
       public   string pos_model_extra;//POS机临时指定使用某个（默认固态，存储类型）
       public   string applepay_model; //ApplePay一直话配置（默认固态，存储类型）
       public   string applepay_model_extra;//ApplePay临时指定使用某个（默认固态，存储类型）


       /// <summary>
       /// Json.NET does not write private fields under its default rules; these values are saved
       /// and restored through the matching public use_* properties.
       /// </summary>
       private  bool _use_aliapy = false;
       private  bool  _use_weixin = false;
       private  bool  _use_pos = false;
       private  bool  _use_applepay =false;
       private  bool  _use_zhongan =false;
       private  bool  _use_member = false;
       private  bool  _use_point = false;
       private  bool  _use_ele = false;
       private  bool  _use_jdqianbao = false;
       private  bool  _use_jdbaitiao = false;
       private  bool  _use_baiduqianbao = false;
       private  bool  _use_wanlitong = false;
       private  bool  _use_dazhongdianping = false;
       private  bool  _use_yiqianbao = false;

       /// <summary>
       /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
       /// and the name string has to match the property name for a bound view to refresh.
       /// </summary>
       public   bool  use_aliapy { 
           get { return _use_aliapy; }
           set 
           { 
               _use_aliapy = value;
               this.OnPropertyChanged("use_aliapy");
           } 
       } //是否启用支付宝
       public   bool  use_weixin { 
           get { return _use_weixin; }
           set 
           { 
               _use_weixin = value;
               this.OnPropertyChanged("use_weixin");
           } 
       }//是否启用微信
       public   bool  use_pos { 
           get { return _use_pos; }
           set 
           { 
               _use_pos = value;
               this.OnPropertyChanged("use_pos");
           } 
       } //是否启用POS
       public   bool  use_applepay { 
           get { return _use_applepay; }
           set 
           { 
               _use_applepay = value;
               this.OnPropertyChanged("use_applepay");
           } 
       } //是否启用ApplePay
       public   bool use_zhongan { 
           get { return _use_zhongan; }
           set 
           { 
               _use_zhongan = value;
               this.OnPropertyChanged("use_zhongan");
           } 
       }//是否启用银联
       public   bool  use_member { 
          get { return _use_member; }
           set 
           { 
               _use_member = value;
               this.OnPropertyChanged("use_member");
           }
       } //是否启用会员支付
       public   bool  use_point { 
           get { return _use_point; }
           set 
           { 
               _use_point = value;
               this.OnPropertyChanged("use_point");
           } 
       }//是否启用积分支付
       public   bool use_ele { 
           get { return _use_ele; }
           set 
           { 
               _use_ele = value;
               this.OnPropertyChanged("use_ele");
           } 
       }//是否启用电子卡（饭堂专用）
       public   bool  use_jdqianbao { 
           get { return _use_jdqianbao; }
           set 
           { 
               _use_jdqianbao = value;
               this.OnPropertyChanged("use_jdqianbao");
           } 
       } //是否启用京东钱包
       public   bool  use_jdbaitiao { 
           get { return _use_jdbaitiao; }
           set 
           { 
               _use_jdbaitiao = value;
               this.OnPropertyChanged("use_jdbaitiao");
           } 
       }//是否启用京东白条
       public   bool  use_baiduqianbao { 
           get { return _use_baiduqianbao; }
           set 
           { 
               _use_baiduqianbao = value;
               this.OnPropertyChanged("use_baiduqianbao");
           } 
       }//是否启用百度钱包
       public   bool  use_wanlitong { 
           get { return _use_wanlitong; }
           set 
           { 
               _use_wanlitong = value;
               this.OnPropertyChanged("use_wanlitong");
           } 
       } //是否启用趣惠家/万里通
       public   bool  use_dazhongdianping { 
           get { return _use_dazhongdianping; }
           set 
           { 
               _use_dazhongdianping = value;
               this.OnPropertyChanged("use_dazhongdianping");
           } 
       }//是否启用悦拼惠/众惠/大众点评/大家惠
       /// <summary>
       /// Last of the fourteen use_* switches; each follows the same pattern of private field,
       /// public getter and notifying setter, and the public property is what puts it into the
       /// saved JSON.
       /// </summary>
       public   bool use_yiqianbao { 
           get { return _use_yiqianbao; }
           set 
           { 
               _use_yiqianbao = value;
               this.OnPropertyChanged("use_yiqianbao");
           } 
       }//是否启用上银e钱包

       /// <summary>
       /// A freshly deserialized instance has no subscribers, so the setter calls Json.NET makes
       /// while loading reach no handler.
       /// </summary>
       public event PropertyChangedEventHandler PropertyChanged;
       /// <summary>
       /// Raises PropertyChanged only when a handler is attached; being protected internal virtual,
       /// a subclass can override it and code in this assembly can call it.
       /// </summary>
       protected internal virtual void OnPropertyChanged(string propertyName)
       {
           if (this.PropertyChanged != null)
           {
               this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
           }
       }
    }
}
