// Stand-in for the WeChat Pay SDK (namespace WxPayApi), which no package registry serves.
// The parameters of one request or reply: XML in and out, and the MD5 signature made with WxPayConfig.KEY.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace WxPayApi
{
    public class WxPayData
    {
        private readonly SortedDictionary<string, object> m_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public void SetValue(string key, object value)
        {
            m_values[key] = value;
        }

        /// <summary>The value of key, or null when it is not set.</summary>
        public object GetValue(string key)
        {
            object value;
            m_values.TryGetValue(key, out value);
            return value;
        }

        public bool IsSet(string key)
        {
            return m_values.ContainsKey(key) && m_values[key] != null;
        }

        public string ToXml()
        {
            var xml = new XElement("xml", m_values.Where(p => p.Value != null).Select(p => new XElement(p.Key, p.Value.ToString())));
            return xml.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Reads a reply's XML; a signed reply whose signature does not match the key is refused.</summary>
        public SortedDictionary<string, object> FromXml(string xml)
        {
            foreach (XElement element in XElement.Parse(xml).Elements())
            {
                m_values[element.Name.LocalName] = element.Value;
            }
            if (IsSet("sign") && GetValue("sign").ToString() != MakeSign())
            {
                throw new Exception("WxPayData签名验证错误");
            }
            return m_values;
        }

        /// <summary>"key=value&amp;..." of the set values in key order, without sign.</summary>
        public string ToUrl()
        {
            return string.Join("&", m_values.Where(p => p.Key != "sign" && p.Value != null && p.Value.ToString() != "")
                .Select(p => p.Key + "=" + p.Value));
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(m_values);
        }

        public string ToPrintStr()
        {
            return string.Join("<br>", m_values.Where(p => p.Value != null).Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Upper-case MD5 of ToUrl() + "&amp;key=" + WxPayConfig.KEY.</summary>
        public string MakeSign()
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(ToUrl() + "&key=" + WxPayConfig.KEY));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }
    }
}
