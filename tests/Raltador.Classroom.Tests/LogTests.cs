/*
 * Checks that an entry added to a started Log reaches that day's file under Log in the base
 * directory, as a tab-separated line of bracketed type and source followed by the message.
 */
using System;
using System.IO;
using System.Threading;
using Raltador.LogLibs;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class LogTests
    {
        [Fact]
        public void AddedEntryIsInTheDaysFile()
        {
            var log = new Log("", "");
            new Log("", "LogTests"); // another log, with its own file, keeps the first one's file
            log.Start();
            string message = Guid.NewGuid().ToString();
            log.AddLog("错误", "测试", message);

            var now = DateTime.Now;
            string file = AppDomain.CurrentDomain.BaseDirectory
                + $"\\Log\\{now:yyyy}\\{now:yyyyMM}\\{now:yyyyMMdd}\\\\{now:yyyyMMdd}.txt";
            // Polls up to 200 times, 10 ms apart, because the entry may be written after AddLog
            // returns.
            for (int i = 0; i < 200 && !File.ReadAllText(file).Contains(message); i++) Thread.Sleep(10);
            Assert.Contains($"[错误]\t[测试]\t{message}", File.ReadAllText(file));
        }
    }
}
