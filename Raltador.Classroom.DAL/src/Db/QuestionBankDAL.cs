/*
 * Deletes question banks together with their questions, either for one bank or for every bank a
 * user created. In both cases the db_question rows go before the bank rows. It also reads a bank
 * creator's display name and writes base64-encoded audio to a file on disk.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;
using Raltador.DBHelpers.MySql;
using System.IO;

namespace Raltador.Classroom.DAL.Db
{
    public class QuestionBankDAL : BaseDAL<QuestionBank>
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 获取问题集创建者名
        /// </summary>
        /// <param name="UserOid"></param>
        /// <returns></returns>
        public string GetUserName(string UserOid)
        {
            // The LEFT JOIN keeps the account even when it has no userinfo row. A missing account
            // or name comes back as an empty string through Convert.ToString.
            string sql = string.Format("SELECT t2.Name FROM `rbac_user` as t1 LEFT JOIN db_userinfo as t2 ON t1.id = t2.User WHERE t1.OriginalId = '{0}' ", EscapeSql(UserOid));

            return Convert.ToString(_dbh.ExecuteScalar(sql));
        }

        /// <summary>
        /// 删除测验
        /// </summary>
        /// <param name="questionBank"></param>
        /// <returns></returns>
        public bool DeleteBank(QuestionBank questionBank)
        {
            // Questions are removed before their bank; the return value reflects only the bank
            // delete.
            string sql = string.Format("DELETE FROM `db_question` WHERE QuestionBank = '{0}'", questionBank.Id);
            _dbh.ExecuteNonQuery(sql);

            return _dbh.Delete<QuestionBank>(questionBank.Id);
        }


        public void DeleteBankByUser(string useroid)
        {
            List<QuestionBank> bankList = _dbh.GetBySQL<QuestionBank>(string.Format("CreateUser = '{0}'", EscapeSql(useroid)));
           

            // Builds a quoted, comma-separated id list, e.g. banks 4 and 9 give '4','9' once the
            // trailing comma is cut. When the user has no banks, the question delete is skipped.
            string ids = string.Empty;
            foreach (QuestionBank q in bankList)
            {
                ids += "'" + q.Id + "',";
            }

            if (!string.IsNullOrEmpty(ids))
            {
                ids = ids.Substring(0, ids.Length - 1);

                string sql = string.Format("DELETE FROM `db_question` WHERE `QuestionBank` IN({0})", ids);
                _dbh.ExecuteNonQuery(sql);
            }



            // The banks themselves go after their questions, matched on the same CreateUser value.
            string sql1 = string.Format("DELETE FROM `db_questionbank` WHERE CreateUser = '{0}'", EscapeSql(useroid));
            _dbh.ExecuteNonQuery(sql1);
            
        }


        /// <summary>
        /// 修改测验
        /// </summary>
        /// <param name="questionBank"></param>
        /// <returns></returns>
        public bool UpdateBank(QuestionBank questionBank)
        {
            return _dbh.Update<QuestionBank>(questionBank);
        }




        /// <summary>
        /// Decodes the base64 text, which throws FormatException on bad input. The bytes are
        /// written to a path relative to the working directory, named by the current time to the
        /// millisecond, and that relative path is returned. The Upload/Mp3 folder must already
        /// exist.
        /// </summary>
        public static string UploadFile(string base64str)
        {
            string name ;
          

            byte[] bt = Convert.FromBase64String(base64str);

            name = "Upload/Mp3/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".mp3";

            File.WriteAllBytes(name, bt);

            return name;

        }


    }
}
