/*
 * Keeps the shared ConfigParameters instance and stores it in SetupSystem.ini, under the local
 * application data folder, as DES-encrypted UTF-8 JSON. SetSystem is the entry point: mode 0
 * writes the defaults, mode 1 writes the shared instance, and mode 2 loads the file into it. When
 * the file is absent, mode 2 first creates it with defaults. Encrypt and Decrypt swallow their
 * errors: Encrypt returns false, and Decrypt returns the text "0", which SetSystem treats as an
 * unreadable file.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace SuperClass.SetupSystem
{
    /// <summary>
    /// AutoDual builds a COM class interface from this class's public instance members; the static
    /// SetSystem and setupsystem are not part of it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), System.Runtime.InteropServices.ComVisible(true)]
    public class setupSystem
    {
        /// <summary>
        /// Static, so all callers share one instance; mode 2 replaces the reference rather than
        /// updating the object, so a held old reference keeps the old values.
        /// </summary>
        public static ConfigParameters setupsystem = new ConfigParameters();
        /// <summary>
        /// Writes the text as UTF-8 to SetupSystem.ini in the program's base folder, not the data
        /// folder SetSystem uses, and returns false on any exception.
        /// </summary>
        private bool WriteFile(string ini)//写：写入ini文件
        {
            
            FileStream fs = null;
            try
            {
                
                //配置文件的路径和系统生成的EXE文件处于同一个极目录之下
                fs = new FileStream(AppDomain.CurrentDomain.BaseDirectory + @"\SetupSystem.ini", FileMode.OpenOrCreate, FileAccess.Write);
                byte[] filew = Encoding.UTF8.GetBytes(ini);
                fs.Write(filew, 0, filew.Length);
                fs.Close();

                return true;
            }
            catch
            {
                return false;
            }
            finally {
                if (fs != null)
                {
                    fs.Close();
                }
            }

        }
        /// <summary>
        /// 参数设置（默认，读取ini，修改ini）
        /// </summary>
        /// <param name="index">入参：0：默认，1:修改ini,2：读取ini</param>
        public static void SetSystem(int index = 0)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+@"\SuperCashier\";
            Directory.CreateDirectory(path);
            switch (index)
            {
                case 0://默认
                    // Serializing a new instance writes the initializer defaults over the file,
                    // while the shared setupsystem keeps its current values.
                    Encrypt(JsonConvert.SerializeObject(new ConfigParameters()), path + "SetupSystem.ini");
                    break;
                case 1://修改ini
                    if (setupsystem != null)
                    {
                        Encrypt(JsonConvert.SerializeObject(setupsystem), path + "SetupSystem.ini");
                    }
                    else
                    {
                        SetSystem();
                    }
                    break;
                case 2://读取ini
                    if (File.Exists(path + "SetupSystem.ini"))
                    {
                        string Content = Decrypt(path + "SetupSystem.ini");
                        // "0" is what Decrypt returns on any failure, so a file that cannot be
                        // opened or decrypted is overwritten with defaults, and setupsystem is
                        // left as it was in this branch.
                        if(Content!="0"){
                            setupsystem = JsonConvert.DeserializeObject<ConfigParameters>(Content);
                        }
                        else
                        {
                            SetSystem();
                        }
                    }else
                    {
                        // Writes defaults and reads them straight back, so after mode 2 with no
                        // file, setupsystem holds the default values.
                        SetSystem();
                        setupsystem = JsonConvert.DeserializeObject<ConfigParameters>(Decrypt(path + "SetupSystem.ini"));
                    }
                    break;
                
            }
        }

        private static string Decrypt(string filePath)//解密读文件
        {
            string content="0";
            FileStream filer = null;
            try{
                filer = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Uses the same key and IV as Encrypt; otherwise the text read back is not the
                // JSON that was written.
                ICryptoTransform ct = new DESCryptoServiceProvider().CreateDecryptor(new byte[]{ 1, 2, 3, 4, 5, 6, 7, 8 }, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                CryptoStream filere = new CryptoStream(filer, ct, CryptoStreamMode.Read);
                byte[] filed = new byte[5000];
                int len = filere.Read(filed, 0, filed.Length); 
                content = Encoding.UTF8.GetString(filed, 0, len); 
                filer.Close();
            }catch{
                // Any error, including a missing file or a decryption error, becomes "0" instead
                // of an exception.
                content = "0";
            }finally{
                if (filer != null)
                {
                    filer.Close();
                }
            }
            return content;
        }
        private static bool Encrypt(string Input, string filePath)
    {
        bool result = true;
        FileStream stream = null;
        try 
        {
            stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            byte[] bytes = Encoding.UTF8.GetBytes(Input);
            ICryptoTransform transform = new DESCryptoServiceProvider().CreateEncryptor(new byte[]{ 1, 2, 3, 4, 5, 6, 7, 8 }, new byte[]{ 1, 2, 3, 4, 5, 6, 7, 8 });
            CryptoStream cryptoStream = new CryptoStream(stream, transform, CryptoStreamMode.Write);
            cryptoStream.Write(bytes, 0, bytes.Length);
            // Closing the CryptoStream flushes the final padded block; without it the file would
            // end short and could not be decrypted.
            cryptoStream.Close();
            stream.Close();
        }
        catch
        {
            result = false;
        }
        finally
        {
            if (stream != null)
            {
                stream.Close();
            }
        }
        return result;
    }


       
    }

}
