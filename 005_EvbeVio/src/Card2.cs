/*
 * Stands in for the project's own P/Invoke wrapper over the second-generation ID-card reader DLL
 * that member.xaml.cs calls. No reader is attached here: OpenCardReader fails, so the member
 * window shows "没有找到身份证设备" and the cashier uses the manual form.
 */
using System.Text;

namespace EvbeVio
{
    public static class Card2
    {
        public struct PERSONINFOW
        {
            public string name;
            public string sex;
            public string nation;
            public string birthday;
            public string address;
            public string cardId;
            public string police;
            public string validStart;
            public string validEnd;
        }

        public static class NativeMethods
        {
            private const string NoReader = "没有找到身份证设备";

            /// <summary>Returns 0 when the reader opens; here there is none.</summary>
            public static int OpenCardReader(int port, int type, int baud)
            {
                return -1;
            }

            public static int GetErrorTextW(StringBuilder errtext, int size)
            {
                errtext.Clear();
                errtext.Append(NoReader.Length < size ? NoReader : NoReader.Substring(0, size - 1));
                return 0;
            }

            /// <summary>Returns 0 when a card was read and the photo written to bmpPath.</summary>
            public static int GetPersonMsgW(ref PERSONINFOW person, string bmpPath)
            {
                return -1;
            }
        }
    }
}
