/*
 * Drives a MIFARE card reader through the native mwrf32.dll to keep two counters on a member card:
 * a money balance in block 6 and a points balance in block 4 of sector 1. Every public operation
 * follows the same chain. It opens the reader if no handle is held, finds and selects a card with
 * SearchCard, and loads the sector key and authenticates with ConfigurePass. It then reads,
 * decrements, increments or rewrites a value block. The device handle, the last status code and
 * the sector number are static fields shared by all calls, so a handle opened by one successful
 * call is reused by later ones. Each public method reports through a bool result and a Chinese
 * message in its out parameter.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Runtime.InteropServices;

namespace EvbeVio
{
    public class sensencard : EntityCardReader
    {
        /// <summary>
        /// Declarations of reader-level functions in mwrf32.dll: opening and closing the port,
        /// beeping, loading keys, hex and ASCII conversion, EEPROM, clock and display control. The
        /// code below treats a status of 0 as success for every call it checks except rf_init,
        /// whose return value is the device handle itself.
        /// </summary>
        public class common
        {
            public int icdev;

            [DllImport("mwrf32.dll")]
            public static extern int rf_init(short port, Int32 baud);
            [DllImport("mwrf32.dll")]
            public static extern short rf_exit(int icdev);

            [DllImport("mwrf32.dll")]
            public static extern short rf_get_status(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] state);
            [DllImport("mwrf32.dll")]
            public static extern short rf_beep(int icdev, int msec);

            [DllImport("mwrf32.dll")]
            public static extern short rf_load_key(int icdev, int mode, int secnr, [MarshalAs(UnmanagedType.LPArray)] byte[] keybuff);

            [DllImport("mwrf32.dll")]
            public static extern short rf_load_key_hex(int icdev, int mode, int secnr, [MarshalAs(UnmanagedType.LPArray)] byte[] keybuff);

            [DllImport("mwrf32.dll")]
            public static extern short a_hex([MarshalAs(UnmanagedType.LPArray)] byte[] asc, [MarshalAs(UnmanagedType.LPArray)] byte[] hex, int len);

            [DllImport("mwrf32.dll")]
            public static extern short hex_a([MarshalAs(UnmanagedType.LPArray)]  byte[] hex, [MarshalAs(UnmanagedType.LPArray)]byte[] asc, int len);

            [DllImport("mwrf32.dll")]
            public static extern short rf_reset(int icdev, int msec);
            [DllImport("mwrf32.dll")]
            public static extern short rf_clr_control_bit(int icdev, int _b);
            [DllImport("mwrf32.dll")]
            public static extern short rf_set_control_bit(int icdev, int _b);
            [DllImport("mwrf32.dll")]
            public static extern short rf_disp8(int icdev, short mode, [MarshalAs(UnmanagedType.LPArray)] byte[] disp);
            [DllImport("mwrf32.dll")]
            public static extern short rf_disp(int icdev, short mode, int digit);

            [DllImport("mwrf32.dll")]
            public static extern short rf_encrypt([MarshalAs(UnmanagedType.LPArray)] byte[] key,
                                                  [MarshalAs(UnmanagedType.LPArray)] byte[] ptrsource,
                                                  int len,
                                                  [MarshalAs(UnmanagedType.LPArray)] byte[] ptrdest
                                                    );

            [DllImport("mwrf32.dll")]
            public static extern short rf_decrypt([MarshalAs(UnmanagedType.LPArray)] byte[] key,
                                                 [MarshalAs(UnmanagedType.LPArray)] byte[] ptrsource,
                                                  int len,
                                                  [MarshalAs(UnmanagedType.LPArray)] byte[] ptrdest
                                                    );

            [DllImport("mwrf32.dll")]
            public static extern short rf_srd_eeprom(int icdev, int offset, int len, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);
            [DllImport("mwrf32.dll")]
            public static extern short rf_swr_eeprom(int icdev, int offset, int len, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

            [DllImport("mwrf32.dll")]
            public static extern short rf_setport(int icdev, byte _byte);
            [DllImport("mwrf32.dll")]
            public static extern short rf_getport(int icdev, out byte _byte);
            [DllImport("mwrf32.dll")]
            public static extern short rf_gettime(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] time);

            [DllImport("mwrf32.dll")]
            public static extern short rf_gettime_hex(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] time);

            [DllImport("mwrf32.dll")]
            public static extern short rf_settime_hex(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] time);

            [DllImport("mwrf32.dll")]
            public static extern short rf_settime(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] time);

            [DllImport("mwrf32.dll")]
            public static extern short rf_setbright(int icdev, byte bright);
            [DllImport("mwrf32.dll")]
            public static extern short rf_ctl_mode(int icdev, int mode);

            [DllImport("mwrf32.dll")]
            public static extern short rf_disp_mode(int icdev, int mode);
            [DllImport("mwrf32.dll")]
            public static extern short lib_ver([MarshalAs(UnmanagedType.LPArray)] byte[] ver);

        }

        /// <summary>
        /// Declarations of card-level functions in mwrf32.dll: request, anticollision, select,
        /// authentication, block read and write, and value-block arithmetic. Each takes the handle
        /// returned by common.rf_init as its first argument.
        /// </summary>
        public class mifareone
        {
            [DllImport("mwrf32.dll")]
            public static extern short rf_request(int icdev, int mode, out ushort tagtype);
            [DllImport("mwrf32.dll")]
            public static extern short rf_request_std(int icdev, int mode, out ushort tagtype);
            [DllImport("mwrf32.dll")]
            public static extern short rf_anticoll(int icdev, int bcnt, out UInt32 snr);
            [DllImport("mwrf32.dll")]
            public static extern short rf_select(Int32 icdev, UInt32 snr, out byte size);
            [DllImport("mwrf32.dll")]
            public static extern short rf_authentication(int icdev, int mode, int secnr);
            [DllImport("mwrf32.dll")]
            public static extern short rf_authentication_2(int icdev, int mode, int keynr, int blocknr);
            [DllImport("mwrf32.dll")]
            public static extern short rf_read(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);
            [DllImport("mwrf32.dll")]
            public static extern short rf_read_hex(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);
            [DllImport("mwrf32.dll")]
            public static extern short rf_write_hex(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);
            [DllImport("mwrf32.dll")]
            public static extern short rf_write(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);
            [DllImport("mwrf32.dll")]
            public static extern short rf_halt(int icdev);
            [DllImport("mwrf32.dll")]
            public static extern short rf_initval(int icdev, Int32 blocknr, UInt32 val);
            [DllImport("mwrf32.dll")]
            public static extern short rf_readval(int icdev, Int32 blocknr, out UInt32 val);
            [DllImport("mwrf32.dll")]
            public static extern short rf_increment(int icdev, Int32 blocknr, UInt32 val);
            [DllImport("mwrf32.dll")]
            public static extern short rf_decrement(int icdev, Int32 blocknr, UInt32 val);
            [DllImport("mwrf32.dll")]
            public static extern short rf_restore(int icdev, Int32 blocknr);
            [DllImport("mwrf32.dll")]
            public static extern short rf_transfer(int icdev, int blocknr);

            [DllImport("mwrf32.dll")]
            public static extern short rf_reset(int icdev, int msec); 

        }

        /// <summary>
        /// Status of the most recent native call, shared by every method; each step overwrites it
        /// and the next line compares it with 0.
        /// </summary>
        private static short st = 0;
        //打开设备
        private static int icdev = 0; 
        /// <summary>
        /// Sector whose key is loaded and authenticated. Value blocks are addressed as sec * 4 +
        /// offset, so with sec = 1 the money block is 6 and the points block is 4. Changing it
        /// moves both counters and the authenticated sector together.
        /// </summary>
        private static int sec = 0x01;
        public static bool Charge(uint value, out string msg)
        {
            var result = false;
            // Rejects 0 and anything above 4294966000, which is just below uint.MaxValue
            // (4294967295). For example, value 0 returns false with the amount-error message
            // before the reader is touched.
            if (value < 1 || value > 4294966000)
            {
                msg = "充值金额错误";
                return result;
            }

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            // Must run after SearchCard, because authentication applies to the card that was just
            // selected. A key mismatch or a card lifted from the field makes it fail here.
            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }


            uint balance;
            // Reads the money counter from block 6 (1 * 4 + 2) as a MIFARE value block.
            st = mifareone.rf_readval(icdev, (sec * 4) + 2, out balance);
            // Overdraw guard. With a balance of 500, a value of 200 passes and the decrement below
            // leaves 300. A value of 600 stops here with the failure message, and the card is left
            // unchanged.
            if (st != 0 || balance < value)
            {
                msg = "消费失败";
                return result;
            }

            // Subtracts from the same block 6 that was just checked. A nonzero status reports
            // failure even though the balance check passed.
            st = mifareone.rf_decrement(icdev, (sec * 4) + 2, value);
            if (st != 0)
            {
                msg = "消费失败";
                return result;
            }

            msg = "消费成功";
            result = true;
            return result;
        }

        public static bool ReCharge(uint value, out string msg)
        {
            var result = false;
            if (value < 1 || value > 4294966000)
            {
                msg = "充值金额错误";
                return result;
            }

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }


            // Adds the value to block 6 directly; unlike Charge, no balance is read first.
            st = mifareone.rf_increment(icdev, (sec * 4) + 2, value);
            if (st != 0)
            {
                msg = "充值失败";
                return result;
            }

            msg = "充值成功";
            // The single beep is reached only after the increment has returned status 0, so it
            // marks a completed top-up.
            common.rf_beep(icdev, 1);
            result = true;
            return result;
        }

        public static bool Point(uint value, out string msg)
        {
            var result = false;
            if (value < 1 || value > 4294966000)
            {
                msg = "充值金额错误";
                return result;
            }

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }


            uint balance;
            // Same flow as Charge, but on block 4 (1 * 4 + 0), which holds the points counter.
            st = mifareone.rf_readval(icdev, (sec * 4) + 0, out balance);
            if (st != 0 || balance < value)
            {
                msg = "消费失败";
                return result;
            }

            // Decrements block 4 only after the points balance has been shown to cover the value.
            st = mifareone.rf_decrement(icdev, (sec * 4) + 0, value);
            if (st != 0)
            {
                msg = "消费失败";
                return result;
            }

            msg = "消费成功";
            result = true;
            return result;
        }

        public static bool RePoint(uint value, out string msg)
        {
            var result = false;
            if (value < 1 || value > 4294966000)
            {
                msg = "充值金额错误";
                return result;
            }

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }


            // Adds points to block 4 with no prior read. As in ReCharge, a beep follows only on
            // success.
            st = mifareone.rf_increment(icdev, (sec * 4) + 0, value);
            if (st != 0)
            {
                msg = "充值失败";
                return result;
            }

            msg = "充值成功";
            common.rf_beep(icdev, 1);
            result = true;
            return result;
        }

        public static bool GetMoney(out string msg, out uint val)
        {
            val = 0;
            var result = false;

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }

            // Reads the money balance from block 6 straight into the caller's out parameter.
            st = mifareone.rf_readval(icdev, (sec * 4) + 2, out val);
            if (st != 0)
            {
                msg = "读取余额失败";
                return result;
            }



            // Writes the value just read back into block 6 with rf_initval. Success therefore
            // requires both the read and this rewrite, and val still carries the balance returned
            // to the caller.
            st = mifareone.rf_initval(icdev, (sec * 4) + 2, val);
            if (st != 0)
            {
                msg = "初始化失败";
                return result;
            }


            msg = "读取余额成功";
            result = true;
            return result;
        }

        public static bool GetPoint(out string msg, out uint val)
        {

            val = 0;
            var result = false;

            //连接设备
            if (icdev <= 0 && !ConnectRFDevice())
            {
                msg = "设备未连接";
                return result;
            }

            //检测是否有会员卡
            if (SearchCard() == null)
            {
                msg = "未检测到会员卡";
                return result;
            }

            if (!ConfigurePass())
            {
                msg = "信息验证错误";
                return result;
            }

            // Reads the points balance from block 4 into val, mirroring GetMoney.
            st = mifareone.rf_readval(icdev, (sec * 4) + 0, out val);
            if (st != 0)
            {
                msg = "读取余额失败";
                return result;
            }

            // Rewrites block 4 with the points value just read. A nonzero status returns false
            // even though val already holds the balance.
            st = mifareone.rf_initval(icdev, (sec * 4) + 0, val);
            if (st != 0)
            {
                msg = "初始化失败";
                return result;
            }


            msg = "读取余额成功";
            result = true;
            return result;
        }

        /// <summary>
        /// Opens the reader and stores its handle in the static icdev. The public methods call this
        /// only while icdev is not positive, so one successful open serves all later calls.
        /// </summary>
        private static bool ConnectRFDevice()
        {
            var result = false;

            st = 0;
            byte[] _ver = new byte[30];
            // Fills a 30-byte buffer with the library version string.
            st = common.lib_ver(_ver);

            // Port 0 and baud 0 are passed to rf_init. A positive return is the handle. Zero or a
            // negative value leaves icdev non-positive, so the next public call tries to connect
            // again.
            icdev = common.rf_init(0, 0);
            if (icdev > 0)
            {
                // Beep of 5 signals that the reader opened.
                common.rf_beep(icdev, 5);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Finds one card in the field, selects it, and returns its serial as a hex string, or null
        /// when no card answers.
        /// </summary>
        internal static string SearchCard()
        {
            ushort TagType = 0;
            uint _snr = 0;
            byte _size = 0;
            string _sn = null;

            // Resets the RF field for 3 msec before the request, so a card left in the field is
            // woken up afresh.
            mifareone.rf_reset(icdev, 3);
            // Request with mode 1. A nonzero status means no card responded, and null is returned
            // at once.
            st = mifareone.rf_request(icdev, 1, out TagType);

            if (st != 0)
                return _sn;
            // Anticollision picks a single card and yields its 32-bit serial number.
            st = mifareone.rf_anticoll(icdev, 0, out _snr);
            if (st == 0)
            {
                // Hex formatting has no zero padding; for example, serial 0x0A1B2C3D becomes
                // "A1B2C3D".
                _sn = _snr.ToString("X");
                // Selecting the card makes it the target of the authentication and value
                // operations that follow.
                st = mifareone.rf_select(icdev, _snr, out _size);
            }
            return _sn;
        }

        /// <summary>
        /// Loads the sector key into the reader and authenticates sector sec on the selected card.
        /// It returns false as soon as either native call reports a nonzero status.
        /// </summary>
        private static bool ConfigurePass()
        {
            // Buffer that receives the key bytes produced by a_hex below.
            var _key = new byte[7] { 0, 0, 0, 0, 0, 0, 0 };
            var _pass = "ffffffffffff";
            // a_hex turns the 12 ASCII hex characters into 6 key bytes written into _key.
            common.a_hex(Encoding.ASCII.GetBytes(_pass), _key, 12);

            // Mode 0 stores the key for sector sec inside the reader. The authentication below
            // uses the same mode and sector, so the two must be changed together.
            st = sensencard.common.rf_load_key(icdev, 0, sec, _key);
            if (st != 0)
                return false;
            // Authenticates sector sec on the selected card with the key just loaded. Blocks 4 and
            // 6 are read or changed only after this returns 0.
            st = sensencard.mifareone.rf_authentication(icdev, 0, sec);
            if (st != 0)
                return false;

            return true;
        }

    }
}
