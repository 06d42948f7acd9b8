/*
 * Reads classes from db_class, joined to db_grade for ordering, in paged, flag-filtered and
 * teacher-scoped forms. Each list method runs one query for the classes and then one more query
 * per class, which swaps in that class's full db_grade row as its Grade. Text values go through
 * EscapeSql and column names through QuoteIdentifier before they are spliced into SQL. Integer
 * filters are formatted in directly. GetClassCode maps a class's OriginalId to its numeric id.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Db
{
    public class ClassDAL : BaseDAL<Class>
    {
        /// <summary>
        /// Doubles backslashes and single quotes so the value can sit inside a quoted MySQL
        /// literal, e.g. a'b becomes a''b; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Wraps the name in backticks and doubles any backtick inside it; null becomes the empty
        /// quoted name ``.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="gradeId"></param>
        /// <param name="redflag">是否先锋班级：1是，0否</param>
        /// <returns></returns>
        public List<Class> GetClass(int pagesize, int pageindex, int? gradeId, int? redflag)
        {
            // 1=1 lets each optional condition be appended with a leading And; a null gradeId or
            // redflag adds no condition.
            string filter = "1=1";
            if (gradeId.HasValue)
            {
                filter += string.Format(" And t1.Grade = '{0}' ", gradeId.Value);
            }
            if (redflag.HasValue)
            {
                filter += string.Format(" And t1.RedFlag = '{0}' ", redflag.Value);
            }


            // pageindex is 1-based: pageindex 3 with pagesize 10 gives LIMIT 20,10, which is rows
            // 21 to 30. Rows are ordered by grade OriginalId descending, then by class OriginalId.
            string sql = "SELECT t1.* FROM `db_class` as t1 LEFT JOIN `db_grade` as t2 ON t1.Grade = t2.Id WHERE " + filter + " ORDER BY t2.OriginalId Desc,t1.OriginalId LIMIT " + string.Format("{0},{1}", ((pageindex - 1) * pagesize).ToString(), pagesize.ToString());

            List<Class> list = _dbh.ExecuteAsEntityList<Class>(sql);

            // One extra query per class; when no grade row matches, the Grade from the first query
            // is kept.
            foreach (Class c in list)
            {
                string sql2 = string.Format("SELECT * From `db_grade` Where id = '{0}'", c.Grade.Id);
                List<Grade> gradeList = _dbh.ExecuteAsEntityList<Grade>(sql2);
                if (gradeList.Count != 0)
                {
                    c.Grade = gradeList[0];
                }
            }

            return list;
        }


        /// <summary>
        /// 获取没有设置go或者eteach的班级
        /// </summary>
        /// <param name="flag"></param>
        /// <returns></returns>
        public List<Class> GetNotSetClass(string flag)
        {
            // flag names a biz_classteacher column. The query returns classes that have no link
            // row where that column equals '1', ordered by grade Sort and then class Sort.
            string sql = "Select t1.* From db_class as t1 LEFT JOIN db_grade as t2 ON t1.Grade = t2.Id Where t1.Id NOT IN( Select Class From biz_classteacher Where " + QuoteIdentifier(flag) + " = '1' ) ORDER BY t2.Sort, t1.Sort";
            List<Class> list = _dbh.ExecuteAsEntityList<Class>(sql);

            foreach (Class c in list)
            {
                string sql2 = string.Format("SELECT * From `db_grade` Where id = '{0}'", c.Grade.Id);
                List<Grade> gradeList = _dbh.ExecuteAsEntityList<Grade>(sql2);
                if (gradeList.Count != 0)
                {
                    c.Grade = gradeList[0];
                }
            }

            return list;
        }

        public List<Class> GetClassByGradeAndUserId(int userId)
        {
            List<User> users =_dbh.GetBySQL<User>(string.Format("Id = '{0}'", userId));
            // 1=2 matches nothing, so an unknown userId yields an empty list.
            string filter = "1=2";
            if (users.Count != 0)
            {
                // An account whose Code is admin sees every class; any other account sees only the
                // classes linked to it in biz_classteacher with EteachFlag '0'.
                if (users[0].Code == "admin")
                {
                    filter = "1=1";
                }
                else
                {
                    filter = string.Format("t1.id IN( SELECT Class FROM biz_classteacher where USER = '{0}' And EteachFlag = '0' )", userId);
                }
            }

            string sql = string.Format("SELECT t1.* FROM `db_class` as t1 LEFT JOIN db_grade as t2 ON t1.Grade = t2.Id WHERE " + filter + " ORDER BY t2.Sort,t1.Sort", userId);

            List<Class> list = _dbh.ExecuteAsEntityList<Class>(sql);
            foreach (Class c in list)
            {
                string sql2 = string.Format("SELECT * From `db_grade` Where id = '{0}'", c.Grade.Id);
                List<Grade> gradeList = _dbh.ExecuteAsEntityList<Grade>(sql2);
                if (gradeList.Count != 0)
                {
                    c.Grade = gradeList[0];
                }
            }

            return list;
        }

        /// <summary>
        /// 根据班级编号获取Id
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public int GetClassCode(string classId)
        {
            // Looks up the class by OriginalId and parses the returned id with int.Parse, which
            // throws if the value is not an integer.
            return int.Parse(_dbh.ExecuteScalar("SELECT id FROM `db_class` WHERE OriginalId='" + EscapeSql(classId) + "'").ToString());
        }

    }
}
