/*
 * Typed access to the files under src/Data, which the project embeds in the assembly: the
 * province/city/district list read by GetDistrict, the tray icon and the receipt logos (blank
 * placeholders until the real images are added under the same names).
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EvbeVio
{
    internal static class Resource
    {
        static Stream Open(string file)
        {
            Assembly assembly = typeof(Resource).Assembly;
            return assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().First(n => n.EndsWith("." + file)));
        }

        static Bitmap Image(string file)
        {
            return new Bitmap(Open(file));
        }

        /// <summary>
        /// JSON {size, list[{region_id, parent_id, region_name, region_type}]}; region_type 1 province, 2 city, 3 district.
        /// </summary>
        internal static string district_txt
        {
            get
            {
                using (StreamReader reader = new StreamReader(Open("district.json"), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        internal static Icon notifyIcon { get { return new Icon(Open("notifyIcon.ico")); } }
        internal static Bitmap alipay_print { get { return Image("alipay_print.png"); } }
        internal static Bitmap weixin_print { get { return Image("weixin_print.png"); } }
        internal static Bitmap zhongan_print { get { return Image("zhongan_print.png"); } }
        internal static Bitmap cash_print { get { return Image("cash_print.png"); } }
        internal static Bitmap bank_card_print { get { return Image("bank_card_print.png"); } }
        internal static Bitmap nosigncard_print { get { return Image("nosigncard_print.png"); } }
        internal static Bitmap jingdong_print { get { return Image("jingdong_print.png"); } }
        internal static Bitmap kuaiqian_print { get { return Image("kuaiqian_print.png"); } }
        internal static Bitmap default_vipimage { get { return Image("default_vipimage.png"); } }
    }
}
