/*
 * Defines shapes for weather data. Root, through Result, Data and their nested classes, is the
 * type WeatherUtil deserializes the JSON reply into, with property names following the reply's
 * keys. Api_WeatherInfo is a separate flat record whose city setter ignores the value it is given
 * and instead reads a stored City setting through SettingDAL.
 */
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Util
{
    public class Api_WeatherInfo
    {
        private string _city;
        /// <summary>
        /// Assigning any value, even null, runs a database lookup and stores the setting rather
        /// than the value. The fixed fallback name applies only when the City setting row is
        /// missing or its Result is empty.
        /// </summary>
        public string city
        {
            get
            {
                return _city;
            }
            set
            {
                string code = string.Empty;
                List<Setting> osetting = new Raltador.Classroom.DAL.Db.SettingDAL().GetBySQL("Name = 'City'");
                if (osetting.Count != 0)
                {
                    // When several settings share the name, only the first one returned is used.
                    code = osetting[0].Result;
                }
                if (string.IsNullOrEmpty(code))
                    code = "北京";
                _city = code;
            }
        }
        public string cityid { get; set; }
        public string temp1 { get; set; }
        public string temp2 { get; set; }
        public string weather { get; set; }
        public string img1 { get; set; }
        public string img2 { get; set; }
        public string ptime { get; set; }
        public string pm25 { get; set; }
    }
    public class Weather
    {
        public string temperature { get; set; }
        public string humidity { get; set; }
        public string info { get; set; }
        public string img { get; set; }
    }
    public class Wind
    {
        public string direct { get; set; }//风向
        public string power { get; set; }//风力
        public string offset { get; set; }//偏移
        public string windspeed { get; set; }//风速
    }
    public class Realtime
    {
        public string city_code { get; set; }//城市编码
        public string city_name { get; set; }//城市名
        public string date { get; set; }//时间
        public string time { get; set; }//具体时间
        /// <summary>
        /// week is an int here but a string in WeatherItem, so the two values can't be used
        /// interchangeably.
        /// </summary>
        public int week { get; set; }//星期
        public string moon { get; set; }//农历
        public int dataUptime { get; set; }//数据更新时间
        public Weather weather { get; set; }//天气类
        public Wind wind { get; set; }//风力类
    }
    public class Info
    {
        public List<string> chuanyi { get; set; }//穿衣指数
        public List<string> ganmao { get; set; }//感冒指数
        public List<string> kongtiao { get; set; }//空调指数
        public List<string> xiche { get; set; }//洗车指数
        public List<string> yundong { get; set; }//运动指数
        public List<string> ziwaixian { get; set; }//紫外线指数
    }
    public class Life
    {
        public string date { get; set; }//日期
        public Info info { get; set; }//指数类
    }
    public class Info2
    {
        public List<string> day { get; set; }
        public List<string> night { get; set; }
    }
    public class WeatherItem
    {
        public string date { get; set; }//日期
        public Info2 info { get; set; }//info类
        public string week { get; set; }//星期
        public string nongli { get; set; }//农历
    }
    public class TemperatureItem
    {
        /// <summary>
        /// The key jg means the highest temperature here but the largest precipitation in
        /// PrecipitationItem, so the same name is read differently depending on the class.
        /// </summary>
        public string jg { get; set; }//最高气温
        public string jb { get; set; }//最低气温
    }
    public class PrecipitationItem
    {
        public string jg { get; set; }//最大降水量
        public string jf { get; set; }//最小降水量
    }
    public class Pm25
    {
        public string key { get; set; }
        public int show_desc { get; set; }
        /// <summary>
        /// Here pm25 is the nested Pm object, while Pm.pm25 is a plain string and Data.pm25 holds
        /// this class.
        /// </summary>
        public Pm pm25 { get; set; }
        public string dateTime { get; set; }
        public string cityName { get; set; }
    }
    public class Pm
    {
        public string curPm { get; set; }
        public string pm25 { get; set; }
        public string pm10 { get; set; }
        public int level { get; set; }
        public string quality { get; set; }
        public string des { get; set; }
    }
    public class F3h
    {
        /// <summary>
        /// The two lists are independent, and nothing here ties their lengths or positions to each
        /// other.
        /// </summary>
        public List<TemperatureItem> temperature { get; set; }//TemperatureItem类
        public List<PrecipitationItem> precipitation { get; set; }//Precipitation类
    }
    public class Data
    {
        public string pubdate { get; set; }//预报发布日期，格式yyyy-MM-dd
        public string pubtime { get; set; }//准确发布时间，HH:mm
        public Realtime realtime { get; set; }//实时数据
        public Life life { get; set; }//生活指数
        public List<WeatherItem> weather { get; set; }//天气数据
        public F3h f3h { get; set; }//24小时预报
        public Pm25 pm25 { get; set; }//pm25数据
        public string jingqu { get; set; }//景区分类
        public string jingqutq { get; set; }//景区天气
        public string date { get; set; }
        public string isForeign { get; set; }//海外
    }
    public class Result
    {
        public Data data { get; set; }//数据类
    }
    public class Root
    {
        public string reason { get; set; }//成功返回successed,失败返回查询失败原因
        public Result result { get; set; }//结果类
        public int error_code { get; set; }//错误码，查询成功时为0
    }
}
