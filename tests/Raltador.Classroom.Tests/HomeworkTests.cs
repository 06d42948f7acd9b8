using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Xunit;

namespace Raltador.Classroom.Tests
{
    /// <summary>
    /// Homework statistics (QuestionsendDAL) and student self-study work (StudendworkDAL) on rows
    /// each test writes: a class with three students and a bank with a choice and a judge question.
    /// </summary>
    public class HomeworkTests
    {
        private readonly string _tag = Guid.NewGuid().ToString("N");
        private readonly Class _class;
        private readonly List<Studend> _students = new List<Studend>();
        private readonly QuestionBank _bank;

        public HomeworkTests()
        {
            new ClassDAL().Add(new Class { Name = _tag, OriginalId = _tag });
            _class = new ClassDAL().GetBySQL("OriginalId = @oid", _tag)[0];
            for (int i = 0; i < 3; i++)
                new StudendDAL().Add(new Studend { Name = "s" + i, OriginalId = _tag + i, Class = _class });
            _students = new StudendDAL().GetBySQL("Class = @class Order By Id", _class.Id);
            new QuestionBankDAL().Add(new QuestionBank { Name = _tag, CreateUser = "0" });
            _bank = new QuestionBankDAL().GetBySQL("Name = @name", _tag)[0];
            new QuestionDAL().Add(new Question { Name = "q1", Type = "选择题", ChooseTrue = "A", Point = 2, Sort = 1, QuestionBank = _bank });
            new QuestionDAL().Add(new Question { Name = "q2", Type = "判断题", JudgmentTrue = true, Point = 3, Sort = 2, QuestionBank = _bank });
        }

        private static void Answer(Questionsend send, Studend student, string answer, bool judge, decimal? point, bool marked)
        {
            Assert.True(new ResourceDAL().Add(new Resource { Classwork = send.Classwork, Studendwork = send.Studendwork, Questionsend = send, Studend = student,
                Answer = answer, Judge = judge, GetPoint = point, EditTime = marked ? DateTime.Now : (DateTime?)null }));
        }

        [Fact]
        public void ClassworkStatisticsCountAnswersAndShowStudentsWithout()
        {
            Assert.True(new ClassworkDAL().AddOverAll(new Classwork { Class = _class, Name = _tag, Type = "OVERALL", CreateUser = _tag }, _bank));
            int work = new ClassworkDAL().GetBySQL("Class = @class", _class.Id)[0].Id;
            var dal = new QuestionsendDAL();
            List<Questionsend> sends = dal.GetBySQL("Classwork = @work Order By Sort", work);
            Answer(sends[0], _students[0], "A", false, 2, true);
            Answer(sends[1], _students[0], null, false, 0, true);
            Answer(sends[0], _students[1], "B", false, null, false);

            List<WorkData> all = dal.WorkStatistics(_class.Id, work, null, "0");
            Assert.Equal(new[] { "已提交", "已提交", "未提交" }, all.Select(e => e.Status));
            Assert.Equal(new[] { "已批改", "未批改", "未批改" }, all.Select(e => e.IsGetHomeWork));
            Assert.Null(all[2].Resource);
            Assert.Equal(_students[2].Id, dal.WorkStatistics(_class.Id, work, null, "2").Single().Studend.Id);
            Assert.Equal(_students[1].Id, dal.WorkStatistics(_class.Id, work, null, "4").Single().Studend.Id);
            Assert.Equal(2, dal.WorkStatistics(_class.Id, work, sends[1].Id, "2").Count);
            Assert.Equal(_students[2].Id, dal.WorkStatisticsWx(_tag, work).Single().Id);

            StatisticsClass choose = dal.ChooseStatisticsClass(work, "选择题").Single();
            Assert.Equal(2, choose.Count);
            Assert.Equal(1, choose.TrueCount);
            List<StatisticsClass> score = dal.StatisticsSource(work);
            Assert.Equal(new[] { 2m, 0m }, score.Select(e => e.Point));
            Assert.Equal(new[] { 1, 0 }, score.Select(e => e.TrueCount));
            Assert.Equal(2, dal.PathClassWork(_tag + "0", work).Count);
            Assert.Empty(dal.PathClassWork(_tag + "1", work));
        }

        [Fact]
        public void StudentWorkFromBankSendsEachQuestionAndKeepsStudentsApart()
        {
            Studend a = _students[0], b = _students[1];
            var dal = new StudendworkDAL();
            Assert.True(dal.AddOverAll(new Studendwork { Class = _class, Name = "a", CreateUser = a.OriginalId, Type = "OVERALL" }, _bank));
            Assert.True(dal.AddOverAll(new Studendwork { Class = _class, Name = "b", CreateUser = b.OriginalId, Type = "OVERALL" }, _bank));

            Studendwork work = dal.GetWorkAll(_class.Id, a.OriginalId, a.Id).Single();
            Assert.Equal("a", work.Name);
            Assert.Equal(2, work.Count);
            List<Questionsend> sends = dal.GetStudentOverAllQuestionSend(work.Id, a.Id);
            Assert.Equal(new[] { "q1", "q2" }, sends.Select(e => e.Name));
            Assert.All(sends, e => Assert.Equal("未作答", e.Status));

            Answer(sends[0], a, "A", false, 2, true);
            Assert.Equal(new[] { "已作答", "未作答" }, dal.GetStudentOverAllQuestionSend(work.Id, a.Id).Select(e => e.Status));
            Assert.Equal(1, dal.GetWorkAll(_class.Id, a.OriginalId, a.Id).Single().UseCount);
            Assert.Single(dal.GetStudentOverAllResource(work.Id, sends[0].Id, a.Id));
            Assert.Empty(dal.GetStudentOverAllResource(work.Id, sends[0].Id, b.Id));
            Assert.Equal("b", dal.GetWorkAll(_class.Id, b.OriginalId, b.Id).Single().Name);
        }
    }
}
