/*
 * The request body of the report window (reportform.xaml.cs), kept in one object between calls.
 * The window never sets page_size, and the local-database path divides by it, so it starts at a
 * page of 20 rows; keyword starts empty because the lists test it against "".
 */
namespace EvbeVio
{
    public class Chart_Info
    {
        public string action;
        public string t_key;
        public string time_start;
        public string time_end;
        public int page;
        public int page_size = 20;
        public string keyword = "";
        public string order_sn;
        public int trade_type;
    }
}
