/*
 * Imports a question bank package in the background: a URL to a JSON file is stored, and a new
 * thread downloads and parses it. The parsed banks replace every bank the same user created for
 * that school, grade and subject. Deleting the old banks and questions and inserting the new ones
 * happen in one transaction, which is rolled back on any exception. HttpDownload fetches each new
 * question's image and stores it under Upload with a timestamped name. Outcomes are only written
 * through Debuger.Print, so the caller never learns whether the import worked.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Db;
using Raltador.SOA.Bridge;

namespace Raltador.Classroom.DAL.Db
{
    public class SubjectDAL : BaseDAL<Subject>
    {
        /// <summary>
        /// Carries the JSON URL from UpLoadQuestionBank to the Upload thread, which reads it only
        /// when it starts downloading.
        /// </summary>
        public string _jsonPath = string.Empty;
        /// <summary>
        /// Returns true as soon as the thread starts, before any download or database work, so true
        /// says nothing about whether the import succeeded.
        /// </summary>
        public bool UpLoadQuestionBank(string getpath)
        {
            _jsonPath = getpath;
            System.Threading.Thread t1 = new System.Threading.Thread(Upload);
            t1.Start();
            return true;
        }

        public void Upload()
        {
            // The relative save name sits under Upload/json and is stamped to the millisecond; it
            // is joined to Environment.CurrentDirectory for both the download and the read.
            string Savefilename = "Upload/json/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".json";
            if (HttpDownload(_jsonPath, Environment.CurrentDirectory + "/" + Savefilename))
            {
                try
                {
                    //题库集合
                    //解析Json成指定的对象
                    string json1 = System.IO.File.ReadAllText(Environment.CurrentDirectory + "/" + Savefilename);
                    UploadModel uploadM = JsonConvert.DeserializeObject<UploadModel>(json1);
                    //旧题库的删除与新题库的导入同在一个事务中，中途失败则全部回滚
                    _dbh.TransactionBegin();
                    // Finds old banks by creator, school, grade and subject from the package. The
                    // question delete below needs their ids, so this lookup must run before the
                    // bank rows themselves are deleted.
                    var oldBanks = _dbh.GetBySQL<QuestionBank>(string.Format("CreateUser = '{0}' And SchoolId = '{1}' And GradeId = '{2}' And SubJectId = '{3}'", EscapeSql(uploadM.useroid), EscapeSql(uploadM.ShoolId), EscapeSql(uploadM.gradeId), EscapeSql(uploadM.subjectId)));
                    string bankids = string.Empty;
                    foreach (var item in oldBanks)
                    {
                        bankids += "'" + item.Id + "',";
                    }
                    if (!string.IsNullOrEmpty(bankids))
                    {
                        // Old banks 4 and 9 give "'4','9'" and a single delete of all their
                        // questions. With no old banks this step is skipped, because IN() would be
                        // empty.
                        bankids = bankids.Substring(0, bankids.Length - 1);
                        string sqlteacherQy = string.Format("DELETE FROM `db_question` WHERE `QuestionBank` IN({0})", bankids);
                        _dbh.ExecuteNonQuery(sqlteacherQy);
                    }
                    string sqlteacher = string.Format("DELETE FROM `db_questionbank` WHERE CreateUser = '{0}' And SchoolId = '{1}' And GradeId = '{2}' And SubJectId = '{3}'", EscapeSql(uploadM.useroid), EscapeSql(uploadM.ShoolId), EscapeSql(uploadM.gradeId), EscapeSql(uploadM.subjectId));
                    _dbh.ExecuteNonQuery(sqlteacher);
                    string schoolId = uploadM.ShoolId;
                    foreach (Bank item1 in uploadM.json.DataList)
                    {
                        DateTime now = DateTime.Now;
                        //1.保存题目
                        string sql;
                        // Chapter and point columns are written only when both ids are present; if
                        // either is empty, both are left out of the insert.
                        if (string.IsNullOrEmpty(item1.ChapterId) ||
                        string.IsNullOrEmpty(item1.PointId))
                        {
                            // CreateTime is written as "yyyy-MM-dd HH:mm:ss" text. IsShare becomes
                            // an unquoted 1 or 0, while every other value is quoted and escaped.
                            sql = @"INSERT INTO `db_questionbank`(`Name`, `IsShare`, `CreateUser`,	`CreateTime`, `Type`, `SubJectId`,	`SchoolId`,	`GradeId`, `Mp3Path`) VALUES    (" +
        string.Format(@"        '{0}', {1}, '{2}',", EscapeSql(item1.Name), item1.IsShare ? "1" : "0", EscapeSql(uploadM.useroid)) +
        string.Format(@"        '{0}', '{1}', '{2}',", now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSql(item1.Type), EscapeSql(uploadM.subjectId)) +
        string.Format(@"        '{0}',", EscapeSql(schoolId)) +
        string.Format(@"        '{0}', '{1}'", EscapeSql(uploadM.gradeId), EscapeSql(item1.Mp3Path)) +
        "	)";
                        }
                        else
                        {
                            sql = @"INSERT INTO `db_questionbank`(`Name`, `IsShare`, `CreateUser`,	`CreateTime`, `Type`, `SubJectId`,`ChapterId`,`PointId`,	`SchoolId`,	`GradeId`, `Mp3Path`) VALUES    (" +
        string.Format(@"        '{0}', {1}, '{2}',", EscapeSql(item1.Name), item1.IsShare ? "1" : "0", EscapeSql(uploadM.useroid)) +
        string.Format(@"        '{0}', '{1}', '{2}','{3}','{4}',", now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSql(item1.Type), EscapeSql(uploadM.subjectId), EscapeSql(item1.ChapterId), EscapeSql(item1.PointId)) +
        string.Format(@"        '{0}',", EscapeSql(schoolId)) +
        string.Format(@"        '{0}', '{1}'", EscapeSql(uploadM.gradeId), EscapeSql(item1.Mp3Path)) +
        "	)";
                        }
                        int q = _dbh.ExecuteNonQuery(sql);
                        if (q > 0)
                        {
                            // Reads the new bank back by _dbh.LastInsertedId, taken right after
                            // the bank insert and before any question insert, so the questions
                            // attach to this bank.
                            var newBanks = _dbh.GetBySQL<QuestionBank>("Id = @Id", _dbh.LastInsertedId);
                            if (newBanks != null && newBanks.Count != 0)
                            {
                                var newBank = newBanks[0];
                                // Question fields are copied one to one from the package item;
                                // only the owning bank is set here, to the new bank's id.
                                foreach (Item item2 in item1.child.DataList)
                                {
                                    Question question = new Question();
                                    question.Name = item2.Name;
                                    question.Type = item2.Type;
                                    question.MultipleChoice = item2.MultipleChoice;
                                    question.ChooseTrue = item2.ChooseTrue;
                                    question.AnswerCount = item2.AnswerCount;
                                    question.JudgmentTrue = item2.JudgmentTrue;
                                    question.Point = item2.Point;
                                    question.Sort = item2.Sort;
                                    question.QuestionBank = new QuestionBank() { Id = newBank.Id };
                                    // The image keeps its source extension. If the download fails,
                                    // the question is still inserted with Image left unset.
                                    string ImagePath = "Upload/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(item2.Image);
                                    if (HttpDownload(item2.Image, Environment.CurrentDirectory + "/" + ImagePath))
                                    {
                                        question.Image = ImagePath;
                                    }
                                    // At least 300 ms pass between image downloads, so consecutive
                                    // image names stamped to the millisecond differ.
                                    System.Threading.Thread.Sleep(300);
                                    _dbh.Insert(question);
                                }
                            }
                        }
                        // Another 300 ms pause follows each bank, so import time grows by at least
                        // that much per bank and per question.
                        System.Threading.Thread.Sleep(300);
                    }
                    // Commits only after every bank and question went in.
                    _dbh.TransactionCommit();
                }
                catch (Exception e1)
                {
                    Debuger.Print(e1.Message+"\r\n"+e1.StackTrace);
                    // A rollback error is swallowed, so the printed message is the original
                    // exception. Failures in reading or parsing the JSON, which come before
                    // TransactionBegin, also land here.
                    try { _dbh.TransactionRollBack(); } catch (Exception) { }
                }

            }
            else
            {
                // The JSON download failed, so no database change is made.
                Debuger.Print("上传json 路径获取失败");
            }
        }

        /// <summary>
        /// HTTP下器文件函数
        /// </summary>
        /// <param name="url">文价URL</param>
        /// <param name="path">存放路径</param>
        /// <returns></returns>
        public bool HttpDownload(string url, string path)
        {
            //零时文件夹
            string tempPath = Path.GetDirectoryName(path) + "/temp";
            //创建文件夹
            Directory.CreateDirectory(tempPath);
            //存放于零时文件夹 + 文件名
            string tempFile = tempPath + "/" + Path.GetFileName(path) + ".temp";
            //如果零时文件夹存在相同的文件名的话，删除该文件
            if (File.Exists(tempFile))
            {
                // A leftover temp file with the same name is removed first, so the Append mode
                // below writes into a fresh file instead of extending old bytes.
                File.Delete(tempFile);
            }
            try
            {
                using FileStream fs = new FileStream(tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                // Any exception from the request, the response, the reads or the move lands in the
                // catch and returns false.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                using HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using System.IO.Stream stream = response.GetResponseStream();
                // Copies the response in 1024-byte chunks until Read returns 0.
                byte[] bs = new byte[1024];
                int readCount = stream.Read(bs, 0, bs.Length);
                while (readCount > 0)
                {
                    fs.Write(bs, 0, readCount);
                    readCount = stream.Read(bs, 0, bs.Length);
                }
                // The streams are closed before File.Move because the using declarations dispose
                // only at the end of the block, and moving an open file can fail. File.Move also
                // throws when path already exists, which returns false.
                fs.Close();
                stream.Close();
                File.Move(tempFile, path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes for quoted SQL literals; null passes through as
        /// null.
        /// </summary>
        private static string EscapeSql(object value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString().Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
