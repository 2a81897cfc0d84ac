/*
 * The order being paid (BuyMoney, GlovalVariable.BuyPay) and one payment line of it (BuyMoneyList).
 * BuyMoney is sent as JSON to the external cashier program when the order ends.
 */
using System;
using System.Collections.Generic;

namespace EvbeVio
{
    public class BuyMoney
    {
        public bool paying;
        public bool status;
        public int code;
        public string message;
        public string order_sn;
        public List<BuyMoneyList> transaction_list = new List<BuyMoneyList>();
        public decimal total_money;
        public decimal total_point;
        public decimal buy_money;
        public decimal buy_point;
        public decimal change;
        public double num;
    }

    public struct BuyMoneyList
    {
        public string out_trade_no;
        public string transaction_id;
        public string typename;
        public bool trade_type;
        public int pay_type;
        public string account;
        public DateTime pay_time;
        public decimal money;
    }
}
