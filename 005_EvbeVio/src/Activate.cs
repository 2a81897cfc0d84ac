/*
 * Device fingerprint sent with an activation key (Login.Activate_SN: CPU, disk, MAC and local time).
 */
namespace SuperClass.Data
{
    public class Activate
    {
        public string cpu;
        public string hd;
        public string mac;
        public string time;
    }
}
