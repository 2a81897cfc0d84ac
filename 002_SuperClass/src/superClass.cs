/*
 * Gathers machine identity (CPU id, disk model, first TCP/IP adapter MAC), encrypts strings and
 * files with AES and DES, and talks to HTTPS endpoints with DES-encrypted, MD5-signed form posts.
 * Most operations are gated: they compare a double MD5 of a key in staticVariable with a static
 * token hash. GetSystemKey loads those hashes from SuperClass.dat, or POSTActivateSend sets them,
 * and GetLicense then restores the AES key and the request keys, so that order must come first or
 * gated calls yield a fixed refusal text. Replies rotate per-channel keys held AES-encrypted in
 * staticVariable.T_Key, and some failures start OpenSystem on a background thread to log in again
 * and refresh every channel key. Failed posts from POSTInterfaceTop are saved to MySQL or log
 * files and replayed by UploadError, and MySQL work rotates over eleven connections through a
 * static counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Security;
using System.Threading;
using System.Data;
using System.Globalization;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using SuperClass.SetupSystem;
using System.Data.OleDb;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using Microsoft.WindowsAPICodePack.Net;
using System.Net.NetworkInformation;
 
namespace SuperClass
{
    /// <summary>
    /// Key, token and counter fields are static, so keys loaded through one instance serve every
    /// instance; UploadError relies on this when it builds a new superClass just to call
    /// AESDecrypt. Connections and the re-login thread are per instance.
    /// </summary>
    public class superClass
    {
        /// <summary>
        /// AES加密秘钥
        /// </summary>
        private static string EncryptTokenKey = null;
        /// <summary>
        /// AES解密秘钥
        /// </summary>
        private static string DecryptTokenKey = null;
        /// <summary>
        /// 通讯加密秘钥
        /// </summary>
        private static string POSTTokenKey = null;
        /// <summary>
        /// 本地数据加密秘钥
        /// </summary>
        private static string locaDataTokenKey = null;
        /// <summary>
        ///  ASEKey AES 秘钥 ;
        /// </summary>
        private static string ASEKey = null;
        /// <summary>
        /// des iv key ;
        /// </summary>
        private static byte[] _key1 = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// des rgbKey;
        /// </summary>
        private static byte[] rgbKey = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// des iv ;
        /// </summary>
        private static byte[] rgbIV = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Double-MD5 hash that the token passed to GetSystemKey must match before SuperClass.dat
        /// is read.
        /// </summary>
        private static string systemkey = "SYSTEM_KEY_HASH_PLACEHOLDER";
       
        /**默认UserAgent**/
        private static readonly String DefaultUserAgent = "SuperOS IOT";
        /// <summary>
        /// 日志路径
        /// </summary>
        string logDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\log\\";

        /// <summary>
        /// First slot of GetConn's rotation. Like conn1 to conn10 it is built from
        /// staticVariable.ConnStr when the instance is created, so ConnStr must be set before any
        /// superClass is constructed. CheckMySql's attempt to open it decides
        /// staticVariable.CheckMySQL.
        /// </summary>
        MySqlConnection conn = new MySqlConnection(staticVariable.ConnStr);

        /// <summary>
        /// Background thread running OpenSystem. The 6004 branches start a new one only when this
        /// one is null or finished; the 6010 branches and POST start one unconditionally and
        /// replace the reference.
        /// </summary>
        private Thread Openthread;

        /// <summary>
        /// IP Helper call that fills a caller buffer with a linked list of adapter records. It
        /// returns 0 on success and 0x6f (ERROR_BUFFER_OVERFLOW) when the buffer is too small,
        /// writing the needed size back through pOutBufLen.
        /// </summary>
        [DllImport("Iphlpapi.dll", EntryPoint = "GetAdaptersAddresses")]
        static extern uint GetAdaptersAddresses(uint Family, uint flags, IntPtr Reserved,
            IntPtr PAdaptersAddresses, ref uint pOutBufLen);

        /// <summary>
        /// Managed mirror of the head of the native adapter record. Sequential layout makes
        /// PtrToStructure read each field at its native offset, and native fields after FirstPrefix
        /// are simply not read. It is a class so GetMAC can refill one instance in place for every
        /// adapter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        class IP_Adapter_Addresses
        {
            public uint Length;
            public uint IfIndex;
            /// <summary>
            /// Pointer to the next record, IntPtr.Zero on the last one; GetMAC's loop ends on it.
            /// </summary>
            public IntPtr Next;
            /// <summary>
            /// Pointer to an ANSI adapter name, which GetMAC looks up as a subkey of the Tcpip
            /// Interfaces registry key.
            /// </summary>
            public IntPtr AdapterName;
            public IntPtr FirstUnicastAddress;
            public IntPtr FirstAnycastAddress;
            public IntPtr FirstMulticastAddress;
            public IntPtr FirstDnsServerAddress;
            public IntPtr DnsSuffix;
            public IntPtr Description;
            /// <summary>
            /// Pointer to a wide-character friendly name, read with PtrToStringAuto.
            /// </summary>
            public IntPtr FriendlyName;
            /// <summary>
            /// Fixed eight-byte inline array, so the marshaller copies the hardware address by
            /// value; GetMAC reads its first six bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] PhysicalAddress;
            public uint PhysicalAddressLength;
            public uint flags;
            public uint Mtu;
            public uint IfType;
            public uint OperStatus;
            public uint Ipv6IfIndex;
            public uint ZoneIndices;
            public IntPtr FirstPrefix;
        }


        /// <summary>
        /// Reports connectivity through the Network List Manager on Windows Vista and later. index
        /// 0 asks whether any network is connected and index 1 whether any has internet access; any
        /// other index returns false. The POST methods call it with 1 to choose between codes 6006
        /// and 6007.
        /// </summary>
        public bool SearchNetworkConnections(int index)
        {
            // Major version 6 and above is where the Network List Manager API exists; older
            // systems take the else branch.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                bool _IsInternet = false;
                try
                {
                    // All asks for connected and disconnected networks, so the loop must test the
                    // flag itself.
                    IEnumerable<Microsoft.WindowsAPICodePack.Net.Network> networks = NetworkListManager.GetNetworks(NetworkConnectivityLevels.All);
                    foreach (Microsoft.WindowsAPICodePack.Net.Network network in networks)
                    {
                        if (index == 0)
                        {
                            if (network.IsConnected == true)
                            {
                                _IsInternet = true;
                                break;
                            }
                        }
                        else if (index == 1)
                        {
                            if (network.IsConnectedToInternet == true)
                            {
                                _IsInternet = true;
                                break;
                            }
                        }
                    }
                }
                catch
                {
                    _IsInternet = false;
                }
                return _IsInternet;
            }
            else
            {
                // On older systems index is ignored and only adapter availability is reported, so
                // 0 and 1 give the same answer.
                return NetworkInterface.GetIsNetworkAvailable();
            }


        }

        /// <summary>
        /// 取屏幕的坐标
        /// </summary>
        /// <returns></returns>
        public int[,] GetScreen()
        {
            // Returns one row per monitor in Screen.AllScreens order: left, top, width, height.
            // For example a single 1920x1080 primary screen at the origin gives {{0, 0, 1920,
            // 1080}}; coordinates can be negative for screens placed left of or above the primary.
            Screen[] temp_Screen = Screen.AllScreens;

            int[,] tmpSystemPara = new int[temp_Screen.Length, 4];

            for (int i = 0; i < temp_Screen.Length; i++)
            {
                tmpSystemPara[i, 0] = temp_Screen[i].Bounds.Left;

                tmpSystemPara[i, 1] = temp_Screen[i].Bounds.Top;

                tmpSystemPara[i, 2] = temp_Screen[i].Bounds.Width;

                tmpSystemPara[i, 3] = temp_Screen[i].Bounds.Height;

            }
            return tmpSystemPara;
        } 
        /// <summary>
        /// 取出CPU序列号
        /// </summary>
        /// <returns></returns>
        public string GetCPU()
        {
            // Queries WMI Win32_Processor; each instance overwrites the result, so on multi-socket
            // machines the last processor enumerated wins.
            string strCPU = "";
            try
            {
                ManagementClass cpuClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection cpuCollection = cpuClass.GetInstances();
                foreach (ManagementObject inst in cpuCollection)
                {
                    strCPU = inst.Properties["ProcessorId"].Value.ToString();
                }

                cpuClass.Dispose();
                cpuCollection.Dispose();
            }
            catch
            {

            }
            return strCPU.Trim();
        }
        /// <summary>
        /// 取硬盘卷
        /// </summary>
        /// <returns></returns>
        public string GetHD()
        {
            // Returns the Model text of the last Win32_DiskDrive instance enumerated, not a volume
            // id or serial number; an empty string means WMI failed or found no disk.
            string strHD = "";
            try
            {
                ManagementClass diskClass = new ManagementClass("win32_DiskDrive");
                ManagementObjectCollection diskCollection = diskClass.GetInstances();
                foreach (ManagementObject disk in diskCollection)
                {
                    strHD = disk["Model"].ToString().Trim();
                }
                diskClass.Dispose();
                diskCollection.Dispose();
            }
            catch
            {
            }
            return strHD.Trim();
        }

        /// <summary>
        /// 取MAC
        /// </summary>
        /// <returns></returns>
        public string GetMAC()
        {
            // Returns the first adapter's hardware address formatted as six upper-case hex pairs
            // joined by colons, for example bytes 00 1A 2B 3C 4D 5E become "00:1A:2B:3C:4D:5E".
            // Only adapters registered under the Tcpip Interfaces key qualify, and any failure
            // gives an empty string.
            string strMAC = "";
            IntPtr buffer;
            buffer = IntPtr.Zero;
            try
            {
                // First try with a 100-byte buffer; family 0 asks for both IPv4 and IPv6 adapters
                // and flags 0 requests the default set of addresses.
                uint size = 100;
                buffer = Marshal.AllocHGlobal(100);
                // When the buffer is too small the call writes the needed size into size, so the
                // buffer is freed and reallocated at that size for a second call.
                if (GetAdaptersAddresses(0, 0, IntPtr.Zero, buffer, ref size) == 0x6f)
                {
                    Marshal.FreeHGlobal(buffer);
                    buffer = Marshal.AllocHGlobal((int)size);
                    GetAdaptersAddresses(0, 0, IntPtr.Zero, buffer, ref size);
                }


                IP_Adapter_Addresses pAdapterAddress = new IP_Adapter_Addresses();

                // Walks the native linked list; each record is copied into pAdapterAddress, and
                // Next leads to the following one.
                IntPtr Current = buffer;
                while (Current != IntPtr.Zero)
                {
                    Marshal.PtrToStructure(Current, pAdapterAddress);

                    string AdapterName = Marshal.PtrToStringAnsi(pAdapterAddress.AdapterName);
                    string Description = Marshal.PtrToStringAuto(pAdapterAddress.FriendlyName);

                    string physicalAddress = string.Empty;

                    // Exactly six bytes are formatted whatever PhysicalAddressLength says, and a
                    // colon follows all but the last.
                    for (int i = 0; i < 6; i++)
                    {
                        physicalAddress += string.Format("{0:X2}", pAdapterAddress.PhysicalAddress[i]);
                        if (i < 5)
                        {
                            physicalAddress += @":";
                        }
                    }

                    // An adapter counts only when its name is a subkey under the TCP/IP Interfaces
                    // registry key; if the parent key is missing, the null reference is caught
                    // below and the result stays empty.
                    if (Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces").OpenSubKey(AdapterName) != null)
                    {

                        strMAC = physicalAddress;
                        break;
                    }
                    Current = pAdapterAddress.Next;
                }

            }
            catch
            {
            }
            finally
            {
                // The unmanaged buffer is freed on every path, including exceptions and the early
                // break.
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }
            return strMAC;
        }

        /// <summary>  
        /// 使用MD5加密  
        /// </summary>  
        /// <param name="name">需要加密的字符串</param>  
        /// <returns>32位小写密文</returns> 
        // MD5Util.MD5("admin")= 21232f297a57a5a743894a0e4a801fc3
        public string GetMD5Str(string name)
        {
            // Hashes the UTF-8 bytes and renders each of the 16 bytes as two lower-case hex
            // digits, giving 32 characters. The gates hash twice, hashing this 32-character text
            // again. A null name throws ArgumentNullException from GetBytes, so a gate whose
            // staticVariable key is still null throws instead of refusing.
            byte[] hashBytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name));
            StringBuilder hashString = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                hashString.Append(hashBytes[i].ToString("x2"));
            }
            return hashString.ToString();
        }

        /// <summary>  
        /// AES 加密  
        /// System.Text.Encoding.UTF8.GetString(decryptedBytes);解密数据  
        /// </summary>  
        /// 
        public string AESEncrypt(string plainText)
        {
            // On a gate mismatch the method does not fail: it encrypts a fixed refusal text
            // instead, so callers always get valid-looking Base64.
            if(GetMD5Str(GetMD5Str(staticVariable.EncryptKey)) != EncryptTokenKey)
            {
                plainText = "你的使用是非法操作";
            }
            // Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding, which
            // AESDecrypt must match; a null ASEKey throws at the key assignment.
            SymmetricAlgorithm aes = Rijndael.Create();
            var encryptBytes = Encoding.UTF8.GetBytes(plainText);
            aes.Key = Encoding.UTF8.GetBytes(ASEKey);//秘钥
            aes.IV = _key1;//偏移向量

            byte[] encryptors = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(encryptBytes, 0, encryptBytes.Length);
                    // FlushFinalBlock writes the padded last block into ms before ToArray copies
                    // it. A 5-byte plaintext becomes one 16-byte block (24 Base64 characters),
                    // while exactly 16 bytes become 32 bytes because PKCS7 adds a full padding
                    // block.
                    cs.FlushFinalBlock();
                    encryptors = ms.ToArray();
                    cs.Close();
                    ms.Close();
                }
            }
            return Convert.ToBase64String(encryptors);
        }

        /// <summary>  
        /// AES 解密  
        /// </summary>  
        /// <param name="cryptograph"></param>  
        /// <returns></returns>  
        public string AESDecrypt(string cryptograph)
        {
            // A gate mismatch and any decryption failure both return the same fixed refusal text,
            // so callers cannot tell them apart from the result alone.
            if (GetMD5Str(GetMD5Str(staticVariable.DecryptKey)) != DecryptTokenKey)
            {
                string returnstr = "你的使用是非法操作";
                return returnstr;
            }
            else
            {
                try
                {
                    byte[] encryptedBytes = Convert.FromBase64String(cryptograph);
                    byte[] decryptedBytes = null;

                    SymmetricAlgorithm aes = Rijndael.Create();
                    aes.Key = Encoding.UTF8.GetBytes(ASEKey);
                    aes.IV = _key1;


                    // The buffer is sized to the ciphertext length, which is never smaller than
                    // the plaintext because padding only adds bytes. One Read fills it, and the
                    // unused tail stays zero.
                    decryptedBytes = new byte[encryptedBytes.Length];

                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream(encryptedBytes))
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        cs.Read(decryptedBytes, 0, decryptedBytes.Length);
                        cs.Close();
                        ms.Close();
                    }
                    // Removing NUL characters strips the zero tail left in the buffer, but it also
                    // removes any NUL characters that were in the original plaintext.
                    string returnstr = System.Text.UTF8Encoding.UTF8.GetString(decryptedBytes).Replace("\0", "");
                    return returnstr;
                }
                catch
                {
                    string returnstr = "你的使用是非法操作";
                    return returnstr;
                }
            }

        }

        /***DES加密***/
        public string EncryptDes(string input, byte[] key, byte[] iv)
        {
            // Ungated DES encryption to Base64; null or empty input returns an empty string. key
            // and iv must each be 8 bytes, the DES key and block size.
            if (input == null || input.Length == 0)
            {
                return string.Empty;
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamWriter sw = null;
            string outPut = string.Empty;

            try
            {
                ms = new MemoryStream();
                cs = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                // StreamWriter encodes the text as UTF-8 without a byte order mark, and DecryptDes
                // reads it back the same way.
                sw = new StreamWriter(cs);
                sw.Write(input);
                sw.Flush();
                // Order matters: sw.Flush pushes buffered characters into the CryptoStream, then
                // FlushFinalBlock adds the padding block so ms holds the complete ciphertext.
                cs.FlushFinalBlock();
                ms.Flush();
                // GetBuffer can be longer than the written data, so only ms.Length bytes are
                // encoded.
                outPut = System.Convert.ToBase64String(ms.GetBuffer(), 0, Convert.ToInt32(ms.Length, CultureInfo.InvariantCulture));
            }
            finally
            {
                if (sw != null)
                    sw.Close();

                if (cs != null)
                    cs.Close();

                if (ms != null)
                    ms.Close();
            }

            return outPut;
        }
        /***DES解密***/
        public string DecryptDes(string input, byte[] key, byte[] iv)
        {
            // Gated DES decryption of Base64 text. Null or malformed Base64 returns an empty
            // string, a gate mismatch returns the refusal text, and a wrong key or bad padding
            // throws out of ReadToEnd to the caller.
            if (GetMD5Str(GetMD5Str(staticVariable.DecryptKey)) == DecryptTokenKey)
            {
                byte[] inputByteArray;

                try
                {
                    inputByteArray = Convert.FromBase64String(input);
                }
                catch (System.ArgumentNullException)
                {
                    return string.Empty;
                }
                catch (System.FormatException)
                {
                    return string.Empty;
                }

                DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                MemoryStream ms = null;
                CryptoStream cs = null;
                StreamReader sr = null;
                string outPut = string.Empty;

                try
                {
                    ms = new MemoryStream(inputByteArray);
                    cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                    // StreamReader decodes UTF-8 by default and detects a byte order mark,
                    // matching what EncryptDes writes.
                    sr = new StreamReader(cs);
                    outPut = sr.ReadToEnd();
                }
                finally
                {
                    if (sr != null)
                        sr.Close();

                    if (cs != null)
                        cs.Close();

                    if (ms != null)
                        ms.Close();
                }

                return outPut;

            }
            else
            {
                return "你的使用是非法操作";
            }


        }

        /// <summary>
        /// Ungated DES encryption of UTF-8 text straight into a file with the fixed rgbKey/rgbIV
        /// pair. FileMode.Create overwrites an existing file, and closing the CryptoStream writes
        /// the final padded block before the file closes. It returns false on any exception.
        /// </summary>
        private bool private_Encrypt(string Input, string filePath)
        {
            bool returnValue = true;
            try
            {
                using (FileStream outFileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    byte[] inData = Encoding.UTF8.GetBytes(Input);
                    ICryptoTransform desEncrypt = new DESCryptoServiceProvider().CreateEncryptor(rgbKey, rgbIV);
                    CryptoStream cryStream = new CryptoStream(outFileStream, desEncrypt, CryptoStreamMode.Write);
                    cryStream.Write(inData, 0, inData.Length);
                    cryStream.Close();
                    outFileStream.Close();
                }
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;

        }

        /// <summary>
        /// Reads and DES-decrypts a file written by private_Encrypt or Encrypt, gathering the
        /// plaintext in 2000-byte chunks until Read returns 0. A missing file, wrong key or bad
        /// padding returns the text "0", which callers must treat as failure because it is not a
        /// JSON object.
        /// </summary>
        private string private_Decrypt(string filePath)
        {
            string returnValue = "0";
            try
            {
                using (FileStream inFileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    ICryptoTransform desDecrypt = new DESCryptoServiceProvider().CreateDecryptor(rgbKey, rgbIV);


                    using (CryptoStream cryStreamr = new CryptoStream(inFileStream, desDecrypt, CryptoStreamMode.Read))
                    {
                        byte[] tmpBytes = new byte[2000];
                        MemoryStream tmpData = new MemoryStream();

                        int tmpValue = cryStreamr.Read(tmpBytes, 0, tmpBytes.Length);
                        while (tmpValue > 0)
                        {
                            tmpData.Write(tmpBytes, 0, tmpValue);
                            tmpValue = cryStreamr.Read(tmpBytes, 0, tmpBytes.Length);
                        }
                        returnValue = Encoding.UTF8.GetString(tmpData.ToArray());
                    }
                    inFileStream.Close();
                }
            }
            catch
            {
                returnValue = "0";
            }
            return returnValue;

        }

        /// <summary>
        /// Same decryption as DecryptDes without the key gate, which is why POSTActivateSend uses
        /// it: on first activation no token hashes are loaded yet.
        /// </summary>
        private string action_DecryptDes(string input, byte[] key, byte[] iv)
        {
            byte[] inputByteArray;

            try
            {
                inputByteArray = Convert.FromBase64String(input);
            }
            catch (System.ArgumentNullException)
            {
                return string.Empty;
            }
            catch (System.FormatException)
            {
                return string.Empty;
            }

            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamReader sr = null;
            string outPut = string.Empty;

            try
            {
                ms = new MemoryStream(inputByteArray);
                cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                sr = new StreamReader(cs);
                outPut = sr.ReadToEnd();
            }
            finally
            {
                if (sr != null)
                    sr.Close();

                if (cs != null)
                    cs.Close();

                if (ms != null)
                    ms.Close();
            }

            return outPut;


        }

        /// <summary>
        /// Gated counterpart of private_Encrypt. On a gate mismatch it returns false and writes
        /// nothing, since the new filePath value only changes the local copy.
        /// </summary>
        public bool Encrypt(string Input, string filePath)
        {
            bool returnValue = true;
            if (GetMD5Str(GetMD5Str(staticVariable.EncryptKey)) != EncryptTokenKey)
            {
                filePath = "你的使用是非法操作";
                returnValue = false;

            }
            else
            {
                try
                {
                    using (FileStream outFileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        byte[] inData = Encoding.UTF8.GetBytes(Input);
                        ICryptoTransform desEncrypt = new DESCryptoServiceProvider().CreateEncryptor(rgbKey, rgbIV);
                        CryptoStream cryStream = new CryptoStream(outFileStream, desEncrypt, CryptoStreamMode.Write);
                        cryStream.Write(inData, 0, inData.Length);
                        cryStream.Close();
                        outFileStream.Close();
                    }
                }
                catch
                {
                    returnValue = false;
                }
            }
            return returnValue;

        }

        /// <summary>
        /// Loads the four stored token hashes from SuperClass.dat into the static fields. Only a
        /// call made while EncryptTokenKey is still null and with a token whose double MD5 equals
        /// systemkey reads the file. Any other case, including a token that does not match, returns
        /// true without reading. False means the token matched but the file does not exist.
        /// </summary>
        public bool GetSystemKey(string tokenKey)
        {
            bool returnValue = false;
            if (EncryptTokenKey == null && GetMD5Str(GetMD5Str(tokenKey)) == systemkey)
            {
                if (File.Exists(staticVariable.rootDirectory + "SuperClass.dat"))
                {
                    // The file holds JSON written by POSTActivateSend from a SuperClassFile whose
                    // values are already double-MD5 hashes, so they compare directly in the gates.
                    // Parse errors or missing keys are not caught here and reach the caller.
                    string filedata = private_Decrypt(staticVariable.rootDirectory + "SuperClass.dat");

                    JObject result = (JObject)JsonConvert.DeserializeObject(filedata);
                    EncryptTokenKey = result["EncryptKey"].ToString();
                    DecryptTokenKey = result["DecryptKey"].ToString();
                    POSTTokenKey = result["POSTKey"].ToString();
                    locaDataTokenKey = result["MySQLKey"].ToString();

                    returnValue = true;
                }
            }
            else
            {
                returnValue = true;
            }
            return returnValue;

        }

        /// <summary>
        /// Restores the license written at activation and copies its keys and login details into
        /// staticVariable. Any failure is rethrown as a new Exception that keeps only the inner
        /// message.
        /// </summary>
        public License GetLicense()
        {
            
            try
            {
                string result = private_Decrypt(staticVariable.rootDirectory + "SuperLicense.dat");
                License license = new License();
                license = JsonConvert.DeserializeObject<License>(result);
                // ASEKey and staticVariable.DecryptKey must be set before the two AESDecrypt calls
                // below. DecryptTokenKey must already be loaded by GetSystemKey, or POSTKey and
                // MySQLKey become the refusal text and POSTInterface later fails its gate with
                // 6008.
                ASEKey = license.aeskey;
                staticVariable.EncryptKey = license.EncryptKey;
                staticVariable.DecryptKey = license.DecryptKey;
                staticVariable.POSTKey = AESDecrypt(license.POSTKey);
                staticVariable.MySQLKey = AESDecrypt( license.MySQLKey);
                // key and iv are kept AES-encrypted in staticVariable and decrypted on demand by
                // Getivkey.
                staticVariable.iKey = license.key;
                staticVariable.iiv = license.iv;
                staticVariable.cashier = license.cashier;
                staticVariable.loginname = license.user_name;
                staticVariable.loginpassword = license.password;
                return license;
            }
            catch(Exception ex)
            {
                throw new Exception("SuperLicense.dat解密失败" + ex.Message);
            }
            
        }


        /// <summary>
        /// Returns the plain DES IV for 0 and the plain DES request key for 1 by AES-decrypting
        /// staticVariable.iiv or iKey; any other value returns "0". The results are turned into
        /// bytes as ASCII, so each must be 8 ASCII characters for DES.
        /// </summary>
        private string Getivkey(int name)
        {
            string returnvalue = "0";
            if (name == 0)
            {
                returnvalue = AESDecrypt(staticVariable.iiv);
                return returnvalue;
            }
            else if (name == 1)
            {
                returnvalue = AESDecrypt(staticVariable.iKey);
                return returnvalue;
            }
            else
            {
                return returnvalue;
            }
        }

        /// <summary>
        /// Builds count random characters from 0-9 and A-Z. Each character takes 4 bytes from the
        /// cryptographic generator as an unsigned integer modulo 36. For example 1000 % 36 = 28,
        /// and 28 + 55 = 83 gives 'S', while a remainder of 3 gives 3 + 48 = 51, the character '3'.
        /// A count of zero or less returns an empty string.
        /// </summary>
        public string GetString(int count)
        {
            int randomInt;
            string randomString = string.Empty;

            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider myRand = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < count; i++)
                {
                    myRand.GetBytes(randomBytes);
                    randomInt = (int)(BitConverter.ToUInt32(randomBytes, 0) % 36);

                    // Remainders 0-9 shift by 48 to the characters '0' to '9'; remainders 10-35
                    // shift by 55 to 'A' (65) through 'Z' (90).
                    if (randomInt < 10)
                    {
                        randomInt += 48;
                    }
                    else
                    {
                        randomInt += 55;
                    }

                    randomString += ((char)randomInt).ToString();
                }
            }
            return randomString;
        }

        /// <summary>
        /// 打开系统结构
        /// </summary>
        public void OpenSystem()
        {
            // Logs in again to refresh all channel keys; it runs on Openthread when a POST reply
            // calls for it. iKey and T_Key[0] are first reset from the license's stored key so the
            // login request and its reply can be handled with it. staticVariable.license must be
            // set, and T_Key must have at least 17 slots.
            LoginInfo login = default(LoginInfo);
            login.loginname = staticVariable.loginname;
            login.loginpassword = staticVariable.loginpassword;
            login.action = "signin/login";
            staticVariable.iKey = staticVariable.license.key;
            staticVariable.T_Key[0] = staticVariable.iKey;
            int count = 0;
            // count++ < 3 allows attempts with count 0, 1 and 2, so at most three tries, and it
            // stops at the first successful reply.
            while (count++ < 3)
            {
                // The action field of the serialized LoginInfo becomes the request path in
                // POSTInterface, and the default Process 0 means the reply is decrypted with
                // T_Key[0]. Because this runs on Openthread, a 6004 reply here finds that thread
                // alive and starts no second one.
                FeedBack<JObject> returnJson = POSTInterface("api.torlarix.com.cn", JsonConvert.SerializeObject(login));
                if (returnJson.status)
                {
                    // Keys are stored AES-encrypted, as POSTInterface expects when it calls
                    // AESDecrypt on T_Key; slots 1 to 16 come from reply fields t_key_1 to
                    // t_key_16.
                    staticVariable.iKey = AESEncrypt(returnJson.result["key"].ToString());
                    staticVariable.T_Key[0] = AESEncrypt(returnJson.result["t_key"].ToString());
                    for (int i = 1; i < 17; i++)
                    {
                        staticVariable.T_Key[i] = AESEncrypt(returnJson.result["t_key_" + i].ToString());
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Accepts a server certificate only when there are no SSL policy errors, the same outcome
        /// as default validation.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        /// <summary>
        /// HTTP POST请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, Encoding charset)
        {
            // Sends a form-urlencoded POST with 10-second limits and returns the response. Keys
            // and values are joined as key=value pairs separated by '&' in dictionary order
            // without URL encoding, which is why callers change '+' in Base64 content to %2B. For
            // example cashier=A1, content=xyz, token=t gives "cashier=A1&content=xyz&token=t".
            // With null or empty parameters no body is written.
            HttpWebRequest request = null;
            //HTTPSQ请求  
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version11;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = DefaultUserAgent;
            // Timeout bounds GetRequestStream and GetResponse, while ReadWriteTimeout bounds the
            // writes and the caller's reads of the response stream.
            request.ReadWriteTimeout = 10000;
            request.Timeout = 10000;
            //如果需要POST数据  
            if (!(parameters == null || parameters.Count == 0))
            {
                StringBuilder buffer = new StringBuilder();
                int i = 0;
                foreach (string key in parameters.Keys)
                {
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    i++;
                }
                byte[] data = charset.GetBytes(buffer.ToString());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            // GetResponse throws WebException for failures and HTTP error statuses, so callers see
            // those as exceptions rather than a response.
            return request.GetResponse() as HttpWebResponse;
        }



        /// <summary>
        /// POST调用服务
        /// </summary>
        /// <param name="ip">接口IP地址</param>
        /// <param name="content">数据</param>
        /// <returns></returns>
        public FeedBack<JObject> POSTInterface(string ip, string content, int Process = 0, int services = 0, string dataname = "0")
        {
            // Sends one encrypted request on channel Process and returns status, a code and the
            // decrypted reply. Codes: 6001 success, 6004 plain-text server error, 6005 timeout,
            // 6006 other error while online, 6007 offline, 6008 key gate failed; otherwise the
            // reply's own code. The attempt's details are recorded in staticVariable.postlinkinfo
            // on every path.
            PostLinkInfo postlinkinfo = default(PostLinkInfo);
            postlinkinfo.ip = ip;
            postlinkinfo.content = content;
            postlinkinfo.process = Process;
            postlinkinfo.services = services;
            postlinkinfo.dataname = dataname;
            postlinkinfo.datatime = DateTime.Now;
            FeedBack<JObject> returnving = default(FeedBack<JObject>);
            if (GetMD5Str(GetMD5Str(staticVariable.POSTKey)) == POSTTokenKey)
            {
                // The token is computed on the plaintext before encryption: the double MD5 of
                // content, the plain DES key and staticVariable.TokenKey, so the server can check
                // it after decrypting.
                string token = GetMD5Str(GetMD5Str(content + Getivkey(1) + staticVariable.TokenKey));
                // content must be a JSON object with an action field, which becomes the URL path.
                // These lines come before the try, so invalid JSON or a missing action throws out
                // to the caller.
                JObject temp = (JObject)JsonConvert.DeserializeObject(content);
                string action = temp["action"].ToString();
                // Requests always use the shared DES key and IV from Getivkey; only replies use
                // the per-channel key.
                content = EncryptDes(content, Encoding.ASCII.GetBytes(Getivkey(1)), Encoding.ASCII.GetBytes(Getivkey(0)));
                // '+' is escaped because the body is not URL-encoded and a server form parser
                // would read a raw '+' as a space.
                content = content.Replace("+", "%2B");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cashier", staticVariable.cashier);
                string urlV = "";
                // services 1 to 6 add one extra named parameter carrying dataname; any other value
                // adds none. urlV repeats it only for the diagnostic URL.
                if (services == 1)
                {
                    parameters.Add("collect", dataname);
                    urlV = "&collect=" + dataname;
                }
                else if (services == 2)
                {
                    parameters.Add("customer", dataname);
                    urlV = "&customer=" + dataname;
                }
                else if (services == 3)
                {
                    parameters.Add("leadbrand", dataname);
                    urlV = "&leadbrand=" + dataname;
                }
                else if (services == 4)
                {
                    parameters.Add("file", dataname);
                    urlV = "&file=" + dataname;
                }
                else if (services == 5)
                {
                    parameters.Add("company", dataname);
                    urlV = "&company=" + dataname;
                }
                else if (services == 6)
                {
                    parameters.Add("ngo", dataname);
                    urlV = "&ngo=" + dataname;
                }
                parameters.Add("content", content);
                parameters.Add("token", token);
                string strValue = "";

                Stream stream = null;
                StreamReader reader = null;
                try
                {
                    // errorurl is a GET-style rendering kept for diagnostics; the real request
                    // sends the same fields in the POST body.
                    postlinkinfo.errorurl = @"https://" + ip + "/" + action + "?cashier=" + staticVariable.cashier + urlV + "&content=" + content + "&token=" + token;
                    stream = CreatePostHttpResponse("https://" + ip + "/" + action + "?", parameters, Encoding.GetEncoding("utf-8")).GetResponseStream();

                    reader = new StreamReader(stream);
                    strValue = reader.ReadToEnd();
                    postlinkinfo.feedbackInfo = strValue;
                    postlinkinfo.action = action;
                    // These four fixed replies are plain-text server errors that are not
                    // encrypted; any other text is treated as DES ciphertext.
                    if (strValue != "通讯解密失败" && strValue != "商家未开户" && strValue != "丢失机器号" && strValue != "缺失密钥")
                    {

                        // The reply is decrypted with channel Process's current key, so Process
                        // must index a slot that OpenSystem has filled; an unreadable reply throws
                        // and ends in the 6006/6007 handler.
                        string obj = DecryptDes(strValue, Encoding.ASCII.GetBytes(AESDecrypt(staticVariable.T_Key[Process])), Encoding.ASCII.GetBytes(Getivkey(0)));
                        postlinkinfo.fbInfo = obj;
                        returnving.result = JObject.Parse(obj);
                        if (Convert.ToInt32(returnving.result["status"]) == 1)
                        {
                            returnving.status = true;
                            returnving.code = 6001;
                            returnving.message = "获取成功";
                            // Each successful reply hands out the next key for this channel, which
                            // is stored AES-encrypted; the next call on the same Process must use
                            // it or its reply will not decrypt.
                            staticVariable.T_Key[Process] = AESEncrypt(returnving.result["t_key"].ToString());

                        }
                        else
                        {
                            returnving.status = false;
                            returnving.code = Convert.ToInt32(returnving.result["code"]);
                            returnving.message = returnving.result["message"].ToString();
                            // Server code 6010 starts a fresh login without rotating the key;
                            // every other failure reply still carries a t_key, which is stored.
                            if (returnving.code == 6010)
                            {
                                Openthread = new Thread(OpenSystem);
                                Openthread.IsBackground = true;
                                Openthread.Start();
                            }	
                            else 
                            {
                                staticVariable.T_Key[Process] = AESEncrypt(returnving.result["t_key"].ToString());
                            }
                        }
                    }
                    else
                    {
                        returnving.status = false;
                        returnving.code = 6004;
                        returnving.message = "网络问题(" + strValue + ")";
                       
                        // Starts a re-login only when none is running, so repeated plain-text
                        // errors do not pile up threads.
                        if (Openthread == null || !Openthread.IsAlive)
                        {
                            Openthread = new Thread(OpenSystem);
                            Openthread.IsBackground = true;
                            Openthread.Start();
                        }
                        
                    }


                }
                catch (TimeoutException ex)
                {
                    returnving.status = false;
                    returnving.code = 6005;
                    returnving.message = "超时异常:" + ex.Message;

                }
                catch (Exception ex)
                {
                    // The error message is the same either way; the code records whether the
                    // Network List Manager reports internet access at the time of failure.
                    if (SearchNetworkConnections(1))
                    {
                        returnving.status = false;
                        returnving.code = 6006;
                        returnving.message = "异常:" + ex.Message;
                    }
                    else
                    {
                        returnving.status = false;
                        returnving.code = 6007;
                        returnving.message = "网络断线:" + ex.Message;
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Dispose();
                    if (stream != null)
                        stream.Dispose();
                }

            }
            else
            {
                returnving.status = false;
                returnving.code = 6008;
                returnving.message = "打开方法密钥不对";

            }
            staticVariable.postlinkinfo = postlinkinfo;
            return returnving;

        }

        /// <summary>
        /// POST置顶数据
        /// </summary>
        /// <param name="ip">接口IP地址</param>
        /// <param name="content">数据</param>
        /// <returns></returns>
        public FeedBack<JObject> POSTInterfaceTop(string ip, string content, int Process = 0, int services = 0, string dataname = "0")
        {
            // Same request flow and codes as POSTInterface. The difference is that any failed
            // result is passed to SaveError so UploadError can replay it later. A replay that
            // fails again is therefore saved again.
            PostLinkInfo postlinkinfo = default(PostLinkInfo);
            postlinkinfo.ip = ip;
            postlinkinfo.content = content;
            postlinkinfo.process = Process;
            postlinkinfo.services = services;
            postlinkinfo.dataname = dataname;
            postlinkinfo.datatime = DateTime.Now;
            FeedBack<JObject> returnving = default(FeedBack<JObject>);
            if (GetMD5Str(GetMD5Str(staticVariable.POSTKey)) == POSTTokenKey)
            {
                // Token, action lookup and encryption match POSTInterface; parsing content still
                // happens outside the try.
                string token = GetMD5Str(GetMD5Str(content + Getivkey(1) + staticVariable.TokenKey));

                JObject temp = (JObject)JsonConvert.DeserializeObject(content);
                string action = temp["action"].ToString();
                content = EncryptDes(content, Encoding.ASCII.GetBytes(Getivkey(1)), Encoding.ASCII.GetBytes(Getivkey(0)));
                content = content.Replace("+", "%2B");
                IDictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("cashier", staticVariable.cashier);
                string urlV = "";
                if (services == 1)
                {
                    parameters.Add("collect", dataname);
                    urlV = "&collect=" + dataname;
                }
                else if (services == 2)
                {
                    parameters.Add("customer", dataname);
                    urlV = "&customer=" + dataname;
                }
                else if (services == 3)
                {
                    parameters.Add("leadbrand", dataname);
                    urlV = "&leadbrand=" + dataname;
                }
                else if (services == 4)
                {
                    parameters.Add("file", dataname);
                    urlV = "&file=" + dataname;
                }
                else if (services == 5)
                {
                    parameters.Add("company", dataname);
                    urlV = "&company=" + dataname;
                }
                else if (services == 6)
                {
                    parameters.Add("ngo", dataname);
                    urlV = "&ngo=" + dataname;
                }
                parameters.Add("content", content);
                parameters.Add("token", token);
                string strValue = "";

                Stream stream = null;
                StreamReader reader = null;
                try
                {
                    postlinkinfo.errorurl = @"https://" + ip + "/" + action + "?cashier=" + staticVariable.cashier + urlV + "&content=" + content + "&token=" + token;
                    stream = CreatePostHttpResponse("https://" + ip + "/" + action + "?", parameters, Encoding.GetEncoding("utf-8")).GetResponseStream();

                    reader = new StreamReader(stream);
                    strValue = reader.ReadToEnd();
                    postlinkinfo.feedbackInfo = strValue;
                    postlinkinfo.action = action;
                    // Plain-text error replies follow the same rules as in POSTInterface.
                    if (strValue != "通讯解密失败" && strValue != "商家未开户" && strValue != "丢失机器号" && strValue != "缺失密钥")
                    {

                        string obj = DecryptDes(strValue, Encoding.ASCII.GetBytes(AESDecrypt(staticVariable.T_Key[Process])), Encoding.ASCII.GetBytes(Getivkey(0)));
                        postlinkinfo.fbInfo = obj;
                        returnving.result = JObject.Parse(obj);
                        if (Convert.ToInt32(returnving.result["status"]) == 1)
                        {
                            returnving.status = true;
                            returnving.code = 6001;
                            returnving.message = "获取成功";
                            staticVariable.T_Key[Process] = AESEncrypt(returnving.result["t_key"].ToString());

                        }
                        else
                        {
                            returnving.status = false;
                            returnving.code = Convert.ToInt32(returnving.result["code"]);
                            returnving.message = returnving.result["message"].ToString();
                            // 6010 triggers a re-login without key rotation; other failure codes
                            // rotate this channel's key.
                            if (returnving.code == 6010)
                            {
                                Openthread = new Thread(OpenSystem);
                                Openthread.IsBackground = true;
                                Openthread.Start();
                            }
                            else
                            {
                                staticVariable.T_Key[Process] = AESEncrypt(returnving.result["t_key"].ToString());
                            }
                        }
                    }
                    else
                    {
                        returnving.status = false;
                        returnving.code = 6004;
                        returnving.message = "网络问题(" + strValue + ")";
                        if (Openthread == null || !Openthread.IsAlive)
                        {
                            Openthread = new Thread(OpenSystem);
                            Openthread.IsBackground = true;
                            Openthread.Start();
                        }

                    }


                }
                catch (TimeoutException ex)
                {
                    returnving.status = false;
                    returnving.code = 6005;
                    returnving.message = "超时异常:" + ex.Message;

                }
                catch (Exception ex)
                {
                    if (SearchNetworkConnections(1))
                    {
                        returnving.status = false;
                        returnving.code = 6006;
                        returnving.message = "异常:" + ex.Message;
                    }
                    else
                    {
                        returnving.status = false;
                        returnving.code = 6007;
                        returnving.message = "网络断线:" + ex.Message;
                    }
                }
                finally
                {
                    if (reader != null)
                        reader.Dispose();
                    if (stream != null)
                        stream.Dispose();
                }

            }
            else
            {
                returnving.status = false;
                returnving.code = 6008;
                returnving.message = "打开方法密钥不对";
            }
            // Failures are saved after the attempt. Fields of postlinkinfo that this method never
            // assigns, such as message, status and rows, keep their default values in the saved
            // record.
            if (!returnving.status)
            {
                SaveError(postlinkinfo);
            }
            staticVariable.postlinkinfo = postlinkinfo;
            return returnving;
        }


        /// <summary>
        /// POST激活机器返回
        /// </summary>
        /// <param name="ip">接口IP地址</param>
        /// <param name="content">数据</param>
        /// <returns></returns>
        public FeedBack<JObject> POSTActivateSend(string ip, string Activate_Sn, string content)
        {
            // Activates the machine on first use, before any keys exist, so nothing here is gated.
            // Content is DES-encrypted with the first 8 characters of Activate_Sn as the key and
            // its ASCII bytes as the IV, and signed with the double MD5 of content plus the
            // serial. A serial shorter than 8 characters makes Substring throw before the try, out
            // to the caller.
            FeedBack<JObject> returnving = default(FeedBack<JObject>);
            string token = GetMD5Str(GetMD5Str(content + Activate_Sn));
            content = EncryptDes(content, Encoding.ASCII.GetBytes(Activate_Sn.Substring(0, 8)), Encoding.ASCII.GetBytes(Activate_Sn));
            content = content.Replace("+", "%2B");
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("activate_sn", Activate_Sn);
            parameters.Add("content", content);
            parameters.Add("token", token);

            Stream stream = null;
            StreamReader reader = null;
            try
            {
                staticVariable.postlinkinfo.errorurl = @"https://" + ip + "/activation/index?activate_sn=" + Activate_Sn + "&content=" + content + "&token=" + token;
                stream = CreatePostHttpResponse("https://" + ip + "/activation/index?", parameters, Encoding.GetEncoding("utf-8")).GetResponseStream();
                reader = new StreamReader(stream);
                string result = reader.ReadToEnd();
                // The reply is encrypted with the same serial-derived key and IV and is read with
                // the ungated action_DecryptDes.
                returnving.result = (JObject)JsonConvert.DeserializeObject(action_DecryptDes(result, Encoding.ASCII.GetBytes(Activate_Sn.Substring(0, 8)), Encoding.ASCII.GetBytes(Activate_Sn)));
                if (Convert.ToInt32(returnving.result["status"]) == 1)
                {
                    returnving.status = true;
                    if (!Directory.Exists(staticVariable.rootDirectory))
                        Directory.CreateDirectory(staticVariable.rootDirectory);

                    if (System.IO.File.Exists(staticVariable.rootDirectory + "SuperClass.dat"))
                    {
                        System.IO.File.Delete(staticVariable.rootDirectory + "SuperClass.dat");
                    }

                    SuperClassFile ini = default(SuperClassFile);
                    // Setting the static token hashes here opens the gates for the rest of this
                    // session; the same hashes go into SuperClass.dat so GetSystemKey can restore
                    // them after a restart.
                    EncryptTokenKey = GetMD5Str(GetMD5Str(returnving.result["encryptkey"].ToString()));
                    DecryptTokenKey = GetMD5Str(GetMD5Str(returnving.result["decryptkey"].ToString()));
                    POSTTokenKey = GetMD5Str(GetMD5Str(returnving.result["postkey"].ToString()));
                    locaDataTokenKey = GetMD5Str(GetMD5Str(returnving.result["mysqlkey"].ToString()));


                    ini.EncryptKey = EncryptTokenKey;
                    ini.DecryptKey = DecryptTokenKey;
                    // The raw encrypt key is placed in staticVariable so the AESEncrypt calls
                    // below pass their gate instead of encrypting the refusal text.
                    staticVariable.EncryptKey = returnving.result["encryptkey"].ToString();
                    staticVariable.MySQLKey = returnving.result["mysqlkey"].ToString();
                    ini.POSTKey = GetMD5Str(GetMD5Str(returnving.result["postkey"].ToString()));
                    ini.MySQLKey = locaDataTokenKey;

                    private_Encrypt(JsonConvert.SerializeObject(ini), staticVariable.rootDirectory + "SuperClass.dat");
                    if (System.IO.File.Exists(staticVariable.rootDirectory + "InterfaceINI.dat"))
                    {
                        System.IO.File.Delete(staticVariable.rootDirectory + "InterfaceINI.dat");
                    }
                    InterfaceINIFile interfaceini = default(InterfaceINIFile);
                    // InterfaceINI.dat stores the pipe ids and store details in clear JSON inside
                    // the DES file, with the token key double-hashed.
                    interfaceini.OrderNamePipe = returnving.result["namedpipeid"].ToString();
                    interfaceini.MenberNamePipe = returnving.result["menbernamepipeid"].ToString();
                    interfaceini.company = returnving.result["company"].ToString();
                    interfaceini.filiale = returnving.result["filiale"].ToString();
                    interfaceini.Store = returnving.result["store"].ToString();
                    interfaceini.Cashier = returnving.result["cashier"].ToString();
                    interfaceini.TokenKey = GetMD5Str(GetMD5Str(returnving.result["tokenkey"].ToString()));
                    private_Encrypt(JsonConvert.SerializeObject(interfaceini), staticVariable.rootDirectory + "InterfaceINI.dat");

                    if (File.Exists(staticVariable.rootDirectory + "SuperLicense.dat"))
                    {
                        File.Delete(staticVariable.rootDirectory + "SuperLicense.dat");
                    }
                    License license = default(License);

                    // A fresh 16-character AES key must exist before any AESEncrypt call below and
                    // is saved in the license so GetLicense can restore it; reactivating replaces
                    // it, so older AES data cannot be read with the new key.
                    ASEKey = GetString(16);
                    license.aeskey = ASEKey;
                    license.company = returnving.result["company"].ToString();
                    license.filiale = returnving.result["filiale"].ToString();
                    license.store = returnving.result["store"].ToString();
                    license.cashier = returnving.result["cashier"].ToString();
                    license.store_name = returnving.result["store_name"].ToString();
                    license.store_country = returnving.result["store_country"].ToString();
                    license.store_province = returnving.result["store_province"].ToString();
                    license.store_city = returnving.result["store_city"].ToString();
                    license.store_area = returnving.result["store_area"].ToString();
                    license.store_address = returnving.result["store_address"].ToString();
                    license.store_tel = returnving.result["store_tel"].ToString();
                    license.store_gps_x = returnving.result["store_gps_x"].ToString();
                    license.store_gps_y = returnving.result["store_gps_y"].ToString();
                    license.cpu = returnving.result["cpu"].ToString();
                    license.hd = returnving.result["hd"].ToString();
                    license.mac = returnving.result["mac1"].ToString();
                    license.mac2 = returnving.result["mac2"].ToString();
                    license.activate_sn = returnving.result["activate_sn"].ToString();
                    // Secrets are stored AES-encrypted with the new key, while EncryptKey and
                    // DecryptKey stay in clear text so GetLicense can put them back into
                    // staticVariable before decrypting anything.
                    license.torlarix_account = AESEncrypt(returnving.result["torlarix_account"].ToString());
                    license.bank_account = AESEncrypt(returnving.result["bank_account"].ToString());
                    license.equipment = returnving.result["equipment"].ToString();
                    license.starttime = returnving.result["starttime"].ToString();
                    license.endtime = returnving.result["endtime"].ToString();
                    license.install_user = returnving.result["install_user"].ToString();
                    license.install_name = returnving.result["install_name"].ToString();
                    license.install_mobile = returnving.result["install_mobile"].ToString();
                    license.iv = AESEncrypt(returnving.result["iv"].ToString());
                    license.tokenkey = staticVariable.TokenKey;
                    license.key = AESEncrypt(returnving.result["key"].ToString());
                    license.t_key = AESEncrypt(returnving.result["t_key"].ToString());
                    license.EncryptKey = returnving.result["encryptkey"].ToString();
                    license.DecryptKey = returnving.result["decryptkey"].ToString();
                    license.money_collection = Convert.ToInt32(returnving.result["money_collection"]);
                    license.POSTKey = AESEncrypt(returnving.result["postkey"].ToString());
                    license.MySQLKey = AESEncrypt(returnving.result["mysqlkey"].ToString());
                    license.NamedPipeID = AESEncrypt(returnving.result["namedpipeid"].ToString());
                    license.MenberNamePipeID = AESEncrypt(returnving.result["menbernamepipeid"].ToString());
                    license.user_name = returnving.result["user_name"].ToString();
                    license.password = returnving.result["password"].ToString();
                    // After activation the login name is the cashier value, whereas GetLicense
                    // sets it from user_name after a restart.
                    staticVariable.loginname = returnving.result["cashier"].ToString();
                    staticVariable.loginpassword = returnving.result["password"].ToString();
                    // Encrypt is gated, and passes here because of the hashes and
                    // staticVariable.EncryptKey set above.
                    Encrypt(JsonConvert.SerializeObject(license), staticVariable.rootDirectory + "SuperLicense.dat");



                    if (File.Exists(staticVariable.rootDirectory + "UserData.dat"))
                    {
                        File.Delete(staticVariable.rootDirectory + "UserData.dat");
                    }

                    UserInfo userinfo = new UserInfo();
                    userinfo.auto_login = false;
                    userinfo.remember_pass = false;
                    userinfo.pass = returnving.result["password"].ToString();
                    userinfo.user = returnving.result["cashier"].ToString();
                    userinfo.SetUserInfo(userinfo, staticVariable.rootDirectory + "UserData.dat");

                    // "0.jpg" stays the image name when the reply has no image URL or the download
                    // fails; a successful download is saved under the Photo folder by its file
                    // name.
                    string returnimg = "0.jpg";
                    if (returnving.result["img"].ToString() != "")
                    {
                        WebClient client = new WebClient();
                        try
                        {
                            client.DownloadFile(new Uri(returnving.result["img"].ToString()), staticVariable.rootDirectory + @"\system32\Photo\" + Path.GetFileName(returnving.result["img"].ToString()));
                            returnimg = Path.GetFileName(returnving.result["img"].ToString());
                        }
                        catch
                        {

                        }
                    }

                    // SelectMySQL reports false both for no rows and for a query error, so either
                    // case inserts a new admin row; otherwise the first level-0 admin is updated.
                    // Every value is escaped with MySqlHelper.EscapeString before being spliced
                    // in.
                    if (staticVariable.CheckMySQL)
                    {
                        FeedBack<DataTable> adminData = SelectMySQL("select `id` from `cashier_admin_users` where `user_level`='0'");

                        if (!adminData.status)
                        {
                            InsertMySQL("insert into cashier_admin_users(card,password,salt,user_name,name,img,mobile_phone) values('1001','"
                                    + MySqlHelper.EscapeString(returnving.result["password"].ToString()) + "','" + MySqlHelper.EscapeString(returnving.result["salt"].ToString()) + "','" + MySqlHelper.EscapeString(returnving.result["user_name"].ToString()) + "','" + MySqlHelper.EscapeString(returnving.result["name"].ToString())
                                     + "','" + MySqlHelper.EscapeString(returnimg) + "','"
                                    + MySqlHelper.EscapeString(returnving.result["mobile_phone"].ToString()) + "')");
                        }
                        else
                        {
                            UpdateMySQL("update `cashier_admin_users` set `card` ='1001',`password`='"
                                + MySqlHelper.EscapeString(returnving.result["password"].ToString()) + "',`salt`='" + MySqlHelper.EscapeString(returnving.result["salt"].ToString()) + "',`user_name`='"
                                + MySqlHelper.EscapeString(returnving.result["user_name"].ToString()) + "',`name`='" + MySqlHelper.EscapeString(returnving.result["name"].ToString()) + "',`img`='" + MySqlHelper.EscapeString(returnimg) + "',`mobile_phone`='"
                                + MySqlHelper.EscapeString(returnving.result["mobile_phone"].ToString()) + "' where `id`='" + adminData.result.Rows[0][0] + "'");
                        }
                    }

                    // Success sets only status and code; message is left unset.
                    returnving.code = 6001;
                }
                else
                {
                    returnving.status = false;
                    // int.Parse throws on a non-numeric code, which lands in the generic handler
                    // as 6006 or 6007.
                    returnving.code = int.Parse(returnving.result["code"].ToString());
                    returnving.message = returnving.result["message"].ToString();
                }
            }
            catch (TimeoutException ex)
            {
                returnving.status = false;
                returnving.code = 6005;
                returnving.message = "超时异常:" + ex.Message;
            }
            catch (Exception ex)
            {
                if (SearchNetworkConnections(1))
                {
                    returnving.status = false;
                    returnving.code = 6006;
                    returnving.message = "异常:" + ex.Message;
                }
                else
                {
                    returnving.status = false;
                    returnving.code = 6007;
                    returnving.message = "网络断线:" + ex.Message;
                }
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
                if (stream != null)
                    stream.Dispose();
            }
            return returnving;

        }

        /// <summary>
        /// 接口模拟POST
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns>{"status":false,"code":4004,"message":"缺少token"}</returns>
        public FeedBack<JObject> POST(string url, IDictionary<string, string> parameters)
        {
            // Posts parameters as given to url with '?' appended and expects a plain JSON reply;
            // nothing is encrypted, signed or key-rotated here. A reply of "解密失败" means the server
            // could not decrypt, giving 6004 and starting a re-login.
            FeedBack<JObject> returnving = default(FeedBack<JObject>);
            Stream stream = null;
            StreamReader reader = null;
            string result = "";
            try
            {
                stream = CreatePostHttpResponse(url + "?", parameters, Encoding.GetEncoding("utf-8")).GetResponseStream();
                reader = new StreamReader(stream);
                result = reader.ReadToEnd();
                if (result != "解密失败")
                {
                    returnving.result = JObject.Parse(result);
                    if (Convert.ToInt32(returnving.result["status"]) == 1)
                    {
                        returnving.status = true;
                        returnving.code = 6001;
                        returnving.message = "获取成功";

                    }
                    else
                    {
                        returnving.status = false;
                        returnving.code = Convert.ToInt32(returnving.result["code"]);
                        returnving.message = returnving.result["message"].ToString();
                        if (returnving.code == 6010)
                        {
                            Openthread = new Thread(new ThreadStart(OpenSystem));
                            Openthread.IsBackground = true;
                            Openthread.Start();
                        }
                    }
                }
                else if (result == "解密失败")
                {
                    returnving.status = false;
                    returnving.code = 6004;
                    returnving.message = "服务器无法解密";
                    Openthread = new Thread(new ThreadStart(OpenSystem));
                    Openthread.IsBackground = true;
                    Openthread.Start();

                }
                // The streams are also disposed in finally; disposing again is harmless.
                reader.Dispose();
                stream.Dispose();
            }
            catch (TimeoutException ex)
            {
                returnving.status = false;
                returnving.code = 6005;
                returnving.message = "超时异常:" + ex.Message;
            }
            catch (Exception ex)
            {
                if (SearchNetworkConnections(1))
                {
                    returnving.status = false;
                    returnving.code = 6006;
                    returnving.message = "异常:" + ex.Message;
                }
                else
                {
                    returnving.status = false;
                    returnving.code = 6007;
                    returnving.message = "网络断线:" + ex.Message;
                }

            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
                if (stream != null)
                    stream.Dispose();
            }

            return returnving;
        }

        /// <summary>
        /// 京东支付专用
        /// </summary>
        /// <param name="url"></param>
        /// <param name="parameters"></param>
        /// <returns>{"status":false,"code":4004,"message":"缺少token"}</returns>
        public FeedBack<JObject> POSTInterface_JD(string url, IDictionary<string, string> parameters, Encoding charset)
        {
            // Posts to url unchanged, with no '?' added, using the caller's charset, and reads a
            // plain JSON reply with is_success, fail_code and fail_reason fields. The raw reply is
            // also recorded in staticVariable.postlinkinfo.
            FeedBack<JObject> returnving = default(FeedBack<JObject>);
            string result = "";
            Stream stream = null;
            StreamReader reader = null;
            try
            {
                stream = CreatePostHttpResponse(url, parameters, charset).GetResponseStream();
                reader = new StreamReader(stream);
                result = reader.ReadToEnd();
                staticVariable.postlinkinfo.feedbackInfo = result;
                staticVariable.postlinkinfo.action = url;
                staticVariable.postlinkinfo.fbInfo = result;
                returnving.result = JObject.Parse(result);
                // Only the exact value "Y" counts as success; a non-numeric fail_code throws and
                // lands in the 6006/6007 handler.
                if (returnving.result["is_success"].ToString() == "Y")
                {
                    returnving.status = true;
                    returnving.code = 6001;
                    returnving.message = "获取成功";

                }
                else
                {
                    returnving.status = false;
                    returnving.code = Convert.ToInt32(returnving.result["fail_code"]);
                    returnving.message = returnving.result["fail_reason"].ToString();
                }

            }
            catch (TimeoutException ex)
            {
                returnving.status = false;
                returnving.code = 6005;
                returnving.message = "超时异常:" + ex.Message;
            }
            catch (Exception ex)
            {
                if (SearchNetworkConnections(1))
                {
                    returnving.status = false;
                    returnving.code = 6006;
                    returnving.message = "异常:" + ex.Message;
                }
                else
                {
                    returnving.status = false;
                    returnving.code = 6007;
                    returnving.message = "网络断线:" + ex.Message;
                }
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
                if (stream != null)
                    stream.Dispose();
            }
            return returnving;
        }



        /// <summary>
        /// 保存错误数据
        /// </summary>
        /// <param name="postInfo"></param>
        public void SaveError(PostLinkInfo postInfo)
        {
            // Copies a failed request into a cashier_net_error record, which is inserted into the
            // table of the same name when MySQL is available. Otherwise it is appended as JSON to
            // a log file that UploadError reads.
            cashier_net_error erroinfo = new cashier_net_error();
            erroinfo.datatime = postInfo.datatime;
            erroinfo.process = postInfo.process;
            erroinfo.ip = postInfo.ip;
            erroinfo.action = postInfo.action;
            erroinfo.content = postInfo.content;
            erroinfo.services = postInfo.services;
            erroinfo.dataname = postInfo.dataname;
            erroinfo.errorurl = postInfo.errorurl;
            erroinfo.message = postInfo.message;
            erroinfo.status = postInfo.status;
            erroinfo.updatetime = postInfo.updatetime;
            erroinfo.rows = postInfo.rows;
            erroinfo.formname = postInfo.formname;
            erroinfo.erroetype = postInfo.erroetype;
            
            if (staticVariable.CheckMySQL)
            {
                InsertTransctionBase(erroinfo, "cashier_net_error");
            }
            else
            {
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                // One file per call, named with a 17-digit timestamp down to milliseconds; two
                // calls in the same millisecond append to the same file.
                string strPath = logDir + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".log";
                string jsonstrinfo = JsonConvert.SerializeObject(erroinfo);
                using (StreamWriter sw = new StreamWriter(strPath, true))
                {
                    // Each entry ends with a comma so UploadError can join all files and wrap them
                    // in brackets as one JSON array.
                    sw.WriteLine(jsonstrinfo + "\n,");
                }
            }
        }
        /// <summary>
        /// 上传网络出错数据
        /// </summary>
        public void UploadError()
        {
            // Replays saved failures through POSTInterfaceTop. Stored rows or log files are
            // removed before replaying, so a replay that fails again survives only because
            // POSTInterfaceTop saves it anew. A parse failure of the log files returns early and
            // leaves the files in place.
            List<cashier_net_error> uploadErrors = null;
            if (staticVariable.CheckMySQL)
            {
                FeedBack<DataTable> netError = SelectMySQL("select * from `cashier_net_error`");
                if (netError.result == null || netError.result.Rows.Count == 0)
                {
                    return;
                }

                // Every row is deleted before the list is built, so rows saved during the replay
                // are not lost, but anything saved between the select and this delete is.
                UpdateMySQL("DELETE FROM `cashier_net_error`");
                uploadErrors = DataTable2ListModel<cashier_net_error>(netError.result);
            }
            else
            {

                if (!Directory.Exists(logDir))
                {
                    return;
                }
                DirectoryInfo dinfo = new DirectoryInfo(logDir);

                StreamReader sr;
                string text = null;
                FileInfo[] files = dinfo.GetFiles("*.log");
                if (files.Length == 0)
                {
                    return;
                }
                foreach (FileInfo finfo in files)
                {
                    using (sr = finfo.OpenText())
                    {
                        text += sr.ReadToEnd();
                    }
                }
                try
                {
                    // Concatenated entries look like {..}\n,{..}\n, so the brackets turn them into
                    // an array; any parse error returns before the files are deleted.
                    uploadErrors = JsonConvert.DeserializeObject<List<cashier_net_error>>("[" + text.TrimEnd(',') + "]");
                }
                catch
                {
                    return;
                }
                foreach (FileInfo finfo in files)
                {
                    finfo.Delete();
                }
            }

            JObject jObject;
            foreach (cashier_net_error uploadError in uploadErrors)
            {
                jObject = JObject.Parse(uploadError.content);
                // Moves each record to another key channel, for example process 5 goes to 10 and 3
                // goes to 15. The target values 10 to 13 and 15 are not case labels, so a record
                // saved again keeps its new channel on the next upload.
                switch (uploadError.process)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 8:
                        uploadError.process = 12;
                        break;
                    case 3:
                    case 14:
                        uploadError.process = 15;
                        break;
                    case 4:
                        uploadError.process = 13;
                        break;
                    case 5:
                    case 6:
                        uploadError.process = 10;
                        break;
                    case 7:
                        uploadError.process = 11;
                        break;
                }
                // The plain channel key is sent inside the content as "<process>_<key>", for
                // example "12_" followed by the decrypted T_Key[12].
                jObject["t_key"] = uploadError.process + "_" + new superClass().AESDecrypt(staticVariable.T_Key[uploadError.process]);
                uploadError.content = jObject.ToString();
                // Channel 12 is replayed without services; the other channels keep services, but
                // dataname falls back to the default "0" in both cases.
                if (uploadError.process == 12)
                {
                    POSTInterfaceTop(uploadError.ip, uploadError.content, 12);
                }
                else
                {
                    POSTInterfaceTop(uploadError.ip, uploadError.content, uploadError.process, uploadError.services);
                }
            }

        }

        /// <summary> 
        /// DataTable 对象 转换为 List 对象 
        /// </summary> 
        /// <typeparam name="T">类型</typeparam> 
        /// <param name="dt">DataTable</param> 
        /// <returns></returns> 
        private List<T> DataTable2ListModel<T>(DataTable dt) where T : new()
        {
            // Builds one new T per row and copies each column whose name matches a writable public
            // property; DBNull leaves the property at its default. A type mismatch in SetValue
            // becomes an ArgumentException about the database structure.
            List<T> list = new List<T>();
            T model = new T();
            string columnName = "";
            PropertyInfo[] propertys = model.GetType().GetProperties();
            foreach (DataRow row in dt.Rows)
            {
                model = new T();
                foreach (PropertyInfo p in propertys)
                {
                    columnName = p.Name;
                    if (dt.Columns.Contains(columnName) && p.CanWrite)
                    {
                        object value = row[columnName];
                        if (value != DBNull.Value)
                        {
                            try
                            {
                                p.SetValue(model, value, null);
                            }
                            catch
                            {
                                throw new ArgumentException("参数无效，请检查您的数据库结构是否正常");
                            }

                        }
                    }
                }
                list.Add(model);
            }
            return list;
        }


        /// <summary>
        /// 检查mysql
        /// </summary>
        public void CheckMySql()
        {
            // If conn is not open, it is opened here on the calling thread, and on success the
            // other ten connections are opened in the background. CheckMySQL becomes true when
            // conn opens or is already open, and false on failure. SaveError, UploadError,
            // InsertTransctionBase and activation all branch on that flag.
            try
            {
                if (conn.State != System.Data.ConnectionState.Open)
                {
                    conn.Open();
                    Thread openThread = new Thread(new ThreadStart(openconn));
                    openThread.IsBackground = true;
                    openThread.Start();
                }
                staticVariable.CheckMySQL = true;
            }
            catch
            {
                staticVariable.CheckMySQL = false;
            }
        }

        private void openconn()
        {
            // Opens the connections in order; the first failure silently skips the rest. Each
            // query method opens its connection on demand anyway.
            try
            {
                conn1.Open(); conn2.Open(); conn3.Open(); conn4.Open(); conn5.Open(); conn6.Open(); conn7.Open(); conn8.Open();
                conn9.Open(); conn10.Open();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ten extra connections that, with conn, make the eleven slots GetConn rotates through.
        /// </summary>
        private MySqlConnection conn1 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn2 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn3 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn4 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn5 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn6 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn7 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn8 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn9 = new MySqlConnection(staticVariable.ConnStr);
        private MySqlConnection conn10 = new MySqlConnection(staticVariable.ConnStr);
        /// <summary>
        /// Shared by every instance while the connections belong to each instance, so which of an
        /// instance's connections it gets depends on calls made through any instance.
        /// </summary>
        private static int conn_num = 0;

        private MySqlConnection GetConn()
        {
            // Returns the connection for the current slot and advances the counter: 0 gives conn,
            // 1 gives conn1, and so on up to 10, which gives conn10 and wraps to 0. Eleven calls
            // in a row therefore return to conn.
            switch(conn_num)
            {
                case 0:
                    conn_num = 1;
                    return conn;
                case 1:
                    conn_num = 2;
                    return conn1;
                case 2:
                    conn_num = 3;
                    return conn2;
                case 3:
                    conn_num = 4;
                    return conn3;
                case 4:
                    conn_num = 5;
                    return conn4;
                case 5:
                    conn_num = 6;
                    return conn5;
                case 6:
                    conn_num = 7;
                    return conn6;
                case 7:
                    conn_num = 8;
                    return conn7;
                case 8:
                    conn_num = 9;
                    return conn8;
                case 9:
                    conn_num = 10;
                    return conn9;
                case 10:
                    conn_num = 0;
                    return conn10;
                default:
                    return conn;
            }
        }

        /// <summary>
        /// SQL查询语句
        /// </summary>
        /// <param name="sqlStr">查询的SQL语句</param>
        /// <returns></returns>
        public FeedBack<DataTable> SelectMySQL(string sqlStr)
        {
            // Runs a query on the next rotated connection and leaves that connection open
            // afterwards, unlike InsertMySQL and UpdateMySQL. Status false with code 6004 covers
            // both no rows, with an empty table as result, and an error, with a null result; only
            // message tells them apart.
            MySqlCommand mySqlCommand = null;
            FeedBack<DataTable> status = default(FeedBack<DataTable>);
            status.status = false;
            try
            {
                DataTable dt = new DataTable();
                mySqlCommand = new MySqlCommand();
                mySqlCommand.Connection = GetConn();
                if (mySqlCommand.Connection.State != ConnectionState.Open)
                {
                    mySqlCommand.Connection.Open();
                }
                mySqlCommand.CommandText = sqlStr;
                mySqlCommand.CommandType = CommandType.Text;
                MySqlDataAdapter da = new MySqlDataAdapter();
                da.SelectCommand = mySqlCommand;
                da.Fill(dt);
                da.Dispose();
                if (dt == null)
                {
                    status.result = new DataTable();
                }
                else
                {
                    status.result = dt;
                }
                if (status.result == null || status.result.Rows.Count == 0)
                {
                    status.status = false;
                    status.code = 6004;
                    status.message = "没有找到数据";
                }
                else
                {
                    status.status = true;
                    status.code = 6001;
                    status.message = "搜索成功";
                }
            }
            catch (Exception ex)
            {
                status.status = false;
                status.code = 6004;
                status.message = "查询失败" + ex.Message;
            }
            finally
            {
                // Runs on every path; mySqlCommand is assigned at the top of the try, so it is set
                // before anything that can fail.
                mySqlCommand.Parameters.Clear();
            }
            return status;
        }
        /// <summary>
        /// SQL插入语句
        /// </summary>
        /// <param name="sqlStr">插入语言</param>
        /// <returns></returns>
        public FeedBack<int> InsertMySQL(string sqlStr)
        {
            // Executes the insert, then asks for last_insert_id on the same connection, which is
            // required because MySQL tracks that id per connection. If no row comes back, status
            // keeps its defaults: false with code 0.
            MySqlCommand mySqlCommand = null;
            FeedBack<int> status = new FeedBack<int>();
            try
            {
                mySqlCommand = new MySqlCommand();
                mySqlCommand.Connection = GetConn();
                if (mySqlCommand.Connection.State != ConnectionState.Open)
                {
                    mySqlCommand.Connection.Open();
                }
                mySqlCommand.CommandText = sqlStr;
                mySqlCommand.CommandType = CommandType.Text;
                mySqlCommand.ExecuteNonQuery();
                mySqlCommand.CommandText = "SELECT last_insert_id() as id";
                MySqlDataReader sdr = mySqlCommand.ExecuteReader();
                if (sdr.Read())
                {
                    status.result = Convert.ToInt32(sdr["id"]);
                    status.message = "插入成功";
                    status.code = 6001;
                    status.status = true;
                }
                sdr.Close();
                sdr.Dispose();

            }
            catch (Exception ex)
            {
                status.message = "数据插入失败" + ex.Message;
                status.code = 6004;
                status.status = false;
            }
            finally
            {
                // Closing here means the next use of this slot reopens the connection.
                mySqlCommand.Connection.Close();
                mySqlCommand.Parameters.Clear();
            }


            return status;
        }

        /// <summary>
        /// SQL更新语句
        /// </summary>
        /// <param name="sqlStr">更新语句</param>
        /// <param name="parameters">the values of the statement's @ names</param>
        /// <returns></returns>
        public FeedBack<int> UpdateMySQL(string sqlStr, params MySqlParameter[] parameters)
        {
            // Runs any non-query statement, including the DELETE in UploadError, with optional
            // MySqlParameter values for @ names, and returns the affected row count. With no
            // parameters an empty array is added.
            MySqlCommand mySqlCommand = null;
            FeedBack<int> status = new FeedBack<int>();
            try
            {
                mySqlCommand = new MySqlCommand();
                mySqlCommand.Connection = GetConn();
                if (mySqlCommand.Connection.State != ConnectionState.Open)
                {
                    mySqlCommand.Connection.Open();
                }
                mySqlCommand.CommandText = sqlStr;
                mySqlCommand.CommandType = CommandType.Text;
                mySqlCommand.Parameters.AddRange(parameters);
                status.result = mySqlCommand.ExecuteNonQuery();
                status.status = true;
                status.code = 6001;
            }
            catch (Exception ex)
            {
                status.status = false;
                status.code = 6004;
                status.message = "更新数据库失败" + ex.Message;
            }
            finally
            {

                mySqlCommand.Connection.Close();
                mySqlCommand.Parameters.Clear();
            }
            return status;
        }

        /// <summary>
        /// 传入任意对象自动插入
        /// </summary>
        /// <typeparam name="T">任意对象</typeparam>
        /// <param name="transaction">实例</param>
        /// <param name="tableName">指定数据表</param>
        /// <returns></returns>
        public FeedBack<int> InsertTransctionBase<T>(T transaction, string tableName = null)
        {
            // Builds an INSERT from every public property of the static type T except one named
            // "id", into tableName or T's name, quoting and escaping each value as a string. For
            // example properties id, ip and process=3 give INSERT INTO `t`(`ip` ,`process` )
            // VALUES ('..' ,'3' ).
            FeedBack<int> returnInfo = new FeedBack<int>();
            if (staticVariable.CheckMySQL)
            {
                Type type = typeof(T);
                PropertyInfo[] sourceProperties = type.GetProperties();
                StringBuilder stringB_Key = new StringBuilder();
                StringBuilder stringB_Value = new StringBuilder();

                if (tableName == null)
                {
                    stringB_Key.Append("INSERT INTO `" + type.Name + "` (");
                }
                else
                {
                    stringB_Key.Append("INSERT INTO `" + tableName + "`(");
                }
                stringB_Value.Append(") VALUES (");
                foreach (PropertyInfo property in sourceProperties)
                {
                    if (property.Name != "id")
                    {
                        stringB_Key.Append("`" + property.Name + "` ,");
                        // Convert.ToString uses the current culture, so dates and decimals are
                        // written in local format, and a null value becomes an empty string.
                        stringB_Value.Append("'" + MySqlHelper.EscapeString(Convert.ToString(type.InvokeMember(property.Name, BindingFlags.GetProperty, null, transaction, null))) + "' ,");
                    }
                }
                // TrimEnd removes only the last comma of each list, leaving the space before it.
                return InsertMySQL(stringB_Key.ToString().TrimEnd(',') + stringB_Value.ToString().TrimEnd(',') + ")");
            }
            else
            {
                // Without a database nothing is written; the caller gets status false with code
                // 6004.
                returnInfo.status = false;
                returnInfo.result = 0;
                returnInfo.code = 6004;
                returnInfo.message = "没有找到数据库";
                return returnInfo;
            }
        }
        

              
    }
}
