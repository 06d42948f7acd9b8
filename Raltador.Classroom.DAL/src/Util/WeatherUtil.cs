/*
 * Queries a remote JSON endpoint for a city's weather and deserializes the reply into Root. When
 * error_code is 0, it stores the raw JSON through SettingDAL.UpdateCityWeather before returning
 * the result.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Raltador.Classroom.DAL.Util
{
    public class WeatherUtil
    {
        /// <summary>
        /// 获取当天天气信息数据
        /// </summary>
        public static Root GetWeather(string cityCode)
        {
            try{
                string url = "http://op.juhe.cn/onebox/weather/query?cityname="+cityCode+"&key=YOUR_JUHE_API_KEY";
                string data = HttpGet(url);   
                Root root = Newtonsoft.Json.JsonConvert.DeserializeObject<Root>(data);
                // There are three outcomes. A filled Root comes back on success, and null when the
                // reply parses to null or carries a nonzero error_code. An empty Root comes back
                // when anything throws; its error_code is 0 but its result is null.
                if (root != null && root.error_code == 0)
                {
                    new DAL.Db.SettingDAL().UpdateCityWeather(data);
                    return root;
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return new Root();//缺少数据
            }
            
        }
        /// <summary>   
        /// Http（GET请求）            
        /// </summary>   
        /// <param name="url"></param>   
        /// <returns></returns>  
        public static string HttpGet(string url)
        {
            // Unlike General.HttpGet, this version lets exceptions through, and GetWeather relies
            // on that to reach its catch.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "text/plain";

            Stream s = request.GetResponse().GetResponseStream();

            StreamReader reader = new StreamReader(s, Encoding.UTF8);

            string jsonResult = reader.ReadToEnd(); //返回Json数据

            request.Abort();

            return jsonResult;
        }
    }
}
