/*
 * Provides helpers that join sorted strings, hash a string with SHA-1 to hex, and make plain HTTP
 * calls. The output of GetSign can be passed straight to Sha1Hex. Both HTTP helpers read the whole
 * reply as UTF-8 text and turn any failure into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Raltador.Classroom.DAL.Util
{
    public static class General
    {
        /// <summary>   
        /// 连接所有参（先排序）            
        /// </summary>   
        /// <param name="parameters"></param>   
        /// <returns></returns>   
        public static string GetSign(string[] parameters)
        {
            // Sorts the caller's own array in place by ordinal character codes, so uppercase comes
            // before lowercase: b, a, B becomes B, a, b and the result is Bab. A null array
            // throws, while null entries sort first and add nothing.
            Array.Sort(parameters, (a, b) =>
            {
                return String.CompareOrdinal(a, b);
            });
            //先用Linq转成List，再拼接成字符串
            List<string> LstParameters = parameters.ToList();

            // The strings are joined with no separator, so ab, c and a, bc produce the same
            // result.
            string LinqStr = LstParameters.Aggregate(String.Empty, (current, us) => current + us);

            return LinqStr;
        }
        /// <summary>   
        /// 计算字符串的SHA1值，返回小写十六进制字符串
        /// </summary>
        /// <param name="parametersStr">连接后的字符串</param>
        /// <returns></returns>
        public static string Sha1Hex(string parametersStr)
        {
            //把得到的字符串转换成byte[]
            ASCIIEncoding encoding = new ASCIIEncoding();
            // ASCII encoding turns every non-ASCII character into '?', so strings that differ only
            // in such characters hash the same.
            byte[] bytes = encoding.GetBytes(parametersStr);
            //实例化一个sha1对像
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            //计算出sha1
            byte[] result = sha1.ComputeHash(bytes);
            //将byte数组转换成字符串
            string resultString = BitConverter.ToString(result).Replace("-", "");

            // SHA-1 yields 20 bytes, so the result is always 40 hex characters.
            return resultString.ToLower();
        }

        /// <summary>   
        /// Http（GET请求）            
        /// </summary>   
        /// <param name="url"></param>   
        /// <returns></returns>  
        public static string HttpGet(string url)
        {
            try
            {
                // Any exception, including a non-success status that GetResponse raises as a
                // WebException, becomes an empty string, so callers can't tell a failure from an
                // empty body.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "text/plain";

                Stream s = request.GetResponse().GetResponseStream();

                // The body is decoded as UTF-8 whatever charset the server declares.
                StreamReader reader = new StreamReader(s, Encoding.UTF8);

                string jsonResult = reader.ReadToEnd(); //返回Json数据

                request.Abort();

                return jsonResult;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>   
        /// Http（POST请求）            
        /// </summary>   
        /// <param name="url"></param>   
        /// <returns></returns>  
        public static string HttpPost(string url, out bool network, string jsonStr)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "text/plain";
                byte[] byteArray = Encoding.UTF8.GetBytes(jsonStr); //转化
                // ContentLength has to be set before GetRequestStream is called; it holds the byte
                // count of the UTF-8 form of jsonStr.
                request.ContentLength = byteArray.Length;
                Stream newStream = request.GetRequestStream();
                newStream.Write(byteArray, 0, byteArray.Length); //写入参数
                newStream.Close();
                Stream s = request.GetResponse().GetResponseStream();

                StreamReader reader = new StreamReader(s, Encoding.UTF8);
                string jsonResult = reader.ReadToEnd(); //返回Json数据

                request.Abort();

                // network is false on success and true when any step threw, so true signals a
                // failure.
                network = false;
                return jsonResult;
            }
            catch (Exception)
            {
                network = true;
                return string.Empty;
            }
        }
    }
}
