/*
 * Lets a student turn a question bank into a self-practice by inserting a work row and copying
 * each bank question onto it as a Questionsend. It then reads those works back with per-student
 * answer counts and scores. The reads load questions and answers with one query each and match
 * them to works in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.SOA.Bridge;

namespace Raltador.Classroom.DAL.Biz
{
    /// <summary>
    /// 学生自主作业(biz_studendwork),题目复制到 biz_questionsend,答案在 db_resource
    /// </summary>
    public class StudendworkDAL : BaseDAL<Studendwork>
    {
        /// <summary>
        /// 学生按题库添加套题练习
        /// </summary>
        public bool AddOverAll(Studendwork studendwork, QuestionBank questionBank)
        {
            try
            {
                // The bank is reloaded by Id so its stored Mp3Path is used; if no row matches, the
                // passed object is kept.
                List<QuestionBank> bank = _dbh.GetBySQL<QuestionBank>("Id = @id", questionBank.Id);
                if (bank.Count != 0)
                    questionBank = bank[0];
                studendwork.Mp3Path = questionBank.Mp3Path;
                if (!_dbh.Insert<Studendwork>(studendwork))
                    return false;
                // The inserted work is read back by Id and attached to every copied question. If
                // that read finds nothing, the call still returns true with no questions copied.
                List<Studendwork> list = _dbh.GetBySQL<Studendwork>("Id = @id", studendwork.Id);
                if (list.Count == 0)
                    return true;
                foreach (var item in _dbh.GetBySQL<Question>("QuestionBank = @bank Order by Sort", questionBank.Id))
                {
                    Questionsend send = new Questionsend();
                    send.ChooseTrue = item.ChooseTrue;
                    send.Studendwork = list[0];
                    send.Image = item.Image;
                    send.JudgmentTrue = item.JudgmentTrue;
                    send.MultipleChoice = item.MultipleChoice;
                    send.Name = item.Name;
                    send.Point = item.Point;
                    send.Sort = item.Sort;
                    send.Type = item.Type;
                    send.AnswerCount = item.AnswerCount;
                    // A failed insert stops the copy and returns false; the work row and any
                    // questions already inserted stay in place.
                    if (!_dbh.Insert<Questionsend>(send))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 学生在班级中自己添加的作业,带题数、作答题数、总分、得分与订正得分
        /// </summary>
        public List<Studendwork> GetWorkAll(int classId, string createUser, int studentId)
        {
            List<Studendwork> workList = _dbh.GetBySQL<Studendwork>("Class = @class And CreateUser = @user Order By CreateTime Desc", classId, createUser);
            if (workList.Count == 0)
                return workList;
            string ids = string.Join(",", workList.ConvertAll(e => e.Id.ToString()));
            // FIND_IN_SET matches each row's Studendwork against the comma-joined id list, so
            // questions and this student's answers for all works load in two queries.
            List<Questionsend> questions = _dbh.GetBySQL<Questionsend>("FIND_IN_SET(Studendwork, @ids) Order by Sort", ids);
            List<Resource> resources = _dbh.GetBySQL<Resource>("FIND_IN_SET(Studendwork, @ids) And Studend = @student", ids, studentId);
            foreach (var item in workList)
            {
                List<Resource> mine = resources.FindAll(e => e.Studendwork.Id == item.Id);
                item.Count = questions.Count(e => e.Studendwork.Id == item.Id);
                // UseCount counts distinct questions answered, e.g. two answers to question 5 and
                // one to 7 give 2. Point and RePoint sum every answer with missing scores as 0 and
                // are stored as strings.
                item.UseCount = mine.Select(e => e.Questionsend.Id).Distinct().Count();
                item.Point = mine.Sum(e => e.GetPoint ?? 0).ToString();
                item.RePoint = mine.Sum(e => e.RePoint ?? 0).ToString();
            }
            return workList;
        }

        /// <summary>
        /// 学生作业的题目,带作答与批阅状态
        /// </summary>
        public List<Questionsend> GetStudentOverAllQuestionSend(int studentworkId, int studentId)
        {
            List<Questionsend> questionList = _dbh.GetBySQL<Questionsend>("Studendwork = @work Order by Sort", studentworkId);
            List<Resource> resourceList = _dbh.GetBySQL<Resource>("Studendwork = @work And Studend = @student", studentworkId, studentId);
            foreach (var question in questionList)
            {
                // Only the first answer found for a question decides its labels, and EditStatus
                // stays unset for unanswered questions.
                Resource resource = resourceList.Find(e => e.Questionsend.Id == question.Id);
                question.Status = resource == null ? "未作答" : "已作答";
                if (resource != null)
                    question.EditStatus = resource.EditTime == null ? "未批阅" : "已批阅";
            }
            return questionList;
        }

        /// <summary>
        /// 学生作业某题的答案
        /// </summary>
        public List<Resource> GetStudentOverAllResource(int studentworkId, int questionId, int studentId)
        {
            return _dbh.GetBySQL<Resource>("Studendwork = @work And Questionsend = @question And Studend = @student", studentworkId, questionId, studentId);
        }
    }
}
