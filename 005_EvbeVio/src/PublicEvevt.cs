/*
 * Helpers that the windows and pages share: the sign-in to the platform, keys, time stamps and order
 * numbers, pay-type codes, the printer check, the QR image for a settings page, the shared slide
 * animation and the sign-in of the bank-card and 壹钱包 terminals.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Newtonsoft.Json.Linq;
using SuperClass;
using SuperClass.SetupSystem;
using ThoughtWorks.QRCode.Codec;

namespace EvbeVio
{
    /// <summary>
    /// Response of the XGD UnionPay terminal (XGD_DLL.dll Abmcs); only ResponseCode is read ("00" = done).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct UnionPosResponse_xgd
    {
        public string ResponseCode;
    }

    /// <summary>
    /// Response of the Ping An 壹钱包 terminal (p_mapservice.dll MapService); only ResponseCode is read ("00" = done).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct YiqianbaoResponse
    {
        public string ResponseCode;
    }

    public class PublicEvevt
    {
        /// <summary>
        /// Storyboard of the slide animation being built; AnimationEvent adds to it. Held as object,
        /// so that the members of this class that need no window load where WPF is absent.
        /// </summary>
        static object aesb, ae;
        public static Storyboard AESB { get { return (Storyboard)aesb; } set { aesb = value; } }
        public static DoubleAnimation AE { get { return (DoubleAnimation)ae; } set { ae = value; } }
        /// <summary>
        /// Filled by Union_Sign.
        /// </summary>
        public static UnionPosResponse_xgd response_xgd;
        /// <summary>
        /// Filled by Yi_Sign.
        /// </summary>
        public static YiqianbaoResponse response;
        /// <summary>
        /// Start of the time stamps: 1970-01-01 08:00 local time.
        /// </summary>
        static readonly DateTime DateStart = new DateTime(1970, 1, 1, 8, 0, 0);

        /// <summary>
        /// Signs in to the platform (superClass.OpenSystem: "signin/login", fills iKey and T_Key[0..16]).
        /// True when the keys came back.
        /// </summary>
        public bool OpenSystem()
        {
            GlovalVariable.superclass.OpenSystem();
            return staticVariable.T_Key[16] != null;
        }

        /// <summary>
        /// t_key of the shop server: "process_" and the decrypted T_Key of that process.
        /// </summary>
        public static string GetTKey()
        {
            return GlovalVariable.process + "_" + GlovalVariable.superclass.AESDecrypt(staticVariable.T_Key[GlovalVariable.process]);
        }

        /// <summary>
        /// Seconds since 1970-01-01 08:00 local time (Unix time on a UTC+8 clock), as text.
        /// </summary>
        public static string GetTimeStamp()
        {
            return GetTimeStamp(DateTime.Now);
        }

        /// <summary>
        /// The same count for a given local time.
        /// </summary>
        public static string GetTimeStamp(DateTime time)
        {
            return Convert.ToInt32((time - DateStart).TotalSeconds).ToString();
        }

        /// <summary>
        /// The local time of a time stamp made by GetTimeStamp.
        /// </summary>
        public static DateTime GetTime(string timeStamp)
        {
            return DateStart.AddSeconds(Convert.ToDouble(timeStamp));
        }

        /// <summary>
        /// New order number: store, time stamp and a random number.
        /// </summary>
        public static string GetOrder_SN()
        {
            return staticVariable.license.store + GetTimeStamp() + GlovalVariable.random.Next(0, 9999);
        }

        /// <summary>
        /// Pay-type code of a page's type name (the values of Refund_Button.logos); 0 when unknown.
        /// Unionpay runs on the bank-card terminal and is recorded as "bank".
        /// </summary>
        public static int GetPay_Type(string typename)
        {
            switch (typename)
            {
                case "alipay":
                case "alipay_person":
                    return 1;
                case "weixin":
                case "weixin_person":
                    return 2;
                case "zhongan":
                    return 3;
                case "yi_qian_bao":
                    return 4;
                case "superpoint":
                    return 5;
                case "bank":
                case "unionpay":
                    return 6;
                case "cash":
                    return 7;
                case "coupon":
                    return 11;
                case "storepoint":
                    return 13;
                case "vipcard":
                    return 14;
                case "public_comment":
                    return 15;
                case "ele":
                    return 17;
                case "jingdong":
                    return 23;
                case "applepay":
                    return 24;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Pay status of a recorded payment, as the report reads it: 1 done. Records are written once
        /// the payment is done, so it is 1.
        /// </summary>
        public static int GetPay_Status(string typename)
        {
            return 1;
        }

        /// <summary>
        /// Report label of a pay-type code; "" (the report's "其它" bar) when unknown.
        /// </summary>
        public static string GetPayType(int pay_type)
        {
            switch (pay_type)
            {
                case 1: return "支付宝";
                case 2: return "微信";
                case 3: return "众安信用";
                case 4: return "壹钱包";
                case 6: return "银行卡";
                case 7: return "现金";
                case 13: return "店铺积分";
                case 14: return "会员卡";
                case 15: return "大众点评";
                case 17: return "饿了么";
                case 20: return "百度钱包";
                case 23: return "京东钱包";
                case 24: return "ApplePay";
                default: return "";
            }
        }

        /// <summary>
        /// Last IPv4 address of this host; "" when there is none.
        /// </summary>
        public static string GetAddressIP()
        {
            string AddressIP = string.Empty;
            foreach (IPAddress _IPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (_IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    AddressIP = _IPAddress.ToString();
                }
            }
            return AddressIP;
        }

        /// <summary>
        /// Whether a receipt printer is set up (setupsystem.printer1 with a printer name).
        /// key is not read.
        /// </summary>
        public static FeedBack<JObject> CheckPrinter(string key = "")
        {
            FeedBack<JObject> feedback = new FeedBack<JObject>();
            if (setupSystem.setupsystem.printer1 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer1.printName))
            {
                feedback.status = true;
                feedback.code = 6001;
                feedback.message = "打印机已设置";
            }
            else
            {
                feedback.status = false;
                feedback.message = "没有设置小票打印机";
            }
            return feedback;
        }

        /// <summary>
        /// QR image of a text, as PayCodePanel draws it.
        /// </summary>
        public static BitmapSource SetBarCode(string barcode)
        {
            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
            qrCodeEncoder.QRCodeVersion = 12;
            Bitmap bt = qrCodeEncoder.Encode(barcode, System.Text.Encoding.GetEncoding("GB2312"));
            IntPtr hBitmap = bt.GetHbitmap();
            BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBitmap);
            bt.Dispose();
            return source;
        }

        /// <summary>
        /// Adds a DoubleAnimation of property (e.g. "Canvas.Left") from..to over duration ms to AESB.
        /// </summary>
        public static void AnimationEvent(DependencyObject sender, double from, double to, double duration, string property)
        {
            AE = new DoubleAnimation();
            AE.From = from;
            AE.To = to;
            AE.Duration = TimeSpan.FromMilliseconds(duration);
            Storyboard.SetTarget(AE, sender);
            Storyboard.SetTargetProperty(AE, new PropertyPath("(" + property + ")"));
            AESB.Children.Add(AE);
        }

        /// <summary>
        /// Inserts one row into the local table named after T.
        /// </summary>
        public static FeedBack<int> pInsertTransctionBase<T>(T item)
        {
            return GlovalVariable.superclass.InsertTransctionBase<T>(item);
        }

        /// <summary>
        /// Inserts the rows one by one; the result is that of the last row.
        /// </summary>
        public static FeedBack<int> pInsertTransctionBase<T>(List<T> list)
        {
            FeedBack<int> feedback = new FeedBack<int>();
            foreach (T item in list)
            {
                feedback = GlovalVariable.superclass.InsertTransctionBase<T>(item);
            }
            return feedback;
        }

        /// <summary>
        /// Sign-in of the XGD UnionPay terminal. The terminal's sign-in request is not part of this
        /// program, so this stand-in leaves response_xgd without "00" and callers take their
        /// "no device" branch.
        /// </summary>
        public static void Union_Sign()
        {
            response_xgd = new UnionPosResponse_xgd();
        }

        /// <summary>
        /// Sign-in of the Ping An 壹钱包 terminal. As with Union_Sign, the request is not part of this
        /// program: the stand-in returns -1 and leaves response without "00".
        /// </summary>
        public static int Yi_Sign()
        {
            response = new YiqianbaoResponse();
            return -1;
        }
    }
}
