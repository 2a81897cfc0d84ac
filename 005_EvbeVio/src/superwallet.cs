/*
 * Body of user/add_register, which opens the member's wallet on the customer server when a member
 * is activated in this store (member.xaml.cs).
 */
namespace EvbeVio
{
    public class superwallet
    {
        public string company;
        public string filiale;
        public string store;
        public string card_no;
        public string card_name;
        public string card_level;
        public string card_img;
        public string name;
        public string id_card;
        public string money;
        public string freeze_money;
        public string general_integral;
        public string private_integral;
        public string discount;
        public string cash_back;
        public string money_collection;
        public string expiration_time;
        public string no_password;
        public string action;
        public string t_key;
    }
}
