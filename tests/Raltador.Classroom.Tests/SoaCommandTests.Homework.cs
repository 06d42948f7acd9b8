/*
 * Drives homework built from a question bank through the host's commands and checks what each side
 * sees. The teacher's PC gets the questions in Sort order, and the pad lists homework, marks and
 * which questions to redo. Statistics and the portal count who submitted and who was marked, and a
 * student's own work is scored as soon as a choice is answered. Helpers build a fresh
 * three-question bank, send it as OVERALL homework, post answer lists and add a teacher. The last
 * test flips the live-classroom flags that a pad reads through getmemory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;
using Raltador.Classroom.SOA;
using Xunit;
using DbQuestion = Raltador.Classroom.Model.Db.Question;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// Homework from a question bank (the teacher's overall homework and a student's own work), its
    /// marks and statistics, and the live classroom's pad flags, each through its commands.
    /// </summary>
    public partial class SoaCommandTests
    {
        /// <summary>A bank with a choice (A, 2 points), a judge (true, 3) and a subjective question (5), added out of Sort order.</summary>
        private QuestionBank NewBank()
        {
            // The bank's Mp3Path is the tag, and the homework made from it is expected to carry
            // the same Mp3Path.
            Assert.True(Post<bool>("db/addqustionbank", new QuestionBank { Name = _tag, CreateUser = "0", Type = "KTLX", Mp3Path = _tag }));
            QuestionBank bank = Post<DataResults<QuestionBank>>("db/getquestionbankbysql", 10, 1, $"Name = '{_tag}'").DataList.Single();
            // Questions are added q2, q1, q3, so any order seen later has to come from Sort.
            foreach (DbQuestion question in new[] { new DbQuestion { Name = "q2", Type = "判断题", JudgmentTrue = true, Point = 3, Sort = 2 },
                new DbQuestion { Name = "q1", Type = "选择题", ChooseTrue = "A", Point = 2, Sort = 1 }, new DbQuestion { Name = "q3", Type = "主观题", Point = 5, Sort = 3 } })
            {
                question.QuestionBank = bank;
                Assert.True(Post<bool>("db/addqustion", question));
            }
            return bank;
        }

        /// <summary>The teacher's overall homework from a new bank, and its questions as the teacher's PC lists them.</summary>
        private (Classwork, List<Questionsend>) SendOverall(Class cls)
        {
            QuestionBank bank = NewBank();
            EarlyInSecond();
            // The class has no other work, so Single finds the one just made.
            Assert.True(Post<bool>("biz/addclassworkoverall", new Classwork { Class = cls, Name = _tag, CreateUser = _tag, Type = "OVERALL" }, bank));
            Classwork work = Post<List<Classwork>>("biz/getglasswork", $"Class = '{cls.Id}'").Single();
            return (work, Post<DataResults<Questionsend>>("biz/getquestionsendbysql", 10, 1, $"Classwork = '{work.Id}' Order By Sort").DataList);
        }

        /// <summary>Answers, marked or not, as a list the pad posts.</summary>
        private static void Answer(params Resource[] answers)
        {
            // The result must be true for every list posted through this helper.
            Assert.True(Post<Bool>("db/addresources", answers.ToList()).Result);
        }

        /// <summary>The teacher whose OriginalId is the tag, named 王老师.</summary>
        private void AddTeacher()
        {
            // Pass is stored already run through Md5.MD5, and School and OriginalId are the tag.
            Assert.True(Post<bool>("rbac/adduserbase", new User { Code = _tag, Pass = Md5.MD5("pw"), OriginalId = _tag, School = _tag, CreateTime = DateTime.Now }, new Userinfo { Name = "王老师" }));
        }

        [Fact]
        public void HomeworkFromABankSendsItsQuestionsInOrder()
        {
            var (work, sends) = SendOverall(NewClass());
            Assert.Equal(_tag, work.Mp3Path);
            // Sent questions copy the name, right choice, judgement and points from the bank, in
            // Sort order: q1 2, q2 3, q3 5.
            Assert.Equal(new[] { "q1A", "q2True", "q3" }, sends.Select(e => e.Name + e.ChooseTrue + (e.JudgmentTrue ? "True" : "")));
            Assert.Equal(new[] { 2m, 3m, 5m }, sends.Select(e => e.Point));

            // a second one from the same bank in the same second takes its own questions
            QuestionBank bank = Post<DataResults<QuestionBank>>("db/getquestionbankbysql", 10, 1, $"Name = '{_tag}'").DataList.Single();
            // The same bank is sent again straight away. Each of the two works must still list
            // exactly its own 3 questions.
            Assert.True(Post<bool>("biz/addclassworkoverall", new Classwork { Class = work.Class, Name = _tag, CreateUser = _tag, Type = "OVERALL" }, bank));
            Assert.All(Post<List<Classwork>>("biz/getglasswork", $"Class = '{work.Class.Id}'"), w => Assert.Equal(3, Post<List<Questionsend>>("biz/getquestionsendby_tsql", $"Classwork = '{w.Id}'").Count));
        }

        [Fact]
        public void PadListsOverallHomeworkWithItsMarks()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙");
            AddTeacher();
            var (work, sends) = SendOverall(cls);
            // 甲 answers q1 and q3, both marked (2 and 4); 乙 answers only q2, unmarked.
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = students[0], Answer = "A", GetPoint = 2, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[2], Studend = students[0], GetPoint = 4, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[1], Studend = students[1], Judge = true });

            Classwork marked = Post<List<Classwork>>("biz/gethomeworkoverall", cls.Id, students[0].Id).Single();
            // CreateUser comes back as the teacher's name. Point 10 is 2 + 3 + 5, UseCount counts
            // 甲's two answers, and GetPoint 6 is 2 + 4.
            Assert.Equal(("王老师", 3, 10m, 2, 6m, "已批改"), (marked.CreateUser, marked.Count, decimal.Parse(marked.Point), marked.UseCount, decimal.Parse(marked.GetPoint), marked.Status));
            Classwork unmarked = Post<List<Classwork>>("biz/gethomeworkoverall", cls.Id, students[1].Id).Single();
            // For 乙's single unmarked answer, GetPoint is null rather than 0.
            Assert.Equal((1, "未批改"), (unmarked.UseCount, unmarked.Status));
            Assert.Null(unmarked.GetPoint);
        }

        [Fact]
        public void PadShowsWhichQuestionsAreAnsweredMarkedAndToRedo()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙");
            var (work, sends) = SendOverall(cls);
            // 甲 answers q1 (marked) and q2 (false, unmarked), and leaves q3.
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = students[0], Answer = "A", GetPoint = 2, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[1], Studend = students[0], Judge = false });

            List<Questionsend> questions = Post<List<Questionsend>>("biz/gethomeworkoverallquestion", work.Id, students[0].Id);
            // Status and EditStatus joined per question; an unanswered question has no EditStatus.
            Assert.Equal(new[] { "已作答已批阅", "已作答未批阅", "未作答" }, questions.Select(e => e.Status + e.EditStatus));
            // The redo list holds the choice and judge questions not answered right, unanswered
            // ones included. The subjective q3 is not listed for either student.
            Func<Studend, IEnumerable<string>> redo = s => Post<List<Questionsend>>("biz/gethomeworkoverallquestionre", work.Id, s.Id).Select(e => e.Name);
            Assert.Equal(new[] { "q2" }, redo(students[0]));
            Assert.Equal(new[] { "q1", "q2" }, redo(students[1]));
        }

        [Fact]
        public void PadListsAfterSchoolHomeworkSubmittedAndMarked()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙", "丙");
            AddTeacher();
            // This homework has no questions. 甲's answer has EditTime, 乙's has none, and 丙 gives
            // nothing.
            Assert.True(Post<bool>("outweb/addhomework", _tag, _tag, "作业"));
            Classwork work = Post<List<Classwork>>("biz/getglasswork", $"Class = '{cls.Id}'").Single();
            Answer(new Resource { Classwork = work, Studend = students[0], EditTime = DateTime.Now }, new Resource { Classwork = work, Studend = students[1] });

            List<ClassworkDAL.ClassWorkData> homework = students.Select(s => Post<List<ClassworkDAL.ClassWorkData>>("biz/gethomework", cls.Id, s.Id).Single()).ToList();
            Assert.Equal(new[] { "已提交已批改", "已提交未批改", "未提交未批改" }, homework.Select(e => e.SubmitStatus + e.MarkStatus));
            // CreateUserName resolves to the teacher added by AddTeacher.
            Assert.Equal(("作业", "王老师"), (homework[0].Name, homework[0].CreateUserName));
        }

        [Fact]
        public void DeletedHomeworkTakesItsQuestionsAndAnswers()
        {
            Class cls = NewClass();
            var (work, sends) = SendOverall(cls);
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = AddStudents(cls, "甲").Single(), Answer = "A" });

            // Deleting the work must also remove its sent questions and its answers.
            Assert.True(Post<bool>("biz/deleteclasswork", work));
            Assert.Empty(Post<List<Classwork>>("biz/getglasswork", $"Id = '{work.Id}'"));
            Assert.Empty(Post<DataResults<Questionsend>>("biz/getquestionsendbysql", 10, 1, $"Classwork = '{work.Id}'").DataList);
            Assert.Empty(Post<List<Resource>>("db/getresourcbysqlfalse", $"Classwork = '{work.Id}'"));
        }

        [Fact]
        public void AnswerSavedAgainAfterItWasDeletedIsRefused()
        {
            Class cls = NewClass();
            var (work, sends) = SendOverall(cls);
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = AddStudents(cls, "甲").Single(), Answer = "A" });
            Resource answer = Post<List<Resource>>("db/getresourcbysqlfalse", $"Classwork = '{work.Id}'").Single();
            Assert.True(Post<bool>("db/deleteresource", answer.Id));

            // The posted row still carries the Id of the deleted answer, and both add commands
            // refuse it.
            Assert.False(Post<Bool>("db/addresources", new List<Resource> { answer }).Result);
            Assert.False(Post<Bool>("db/addstudentworkresources", new List<Resource> { answer }).Result);
        }

        [Fact]
        public void WorkStatisticsShowWhoSubmittedAndWhoIsMarked()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙", "丙");
            var (work, sends) = SendOverall(cls);
            // 甲 answers q1 and q2, both marked; 乙 answers q1 unmarked; 丙 answers nothing.
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = students[0], Answer = "A", GetPoint = 2, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[1], Studend = students[0], GetPoint = 0, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[0], Studend = students[1], Answer = "B" });
            // A null send means the whole work; status chooses which students come back.
            Func<int?, string, List<WorkData>> statistics = (send, status) => Post<List<WorkData>>("biz/workstatistics", cls.Id, work.Id, send, status);

            List<WorkData> all = statistics(null, "0");
            // Status "0" lists every student; 甲's Resource is the q1 answer and 丙 has none.
            Assert.Equal(new[] { "甲已提交已批改", "乙已提交未批改", "丙未提交未批改" }, all.Select(e => e.Studend.Name + e.Status + e.IsGetHomeWork));
            Assert.Equal("A", all[0].Resource.Answer);
            Assert.Null(all[2].Resource);
            // Status 1 gives who submitted (甲乙), 2 who did not (丙), 3 who is marked (甲) and 4 who
            // is not (乙).
            Assert.Equal(new[] { "甲乙", "丙", "甲", "乙" }, new[] { "1", "2", "3", "4" }.Select(s => string.Concat(statistics(null, s).Select(e => e.Studend.Name))));
            // Limited to q2, status 2 gives 乙 and 丙, neither of whom answered it.
            Assert.Equal("乙丙", string.Concat(statistics(sends[1].Id, "2").Select(e => e.Studend.Name)));
        }

        [Fact]
        public void PortalCountsChoicesAndListsMarkedAnswersAndStudentsWithout()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙", "丙");
            var (work, sends) = SendOverall(cls);
            Answer(new Resource { Classwork = work, Questionsend = sends[0], Studend = students[0], Answer = "A", GetPoint = 2, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[1], Studend = students[0], Judge = false, GetPoint = 0, EditTime = DateTime.Now },
                new Resource { Classwork = work, Questionsend = sends[0], Studend = students[1], Answer = "B" });

            // Only the choice question q1 is counted: 2 answers, 1 right.
            StatisticsClass choose = Post<List<StatisticsClass>>("outweb/stclssworkchoose", work.Id).Single();
            Assert.Equal(("q1", 2, 1, 2m), (choose.Name, choose.Count, choose.TrueCount, choose.Point));
            // Both of 甲's answers, which have EditTime, are returned, and none for 乙, whose only
            // answer has none.
            Assert.Equal(2, Post<List<Resource>>("outweb/pathclassworksource", students[0].OriginalId, work.Id).Count);
            Assert.Empty(Post<List<Resource>>("outweb/pathclassworksource", students[1].OriginalId, work.Id));
            // The class is found by OriginalId, and only 丙, who has no answer, is listed.
            Assert.Equal("丙", Post<List<Studend>>("outweb/stnothasresource", cls.OriginalId, work.Id).Single().Name);
        }

        [Fact]
        public void StudentWorkFromABankIsKeptPerStudentAndMarkedOnAnswer()
        {
            Class cls = NewClass();
            List<Studend> students = AddStudents(cls, "甲", "乙");
            QuestionBank bank = NewBank();
            // Each student gets a Studendwork of their own from the same bank, named after them
            // and created by their OriginalId.
            foreach (Studend student in students)
                Assert.True(Post<bool>("biz/addstudentworkall", new Studendwork { Class = cls, Name = student.Name, CreateUser = student.OriginalId, Type = "OVERALL" }, bank));
            Func<Studend, Studendwork> own = s => Post<List<Studendwork>>("biz/getstudentclasswork", cls.Id, s.OriginalId, s.Id).Single();
            Studendwork work = own(students[0]);
            Assert.Equal(("甲", 3, 0), (work.Name, work.Count, work.UseCount));
            Func<List<Questionsend>> questions = () => Post<List<Questionsend>>("biz/getstudentworkoverallquestion", work.Id, students[0].Id);
            List<Questionsend> sends = questions();
            Assert.Equal(new[] { "q1未作答", "q2未作答", "q3未作答" }, sends.Select(e => e.Name + e.Status));

            // A right choice answer to the student's own work is scored at once. q1 shows as
            // answered and marked, UseCount becomes 1 and Point 2.
            Assert.True(Post<Bool>("db/addstudentworkresources", new List<Resource> { new Resource { Studendwork = work, Questionsend = sends[0], Studend = students[0], Answer = "A" } }).Result);
            Assert.Equal(new[] { "已作答已批阅", "未作答", "未作答" }, questions().Select(e => e.Status + e.EditStatus));
            work = own(students[0]);
            Assert.Equal((1, 2m), (work.UseCount, decimal.Parse(work.Point)));
            Assert.Single(Post<List<Resource>>("biz/getstudentworkoverallresource", work.Id, sends[0].Id, students[0].Id));
            // 乙's own work is untouched by 甲's answer.
            Assert.Equal(("乙", 0), (own(students[1]).Name, own(students[1]).UseCount));
        }

        [Fact]
        public void StudentWorkRedoScoresTheChoicesFirstAnsweredWrong()
        {
            Class cls = NewClass();
            Studend student = AddStudents(cls, "甲").Single();
            Assert.True(Post<bool>("biz/addstudentworkall", new Studendwork { Class = cls, Name = _tag, CreateUser = student.OriginalId, Type = "OVERALL" }, NewBank()));
            Studendwork work = Post<List<Studendwork>>("biz/getstudentclasswork", cls.Id, student.OriginalId, student.Id).Single();
            List<Questionsend> sends = Post<List<Questionsend>>("biz/getstudentworkoverallquestion", work.Id, student.Id);
            // B is answered to all three: the choice and the judge score 0, while the subjective
            // q3 stays null.
            Assert.True(Post<Bool>("db/addstudentworkresources", sends.Select(e => new Resource { Studendwork = work, Questionsend = e, Studend = student, Answer = "B" }).ToList()).Result);

            List<Resource> answers = Post<List<Resource>>("db/getresourcbysqlfalse", $"Studendwork = '{work.Id}' Order By Id");
            Assert.Equal(new decimal?[] { 0, 0, null }, answers.Select(e => e.GetPoint));
            // The same rows, with their Ids, are posted again carrying the redo answers and
            // points, and this time they are accepted.
            answers[0].ReAnswer = "A";
            answers[0].RePoint = 2;
            answers[1].RePoint = 0;
            Assert.True(Post<Bool>("db/addstudentworkresources", answers).Result);
            StatisticsClass redo = Post<List<StatisticsClass>>("biz/reststudentworkscore", work.Id).Single();
            // The redo is scored per student: 2 questions redone, 1 right, 2 points.
            Assert.Equal(("甲", 2, 1, 2m), (redo.Name, redo.Count, redo.TrueCount, redo.Point));
        }

        [Fact]
        public void PadSeesTheTeachersScreenPraiseLockQuickAnswerAndVideo()
        {
            Class cls = NewClass();
            List<string> macs = AddStudents(cls, "甲", "乙").Select(e => e.Mac).ToList();
            // Each pad first looks itself up by MAC before its memory is read.
            macs.ForEach(mac => Post("biz/getstudentbymac", mac));
            Func<int, AndroidMemory> pad = i => Post<AndroidMemory>("biz/getmemory", macs[i]);

            // A screen image sets the white-screen flag and is stored for the class. closescreen
            // clears both.
            Assert.True(Post<bool>("biz/insertscreen", cls.Id, new byte[] { 1, 2 }));
            Assert.True(pad(0).IsWhitScreen);
            Assert.Equal(new byte[] { 1, 2 }, Post<byte[]>("biz/getclassimage", cls.Id));
            Assert.True(Post<bool>("biz/closescreen", cls.Id));
            Assert.False(pad(0).IsWhitScreen);
            Assert.Null(Post<byte[]>("biz/getclassimage", cls.Id));

            // Praise is sent only to 乙's MAC, and that pad gets the student's name as text.
            Assert.True(Post<bool>("biz/addpraise", macs.Skip(1)));
            Assert.Equal((false, true, "乙"), (pad(0).IsPraise, pad(1).IsPraise, pad(1).PariseTxt));
            Assert.True(Post<bool>("biz/closepraise", macs[1]));
            Assert.False(pad(1).IsPraise);

            // lockclass locks or unlocks just the MACs given for the class.
            Assert.True(Post<bool>("biz/lockclass", cls.Id, macs.Take(1), true));
            Assert.Equal((true, false), (pad(0).IsLocked, pad(1).IsLocked));
            Assert.True(Post<bool>("biz/lockclass", cls.Id, macs.Take(1), false));
            Assert.False(pad(0).IsLocked);

            // getquickanswer is empty until a pad closes its quick answer. 乙 closes first and
            // stays the name returned after 甲 closes too.
            Assert.True(Post<bool>("biz/sendquickanswer", cls.Id));
            Assert.Equal((true, ""), (pad(0).IsQuickAnswer, Post<string>("biz/getquickanswer", cls.Id)));
            Assert.True(Post<bool>("biz/closequickanswer", macs[1]));
            Assert.True(Post<bool>("biz/closequickanswer", macs[0]));
            Assert.Equal((false, "乙"), (pad(1).IsQuickAnswer, Post<string>("biz/getquickanswer", cls.Id)));

            Assert.True(Post<bool>("biz/openclassvideo", cls.Id));
            Assert.True(pad(1).IsGetClassVideo);
            Assert.True(Post<bool>("biz/closeclassvideo", cls.Id));
            Assert.False(pad(1).IsGetClassVideo);

            // A broadcast opened from 甲's MAC reaches the other pad with the RTSP URL but not 甲's
            // own. Closing is by class.
            Assert.True(Post<bool>("biz/openbroadcast", macs[0], "rtsp://127.0.0.1/a"));
            Assert.Equal((false, true, "rtsp://127.0.0.1/a"), (pad(0).IsBroadcast, pad(1).IsBroadcast, pad(1).RtspBroadcastUrl));
            Assert.True(Post<bool>("biz/closebroadcast", cls.Id));
            Assert.False(pad(1).IsBroadcast);
        }
    }
}
