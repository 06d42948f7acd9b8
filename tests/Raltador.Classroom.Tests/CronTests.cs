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
            readonly string _runTime; readonly int _stopAfter;
            public readonly List<DateTime> Runs = new List<DateTime>();
            public Job(string runTime, int stopAfter) { _runTime = runTime; _stopAfter = stopAfter; }
            public override string RunTime => _runTime;
            public override void Run() { Runs.Add(DateTime.Now); if (Runs.Count == _stopAfter) Stop(); }
        }

        [Fact]
        public void RunTimeMatchingNowRunsAndIntervalHoldsSecondRunBack()
        {
            var now = DateTime.Now;
            int week = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
            var nextYear = new Job($"{now.Year + 1} * * * * * * *", 1);
            new Thread(nextYear.RunStart) { IsBackground = true }.Start();

            var today = new Job($"{now.Year} {now.Month} {now.Day} {week} * * * 2", 2);
            today.RunStart();
            nextYear.Stop();

            Assert.Equal(2, today.Runs.Count);
            Assert.True((today.Runs[1] - today.Runs[0]).TotalSeconds >= 1.9);
            Assert.Empty(nextYear.Runs);
        }
    }
}
