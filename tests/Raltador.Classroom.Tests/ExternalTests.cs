using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Db;
using Xunit;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// Starts the ExternalPlatform stand-in on a free loopback port and points config.xml at it.
    /// </summary>
    public class ExternalPlatformFixture : IDisposable
    {
        private readonly HttpListener _platform;

        public ExternalPlatformFixture()
        {
            int port = SoaCommandTests.FreePort();
            _platform = ExternalPlatform.Program.Start(port, Path.Combine(AppContext.BaseDirectory, "ExternalPlatform.json"));

            XDocument config = XDocument.Load("config.xml");
            config.Root.SetElementValue("ExternalUrl", "http://127.0.0.1:" + port + "/");
            config.Root.SetElementValue("AppKey", "classroom");
            config.Root.SetElementValue("AppSecret", "classroom-secret");
            config.Save("config.xml.tmp");
            File.Move("config.xml.tmp", "config.xml", true);
        }

        public void Dispose()
        {
            _platform.Stop();
        }
    }

    public class ExternalTests : IClassFixture<ExternalPlatformFixture>
    {
        public ExternalTests(ExternalPlatformFixture platform) { }

        [Fact]
        public void SyncWritesSchoolGradesClassesStudentsOnce()
        {
            for (int run = 0; run < 2; run++)
            {
                new ExternalDAL("EXT01").UpdateRun();
                Assert.Single(new SchoolDAL().GetBySQL("OriginalId = 'EXT01'"));
                Assert.Equal(2, new GradeDAL().GetGradeBySchoolCode("EXT01").Count);
                Assert.Equal(3, new ClassDAL().GetBySQL("OriginalId Like 'EXT01-C%'").Count);
                var students = new StudendDAL().GetBySQL("OriginalId Like 'EXT01-S%'");
                Assert.Equal(5, students.Count);
                Assert.Contains(students, s => s.OriginalId == "EXT01-S2" && s.Mac == "00:11:22:33:44:02"
                    && s.Class.Id == new ClassDAL().GetClassCode("EXT01-C11"));
                Assert.Equal(5, new ExternalDAL(string.Empty).GetState().StudentCount);
            }
        }

        [Fact]
        public void VideoListPages()
        {
            var page = new ExternalDAL("EXT01").GetVideo("EXT01", "EXT01-T1", "1", "3", "2", "", "", "", "", "", "").result;
            Assert.Equal(5, page.rowCount);
            Assert.Equal(3, page.pageCount);
            Assert.Equal("EXT01-V5", Assert.Single(page.Datas).fileId);
        }

        [Fact]
        public void ClassSmsAnswersPlatformResult()
        {
            var sent = new ExternalDAL(string.Empty).SendClassSms("EXT01", "EXT01", "EXT01-T1", "", "EXT01-S1,EXT01-S2", "请按时交作业");
            Assert.Equal("0", sent.retCode);
            Assert.Contains("2 students", sent.retMsg);
            Assert.NotEqual("0", new ExternalDAL(string.Empty).SendClassSms("EXT01", "EXT01", "EXT01-T1", "", "", "请按时交作业").retCode);
        }
    }
}
