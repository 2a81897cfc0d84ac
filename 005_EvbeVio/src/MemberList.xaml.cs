/*
 * Shows loyalty members from the local cashier_users table in a read-only grid, ten rows per page,
 * and pulls new members from the store server into that table. ReLoad_vip runs one query for every
 * matching row, keeps the result in tempData and resets paging. SetViewFromEnd then copies one
 * page of it into dt_list, which the grid displays. Clicking a row fills the detail card from
 * dt_list. The update button runs Get_New_VIP, mark_New_VIP and ReLoad_vip in that order on the UI
 * thread; the first two share the pending id list wait_mark.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperClass;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvbeVio
{
    /// <summary>
    /// MemberList.xaml 的交互逻辑
    /// </summary>
    public partial class MemberList : Window
    {

        /**  
    *    会员管理  
    *    说明：查看本地会员信息  
    * */
        private FeedBack<DataTable> tempData;//查询反馈
        private Thread vip_download;//会员采集线程
        private Thread vip_mark;//会员标记线程
        private DataTable dt_list = new DataTable();//查询记录
        /// <summary>
        /// Comma-separated member ids from the last download. It is cleared only when the server
        /// accepts the mark request, so it carries over between update clicks until then.
        /// </summary>
        private string wait_mark = "";//等待标记的会员
        public MemberList()
        {
            InitializeComponent();
            //绑定数据源
            dt_list.Columns.Add("序号", System.Type.GetType("System.String"));
            dt_list.Columns.Add("会员帐号", System.Type.GetType("System.String"));
            dt_list.Columns.Add("姓名", System.Type.GetType("System.String"));
            dt_list.Columns.Add("性别", System.Type.GetType("System.String"));
            dt_list.Columns.Add("卡片类型", System.Type.GetType("System.String"));
            dt_list.Columns.Add("手机", System.Type.GetType("System.String"));
            dt_list.Columns.Add("折扣率", System.Type.GetType("System.String"));
            dt_list.Columns.Add("卡内余额", System.Type.GetType("System.String"));
            dt_list.Columns.Add("积分", System.Type.GetType("System.String"));
            dt_list.Columns.Add("状态", System.Type.GetType("System.String"));
            dt_list.Columns.Add("赊账", System.Type.GetType("System.String"));
            vip_table.ItemsSource = dt_list.DefaultView;
            // The list fills as soon as the window opens, using the empty search box, so every
            // member is shown.
            ReLoad_vip();
        }
        #region 公共控件
        /// <summary>  
        /// 主控件鼠标左键按下  
        /// 参数：sender：发送控件  
        ///       e:鼠标属性  
        /// 返回： 
        ///     空 
        /// </summary>  
        //移动主窗口
        private void bj_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        //关闭最小化还原按钮组
        private void close_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Both close buttons share this handler: the window's one closes the window, and the
            // detail card's one only hides the card.
            if (sender == close)
            {
                Close();
            }
            else if (sender == close_detail)
            {
                vip_details.Visibility = Visibility.Hidden;
            }
        }
        //设置按钮鼠标事件
        /// <summary>  
        /// 设置控件鼠标离开  
        /// 参数：sender：发送控件  
        ///       e:鼠标属性  
        /// 返回： 
        ///     空 
        /// </summary> 
        private void label_MouseLeave(object sender, MouseEventArgs e)
        {
            Label temp = (Label)sender;
            temp.Opacity = 1;
            // Restores the normal look after a press: full opacity if the label is enabled,
            // otherwise the 0.6 used for disabled paging labels.
            temp.Opacity = temp.IsEnabled ? 1 : 0.6;
        }
        /// <summary>  
        /// 设置控件鼠标按下  
        /// 参数：sender：发送控件  
        ///       e:鼠标属性  
        /// 返回： 
        ///     空 
        /// </summary> 
        private void label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 0.5;
        }
        /// <summary>  
        /// 设置控件鼠标抬起  
        /// 参数：sender：发送控件  
        ///       e:鼠标属性  
        /// 返回： 
        ///     空 
        /// </summary> 
        private void label_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            (sender as Label).Opacity = (sender as Label).IsEnabled ? 1 : 0.6;
            // The list, card and points labels share this handler, but only the label whose text
            // is the update caption starts a sync. Downloading first fills wait_mark, marking then
            // reports those ids, and the reload shows the new rows.
            if ((sender as Label).Content.ToString() == "更新")
            {
                Get_New_VIP();//重新采集
                mark_New_VIP();//更新标记信息
                ReLoad_vip();
            }

        }
        #endregion
        private void search_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Pressing Enter in the search box runs the same query as the search button.
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                ReLoad_vip();
            }

        }
        //报表控件鼠标事件
        private void Report_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as Label).Opacity = 1;
            if (sender == search_button)
            {
                ReLoad_vip();
            }

        }
        //翻页
        private void Flip_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The page number is not range-checked here. SetViewFromEnd disables the previous
            // label on page 1 and the next label on the last page, and a disabled Label gets no
            // mouse input, so the number stays between 1 and Page_All.
            if ((sender as Label).Content.ToString() == "上一页")
            {
                Page_info.Page_Now--;
                SetViewFromEnd(Page_info.Page_Now, Page_info.Page_Size);
            }
            else
            {
                Page_info.Page_Now++;
                SetViewFromEnd(Page_info.Page_Now, Page_info.Page_Size);
            }
        }
        //显示详细
        private void vip_table_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            // The card is shown even when the index is -1, but its fields are then left as they
            // were.
            vip_details.Visibility = Visibility.Visible;

            // SelectedIndex is a row index into dt_list because the grid is bound to dt_list's
            // view, which holds only the current page.
            if (vip_table.SelectedIndex > -1)
            {
                vip_card_title.Text = dt_list.Rows[vip_table.SelectedIndex]["会员帐号"].ToString();
                vip_card.Text = dt_list.Rows[vip_table.SelectedIndex]["会员帐号"].ToString();
                name.Text = dt_list.Rows[vip_table.SelectedIndex]["姓名"].ToString();
                mobile_phone.Text = dt_list.Rows[vip_table.SelectedIndex]["手机"].ToString();
                card_level.Text = dt_list.Rows[vip_table.SelectedIndex]["卡片类型"].ToString();
                discount.Text = dt_list.Rows[vip_table.SelectedIndex]["折扣率"].ToString()+ "%";
                money.Text = dt_list.Rows[vip_table.SelectedIndex]["卡内余额"].ToString();
                integral.Text = dt_list.Rows[vip_table.SelectedIndex]["积分"].ToString();
            }
            // Clearing the selection lets a click on the same row raise this event again. It does
            // raise the event once more with index -1, which changes no field.
            vip_table.SelectedIndex = -1;
        }
        #region 用户组
        /// <summary>  
        /// 分页信息
        /// </summary>  
        public static class Page_info
        {
            /// <summary>
            /// These are static, so every MemberList window shares one set of paging values.
            /// </summary>
            public static int Page_Now { get; set; }  //当前页
            public static int Page_Size { get; set; }  //每页显示多少条
            public static int Page_All { get; set; }  //总共的页数
        }

        private void ReLoad_vip()
        {
            // Backslashes and single quotes are doubled so the keyword stays inside the quoted
            // LIKE literals below.
            string keyword = search_txt.Text.Replace("\\", "\\\\").Replace("'", "''");
            // One keyword is matched as a substring of card number, name, mobile or ID number. An
            // empty box means no filter.
            string where = search_txt.Text == "" ? "" : " where vip_card LIKE '%" + keyword + "%' or  name LIKE '%" + keyword + "%' or mobile_phone LIKE '%" + keyword + "%' or id_card LIKE '%" + keyword + "%'";
            // All matching rows are loaded at once, newest id first, and paging happens in memory
            // over tempData.
            tempData = GlovalVariable.superclass.SelectMySQL("SELECT id,vip_card,name,sex,card_level,mobile_phone,discount,money,integral,is_useable FROM `cashier_users`" + where + "order by id "+" DESC");
            Page_info.Page_Now = 1;
            Page_info.Page_Size =10;
            // Example: 23 rows gives ceil(23/10) = 3 pages. With 0 rows it stays 1, so the label
            // reads 1/1 and both page buttons end up disabled.
            Page_info.Page_All = tempData.result.Rows.Count == 0 ? 1 : (int)Math.Ceiling((decimal)tempData.result.Rows.Count / (decimal)Page_info.Page_Size);
            SetViewFromEnd(Page_info.Page_Now, Page_info.Page_Size);
        }

        private void SetViewFromEnd(int From, int Size)
        {
            try
            {
                dt_list.Rows.Clear();
            }
            catch
            {

            }
            int Num = 0;
            // Example: page 3 with size 10 walks i = 20..29. With 23 rows it stops at i = 23, so
            // the page shows three rows numbered 21 to 23.
            for (int i = ((From - 1) * Size); i < (((From - 1) * Size) + Size); i++)
            {
                if (i >= tempData.result.Rows.Count)
                {
                    break;
                }
                dt_list.Rows.Add();
                // Num counts rows within the page, while i + 1 gives the row's position across the
                // whole result.
                dt_list.Rows[Num]["序号"] = i + 1;
                dt_list.Rows[Num]["会员帐号"] = tempData.result.Rows[i]["vip_card"];
                dt_list.Rows[Num]["姓名"] = tempData.result.Rows[i]["name"];
                string sex = "";
                // The stored code 1 means male and 2 means female; any other value, including
                // empty, shows as undisclosed.
                switch (tempData.result.Rows[i]["sex"].ToString())
                {
                    case "1":
                        sex = "男";
                        break;
                    case "2":
                        sex = "女";
                        break;
                    default:
                        sex = "保密";
                        break;
                }
                dt_list.Rows[Num]["性别"] = sex;
                dt_list.Rows[Num]["卡片类型"] = tempData.result.Rows[i]["card_level"];
                dt_list.Rows[Num]["手机"] = tempData.result.Rows[i]["mobile_phone"];
                dt_list.Rows[Num]["折扣率"] = tempData.result.Rows[i]["discount"];
                dt_list.Rows[Num]["卡内余额"] = tempData.result.Rows[i]["money"];
                dt_list.Rows[Num]["积分"] = tempData.result.Rows[i]["integral"];
                dt_list.Rows[Num]["状态"] = tempData.result.Rows[i]["is_useable"];
                // Credit is always shown as a dash; no query column feeds it.
                dt_list.Rows[Num]["赊账"] = "-";
                Num++;
            }
            // When there is only one page, Page_Now equals both 1 and Page_All, so both buttons
            // are disabled.
            page_1.IsEnabled = (Page_info.Page_Now == 1 ? false : true);
            page_2.IsEnabled = (Page_info.Page_Now == Page_info.Page_All ? false : true);
            page_1.Opacity =  page_1.IsEnabled?1:0.6;
            page_2.Opacity = page_2.IsEnabled ? 1 : 0.6;
            page_info.Content = Page_info.Page_Now + "/" + Page_info.Page_All ;
        }
        #endregion
        #region 其他
        /// <summary>  
        /// 标记已采集的会员
        /// </summary>  
        private void mark_New_VIP()
        {
            // Nothing is sent when the last download produced no ids, or when they have already
            // been marked.
            if (wait_mark == "")
                return;
            check_info send_info = new check_info();
            send_info.str = wait_mark;
            send_info.action = "storeuser/mark_already_many";
            send_info.process = (int)ProcessType.light;
            // The key is the process number, an underscore, and the decrypted entry of T_Key at
            // that process index.
            send_info.t_key = send_info.process.ToString() + "_" + new superClass().AESDecrypt(staticVariable.T_Key[send_info.process]);
            // Only the status is checked. On failure wait_mark is kept, so a later update sends
            // the ids again.
            if (GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(send_info), send_info.process, 0, "0").status)
            {
                wait_mark = "";
            }
        }
        private void Get_New_VIP()
        {
            regist_info send_info = new regist_info();
            send_info.action = "storeuser/get_user_info";
            send_info.process = (int)ProcessType.basic;
            // Built the same way as in mark_New_VIP, but for the basic process.
            send_info.t_key = send_info.process.ToString() + "_" + new superClass().AESDecrypt(staticVariable.T_Key[send_info.process]);
            FeedBack<JObject> feedBack = GlovalVariable.superclass.POSTInterface(staticVariable.Store_Website, JsonConvert.SerializeObject(send_info), send_info.process, 0, "0");
            if (feedBack.status)
            {
                JObject resule = feedBack.result;
                List<cashier_users> Add_list = new List<cashier_users>();
                if (wait_mark != "")
                    wait_mark += ",";
                // Each entry of user_info becomes one cashier_users record. A non-numeric member,
                // cash_back, money, reg_time, is_real_checked or add_time value throws from Parse,
                // so that response inserts nothing.
                foreach (JToken item in resule["user_info"])
                {
                    cashier_users temp = new cashier_users();
                    temp.sources=item["from"].ToString();
                    temp.user_id=int.Parse(item["member"].ToString());
                    temp.card_level=item["card_level"].ToString();
                    temp.discount=item["discount"].ToString();
                    temp.cash_back=decimal.Parse(item["cash_back"].ToString());
                    temp.money=decimal.Parse(item["money"].ToString());
                    temp.user_name=item["user_name"].ToString();
                    temp.name=item["name"].ToString();
                    temp.nickname=item["nickname"].ToString();
                    temp.card_type=item["card_type"].ToString();
                    temp.id_card=item["id_card"].ToString();
                    temp.mobile_phone=item["mobile_phone"].ToString();
                    temp.email=item["email"].ToString();
                    temp.birthday=item["birthday"].ToString();
                    temp.sex=item["sex"].ToString();
                    temp.home_addr=item["home_addr"].ToString();
                    temp.reg_ip=item["reg_ip"].ToString();
                    temp.reg_time=int.Parse(item["reg_time"].ToString());
                    temp.is_useable=item["is_useable"].ToString();
                    temp.fingerprint_template=item["fingerprint_template"].ToString();
                    temp.mobile_fingerprint=item["mobile_fingerprint"].ToString();
                    temp.fingerprint_img=item["fingerprint_img"].ToString();
                    temp.working_place=item["working_place"].ToString();
                    temp.nation=item["nation"].ToString();
                    temp.expiry_date=item["expiry_date"].ToString();
                    temp.vip_card=item["vip_card"].ToString();
                    temp.old_vip_card=item["old_vip_card"].ToString();
                    temp.issuing_authority=item["issuing_authority"].ToString();
                    temp.professional=item["professional"].ToString();
                    temp.is_real_checked=short.Parse(item["is_real_checked"].ToString());
                    temp.avatar=item["avatar"].ToString();
                    temp.add_time=int.Parse(item["add_time"].ToString());
                    Add_list.Add(temp);
                    // Each id is followed by a comma. Example: members 5 and 8 give "5,8,", which
                    // the TrimEnd below turns into "5,8".
                    wait_mark += item["member"].ToString() + ",";
                }
                wait_mark=wait_mark.TrimEnd(',');
                // The whole batch is passed in one call. Only after that does the caller's mark
                // step report the ids.
                PublicEvevt.pInsertTransctionBase(Add_list);
            }
            else
            {
                // On failure the server's message is shown; the mark step that follows still runs,
                // but it sends nothing if wait_mark is empty.
                MessageBox.Show(feedBack.message);
            }

        }
        #endregion

        /// <summary>  
        /// 标记对象  
        /// </summary>  
        private class check_info
        {
            /// <summary>
            /// Json.NET writes these public fields as the JSON property names; str carries the
            /// comma-separated member ids.
            /// </summary>
            public string str;
            public string action;
            public int process;
            public string t_key;
        }
        private class regist_info
        {
            /// <summary>
            /// The same request shape as check_info but without the id list, used to ask for
            /// members not yet collected.
            /// </summary>
            public string action;
            public int process;
            public string t_key;
        }
    }
}
