using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace NewConcept.common
{
    /// <summary>
    /// HTTP 请求与 JSON 转换
    /// </summary>
    public static class HttpUtils
    {
        /// <summary>
        /// 发送 GET 请求，按指定编码读取返回内容
        /// </summary>
        public static string Get(string url, Encoding encoding)
        {
            // Any non-success HTTP status makes GetResponse throw WebException, so the caller gets
            // no body in that case.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                // The body is decoded with the caller's encoding. A charset declared by the server
                // is not used.
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 字符串转 JSON 对象，不是 JSON 对象时返回 null
        /// </summary>
        public static JObject str_to_json(string s)
        {
            try
            {
                // A well-formed JSON array also raises JsonReaderException here, so it also comes
                // back as null.
                return JObject.Parse(s);
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        /// <summary>
        /// 读取网络上的 XML，转为 JSON 对象
        /// </summary>
        public static JObject XmlWebToJson(string url)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Get(url, Encoding.UTF8));
            // Attributes become "@"-prefixed keys, and repeated sibling elements become arrays.
            return JObject.Parse(JsonConvert.SerializeXmlNode(doc));
        }
    }
}
