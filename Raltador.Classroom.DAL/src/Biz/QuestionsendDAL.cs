/*
 * Builds homework statistics from question rows and answer rows. It covers which students of a
 * class submitted and whether their answers were marked, per-student scores, per-question answer
 * and correct counts, and correction scores for choice and judgement questions. Public methods
 * load questions through Questions in Sort order, then fetch matching answers through ResourceDAL
 * using the comma-joined id list from Ids. ByStudent groups answers per student, Row turns a group
 * into one StatisticsClass line, and IsTrue decides which answers count as correct. Nothing is
 * cached, so every call queries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Biz
{
    /// <summary>
    /// 下发题目(biz_questionsend)与作业统计
    /// </summary>
    public class QuestionsendDAL : BaseDAL<Questionsend>
    {
        /// <summary>
        /// 作业统计:班级每个学生在作业(或其中一题)上的提交与批改情况
        /// </summary>
        /// <param name="classId">班级Id</param>
        /// <param name="classworkId">作业Id</param>
        /// <param name="questionsendId">题目Id,为空时统计整个作业</param>
        /// <param name="status">"0"全部 "1"已提交 "2"未提交 "3"已批改 "4"已提交未批改</param>
        public List<WorkData> WorkStatistics(int classId, int classworkId, int? questionsendId, string status)
        {
            // Students and answers are each loaded once and matched in memory, so the per-student
            // loop needs no further queries. Answers are ordered by Id, which decides which answer
            // becomes the shown Resource.
            List<Studend> students = _dbh.GetBySQL<Studend>("Class = @class Order By Id", classId);
            List<Resource> resources = questionsendId == null
                ? _dbh.GetBySQL<Resource>("Classwork = @work Order By Id", classworkId)
                : _dbh.GetBySQL<Resource>("Classwork = @work And Questionsend = @send Order By Id", classworkId, questionsendId.Value);
            List<WorkData> list = new List<WorkData>();
            foreach (var student in students)
            {
                // Answers with no student are skipped. A student counts as submitted once any
                // answer exists, and as fully marked only when every one of those answers has an
                // EditTime.
                List<Resource> mine = resources.FindAll(e => e.Studend != null && e.Studend.Id == student.Id);
                bool submitted = mine.Count != 0;
                bool checkedAll = submitted && mine.TrueForAll(e => e.EditTime != null);
                // Status filter, e.g. two answers with one still unmarked gives submitted true and
                // checkedAll false: "1" and "4" keep the student, while "2" and "3" drop them. "0"
                // or any other value keeps everyone.
                if (status == "1" && !submitted || status == "2" && submitted || status == "3" && !checkedAll || status == "4" && (!submitted || checkedAll))
                    continue;
                WorkData data = new WorkData();
                data.Studend = student;
                data.Resource = submitted ? mine[0] : null;
                data.Status = submitted ? "已提交" : "未提交";
                data.IsGetHomeWork = checkedAll ? "已批改" : "未批改";
                list.Add(data);
            }
            return list;
        }

        /// <summary>
        /// 微信端:班级(OriginalId)中没有交作业的学生
        /// </summary>
        public List<Studend> WorkStatisticsWx(string classOid, int classworkId)
        {
            // Classes are looked up by their platform OriginalId and only the first match is used;
            // status "2" keeps just the students with no answer.
            List<Class> cla = _dbh.GetBySQL<Class>("OriginalId = @oid", classOid);
            if (cla.Count == 0)
                return new List<Studend>();
            return WorkStatistics(cla[0].Id, classworkId, null, "2").ConvertAll(e => e.Studend);
        }

        /// <summary>
        /// 作业每个学生的得分
        /// </summary>
        public List<StatisticsClass> StatisticsSource(int classworkId)
        {
            List<Questionsend> questions = Questions("Classwork", classworkId);
            return ByStudent(questions, ClassworkResources(classworkId, questions), false);
        }

        /// <summary>
        /// 作业每个学生订正(选择判断题答错后重做)的得分
        /// </summary>
        public List<StatisticsClass> StatisticsSourceRe(int classworkId)
        {
            List<Questionsend> questions = Questions("Classwork", classworkId);
            return ByStudent(questions, ClassworkResources(classworkId, questions), true);
        }

        /// <summary>
        /// 学生自主作业订正的得分
        /// </summary>
        public List<StatisticsClass> StatisticsStudentSourceRe(int studentworkId)
        {
            List<Questionsend> questions = Questions("Studendwork", studentworkId);
            // Self-work answers come from a separate ResourceDAL query keyed by the self-work id,
            // and the query is skipped when there are no questions.
            List<Resource> resources = questions.Count == 0 ? new List<Resource>() : new ResourceDAL().GetStudentWorkResourceAsList(studentworkId.ToString(), Ids(questions));
            return ByStudent(questions, resources, true);
        }

        /// <summary>
        /// 作业某一题型(选择题/判断题)每题的作答人数、答对人数与得分
        /// </summary>
        /// <param name="type">题型,为空时统计全部题目</param>
        public List<StatisticsClass> ChooseStatisticsClass(int classworkId, string type)
        {
            List<Questionsend> questions = Questions("Classwork", classworkId);
            List<Resource> resources = ClassworkResources(classworkId, questions);
            // Produces one row per question in Sort order. Id and Name are the question's, Count
            // is its number of answers rather than distinct students, and Point sums the awarded
            // points with ungraded ones as zero.
            return questions.FindAll(q => type == null || q.Type == type).ConvertAll(q => Row(q.Id, q.Name, resources.FindAll(r => r.Questionsend.Id == q.Id).ConvertAll(r => Tuple.Create(q, r)), false));
        }

        /// <summary>
        /// 作业每题的作答人数、答对人数与得分
        /// </summary>
        public List<StatisticsClass> StatisticsClass(int classworkId)
        {
            return ChooseStatisticsClass(classworkId, null);
        }

        /// <summary>
        /// 学生(OriginalId)在作业中已批改的答案
        /// </summary>
        public List<Resource> PathClassWork(string studentOid, int classworkId)
        {
            List<Studend> student = _dbh.GetBySQL<Studend>("OriginalId = @oid", studentOid);
            List<Questionsend> questions = Questions("Classwork", classworkId);
            if (student.Count == 0 || questions.Count == 0)
                return new List<Resource>();
            // The student's own answers are fetched by passing their local id, and only marked
            // ones, those with an EditTime, are kept. An unknown student or a work without
            // questions yields an empty list.
            return new ResourceDAL().GetResourceAsList(classworkId.ToString(), Ids(questions), student[0].Id).FindAll(e => e.EditTime != null);
        }

        /// <summary>
        /// 学生(OriginalId)在作业中已批改的订正答案
        /// </summary>
        public List<Resource> PathClassReWork(string studentOid, int classworkId)
        {
            // Unlike PathClassWork, this loads the whole class's answers and filters in memory by
            // the student's OriginalId; only answers with a correction score remain.
            return ClassworkResources(classworkId, Questions("Classwork", classworkId)).FindAll(e => e.Studend != null && e.Studend.OriginalId == studentOid && e.RePoint != null);
        }

        private List<Questionsend> Questions(string column, int id)
        {
            // column is placed into the clause as a column name; callers here pass only Classwork
            // or Studendwork.
            return _dbh.GetBySQL<Questionsend>(column + " = @id Order By Sort", id);
        }

        private static string Ids(List<Questionsend> questions)
        {
            return string.Join(",", questions.ConvertAll(e => e.Id.ToString()));
        }

        private static List<Resource> ClassworkResources(int classworkId, List<Questionsend> questions)
        {
            return questions.Count == 0 ? new List<Resource>() : new ResourceDAL().GetResourceAsList(classworkId.ToString(), Ids(questions));
        }

        /// <summary>
        /// 按学生汇总;订正时只计选择判断题第一次答错的题
        /// </summary>
        private static List<StatisticsClass> ByStudent(List<Questionsend> questions, List<Resource> resources, bool re)
        {
            // With re false, every answer that has a student is kept. With re true, only choice
            // and judgement questions whose first answer was wrong remain. For example, a choice
            // question first answered wrongly stays and is scored on its re-answer, while one
            // answered right the first time is dropped.
            var pairs = from r in resources
                        let q = questions.Find(e => e.Id == r.Questionsend.Id)
                        where r.Studend != null && (!re || (q.Type == "选择题" || q.Type == "判断题") && !IsTrue(q, r, false))
                        select Tuple.Create(q, r);
            // Rows follow the order in which students first appear among the answers; each row's
            // Id is the student id and its Name comes from that student's first answer.
            return pairs.GroupBy(e => e.Item2.Studend.Id).Select(g => Row(g.Key, g.First().Item2.Studend.Name, g.ToList(), re)).ToList();
        }

        private static StatisticsClass Row(int id, string name, List<Tuple<Questionsend, Resource>> pairs, bool re)
        {
            StatisticsClass row = new StatisticsClass();
            row.Id = id;
            row.Name = name;
            row.Count = pairs.Count;
            row.TrueCount = pairs.Count(e => IsTrue(e.Item1, e.Item2, re));
            // Points are nullable and a missing score adds 0; re selects RePoint instead of
            // GetPoint.
            row.Point = pairs.Sum(e => (re ? e.Item2.RePoint : e.Item2.GetPoint) ?? 0);
            return row;
        }

        /// <summary>
        /// 选择判断题比对答案,其余题得满分为对
        /// </summary>
        private static bool IsTrue(Questionsend question, Resource resource, bool re)
        {
            // Choice and judgement answers are compared with the stored key, using the re-answer
            // fields when re is set. Any other type counts as correct only with full marks, e.g.
            // Point 10 with GetPoint 10 is correct while 8 is not.
            switch (question.Type)
            {
                case "选择题":
                    return question.ChooseTrue == (re ? resource.ReAnswer : resource.Answer);
                case "判断题":
                    return question.JudgmentTrue == (re ? resource.ReJudge : resource.Judge);
                default:
                    return (re ? resource.RePoint : resource.GetPoint) == question.Point;
            }
        }
    }

    /// <summary>
    /// 作业统计行(教师端 WorkData)
    /// </summary>
    public class WorkData
    {
        public Studend Studend { get; set; }
        /// <summary>
        /// 第一份提交,未提交时为空
        /// </summary>
        public Resource Resource { get; set; }
        /// <summary>
        /// 已提交/未提交
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 作业面批:已批改/未批改
        /// </summary>
        public string IsGetHomeWork { get; set; }
    }

    /// <summary>
    /// 成绩统计行:按学生或按题
    /// </summary>
    public class StatisticsClass
    {
        /// <summary>
        /// Id and Name are the student's in per-student rows and the question's in per-question
        /// rows.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 作答数
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 答对数
        /// </summary>
        public int TrueCount { get; set; }
        /// <summary>
        /// 得分
        /// </summary>
        public decimal Point { get; set; }
    }
}
