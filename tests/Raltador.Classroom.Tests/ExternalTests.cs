using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using Xunit;
using static Raltador.Classroom.Tests.SoaCommandTests;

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
            // The document is saved under a temporary name and then moved over config.xml with
            // overwrite allowed, rather than being saved in place.
            config.Save("config.xml.tmp");
            File.Move("config.xml.tmp", "config.xml", true);
        }

        public void Dispose()
        {
            // Only the listener is stopped; config.xml keeps pointing at the closed port.
            _platform.Stop();
        }
    }

    /// <summary>
    /// The outside platform's jobs through the commands: the school sync, the micro-lesson videos, the class SMS.
    /// </summary>
    public class ExternalTests : IClassFixture<ExternalPlatformFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once for the class through IClassFixture; the constructor only
        /// receives it and does not keep it.
        /// </summary>
        public ExternalTests(ExternalPlatformFixture platform) { }

        /// <summary>Starts a sync run on its own thread, as the client does, and waits for the state it ends in.</summary>
        private static UpdateCount Sync(string school, int gradeTotal)
        {
            // The run goes on its own thread, so getstate is polled every 50 ms, up to 200 times
            // (about 10 seconds). Polling stops once a state exists, IsUpdating is false and
            // GradeTotal matches. If that never happens, the last state read is returned anyway.
            Post("schooldataupdate/run", school);
            UpdateCount state = null;
            for (int i = 0; i < 200 && (state == null || state.IsUpdating || state.GradeTotal != gradeTotal); i++)
            {
                Thread.Sleep(50);
                state = Post<UpdateCount>("schooldataupdate/getstate");
            }
            return state;
        }

        [Fact]
        public void SyncKeepsStudentsWithTheirGroupsAndAnswersAndPassesOverAnUnknownSchool()
        {
            // For school EXT01 the platform data yields 5 students over 2 grades; class EXT01-C11
            // holds two of them, ordered by Id.
            Assert.Equal(5, Sync("EXT01", 2).StudentCount);
            Class cls = Post<List<Class>>("db/classgetbysql", "t_db_class.OriginalId = 'EXT01-C11'").Single();
            Func<List<Studend>> students = () => Post<DataResult<Studend>>("db/getstudent", 10, 1, cls.Id, null).DataList.OrderBy(s => s.Id).ToList();
            List<Studend> before = students();
            Assert.Equal(new[] { "EXT01-S1王小明", "EXT01-S2李小红" }, before.Select(s => s.OriginalId + s.Name));
            Assert.Equal("00:11:22:33:44:02", before[1].Mac);
            // A fresh tag names the group and the answer, so they can be found again after the
            // second sync.
            string tag = Guid.NewGuid().ToString("N");
            Assert.True(Post<bool>("db/addclassgroup", new Classgroup { Class = cls, Name = tag }));
            Classgroup group = Post<DataResult<Classgroup>>("db/getclassgroup", 10, 1, tag, cls.Id).DataList.Single();
            Assert.True(Post<bool>("db/addgroupstudent", new List<Groupstudend> { new Groupstudend { ClassGroup = group, Studend = before[0] } }));
            Assert.True(Post<Bool>("db/addresources", new List<Resource> { new Resource { Studend = before[0], Answer = tag } }).Result);

            // An unknown school ends with no students. The EXT01 sync that follows must give back
            // the same student ids, with the group member and the answer still linked to 王小明.
            Assert.Equal(0, Sync("NOSUCH", 0).StudentCount);
            Assert.Equal(5, Sync("EXT01", 2).StudentCount);
            Assert.Equal(before.Select(s => s.Id), students().Select(s => s.Id));
            Assert.Equal("王小明", Post<List<Groupstudend>>("db/getstudentbygroup", group.Id).Single().Studend.Name);
            Assert.Equal("王小明", Post<List<Resource>>("biz/gethomeworkresource", null, before[0].Id.ToString()).Single(r => r.Answer == tag).Studend.Name);
        }

        [Fact]
        public void VideosOfAGradeAndTheirPlayAuth()
        {
            // The grade filter EXT01-G2 leaves videos V4 and V5, in that order.
            var videos = Post<External.Video.Response>("biz/getalivideolist", "EXT01", "EXT01-T1", "1", "1", "10", "EXT01-G2", "", "", "", "", "");
            Assert.Equal(new[] { "EXT01-V4", "EXT01-V5" }, videos.result.Datas.Select(v => v.fileId));
            var auth = Post<External.VideoPlayAuth.Response>("biz/getalivideoplayauth", "EXT01", "EXT01-T1", "1", "EXT01-V4");
            // A retCode of "0" is taken as success, and the play auth must not be empty.
            Assert.Equal("0", auth.retCode);
            Assert.NotEmpty(auth.result.playAuth);
        }

        [Fact]
        public void ClassSmsSentThroughThePlatform()
        {
            // The two students' OriginalIds go as one comma-separated string, and only retCode is
            // checked.
            Assert.Equal("0", Post<External.SendClassSms.Response>("out_web/sendclasssms", "EXT01", "EXT01", "EXT01-T1", "", "EXT01-S1,EXT01-S2", "请按时交作业").retCode);
        }
    }
}
