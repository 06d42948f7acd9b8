/*
 * Stores and reads student answer resources. The save methods upload any attached Base64 file
 * before writing, and the list saves choose insert or update by Id, with Id 0 meaning a new row.
 * AddStudentWorkResourceList also grades choice and true/false answers against the sent question
 * before saving. The readers build SELECT text with EscapeSql and QuoteInList, left join the
 * student table and map each DataRow by hand, while the two list updaters write scores with one
 * UPDATE per item.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;
using System.Data;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.DAL.Util;
using Raltador.SOA.Bridge;

namespace Raltador.Classroom.DAL.Db
{
    public class ResourceDAL : BaseDAL<Resource>
    {
        /// <summary>
        /// Doubles backslashes and single quotes so text can sit inside '...' in the SQL below: a'b
        /// becomes a''b and a\b becomes a\\b. Null stays null, and string formatting writes it as
        /// empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated id list into quoted SQL literals for an IN clause. Each item is
        /// trimmed, loses one pair of matching outer quotes, and is then escaped and wrapped in
        /// single quotes, so 1, '2' ,"3" becomes '1','2','3'. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string QuoteInList(string values)
        {
            if (string.IsNullOrEmpty(values))
            {
                return values;
            }
            string[] parts = values.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                // Quotes are stripped only when the item has at least two characters and the first
                // and last match; a lone ' is escaped instead and comes out as ''''.
                if (part.Length >= 2 && (part[0] == '\'' || part[0] == '"') && part[part.Length - 1] == part[0])
                {
                    part = part.Substring(1, part.Length - 2);
                }
                parts[i] = "'" + EscapeSql(part) + "'";
            }
            return string.Join(",", parts);
        }

        public bool AddResource(Resource resource)
        {
            bool result = false;
            try
            {
                // The upload runs only when both the path and the Base64 data are set, and the
                // path it returns replaces ResourcePath before the insert.
                if (!string.IsNullOrEmpty(resource.ResourcePath) && !string.IsNullOrEmpty(resource.ResourceBase64))
                {
                    resource.ResourcePath = FileUtil.UploadFile(resource.ResourceBase64, resource.ResourcePath);
                }
                result = _dbh.Insert<Resource>(resource);
            }
            catch (Exception ex)
            {
                // Failures in the upload or in the insert are printed through Debuger and reported
                // as false rather than thrown.
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
            
            return result;
        }

        public bool UpdateResource(Resource resource)
        {
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(resource.ResourcePath) && !string.IsNullOrEmpty(resource.ResourceBase64))
                {
                    resource.ResourcePath = FileUtil.UploadFile(resource.ResourceBase64, resource.ResourcePath);
                }
                // EditTime is stamped with the local clock on every update, while AddResource
                // leaves it as the caller set it.
                resource.EditTime = DateTime.Now;
                result = _dbh.Update<Resource>(resource);
            }
            catch (Exception ex)
            {
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                return false;
            }
            
            return result;
        }

        /// <summary>
        /// Saves each resource in order, inserting when Id is 0 and updating otherwise. A failed
        /// save sets Result to false but the loop goes on. An exception stops the loop, so later
        /// items are not saved, and the message plus stack trace go into Message. Result stays true
        /// only when every item is saved.
        /// </summary>
        public Bool AddList(List<Resource> resource)
        {
            Bool boolean = new Bool();
            try
            {
                // Result starts true, so an empty list reports success.
                boolean.Result = true;
                foreach (Resource res in resource)
                {
                    if (!string.IsNullOrEmpty(res.ResourcePath) && !string.IsNullOrEmpty(res.ResourceBase64))
                    {
                        res.ResourcePath = FileUtil.UploadFile(res.ResourceBase64, res.ResourcePath);
                    }
                    if (res.Id == 0)
                    {
                        if (!_dbh.Insert<Resource>(res))
                        {
                            boolean.Result = false;
                        }
                    }
                    else
                    {
                        if (!_dbh.Update<Resource>(res))
                        {
                            boolean.Result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                boolean.Result = false;
                boolean.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            
            return boolean;
        }

        /// <summary>
        /// Works like AddList, but first loads the sent question by each resource's Questionsend.Id
        /// and sets GetPoint from it. The lookup needs Questionsend to be set: a null one throws,
        /// which is caught, so Result turns false and the remaining items are skipped.
        /// </summary>
        public Bool AddStudentWorkResourceList(List<Resource> resource)
        {
            Bool boolean = new Bool();
            try
            {
                boolean.Result = true;
                
                foreach (Resource res in resource)
                {
                    Questionsend qs = null;
                    List<Questionsend> li = _dbh.GetBySQL<Questionsend>(string.Format("Id = '{0}'", res.Questionsend.Id));
                    // Only the first match is used; when none is found, the resource is saved
                    // without grading.
                    if (li != null && li.Count != 0)
                    {
                        qs = li[0];
                    }
                    if (!string.IsNullOrEmpty(res.ResourcePath) && !string.IsNullOrEmpty(res.ResourceBase64))
                    {
                        res.ResourcePath = FileUtil.UploadFile(res.ResourceBase64, res.ResourcePath);
                    }
                    if (qs != null)
                    {
                        // Choice questions (选择题) compare ChooseTrue with Answer, and true/false
                        // questions (判断题) compare JudgmentTrue with Judge. A match earns the
                        // question's full Point and anything else earns 0; with Point 5, an Answer
                        // equal to ChooseTrue gets 5 and any other Answer gets 0. Subjective (主观题)
                        // and other types keep the GetPoint and EditTime that were sent in.
                        switch (qs.Type)
                        {
                            case "选择题":
                                if (qs.ChooseTrue == res.Answer)
                                {
                                    res.GetPoint = qs.Point;
                                    res.EditTime = DateTime.Now;
                                }
                                else
                                {
                                    res.GetPoint = 0;
                                    res.EditTime = DateTime.Now;
                                }
                                break;
                            case "判断题":
                                if (qs.JudgmentTrue == res.Judge)
                                {
                                    res.GetPoint = qs.Point;
                                    res.EditTime = DateTime.Now;
                                }
                                else
                                {
                                    res.GetPoint = 0;
                                    res.EditTime = DateTime.Now;
                                }
                                break;
                            case "主观题":
                                break;
                            default:
                                break;
                        }
                    }
                    // Saving follows the same rule as AddList: Id 0 inserts and any other Id
                    // updates.
                    if (res.Id == 0)
                    {
                        if (!_dbh.Insert<Resource>(res))
                        {
                            boolean.Result = false;
                        }
                    }
                    else
                    {
                        if (!_dbh.Update<Resource>(res))
                        {
                            boolean.Result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                boolean.Result = false;
                boolean.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            return boolean;
        }

        /// <summary>
        /// 根据作业Id教室作业里面的题目ID‘，’分割,获得结果集
        /// </summary>
        /// <param name="classworkid">教室作业ID</param>
        /// <param name="questionin">Questionsend In ”，“分割，有引号</param>
        public List<Resource> GetResourceAsList(string classworkid,string questionin)
        {
            // Every selected column gets a res or stu alias so the row mapping below can read it
            // by name. The work id is escaped and the id list is quoted by QuoteInList.
            string sql = string.Format(@"SELECT t1.Id as resId,t2.Id as stuId,t2.Name as stuName,t2.OriginalId as stuOId,t1.Answer as resAnswer,t1.GetPoint as resGetPoint,t1.Judge as resJudge,t1.studend as resStudend,t1.Questionsend as resQuestionsend,t1.Classwork as resClasswork,t1.Studendwork as resStudendwork,t1.ResourcePath as resResourcePath,t1.CreateTime as resCreateTime,t1.EditTime as resEditTime,t1.Mp3Path as resMp3Path,t1.ReAnswer as resReAnswer,t1.ReJudge as resReJudge,t1.RePoint as resRePoint FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.studend = t2.Id WHERE t1.Classwork = '{0}' And t1.QuestionSend In({1}) Order By t1.Id", EscapeSql(classworkid),QuoteInList(questionin));
            DataTable dt = _dbh.ExecuteAsDataTable(sql);
            // An empty result gives an empty list, never null.
            List<Resource> li = new List<Resource>();
            foreach (DataRow row in dt.Rows)
            {
                Resource res = new Resource();
                // The direct casts require each column's type to be exactly the int, bool, decimal
                // or DateTime written, and any other type throws InvalidCastException. Null
                // columns are skipped, leaving the property at its default.
                res.Id = (int)row["resId"];
                if (row["resClasswork"] != DBNull.Value)
                    res.Classwork = new Classwork() { Id = (int)row["resClasswork"] };
                if (row["resStudendwork"] != DBNull.Value)
                    res.Studendwork = new Studendwork() { Id = (int)row["resStudendwork"] };
                if (row["resQuestionsend"] != DBNull.Value)
                    res.Questionsend = new Questionsend() { Id = (int)row["resQuestionsend"] };
                // Student fields come from the joined row; Name and OriginalId become null when
                // the join gives nulls.
                if (row["resStudend"] != DBNull.Value)
                    res.Studend = new Studend() { Id = (int)row["stuId"], Name = row["stuName"] == DBNull.Value ? null : (string)row["stuName"], OriginalId = row["stuOId"] == DBNull.Value ? null : (string)row["stuOId"] };
                if (row["resResourcePath"] != DBNull.Value)
                    res.ResourcePath = (string)row["resResourcePath"];
                if (row["resCreateTime"] != DBNull.Value)
                    res.CreateTime = (DateTime)row["resCreateTime"];
                if (row["resEditTime"] != DBNull.Value)
                    res.EditTime = (DateTime)row["resEditTime"];
                if (row["resAnswer"] != DBNull.Value)
                    res.Answer = (string)row["resAnswer"];
                if (row["resJudge"] != DBNull.Value)
                    res.Judge = (bool)row["resJudge"];
                if (row["resGetPoint"] != DBNull.Value)
                    res.GetPoint = (decimal)row["resGetPoint"];
                if (row["resMp3Path"] != DBNull.Value)
                    res.Mp3Path = (string)row["resMp3Path"];

                // The ReAnswer, ReJudge and RePoint fields are mapped here, unlike in the
                // per-student overload.
                if (row["resReAnswer"] != DBNull.Value)
                    res.ReAnswer = (string)row["resReAnswer"];
                if (row["resReJudge"] != DBNull.Value)
                    res.ReJudge = (bool)row["resReJudge"];
                if (row["resRePoint"] != DBNull.Value)
                    res.RePoint = (decimal)row["resRePoint"];
                li.Add(res);
            }
            return li;
        }

        /// <summary>
        /// 根据学生作业Id和作业里面的题目ID‘，’分割,获得结果集
        /// </summary>
        /// <param name="studentworkid">学生作业ID</param>
        /// <param name="questionin">Questionsend In ”，“分割，有引号</param>
        public List<Resource> GetStudentWorkResourceAsList(string studentworkid, string questionin)
        {
            string sql = string.Format(@"SELECT t1.Id as resId,t2.Id as stuId,t2.Name as stuName,t2.OriginalId as stuOId,t1.Answer as resAnswer,t1.GetPoint as resGetPoint,t1.Judge as resJudge,t1.studend as resStudend,t1.Questionsend as resQuestionsend,t1.Classwork as resClasswork,t1.Studendwork as resStudendwork,t1.ResourcePath as resResourcePath,t1.CreateTime as resCreateTime,t1.EditTime as resEditTime,t1.Mp3Path as resMp3Path,t1.ReAnswer as resReAnswer,t1.ReJudge as resReJudge,t1.RePoint as resRePoint FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.studend = t2.Id WHERE t1.StudendWork = '{0}' And t1.QuestionSend In({1}) Order By t1.Id", EscapeSql(studentworkid), QuoteInList(questionin));
            DataTable dt = _dbh.ExecuteAsDataTable(sql);
            List<Resource> li = new List<Resource>();
            foreach (DataRow row in dt.Rows)
            {
                Resource res = new Resource();
                res.Id = (int)row["resId"];
                if (row["resClasswork"] != DBNull.Value)
                    res.Classwork = new Classwork() { Id = (int)row["resClasswork"] };
                if (row["resStudendwork"] != DBNull.Value)
                    res.Studendwork = new Studendwork() { Id = (int)row["resStudendwork"] };
                if (row["resQuestionsend"] != DBNull.Value)
                    res.Questionsend = new Questionsend() { Id = (int)row["resQuestionsend"] };
                if (row["resStudend"] != DBNull.Value)
                    res.Studend = new Studend() { Id = (int)row["stuId"], Name = row["stuName"] == DBNull.Value ? null : (string)row["stuName"], OriginalId = row["stuOId"] == DBNull.Value ? null : (string)row["stuOId"] };
                if (row["resResourcePath"] != DBNull.Value)
                    res.ResourcePath = (string)row["resResourcePath"];
                if (row["resCreateTime"] != DBNull.Value)
                    res.CreateTime = (DateTime)row["resCreateTime"];
                if (row["resEditTime"] != DBNull.Value)
                    res.EditTime = (DateTime)row["resEditTime"];
                if (row["resAnswer"] != DBNull.Value)
                    res.Answer = (string)row["resAnswer"];
                if (row["resJudge"] != DBNull.Value)
                    res.Judge = (bool)row["resJudge"];
                if (row["resGetPoint"] != DBNull.Value)
                    res.GetPoint = (decimal)row["resGetPoint"];
                if (row["resMp3Path"] != DBNull.Value)
                    res.Mp3Path = (string)row["resMp3Path"];

                if (row["resReAnswer"] != DBNull.Value)
                    res.ReAnswer = (string)row["resReAnswer"];
                if (row["resReJudge"] != DBNull.Value)
                    res.ReJudge = (bool)row["resReJudge"];
                if (row["resRePoint"] != DBNull.Value)
                    res.RePoint = (decimal)row["resRePoint"];
                li.Add(res);
            }
            return li;
        }

        /// <summary>
        /// 根据作业Id教室作业里面的题目ID‘，’分割,获得结果集
        /// </summary>
        /// <param name="classworkid">教室作业ID</param>
        /// <param name="questionin">Questionsend In ”，“分割，有引号</param>
        public List<Resource> GetResourceAsList(string classworkid, string questionin,int studentid)
        {
            string sql = string.Format(@"SELECT t1.Id as resId,t2.Id as stuId,t2.Name as stuName,t2.OriginalId as stuOId,t1.Answer as resAnswer,t1.GetPoint as resGetPoint,t1.Judge as resJudge,t1.studend as resStudend,t1.Questionsend as resQuestionsend,t1.Classwork as resClasswork,t1.Studendwork as resStudendwork,t1.ResourcePath as resResourcePath,t1.CreateTime as resCreateTime,t1.EditTime as resEditTime,t1.Mp3Path as resMp3Path FROM `db_resource` as t1 LEFT JOIN db_studend as t2 ON t1.studend = t2.Id WHERE t1.Classwork = '{0}' And t1.QuestionSend In({1})  And t1.studend = '{2}' Order By t1.Id", EscapeSql(classworkid), QuoteInList(questionin), studentid);
            DataTable dt = _dbh.ExecuteAsDataTable(sql);
            List<Resource> li = new List<Resource>();
            foreach (DataRow row in dt.Rows)
            {
                Resource res = new Resource();
                res.Id = (int)row["resId"];
                if (row["resClasswork"] != DBNull.Value)
                    res.Classwork = new Classwork() { Id = (int)row["resClasswork"] };
                if (row["resStudendwork"] != DBNull.Value)
                    res.Studendwork = new Studendwork() { Id = (int)row["resStudendwork"] };
                if (row["resQuestionsend"] != DBNull.Value)
                    res.Questionsend = new Questionsend() { Id = (int)row["resQuestionsend"] };
                if (row["resStudend"] != DBNull.Value)
                    res.Studend = new Studend() { Id = (int)row["stuId"], Name = row["stuName"] == DBNull.Value ? null : (string)row["stuName"], OriginalId = row["stuOId"] == DBNull.Value ? null : (string)row["stuOId"] };
                if (row["resResourcePath"] != DBNull.Value)
                    res.ResourcePath = (string)row["resResourcePath"];
                if (row["resCreateTime"] != DBNull.Value)
                    res.CreateTime = (DateTime)row["resCreateTime"];
                if (row["resEditTime"] != DBNull.Value)
                    res.EditTime = (DateTime)row["resEditTime"];
                if (row["resAnswer"] != DBNull.Value)
                    res.Answer = (string)row["resAnswer"];
                if (row["resJudge"] != DBNull.Value)
                    res.Judge = (bool)row["resJudge"];
                if (row["resGetPoint"] != DBNull.Value)
                    res.GetPoint = (decimal)row["resGetPoint"];
                if (row["resMp3Path"] != DBNull.Value)
                    res.Mp3Path = (string)row["resMp3Path"];
                li.Add(res);
            }
            return li;
        }

        /// <summary>
        /// Sets GetPoint for each item's Id with one UPDATE per item and lets the database stamp
        /// EditTime with NOW(). The statements run one after another, so if one throws, the earlier
        /// ones stay applied and the method returns false. An empty list returns true without
        /// touching the database.
        /// </summary>
        public bool UpdateResourceList(List<UpdateResource> list)
        {
            try
            {
                // A null list throws at Count, and the exception is caught, so the method returns
                // false.
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        string sql = "UPDATE db_resource SET GetPoint='" + item.Point + "',EditTime = NOW() WHERE Id='" + item.Id + "'";
                        _dbh.ExecuteNonQuery(sql);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Behaves like UpdateResourceList but writes RePoint, leaving GetPoint as it is.
        /// </summary>
        public bool UpdateResourceListRe(List<UpdateResource> list)
        {
            try
            {
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        string sql = "UPDATE db_resource SET RePoint='" + item.Point + "',EditTime = NOW() WHERE Id='" + item.Id + "'";
                        _dbh.ExecuteNonQuery(sql);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Carries one score change: Id picks the db_resource row, and Point is the new value written
    /// by UpdateResourceList or UpdateResourceListRe.
    /// </summary>
    public class UpdateResource
    {
        public int Id { get; set; }
        public decimal Point { get; set; }
    }
}
