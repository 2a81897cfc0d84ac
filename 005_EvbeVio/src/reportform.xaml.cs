/*
 * Runs the report window. On opening it chooses the web service or the local MySQL database as the
 * data source and records the choice in IsSql. It then starts a chain of worker threads that fills
 * one summary row and one chart array for each period: today, seven days, month and quarter. The
 * period buttons only swap which row and array are bound. Sliding panels page through transactions
 * or shopping orders by editing the grid tables in place, and clicking a row opens a detail
 * overlay. Every web request is serialised from the one shared Chart_Info object, so its page,
 * keyword, order_sn and trade_type fields carry state from one call to the next.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Newtonsoft.Json;
using System.Windows.Controls.DataVisualization.Charting;
using SuperClass;

namespace EvbeVio
{
    /// <summary>
    /// reportform.xaml 的交互逻辑
    /// </summary>
    public partial class ReportForm : Window
    {
        #region 变量声明

        /// <summary>
        /// Toast timer: MessageInfo shows the message label and starts it, and errorMessage_Tick
        /// hides the label and stops it on the first tick. The constructor attaches the handler and
        /// sets the one-second interval.
        /// </summary>
        DispatcherTimer errorMessage = new DispatcherTimer();
        /// <summary>
        /// Period summary tables. Each holds a single row 0 with the 19 string columns added in the
        /// constructor. The ChartInfo_* or DB_* chain fills them, and Report_Info swaps them into
        /// the bindings of info_panel, lb1, lb2 and lb2a.
        /// </summary>
        private DataTable dt_day = new DataTable();
        private DataTable dt_week = new DataTable();
        private DataTable dt_month = new DataTable();
        private DataTable dt_quarter = new DataTable();
        /// <summary>
        /// Backs transaction_table through its DefaultView. Its rows are reused across pages rather
        /// than rebuilt: a reload overwrites existing rows, appends missing ones or trims extras
        /// from the end, so the grid stays bound to the same view.
        /// </summary>
        private DataTable dt_transaction = new DataTable();
        /// <summary>
        /// Holds at most one row, created the first time a transaction detail opens and bound to
        /// transaction_list1. Each later opening overwrites row 0 in place.
        /// </summary>
        private DataTable dt_transaction_detail = new DataTable();
        /// <summary>
        /// Backs shopping_table and follows the same overwrite, append and trim reuse as
        /// dt_transaction.
        /// </summary>
        private DataTable dt_shopping = new DataTable();
        /// <summary>
        /// Shared by shopping_detail_table and pay_detail_table. Goods lines fill columns 0 to 5
        /// and payment lines fill columns 6 and 7 of the same rows, paired by position.
        /// </summary>
        private DataTable dt_shopping_detail = new DataTable();
        /// <summary>
        /// Scratch result of Get_way. It holds the label just matched, or an empty string when the
        /// label fell through to the default case. The summary loops read it straight after each
        /// Get_way call to pick the chart bar, so Get_way and that loop must stay adjacent.
        /// </summary>
        private string pay_way = "";    //支付方式
        /// <summary>
        /// The period button that is highlighted now. Report_Info resets its background and then
        /// points it at the newly chosen button.
        /// </summary>
        private Label report;

        /// <summary>
        /// Slots for the first summary load and the rest of the period chain. Each slot's old
        /// thread is aborted before a new one replaces it, so each slot has at most one live
        /// thread.
        /// </summary>
        private Thread MainPay_Thread = null;
        private Thread week_thread = null;
        private Thread month_thread = null;
        private Thread quarter_thread = null;

        /// <summary>
        /// List loaders. Transaction_IsLocal and Shopping_IsLocal abort the previous thread in the
        /// slot before starting a new page load.
        /// </summary>
        private Thread transaction_thread = null;
        private Thread shopping_thread = null;
        /// <summary>
        /// Held while the shared info object's request fields are set and serialised.
        /// </summary>
        private readonly object info_lock = new object();
        #endregion

        /// <summary>
        /// Sets the shared info object's period, action and key and serialises it while holding
        /// info_lock, so a request body cannot take fields that another thread is writing.
        /// </summary>
        private string RequestBody(DateTime start, DateTime end, string action)
        {
            lock (info_lock)
            {
                info.time_start = PublicEvevt.GetTimeStamp(start);
                info.time_end = PublicEvevt.GetTimeStamp(end);
                info.action = action;
                info.t_key = PublicEvevt.GetTKey();
                return JsonConvert.SerializeObject(info);
            }
        }

        /// <summary>
        /// Period start points, computed once in the constructor and not refreshed while the window
        /// stays open. start_time is the start of the period used by list and detail queries. It is
        /// reset only by Report_Info.
        /// </summary>
        private DateTime day_time;     //当天
        private DateTime week_time;     //时间：最近七日
        private DateTime month_time;    //当月
        private DateTime quarter_time;  //当季
        /// <summary>
        /// end_time is the last second of today. It is the inclusive upper bound for every period,
        /// so all four windows end together.
        /// </summary>
        private DateTime start_time;
        private DateTime end_time;

        /// <summary>
        /// colorful marks the chosen period button. colorbutton is white at alpha 5, nearly
        /// transparent, and restores the button that was chosen before.
        /// </summary>
        private System.Windows.Media.Brush transparent = System.Windows.Media.Brushes.Transparent;     //透明
        private System.Windows.Media.Brush colorful = new SolidColorBrush(Color.FromRgb(178, 207, 255));    //颜色
        private System.Windows.Media.Brush colorbutton = new SolidColorBrush(Color.FromArgb(5, 255, 255, 255));    //按钮颜色

        /// <summary>
        /// Chart data for today, with one bar per method in this fixed display order. The last
        /// entry is the catch-all bar, which accumulates every amount whose label Get_way did not
        /// recognise. The labels must equal the strings that PublicEvevt.GetPayType returns and
        /// that Get_way switches on. A label that Get_way recognises but that is missing here gets
        /// no bar at all.
        /// </summary>
        private KeyValuePair<string, double>[] kv_today = new KeyValuePair<string, double>[16]
        {
            new KeyValuePair<string, double>("现金",0.0),
            new KeyValuePair<string, double>("支付宝",0.0),
            new KeyValuePair<string, double>("微信",0.0),
            new KeyValuePair<string, double>("众安信用",0.0),
            new KeyValuePair<string, double>("壹钱包",0.0),
            new KeyValuePair<string, double>("万里通",0.0),
            new KeyValuePair<string, double>("银行卡",0.0),
            new KeyValuePair<string, double>("店铺积分",0.0),
            new KeyValuePair<string, double>("会员卡",0.0),
            new KeyValuePair<string, double>("大众点评",0.0),
            new KeyValuePair<string, double>("饿了么",0.0),
            new KeyValuePair<string, double>("百度钱包",0.0),
            new KeyValuePair<string, double>("ApplePay",0.0),
            new KeyValuePair<string, double>("京东钱包",0.0),
            new KeyValuePair<string, double>("快钱",0),
            new KeyValuePair<string, double>("其它",0.0)
        };

        /// <summary>
        /// Same sixteen bars as kv_today for the seven-day window. ChartInfo_week or DB_Week fills
        /// it, and it is shown only after the seven-day button is pressed.
        /// </summary>
        private KeyValuePair<string, double>[] kv_week = new KeyValuePair<string, double>[16]
        {
            new KeyValuePair<string, double>("现金",0.0),
            new KeyValuePair<string, double>("支付宝",0.0),
            new KeyValuePair<string, double>("微信",0.0),
            new KeyValuePair<string, double>("众安信用",0.0),
            new KeyValuePair<string, double>("壹钱包",0.0),
            new KeyValuePair<string, double>("万里通",0.0),
            new KeyValuePair<string, double>("银行卡",0.0),
            new KeyValuePair<string, double>("店铺积分",0.0),
            new KeyValuePair<string, double>("会员卡",0.0),
            new KeyValuePair<string, double>("大众点评",0.0),
            new KeyValuePair<string, double>("饿了么",0.0),
            new KeyValuePair<string, double>("百度钱包",0.0),
            new KeyValuePair<string, double>("ApplePay",0.0),
            new KeyValuePair<string, double>("京东钱包",0.0),
            new KeyValuePair<string, double>("快钱",0),
            new KeyValuePair<string, double>("其它",0.0)
        };

        /// <summary>
        /// Month bars, filled by ChartInfo_month or DB_Month and shown through threadItem(3).
        /// </summary>
        private KeyValuePair<string, double>[] kv_month = new KeyValuePair<string, double>[16]
        {
            new KeyValuePair<string, double>("现金",0.0),
            new KeyValuePair<string, double>("支付宝",0.0),
            new KeyValuePair<string, double>("微信",0.0),
            new KeyValuePair<string, double>("众安信用",0.0),
            new KeyValuePair<string, double>("壹钱包",0.0),
            new KeyValuePair<string, double>("万里通",0.0),
            new KeyValuePair<string, double>("银行卡",0.0),
            new KeyValuePair<string, double>("店铺积分",0.0),
            new KeyValuePair<string, double>("会员卡",0.0),
            new KeyValuePair<string, double>("大众点评",0.0),
            new KeyValuePair<string, double>("饿了么",0.0),
            new KeyValuePair<string, double>("百度钱包",0.0),
            new KeyValuePair<string, double>("ApplePay",0.0),
            new KeyValuePair<string, double>("京东钱包",0.0),
            new KeyValuePair<string, double>("快钱",0),
            new KeyValuePair<string, double>("其它",0.0)
        };

        /// <summary>
        /// Quarter bars, filled by ChartInfo_quarter or DB_Quarter and shown through threadItem(4).
        /// </summary>
        private KeyValuePair<string, double>[] kv_quarter = new KeyValuePair<string, double>[16]
        {
            new KeyValuePair<string, double>("现金",0.0),
            new KeyValuePair<string, double>("支付宝",0.0),
            new KeyValuePair<string, double>("微信",0.0),
            new KeyValuePair<string, double>("众安信用",0.0),
            new KeyValuePair<string, double>("壹钱包",0.0),
            new KeyValuePair<string, double>("万里通",0.0),
            new KeyValuePair<string, double>("银行卡",0.0),
            new KeyValuePair<string, double>("店铺积分",0.0),
            new KeyValuePair<string, double>("会员卡",0.0),
            new KeyValuePair<string, double>("大众点评",0.0),
            new KeyValuePair<string, double>("饿了么",0.0),
            new KeyValuePair<string, double>("百度钱包",0.0),
            new KeyValuePair<string, double>("ApplePay",0.0),
            new KeyValuePair<string, double>("京东钱包",0.0),
            new KeyValuePair<string, double>("快钱",0),
            new KeyValuePair<string, double>("其它",0.0)
        };
        //流水
		Chart_Info info = new Chart_Info();
        /// <summary>
        /// Target Canvas.Left of reform_panel, which also serves as the view state. -798 means the
        /// transaction list is in view, 798 the shopping list and 0 the summary. Report_Info,
        /// Flip_MouseLeftButtonUp and search_KeyDown branch on these exact values, so a changed
        /// offset must be changed everywhere. RightPoint is the position the slide animation starts
        /// from.
        /// </summary>
        private double LeftPoint;
        private double RightPoint;
        /// <summary>
        /// True while a web list request is in flight. Transaction_IsLocal and Shopping_IsLocal
        /// refuse to start another web load until it clears, so quick repeated clicks are dropped
        /// rather than queued.
        /// </summary>
        private bool pd = false;
        /// <summary>
        /// Page count of whichever list loaded last, used as the upper bound when flipping forward.
        /// Every successful load clamps it to at least 1.
        /// </summary>
        private int total_page = 0;
        /// <summary>
        /// Labels for the order type code, indexed by the numeric type. Index 8 is also the web
        /// loader's fallback when a type cannot be mapped.
        /// </summary>
        private string[] order_type = new string[16];

        /// <summary>
        /// Labels for the order payment state o_pay, indexed by values 0 to 7.
        /// </summary>
        private string[] order_pay = new string[8];
        /// <summary>
        /// Data source chosen in the constructor: 0 is the web service, 1 the local database, and
        /// -1 means neither was available. With -1 the list and detail loaders do nothing, because
        /// every branch tests for 0 or 1.
        /// </summary>
        private int IsSql = -1;

        /// <summary>
        /// Builds the table schemas, computes the period boundaries and labels, and starts the
        /// first summary load from whichever source is chosen. All of this happens before the
        /// window is shown.
        /// </summary>
        public ReportForm()
        {
            this.InitializeComponent();
            // report_1, the today button, starts as the recorded highlight, so the first period
            // switch has a button to reset.
            report = report_1;

            // Midnight today, the start of the today window.
            day_time = DateTime.Today;
            // Midnight six days ago. Subtracting the current hour, minute and second from "now
            // minus six days" leaves that date at the start of the day. The window therefore
            // covers seven calendar days including today.
            DateTime dt = DateTime.Now;
            dt = dt.AddDays(-6);
            dt = dt.AddHours(-DateTime.Now.Hour);
            dt = dt.AddMinutes(-DateTime.Now.Minute);
            week_time = dt.AddSeconds(-DateTime.Now.Second);
            // First day of the current month at midnight. Stepping back Day - 1 days lands on day
            // 1: on day 17 it steps back 16 days, then the time-of-day parts are subtracted.
            dt = DateTime.Now;
            dt = dt.AddDays(1 - DateTime.Now.Day);
            dt = dt.AddHours(-DateTime.Now.Hour);
            dt = dt.AddMinutes(-DateTime.Now.Minute);
            month_time = dt.AddSeconds(-DateTime.Now.Second);
            // Quarter start. (Month - 1) % 3 counts the months already passed in the current
            // quarter: in month 5 it is 1, so the date moves back to month 4. It then moves to day
            // 1, and the string round trip through "yyyy-MM-dd 00:00:00" forces midnight.
            dt = DateTime.Now;
            int month_length = (DateTime.Now.Month - 1) % 3; ;
            dt = dt.AddMonths(0 - month_length);
            dt = dt.AddDays(1 - DateTime.Now.Day);
            quarter_time = Convert.ToDateTime(dt.ToString("yyyy-MM-dd") + " 00:00:00");
            // The list queries start on today until a period button moves start_time.
            start_time = DateTime.Today;
            // Midnight tomorrow minus one second, i.e. 23:59:59 today, so queries using <= include
            // the whole of today.
            dt = DateTime.Today;
            end_time = dt.AddDays(1).AddSeconds(-1);

            // Every writer addresses these columns by index, so their order is a contract. Column
            // 0 is the net total, 1 the trade count, 2 to 16 one payment method each as mapped in
            // Get_way, 17 refunds and 18 the catch-all. Inserting or reordering a column shifts
            // every index used in Get_way and in the ChartInfo_* and DB_* methods.
            dt_day.Columns.Add("总收入", System.Type.GetType("System.String"));
            dt_day.Columns.Add("交易次数", System.Type.GetType("System.String"));
            dt_day.Columns.Add("支付宝", System.Type.GetType("System.String"));
            dt_day.Columns.Add("微信", System.Type.GetType("System.String"));
            dt_day.Columns.Add("银行卡", System.Type.GetType("System.String"));
            dt_day.Columns.Add("现金", System.Type.GetType("System.String"));
            dt_day.Columns.Add("ApplePay", System.Type.GetType("System.String"));  
            dt_day.Columns.Add("众安", System.Type.GetType("System.String"));
            dt_day.Columns.Add("会员卡", System.Type.GetType("System.String"));
            dt_day.Columns.Add("积分", System.Type.GetType("System.String"));   
            dt_day.Columns.Add("饿了么", System.Type.GetType("System.String")); 
            dt_day.Columns.Add("万里通", System.Type.GetType("System.String"));
            dt_day.Columns.Add("大众点评", System.Type.GetType("System.String"));  
            dt_day.Columns.Add("壹钱包", System.Type.GetType("System.String"));
            dt_day.Columns.Add("京东钱包", System.Type.GetType("System.String"));
            dt_day.Columns.Add("百度钱包", System.Type.GetType("System.String"));
            dt_day.Columns.Add("快钱", System.Type.GetType("System.String"));
            dt_day.Columns.Add("退款金额", System.Type.GetType("System.String"));
            dt_day.Columns.Add("其它", System.Type.GetType("System.String"));

            // Same 19 columns in the same order as dt_day. Get_way writes the same indices into
            // all four period tables and depends on identical layouts.
            dt_week.Columns.Add("总收入", System.Type.GetType("System.String"));
            dt_week.Columns.Add("交易次数", System.Type.GetType("System.String"));
            dt_week.Columns.Add("支付宝", System.Type.GetType("System.String"));
            dt_week.Columns.Add("微信", System.Type.GetType("System.String"));
            dt_week.Columns.Add("银行卡", System.Type.GetType("System.String"));
            dt_week.Columns.Add("现金", System.Type.GetType("System.String"));
            dt_week.Columns.Add("ApplePay", System.Type.GetType("System.String"));
            dt_week.Columns.Add("众安", System.Type.GetType("System.String"));
            dt_week.Columns.Add("会员卡", System.Type.GetType("System.String"));
            dt_week.Columns.Add("积分", System.Type.GetType("System.String"));
            dt_week.Columns.Add("饿了么", System.Type.GetType("System.String"));
            dt_week.Columns.Add("万里通", System.Type.GetType("System.String")); 
            dt_week.Columns.Add("大众点评", System.Type.GetType("System.String"));
            dt_week.Columns.Add("壹钱包", System.Type.GetType("System.String"));
            dt_week.Columns.Add("京东钱包", System.Type.GetType("System.String"));
            dt_week.Columns.Add("百度钱包", System.Type.GetType("System.String"));
            dt_week.Columns.Add("快钱", System.Type.GetType("System.String"));
            dt_week.Columns.Add("退款金额", System.Type.GetType("System.String"));
            dt_week.Columns.Add("其它", System.Type.GetType("System.String"));

            // Month table, same layout.
            dt_month.Columns.Add("总收入", System.Type.GetType("System.String"));
            dt_month.Columns.Add("交易次数", System.Type.GetType("System.String"));
            dt_month.Columns.Add("支付宝", System.Type.GetType("System.String"));
            dt_month.Columns.Add("微信", System.Type.GetType("System.String"));
            dt_month.Columns.Add("银行卡", System.Type.GetType("System.String"));
            dt_month.Columns.Add("现金", System.Type.GetType("System.String"));
            dt_month.Columns.Add("ApplePay", System.Type.GetType("System.String"));
            dt_month.Columns.Add("众安", System.Type.GetType("System.String"));
            dt_month.Columns.Add("会员卡", System.Type.GetType("System.String"));
            dt_month.Columns.Add("积分", System.Type.GetType("System.String"));
            dt_month.Columns.Add("饿了么", System.Type.GetType("System.String"));
            dt_month.Columns.Add("万里通", System.Type.GetType("System.String"));  
            dt_month.Columns.Add("大众点评", System.Type.GetType("System.String"));
            dt_month.Columns.Add("壹钱包", System.Type.GetType("System.String"));
            dt_month.Columns.Add("京东钱包", System.Type.GetType("System.String")); 
            dt_month.Columns.Add("百度钱包", System.Type.GetType("System.String"));
            dt_month.Columns.Add("快钱", System.Type.GetType("System.String"));
            dt_month.Columns.Add("退款金额", System.Type.GetType("System.String"));
            dt_month.Columns.Add("其它", System.Type.GetType("System.String"));

            // Quarter table, same layout.
            dt_quarter.Columns.Add("总收入", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("交易次数", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("支付宝", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("微信", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("银行卡", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("现金", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("ApplePay", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("众安", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("会员卡", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("积分", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("饿了么", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("万里通", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("大众点评", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("壹钱包", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("京东钱包", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("百度钱包", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("快钱", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("退款金额", System.Type.GetType("System.String"));
            dt_quarter.Columns.Add("其它", System.Type.GetType("System.String"));

            // Transaction list columns in the order the loaders write them: 0 running number, 1
            // order number, 2 paid, 3 refunded, 4 points, 5 method, 6 currency, 7 direction, 8
            // settlement state, 9 time. The selection handler reads column 1.
            dt_transaction.Columns.Add("序号", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("订单号", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("付款金额", System.Type.GetType("System.String"));   
            dt_transaction.Columns.Add("退款金额", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("积分支付金额", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("付款方式", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("币种", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("交易类型", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("支付状态", System.Type.GetType("System.String"));
            dt_transaction.Columns.Add("交易时间", System.Type.GetType("System.String"));

            // Binding the view once is enough, because the loaders edit this table in place
            // instead of replacing it.
            transaction_table.ItemsSource = dt_transaction.DefaultView;

            // Detail fields addressed by index 0 to 12 in Transaction_Detail and
            // DB_Transaction_Detail. This order must match both writers.
            dt_transaction_detail.Columns.Add("付款方式", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("金额", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("订单号", System.Type.GetType("System.String"));  
            dt_transaction_detail.Columns.Add("收银员", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("会员号", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("商家名称", System.Type.GetType("System.String"));    
            dt_transaction_detail.Columns.Add("收银机编号", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("付款银行", System.Type.GetType("System.String"));
            dt_transaction_detail.Columns.Add("电话", System.Type.GetType("System.String"));        
            dt_transaction_detail.Columns.Add("交易类型", System.Type.GetType("System.String"));        
            dt_transaction_detail.Columns.Add("交易码", System.Type.GetType("System.String"));   
            dt_transaction_detail.Columns.Add("交易时间", System.Type.GetType("System.String"));      
            dt_transaction_detail.Columns.Add("地址", System.Type.GetType("System.String"));
            
            // Order list columns. The selection handler reads 1 for the order number, 2 for the
            // time, 3 plus 4 for the total, and 5 for the item count.
            dt_shopping.Columns.Add("序号", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("订单号", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("时间", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("消费金额", System.Type.GetType("System.String"));  
            dt_shopping.Columns.Add("积分抵现", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("商品数量", System.Type.GetType("System.String"));   
            dt_shopping.Columns.Add("订单类型", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("会员卡号", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("收银员", System.Type.GetType("System.String"));
            dt_shopping.Columns.Add("状态", System.Type.GetType("System.String"));
            shopping_table.ItemsSource = dt_shopping.DefaultView;

            // Columns 0 to 5 describe a goods line and 6 to 7 a payment line. Both groups share a
            // row, so a row may hold only one of the two.
            dt_shopping_detail.Columns.Add("序号", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("条形码", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("商品名", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("单价", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("数量", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("小计金额", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("付款方式", System.Type.GetType("System.String"));
            dt_shopping_detail.Columns.Add("金额", System.Type.GetType("System.String"));
            // Both detail grids take the same view, so one table update refreshes goods and
            // payments together.
            shopping_detail_table.ItemsSource = dt_shopping_detail.DefaultView;
            pay_detail_table.ItemsSource = dt_shopping_detail.DefaultView;

            // The array index equals the type code in order data, e.g. code 1 shows the refund
            // label and code 14 the takeaway label.
            order_type[0]="购物";
            order_type[1]="退款";
            order_type[2]="自助收款";
            order_type[3]="充值";
            order_type[4]="兑换";
            order_type[5]="找零";
            order_type[6]="注册赠送";
            order_type[7]="网上订单";
            order_type[8]="其他";
            order_type[9]="采购";
            order_type[10]="调拨";
            order_type[11]="转账";
            order_type[12]="签到";
            order_type[13]="团购";
            order_type[14]="外卖";
            order_type[15]="订餐";

            // The array index equals o_pay, e.g. 1 is complete and 6 is returned.
            order_pay[0]="支付中";
            order_pay[1]="完成";
            order_pay[2]="挂单";
            order_pay[3]="申请退货";
            order_pay[4]="退货中";
            order_pay[5]="发货中";
            order_pay[6]="已退货";
            order_pay[7]="无效订单";

            // The window opens in summary mode: the search box stays hidden until a list panel
            // slides in, and the trade-count panel shows.
            search_panel.Visibility = Visibility.Hidden;
            trade_times_panel.Visibility = Visibility.Visible;

            // The tick hides the toast. One-second interval: each message stays visible about that
            // long.
            errorMessage.Tick += errorMessage_Tick;
            errorMessage.Interval = TimeSpan.FromSeconds(1);
            // Source choice. When license.company is blank or "0", the local database is preferred
            // and the web service is the fallback. Otherwise the web service is preferred and the
            // database is the fallback. If neither check passes, no load starts, IsSql stays -1
            // and the summary stays empty.
            if (string.IsNullOrWhiteSpace(SuperClass.staticVariable.license.company) || SuperClass.staticVariable.license.company == "0")
            {
                if (SuperClass.staticVariable.CheckMySQL)
                {
                    if (MainPay_Thread != null)
                    {
                        MainPay_Thread.Abort();
                    }
                    // DB_Today fills today and then chains DB_Week, DB_Month and DB_Quarter, each
                    // starting the next.
                    MainPay_Thread = new System.Threading.Thread(DB_Today);
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                    // Recording the source here routes every later list and detail load to the
                    // database methods.
                    IsSql = 1;
                }
                else
                {
                    // The web path starts only when the network check passes.
                    if (GlovalVariable.superclass.SearchNetworkConnections(1))
                    {
                        if (MainPay_Thread != null)
                        {
                            MainPay_Thread.Abort();
                        }
                        // ChartInfo_today starts the web chain, which continues to week, month and
                        // quarter.
                        MainPay_Thread = new System.Threading.Thread(ChartInfo_today);
                        MainPay_Thread.IsBackground = true;
                        MainPay_Thread.Start();
                        IsSql = 0;
                    }
                }

            }
            else
            {
                if (GlovalVariable.superclass.SearchNetworkConnections(1))
                {
                    if (MainPay_Thread != null)
                    {
                        MainPay_Thread.Abort();
                    }
                    MainPay_Thread = new System.Threading.Thread(ChartInfo_today);
                    MainPay_Thread.IsBackground = true;
                    MainPay_Thread.Start();
                    IsSql = 0;
                }
                else
                {
                    // Fallback when the network check fails: the database chain, if MySQL is
                    // available.
                    if (SuperClass.staticVariable.CheckMySQL)
                    {
                        if (MainPay_Thread != null)
                        {
                            MainPay_Thread.Abort();
                        }
                        MainPay_Thread = new System.Threading.Thread(DB_Today);
                        MainPay_Thread.IsBackground = true;
                        MainPay_Thread.Start();
                        IsSql = 1;
                    }
                }

            }
        }

        /// <summary>
        /// Lets the borderless window be moved by dragging its background rectangle. DragMove
        /// requires the left button to be down, which this event guarantees.
        /// </summary>
        private void bj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 支付汇总 - 今日
        /// </summary>
        private void ChartInfo_today()
        {
            // Requests today's summary from start_time to end_time; at this point start_time still
            // equals day_time. Each summary method sets every request field it relies on, because
            // the info object is shared with the other threads.
            string request_body = RequestBody(start_time, end_time, "transactions/transaction_report");
            // POSTInterface returns status, result and message. The request body is serialised
            // right here, so later writes to info by other threads cannot change this request.
            FeedBack<JObject> ChartInfo_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            double combined_money = 0; //今日总收入;
            // The seven-day load starts only after this request has been sent. The chain today,
            // week, month, quarter keeps one summary request at a time on the shared info object.
            if (week_thread != null)
            {
                week_thread.Abort();
            }
            week_thread = new System.Threading.Thread(ChartInfo_week);
            week_thread.IsBackground = true;
            week_thread.Start();

            // Seeds row 0 with zero placeholders: "￥0.00" total, "0" trades and "0.00" in every
            // money column. A failed request still shows zeros, and Get_way's default branch
            // always finds numeric text to add to.
            dt_day.Rows.Add();
            dt_day.Rows[0][0] = ("￥0.00");
            dt_day.Rows[0][1] = ("0");
            for (int i = 2; i < dt_day.Columns.Count; i++)
            {
                dt_day.Rows[0][i] = ("0.00");
            }

            // The bindings must be set on the UI thread. Binding the today view now shows the
            // placeholders while the result below is applied to the same row.
            this.Dispatcher.Invoke(() =>
            {
                this.info_panel.DataContext = dt_day.DefaultView;
                this.lb1.DataContext = dt_day.DefaultView;
                this.lb2.DataContext = dt_day.DefaultView;
                this.lb2a.DataContext = dt_day.DefaultView;
            });

            // Only a true status makes result usable. On failure the message is shown and the
            // placeholders remain.
            if (ChartInfo_result.status)
            {
                // Net income is paid minus refunded: 1250.00 paid and 50.00 refunded gives
                // 1200.00, shown as "￥1,200.00" by the "N" format with the current culture's
                // separators.
                combined_money = Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_pay_money"]) - Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]);
                // Walks pay_type_sum for pay_type_sum_size entries. Each pay_type code is turned
                // into a label, and Get_way writes its amount into the matching column of dt_day
                // and sets pay_way.
                for (int i = 0; i < Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum_size"]); i++)
                {
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["pay_type"])), Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]), 1);
                    // Finds the chart bar for pay_way. A known label replaces that bar's value. An
                    // empty pay_way adds to the last, catch-all bar: two unknown types of 3.00 and
                    // 4.00 make that bar 7.00. The empty branch fires on the first pass, because
                    // it does not depend on j.
                    for (int j = 0; j < kv_today.Length; j++)
                    {
                        if (pay_way == kv_today[j].Key)
                        {
                            kv_today[j] = new KeyValuePair<string, double>(kv_today[j].Key, Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_today[kv_today.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]) + kv_today[kv_today.Length - 1].Value);
                            break;
                        }
                    }
                }
                dt_day.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                // Column 17 holds the refund sum as plain "N" text without the currency sign.
                dt_day.Rows[0][17] = (Convert.ToDecimal(((JObject)ChartInfo_result.result)["sum_refund_money"]).ToString("N"));
                // Trade count adds the incoming, outgoing and refund totals: 10 + 2 + 1 shows as
                // "13次". This overwrites the placeholder "0".
                dt_day.Rows[0][1] = (Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_in_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_out_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_refund_total"])) + "次";
            }
            else
            {
                // Worker threads cannot touch the message label directly, so the failure text is
                // marshalled to the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(ChartInfo_result.message);
                });
            }
            // Pushes kv_today into the chart on success or failure. Only the today load does this;
            // the other periods' arrays are shown only when Report_Info switches to them.
            threadItem(1);
        }

        /// <summary>
        /// 支付汇总 - 最近七日
        /// </summary>
        private void ChartInfo_week()
        {
            // Seven-day request, same shape as the today request but starting at week_time.
            // dt_week is not bound here; Report_Info binds it when the seven-day button is chosen.
            string request_body = RequestBody(week_time, end_time, "transactions/transaction_report");
            FeedBack<JObject> ChartInfo_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            double combined_money = 0; //总收入
            
                // Continues the chain to the month load, once this request has gone out.
                if (month_thread != null)
                {
                    month_thread.Abort();
                }
                month_thread = new System.Threading.Thread(ChartInfo_month);
                month_thread.IsBackground = true;
                month_thread.Start();
            
            // Same placeholders as today, seeded before the result is applied.
            dt_week.Rows.Add();
            dt_week.Rows[0][0] = ("￥0.00");
            dt_week.Rows[0][1] = ("0");
            for (int i = 2; i < dt_week.Columns.Count; i++)
            {
                dt_week.Rows[0][i] = ("0.00");
            }

            if (ChartInfo_result.status)
            {
                // Net seven-day income: paid minus refunded, as for today.
                combined_money = Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_pay_money"]) - Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]);
                for (int i = 0; i < Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum_size"]); i++)
                {
                    // Index 2 makes Get_way write into dt_week. The loop below updates kv_week.
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["pay_type"])), Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]), 2);
                    for (int j = 0; j < kv_week.Length; j++)
                    {
                        if (pay_way == kv_week[j].Key)
                        {
                            kv_week[j] = new KeyValuePair<string, double>(kv_week[j].Key, Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_week[kv_week.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]) + kv_week[kv_week.Length - 1].Value);
                            break;
                        }
                    }
                }
                // Total, refunds and trade count follow the same rules as the today load.
                dt_week.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                dt_week.Rows[0][17] = (Convert.ToDecimal(((JObject)ChartInfo_result.result)["sum_refund_money"]).ToString("N"));
                dt_week.Rows[0][1] = (Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_in_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_out_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_refund_total"])) + "次";
            }
            else
            {
                // Failure message marshalled to the UI thread. The placeholders remain.
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(ChartInfo_result.message);
                });
            }
        }

        /// <summary>
        /// 支付汇总 - 当月
        /// </summary>
        private void ChartInfo_month()
        {
            // Month request, from the first of the month to end_time.
            string request_body = RequestBody(month_time, end_time, "transactions/transaction_report");
            FeedBack<JObject> ChartInfo_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            double combined_money = 0; //总收入

            // Starts the quarter load, the last link in the chain.
            if (quarter_thread != null)
            {
                quarter_thread.Abort();
            }
            quarter_thread = new System.Threading.Thread(ChartInfo_quarter);
            quarter_thread.IsBackground = true;
            quarter_thread.Start();

            // Placeholders seeded before the result is applied.
            dt_month.Rows.Add();
            dt_month.Rows[0][0] = ("￥0.00");
            dt_month.Rows[0][1] = ("0");
            for (int i = 2; i < dt_month.Columns.Count; i++)
            {
                dt_month.Rows[0][i] = ("0.00");
            }

            if (ChartInfo_result.status)
            {
                combined_money = Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_pay_money"]) - Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]);
                for (int i = 0; i < Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum_size"]); i++)
                {
                    // Index 3 targets dt_month in Get_way. kv_month gets the chart values.
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["pay_type"])), Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]), 3);
                    for (int j = 0; j < kv_month.Length; j++)
                    {
                        if (pay_way == kv_month[j].Key)
                        {
                            kv_month[j] = new KeyValuePair<string, double>(kv_month[j].Key, Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_month[kv_month.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]) + kv_month[kv_month.Length - 1].Value);
                            break;
                        }
                    }
                }
                // Net month income and refunds, formatted like the other periods.
                dt_month.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                dt_month.Rows[0][17] = (Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]).ToString("N"));
                dt_month.Rows[0][1] = (Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_in_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_out_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_refund_total"])) + "次";
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(ChartInfo_result.message);
                });
            }
        }

        /// <summary>
        /// 支付汇总 - 当季
        /// </summary>
        private void ChartInfo_quarter()
        {
            // Quarter request, from quarter_time to end_time. This is the last link, so it starts
            // no further thread.
            string request_body = RequestBody(quarter_time, end_time, "transactions/transaction_report");
            FeedBack<JObject> ChartInfo_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            double combined_money = 0; //总收入

            // Placeholders seeded before the result is applied.
            dt_quarter.Rows.Add();
            dt_quarter.Rows[0][0] = ("￥0.00");
            dt_quarter.Rows[0][1] = ("0");
            for (int i = 2; i < dt_quarter.Columns.Count; i++)
            {
                dt_quarter.Rows[0][i] = ("0.00");
            }

            if (ChartInfo_result.status)
            {
                combined_money = Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_pay_money"]) - Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]);
                for (int i = 0; i < Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum_size"]); i++)
                {
                    // Index 4 targets dt_quarter in Get_way, and the chart values go to
                    // kv_quarter.
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["pay_type"])), Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]), 4);
                    for (int j = 0; j < kv_quarter.Length; j++)
                    {
                        if (pay_way == kv_quarter[j].Key)
                        {
                            kv_quarter[j] = new KeyValuePair<string, double>(kv_quarter[j].Key, Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_quarter[kv_quarter.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(((JObject)ChartInfo_result.result)["pay_type_sum"][i]["sum_type_money"]) + kv_quarter[kv_quarter.Length - 1].Value);
                            break;
                        }
                    }
                }
                // Net quarter income, refunds and trade count, formatted like the other periods.
                dt_quarter.Rows[0][0] = "￥" + combined_money.ToString("N");
                dt_quarter.Rows[0][17] = Convert.ToDouble(((JObject)ChartInfo_result.result)["sum_refund_money"]).ToString("N");
                dt_quarter.Rows[0][1] = (Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_in_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_out_total"]) + Convert.ToInt32(((JObject)ChartInfo_result.result)["trade_refund_total"])) + "次";
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(ChartInfo_result.message);
                });
            }
        }

        /// <summary>
        /// 交易流水
        /// </summary>
        private void Transaction_Info()
        {
            // pd blocks further web list loads until this request returns. It is cleared right
            // after the call whether or not the call succeeded.
            pd = true;
            // The request also carries page, page_size, keyword and trade_type from the shared
            // info object, as set by whichever handler started this load.
            string request_body = RequestBody(start_time, end_time, "transactions/get_transaction_records_list");
            FeedBack<JObject> transactions_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            // Clearing pd right after the call reopens the gate even if the parsing below fails.
            pd = false;
            // The search keyword is one-shot: it is cleared after each request, so the next flip
            // or period switch lists everything again.
            info.keyword = "";
            if (transactions_result.status)
            {
                // The service's sum value is used directly as the page count. Zero is raised to 1,
                // so the label never reads n/0 and flipping forward stays blocked.
                total_page = Convert.ToInt32(((JValue)transactions_result.result["sum"]).ToString());
                if (total_page == 0)
                {
                    total_page = 1;
                }

                this.Dispatcher.Invoke(() =>
                {
                    // Page label reads current/total, e.g. "2/5".
                    page_info.Content = info.page + "/" + total_page;
                });

                // Rows are reused. When the table has no more rows than the new page, existing
                // rows are overwritten and missing ones appended. Otherwise the extras are trimmed
                // from the end. Editing in place keeps the grid bound to the same view.
                if (dt_transaction.Rows.Count <= Convert.ToInt32(transactions_result.result["size"]))
                {
                    for (int i = 0; i < dt_transaction.Rows.Count; i++)
                    {
                        // Dispatcher.Invoke is synchronous, so the lambda sees the current value
                        // of i. Each row is written on the UI thread because the table backs a
                        // visible grid.
                        this.Dispatcher.Invoke(() =>
                        {
                            // The running number continues across pages: on page 3 with a page
                            // size of 20, the first row is 20 × 2 + 0 + 1 = 41.
                            dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_transaction.Rows[i][1] = ((JValue)transactions_result.result["list"][i]["order_sn"]);
                            dt_transaction.Rows[i][2] = ((JValue)transactions_result.result["list"][i]["pay_money"]);
                            dt_transaction.Rows[i][3] = ((JValue)transactions_result.result["list"][i]["refund_money"]);
                            dt_transaction.Rows[i][4] = ((JValue)transactions_result.result["list"][i]["pay_point"]);
                            // The numeric pay_type becomes a display label through
                            // PublicEvevt.GetPayType, the same mapping the summary uses.
                            dt_transaction.Rows[i][5] = PublicEvevt.GetPayType(Convert.ToInt32(((JValue)transactions_result.result["list"][i]["pay_type"])));
                            // Currency codes CNY, POT, COUPON and STOREPOINT map to display
                            // labels. Any other code leaves the cell as it was.
                            if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "CNY")
                            {
                                dt_transaction.Rows[i][6] = ("人民币");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "POT")
                            {
                                dt_transaction.Rows[i][6] = ("平安积分");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "COUPON")
                            {
                                dt_transaction.Rows[i][6] = ("赠券");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "STOREPOINT")
                            {
                                dt_transaction.Rows[i][6] = ("店铺积分");
                            }
                            // trade_type "0" shows as income and "1" as expense. Other values
                            // leave the cell unchanged.
                            if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "0")
                            {
                                dt_transaction.Rows[i][7] = ("收入");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "1")
                            {
                                dt_transaction.Rows[i][7] = ("支出");
                            }
                            // pay_status "0" reads as done once a full day has passed since
                            // time_end. TimeSpan.Days counts whole days: 30 hours gives 1 and 20
                            // hours gives 0, which shows the next-day settlement label. pay_status
                            // "1" is always done.
                            if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "0")
                            {
                                if ((DateTime.Now - PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).Days > 0)
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                else
                                {
                                    dt_transaction.Rows[i][8] = ("T+1 到账");
                                }
                            }
                            else if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "1")
                            {
                                dt_transaction.Rows[i][8] = ("完成");
                            }
                            // Time is shown to the minute, as "yyyy-MM-dd HH:mm".
                            dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).ToString("yyyy-MM-dd HH:mm");
                        });
                    }
                    // Appends the rows the table lacks. Rows.Add creates an empty row, and index i
                    // then addresses it, because i equals the new last index.
                    for (int i = dt_transaction.Rows.Count; i < Convert.ToInt32(transactions_result.result["size"]); i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_transaction.Rows.Add();
                            dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_transaction.Rows[i][1] = ((JValue)transactions_result.result["list"][i]["order_sn"]);
                            dt_transaction.Rows[i][2] = ((JValue)transactions_result.result["list"][i]["pay_money"]);
                            dt_transaction.Rows[i][3] = ((JValue)transactions_result.result["list"][i]["refund_money"]);
                            dt_transaction.Rows[i][4] = ((JValue)transactions_result.result["list"][i]["pay_point"]);
                            dt_transaction.Rows[i][5] = (PublicEvevt.GetPayType(Convert.ToInt32(((JValue)transactions_result.result["list"][i]["pay_type"]))));
                            if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "CNY")
                            {
                                dt_transaction.Rows[i][6] = ("人民币");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "POT")
                            {
                                dt_transaction.Rows[i][6] = ("平安积分");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "COUPON")
                            {
                                dt_transaction.Rows[i][6] = ("赠券");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "STOREPOINT")
                            {
                                dt_transaction.Rows[i][6] = ("店铺积分");
                            }
                            if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "0")
                            {
                                dt_transaction.Rows[i][7] = ("收入");
                            }
                            else if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "1")
                            {
                                dt_transaction.Rows[i][7] = ("支出");
                            }
                            if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "0")
                            {
                                if ((DateTime.Now - PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).Days > 0)
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                else
                                {
                                    dt_transaction.Rows[i][8] = ("T+1 到账");
                                }
                            }
                            else if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "1")
                            {
                                dt_transaction.Rows[i][8] = ("完成");
                            }
                            dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).ToString("yyyy-MM-dd HH:mm");
                        });
                    }
                }
                else if (dt_transaction.Rows.Count > Convert.ToInt32(transactions_result.result["size"]))
                {
                    // The count is captured before the loop because the else branch removes rows
                    // while the loop runs. With 20 rows and a 7-row page, rows 0 to 6 are
                    // overwritten, and each of the 13 later passes removes the current last row,
                    // leaving 7.
                    int dt_transaction_count = dt_transaction.Rows.Count;
                    for (int i = 0; i < dt_transaction_count; i++)
                    {
                        // Indices below the new size are overwritten with the same field mapping
                        // as above.
                        if (i < Convert.ToInt32(transactions_result.result["size"]))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                                dt_transaction.Rows[i][1] = ((JValue)transactions_result.result["list"][i]["order_sn"]);
                                dt_transaction.Rows[i][2] = ((JValue)transactions_result.result["list"][i]["pay_money"]);
                                dt_transaction.Rows[i][3] = ((JValue)transactions_result.result["list"][i]["refund_money"]);
                                dt_transaction.Rows[i][4] = ((JValue)transactions_result.result["list"][i]["pay_point"]);
                                dt_transaction.Rows[i][5] = PublicEvevt.GetPayType(Convert.ToInt32(((JValue)transactions_result.result["list"][i]["pay_type"])));
                                if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "CNY")
                                {
                                    dt_transaction.Rows[i][6] = ("人民币");
                                }
                                else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "POT")
                                {
                                    dt_transaction.Rows[i][6] = ("平安积分");
                                }
                                else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "COUPON")
                                {
                                    dt_transaction.Rows[i][6] = ("赠券");
                                }
                                else if (((JValue)transactions_result.result["list"][i]["fee_type"]).ToString() == "STOREPOINT")
                                {
                                    dt_transaction.Rows[i][6] = ("店铺积分");
                                }
                                if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "0")
                                {
                                    dt_transaction.Rows[i][7] = ("收入");
                                }
                                else if (((JValue)transactions_result.result["list"][i]["trade_type"]).ToString() == "1")
                                {
                                    dt_transaction.Rows[i][7] = ("支出");
                                }
                                if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "0")
                                {
                                    if ((DateTime.Now - PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).Days > 0)
                                    {
                                        dt_transaction.Rows[i][8] = ("完成");
                                    }
                                    else
                                    {
                                        dt_transaction.Rows[i][8] = ("T+1 到账");
                                    }
                                }
                                else if (((JValue)transactions_result.result["list"][i]["pay_status"]).ToString() == "1")
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(((JValue)transactions_result.result["list"][i]["time_end"]).ToString())).ToString("yyyy-MM-dd HH:mm");
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                // Always removes the last row, so removals never shift the rows
                                // already overwritten.
                                dt_transaction.Rows.RemoveAt(dt_transaction.Rows.Count - 1);
                            });
                        }
                    }
                }
            }
            else
            {
                // Failure message on the UI thread. The grid keeps the previous page.
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(transactions_result.message);
                });
            }
        }

        /// <summary>
        /// 交易流水 - 交易详情
        /// </summary>
        private void Transaction_Detail()
        {
            // Runs on the UI thread from the grid selection handler. It fetches one record through
            // the list endpoint, with info.keyword already set to the selected order number, and
            // takes the first list entry as the match.
            string request_body = RequestBody(start_time, end_time, "transactions/get_transaction_records_list");
            // The call is made directly on the UI thread, so the window waits until it returns.
            FeedBack<JObject> transactions_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            // Resets the trade filter and the keyword after the request, so the next list load is
            // unfiltered.
            info.trade_type = 0;
            info.keyword = "";
            if (transactions_result.status)
            {
                // The detail row is created and bound to transaction_list1 once. Later openings
                // overwrite row 0.
                if (dt_transaction_detail.Rows.Count == 0)
                {
                    dt_transaction_detail.Rows.Add();
                    transaction_list1.DataContext = dt_transaction_detail.DefaultView;
                }
                // Appends the payment suffix "支付" to the method label, e.g. the cash label becomes
                // cash-payment text.
                dt_transaction_detail.Rows[0][0] = (PublicEvevt.GetPayType(Convert.ToInt32(((JValue)transactions_result.result["list"][0]["pay_type"]))) + "支付");
                dt_transaction_detail.Rows[0][1] = (((JValue)transactions_result.result["list"][0]["pay_money"]));
                dt_transaction_detail.Rows[0][2] = (((JValue)transactions_result.result["list"][0]["order_sn"]));
                dt_transaction_detail.Rows[0][3] = (((JValue)transactions_result.result["list"][0]["sales_name"]));
                dt_transaction_detail.Rows[0][4] = (((JValue)transactions_result.result["list"][0]["member_id"]));
                dt_transaction_detail.Rows[0][5] = (((JValue)transactions_result.result["list"][0]["store_name"]));
                dt_transaction_detail.Rows[0][6] = (((JValue)transactions_result.result["list"][0]["device_info"]));
                dt_transaction_detail.Rows[0][7] = (((JValue)transactions_result.result["list"][0]["bank_type"]));
                dt_transaction_detail.Rows[0][8] = (((JValue)transactions_result.result["list"][0]["store_tel"]));
                // Direction label from trade_type: "0" is income, "1" is expense.
                if (((JValue)transactions_result.result["list"][0]["trade_type"]).ToString() == "0")
                {
                    dt_transaction_detail.Rows[0][9] = ("收入");
                }
                else if (((JValue)transactions_result.result["list"][0]["trade_type"]).ToString() == "1")
                {
                    dt_transaction_detail.Rows[0][9] = ("支出");
                }
                dt_transaction_detail.Rows[0][10] = (((JValue)transactions_result.result["list"][0]["transaction_id"]));
                // Stores the DateTime as returned by GetTime. The display format is left to the
                // binding.
                dt_transaction_detail.Rows[0][11] = (PublicEvevt.GetTime(((JValue)transactions_result.result["list"][0]["time_end"]).ToString()));
                dt_transaction_detail.Rows[0][12] = (((JValue)transactions_result.result["list"][0]["store_address"]));

                // Shows only this method's logo, then reveals the detail overlay that index 8
                // hides again.
                Change_Logo(PublicEvevt.GetPayType(Convert.ToInt32(((JValue)transactions_result.result["list"][0]["pay_type"]))));
                transaction_list_panel.Visibility = Visibility.Visible;
            }
            else
            {
                // Called on the UI thread already, so the message is shown directly.
                MessageInfo(transactions_result.message);
            }
        }

        /// <summary>
        /// 购物明细
        /// </summary>
        private void Shopping_Info()
        {
            // Same in-flight gate as Transaction_Info, for the order list.
            pd = true;
            // Order list endpoint. It uses the same start_time window, page, page_size and keyword
            // fields as the transaction list.
            string request_body = RequestBody(start_time, end_time, "order/get_store_order_detail");
            FeedBack<JObject> orders_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            pd = false;
            // The keyword is cleared after each request, so a search affects one load only.
            info.keyword = "";
            if (orders_result.status)
            {
                // Page count from the service, raised to 1 when zero, and shared with the
                // transaction list through total_page.
                total_page = Convert.ToInt32(((JValue)orders_result.result["sum"]).ToString());
                if (total_page == 0)
                {
                    total_page = 1;
                }
                // Page label for the shopping panel.
                this.Dispatcher.Invoke(() =>
                {
                    page_info1.Content = info.page + "/" + total_page;
                });

                // Same overwrite, append and trim reuse as the transaction list, applied to
                // dt_shopping.
                if (dt_shopping.Rows.Count <= Convert.ToInt32(orders_result.result["size"]))
                {
                    for (int i = 0; i < dt_shopping.Rows.Count; i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // Running number continues across pages, as in the transaction list.
                            dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_shopping.Rows[i][1] = ((JValue)orders_result.result["list"][i]["order_sn"]);
                            // stock_time is converted through GetTime and shown to the minute.
                            dt_shopping.Rows[i][2] = (PublicEvevt.GetTime(((JValue)orders_result.result["list"][i]["stock_time"]).ToString())).ToString("yyyy-MM-dd HH:mm");
                            // Columns 3 to 5 take combined_money, combined_mmb and total as
                            // returned. The selection handler later adds columns 3 and 4 as
                            // decimals.
                            dt_shopping.Rows[i][3] =((JValue)orders_result.result["list"][i]["combined_money"]);
                            dt_shopping.Rows[i][4] =((JValue)orders_result.result["list"][i]["combined_mmb"]);
                            dt_shopping.Rows[i][5] =((JValue)orders_result.result["list"][i]["total"]);
                            // A type that fails to convert, or that falls outside 0 to 15, throws
                            // inside the try and is shown as order_type[8].
                            try
                            {
                                dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(((JValue)orders_result.result["list"][i]["type"]))]);
                            }
                            catch
                            {
                                dt_shopping.Rows[i][6] = (order_type[8]);
                            }
                            dt_shopping.Rows[i][7] = (((JValue)orders_result.result["list"][i]["pay_user"]));
                            dt_shopping.Rows[i][8] = (((JValue)orders_result.result["list"][i]["sales_user"]));
                            // o_pay indexes order_pay without a fallback, so the service must send
                            // 0 to 7.
                            dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(((JValue)orders_result.result["list"][i]["o_pay"]))]);
                        });
                    }
                    // Appends the rows the table lacks, with the same mapping as above.
                    for (int i = dt_shopping.Rows.Count; i < Convert.ToInt32(orders_result.result["size"]); i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_shopping.Rows.Add();
                            dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_shopping.Rows[i][1] = ((JValue)orders_result.result["list"][i]["order_sn"]);
                            dt_shopping.Rows[i][2] = ((PublicEvevt.GetTime(((JValue)orders_result.result["list"][i]["stock_time"]).ToString())).ToString("yyyy-MM-dd HH:mm"));
                            dt_shopping.Rows[i][3] =((JValue)orders_result.result["list"][i]["combined_money"]);
                            dt_shopping.Rows[i][4] =((JValue)orders_result.result["list"][i]["combined_mmb"]);
                            dt_shopping.Rows[i][5] =((JValue)orders_result.result["list"][i]["total"]);
                            try
                            {
                                dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(((JValue)orders_result.result["list"][i]["type"]))]);
                            }
                            catch
                            {
                                dt_shopping.Rows[i][6] = (order_type[8]);
                            }
                            dt_shopping.Rows[i][7] = (((JValue)orders_result.result["list"][i]["pay_user"]));
                            dt_shopping.Rows[i][8] = (((JValue)orders_result.result["list"][i]["sales_user"]));
                            dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(((JValue)orders_result.result["list"][i]["o_pay"]))]);
                        });
                    }
                }
                else if (dt_shopping.Rows.Count > Convert.ToInt32(orders_result.result["size"]))
                {
                    // Captured before the loop because rows are removed during it, exactly as in
                    // the transaction trim.
                    int dt_shopping_count = dt_shopping.Rows.Count;
                    for (int i = 0; i < dt_shopping_count; i++)
                    {
                        if (i < Convert.ToInt32(orders_result.result["size"]))
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                                dt_shopping.Rows[i][1] = ((JValue)orders_result.result["list"][i]["order_sn"]);
                                dt_shopping.Rows[i][2] = (PublicEvevt.GetTime(((JValue)orders_result.result["list"][i]["stock_time"]).ToString())).ToString("yyyy-MM-dd HH:mm");
                                dt_shopping.Rows[i][3] =((JValue)orders_result.result["list"][i]["combined_money"]);
                                dt_shopping.Rows[i][4] =((JValue)orders_result.result["list"][i]["combined_mmb"]);
                                dt_shopping.Rows[i][5] =((JValue)orders_result.result["list"][i]["total"]);
                                try
                                {
                                    dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(((JValue)orders_result.result["list"][i]["type"]))]);
                                }
                                catch
                                {
                                    dt_shopping.Rows[i][6] = (order_type[8]);
                                }
                                dt_shopping.Rows[i][7] = (((JValue)orders_result.result["list"][i]["pay_user"]));
                                dt_shopping.Rows[i][8] = (((JValue)orders_result.result["list"][i]["sales_user"]));
                                dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(((JValue)orders_result.result["list"][i]["o_pay"]))]);
                            });
                        }
                        else
                        {
                            // Removes the last row on each pass beyond the new size.
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_shopping.Rows.RemoveAt(dt_shopping.Rows.Count - 1);
                            });
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    MessageInfo(orders_result.message);
                });
            }
        }

        /// <summary>
        /// 购物明细 - 交易明细
        /// </summary>
        private void Shopping_Detail()
        {
            // Called on the UI thread, with info.order_sn set by the shopping grid handler. The
            // response carries the order header, the goods lines in detail and the payments in
            // transactions.
            string request_body = RequestBody(start_time, end_time, "order/get_order_goods_detail");
            // Synchronous call on the UI thread. The order overlay is already visible while it
            // runs.
            FeedBack<JObject> oders_result = GlovalVariable.superclass.POSTInterface(SuperClass.staticVariable.Store_Website, request_body, GlovalVariable.process, 0, "0");
            // order_sn is cleared once the request has been serialised, so it does not ride along
            // on later requests.
            info.order_sn = "";
            if (oders_result.status)
            {
                // A non-blank pay_user marks a member order and fills the member area from the
                // header. Otherwise fixed placeholders show a non-member. In both cases the
                // cashier machine number comes from the order.
                if (!string.IsNullOrWhiteSpace(((JValue)oders_result.result["order"]["pay_user"]).ToString()))
                {
                    order_info_vipcard.Content = ((JValue)oders_result.result["order"]["pay_user"]).ToString();
                    order_info_name.Content = ((JValue)oders_result.result["order"]["pay_user_name"]).ToString();
                    order_info_mobile.Content = ((JValue)oders_result.result["order"]["pay_user_mobile"]).ToString();
                    // Bonus points and cashback are shown with their text prefixes, taken as
                    // returned.
                    order_info_mmb.Content = ("赠积分: " + ((JValue)oders_result.result["order"]["o_fmmb"]).ToString());
                    order_info_fx.Content = ("返现: " + ((JValue)oders_result.result["order"]["o_fx"]).ToString());
                    order_info_sales_name.Content = (((JValue)oders_result.result["order"]["sales_user"]).ToString());
                    order_info_cashier.Content = ("机器号:" + (((JValue)oders_result.result["order"]["cashier"]).ToString()));
                }
                else
                {
                    // Non-member placeholders: card and mobile "N/A", zero points, "0.00" cashback
                    // and an unregistered-cashier label.
                    order_info_vipcard.Content = ("N/A");
                    order_info_name.Content = ("非会员");
                    order_info_mobile.Content = ("N/A");
                    order_info_mmb.Content = ("赠积分: 0");
                    order_info_fx.Content = ("返现: 0.00");
                    order_info_sales_name.Content = ("未登记收银员");
                    order_info_cashier.Content = ("机器号:" + (((JValue)oders_result.result["order"]["cashier"]).ToString()));
                }
                // Cleared rather than reused, because each order has its own line count. Row i
                // then holds goods line i.
                dt_shopping_detail.Clear();
                // detail_size is the number of goods lines to read from detail.
                for (int i = 0; i < Convert.ToInt32(((JValue)oders_result.result["detail_size"])); i++)
                {
                    dt_shopping_detail.Rows.Add();
                    dt_shopping_detail.Rows[i][0] = ((i + 1));
                    dt_shopping_detail.Rows[i][1] = (((JValue)oders_result.result["detail"][i]["barcode"]));
                    dt_shopping_detail.Rows[i][2] = ((((JValue)oders_result.result["detail"][i]["goods_name"]).ToString()));
                    dt_shopping_detail.Rows[i][3] = (((JValue)oders_result.result["detail"][i]["store_price"]));
                    dt_shopping_detail.Rows[i][4] = (((JValue)oders_result.result["detail"][i]["number"]));
                    dt_shopping_detail.Rows[i][5] = (((JValue)oders_result.result["detail"][i]["total_price"]));
                }
                // Payments are laid beside goods by position: payment i goes into columns 6 and 7
                // of row i. With 3 goods and 1 payment, only row 0 gets a payment. With 1 goods
                // line and 2 payments, the other branch fills row 0 and appends row 1, which holds
                // only the payment columns.
                if (Convert.ToInt32(((JValue)oders_result.result["detail_size"])) >= Convert.ToInt32(((JValue)oders_result.result["transactions_size"])))
                {
                    // Enough rows already exist, so every payment writes into an existing row.
                    for (int i = 0; i < Convert.ToInt32(((JValue)oders_result.result["transactions_size"])); i++)
                    {
                        // Column 6 gets the method label. Column 7, headed amount, gets the income
                        // or expense label for trade_type "0" or "1".
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(((JValue)oders_result.result["transactions"][i]["pay_type"]))));
                        if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "0")
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "1")
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                }
                else
                {
                    // First fills payments into the rows that the goods lines created.
                    for (int i = 0; i < Convert.ToInt32(((JValue)oders_result.result["detail_size"])); i++)
                    {
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(((JValue)oders_result.result["transactions"][i]["pay_type"]))));
                        if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "0")
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "1")
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                    // Then appends rows past the last goods line for the remaining payments. Their
                    // goods columns stay empty.
                    for (int i = Convert.ToInt32(((JValue)oders_result.result["detail_size"])); i < Convert.ToInt32(((JValue)oders_result.result["transactions_size"])); i++)
                    {
                        dt_shopping_detail.Rows.Add();
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(((JValue)oders_result.result["transactions"][i]["pay_type"]))));
                        if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "0")
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else if (((JValue)oders_result.result["transactions"][i]["trade_type"]).ToString() == "1")
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                }
            }
            else
            {
                MessageInfo(oders_result.message);
            }
        }
        #region
        /// <summary>
        /// 线程开启
        /// </summary>
        /// <param name="index"></param>
        private void threadItem(int index)
        {
            // Each index from 1 to 4 starts a short background thread that marshals the chart swap
            // onto the UI thread. The numbering matches the period indices of Report_Info and
            // Get_way. Any other index does nothing.
            if (index == 1)
            {
                Thread itemsthread = new System.Threading.Thread(itemssource);
                itemsthread.IsBackground = true;
                itemsthread.Start();
            }
            else if (index == 2)
            {
                Thread itemsthread = new System.Threading.Thread(itemssource1);
                itemsthread.IsBackground = true;
                itemsthread.Start();
            }
            else if (index == 3)
            {
                Thread itemsthread = new System.Threading.Thread(itemssource2);
                itemsthread.IsBackground = true;
                itemsthread.Start();
            }
            else if (index == 4)
            {
                Thread itemsthread = new System.Threading.Thread(itemssource3);
                itemsthread.IsBackground = true;
                itemsthread.Start();
            }
        }

        /// <summary>
        /// 今日图表
        /// </summary>
        private void itemssource()
        {
            // The column series reads Key as the category and Value as the bar height from the
            // assigned array. The assignment must run on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                today1.ItemsSource = kv_today;
            });
        }

        /// <summary>
        /// 最近七日图表
        /// </summary>
        private void itemssource1()
        {
            // Seven-day bars.
            this.Dispatcher.Invoke(() =>
            {
                today1.ItemsSource = kv_week;
            });
        }

        /// <summary>
        /// 本月图表
        /// </summary>
        private void itemssource2()
        {
            // Month bars.
            this.Dispatcher.Invoke(() =>
            {
                today1.ItemsSource = kv_month;
            });
        }

        /// <summary>
        /// 本季图表
        /// </summary>
        private void itemssource3()
        {
            // Quarter bars.
            this.Dispatcher.Invoke(() =>
            {
                today1.ItemsSource = kv_quarter;
            });
        }

        /// <summary>
        /// 判断支付类型
        /// </summary>
        /// <param name="pay"></param>
        /// <param name="money"></param>
        /// <param name="index"></param>
        private void Get_way(string pay, double money, int index)
        {
            // Records the label first, so the caller's chart loop can find the bar. The default
            // branch overwrites it with an empty string.
            pay_way = pay;
            // Maps a method label to its column in the period table chosen by index (1 today, 2
            // week, 3 month, 4 quarter) and writes the amount as "N" text: 1234.5 becomes
            // "1,234.50". Known labels overwrite their cell, so a repeated label keeps the last
            // amount. Unknown labels accumulate in column 18. Row 0 must already exist in the
            // target table.
            switch (pay)
            {
                // First known label, written to column 2.
                case "支付宝":
                    if (index == 1)
                    {
                        dt_day.Rows[0][2] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][2] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][2] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][2] = (money.ToString("N"));
                    }
                    break;
                case "微信":
                    if (index == 1)
                    {
                        dt_day.Rows[0][3] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][3] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][3] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][3] = (money.ToString("N"));
                    }
                    break;
                // This label writes column 7, whose header is a shorter form of the same name. The
                // header text and the switch label need not match; only the index matters.
                case "众安信用":
                    if (index == 1)
                    {
                        dt_day.Rows[0][7] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][7] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][7] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][7] = (money.ToString("N"));
                    }
                    break;
                case "壹钱包":
                    if (index == 1)
                    {
                        dt_day.Rows[0][13] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][13] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][13] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][13] = (money.ToString("N"));
                    }
                    break;
                case "万里通":
                    if (index == 1)
                    {
                        dt_day.Rows[0][11] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][11] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][11] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][11] = (money.ToString("N"));
                    }
                    break;
                case "银行卡":
                    if (index == 1)
                    {
                        dt_day.Rows[0][4] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][4] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][4] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][4] = (money.ToString("N"));
                    }
                    break;
                case "现金":
                    if (index == 1)
                    {
                        dt_day.Rows[0][5] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][5] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][5] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][5] = (money.ToString("N"));
                    }
                    break;
                // Column 9 carries the points header, although the label here is longer.
                case "店铺积分":
                    if (index == 1)
                    {
                        dt_day.Rows[0][9] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][9] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][9] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][9] = (money.ToString("N"));
                    }
                    break;
                case "会员卡":
                    if (index == 1)
                    {
                        dt_day.Rows[0][8] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][8] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][8] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][8] = (money.ToString("N"));
                    }
                    break;
                case "大众点评":
                    if (index == 1)
                    {
                        dt_day.Rows[0][12] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][12] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][12] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][12] = (money.ToString("N"));
                    }
                    break;
                case "饿了么":
                    if (index == 1)
                    {
                        dt_day.Rows[0][10] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][10] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][10] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][10] = (money.ToString("N"));
                    }
                    break;
                case "百度钱包":
                    if (index == 1)
                    {
                        dt_day.Rows[0][15] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][15] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][15] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][15] = (money.ToString("N"));
                    }
                    break;
                case "ApplePay":
                    if (index == 1)
                    {
                        dt_day.Rows[0][6] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][6] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][6] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][6] = (money.ToString("N"));
                    }
                    break;
                case "京东钱包":
                    if (index == 1)
                    {
                        dt_day.Rows[0][14] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][14] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][14] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][14] = (money.ToString("N"));
                    }
                    break;
                case "快钱":
                    if (index == 1)
                    {
                        dt_day.Rows[0][16] = (money.ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][16] = (money.ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][16] = (money.ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][16] = (money.ToString("N"));
                    }
                    break;
                // Unrecognised label: pay_way is cleared so the caller adds to the catch-all bar,
                // and the amount is added to column 18. Row 0 must hold numeric text, which the
                // placeholders guarantee: "0.00" plus 3.5 gives "3.50", then plus 4 gives "7.50".
                default:
                    pay_way = "";
                    if (index == 1)
                    {
                        dt_day.Rows[0][18] = ((Convert.ToDouble(dt_day.Rows[0][18]) + money).ToString("N"));
                    }
                    else if (index == 2)
                    {
                        dt_week.Rows[0][18] = ((Convert.ToDouble(dt_week.Rows[0][18]) + money).ToString("N"));
                    }
                    else if (index == 3)
                    {
                        dt_month.Rows[0][18] = ((Convert.ToDouble(dt_month.Rows[0][18]) + money).ToString("N"));
                    }
                    else if (index == 4)
                    {
                        dt_quarter.Rows[0][18] = ((Convert.ToDouble(dt_quarter.Rows[0][18]) + money).ToString("N"));
                    }
                    break;
            }
        }
        /// <summary>
        /// 离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores full opacity if the pointer leaves a pressed control. This undoes the 0.5
            // set on press when no release follows over the control.
            if (sender is Label)
            {
                ((Label)sender).Opacity = 1;
            }
            else if (sender is Grid)
            {
                ((Grid)sender).Opacity = 1;
            }
        }

        /// <summary>
        /// 按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press feedback: the label or grid is dimmed to half opacity until release or leave.
            if (sender is Label)
            {
                ((Label)sender).Opacity = 0.5;
            }
            else if (sender is Grid)
            {
                ((Grid)sender).Opacity = 0.5;
            }
        }

        /// <summary>
        /// 弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((Label)sender).Opacity = 1;
            // Buttons wired to this handler are features this edition lacks. Release restores
            // opacity and shows a notice in the dark style.
            MessageInfo("入门级不提供此功能", 1);
        }

        /// <summary>
        /// 报表页面事件 弹起事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Report_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Dispatches by control name: "report_N" goes to Report_Info(N) and "animation_N" to
            // Next_Menu(N). A new button therefore only needs a name in that pattern and these
            // handlers.
            if (sender is Label)    //判断是否是Label
            {
                ((Label)sender).Opacity = 1;
                // "report_" is 7 characters, so Substring(7) of "report_5" gives 5. "animation_"
                // is 10 characters, so "animation_3" gives 3.
                if (((Label)sender).Name.Substring(0, 7) == "report_")   //判断swich事件
                {
                    Report_Info(Convert.ToInt32(((Label)sender).Name.Substring(7)));
                }
                else if (((Label)sender).Name.Substring(0, 10) == "animation_")
                {
                    Next_Menu(Convert.ToInt32(((Label)sender).Name.Substring(10)));
                }
            }
            else if (sender is Grid)    //判断是否是Grid
            {
                ((Grid)sender).Opacity = 1;
                // The only Grid wired here is report_10. Substring(7) gives 10, the back or close
                // action.
                Report_Info(Convert.ToInt32(((Grid)sender).Name.Substring(7)));
            }
        }

        /// <summary>
        /// 报表页面swich事件
        /// </summary>
        /// <param name="index"></param>
        private void Report_Info(int index)
        {
            // Periods 1 to 4 follow one recipe. Place the total label, title it and highlight the
            // button. Show that period's chart and bind its summary row. Move start_time to the
            // period start, return to page 1, and reload whichever list is in view.
            if (index == 1)
            {
                // lb1 is shifted per period so that it sits after the title text, whose length
                // differs.
                lb1.Margin = new Thickness(173, 85, 0, 0);
                revenue_lable.Content = "今日总收入：";
                report_1.Background = colorful;
                // Today's chart. The binding lines after it show dt_day in the panel and the
                // labels.
                threadItem(1);
                info_panel.DataContext = dt_day.DefaultView;
                lb1.DataContext = dt_day.DefaultView;
                lb2.DataContext = dt_day.DefaultView;
                lb2a.DataContext = dt_day.DefaultView;
                // day_time, not DateTime.Today, so the today window matches the one the summary
                // used.
                start_time = day_time;
                // Lists restart at page 1 whenever the period changes.
                info.page = 1;
                // Reloads only when a list is in view. In summary mode the new start_time waits
                // for the next slide-in.
                if (LeftPoint == -798)
                {
                    Transaction_IsLocal();
                }
                else if (LeftPoint == 798)
                {
                    Shopping_IsLocal();
                }

                // Resets the previously highlighted button, then records the new one.
                report.Background = colorbutton;
                report = report_1;
                report.Background = colorful;
            }
            else if (index == 2)
            {
                // Seven-day recipe. The longer title needs lb1 further right.
                lb1.Margin = new Thickness(220, 85, 0, 0);
                revenue_lable.Content = "最近七日总收入：";
                report_2.Background = colorful;
                threadItem(2);
                info_panel.DataContext = dt_week.DefaultView;
                lb1.DataContext = dt_week.DefaultView;
                lb2.DataContext = dt_week.DefaultView;
                lb2a.DataContext = dt_week.DefaultView;
                start_time = week_time;
                info.page = 1;
                if (LeftPoint == -798)
                {
                    Transaction_IsLocal();
                }
                else if (LeftPoint == 798)
                {
                    Shopping_IsLocal();
                }
                report.Background = colorbutton;
                report = report_2;
                report.Background = colorful;
            }
            else if (index == 3)
            {
                // Month recipe.
                lb1.Margin = new Thickness(173, 85, 0, 0);
                revenue_lable.Content = "本月总收入：";
                report_3.Background = colorful;
                threadItem(3);
                info_panel.DataContext = dt_month.DefaultView;
                lb1.DataContext = dt_month.DefaultView;
                lb2.DataContext = dt_month.DefaultView;
                lb2a.DataContext = dt_month.DefaultView;
                start_time = month_time;
                info.page = 1;
                if (LeftPoint == -798)
                {
                    Transaction_IsLocal();
                }
                else if (LeftPoint == 798)
                {
                    Shopping_IsLocal();
                }
                report.Background = colorbutton;
                report = report_3;
                report.Background = colorful;
            }
            else if (index == 4)
            {
                // Quarter recipe.
                lb1.Margin = new Thickness(195, 85, 0, 0);
                revenue_lable.Content = "本季度总收入：";
                report_4.Background = colorful;
                threadItem(4);
                info_panel.DataContext = dt_quarter.DefaultView;
                lb1.DataContext = dt_quarter.DefaultView;
                lb2.DataContext = dt_quarter.DefaultView;
                lb2a.DataContext = dt_quarter.DefaultView;
                start_time = quarter_time;
                info.page = 1;
                if (LeftPoint == -798)
                {
                    Transaction_IsLocal();
                }
                else if (LeftPoint == 798)
                {
                    Shopping_IsLocal();
                }
                report.Background = colorbutton;
                report = report_4;
                report.Background = colorful;
            }
            #region
            else if (index == 5)
            {
                // Transaction search: the typed text becomes a one-shot keyword for the next load,
                // and the box is emptied.
                info.keyword = search_txt.Text;
                info.page = 1;
                search_txt.Text = "";
                Transaction_IsLocal();
            }
            else if (index == 6)
            {
                // Income filter toggle, where trade_type 1 is income only, 2 is expense only and 0
                // is no filter. Pressing the active filter turns it off. Pressing it while the
                // expense filter is on switches over and restores the other button's colours. Each
                // change reloads from page 1.
                if (info.trade_type == 1)
                {
                    info.trade_type = 0;
                    report_6.Foreground = new SolidColorBrush(Color.FromRgb(84, 139, 230));
                    report_6.Background = System.Windows.Media.Brushes.White;
                }
                else
                {
                    report_6.Foreground = System.Windows.Media.Brushes.White;
                    report_6.Background = new SolidColorBrush(Color.FromArgb(200, 138, 182, 255));
                    if (info.trade_type == 2)
                    {
                        report_7.Foreground = new SolidColorBrush(Color.FromRgb(84, 139, 230));
                        report_7.Background = System.Windows.Media.Brushes.White;
                    }
                    info.trade_type = 1;
                }
                info.page = 1;
                Transaction_IsLocal();
            }
            else if (index == 7)
            {
                // Expense filter toggle, the mirror image of index 6, with trade_type 2 as its
                // active value.
                if (info.trade_type == 2)
                {
                    info.trade_type = 0;
                    report_7.Foreground = new SolidColorBrush(Color.FromRgb(84, 139, 230));
                    report_7.Background = System.Windows.Media.Brushes.White;
                }
                else
                {
                    report_7.Foreground = System.Windows.Media.Brushes.White;
                    report_7.Background = new SolidColorBrush(Color.FromArgb(200, 138, 182, 255));
                    if (info.trade_type == 1)
                    {
                        report_6.Foreground = new SolidColorBrush(Color.FromRgb(84, 139, 230));
                        report_6.Background = System.Windows.Media.Brushes.White;
                    }
                    info.trade_type = 2;
                }
                info.page = 1;
                Transaction_IsLocal();
            }

            else if (index == 8)
            {
                // Hides the transaction detail overlay. The list behind it is unchanged.
                transaction_list_panel.Visibility = Visibility.Hidden;
            }
            else if (index == 9)
            {
                // Order search: exact order number, as a one-shot keyword for the next shopping
                // load.
                info.keyword = search_txt1.Text;
                info.page = 1;
                search_txt1.Text = "";
                Shopping_IsLocal();
            }
            else if (index == 10)
            {
                // Back action: from an open order detail it returns to the summary and the lists.
                // Otherwise it closes the window.
                if (LeftPoint == 798 && shopping_list_panel.Visibility == Visibility.Visible)
                {
                    shopping_list_panel.Visibility = Visibility.Hidden;
                    grid.Visibility = Visibility.Visible;
                    canvas.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Close();
                }
            }
            #endregion

        }

        /// <summary>
        /// 按钮动画显示事件
        /// </summary>
        /// <param name="index"></param>
        private void Next_Menu(int index)
        {
            // A fresh storyboard on every call, so the Completed handler added below is attached
            // once to each storyboard.
            PublicEvevt.AESB = new Storyboard();
            switch (index)
            {
                // Index 1 opens the transaction list unless it is already in view. The panel
                // slides on Canvas.Left from -400 to -798 with the 230 duration argument, and page
                // 1 loads.
                case 1:
                    if (LeftPoint == 0 || LeftPoint == 798)
                    {
                        LeftPoint = -798;
                        RightPoint = -400;
                        trade_times_panel.Visibility = Visibility.Hidden;
                        search_panel_1.Visibility = Visibility.Hidden;
                        search_panel.Visibility = Visibility.Visible;
                        search_txt.Focus();
                        info.page = 1;
                        Transaction_IsLocal();
                        // The animation is set up after the load thread has started, so the page
                        // arrives while the panel moves.
                        PublicEvevt.AnimationEvent(reform_panel, RightPoint, LeftPoint, 230, "Canvas.Left");
                    }
                    break;
                case 2:
                    // Index 2 returns from the transaction list to the summary, sliding from -398
                    // to 0 and showing the trade counts again.
                    LeftPoint = 0;
                    RightPoint = -398;
                    search_panel.Visibility = Visibility.Hidden;
                    search_panel_1.Visibility = Visibility.Hidden;
                    trade_times_panel.Visibility = Visibility.Visible;
                    PublicEvevt.AnimationEvent(reform_panel, RightPoint, LeftPoint, 230, "Canvas.Left");
                    break;
                case 3:
                    // Index 3 opens the shopping list at +798, with its own search box and page 1
                    // loaded.
                    if (LeftPoint == 0 || LeftPoint == -798)
                    {
                        LeftPoint = 798;
                        RightPoint = 400;
                        trade_times_panel.Visibility = Visibility.Hidden;
                        search_panel.Visibility = Visibility.Hidden;
                        search_panel_1.Visibility = Visibility.Visible;
                        search_txt1.Focus();
                        info.page = 1;
                        Shopping_IsLocal();
                        PublicEvevt.AnimationEvent(reform_panel, RightPoint, LeftPoint, 230, "Canvas.Left");
                    }
                    break;
                // Index 4 returns from the shopping list to the summary, sliding from 398 to 0.
                case 4:
                    LeftPoint = 0;
                    RightPoint = 398;
                    search_panel.Visibility = Visibility.Hidden;
                    search_panel_1.Visibility = Visibility.Hidden;
                    trade_times_panel.Visibility = Visibility.Visible;
                    PublicEvevt.AnimationEvent(reform_panel, RightPoint, LeftPoint, 230, "Canvas.Left");
                    break;
            }

            // The storyboard is begun even when an index made no change.
            PublicEvevt.AESB.Completed += new EventHandler(Closepanel_Completed);
            // FillBehavior.Stop releases the animated value when the storyboard ends, so
            // Closepanel_Completed must pin the final position.
            PublicEvevt.AESB.FillBehavior = FillBehavior.Stop;
            PublicEvevt.AESB.Begin();
        }

        /// <summary>
        /// 关闭面板事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Closepanel_Completed(object sender, EventArgs e)
        {
            // Makes LeftPoint the panel's resting Canvas.Left, so the panel stays where the
            // animation left it.
            Canvas.SetLeft(reform_panel, LeftPoint);
            // Empties the storyboard that has just finished.
            PublicEvevt.AESB.Children.Clear();
        }

        /// <summary>
        /// 翻页事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Flip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The direction is read from the label text for previous page, so the buttons of both
            // lists share this handler. Page 1 is the floor.
            if (((Label)sender).Content.ToString() == "上一页")
            {
                if (info.page > 1)
                {
                    info.page = info.page - 1;
                    if (LeftPoint == -798)
                    {
                        Transaction_IsLocal();
                    }
                    else if (LeftPoint == 798)
                    {
                        Shopping_IsLocal();
                    }
                }
            }
            else
            {
                // total_page is the ceiling. It is shared by both lists, and switching lists
                // reloads page 1, which refreshes it.
                if (info.page < total_page)
                {
                    info.page = info.page + 1;
                    if (LeftPoint == -798)
                    {
                        Transaction_IsLocal();
                    }
                    else if (LeftPoint == 798)
                    {
                        Shopping_IsLocal();
                    }
                }

            }
        }

        /// <summary>
        /// 输入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void search_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits the search of whichever list is in view: 5 for transactions, 9 for
            // orders. In summary mode it does nothing.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (LeftPoint == -798)
                {
                    Report_Info(5);
                }
                else if (LeftPoint == 798)
                {
                    Report_Info(9);
                }
            }
        }

        /// <summary>
        /// 切换logo事件
        /// </summary>
        /// <param name="type"></param>
        private void Change_Logo(string type)
        {
            // Hides every logo first, so at most one shows. A label with no case below leaves them
            // all hidden.
            foreach (var item in logo_panel.Children)
            {
                // Paths are hidden one by one. The Grid branch covers the bank logo, which is
                // built from several paths.
                if (item is System.Windows.Shapes.Path)
                {
                    ((System.Windows.Shapes.Path)item).Visibility = Visibility.Hidden;
                }
                else if (item is Grid)
                {
                    ((Grid)item).Visibility = Visibility.Hidden;
                }
            }
            switch (type)
            {
                case "支付宝":

                    this.path_alipay.Visibility = Visibility.Visible;
                    break;
                case "微信":

                    this.path_weixin.Visibility = Visibility.Visible;
                    break;
                case "众安信用":

                    this.path_zhong.Visibility = Visibility.Visible;
                    break;
                case "壹钱包":

                    this.path_yi.Visibility = Visibility.Visible;
                    break;
                case "万里通":

                    this.path_wan.Visibility = Visibility.Visible;
                    break;
                case "银行卡":

                    // The bank logo is a Grid, so its visibility covers all its paths at once.
                    this.path_bank.Visibility = Visibility.Visible;
                    break;
                case "现金":

                    this.path_cash.Visibility = Visibility.Visible;
                    break;
                case "店铺积分":

                    this.path_point.Visibility = Visibility.Visible;
                    break;
                case "会员卡":

                    this.path_vip.Visibility = Visibility.Visible;
                    break;
                case "大众点评":

                    this.path_dian.Visibility = Visibility.Visible;
                    break;
                case "饿了么":

                    this.path_ele.Visibility = Visibility.Visible;
                    break;
                case "百度钱包":

                    this.path_bwallet.Visibility = Visibility.Visible;
                    break;
                case "ApplePay":

                    this.path_applepay.Visibility = Visibility.Visible;
                    break;
                case "京东钱包":

                    this.path_jwallet.Visibility = Visibility.Visible;
                    break;
                case "快钱":

                    this.path_money.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Opens the detail of the clicked transaction from the selected row index.
        /// </summary>
        private void transaction_table_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // SelectedIndex is -1 when this event was raised by the reset below, so that pass does
            // nothing.
            if (transaction_table.SelectedIndex > -1)
            {
                // Column 1 is the order number. It becomes the keyword for the web lookup or the
                // id for the database lookup.
                info.keyword = dt_transaction.Rows[transaction_table.SelectedIndex][1].ToString();
                // With IsSql at -1, neither branch runs.
                if (IsSql == 0)
                {
                    Transaction_Detail();
                }
                else if (IsSql == 1)
                {
                    DB_Transaction_Detail(info.keyword);
                }
            }
            // Clearing the selection lets the same row be clicked again to reopen its detail.
            transaction_table.SelectedIndex = -1;
        }

        /// <summary>
        /// Opens the order overlay from the selected shopping row.
        /// </summary>
        private void shopping_table_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Also wired to both detail grids. For those, shopping_table has no selection, so only
            // the reset runs.
            if (shopping_table.SelectedIndex > -1)
            {
                // The order number feeds both the web request, through info.order_sn, and the
                // database lookup.
                info.order_sn = dt_shopping.Rows[shopping_table.SelectedIndex][1].ToString();
                // The order total is the spent amount plus the points offset in column 4: 88.00 +
                // 2.00 shows 90.00.
                order_info_money.Content = ("购物总额：￥" + (Convert.ToDecimal(dt_shopping.Rows[shopping_table.SelectedIndex][3]) + Convert.ToDecimal(dt_shopping.Rows[shopping_table.SelectedIndex][4])).ToString());
                order_info_sn.Content = (dt_shopping.Rows[shopping_table.SelectedIndex][1].ToString());
                order_info_num.Content = ("购物数量：" + dt_shopping.Rows[shopping_table.SelectedIndex][5].ToString());
                order_info_time.Content = ("交易时间：" + dt_shopping.Rows[shopping_table.SelectedIndex][2].ToString());
                // Hides the summary and list layers and shows the order overlay before loading.
                // Report_Info(10) checks this state to return here.
                grid.Visibility = Visibility.Hidden;
                canvas.Visibility = Visibility.Hidden;
                shopping_list_panel.Visibility = Visibility.Visible;
                if (IsSql == 0)
                {
                    Shopping_Detail();
                }
                else if (IsSql == 1)
                {
                    DB_Shopping_Detail(info.order_sn);
                }
            }
            // Clears the selection so the same order can be opened again.
            shopping_table.SelectedIndex = -1;
        }

        /// <summary>
        /// 本地数据及网络数据
        /// </summary>
        private void Transaction_IsLocal()
        {
            // Web loads are skipped while pd shows one in flight. Database loads instead abort the
            // prior thread and start over.
            if (IsSql == 0)
            {
                // While a web request is pending, the new page number or filter stays in info and
                // is used by the next load that starts.
                if (!pd)
                {
                    if (transaction_thread != null)
                    {
                        transaction_thread.Abort();
                    }
                    transaction_thread = new System.Threading.Thread(Transaction_Info);
                    transaction_thread.IsBackground = true;
                    transaction_thread.Start();
                }
            }
            else if (IsSql == 1)
            {
                // The database path has no in-flight gate; the newest request replaces the older
                // one.
                if (transaction_thread != null)
                {
                    transaction_thread.Abort();
                }
                transaction_thread = new System.Threading.Thread(DB_TransactionInfo);
                transaction_thread.IsBackground = true;
                transaction_thread.Start();
            }
        }

        /// <summary>
        /// Same gate and replacement rules as Transaction_IsLocal, for the order list.
        /// </summary>
        private void Shopping_IsLocal()
        {
            if (IsSql == 0)
            {
                if (!pd)
                {
                    if (shopping_thread != null)
                    {
                        shopping_thread.Abort();
                    }
                    shopping_thread = new System.Threading.Thread(Shopping_Info);
                    shopping_thread.IsBackground = true;
                    shopping_thread.Start();
                }
            }
            else if (IsSql == 1)
            {
                if (shopping_thread != null)
                {
                    shopping_thread.Abort();
                }
                shopping_thread = new System.Threading.Thread(DB_ShoppingInfo);
                shopping_thread.IsBackground = true;
                shopping_thread.Start();
            }
        }
        #endregion

        #region 数据库数据

        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a single-quoted MySQL
        /// literal: ab'c\ becomes ab''c\\. Null passes through as null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Database counterpart of ChartInfo_today. It fills dt_day and kv_today, shows the chart
        /// and then starts the week link.
        /// </summary>
        private void DB_Today()
        {
            // Income (trade_type 0) summed per pay_type over today's window. The bounds come from
            // the same GetTimeStamp values the web path sends.
            FeedBack<DataTable> dt_shopping_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money`,`pay_type` from `cashier_transaction_records` where `trade_type` = 0 and `time_end` >=" + PublicEvevt.GetTimeStamp(day_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " group by `pay_type`");
            // Refunds (trade_type 1) summed into one value for the same window.
            FeedBack<DataTable> dt_shopping_refund_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money` from `cashier_transaction_records` where `trade_type` = 1 and `time_end` >=" + PublicEvevt.GetTimeStamp(day_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));
            // Count of all records in the window, of every type.
            FeedBack<DataTable> dt_shopping_times = GlovalVariable.superclass.SelectMySQL("select count(`id`) as `times` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(day_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));

            // Same placeholders as the web path, except the count reads "0次", matching the format
            // of a loaded count.
            dt_day.Rows.Add();
            dt_day.Rows[0][0] = ("￥0.00");
            dt_day.Rows[0][1] = ("0次");
            for (int i = 2; i < dt_day.Columns.Count; i++)
            {
                dt_day.Rows[0][i] = ("0.00");
            }

            // Binds today's view on the UI thread before the results are applied.
            this.Dispatcher.Invoke(() =>
            {
                this.info_panel.DataContext = dt_day.DefaultView;
                this.lb1.DataContext = dt_day.DefaultView;
                this.lb2.DataContext = dt_day.DefaultView;
                this.lb2a.DataContext = dt_day.DefaultView;
            });

            // With no income groups, the refund and count cells keep their placeholders too.
            if (dt_shopping_all.result.Rows.Count > 0)
            {
                // Unlike the web path, the total here is the sum of the income groups only.
                // Refunds go into column 17 but are not subtracted.
                double combined_money = 0; //今日总收入;

                for (int i = 0; i < dt_shopping_all.result.Rows.Count; i++)
                {
                    // Each group's sum adds to the total: 100.00 and 50.50 give "￥150.50".
                    combined_money += Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]);
                    // Same label, column and chart steps as the web loop. The groups are unique
                    // per pay_type, so each known bar is set once.
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(dt_shopping_all.result.Rows[i]["pay_type"])), Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]), 1);
                    for (int j = 0; j < kv_today.Length; j++)
                    {
                        if (pay_way == kv_today[j].Key)
                        {
                            kv_today[j] = new KeyValuePair<string, double>(kv_today[j].Key, Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_today[kv_today.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]) + kv_today[kv_today.Length - 1].Value);
                            break;
                        }
                    }
                }
                dt_day.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                // SUM over no refund rows yields NULL, which reads back as an empty string, so the
                // refund cell keeps its "0.00".
                if (dt_shopping_refund_all.result.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt_shopping_refund_all.result.Rows[0][0].ToString()))
                {
                    dt_day.Rows[0][17] = (Convert.ToDecimal(dt_shopping_refund_all.result.Rows[0][0]).ToString("N"));
                }

                // COUNT always returns one row, so row 0 is present whenever this line runs.
                dt_day.Rows[0][1] = (Convert.ToInt32(dt_shopping_times.result.Rows[0][0]) + "次");
            }
            // Today's chart is shown before the rest of the chain runs.
            threadItem(1);

            // The next period starts only after this one finishes, mirroring the web chain.
            if (week_thread != null)
            {
                week_thread.Abort();
            }
            week_thread = new System.Threading.Thread(DB_Week);
            week_thread.IsBackground = true;
            week_thread.Start();
        }

        /// <summary>
        /// Seven-day database load. It fills dt_week and kv_week without binding, then starts the
        /// month link.
        /// </summary>
        private void DB_Week()
        {
            // The same three queries as DB_Today, bounded by week_time and end_time.
            FeedBack<DataTable> dt_shopping_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money`,`pay_type` from `cashier_transaction_records` where `trade_type` = 0 and `time_end` >=" + PublicEvevt.GetTimeStamp(week_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " group by `pay_type`");
            FeedBack<DataTable> dt_shopping_refund_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money` from `cashier_transaction_records` where `trade_type` = 1 and `time_end` >=" + PublicEvevt.GetTimeStamp(week_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));
            FeedBack<DataTable> dt_shopping_times = GlovalVariable.superclass.SelectMySQL("select count(`id`) as `times` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(week_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));

            dt_week.Rows.Add();
            dt_week.Rows[0][0] = ("￥0.00");
            dt_week.Rows[0][1] = ("0次");
            for (int i = 2; i < dt_week.Columns.Count; i++)
            {
                dt_week.Rows[0][i] = ("0.00");
            }

            // Income groups, refunds and count are applied as in DB_Today, with index 2 for
            // Get_way.
            if (dt_shopping_all.result.Rows.Count > 0)
            {
                double combined_money = 0; //总收入

                for (int i = 0; i < dt_shopping_all.result.Rows.Count; i++)
                {
                    combined_money += Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]);
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(dt_shopping_all.result.Rows[i]["pay_type"])), Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]), 2);
                    for (int j = 0; j < kv_week.Length; j++)
                    {
                        if (pay_way == kv_week[j].Key)
                        {
                            kv_week[j] = new KeyValuePair<string, double>(kv_week[j].Key, Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_week[kv_week.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]) + kv_week[kv_week.Length - 1].Value);
                            break;
                        }
                    }
                }
                dt_week.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                if (dt_shopping_refund_all.result.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt_shopping_refund_all.result.Rows[0][0].ToString()))
                {
                    dt_week.Rows[0][17] = (Convert.ToDecimal(dt_shopping_refund_all.result.Rows[0][0]).ToString("N"));
                }

                dt_week.Rows[0][1] = (Convert.ToInt32(dt_shopping_times.result.Rows[0][0]) + "次");
            }

            // Continues the chain to the month load.
            if (month_thread != null)
            {
                month_thread.Abort();
            }
            month_thread = new System.Threading.Thread(DB_Month);
            month_thread.IsBackground = true;
            month_thread.Start();
        }

        /// <summary>
        /// Month database load, which then starts the quarter link.
        /// </summary>
        private void DB_Month()
        {
            FeedBack<DataTable> dt_shopping_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money`,`pay_type` from `cashier_transaction_records` where `trade_type` = 0 and `time_end` >=" + PublicEvevt.GetTimeStamp(month_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " group by `pay_type`");
            FeedBack<DataTable> dt_shopping_refund_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money` from `cashier_transaction_records` where `trade_type` = 1 and `time_end` >=" + PublicEvevt.GetTimeStamp(month_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));
            FeedBack<DataTable> dt_shopping_times = GlovalVariable.superclass.SelectMySQL("select count(`id`) as `times` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(month_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));

            dt_month.Rows.Add();
            dt_month.Rows[0][0] = ("￥0.00");
            dt_month.Rows[0][1] = ("0次");
            for (int i = 2; i < dt_month.Columns.Count; i++)
            {
                dt_month.Rows[0][i] = ("0.00");
            }
            if (dt_shopping_all.result.Rows.Count > 0)
            {
                double combined_money = 0; //总收入

                for (int i = 0; i < dt_shopping_all.result.Rows.Count; i++)
                {
                    combined_money += Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]);
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(dt_shopping_all.result.Rows[i]["pay_type"])), Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]), 3);
                    for (int j = 0; j < kv_month.Length; j++)
                    {
                        if (pay_way == kv_month[j].Key)
                        {
                            kv_month[j] = new KeyValuePair<string, double>(kv_month[j].Key, Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_month[kv_month.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]) + kv_month[kv_month.Length - 1].Value);
                            break;
                        }
                    }
                }
                dt_month.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                if (dt_shopping_refund_all.result.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt_shopping_refund_all.result.Rows[0][0].ToString()))
                {
                    dt_month.Rows[0][17] = (Convert.ToDecimal(dt_shopping_refund_all.result.Rows[0][0]).ToString("N"));
                }

                dt_month.Rows[0][1] = (Convert.ToInt32(dt_shopping_times.result.Rows[0][0]) + "次");
            }

            // Continues the chain to the quarter load, the last link.
            if (quarter_thread != null)
            {
                quarter_thread.Abort();
            }
            quarter_thread = new System.Threading.Thread(DB_Quarter);
            quarter_thread.IsBackground = true;
            quarter_thread.Start();
        }

        /// <summary>
        /// Quarter database load, the end of the chain. Like the other later periods, it leaves the
        /// showing of its data to Report_Info.
        /// </summary>
        private void DB_Quarter()
        {
            FeedBack<DataTable> dt_shopping_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money`,`pay_type` from `cashier_transaction_records` where `trade_type` = 0 and `time_end` >=" + PublicEvevt.GetTimeStamp(quarter_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " group by `pay_type`");
            FeedBack<DataTable> dt_shopping_refund_all = GlovalVariable.superclass.SelectMySQL("select sum(`pay_money`) as `combined_money` from `cashier_transaction_records` where `trade_type` = 1 and `time_end` >=" + PublicEvevt.GetTimeStamp(quarter_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));
            FeedBack<DataTable> dt_shopping_times = GlovalVariable.superclass.SelectMySQL("select count(`id`) as `times` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(quarter_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time));
            dt_quarter.Rows.Add();
            dt_quarter.Rows[0][0] = ("￥0.00");
            dt_quarter.Rows[0][1] = ("0次");
            for (int i = 2; i < dt_quarter.Columns.Count; i++)
            {
                dt_quarter.Rows[0][i] = ("0.00");
            }

            // Applied as in DB_Today, with index 4 targeting dt_quarter.
            if (dt_shopping_all.result.Rows.Count > 0)
            {
                double combined_money = 0; //总收入

                for (int i = 0; i < dt_shopping_all.result.Rows.Count; i++)
                {
                    combined_money += Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]);
                    Get_way(PublicEvevt.GetPayType(Convert.ToInt32(dt_shopping_all.result.Rows[i]["pay_type"])), Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]), 4);
                    for (int j = 0; j < kv_quarter.Length; j++)
                    {
                        if (pay_way == kv_quarter[j].Key)
                        {
                            kv_quarter[j] = new KeyValuePair<string, double>(kv_quarter[j].Key, Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]));
                            break;
                        }
                        else if (pay_way == "")
                        {
                            kv_quarter[kv_quarter.Length - 1] = new KeyValuePair<string, double>("其它", Convert.ToDouble(dt_shopping_all.result.Rows[i]["combined_money"]) + kv_quarter[kv_quarter.Length - 1].Value);
                            break;
                        }
                    }
                }
                dt_quarter.Rows[0][0] = ("￥" + combined_money.ToString("N"));
                if (dt_shopping_refund_all.result.Rows.Count == 1 && !string.IsNullOrWhiteSpace(dt_shopping_refund_all.result.Rows[0][0].ToString()))
                {
                    dt_quarter.Rows[0][17] = (Convert.ToDecimal(dt_shopping_refund_all.result.Rows[0][0]).ToString("N"));
                }

                dt_quarter.Rows[0][1] = (Convert.ToInt32(dt_shopping_times.result.Rows[0][0]) + "次");
            }
        }

        /// <summary>
        /// Database counterpart of Transaction_Info. It builds one query in priority order:
        /// trade-type filter, then number search, then a plain page. Only the plain page uses ORDER
        /// BY id DESC and LIMIT offset,size: page 3 at 20 per page gives LIMIT 40,20. The other two
        /// return every match in one list.
        /// </summary>
        private void DB_TransactionInfo()
        {
            string trsc_sql = string.Empty, trcs_count = string.Empty;
            FeedBack<DataTable> dt_trsc = new FeedBack<DataTable>();
            FeedBack<DataTable> dt_trsc_count = new FeedBack<DataTable>();
            // The filter takes precedence. A pending keyword is ignored while a trade filter is
            // on.
            if (info.trade_type != 0)
            {
                // trade_type 1 or 2 becomes column value 0 or 1, i.e. income or expense records.
                trsc_sql = "select `order_sn`,`pay_money`,`pay_point`,`pay_type`,`fee_type`,`trade_type`,`pay_status`,`time_end` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " and `trade_type` = " + (info.trade_type - 1);
                trcs_count = "select count(`id`) from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " and `trade_type` = " + (info.trade_type - 1);
                dt_trsc = GlovalVariable.superclass.SelectMySQL(trsc_sql);
                dt_trsc_count = GlovalVariable.superclass.SelectMySQL(trcs_count);
            }
            else if (info.keyword != "")
            {
                // The keyword is matched exactly, after escaping, against order_sn or
                // transaction_id.
                trsc_sql = "select `order_sn`,`pay_money`,`pay_point`,`pay_type`,`fee_type`,`trade_type`,`pay_status`,`time_end` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " and (`order_sn` = '" + SqlEscape(info.keyword) + "' or `transaction_id` = '" + SqlEscape(info.keyword) + "')";
                trcs_count = "select count(`id`) from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " and (`order_sn` = '" + SqlEscape(info.keyword) + "' or `transaction_id` = '" + SqlEscape(info.keyword) + "')";
                dt_trsc = GlovalVariable.superclass.SelectMySQL(trsc_sql);
                dt_trsc_count = GlovalVariable.superclass.SelectMySQL(trcs_count);
            }
            else
            {
                // Newest first, one page at a time.
                trsc_sql = "select `order_sn`,`pay_money`,`pay_point`,`pay_type`,`fee_type`,`trade_type`,`pay_status`,`time_end` from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time) + " ORDER BY id DESC LIMIT " + ((info.page - 1) * info.page_size) + "," + info.page_size;
                trcs_count = "select count(`id`) from `cashier_transaction_records` where `time_end` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `time_end` <=" + PublicEvevt.GetTimeStamp(end_time);

                dt_trsc = GlovalVariable.superclass.SelectMySQL(trsc_sql);
                dt_trsc_count = GlovalVariable.superclass.SelectMySQL(trcs_count);
            }
            // One-shot keyword, as on the web path.
            info.keyword = "";

            // No rows takes the else branch, which empties the grid.
            if (dt_trsc.result.Rows.Count > 0)
            {
                // Pages from the count: 45 records at 20 per page is ceil(2.25) = 3. Decimal
                // division keeps the fraction, so the ceiling is not lost to integer truncation.
                total_page = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(dt_trsc_count.result.Rows[0][0]) / info.page_size));
                if (total_page == 0)
                {
                    total_page = 1;
                }

                this.Dispatcher.Invoke(() =>
                {
                    page_info.Content = info.page + "/" + total_page;
                });

                // Same overwrite, append and trim reuse as the web loader, on dt_transaction.
                if (dt_transaction.Rows.Count <= dt_trsc.result.Rows.Count)
                {
                    for (int i = 0; i < dt_transaction.Rows.Count; i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_transaction.Rows[i][1] = dt_trsc.result.Rows[i]["order_sn"];
                            // Column 4 takes pay_point directly. Columns 2 and 3 depend on
                            // direction, below.
                            dt_transaction.Rows[i][4] = dt_trsc.result.Rows[i]["pay_point"];
                            dt_transaction.Rows[i][5] = PublicEvevt.GetPayType(Convert.ToInt32(dt_trsc.result.Rows[i]["pay_type"]));
                            if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "CNY")
                            {
                                dt_transaction.Rows[i][6] = ("人民币");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "POT")
                            {
                                dt_transaction.Rows[i][6] = ("平安积分");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "COUPON")
                            {
                                dt_transaction.Rows[i][6] = ("赠券");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "STOREPOINT")
                            {
                                dt_transaction.Rows[i][6] = ("店铺积分");
                            }
                            // The column may come back from the MySQL connector as a Boolean,
                            // hence the "False" and "True" checks. Income puts pay_money in the
                            // paid column and zeroes refunds; expense does the reverse.
                            if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "0" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "False")
                            {
                                dt_transaction.Rows[i][2] = dt_trsc.result.Rows[i]["pay_money"];
                                dt_transaction.Rows[i][3] = 0.00;
                                dt_transaction.Rows[i][7] = ("收入");
                            }
                            else if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "1" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "True")
                            {
                                dt_transaction.Rows[i][2] = 0.00;
                                dt_transaction.Rows[i][3] = dt_trsc.result.Rows[i]["pay_money"];
                                dt_transaction.Rows[i][7] = ("支出");
                            }
                            if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "0")
                            {
                                if ((DateTime.Now - PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).Days > 0)
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                else
                                {
                                    dt_transaction.Rows[i][8] = ("T+1 到账");
                                }
                            }
                            else if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "1")
                            {
                                dt_transaction.Rows[i][8] = ("完成");
                            }
                            dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).ToString("yyyy-MM-dd HH:mm");
                        });
                    }
                    // Appends missing rows with the same mapping.
                    for (int i = dt_transaction.Rows.Count; i < dt_trsc.result.Rows.Count; i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_transaction.Rows.Add();
                            dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_transaction.Rows[i][1] = dt_trsc.result.Rows[i]["order_sn"];
                            dt_transaction.Rows[i][4] = dt_trsc.result.Rows[i]["pay_point"];
                            dt_transaction.Rows[i][5] = (PublicEvevt.GetPayType(Convert.ToInt32(dt_trsc.result.Rows[i]["pay_type"])));
                            if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "CNY")
                            {
                                dt_transaction.Rows[i][6] = ("人民币");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "POT")
                            {
                                dt_transaction.Rows[i][6] = ("平安积分");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "COUPON")
                            {
                                dt_transaction.Rows[i][6] = ("赠券");
                            }
                            else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "STOREPOINT")
                            {
                                dt_transaction.Rows[i][6] = ("店铺积分");
                            }
                            if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "0" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "False")
                            {
                                dt_transaction.Rows[i][2] = dt_trsc.result.Rows[i]["pay_money"];
                                dt_transaction.Rows[i][3] = 0.00;
                                dt_transaction.Rows[i][7] = ("收入");
                            }
                            else if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "1" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "True")
                            {
                                dt_transaction.Rows[i][2] = 0.00;
                                dt_transaction.Rows[i][3] = dt_trsc.result.Rows[i]["pay_money"];
                                dt_transaction.Rows[i][7] = ("支出");
                            }
                            if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "0")
                            {
                                if ((DateTime.Now - PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).Days > 0)
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                else
                                {
                                    dt_transaction.Rows[i][8] = ("T+1 到账");
                                }
                            }
                            else if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "1")
                            {
                                dt_transaction.Rows[i][8] = ("完成");
                            }
                            dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).ToString("yyyy-MM-dd HH:mm");
                        });
                    }
                }
                else if (dt_transaction.Rows.Count > dt_trsc.result.Rows.Count)
                {
                    // Captured before removals begin; trimming proceeds as in the web loader.
                    int dt_transaction_count = dt_transaction.Rows.Count;
                    for (int i = 0; i < dt_transaction_count; i++)
                    {
                        if (i < dt_trsc.result.Rows.Count)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_transaction.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                                dt_transaction.Rows[i][1] = dt_trsc.result.Rows[i]["order_sn"];
                                dt_transaction.Rows[i][4] = dt_trsc.result.Rows[i]["pay_point"];
                                dt_transaction.Rows[i][5] = (PublicEvevt.GetPayType(Convert.ToInt32(dt_trsc.result.Rows[i]["pay_type"])));
                                if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "CNY")
                                {
                                    dt_transaction.Rows[i][6] = ("人民币");
                                }
                                else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "POT")
                                {
                                    dt_transaction.Rows[i][6] = ("平安积分");
                                }
                                else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "COUPON")
                                {
                                    dt_transaction.Rows[i][6] = ("赠券");
                                }
                                else if (dt_trsc.result.Rows[i]["fee_type"].ToString() == "STOREPOINT")
                                {
                                    dt_transaction.Rows[i][6] = ("店铺积分");
                                }
                                if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "0" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "False")
                                {
                                    dt_transaction.Rows[i][2] = dt_trsc.result.Rows[i]["pay_money"];
                                    dt_transaction.Rows[i][3] = 0.00;
                                    dt_transaction.Rows[i][7] = ("收入");
                                }
                                else if (dt_trsc.result.Rows[i]["trade_type"].ToString() == "1" || dt_trsc.result.Rows[i]["trade_type"].ToString() == "True")
                                {
                                    dt_transaction.Rows[i][2] = 0.00;
                                    dt_transaction.Rows[i][3] = dt_trsc.result.Rows[i]["pay_money"];
                                    dt_transaction.Rows[i][7] = ("支出");
                                }
                                if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "0")
                                {
                                    if ((DateTime.Now - PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).Days > 0)
                                    {
                                        dt_transaction.Rows[i][8] = ("完成");
                                    }
                                    else
                                    {
                                        dt_transaction.Rows[i][8] = ("T+1 到账");
                                    }
                                }
                                else if (dt_trsc.result.Rows[i]["pay_status"].ToString() == "1")
                                {
                                    dt_transaction.Rows[i][8] = ("完成");
                                }
                                dt_transaction.Rows[i][9] = (PublicEvevt.GetTime(dt_trsc.result.Rows[i]["time_end"].ToString())).ToString("yyyy-MM-dd HH:mm");
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_transaction.Rows.RemoveAt(dt_transaction.Rows.Count - 1);
                            });
                        }
                    }
                }
            }
            else
            {
                // No matches: the grid is emptied and the label reads "1/1".
                this.Dispatcher.Invoke(() =>
                {
                    dt_transaction.Rows.Clear();
                    page_info.Content = "1/1";
                });
            }
        }

        /// <summary>
        /// Database counterpart of Shopping_Info. It pages cashier_orders within the current
        /// period, or looks up one order number.
        /// </summary>
        private void DB_ShoppingInfo()
        {
            string orders_sql = string.Empty;
            FeedBack<DataTable> dt_shop_temp = new FeedBack<DataTable>();
            FeedBack<DataTable> dt_shopping_count = new FeedBack<DataTable>();
            // Without a keyword, a paged, newest-first listing. With one, an exact order_sn match
            // within the period, without paging.
            if (info.keyword == "")
            {
                orders_sql = ("select `order_sn`,`stock_time`,`combined_money`,`pay_mmb`,`total`,`type`,`pay_user`,`sales_user`,`o_pay` from `cashier_orders` where `stock_time` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `stock_time` <=" + PublicEvevt.GetTimeStamp(end_time) + " ORDER BY id DESC LIMIT " + ((info.page - 1) * info.page_size) + "," + info.page_size);
                dt_shop_temp = GlovalVariable.superclass.SelectMySQL(orders_sql);
                // The count uses the same window, so the page total matches the listing.
                dt_shopping_count = GlovalVariable.superclass.SelectMySQL("select count(`id`) from `cashier_orders` where `stock_time` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `stock_time` <=" + PublicEvevt.GetTimeStamp(end_time));
            }
            else
            {
                orders_sql = "select `order_sn`,`stock_time`,`combined_money`,`pay_mmb`,`total`,`type`,`pay_user`,`sales_user`,`o_pay` from `cashier_orders` where `stock_time` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `stock_time` <=" + PublicEvevt.GetTimeStamp(end_time) + " and `order_sn` = '" + SqlEscape(info.keyword) + "'";
                dt_shop_temp = GlovalVariable.superclass.SelectMySQL(orders_sql);
                dt_shopping_count = GlovalVariable.superclass.SelectMySQL("select count(`id`) from `cashier_orders` where `stock_time` >=" + PublicEvevt.GetTimeStamp(start_time) + " and `stock_time` <=" + PublicEvevt.GetTimeStamp(end_time) + " and `order_sn` = '" + SqlEscape(info.keyword) + "'");
            }
            // One-shot keyword, as on the web path.
            info.keyword = "";


            // No orders takes the else branch, which empties the grid.
            if (dt_shop_temp.result.Rows.Count > 0)
            {
                // Ceiling of count over page size, at least 1.
                total_page = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(dt_shopping_count.result.Rows[0][0]) / info.page_size));
                if (total_page == 0)
                {
                    total_page = 1;
                }

                this.Dispatcher.Invoke(() =>
                {
                    page_info1.Content = info.page + "/" + total_page;
                });

                // Same row reuse as the other list loaders.
                if (dt_shopping.Rows.Count <= dt_shop_temp.result.Rows.Count)
                {
                    for (int i = 0; i < dt_shopping.Rows.Count; i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_shopping.Rows[i][1] = dt_shop_temp.result.Rows[i]["order_sn"];
                            dt_shopping.Rows[i][2] = (PublicEvevt.GetTime(dt_shop_temp.result.Rows[i]["stock_time"].ToString())).ToString("yyyy-MM-dd HH:mm");
                            dt_shopping.Rows[i][3] = dt_shop_temp.result.Rows[i]["combined_money"];
                            dt_shopping.Rows[i][4] = dt_shop_temp.result.Rows[i]["pay_mmb"];
                            dt_shopping.Rows[i][5] = dt_shop_temp.result.Rows[i]["total"];
                            // type must be 0 to 15 and o_pay 0 to 7, because both index the label
                            // arrays directly; unlike the web path there is no fallback label.
                            dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(dt_shop_temp.result.Rows[i]["type"])]);
                            dt_shopping.Rows[i][7] = dt_shop_temp.result.Rows[i]["pay_user"];
                            dt_shopping.Rows[i][8] = dt_shop_temp.result.Rows[i]["sales_user"];
                            dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(dt_shop_temp.result.Rows[i]["o_pay"])]);
                        });
                    }
                    for (int i = dt_shopping.Rows.Count; i < dt_shop_temp.result.Rows.Count; i++)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            dt_shopping.Rows.Add();
                            dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                            dt_shopping.Rows[i][1] = dt_shop_temp.result.Rows[i]["order_sn"];
                            dt_shopping.Rows[i][2] = ((PublicEvevt.GetTime(dt_shop_temp.result.Rows[i]["stock_time"].ToString())).ToString("yyyy-MM-dd HH:mm"));
                            dt_shopping.Rows[i][3] = dt_shop_temp.result.Rows[i]["combined_money"];
                            dt_shopping.Rows[i][4] = dt_shop_temp.result.Rows[i]["pay_mmb"];
                            dt_shopping.Rows[i][5] = dt_shop_temp.result.Rows[i]["total"];
                            dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(dt_shop_temp.result.Rows[i]["type"])]);
                            dt_shopping.Rows[i][7] = dt_shop_temp.result.Rows[i]["pay_user"];
                            dt_shopping.Rows[i][8] = dt_shop_temp.result.Rows[i]["sales_user"];
                            dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(dt_shop_temp.result.Rows[i]["o_pay"])]);
                        });
                    }
                }
                else if (dt_shopping.Rows.Count > dt_shop_temp.result.Rows.Count)
                {
                    // Captured before removals start.
                    int dt_shopping_count_int = dt_shopping.Rows.Count;
                    for (int i = 0; i < dt_shopping_count_int; i++)
                    {
                        if (i < dt_shop_temp.result.Rows.Count)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_shopping.Rows[i][0] = (info.page_size * (info.page - 1) + i + 1);
                                dt_shopping.Rows[i][1] = dt_shop_temp.result.Rows[i]["order_sn"];
                                dt_shopping.Rows[i][2] = (PublicEvevt.GetTime(dt_shop_temp.result.Rows[i]["stock_time"].ToString())).ToString("yyyy-MM-dd HH:mm");
                                dt_shopping.Rows[i][3] = dt_shop_temp.result.Rows[i]["combined_money"];
                                dt_shopping.Rows[i][4] = dt_shop_temp.result.Rows[i]["pay_mmb"];
                                dt_shopping.Rows[i][5] = dt_shop_temp.result.Rows[i]["total"];
                                dt_shopping.Rows[i][6] = (order_type[Convert.ToInt32(dt_shop_temp.result.Rows[i]["type"])]);
                                dt_shopping.Rows[i][7] = dt_shop_temp.result.Rows[i]["pay_user"];
                                dt_shopping.Rows[i][8] = dt_shop_temp.result.Rows[i]["sales_user"];
                                dt_shopping.Rows[i][9] = (order_pay[Convert.ToInt32(dt_shop_temp.result.Rows[i]["o_pay"])]);
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                dt_shopping.Rows.RemoveAt(dt_shopping.Rows.Count - 1);
                            });
                        }
                    }
                }
            }
            else
            {
                // No orders: empty the grid and show "1/1".
                this.Dispatcher.Invoke(() =>
                {
                    dt_shopping.Rows.Clear();
                    page_info1.Content = "1/1";
                });
            }
        }

        /// <summary>
        /// Database counterpart of Shopping_Detail. It runs on the UI thread with the selected
        /// order number.
        /// </summary>
        private void DB_Shopping_Detail(string ordersn)
        {
            // Three lookups by the selected order number: goods lines, payment records and the
            // order header.
            string detail_sql = "select `barcode`,`goods_cn_name`,`price`,`amount`,`total_price` FROM `cashier_order_detail` WHERE `order_sn` = '" + SqlEscape(ordersn) + "'";
            string transaction_sql = "select `pay_type`,`trade_type`,`pay_money`,`pay_point`,`transaction_id` FROM `cashier_transaction_records` WHERE `order_sn` = '" + SqlEscape(ordersn) + "'";
            string order_sql = "select `combined_money`,`total`,`stock_time`,`pay_user`,`pay_user_name`,`o_fmmb`,`o_fx`,`sales_user`,`cashier`,`o_pay` FROM `cashier_orders` WHERE `order_sn` = '" + SqlEscape(ordersn) + "'";
            FeedBack<System.Data.DataTable> detail_temp = GlovalVariable.superclass.SelectMySQL(detail_sql);
            FeedBack<System.Data.DataTable> transaction_temp = GlovalVariable.superclass.SelectMySQL(transaction_sql);
            FeedBack<System.Data.DataTable> order_temp = GlovalVariable.superclass.SelectMySQL(order_sql);

            // Placeholders first. They are overwritten only when the header shows a member or a
            // named cashier. The mobile label is never overwritten here.
            order_info_vipcard.Content = ("N/A");
            order_info_name.Content = ("非会员");
            order_info_mobile.Content = ("N/A");
            order_info_mmb.Content = ("赠积分: 0");
            order_info_fx.Content = ("返现: 0.00");
            order_info_sales_name.Content = ("未登记收银员");
            // The header is read first; without it nothing else is shown.
            if (order_temp.result.Rows.Count != 0)
            {
                // Header fields are read by position in order_sql's select list: 3 pay_user, 4
                // pay_user_name, 5 o_fmmb, 6 o_fx, 7 sales_user, 8 cashier. A pay_user of "0" or
                // empty means a non-member.
                if (order_temp.result.Rows[0][3].ToString() != "0" && order_temp.result.Rows[0][3].ToString() != "")
                {
                    order_info_vipcard.Content = (order_temp.result.Rows[0][3]);
                    order_info_name.Content = (order_temp.result.Rows[0][4]);
                    order_info_mmb.Content = (order_temp.result.Rows[0][5]);
                    order_info_fx.Content = (order_temp.result.Rows[0][6]);
                }
                // A sales_user of "0" keeps the unregistered-cashier placeholder.
                if (order_temp.result.Rows[0][7].ToString() != "0")
                {
                    order_info_sales_name.Content = (order_temp.result.Rows[0][7]);
                }
                order_info_cashier.Content = ("机器号:" + order_temp.result.Rows[0][8]);
            }
            else
            {
                // Missing header: a notice is shown and the method returns before the line table
                // is touched, so the overlay keeps the lines of the previous order.
                MessageInfo("找不到这个订单");

                return;
            }
            

            // Lines are rebuilt from scratch for each order.
            dt_shopping_detail.Rows.Clear();
            if (detail_temp.result.Rows.Count != 0)
            {
                for (int i = 0; i < detail_temp.result.Rows.Count; i++)
                {
                    dt_shopping_detail.Rows.Add();
                    dt_shopping_detail.Rows[i][0] = ((i + 1));
                    dt_shopping_detail.Rows[i][1] = (detail_temp.result.Rows[i]["barcode"]);
                    dt_shopping_detail.Rows[i][2] = ((detail_temp.result.Rows[i]["goods_cn_name"].ToString()));
                    dt_shopping_detail.Rows[i][3] = (detail_temp.result.Rows[i]["price"]);
                    dt_shopping_detail.Rows[i][4] = (detail_temp.result.Rows[i]["amount"]);
                    dt_shopping_detail.Rows[i][5] = (detail_temp.result.Rows[i]["total_price"]);
                }
            }

            // Payments are paired with goods lines by position, as in the web detail.
            if (transaction_temp.result.Rows.Count != 0)
            {
                if (detail_temp.result.Rows.Count >= transaction_temp.result.Rows.Count)
                {
                    for (int i = 0; i < transaction_temp.result.Rows.Count; i++)
                    {
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(transaction_temp.result.Rows[i]["pay_type"])));
                        // Any trade_type other than 0 is labelled expense here.
                        if (Convert.ToInt32(transaction_temp.result.Rows[i]["trade_type"]) == 0)
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < detail_temp.result.Rows.Count; i++)
                    {
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(transaction_temp.result.Rows[i]["pay_type"])));
                        if (Convert.ToInt32(transaction_temp.result.Rows[i]["trade_type"]) == 0)
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                    // Extra payments get rows that have only the payment columns filled.
                    for (int i = detail_temp.result.Rows.Count; i < transaction_temp.result.Rows.Count; i++)
                    {
                        dt_shopping_detail.Rows.Add();
                        dt_shopping_detail.Rows[i][6] = (PublicEvevt.GetPayType(Convert.ToInt32(transaction_temp.result.Rows[i]["pay_type"])));
                        if (Convert.ToInt32(transaction_temp.result.Rows[i]["trade_type"]) == 0)
                        {
                            dt_shopping_detail.Rows[i][7] = ("收入");
                        }
                        else
                        {
                            dt_shopping_detail.Rows[i][7] = ("支出");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one record by transaction_id or order_sn using the same string, since the list
        /// handler passes the order number. The first row wins. Without a match nothing is shown
        /// and no message appears.
        /// </summary>
        private void DB_Transaction_Detail(string transaction_id)
        {
            // The id came in through info.keyword; clear it, as the web path does.
            info.keyword = "";
            FeedBack<DataTable> dt_trsc = new FeedBack<DataTable>();
            // Makes transaction_list visible before the lookup.
            transaction_list.Visibility = Visibility.Visible;
            dt_trsc = GlovalVariable.superclass.SelectMySQL("select `order_sn`,`pay_money`,`pay_point`,`pay_type`,`cashier`,`sales_name`,`transaction_id`,`member_id`,`trade_type`,`bank_type`,`time_end`,`store_name`,`store_address`,`store_tel` from cashier_transaction_records where transaction_id = '" + SqlEscape(transaction_id) + "' or `order_sn` = '" + SqlEscape(transaction_id) + "'");

            // Without a match, the detail overlay stays hidden.
            if (dt_trsc.result.Rows.Count != 0)
            {   
                // As in Transaction_Detail, the row is created and bound to transaction_list1
                // once.
                if (dt_transaction_detail.Rows.Count == 0)
                {
                    dt_transaction_detail.Rows.Add();
                    transaction_list1.DataContext = dt_transaction_detail.DefaultView;
                }
                dt_transaction_detail.Rows[0][0] = (PublicEvevt.GetPayType(Convert.ToInt32(dt_trsc.result.Rows[0]["pay_type"])) + "支付");
                // pay_type "13" shows pay_point without the currency sign. All others show "￥"
                // followed by pay_money.
                if (dt_trsc.result.Rows[0]["pay_type"].ToString() == "13")
                {
                    dt_transaction_detail.Rows[0][1] = (dt_trsc.result.Rows[0]["pay_point"]);
                }else{
                    dt_transaction_detail.Rows[0][1] = ("￥" + dt_trsc.result.Rows[0]["pay_money"]);
                }
                dt_transaction_detail.Rows[0][2] = (dt_trsc.result.Rows[0]["order_sn"]);
                dt_transaction_detail.Rows[0][3] = dt_trsc.result.Rows[0]["sales_name"];
                dt_transaction_detail.Rows[0][4] = (dt_trsc.result.Rows[0]["member_id"]);
                dt_transaction_detail.Rows[0][5] = (dt_trsc.result.Rows[0]["store_name"]);
                dt_transaction_detail.Rows[0][6] = (dt_trsc.result.Rows[0]["cashier"]);
                dt_transaction_detail.Rows[0][7] = (dt_trsc.result.Rows[0]["bank_type"]);
                dt_transaction_detail.Rows[0][8] = (dt_trsc.result.Rows[0]["store_tel"]);
                if (dt_trsc.result.Rows[0]["trade_type"].ToString() == "0")
                {
                    dt_transaction_detail.Rows[0][9] = ("收入");
                }
                else if (dt_trsc.result.Rows[0]["trade_type"].ToString() == "1")
                {
                    dt_transaction_detail.Rows[0][9] = ("支出");
                }
                dt_transaction_detail.Rows[0][10] = (dt_trsc.result.Rows[0]["transaction_id"]);
                // The database path pre-formats the time as a long year-month-day string.
                dt_transaction_detail.Rows[0][11] = (PublicEvevt.GetTime(dt_trsc.result.Rows[0]["time_end"].ToString()).ToString("yyyy年MM月dd日 HH:mm"));
                dt_transaction_detail.Rows[0][12] = (dt_trsc.result.Rows[0]["store_address"].ToString());

                // Same logo and overlay reveal as the web detail.
                Change_Logo(PublicEvevt.GetPayType(Convert.ToInt32(dt_trsc.result.Rows[0]["pay_type"])));
                transaction_list_panel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows text in the toast label and starts the one-second timer. color 1 gives a dark
        /// background with light text; any other value gives the light variant. It must run on the
        /// UI thread, which is why worker threads call it through Dispatcher.Invoke.
        /// </summary>
        private void MessageInfo(string info, int color = 1)
        {
            this.messagebox.Content = info;
            if (color == 1)
            {
                this.messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 0, 0, 0));
                this.messagebox.Foreground = new SolidColorBrush(Color.FromArgb(153, 255, 255, 255));
                this.messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
            else
            {
                this.messagebox.Background = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255));
                this.messagebox.Foreground = new SolidColorBrush(Color.FromArgb(180, 0, 0, 0));
                this.messagebox.Visibility = Visibility.Visible;
                errorMessage.Start();
            }
        }

        /// <summary>
        /// Hides the toast and stops the timer, so it fires once per message.
        /// </summary>
        private void errorMessage_Tick(object sender, EventArgs e)
        {
            messagebox.Visibility = Visibility.Hidden;
            errorMessage.Stop();
        }
        #endregion
    }
}
