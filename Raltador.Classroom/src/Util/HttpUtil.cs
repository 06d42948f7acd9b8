/*
 * Sends commands to the server's soa/classroom/ path as UTF-8 JSON POSTs and can deserialise the
 * reply. The base address comes from ConnIn in config.xml and is cached after the first call.
 */
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Raltador.Classroom.DAL.Util;

namespace Raltador.Classroom.Util
{
    /// <summary>
    /// 向服务端 soa/classroom/ 下的命令提交请求
    /// </summary>
    public static class HttpUtil
    {
        private static string _connIn;

        /// <summary>
        /// 提交命令并把应答 JSON 还原为 T
        /// </summary>
        public static T Post<T>(string cmd, params object[] args)
        {
            return JsonConvert.DeserializeObject<T>(Post(cmd, args));
        }

        /// <summary>
        /// 提交命令，返回应答原文。请求体为字符串数组，每个字符串是一个参数的 JSON（空参数为 "null"）
        /// </summary>
        public static string Post(string cmd, params object[] args)
        {
            if (_connIn == null) _connIn = new XmlConfigUtil("config.xml").Read("ConnIn");
            // Each argument is serialised on its own, then the strings are serialised as an array,
            // e.g. Post("x", 1, "a") sends ["1","\"a\""].
            string body = JsonConvert.SerializeObject((args ?? new object[] { null }).Select(a => JsonConvert.SerializeObject(a)).ToArray());
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                return client.UploadString(_connIn + "soa/classroom/" + cmd, body);
            }
        }
    }
}
