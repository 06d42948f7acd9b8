/*
 * Reads and writes classwork records, the question copies tied to them and the students' answer
 * rows in db_resource. Every method builds SQL text by formatting values into string templates and
 * passes it to the inherited _dbh helper. Creation methods can upload an embedded base64 image
 * before inserting a classwork; the bank-based one also copies each bank question into a
 * biz_questionsend row that points at the new classwork. Listing methods load a batch of classwork
 * rows, fetch their questions and answers with one IN(...) query per level, and then match them in
 * memory to fill counts, scores and status labels. Answer methods look up a student by OriginalId
 * before inserting or updating a db_resource row, and report the outcome in a Bool result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Biz;
using Raltador.DBHelpers;
using Raltador.Classroom.DAL.Transfer;
using Raltador.DBHelpers.Models;
using MySql.Data.MySqlClient;
using Raltador.DBHelpers.Interfaces;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.Model.Db;
using Raltador.SOA.Bridge;

namespace Raltador.Classroom.DAL.Biz
{
    /// <summary>
    /// Data access for Classwork on top of BaseDAL&lt;Classwork&gt;. The nested classes near each
    /// query are the row shapes that query's results are mapped into.
    /// </summary>
    public class ClassworkDAL : BaseDAL<Classwork>
    {
        /// <summary>
        /// Doubles each backslash and each single quote so that a string can sit inside a
        /// single-quoted SQL literal; for example O'Neil becomes O''Neil. Null comes back as null,
        /// which string.Format writes as empty text, so the literal becomes ''. Percent and
        /// underscore are left unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
                return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Runs a complete SQL statement from the caller and maps the rows to Classwork. Returns
        /// the first row, or null when the helper gives back null or no rows. Any extra rows are
        /// ignored, so the caller's ORDER BY decides which row is returned.
        /// </summary>
        public Classwork GetByAllSql(string sql)
        {
            List<Classwork> list = _dbh.ExecuteAsEntityList<Classwork>(sql);
            if (list != null && list.Count != 0)
            {
                return list[0];
            }
            return null;
        }

        public bool DeleteClassWork(Classwork classwork)
        {
            //RESOURCE
            string sqlDeleteResource = string.Format("DELETE FROM `db_resource` WHERE `Classwork` = '{0}'", classwork.Id);
            //TASK
            string sqlDeletesend = string.Format("DELETE FROM `biz_questionsend` WHERE `ClassWork` = '{0}'", classwork.Id);
            
            // Answer rows in db_resource and copied questions in biz_questionsend that point at
            // this classwork are deleted before the classwork itself. The results of these two
            // deletes are not checked, so the return value reflects only the final delete of the
            // classwork row.
            _dbh.ExecuteNonQuery(sqlDeleteResource);
            _dbh.ExecuteNonQuery(sqlDeletesend);
            return _dbh.Delete<Classwork>(classwork.Id);
        }

        //适用于课堂板书 头部图片base64存放在ImageBase64 返回文件名在ImagePath;
        public Classwork AddReturn(Classwork classwork)
        {
            // Sets the creation time on the object the caller passed in, so the caller sees the
            // new time on its own object as well.
            classwork.CreateTime = DateTime.Now;
            // The upload runs only when both a file name and base64 data are present. ImagePath is
            // then replaced by whatever name FileUtil.UploadFile returns, and that returned name
            // is the value that gets stored.
            if (!string.IsNullOrEmpty(classwork.ImagePath) && !string.IsNullOrEmpty(classwork.ImageBase64))
                classwork.ImagePath = FileUtil.UploadFile(classwork.ImageBase64, classwork.ImagePath);

            // After a successful insert, the row is read back by classwork.Id so the caller
            // receives the stored state. A failed insert and an empty read-back both return null.
            if (_dbh.Insert<Classwork>(classwork))
            {
                List<Classwork> list = _dbh.GetBySQL<Classwork>("Id = @Id", classwork.Id);
                if (list.Count != 0)
                {
                    return list[0];
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// 下发总批改
        /// </summary>
        /// <param name="classwork"></param>
        /// <param name="questionBank"></param>
        /// <returns></returns>
        public bool AddOverAll(Classwork classwork, QuestionBank questionBank)
        {
            // Creates a classwork from a question bank in four steps: reload the bank by Id, copy
            // its Mp3Path onto the classwork, insert the classwork, then copy each bank question
            // into a biz_questionsend row that points at the stored classwork.
            try
            {
                classwork.CreateTime = DateTime.Now;
                // When the Id matches no bank row, the questionBank object passed in is kept, and
                // its own Mp3Path and Id are used in the later steps.
                List<QuestionBank> bank = _dbh.GetBySQL<QuestionBank>(string.Format("Id = '{0}'", questionBank.Id));
                if (bank != null && bank.Count != 0)
                {
                    questionBank = bank[0];
                }
                classwork.Mp3Path = questionBank.Mp3Path;
                if (_dbh.Insert<Classwork>(classwork))
                {
                    // The read-back returns the stored classwork, and each Questionsend references
                    // that object. When the read-back is empty, no questions are copied, yet the
                    // method still returns true.
                    List<Classwork> list = _dbh.GetBySQL<Classwork>("Id = @Id", classwork.Id);
                    if (list.Count != 0)
                    {
                        Classwork classworkitem = list[0];
                        // Questions are read in Sort order and each Sort value is copied as well,
                        // so the sent questions keep the bank's order.
                        List<Question> question = _dbh.GetBySQL<Question>(string.Format("QuestionBank = '{0}' Order by Sort",
                            questionBank.Id));
                        foreach (var item in question)
                        {
                            Questionsend send = new Questionsend();
                            send.ChooseTrue = item.ChooseTrue;
                            send.Classwork = classworkitem;
                            send.Image = item.Image;
                            send.JudgmentTrue = item.JudgmentTrue;
                            send.MultipleChoice = item.MultipleChoice;
                            send.Name = item.Name;
                            send.Point = item.Point;
                            send.Sort = item.Sort;
                            send.Type = item.Type;
                            send.AnswerCount = item.AnswerCount;
                            // The first failed insert ends the method with false. The classwork
                            // and any questions inserted before it remain stored.
                            if (!_dbh.Insert<Questionsend>(send))
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception is printed through Debuger.Print with its stack trace and turned
                // into a false result.
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Lists the AFTERSCHOOL classwork of one class created within the last 30 days, newest
        /// first. Each row carries the creator's display name and two labels that describe the
        /// given student's state.
        /// </summary>
        public List<ClassWorkData> AndroidGetClassWork(int classId, int studentId)
        {
            // The {1} placeholder appears twice. Both correlated subqueries count this student's
            // db_resource rows for the row's classwork. SubmitStatus is '已提交' when any such rows
            // exist, and MarkStatus is '已批改' when any of them has a non-null EditTime. The creator
            // is found through two LEFT JOINs, from rbac_user.OriginalId to db_userinfo, so a
            // creator with no match gives a null CreateUserName and the row is still returned.
            string sql = @"SELECT t1.*, 
t3.Name as 'CreateUserName', 
( SELECT if( COUNT(*)> 0, '已提交', '未提交' ) FROM db_resource Where Classwork = t1.ID And Studend = '{1}' ) as 'SubmitStatus', 
( SELECT if( Count(*)>0 , '已批改', '未批改' ) FROM db_resource Where Classwork = t1.ID And Studend = '{1}' And EditTime IS NOT Null) as 'MarkStatus' 
FROM `biz_classwork` as t1 
LEFT JOIN rbac_user as t2 ON t1.CreateUser = t2.OriginalId 
LEFT JOIN db_userinfo as t3 ON t3.User = t2.Id 
WHERE t1.Class = '{0}' 
AND t1.Type = 'AFTERSCHOOL' 
And t1.CreateTime > '{2}'
Order By t1.CreateTime Desc";

            // The cutoff is the current time minus 30 days, written as 'yyyy-MM-dd HH:mm:ss'.
            // Because the time of day is kept, a run at 14:00 keeps rows created after 14:00
            // thirty days earlier. Both ids are ints and are inserted without quoting rules.
            sql = string.Format(sql, classId, studentId, DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss"));
            return _dbh.ExecuteAsEntityList<ClassWorkData>(sql);
        }

        /// <summary>
        /// Row shape for AndroidGetClassWork. It holds the t1.* classwork columns plus the three
        /// aliases the query adds: CreateUserName, SubmitStatus and MarkStatus.
        /// </summary>
        public class ClassWorkData
        {
            private int _id;
            private Class _class;
            private string _name;
            private DateTime _createtime;
            private DateTime? _endtime;
            private string _createUser;
            private string _type;

            /// <summary>
            /// These three fields are computed by the query. They are not columns of biz_classwork.
            /// </summary>
            private string _createUserName;
            private string _submitStatus;
            private string _markStatus;

            public int Id
            {
                get { return _id; }
                set { _id = value; }
            }
            public Class Class
            {
                get { return _class; }
                set { _class = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public DateTime CreateTime
            {
                get { return _createtime; }
                set { _createtime = value; }
            }
            public DateTime? EndTime
            {
                get { return _endtime; }
                set { _endtime = value; }
            }
            public string CreateUser
            {
                get { return _createUser; }
                set { _createUser = value; }
            }
            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }
            public string CreateUserName
            {
                get { return _createUserName; }
                set { _createUserName = value; }
            }
            public string SubmitStatus
            {
                get { return _submitStatus; }
                set { _submitStatus = value; }
            }
            public string MarkStatus
            {
                get { return _markStatus; }
                set { _markStatus = value; }
            }
        }

        /// <summary>
        /// Follows the same upload rule as AddReturn, but CreateTime is left as the caller supplied
        /// it and only the insert's success flag is returned.
        /// </summary>
        public bool AddClassWork(Classwork classwork)
        {
            if (!string.IsNullOrEmpty(classwork.ImagePath) && !string.IsNullOrEmpty(classwork.ImageBase64))
                classwork.ImagePath = FileUtil.UploadFile(classwork.ImageBase64, classwork.ImagePath);

            return _dbh.Insert<Classwork>(classwork);
        }
        /// <summary>
        /// 微信端获取老师发给本人的课后作业
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="createUser"></param>
        /// <returns></returns>
        public List<ClassworkStudent> GetClassworkByStudent(int classId, string createUser)
        {
            // HasRecovery counts db_resource rows for the classwork from any student, so a single
            // reply from anyone produces '已回复'. Only STUDENT-type rows of the given class and
            // creator from the last 30 days are kept, newest Id first.
            string sql = "SELECT t1.*, ( SELECT if( COUNT(*)> 0, '已回复', '未回复' ) FROM db_resource Where Classwork = t1.ID) as 'HasRecovery' FROM `biz_classwork` as t1 WHERE t1.Class = '{0}' And t1.CreateUser = '{1}' And t1.Type ='STUDENT' And t1.CreateTime >='{2}' Order by t1.Id DESC";
            // createUser is escaped because it goes inside quotes. classId is an int and is
            // formatted directly.
            sql = string.Format(sql, classId, EscapeSql(createUser), DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss"));
            return _dbh.ExecuteAsEntityList<ClassworkStudent>(sql);
        }

        /// <summary>
        /// 微信端获取发件箱课后作业
        /// </summary>
        /// <param name="stairs"></param>
        /// <returns></returns>
        public List<ClassworkStudent> GetClassworkByStairs(string stairs)
        {
            // CreateUser is matched with LIKE '%…%', so any creator string that contains stairs
            // matches. EscapeSql leaves % and _ alone, so those characters inside stairs act as
            // LIKE wildcards. An empty or null stairs produces '%%', which matches every non-null
            // creator.
            string sql = "SELECT t1.*, ( SELECT if( COUNT(*)> 0, '已回复', '未回复' ) FROM db_resource Where Classwork = t1.ID) as 'HasRecovery' FROM `biz_classwork` as t1 WHERE t1.CreateUser Like '%{0}%' And t1.Type ='STUDENT' And t1.CreateTime >='{1}' Order by t1.Id DESC";
            sql = string.Format(sql, EscapeSql(stairs), DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd HH:mm:ss"));
            return _dbh.ExecuteAsEntityList<ClassworkStudent>(sql);
        }

        /// <summary>
        /// 取得总批改资料
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public List<Classwork> GetClassOverAll(int classId, int studentId)
        {
            // Loads every OVERALL classwork of the class, newest first. It then fills per-row
            // totals for one student from three bulk queries, so it does not run one query per
            // classwork.
            List<Classwork> workList = _dbh.GetBySQL<Classwork>(string.Format("Class ='{0}' And Type ='OVERALL' Order By CreateTime Desc", classId));
            string ids = string.Empty;
            string userIds = string.Empty;
            // Both lists are built as quoted, comma-terminated strings; for example, Ids 5 and 9
            // give "'5','9',". The trailing comma is cut off below.
            foreach (var item in workList)
            {
                userIds += "'" + EscapeSql(item.CreateUser) + "',";
                ids += "'" + item.Id + "',";
            }
            // When there is no classwork, both strings are empty. Returning here keeps an empty
            // IN() out of the SQL that follows.
            if (ids == string.Empty)
                return new List<Classwork>();

            ids = ids.Substring(0, ids.Length - 1);
            userIds = userIds.Substring(0, userIds.Length - 1);

            // Only Id, ClassWork and Point are selected. That is enough to count the questions per
            // classwork and to sum their points.
            string sqlQuestion = string.Format("SELECT `Id`,`ClassWork`,`Point` FROM `biz_questionsend` WHERE ClassWork In({0}) Order by Sort", ids);
            List<QuestionsendRes> resQuestion = _dbh.ExecuteAsEntityList<QuestionsendRes>(sqlQuestion);
            string queIds = string.Empty;
            foreach (var item in resQuestion)
            {
                queIds += "'" + item.Id + "',";
            }
            // When classwork exists but none of it has questions, every row gets zero counts and
            // is returned as loaded. CreateUser is not replaced by a name, and Point and Status
            // are not filled.
            if (queIds == string.Empty)
            {
                foreach (var item in workList)
                {
                    item.Count = 0;
                    item.UseCount = 0;
                }
                return workList;
            }

            queIds = queIds.Substring(0, queIds.Length - 1);

            // Answer rows are limited to this student and to questions that belong to the loaded
            // classwork.
            string sqlResource = string.Format("SELECT ClassWork,QuestionSend,Studend,GetPoint,RePoint,EditTime FROM `db_resource` Where ClassWork In({0}) And QuestionSend In({1}) And Studend ='{2}'", ids, queIds, studentId);
            List<ResourceRes> resResource = _dbh.ExecuteAsEntityList<ResourceRes>(sqlResource);

            // Maps each creator's OriginalId to a display name in one query. Below, CreateUser is
            // overwritten with that name when one is found; otherwise it keeps the OriginalId.
            string sqlUser = string.Format("SELECT t1.OriginalId,t2.Name FROM `rbac_user` as t1 LEFT JOIN db_userinfo as t2 ON t1.Id = t2.User WHERE t1.OriginalId In({0})", userIds);
            List<UserRes> resUser = _dbh.ExecuteAsEntityList<UserRes>(sqlUser);

            foreach (var item in workList)
            {
                UserRes name = resUser.Find(delegate(UserRes e)
                {
                    return e.OriginalId == item.CreateUser;
                });
                if (name != null)
                    item.CreateUser = name.Name;

                List<QuestionsendRes> resWork = resQuestion.FindAll(delegate(QuestionsendRes e)
                {
                    return e.ClassWork == item.Id;
                });

                // Count is the number of sent questions that belong to this classwork.
                item.Count = resWork.Count;

                // Point is the sum of the question points, with null counted as zero. For example,
                // points 5, null and 10 give "15".
                decimal point = 0;
                foreach (var obj in resWork)
                {
                    point += obj.Point == null ? decimal.Zero : obj.Point.Value;
                }
                item.Point = point.ToString();

                List<ResourceRes> resource = resResource.FindAll(delegate(ResourceRes e)
                {
                    return e.ClassWork == item.Id;
                });
                if (resource.Count == 0)
                {
                    item.UseCount = 0;
                }
                // UseCount is the number of distinct questions this student has at least one
                // answer row for. For example, two rows for question 7 and one row for question 8
                // give 2.
                int studendUse = 0;
                var group = from x in resource
                            group x by x.QuestionSend;
                foreach (var obj in group)
                {
                    studendUse++;
                }

                item.UseCount = studendUse;


                //当checklist不为空 下面处理得分
                List<ResourceRes> check = resResource.FindAll(delegate(ResourceRes e)
                {
                    // An answer row counts as marked only when its EditTime is set.
                    return e.ClassWork == item.Id && e.Studend == studentId && e.EditTime != null;
                });
                if (check.Count != 0)
                {
                    // When marked rows exist, their GetPoint and RePoint are summed into strings,
                    // with null counted as zero, and Status becomes '已批改'. Otherwise Status is
                    // '未批改' and both point strings are left as they were loaded.
                    decimal getpoint = 0;
                    decimal repoint = 0;
                    foreach (var obj in check)
                    {
                        getpoint += obj.GetPoint == null ? decimal.Zero : obj.GetPoint.Value;
                        repoint += obj.RePoint == null ? decimal.Zero : obj.RePoint.Value;
                    }
                    item.GetPoint = getpoint.ToString();
                    item.RePoint = repoint.ToString();
                    item.Status = "已批改";
                }
                else
                {
                    item.Status = "未批改";
                }
            }
            return workList;
        }

        /// <summary>
        /// Minimal row for the biz_questionsend query in GetClassOverAll. Count is not among the
        /// columns that query selects.
        /// </summary>
        public class QuestionsendRes
        {
            public int Id { get; set; }
            public int ClassWork { get; set; }
            public decimal? Point { get; set; }
            public int Count { get; set; }
        }

        /// <summary>
        /// Minimal db_resource row used by GetClassOverAll. A non-null EditTime is what marks an
        /// answer as marked there.
        /// </summary>
        public class ResourceRes
        {
            public int ClassWork { get; set; }
            public int QuestionSend { get; set; }
            public int Studend { get; set; }
            public decimal? GetPoint { get; set; }
            public decimal? RePoint { get; set; }
            public DateTime? EditTime { get; set; }
        }

        /// <summary>
        /// Pairs an rbac_user OriginalId with the matching db_userinfo Name. Name can be null
        /// because of the LEFT JOIN.
        /// </summary>
        public class UserRes
        {
            public string OriginalId { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// 取得总批改题目
        /// </summary>
        /// <param name="classworkId"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public List<Questionsend> GetClassOverAllQuestionSend(int classworkId, int studentId)
        {
            // Returns every sent question of one classwork in Sort order, each labelled with this
            // student's answer state.
            List<Questionsend> questionList = _dbh.GetBySQL<Questionsend>(string.Format("ClassWork ='{0}' Order by Sort", classworkId));
            string ids = string.Empty;
            foreach (var item in questionList)
            {
                ids += "'" + item.Id + "',";
            }
            // A classwork with no questions returns an empty list, which keeps an empty IN() out
            // of the answer query.
            if (ids == string.Empty)
            {
                return new List<Questionsend>();
            }

            ids = ids.Substring(0, ids.Length - 1);

            // One query fetches the student's answers to all of these questions.
            string sql = string.Format("Select * From db_resource Where ClassWork = '{0}' And QuestionSend In({1}) And Studend ='{2}'",classworkId,ids,studentId);
            List<Resource> resourceList = _dbh.ExecuteAsEntityList<Resource>(sql);
            foreach (var question in questionList)
            {
                // Answers are matched to questions through each Resource's Questionsend reference.
                // Status is '已作答' when any answer exists. EditStatus comes from the first matching
                // row only: '已批阅' when that row has an EditTime, otherwise '未批阅'. Unanswered
                // questions get '未作答', and their EditStatus stays unset.
                List<Resource> questionResources = resourceList.FindAll(delegate(Resource e) { return e.Questionsend.Id == question.Id; });
                if (questionResources != null && questionResources.Count != 0)
                {
                    question.Status = "已作答";
                    if (questionResources[0].EditTime != null)
                    {
                        question.EditStatus = "已批阅";
                    }
                    else
                    {
                        question.EditStatus = "未批阅";
                    }
                }
                else
                {
                    question.Status = "未作答";
                }
            }
            return questionList;
        }

        /// <summary>
        /// 取得总批改题目(过滤选择判断题)
        /// </summary>
        /// <param name="classworkId"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public List<Questionsend> GetClassOverAllQuestionSendRe(int classworkId, int studentId)
        {
            // Loads the same data as GetClassOverAllQuestionSend. The list is then trimmed to the
            // choice and judgment questions that were answered wrongly or not answered at all.
            List<Questionsend> questionList = _dbh.GetBySQL<Questionsend>(string.Format("ClassWork ='{0}' Order by Sort", classworkId));
            string ids = string.Empty;
            foreach (var item in questionList)
            {
                ids += "'" + item.Id + "',";
            }
            if (ids == string.Empty)
            {
                return new List<Questionsend>();
            }

            ids = ids.Substring(0, ids.Length - 1);

            string sql = string.Format("Select * From db_resource Where ClassWork = '{0}' And QuestionSend In({1}) And Studend ='{2}'", classworkId, ids, studentId);
            List<Resource> resourceList = _dbh.ExecuteAsEntityList<Resource>(sql);
            // Items are removed from the list while it is being indexed. After each Remove, i is
            // stepped back so that the element which moved into slot i is checked next rather than
            // skipped. For example, [choice answered right, subjective, judgment answered wrong]
            // ends as [judgment answered wrong].
            for (int i = 0; i < questionList.Count; i++)
            {
                List<Resource> questionResources = resourceList.FindAll(delegate(Resource e) { return e.Questionsend.Id == questionList[i].Id; });

                // A choice question is dropped when the first answer row's Answer equals
                // ChooseTrue as an exact string match. Unanswered choice questions stay in the
                // list.
                if (questionList[i].Type == "选择题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        if (questionList[i].ChooseTrue == questionResources[0].Answer)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                    }
                }


                // A judgment question is dropped when the first answer's Judge equals
                // JudgmentTrue. Unanswered judgment questions stay in the list.
                if (questionList[i].Type == "判断题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        if (questionList[i].JudgmentTrue == questionResources[0].Judge)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                    }
                }

                // Subjective questions are dropped whatever the answer. A question whose Type
                // matches none of the three labels stays in the list.
                if (questionList[i].Type == "主观题")
                {
                    questionList.Remove(questionList[i]);
                    i = i - 1;
                    continue;
                }
            }
            return questionList;
        }

        /// <summary>
        /// 取得总批改题目(过滤选择判断题)
        /// </summary>
        /// <param name="studentworkid"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public List<Questionsend> GetStudentWorkOverAllQuestionSendRe(int studentworkid, int studentId)
        {
            // Applies the same trimming as GetClassOverAllQuestionSendRe, but questions and
            // answers are selected by their StudendWork column instead of ClassWork.
            List<Questionsend> questionList = _dbh.GetBySQL<Questionsend>(string.Format("StudendWork ='{0}' Order by Sort", studentworkid));
            string ids = string.Empty;
            foreach (var item in questionList)
            {
                ids += "'" + item.Id + "',";
            }
            if (ids == string.Empty)
            {
                return new List<Questionsend>();
            }
            ids = ids.Substring(0, ids.Length - 1);

            string sql = string.Format("Select * From db_resource Where StudendWork = '{0}' And QuestionSend In({1}) And Studend ='{2}'", studentworkid, ids, studentId);
            List<Resource> resourceList = _dbh.ExecuteAsEntityList<Resource>(sql);
            // The loop has the same step-back-after-Remove structure and the same three drop rules
            // as the ClassWork-based version.
            for (int i = 0; i < questionList.Count; i++)
            {
                List<Resource> questionResources = resourceList.FindAll(delegate(Resource e) { return e.Questionsend.Id == questionList[i].Id; });

                if (questionList[i].Type == "选择题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        if (questionList[i].ChooseTrue == questionResources[0].Answer)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                    }
                }


                if (questionList[i].Type == "判断题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        if (questionList[i].JudgmentTrue == questionResources[0].Judge)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                    }
                }

                if (questionList[i].Type == "主观题")
                {
                    questionList.Remove(questionList[i]);
                    i = i - 1;
                    continue;
                }
            }
            return questionList;
        }

        /// <summary>
        /// 取得总批改题目(过滤选择判断题)
        /// </summary>
        /// <param name="classworkId"></param>
        /// <param name="studentOid"></param>
        /// <returns></returns>
        public List<AfterQuestion> GetClassOverAllQuestionSendReWx(int classworkId, string studentOid)
        {
            // Returns a new list instead of the trimmed question list. Each entry is a choice or
            // judgment question the student answered wrongly, carrying that student's single
            // answer.
            List<AfterQuestion> newList = new List<AfterQuestion>();
            int studentId = 0;
            // studentOid is turned into the numeric db_studend Id. When it is empty or matches no
            // student, studentId stays 0 and the answer query filters on Studend ='0'.
            if (!string.IsNullOrEmpty(studentOid))
            {
                object sturesult = _dbh.ExecuteScalar(string.Format("Select Id From db_studend Where OriginalId = '{0}'", EscapeSql(studentOid)));
                studentId = sturesult == null ? 0 : (int)sturesult;
            }
            List<Questionsend> questionList = _dbh.GetBySQL<Questionsend>(string.Format("ClassWork ='{0}' Order by Sort", classworkId));
            string ids = string.Empty;
            foreach (var item in questionList)
            {
                ids += "'" + item.Id + "',";
            }
            if (ids == string.Empty)
            {
                return new List<AfterQuestion>();
            }

            ids = ids.Substring(0, ids.Length - 1);

            string sql = string.Format("Select * From db_resource Where ClassWork = '{0}' And QuestionSend In({1}) And Studend ='{2}'", classworkId, ids, studentId);
            List<Resource> resourceList = _dbh.ExecuteAsEntityList<Resource>(sql);
            // Only questions with at least one answer row can reach newList, so unanswered
            // questions are passed over. The removals exist only to steer the loop.
            for (int i = 0; i < questionList.Count; i++)
            {
                // Subjective questions are removed before their answers are looked up.
                if (questionList[i].Type == "主观题")
                {
                    questionList.Remove(questionList[i]);
                    i = i - 1;
                    continue;
                }
                List<Resource> questionResources = resourceList.FindAll(delegate(Resource e) { return e.Questionsend.Id == questionList[i].Id; });

                if (questionList[i].Type == "选择题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        // A correct answer removes the question. A wrong answer is copied into an
                        // AfterQuestion holding one AfterClassQuestionResource built from the
                        // first answer row.
                        if (questionList[i].ChooseTrue == questionResources[0].Answer)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                        else
                        {
                            AfterQuestion item = new AfterQuestion();
                            item.Id = questionList[i].Id;
                            item.Name = questionList[i].Name;
                            item.Type = questionList[i].Type;
                            item.QuestionPath = questionList[i].Image;
                            item.MultipleChoice = questionList[i].MultipleChoice;
                            item.ChooseTrue = questionList[i].ChooseTrue;
                            item.JudgmentTrue = questionList[i].JudgmentTrue;
                            item.Point = questionList[i].Point;
                            item.AnswerCount = questionList[i].AnswerCount;
                            item.ResourceList = new List<AfterClassQuestionResource>();
                            AfterClassQuestionResource answerResource = new AfterClassQuestionResource();
                            answerResource.Id = questionResources[0].Id;
                            // StudendOId is set from the caller's studentOid argument, not read
                            // from the answer row.
                            answerResource.StudendOId = studentOid;
                            answerResource.Answer = questionResources[0].Answer;
                            answerResource.Judge = questionResources[0].Judge;
                            answerResource.GetPoint = questionResources[0].GetPoint;
                            answerResource.ReAnswer = questionResources[0].ReAnswer;
                            answerResource.ReJudge = questionResources[0].ReJudge;
                            answerResource.RePoint = questionResources[0].RePoint;
                            answerResource.EditTime = questionResources[0].EditTime;
                            answerResource.QuestionSend = questionList[i].Id;
                            // The classwork Id is taken from the answer row's Classwork reference.
                            answerResource.Classwork = questionResources[0].Classwork.Id;
                            item.ResourceList.Add(answerResource);
                            newList.Add(item);
                        }
                    }
                }


                if (questionList[i].Type == "判断题")
                {
                    if (questionResources != null && questionResources.Count != 0)
                    {
                        // Judgment questions follow the same pattern, comparing Judge with
                        // JudgmentTrue.
                        if (questionList[i].JudgmentTrue == questionResources[0].Judge)
                        {
                            questionList.Remove(questionList[i]);
                            i = i - 1;
                            continue;
                        }
                        else
                        {
                            AfterQuestion item = new AfterQuestion();
                            item.Id = questionList[i].Id;
                            item.Name = questionList[i].Name;
                            item.Type = questionList[i].Type;
                            item.QuestionPath = questionList[i].Image;
                            item.MultipleChoice = questionList[i].MultipleChoice;
                            item.ChooseTrue = questionList[i].ChooseTrue;
                            item.JudgmentTrue = questionList[i].JudgmentTrue;
                            item.Point = questionList[i].Point;
                            item.AnswerCount = questionList[i].AnswerCount;
                            item.ResourceList = new List<AfterClassQuestionResource>();
                            AfterClassQuestionResource answerResource = new AfterClassQuestionResource();
                            answerResource.Id = questionResources[0].Id;
                            answerResource.StudendOId = studentOid;
                            answerResource.Answer = questionResources[0].Answer;
                            answerResource.Judge = questionResources[0].Judge;
                            answerResource.GetPoint = questionResources[0].GetPoint;
                            answerResource.ReAnswer = questionResources[0].ReAnswer;
                            answerResource.ReJudge = questionResources[0].ReJudge;
                            answerResource.RePoint = questionResources[0].RePoint;
                            answerResource.EditTime = questionResources[0].EditTime;
                            answerResource.QuestionSend = questionList[i].Id;
                            answerResource.Classwork = questionResources[0].Classwork.Id;
                            item.ResourceList.Add(answerResource);
                            newList.Add(item);
                        }
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// 取得总批改资料
        /// </summary>
        /// <param name="classworkId"></param>
        /// <param name="questionId"></param>
        /// <param name="studentId"></param>
        /// <returns></returns>
        public List<Resource> GetClassOverAllResource(int classworkId, int questionId, int studentId)
        {
            // Returns one student's answer rows for one sent question of one classwork.
            return _dbh.GetBySQL<Resource>(string.Format("ClassWork = '{0}' And QuestionSend ='{1}' And Studend ='{2}'", classworkId, questionId, studentId));
        }

        /// <summary>
        /// PC获取答疑板书
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="classOid"></param>
        /// <param name="userOid"></param>
        /// <returns></returns>
        public DataResult<OutWebClassBoard> GetClassBoard(int pagesize, int pageindex, string classOid, string userOid)
        {
            // Returns one page of BLACKBOARD classwork, optionally filtered by class and creator
            // OriginalIds, with each row's db_resource entries attached.
            DataResult<OutWebClassBoard> dataResult = new DataResult<OutWebClassBoard>();
            try
            {
                string sql = "SELECT t1.`Id`, t1.`Name`, t1.`CreateTime` FROM `biz_classwork` as t1 LEFT JOIN db_class as t2 ON t1.Class = t2.Id LEFT JOIN rbac_user as t3 ON t1.CreateUser = t3.OriginalId";
                string sqlCount = "SELECT Count(*) FROM `biz_classwork` as t1 LEFT JOIN db_class as t2 ON t1.Class = t2.Id LEFT JOIN rbac_user as t3 ON t1.CreateUser = t3.OriginalId";
                // The '1=1' lets each optional filter be appended with a leading And. The page
                // query and the count query share the same filter text, so RowCount reflects the
                // filtered total.
                string sqlFlag = " Where 1=1 And t1.Type ='BLACKBOARD' ";
                if (!string.IsNullOrEmpty(classOid))
                {
                    sqlFlag += string.Format(" And t2.OriginalId ='{0}' ", EscapeSql(classOid));
                }
                if (!string.IsNullOrEmpty(userOid))
                {
                    sqlFlag += string.Format(" And t3.OriginalId ='{0}' ", EscapeSql(userOid));
                }
                // Uses LIMIT offset,count with offset (pageindex - 1) * pagesize. For example,
                // pageindex 3 and pagesize 10 give LIMIT 20,10, which covers rows 21 to 30 counted
                // from 1.
                string sqlOrder = "Order by t1.`Id` DESC LIMIT " + string.Format("{0},{1}", ((pageindex - 1) * pagesize).ToString(), pagesize.ToString());
                sql = sql + sqlFlag + sqlOrder;
                dataResult.DataList = _dbh.ExecuteAsEntityList<OutWebClassBoard>(sql);

                // RowCount is the count query's scalar result, converted through ToString and
                // int.Parse.
                dataResult.RowCount = int.Parse(_dbh.ExecuteScalar(sqlCount + sqlFlag).ToString());
                string ids = string.Empty;
                foreach (var item in dataResult.DataList)
                {
                    ids += "'" + item.Id + "',";
                }

                // The resource query runs only when the page has rows, so its IN list is never
                // empty.
                if (ids != string.Empty)
                {
                    ids = ids.Substring(0, ids.Length - 1);
                    // The LEFT JOIN to db_studend supplies each resource's student OriginalId as
                    // StuOriginalId, which is null when no student matches.
                    string sqlWorkId = string.Format("SELECT t1.`Id`, t1.`Classwork`, t2.`OriginalId` as `StuOriginalId`, t1.`ResourcePath` FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.Studend = t2.Id WHERE Classwork In ({0})", ids);
                    List<BoardResource> res = _dbh.ExecuteAsEntityList<BoardResource>(sqlWorkId);
                    foreach (var item in dataResult.DataList)
                    {
                        // Ids are compared as strings. A row with no resources receives an empty
                        // list from FindAll.
                        item.ResourceList = res.FindAll(delegate(BoardResource e) { return e.Classwork.ToString() == item.Id.ToString(); });
                    }
                }
                return dataResult;
            }
            catch (Exception)
            {
                // Any exception discards whatever was already loaded and returns a new, unfilled
                // DataResult.
                return new DataResult<OutWebClassBoard>();
            }
        }

        /// <summary>
        /// Page row for GetClassBoard and GetClassWork. Id, Name and CreateTime come from
        /// biz_classwork; ResourceList holds the matched resources.
        /// </summary>
        public class OutWebClassBoard
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public DateTime CreateTime { get; set; }
            public List<BoardResource> ResourceList { get; set; }
        }

        /// <summary>
        /// One db_resource entry of a classwork: its own Id, the classwork Id, the student's
        /// OriginalId and the stored file path.
        /// </summary>
        public class BoardResource
        {
            public int Id { get; set; }
            public int Classwork { get; set; }
            public string StuOriginalId { get; set; }
            public string ResourcePath { get; set; }
        }

        /// <summary>
        /// PC获取课堂作业
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="classOid"></param>
        /// <param name="userOid"></param>
        /// <returns></returns>
        public DataResult<OutWebClassBoard> GetClassWork(int pagesize, int pageindex, string classOid, string userOid)
        {
            // Identical to GetClassBoard, except that it pages rows whose Type is 'CLASSROOM'.
            DataResult<OutWebClassBoard> dataResult = new DataResult<OutWebClassBoard>();
            try
            {
                string sql = "SELECT t1.`Id`, t1.`Name`, t1.`CreateTime` FROM `biz_classwork` as t1 LEFT JOIN db_class as t2 ON t1.Class = t2.Id LEFT JOIN rbac_user as t3 ON t1.CreateUser = t3.OriginalId";
                string sqlCount = "SELECT Count(*) FROM `biz_classwork` as t1 LEFT JOIN db_class as t2 ON t1.Class = t2.Id LEFT JOIN rbac_user as t3 ON t1.CreateUser = t3.OriginalId";
                string sqlFlag = " Where 1=1 And t1.Type ='CLASSROOM' ";
                if (!string.IsNullOrEmpty(classOid))
                {
                    sqlFlag += string.Format(" And t2.OriginalId ='{0}' ", EscapeSql(classOid));
                }
                if (!string.IsNullOrEmpty(userOid))
                {
                    sqlFlag += string.Format(" And t3.OriginalId ='{0}' ", EscapeSql(userOid));
                }
                // Uses the same paging arithmetic as GetClassBoard: the offset is (pageindex - 1)
                // * pagesize.
                string sqlOrder = "Order by t1.`Id` DESC LIMIT " + string.Format("{0},{1}", ((pageindex - 1) * pagesize).ToString(), pagesize.ToString());
                sql = sql + sqlFlag + sqlOrder;
                dataResult.DataList = _dbh.ExecuteAsEntityList<OutWebClassBoard>(sql);

                dataResult.RowCount = int.Parse(_dbh.ExecuteScalar(sqlCount + sqlFlag).ToString());
                string ids = string.Empty;
                foreach (var item in dataResult.DataList)
                {
                    ids += "'" + item.Id + "',";
                }

                if (ids != string.Empty)
                {
                    ids = ids.Substring(0, ids.Length - 1);
                    string sqlWorkId = string.Format("SELECT t1.`Id`, t1.`Classwork`, t2.`OriginalId` as `StuOriginalId`, t1.`ResourcePath` FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.Studend = t2.Id WHERE Classwork In ({0})", ids);
                    List<BoardResource> res = _dbh.ExecuteAsEntityList<BoardResource>(sqlWorkId);
                    foreach (var item in dataResult.DataList)
                    {
                        item.ResourceList = res.FindAll(delegate(BoardResource e) { return e.Classwork.ToString() == item.Id.ToString(); });
                    }
                }
                return dataResult;
            }
            catch (Exception)
            {
                return new DataResult<OutWebClassBoard>();
            }
        }

        /// <summary>
        /// PC获取课后作业
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="classOid"></param>
        /// <param name="userOid"></param>
        /// <param name="studentOid"></param>
        /// <param name="childData"></param>
        /// <returns></returns>
        public DataResult<OutWebAfterClass> GetAfterClassWork(int pagesize, int pageindex, string classOid, string userOid, string studentOid,int childData)
        {
            // Returns one page of AFTERSCHOOL and OVERALL classwork together, with statistics for
            // each row: total points, question and student counts, the number of students who
            // submitted, an average score and a marking status. A childData of 0 returns only
            // these summaries. Any other value also fills QuestionList for OVERALL rows or
            // ResourceList for the others, and when a student is given it adds RePoint and ReRate.
            DataResult<OutWebAfterClass> dataResult = new DataResult<OutWebAfterClass>();
            try
            {
                int studentId = 0;
                if (!string.IsNullOrEmpty(studentOid))
                {
                    object sturesult = _dbh.ExecuteScalar(string.Format("Select Id From db_studend Where OriginalId = '{0}'", EscapeSql(studentOid)));
                    studentId = sturesult == null ? 0 : (int)sturesult;
                }
                // classOid is first treated as a class OriginalId. When a class matches, it is
                // replaced by that class's numeric Id. When nothing matches, it keeps the value
                // given and is used directly as the Class value in the filters below.
                List<Raltador.Classroom.Model.Db.Class> cla = _dbh.GetBySQL<Raltador.Classroom.Model.Db.Class>(string.Format("OriginalId = '{0}'", EscapeSql(classOid)));
                if (cla != null && cla.Count != 0)
                {
                    classOid = cla[0].Id.ToString();
                }
                int countstudent = 0;
                if (!string.IsNullOrEmpty(classOid))
                {
                    object r = _dbh.ExecuteScalar(string.Format("SELECT COUNT(*) FROM `db_studend` WHERE Class = '{0}'", EscapeSql(classOid)));
                    // countstudent is the number of db_studend rows in the class. For OVERALL rows
                    // it is used both for the student count and for the fully-marked total.
                    countstudent = r == null ? 0 : int.Parse(r.ToString());
                }

                dataResult.DataList = new List<OutWebAfterClass>();

                int count = 0;
                string sort = "";
                string sql = " 1=1 And Type ='AFTERSCHOOL'";

                string sortSymbol = " OR ";
                string sql2 = " 1=1 And Type ='OVERALL'";
                if (!string.IsNullOrEmpty(classOid))
                {
                    sql += string.Format(" And Class = '{0}' ", EscapeSql(classOid));
                    sql2 += string.Format(" And Class = '{0}' ", EscapeSql(classOid));
                }
                if (!string.IsNullOrEmpty(userOid))
                {
                    sql += string.Format(" And CreateUser = '{0}' ", EscapeSql(userOid));
                    sql2 += string.Format(" And CreateUser = '{0}' ", EscapeSql(userOid));
                }

                // In SQL, AND binds tighter than OR, so the combined condition reads as
                // (AFTERSCHOOL plus filters) OR (OVERALL plus filters). This is why each half
                // repeats the class and creator filters. The Order By is appended to the condition
                // text passed to GetPageBySQL, which also returns the unpaged total through count.
                sort = sql + sortSymbol + sql2 + " Order By CreateTime Desc";
                List<Classwork> worklist = _dbh.GetPageBySQL<Classwork>(pagesize ,pageindex, out count ,sort);

                // Rows are split by Type. OVERALL rows reach their answers through
                // biz_questionsend; every other row attaches db_resource rows directly by
                // Classwork.
                List<Classwork> overallList = worklist.FindAll(delegate(Classwork e) { return e.Type == "OVERALL"; });
                string ids = string.Empty;
                List<Questionsend> questionList = new List<Questionsend>();
                List<AfterClassQuestionResource> resourceList = new List<AfterClassQuestionResource>();
                foreach (var item in overallList)
                {
                    ids += "'" + item.Id + "',";
                }
                if (!string.IsNullOrEmpty(ids))
                {
                    ids = ids.Substring(0, ids.Length - 1);
                    // The questions of all OVERALL rows on the page are loaded in one query, in
                    // Sort order.
                    questionList = _dbh.GetBySQL<Questionsend>("ClassWork In(" + ids + ") Order by Sort ");
                }
                string qids = string.Empty;
                foreach (var item in questionList)
                {
                    qids += "'" + item.Id + "',";
                }
                if (!string.IsNullOrEmpty(qids))
                {
                    qids = qids.Substring(0, qids.Length - 1);
                    string sqlQuestion = "";
                    // Studend is aliased to the student's Name and StudendOId to the OriginalId.
                    // Filtering by student happens later in memory, not in this SQL.
                    sqlQuestion = string.Format("SELECT t1.Id, t2.Name as Studend, t2.OriginalId as StudendOId, t1.ResourcePath, t1.Answer, t1.Judge, t1.GetPoint,t1.ReAnswer,t1.ReJudge,t1.RePoint,t1.EditTime, t3.AnswerCount,t1.QuestionSend,t1.Classwork FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.Studend = t2.Id LEFT JOIN biz_questionsend as t3 ON t1.QuestionSend = t3.Id WHERE t1.QuestionSend IN({0})", qids);
                    resourceList = _dbh.ExecuteAsEntityList<AfterClassQuestionResource>(sqlQuestion);
                }

                string cids = string.Empty;
                List<Classwork> classList = worklist.FindAll(delegate(Classwork e) { return e.Type != "OVERALL"; });
                List<AfterClassResource> listresource = new List<AfterClassResource>();
                foreach (var item in classList)
                {
                    cids += "'" + item.Id + "',";
                }
                if (!string.IsNullOrEmpty(cids))
                {
                    cids = cids.Substring(0, cids.Length - 1);
                    string sqlclasswork = "";
                    // The same aliasing applies here. Rows are loaded for every non-OVERALL
                    // classwork on the page.
                    sqlclasswork = string.Format("SELECT t1.Id, t2.Name as Studend,t2.OriginalId as StudendOId, t1.ResourcePath, t1.EditTime,t1.Classwork FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.Studend = t2.Id WHERE t1.Classwork IN({0})", cids);
                    listresource = _dbh.ExecuteAsEntityList<AfterClassResource>(sqlclasswork);
                }

                // Both branches compute the same summary fields. The else branch also builds the
                // detail lists and the re-answer figures.
                if (childData == 0)
                {
                    foreach (var item in worklist)
                    {
                        OutWebAfterClass data = new OutWebAfterClass();
                        data.Id = item.Id;
                        data.Name = item.Name;
                        data.Type = item.Type;
                        data.Mp3Path = item.Mp3Path;
                        data.CreateTime = item.CreateTime;
                        data.QuestionList = new List<AfterQuestion>();
                        data.ResourceList = new List<AfterClassResource>();
                        if (item.Type == "OVERALL")
                        {
                            data.Point = 0;
                            double Point = 0;
                            List<Questionsend> questions = questionList.FindAll(delegate(Questionsend e) { return e.Classwork.Id == item.Id; });
                            int totalCount = 0;
                            // totalCount is the number of marked answers a fully marked row would
                            // have, countstudent × questions. For example, 30 students and 5
                            // questions give 150.
                            totalCount = countstudent * questions.Count;
                            int edit = 0;
                            int pathnumber = 0;
                            int thispath = 0;
                            foreach (var question in questions)
                            {
                                // data.Point adds up each question's Point, parsed from its text
                                // form.
                                data.Point += double.Parse(question.Point.ToString());
                                List<AfterClassQuestionResource> resources = resourceList.FindAll(delegate(AfterClassQuestionResource e) { return e.Classwork == item.Id && e.QuestionSend == question.Id; });
                                // edit counts marked answers from every student. thispath counts
                                // only the given student's marked answers.
                                edit += resources.FindAll(delegate(AfterClassQuestionResource e) { return e.EditTime != null; }).Count;
                                if (!string.IsNullOrEmpty(studentOid)) thispath += resources.FindAll(delegate(AfterClassQuestionResource e) { return e.EditTime != null && e.StudendOId == studentOid; }).Count;
                                foreach (var qr in resources)
                                {
                                    if (qr.GetPoint != null)
                                    {
                                        Point += double.Parse(qr.GetPoint.ToString());
                                    }
                                }
                                var group = from x in resources
                                            group x by x.StudendOId;
                                // pathnumber keeps the largest number of distinct students who
                                // answered any single question. For example, 3 students on
                                // question 1 and 5 on question 2 give 5.
                                pathnumber = group.ToList().Count > pathnumber ? group.ToList().Count : pathnumber;
                            }
                            data.PathCount = pathnumber;
                            data.QuestionCount = questions.Count;
                            data.StudentCount = countstudent;
                            // AvgPoint divides the sum of every GetPoint by that student count,
                            // shown to two decimals. For example, 180 points over 4 students gives
                            // "45.00". It is "0" when nobody answered.
                            if (data.PathCount != 0) data.AvgPoint = (Point / double.Parse(data.PathCount.ToString())).ToString("0.00"); else data.AvgPoint = "0";
                            if (string.IsNullOrEmpty(studentOid))
                            {
                                // With no student given: no marked answers gives '未批改', all
                                // totalCount answers marked gives '已批改', and anything in between
                                // gives '已批中'. For example, with 30 students and 5 questions, 40
                                // marked answers gives '已批中'.
                                if (edit == 0)
                                {
                                    data.Status = "未批改";
                                }
                                if (edit != 0 && edit != totalCount)
                                {
                                    data.Status = "已批中";
                                }
                                if (edit != 0 && edit == totalCount)
                                {
                                    data.Status = "已批改";
                                }
                            }
                            else
                            {
                                // For one student, '已批改' requires the marked-answer count to equal
                                // the number of questions. Any other non-zero count sets no
                                // Status.
                                if (thispath == 0)
                                {
                                    data.Status = "未批改";
                                }
                                if (thispath != 0 && thispath == questions.Count)
                                {
                                    data.Status = "已批改";
                                }
                            }
                        }
                        else
                        {
                            data.Point = 0;
                            // A non-OVERALL classwork counts as one question. PathCount is the
                            // number of distinct students who have a db_resource row for it.
                            data.QuestionCount = 1;
                            data.StudentCount = countstudent;
                            data.PathCount = 0;
                            data.AvgPoint = "0";
                            int thispath = 0;
                            List<AfterClassResource> resources = listresource.FindAll(delegate(AfterClassResource e) { return e.Classwork == item.Id; });
                            var group = from x in resources
                                        group x by x.StudendOId;
                            data.PathCount = group.ToList().Count;
                            int checklist = resources.FindAll(delegate(AfterClassResource e) { return e.EditTime != null; }).Count;
                            if (!string.IsNullOrEmpty(studentOid)) thispath += resources.FindAll(delegate(AfterClassResource e) { return e.EditTime != null && e.StudendOId == studentOid; }).Count;
                            if (string.IsNullOrEmpty(studentOid))
                            {
                                if (checklist == 0)
                                {
                                    data.Status = "未批改";
                                }
                                // checklist is compared with the number of rows submitted, not
                                // with the class size. For example, a classwork with two
                                // submissions that are both marked is '已批改' even if the rest of
                                // the class never submitted.
                                if (checklist != 0 && checklist != resources.Count)
                                {
                                    data.Status = "已批中";
                                }
                                if (checklist != 0 && checklist == resources.Count)
                                {
                                    data.Status = "已批改";
                                }
                            }
                            else
                            {
                                if (thispath == 0)
                                {
                                    data.Status = "未批改";
                                }
                                // For one student, any marked row makes thispath at least 1, which
                                // gives '已批改'.
                                if (thispath != 0 && thispath >= data.QuestionCount)
                                {
                                    data.Status = "已批改";
                                }
                            }
                        }
                        dataResult.DataList.Add(data);
                    }
                }
                else
                {
                    foreach (var item in worklist)
                    {
                        OutWebAfterClass data = new OutWebAfterClass();
                        data.Id = item.Id;
                        data.Name = item.Name;
                        data.Type = item.Type;
                        data.Mp3Path = item.Mp3Path;
                        data.CreateTime = item.CreateTime;
                        data.QuestionList = new List<AfterQuestion>();
                        data.ResourceList = new List<AfterClassResource>();
                        if (item.Type == "OVERALL")
                        {
                            data.Point = 0;
                            double Point = 0;
                            List<Questionsend> questions = questionList.FindAll(delegate(Questionsend e) { return e.Classwork.Id == item.Id; });
                            int totalCount = 0;
                            totalCount = countstudent * questions.Count;
                            int edit = 0;
                            int pathnumber = 0;
                            int thispath = 0;
                            foreach (var question in questions)
                            {
                                data.Point += double.Parse(question.Point.ToString());
                                List<AfterClassQuestionResource> resources = resourceList.FindAll(delegate(AfterClassQuestionResource e) { return e.Classwork == item.Id && e.QuestionSend == question.Id; });
                                edit += resources.FindAll(delegate(AfterClassQuestionResource e) { return e.EditTime != null; }).Count;
                                if (!string.IsNullOrEmpty(studentOid)) thispath += resources.FindAll(delegate(AfterClassQuestionResource e) { return e.EditTime != null && e.StudendOId == studentOid; }).Count;
                                foreach (var qr in resources)
                                {
                                    if (qr.GetPoint != null)
                                    {
                                        Point += double.Parse(qr.GetPoint.ToString());
                                    }
                                }
                                var group = from x in resources
                                            group x by x.StudendOId;
                                pathnumber = group.ToList().Count > pathnumber ? group.ToList().Count : pathnumber;

                                // Each question is also copied into an AfterQuestion. Its
                                // ResourceList holds only the given student's answers, or every
                                // answer when no student is given.
                                AfterQuestion qdetail = new AfterQuestion();
                                qdetail.Id = question.Id;
                                qdetail.Name = question.Name;
                                qdetail.Type = question.Type;
                                qdetail.QuestionPath = question.Image;
                                qdetail.MultipleChoice = question.MultipleChoice;
                                qdetail.ChooseTrue = question.ChooseTrue;
                                qdetail.JudgmentTrue = question.JudgmentTrue;
                                qdetail.Point = question.Point;
                                qdetail.AnswerCount = question.AnswerCount;
                                if (!string.IsNullOrEmpty(studentOid)) qdetail.ResourceList = resources.FindAll(delegate(AfterClassQuestionResource e) { return e.StudendOId == studentOid; });
                                else qdetail.ResourceList = resources;
                                data.QuestionList.Add(qdetail);
                            }
                            if (!string.IsNullOrEmpty(studentOid))
                            {
                                decimal thisget = 0;
                                decimal thisre = 0;
                                foreach (var q in data.QuestionList)
                                {
                                    if (q.ResourceList != null && q.ResourceList.Count != 0)
                                    {
                                        // Re-answer scoring for one student counts a choice or
                                        // judgment question when its first answer is wrong and
                                        // that answer's GetPoint is exactly 0. A null GetPoint
                                        // does not qualify.
                                        if (q.Type == "选择题" && q.ChooseTrue != q.ResourceList[0].Answer && q.ResourceList[0].GetPoint == 0)
                                        {
                                            // thisre adds the question's full Point, and thisget
                                            // adds the RePoint earned on the re-answer, with null
                                            // counted as zero.
                                            thisre += q.Point;
                                            thisget += q.ResourceList[0].RePoint == null ? decimal.Zero : q.ResourceList[0].RePoint.Value;
                                        }
                                        if (q.Type == "判断题" && q.JudgmentTrue != q.ResourceList[0].Judge && q.ResourceList[0].GetPoint == 0)
                                        {
                                            thisre += q.Point;
                                            thisget += q.ResourceList[0].RePoint == null ? decimal.Zero : q.ResourceList[0].RePoint.Value;
                                        }
                                    }
                                }
                                data.RePoint = double.Parse(thisget.ToString());
                                // ReRate is thisget / thisre as a percentage. For example, 3
                                // earned out of 10 gives "30.00%". With no qualifying questions
                                // the result is "0.00%".
                                data.ReRate = thisre == 0 ? "0.00%" : (double.Parse(thisget.ToString()) / double.Parse(thisre.ToString()) * 100).ToString("0.00") + "%";
                            }
                            data.PathCount = pathnumber;
                            data.QuestionCount = questions.Count;
                            data.StudentCount = countstudent;
                            // AvgPoint is computed as in the summary branch.
                            if (data.PathCount != 0) data.AvgPoint = (Point / double.Parse(data.PathCount.ToString())).ToString("0.00"); else data.AvgPoint = "0";
                            if (string.IsNullOrEmpty(studentOid))
                            {
                                if (edit == 0)
                                {
                                    data.Status = "未批改";
                                }
                                if (edit != 0 && edit != totalCount)
                                {
                                    data.Status = "已批中";
                                }
                                if (edit != 0 && edit == totalCount)
                                {
                                    data.Status = "已批改";
                                }
                            }
                            else
                            {
                                if (thispath == 0)
                                {
                                    data.Status = "未批改";
                                }
                                // For one student, the status rule is the same as in the summary
                                // branch.
                                if (thispath != 0 && thispath == questions.Count)
                                {
                                    data.Status = "已批改";
                                }
                            }
                        }
                        else
                        {
                            data.Point = 0;
                            data.QuestionCount = 1;
                            data.StudentCount = countstudent;
                            data.PathCount = 0;
                            data.AvgPoint = "0";
                            int thispath = 0;
                            List<AfterClassResource> resources = listresource.FindAll(delegate(AfterClassResource e) { return e.Classwork == item.Id; });
                            var group = from x in resources
                                        group x by x.StudendOId;
                            data.PathCount = group.ToList().Count;
                            // ResourceList holds the student's own rows when studentOid is given,
                            // and every row of the classwork otherwise.
                            if (!string.IsNullOrEmpty(studentOid)) data.ResourceList = resources.FindAll(delegate(AfterClassResource e) { return e.StudendOId == studentOid; });
                            else data.ResourceList = resources;
                            int checklist = resources.FindAll(delegate(AfterClassResource e) { return e.EditTime != null; }).Count;
                            if (!string.IsNullOrEmpty(studentOid)) thispath += resources.FindAll(delegate(AfterClassResource e) { return e.EditTime != null && e.StudendOId == studentOid; }).Count;
                            if (string.IsNullOrEmpty(studentOid))
                            {
                                if (checklist == 0)
                                {
                                    data.Status = "未批改";
                                }
                                if (checklist != 0 && checklist != resources.Count)
                                {
                                    data.Status = "已批中";
                                }
                                if (checklist != 0 && checklist == resources.Count)
                                {
                                    data.Status = "已批改";
                                }
                            }
                            else
                            {
                                if (thispath == 0)
                                {
                                    data.Status = "未批改";
                                }
                                if (thispath != 0 && thispath >= data.QuestionCount)
                                {
                                    data.Status = "已批改";
                                }
                            }
                        }
                        dataResult.DataList.Add(data);
                    }
                }
                // RowCount is the total returned by GetPageBySQL, not the number of rows on this
                // page.
                dataResult.RowCount = count;
            }
            catch (Exception)
            {
                // Any exception yields a new, unfilled DataResult.
                return new DataResult<OutWebAfterClass>();
            }
            return dataResult;
        }

        /// <summary>
        /// Saves a student's answer by inserting a new row or updating the existing one. The Bool's
        /// Message carries the row Id on success and a reason on failure.
        /// </summary>
        public Bool AddResource(Resource resource, string StudentOId)
        {
            Bool dataResult = new Bool();
            try
            {
                int studentId = 0;
                // The student is resolved from StudentOId. An unknown student ends the call with
                // '没有找到此学生'.
                List<Studend> studentlist = _dbh.GetBySQL<Studend>(string.Format("OriginalId = '{0}'", EscapeSql(StudentOId)));
                if (studentlist != null && studentlist.Count != 0)
                {
                    studentId = studentlist[0].Id;
                }
                else
                {
                    dataResult.Result = false;
                    dataResult.Message = "没有找到此学生";
                    return dataResult;
                }
                if (resource.Id == 0)
                {
                    // When Id is 0, an existing row for the same classwork, sent question and
                    // student is looked up first, so a repeat submission updates that row instead
                    // of adding a second one. This lookup reads resource.Classwork and
                    // resource.Questionsend, so both must be set by the caller.
                    List<Resource> resultlist = _dbh.GetBySQL<Resource>(string.Format("Classwork ='{0}' And QuestionSend = '{1}' And Studend = '{2}'", resource.Classwork.Id, resource.Questionsend.Id, studentId));
                    if (resultlist != null && resultlist.Count != 0)
                    {
                        resource.Id = resultlist[0].Id;
                    }
                }
                // The Studend reference is replaced by the resolved Id, so any student the caller
                // placed on the resource is ignored.
                resource.Studend = new Studend() { Id = studentId };
                if (resource.Id == 0)
                {
                    //适用于课后作业 头部图片base64存放在ResourceBase64 返回文件名在ResourcePath;
                    if (!string.IsNullOrEmpty(resource.ResourcePath) && !string.IsNullOrEmpty(resource.ResourceBase64))
                        resource.ResourcePath = FileUtil.UploadFile(resource.ResourceBase64, resource.ResourcePath);

                    // A new row gets the current time as CreateTime before it is inserted.
                    resource.CreateTime = DateTime.Now;
                    bool result = _dbh.Insert<Resource>(resource);
                    
                    if (!result)
                    {
                        dataResult.Result = false;
                        dataResult.Message = "新增失败";
                    }
                    else
                    {
                        // On success, Message holds the Id read back from the database, or is
                        // empty when the read-back finds nothing.
                        List<Resource> resultlist = _dbh.GetBySQL<Resource>("Id = @Id", resource.Id);
                        dataResult.Result = true;
                        if (resultlist != null && resultlist.Count != 0)
                            dataResult.Message = resultlist[0].Id.ToString();
                        else
                            dataResult.Message = "";
                    }
                }
                else
                {
                    // An update requires the stored row to belong to this student and to have no
                    // EditTime yet, so an answer that has already been marked cannot be changed.
                    List<Resource> resultlist = _dbh.GetBySQL<Resource>(string.Format("Id ='{0}'", resource.Id));
                    if (resultlist != null && resultlist.Count != 0)
                    {
                        if (resultlist[0].Studend == null || resultlist[0].Studend.Id != studentId)
                        {
                            dataResult.Result = false;
                            dataResult.Message = "编辑失败,此答案不属于此学生";
                            return dataResult;
                        }
                        if (resultlist[0].EditTime != null)
                        {
                            dataResult.Result = false;
                            dataResult.Message = "编辑失败,此答案已批改";
                            return dataResult;
                        }
                    }
                    //适用于课后作业 头部图片base64存放在ResourceBase64 返回文件名在ResourcePath;
                    if (!string.IsNullOrEmpty(resource.ResourcePath) && !string.IsNullOrEmpty(resource.ResourceBase64))
                        resource.ResourcePath = FileUtil.UploadFile(resource.ResourceBase64, resource.ResourcePath);

                    // Only Answer and ResourcePath are copied onto the stored row. The other
                    // fields of the incoming resource, Judge among them, are not written.
                    resultlist[0].Answer = resource.Answer;
                    resultlist[0].ResourcePath = resource.ResourcePath;
                    bool result = _dbh.Update<Resource>(resultlist[0]);
                    if (!result)
                    {
                        dataResult.Result = false;
                        dataResult.Message = "编辑失败";
                    }
                    else
                    {
                        dataResult.Result = true;
                        dataResult.Message = resource.Id.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                dataResult.Result = false;
                // An exception becomes a failed result whose Message contains the exception text
                // and its stack trace.
                dataResult.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            return dataResult;
        }

        /// <summary>
        /// Stores a student's re-answer, ReAnswer and ReJudge, on an existing row owned by that
        /// student. EditTime is not checked here. When the row is missing or belongs to another
        /// student, nothing is written and neither Result nor Message is set on the returned Bool.
        /// </summary>
        public Bool UpdateResource(Resource resource, string StudentOId)
        {
            Bool dataResult = new Bool();
            try
            {
                int studentId = 0;
                List<Studend> studentlist = _dbh.GetBySQL<Studend>(string.Format("OriginalId = '{0}'", EscapeSql(StudentOId)));
                if (studentlist != null && studentlist.Count != 0)
                {
                    studentId = studentlist[0].Id;
                }
                else
                {
                    dataResult.Result = false;
                    dataResult.Message = "没有找到此学生";
                    return dataResult;
                }
                resource.Studend = new Studend() { Id = studentId };
                List<Resource> resultlist = _dbh.GetBySQL<Resource>(string.Format("Id ='{0}'", resource.Id));
                // Ownership is checked by comparing the stored row's Studend Id with the Id
                // resolved from StudentOId.
                if (resultlist != null && resultlist.Count != 0 && resultlist[0].Studend != null && resultlist[0].Studend.Id == studentId)
                {
                    resultlist[0].ReAnswer = resource.ReAnswer;
                    resultlist[0].ReJudge = resource.ReJudge;
                    bool result = _dbh.Update<Resource>(resultlist[0]);
                    if (!result)
                    {
                        dataResult.Result = false;
                        dataResult.Message = "编辑失败";
                    }
                    else
                    {
                        dataResult.Result = true;
                        dataResult.Message = resource.Id.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                dataResult.Result = false;
                dataResult.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            return dataResult;
        }

        /// <summary>
        /// 微信端用 课后作业详情
        /// </summary>
        public class ClassworkStudent
        {
            /// <summary>
            /// Backing fields for the rows returned by GetClassworkByStudent and
            /// GetClassworkByStairs. HasRecovery below receives the query's computed '已回复' or '未回复'
            /// column.
            /// </summary>
            private int _id;
            private Class _class;
            private string _name;
            private DateTime _createtime;
            private DateTime? _endtime;
            private string _createUser;
            private string _type;
            private string _imagePath;
            public int Id
            {
                get { return _id; }
                set { _id = value; }
            }
            public Class Class
            {
                get { return _class; }
                set { _class = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public DateTime CreateTime
            {
                get { return _createtime; }
                set { _createtime = value; }
            }
            public DateTime? EndTime
            {
                get { return _endtime; }
                set { _endtime = value; }
            }
            public string CreateUser
            {
                get { return _createUser; }
                set { _createUser = value; }
            }
            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }
            public string ImagePath
            {
                get { return _imagePath; }
                set { _imagePath = value; }
            }
            public string HasRecovery { get; set; }
        }

        /// <summary>
        /// Per-row result of GetAfterClassWork. Point is the sum of the question points, PathCount
        /// the number of distinct submitting students and AvgPoint a string with two decimals.
        /// RePoint and ReRate are filled only for a single student when childData is non-zero.
        /// </summary>
        public class OutWebAfterClass
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public string Mp3Path { get; set; }
            public DateTime CreateTime { get; set; }
            public double Point { get; set; }
            public int QuestionCount { get; set; }
            public int StudentCount { get; set; }
            public int PathCount { get; set; }
            public string AvgPoint { get; set; }
            public string Status { get; set; }
            public double? RePoint { get; set; }
            public string ReRate { get; set; }
            public List<AfterQuestion> QuestionList { get; set; }
            public List<AfterClassResource> ResourceList { get; set; }
        }

        /// <summary>
        /// Question detail used by GetAfterClassWork and GetClassOverAllQuestionSendReWx.
        /// QuestionPath holds the question's Image value.
        /// </summary>
        public class AfterQuestion
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public string QuestionPath { get; set; }
            public bool MultipleChoice { get; set; }
            public string ChooseTrue { get; set; }
            public bool JudgmentTrue { get; set; }
            public decimal Point { get; set; }
            public int AnswerCount { get; set; }
            public List<AfterClassQuestionResource> ResourceList { get; set; }
        }

        /// <summary>
        /// Answer row for a question of an OVERALL classwork. Studend holds the student's Name, not
        /// an Id, because the query aliases t2.Name as Studend. StudendOId is the OriginalId used
        /// for per-student filtering.
        /// </summary>
        public class AfterClassQuestionResource
        {
            public int Id { get; set; }
            public string Studend { get; set; }
            public string StudendOId { get; set; }
            public string ResourcePath { get; set; }
            public string Answer { get; set; }
            public bool Judge { get; set; }
            public decimal? GetPoint { get; set; }
            public string ReAnswer { get; set; }
            public bool ReJudge { get; set; }
            public decimal? RePoint { get; set; }
            public DateTime? EditTime { get; set; }
            public int QuestionSend { get; set; }
            public int Classwork { get; set; }
        }

        /// <summary>
        /// Submission row for a non-OVERALL classwork. As above, Studend is the student's Name and
        /// StudendOId the OriginalId.
        /// </summary>
        public class AfterClassResource
        {
            public int Id { get; set; }
            public string Studend { get; set; }
            public string StudendOId { get; set; }
            public string ResourcePath { get; set; }
            public DateTime? EditTime { get; set; }
            public int Classwork { get; set; }
        }
    }
}
