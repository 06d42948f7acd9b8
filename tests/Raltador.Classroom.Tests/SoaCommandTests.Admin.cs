/*
 * Exercises the admin site's, the marking views' and the web portal's commands end to end through
 * Post. It covers settings with an uploaded logo, subject, chapter and point lookups by SQL
 * filter, and user and role management. It also covers the ways answers are marked, the pad's
 * update check, and the portal's question banks, homework and blackboards. Rows are named or keyed
 * by _tag, and several commands take raw SQL where-clauses that the tests build with the tag in
 * quotes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;
using Xunit;
using DbQuestion = Raltador.Classroom.Model.Db.Question;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// The admin site's, the marking views' and the web portal's commands. Files the commands save
    /// land under Upload/ of the tests' bin folder, which the host would have made.
    /// </summary>
    public partial class SoaCommandTests
    {
        [Fact]
        public void SettingsTakeACityAndALogoSavedUnderUpload()
        {
            Directory.CreateDirectory("Upload");
            List<Setting> settings = Post<List<Setting>>("db/getsettting");
            Setting city = settings.Single(s => s.Name == "City"), logo = settings.Single(s => s.Name == "Logo");
            city.Result = _tag;
            logo.Result = "logo.png";
            // The logo is sent as Base64 in LogoBase64, with the file name in Result. The saved
            // Result is checked to be Upload/ plus 17 digits plus .png, and the file at that path
            // must hold the decoded bytes.
            logo.LogoBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(_tag));
            Assert.True(Post<bool>("db/updatesetting", new List<Setting> { city, logo }));

            settings = Post<List<Setting>>("db/getsettting");
            Assert.Equal(_tag, settings.Single(s => s.Name == "City").Result);
            string saved = settings.Single(s => s.Name == "Logo").Result;
            Assert.Matches(@"^Upload/\d{17}\.png$", saved);
            Assert.Equal(_tag, File.ReadAllText(saved));
        }

        [Fact]
        public void SubjectsChaptersAndPointsFoundForASchoolGradeAndCourse()
        {
            // Both subjects share CourseId and differ only in SchoolOriginalId, so the school
            // filter must leave just 数学.
            new SubjectDAL().Add(new Subject { CourseId = _tag, CourseName = "数学", SchoolOriginalId = _tag });
            new SubjectDAL().Add(new Subject { CourseId = _tag, CourseName = "语文", SchoolOriginalId = _tag + "x" });
            foreach (string grade in new[] { "g1", "g2" })
                new ChapterDAL().Add(new Chapter { SchoolId = _tag, GradeId = grade, SubjectId = _tag, ChapterId = _tag + grade, ChapterName = grade });
            // Points are added p2 before p1, so the Order by in the filter, not insertion order,
            // decides the result.
            foreach (string point in new[] { "p2", "p1" })
                new CoursePointDAL().Add(new CoursePoint { CourseId = _tag, ChapterId = _tag + "g1", PointId = point, PointName = point });

            // The argument is a raw SQL condition; the tag is embedded in quotes.
            Subject subject = Post<List<Subject>>("db/getsubjectbysql", $"SchoolOriginalId ='{_tag}'").Single();
            Assert.Equal("数学", subject.CourseName);
            Chapter chapter = Post<List<Chapter>>("db/getchapter", $"SchoolId = '{_tag}' And GradeId = 'g1' And SubjectId ='{subject.CourseId}'").Single();
            List<CoursePoint> points = Post<List<CoursePoint>>("db/getcoursepoint", $"ChapterId = '{chapter.ChapterId}' And CourseId = '{subject.CourseId}' Order by PointId");
            Assert.Equal(new[] { "p1", "p2" }, points.Select(p => p.PointName));
        }

        [Fact]
        public void UserUpdatedDisabledAndDeleted()
        {
            Role role = Post<List<Role>>("rbac/getallrole").First();
            // adduser takes the code, password, user info and two int lists; the third argument of
            // updateuser is where role ids go.
            Assert.True(Post<Bool>("rbac/adduser", _tag, "pw", new Userinfo { Name = _tag }, new List<int>(), new List<int>()).Result);
            UserData user = Post<UserData>("rbac/login", _tag, "pw");
            user.Userinfo.Name = _tag + "乙";
            // updateuser is passed the stored Pass from login, not the plain "pw", and login with
            // "pw" still succeeds afterwards.
            Assert.True(Post<Bool>("rbac/updateuser", _tag, user.User.Pass, user.Userinfo, new List<int> { role.Id }, new List<int>()).Result);
            user = Post<UserData>("rbac/login", _tag, "pw");
            Assert.Equal((_tag + "乙", role.Id), (user.Userinfo.Name, user.Role.Single().Id));
            // The admin account is refused with a message whatever the other arguments are.
            Assert.Equal("管理员账户不允许修改", Post<Bool>("rbac/updateuser", "admin", "", new Userinfo(), new List<int>(), new List<int>()).Message);

            // Disabling makes login fail with its own message, and enabling lets it through again.
            // An id of 0 matches no user, so the result is false.
            Assert.True(Post<Bool>("rbac/startorstopuser", user.User.Id, false).Result);
            Assert.Equal("您的账号已被禁用", Post<UserData>("rbac/login", _tag, "pw").Message);
            Assert.True(Post<Bool>("rbac/startorstopuser", user.User.Id, true).Result);
            Assert.True(Post<UserData>("rbac/login", _tag, "pw").Result);
            Assert.False(Post<Bool>("rbac/startorstopuser", 0, true).Result);

            // After deletion, login, getusercount (a string "0") and a second delete all report
            // the user as gone.
            Assert.True(Post<Bool>("rbac/deleteuser", _tag).Result);
            Assert.Equal("没有找到登陆账号,请确认您的账号信息", Post<UserData>("rbac/login", _tag, "pw").Message);
            Assert.Equal("0", Post<string>("rbac/getusercount", null, _tag));
            Assert.Equal("未找到账户", Post<Bool>("rbac/deleteuser", _tag).Message);
        }

        [Fact]
        public void RoleDeletedIsTakenFromItsUsers()
        {
            // The new role named by the tag gets the first two permissions.
            List<int> perms = Post<List<Permission>>("rbac/getallpermission").Select(p => p.Id).Take(2).ToList();
            Assert.True(Post<Bool>("rbac/addrolepermission", _tag, perms).Result);
            Role role = Post<List<Role>>("rbac/getallrole").Single(r => r.Name == _tag);
            Assert.True(Post<Bool>("rbac/adduser", _tag, "pw", new Userinfo { Name = _tag }, new List<int> { role.Id }, new List<int>()).Result);

            // Deleting the role also removes its permissions and the user's link to it, so login
            // returns no roles and no permissions. A second delete returns false.
            Assert.True(Post<Bool>("rbac/deleterole", role.Id).Result);
            Assert.DoesNotContain(Post<List<Role>>("rbac/getallrole"), r => r.Id == role.Id);
            Assert.Empty(Post<List<Rolepermission>>("rbac/getrolepermission", role.Id));
            UserData user = Post<UserData>("rbac/login", _tag, "pw");
            Assert.Empty(user.Role);
            Assert.Empty(user.Permission);
            Assert.False(Post<Bool>("rbac/deleterole", role.Id).Result);
        }

        [Fact]
        public void TeacherMarksAnswersByPictureListOrPointAndDeletesOne()
        {
            // Each of the four students has one answer. The answers are marked four ways: with a
            // picture, as a list without image, as Id and Point pairs, and one is deleted.
            List<Studend> students = AddStudents(NewClass(), "甲", "乙", "丙", "丁");
            foreach (Studend student in students)
                Assert.True(Post<bool>("biz/resourceadd", new Resource { Studend = student, Answer = student.Name }));
            // The Order By Id keeps the indexes the same between the two reads.
            Func<List<Resource>> answers = () => Post<List<Resource>>("db/getresourcbysql", $"t_db_resource.Studend In ({string.Join(",", students.Select(s => s.Id))}) Order By t_db_resource.Id");
            List<Resource> marked = answers();

            Directory.CreateDirectory("Upload");
            // updateresource is given the picture as Base64 plus a file name; the last check reads
            // the file from the ResourcePath it stored.
            marked[0].ResourcePath = "check.png";
            marked[0].ResourceBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(_tag));
            marked[0].GetPoint = 5;
            Assert.True(Post<bool>("db/updateresource", marked[0]));
            marked[1].GetPoint = 3;
            // Only this answer gets EditTime from the test, yet the check below expects all three
            // remaining answers to have one.
            marked[1].EditTime = DateTime.Now;
            Assert.True(Post<bool>("db/updateresourcelistnoimage", new List<Resource> { marked[1] }));
            Assert.True(Post<bool>("db/updateresourcelist", new List<UpdateResource> { new UpdateResource { Id = marked[2].Id, Point = 4 } }));
            // After the delete, three answers remain, with points 5, 3 and 4.
            Assert.True(Post<bool>("db/deleteresource", marked[3].Id));

            marked = answers();
            Assert.Equal(new decimal?[] { 5, 3, 4 }, marked.Select(r => r.GetPoint));
            Assert.All(marked, r => Assert.NotNull(r.EditTime));
            Assert.Equal(_tag, File.ReadAllText(marked[0].ResourcePath));
        }

        [Fact]
        public void PadUpdateCheckReadsTheHostsAppUpdateConfig()
        {
            // checkupdate reads AppUpdateConfig.xml from the working folder, and the test writes
            // one with its tag as VerName.
            File.WriteAllText("AppUpdateConfig.xml", $"<config><AppName>课堂</AppName><ApkName>c.apk</ApkName><VerName>{_tag}</VerName><VerCode>7</VerCode><FilePath>Upload/c.apk</FilePath></config>");
            Biz_AppUpdate update = Post<Biz_AppUpdate>("biz/checkupdate");
            Assert.Equal(("课堂", _tag, "7", "Upload/c.apk"), (update.AppName, update.VerName, update.VerCode, update.FilePath));

            // Without the file the command still answers, but with a VerCode of null.
            File.Delete("AppUpdateConfig.xml");
            Assert.Null(Post<Biz_AppUpdate>("biz/checkupdate").VerCode);
        }

        [Fact]
        public void PortalFindsTheTeachersBanksTheSharedOnesAndThePlatformsForItsSchool()
        {
            string school = _tag + "_1";
            // Bank fixes subject, point and grade. An empty schoolId means the test's school,
            // while null is passed through unchanged.
            void Bank(string name, string user, bool share, string type = "KTLX", string chapter = "c", string schoolId = "")
            {
                var bank = new QuestionBank { Name = name, CreateUser = user, IsShare = share, Type = type, SubJectId = _tag, ChapterId = chapter, PointId = "p", SchoolId = schoolId == "" ? school : schoolId, GradeId = "g" };
                Assert.True(Post<bool>("db/addqustionbank", bank));
            }
            Bank("mine", _tag, false);
            Bank("theirs", "other", false);
            Bank("shared", "other", true);
            // CreateUser "0", shared, with the bare tag as SchoolId rather than the school. The
            // asserts below expect it to be listed both for the school and when no school is
            // given.
            Bank("platform", "0", true, schoolId: _tag);
            Bank("otherchapter", _tag, false, chapter: "c2");
            Bank("exam", _tag, false, "QMSJ", "c2");
            Bank("noschool", _tag, false, schoolId: null);
            // found passes the type, null, the tag twice, chapter c, point p, the school and grade
            // g, and returns the bank names in the order the portal lists them.
            Func<string, string, IEnumerable<string>> found = (type, schoolOid) =>
                Post<DataResults<QuestionBank>>("outweb/getqustionbank", 10, 1, type, null, _tag, _tag, "c", "p", schoolOid, "g").DataList.Select(b => b.Name);

            // For the school, the result is the platform bank, then the shared one, then the
            // teacher's own. Another user's private bank, chapter c2, the QMSJ bank and the bank
            // without a school are all left out.
            Assert.Equal(new[] { "platform", "shared", "mine" }, found("KTLX", school));
            Assert.Equal(new[] { "exam" }, found("QMSJ", school));
            // With no school, the bank without a school and the platform bank are listed, but not
            // the school's own banks.
            Assert.Equal(new[] { "noschool", "platform" }, found("KTLX", null));
        }

        [Fact]
        public void PortalHomeworkFromABankTakesAnswersAndIsScored()
        {
            List<Studend> students = AddStudents(NewClass(), "甲", "乙");
            Assert.True(Post<bool>("db/addqustionbank", new QuestionBank { Name = _tag, CreateUser = _tag, Type = "KTLX" }));
            QuestionBank bank = Post<DataResults<QuestionBank>>("db/getquestionbankbysql", 10, 1, $"Name = '{_tag}'").DataList.Single();
            Assert.True(Post<bool>("db/addqustion", new DbQuestion { Name = "q1", Type = "选择题", ChooseTrue = "A", Point = 2, Sort = 1, QuestionBank = bank }));
            Assert.True(Post<bool>("db/addqustion", new DbQuestion { Name = "q2", Type = "判断题", JudgmentTrue = true, Point = 3, Sort = 2, QuestionBank = bank }));
            EarlyInSecond();
            Assert.True(Post<bool>("outweb/addhomeworkoverall", _tag, _tag, "作业", bank.Id));
            Classwork work = Post<List<Classwork>>("biz/getglasswork", $"Class = '{students[0].Class.Id}'").Single();
            List<Questionsend> sends = Post<List<Questionsend>>("biz/getquestionsendby_tsql", $"Classwork = '{work.Id}' Order By Sort");

            // Each answer is posted with the student's OriginalId. The Message of the Bool carries
            // the answer's Id, as the comparison with getresourcbysqlfalse shows.
            Func<Studend, Questionsend, Resource, Bool> answer = (student, send, resource) =>
            {
                resource.Classwork = work;
                resource.Questionsend = send;
                EarlyInSecond();
                return Post<Bool>("outweb/addresource", resource, student.OriginalId);
            };
            string first = answer(students[0], sends[0], new Resource { Answer = "B" }).Message;
            // Answering the same question again changes the existing answer, so the same Id comes
            // back.
            Assert.Equal(first, answer(students[0], sends[0], new Resource { Answer = "A" }).Message);
            string second = answer(students[0], sends[1], new Resource { Judge = false }).Message;
            Assert.Equal(Post<List<Resource>>("db/getresourcbysqlfalse", $"QuestionSend = '{sends[1].Id}'").Single().Id.ToString(), second);
            Assert.True(answer(students[1], sends[0], new Resource { Answer = "B" }).Result);
            // Another student can't change the first student's answer by its Id, neither through
            // addresource nor through updatereresource.
            Assert.Equal("编辑失败,此答案不属于此学生", answer(students[1], sends[0], new Resource { Id = int.Parse(first), Answer = "C" }).Message);
            Assert.False(Post<Bool>("outweb/updatereresource", new Resource { Id = int.Parse(first), ReAnswer = "C" }, students[1].OriginalId).Result);
            // Once the answer has a point, the student is refused any further change.
            Assert.True(Post<bool>("db/updateresourcelist", new List<UpdateResource> { new UpdateResource { Id = int.Parse(first), Point = 2 } }));
            Assert.Equal("编辑失败,此答案已批改", answer(students[0], sends[0], new Resource { Answer = "C" }).Message);
            Assert.Equal("没有找到此学生", Post<Bool>("outweb/addresource", new Resource(), _tag).Message);

            // q1 has two answers, one right (甲's A after the change); q2 has one answer, the false
            // judgement, which is not right.
            List<StatisticsClass> score = Post<List<StatisticsClass>>("outweb/stclssworkscore", work.Id);
            Assert.Equal(new[] { ("q1", 2, 1, 2m), ("q2", 1, 0, 0m) }, score.Select(e => (e.Name, e.Count, e.TrueCount, e.Point)));
            ClassworkDAL.OutWebAfterClass listed = Post<DataResult<ClassworkDAL.OutWebAfterClass>>("outweb/afterclasswork", 10, 1, _tag, _tag, null, 0).DataList.Single();
            // Point 5 is q1's 2 plus q2's 3, and AvgPoint comes back as a string with two
            // decimals.
            Assert.Equal((5d, 2, 2, "1.00", "已批中"), (listed.Point, listed.QuestionCount, listed.PathCount, listed.AvgPoint, listed.Status));
            // ReRate is a percentage string with two decimals when asked for one student with the
            // last argument 1.
            Assert.Equal("0.00%", Post<DataResult<ClassworkDAL.OutWebAfterClass>>("outweb/afterclasswork", 10, 1, _tag, _tag, students[0].OriginalId, 1).DataList.Single().ReRate);
        }

        [Fact]
        public void PortalListsATeachersBlackboardsWithTheirPages()
        {
            Class cls = NewClass();
            AddTeacher();
            // Two works of different types are added; classblackboard must return only the
            // BLACKBOARD one.
            foreach (string type in new[] { "BLACKBOARD", "CLASSROOM" })
                Assert.True(Post<bool>("biz/addclasswork", new Classwork { Class = cls, Name = type, CreateUser = _tag, Type = type }));
            Classwork board = Post<List<Classwork>>("biz/getglasswork", $"Class = '{cls.Id}' And Type = 'BLACKBOARD'").Single();
            Assert.True(Post<bool>("biz/resourceadd", new Resource { Classwork = board, ResourcePath = _tag }));

            DataResult<ClassworkDAL.OutWebClassBoard> page = Post<DataResult<ClassworkDAL.OutWebClassBoard>>("outweb/classblackboard", 10, 1, _tag, _tag);
            Assert.Equal(1, page.RowCount);
            // The blackboard's single page is the resource added to it, and its ResourcePath comes
            // back as the tag.
            Assert.Equal((board.Id, _tag), (page.DataList.Single().Id, page.DataList.Single().ResourceList.Single().ResourcePath));
        }
    }
}
