/*
 * Saves and loads one user's login choices (user name, remember-password and auto-login flags) as
 * UTF-8 JSON, in a file whose path the caller supplies. The password stays in memory only:
 * JsonIgnore keeps it out of the file, so an object read back has pass set to null. GetUserInfo is
 * static and throws when the file is missing. SetUserInfo creates the folder, replaces the file,
 * and either returns true or lets an exception through.
 */
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace SuperClass.SetupSystem
{
    [Serializable]
    public class UserInfo
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string user { get; set; }
        /// <summary>
        /// 用户密码, kept in memory only: it is not written to the file.
        /// </summary>
        [JsonIgnore]
        public string pass { get; set; }
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool remember_pass { get; set; }
        /// <summary>
        /// 自动登录
        /// </summary>
        public bool auto_login { get; set; }
       /// <summary>
       /// 获取本地用户信息
       /// </summary>
       /// <param name="path">配置文件路径</param>
       /// <returns>存储的用户的信息</returns>
        public static UserInfo GetUserInfo(string path)
        {
            System.IO.FileStream fs = null;
            try
            {
                // A missing file is reported by exception rather than by null or a default object,
                // so callers have to catch FileNotFoundException or check the path first.
                if (File.Exists(path))
                {
                    fs = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    StreamReader reader = new StreamReader(fs, Encoding.UTF8);
                    return JsonConvert.DeserializeObject<UserInfo>(reader.ReadToEnd());
                 
                }
                else
                {
                    throw new FileNotFoundException("配置文件不存在");
                }
            }
            finally {
                if (fs != null)
                {
                    // Closing in finally covers both the return from inside try and a parse error
                    // thrown by Json.NET.
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// 设置本地用户信息
        /// </summary>
        /// <param name="info">本地用户信息</param>
        /// <param name="path">配置文件的路径</param>
        /// <returns>是否成功</returns>
        public bool SetUserInfo(UserInfo info, string path)
        {
            FileStream fs = null;
            try
            {
                // There is no catch block, so this exception and any IO error reach the caller,
                // and false is never returned.
                if (info == null)
                {
                    throw new Exception("用户信息不能为空");
                }
                string dir = System.IO.Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, so a shorter JSON text leaves no
                // bytes of the old one behind.
                fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(info));
                fs.Write(data, 0, data.Length);
                return true;
               
            }
            finally {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
