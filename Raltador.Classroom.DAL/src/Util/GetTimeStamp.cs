/*
 * Returns the current Unix time in whole seconds as text, computed by subtracting the epoch,
 * converted to local time, from the local clock.
 */
using System;

namespace Raltador.Classroom.DAL.Util
{
    public static class GetTimeStamp
    {
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string Get()
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return ((long)(DateTime.Now - startTime).TotalSeconds).ToString();
        }        
    }
}
