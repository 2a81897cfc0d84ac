// Stand-in for the Alipay open-platform .NET SDK (namespace Aop.Api), which no package registry serves.
// DefaultAopClient builds the common parameters, signs them with the merchant's RSA private key, posts them
// to the gateway URL the caller passes, checks the reply's signature with Alipay's public key and reads
// the reply's JSON into the typed response. Only the members the cashier program uses exist.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Aop.Api
{
    public interface IAopRequest<T> where T : AopResponse
    {
        /// <summary>The API's method name, e.g. alipay.trade.query.</summary>
        string GetApiName();

        /// <summary>The business parameters as JSON.</summary>
        string BizContent { get; set; }
    }

    public interface IAopClient
    {
        T Execute<T>(IAopRequest<T> request) where T : AopResponse;
    }

    public abstract class AopResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; set; }

        [JsonProperty("sub_code")]
        public string SubCode { get; set; }

        [JsonProperty("sub_msg")]
        public string SubMsg { get; set; }

        /// <summary>The whole reply as received.</summary>
        [JsonIgnore]
        public string Body { get; set; }

        /// <summary>True when the gateway answered with an error (sub_code).</summary>
        [JsonIgnore]
        public bool IsError
        {
            get { return !string.IsNullOrEmpty(SubCode); }
        }
    }

    public class DefaultAopClient : IAopClient
    {
        private readonly string serverUrl;
        private readonly string appId;
        private readonly string privateKey;
        private readonly string format;
        private readonly string version;
        private readonly string signType;
        private readonly string alipayPublicKey;
        private readonly string charset;

        /// <param name="privateKeyPem">The merchant's RSA private key: a PEM file's path or the PEM text.</param>
        /// <param name="alipayPulicKey">Alipay's RSA public key: a PEM file's path or the PEM text.</param>
        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format,
            string version, string signType, string alipayPulicKey, string charset)
        {
            this.serverUrl = serverUrl;
            this.appId = appId;
            this.privateKey = privateKeyPem;
            this.format = format;
            this.version = version;
            this.signType = signType;
            this.alipayPublicKey = alipayPulicKey;
            this.charset = charset;
        }

        public T Execute<T>(IAopRequest<T> request) where T : AopResponse
        {
            Encoding encoding = Encoding.GetEncoding(charset);
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "app_id", appId },
                { "method", request.GetApiName() },
                { "format", format },
                { "charset", charset },
                { "sign_type", signType },
                { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "version", version },
                { "biz_content", request.BizContent }
            };
            string content = string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => p.Key + "=" + p.Value));
            ISigner signer = SignerUtilities.GetSigner(Algorithm());
            signer.Init(true, (ICipherParameters)ReadKey(privateKey, true));
            byte[] data = encoding.GetBytes(content);
            signer.BlockUpdate(data, 0, data.Length);
            parameters.Add("sign", Convert.ToBase64String(signer.GenerateSignature()));

            string form = string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value, encoding)));
            var http = (HttpWebRequest)WebRequest.Create(serverUrl + "?charset=" + charset);
            http.Method = "POST";
            http.ContentType = "application/x-www-form-urlencoded;charset=" + charset;
            byte[] body = encoding.GetBytes(form);
            using (Stream stream = http.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            string reply;
            using (var response = (HttpWebResponse)http.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                reply = reader.ReadToEnd();
            }

            string nodeName = request.GetApiName().Replace('.', '_') + "_response";
            JObject json = JObject.Parse(reply);
            if (json[nodeName] == null)
            {
                nodeName = "error_response";
            }
            CheckSign(reply, nodeName, (string)json["sign"], encoding);
            T result = json[nodeName].ToObject<T>();
            result.Body = reply;
            return result;
        }

        /// <summary>Verifies the sign of the reply's response node, as signed by Alipay, when there is one.</summary>
        private void CheckSign(string reply, string nodeName, string sign, Encoding encoding)
        {
            int start = reply.IndexOf('{', reply.IndexOf("\"" + nodeName + "\"", StringComparison.Ordinal));
            int end = reply.LastIndexOf(",\"sign\"", StringComparison.Ordinal);
            if (string.IsNullOrEmpty(sign) || end < start)
            {
                return;
            }
            ISigner verifier = SignerUtilities.GetSigner(Algorithm());
            verifier.Init(false, (ICipherParameters)ReadKey(alipayPublicKey, false));
            byte[] data = encoding.GetBytes(reply.Substring(start, end - start));
            verifier.BlockUpdate(data, 0, data.Length);
            if (!verifier.VerifySignature(Convert.FromBase64String(sign)))
            {
                throw new Exception("sign check fail: check Sign and Data Fail!");
            }
        }

        private string Algorithm()
        {
            return signType == "RSA2" ? "SHA256withRSA" : "SHA1withRSA";
        }

        /// <summary>Reads a PEM key from a file, or from the text itself when no such file exists.</summary>
        private static object ReadKey(string key, bool isPrivate)
        {
            string pem = File.Exists(key) ? File.ReadAllText(key) : key;
            object read = new PemReader(new StringReader(pem)).ReadObject();
            var pair = read as AsymmetricCipherKeyPair;
            return pair == null ? read : (isPrivate ? pair.Private : pair.Public);
        }
    }
}
