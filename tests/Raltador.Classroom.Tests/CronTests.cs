/*
 * Checks how ICron matches an eight-field RunTime against the clock. A job dated next year must
 * never fire, an all-star job fires every second even when each run sleeps half a second, and a
 * job for today's date with a last field of 2 runs twice about two seconds apart. The test relies
 * on RunStart returning once Stop is called, so the today job runs on the test thread and the
 * other two run on background threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Raltador.SOA.Bridge;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class CronTests
    {
        class Job : ICron
        {
            readonly string _runTime; readonly int _stopAfter, _workMs;
            public readonly List<DateTime> Runs = new List<DateTime>();
            public Job(string runTime, int stopAfter, int workMs = 0) { _runTime = runTime; _stopAfter = stopAfter; _workMs = workMs; }
            public override string RunTime => _runTime;
            /// <summary>
            /// Each run records its start time, then sleeps; Stop is called from inside Run when
            /// the count reaches the limit.
            /// </summary>
            public override void Run() { Runs.Add(DateTime.Now); Thread.Sleep(_workMs); if (Runs.Count == _stopAfter) Stop(); }
        }

        [Fact]
        public void RunTimeMatchingNowRunsAndIntervalHoldsSecondRunBack()
        {
            var now = DateTime.Now;
            // DayOfWeek gives Sunday as 0, so it is mapped to 7, which makes the fourth field
            // count Monday as 1 through Sunday as 7.
            int week = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
            var nextYear = new Job($"{now.Year + 1} * * * * * * *", 1);
            new Thread(nextYear.RunStart) { IsBackground = true }.Start();
            // a job whose run takes half a second still runs every second
            var everySecond = new Job("* * * * * * * *", 3, 500);
            new Thread(everySecond.RunStart) { IsBackground = true }.Start();

            var today = new Job($"{now.Year} {now.Month} {now.Day} {week} * * * 2", 2, 500);
            today.RunStart();
            nextYear.Stop();

            Assert.Equal(2, today.Runs.Count);
            double apart = (today.Runs[1] - today.Runs[0]).TotalSeconds;
            // The 1.9 to 2.3 second window tolerates scheduler delay.
            Assert.True(apart >= 1.9 && apart < 2.3, apart.ToString());
            Assert.Empty(nextYear.Runs);
            Assert.True((everySecond.Runs[2] - everySecond.Runs[1]).TotalSeconds < 1.3);
        }
    }
}
