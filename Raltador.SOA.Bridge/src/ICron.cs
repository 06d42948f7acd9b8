using System;
using System.Threading;

namespace Raltador.SOA.Bridge
{
    /// <summary>
    /// 定时器接口
    /// RunTime 8位 * * * * * * * *
    /// 年 月 日 星期 时 分 秒 最小运行间隔秒数
    /// </summary> 
    public abstract class ICron
    {
        /// <summary>
        /// 定时器运行方法
        /// </summary>
        public abstract void Run();
        /// <summary>
        /// 停止状态
        /// </summary>
        public bool StopCompleted { get; set; }
        /// <summary>
        /// 运行状态
        /// </summary>
        private bool _isRunning = false;
        /// <summary> 
        /// 定时器执行时间
        /// 8位 * * * * * * * *
        /// 年 月 日 星期 时 分 秒 最小运行间隔秒数
        /// </summary>
        public abstract string RunTime { get; }
        /// <summary>
        /// 启动定时器
        /// </summary>
        public void RunStart()
        {
            // The loop keeps going until Stop clears this flag or Run throws; each pass sleeps
            // until the next whole second, so no second goes unchecked.
            _isRunning = true;
            DateTime lastRunTime = DateTime.Now;
            while (_isRunning)
            {
                StopCompleted = false;
                DateTime nowDateTime = DateTime.Now;

                // RunTime must split on single spaces into at least eight fields, or the indexing
                // throws; any field that is not "*" must parse as an integer.
                string[] timeSplit = RunTime.Split(new char[] { ' ' });
                int? year = timeSplit[0] == "*" ? default(int?) : int.Parse(timeSplit[0]);
                int? month = timeSplit[1] == "*" ? default(int?) : int.Parse(timeSplit[1]);
                int? day = timeSplit[2] == "*" ? default(int?) : int.Parse(timeSplit[2]);
                int? week = timeSplit[3] == "*" ? default(int?) : int.Parse(timeSplit[3]);
                int? hour = timeSplit[4] == "*" ? default(int?) : int.Parse(timeSplit[4]);
                int? min = timeSplit[5] == "*" ? default(int?) : int.Parse(timeSplit[5]);
                int? sec = timeSplit[6] == "*" ? default(int?) : int.Parse(timeSplit[6]);
                int? lastRunCha = timeSplit[7] == "*" ? default(int?) : int.Parse(timeSplit[7]);

                // Before the first match, lastRunTime is the start time, so the minimum interval
                // also delays the very first run.
                TimeSpan timeSpan = nowDateTime - lastRunTime;

                // Example: with interval 60 and 20 s elapsed, the loop sleeps 40 s and then checks
                // again without testing the calendar fields.
                if (lastRunCha.HasValue && (int)timeSpan.TotalSeconds < lastRunCha) { Thread.Sleep(TimeSpan.FromSeconds(lastRunCha.Value) - timeSpan); continue; }//运行时间少于设置时间 强行睡眠

                // A field set to "*" matches any value; week uses 1 for Monday through 7 for
                // Sunday.
                bool isMatch = (year == null || year == nowDateTime.Year)
                    && (month == null || month == nowDateTime.Month)
                    && (day == null || day == nowDateTime.Day)
                    && (week == null || week == GetWeek(nowDateTime))
                    && (hour == null || hour == nowDateTime.Hour)
                    && (min == null || min == nowDateTime.Minute)
                    && (sec == null || sec == nowDateTime.Second);
                // With seconds set to "*", a match can repeat every second unless the last field
                // sets a minimum interval.
                if (isMatch)
                {/*防止启动时间相同多次执行 */
                    try { Run(); }
                    catch (Exception ex)
                    {
                        Debuger.Error(ex);
                        // An exception from Run ends the loop for good, so the job will not run
                        // again until RunStart is called once more.
                        break;
                    }
                    // The interval is counted from the moment the job was matched, not from when
                    // Run finished.
                    lastRunTime = nowDateTime;
                }
                Thread.Sleep(1000 - DateTime.Now.Millisecond);
            }
            _isRunning = false;
            // Set only after the loop exits, so a caller of Stop can poll this to know the loop
            // has ended.
            StopCompleted = true;
        }
        /// <summary>
        /// 停止定时器
        /// </summary>
        public void Stop()
        {
            // Takes effect only at the next loop check, which can come after a whole interval
            // sleep.
            _isRunning = false;
        }

        /// <summary>
        /// 转换为星期对应数字
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns></returns>
        private int GetWeek(DateTime time)
        {
            // Compares the English enum names, which gives an ISO-style week with Sunday as 7, not
            // as 0.
            switch (time.DayOfWeek.ToString())
            {
                case "Monday": return 1;
                case "Tuesday": return 2;
                case "Wednesday": return 3;
                case "Thursday": return 4;
                case "Friday": return 5;
                case "Saturday": return 6;
                case "Sunday": return 7;
                default: throw new Exception("定时器 星期解析错误");
            }
        }
    }
}
