/*
 * Reads and deletes grade rows, building SQL text by hand with string values passed through
 * EscapeSql. Deleting a grade also removes its classes, and the lookups map external OriginalId
 * values to local rows.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Db;
namespace Raltador.Classroom.DAL.Db
{
    public class GradeDAL : BaseDAL<Grade>
    {
        /// <summary>
        /// Doubles backslashes and single quotes so a value can sit inside '...' in SQL; for
        /// example it's becomes it''s. Null stays null, which string formatting writes as empty
        /// text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 删除年级，同时删除年级下所有班级
        /// </summary>
        /// <param name="gradeId">年级Id</param>
        public bool DeleteGrade(int gradeId)
        {
            bool res = _dbh.Delete <Grade>(gradeId);
            // Classes are removed only after the grade delete succeeds, and the returned value
            // reflects the grade delete alone.
            if (res)
            {
                _dbh.ExecuteNonQuery(string.Format("Delete From db_class Where Grade ='{0}'", gradeId));
            }
            return res;
        }

        /// <summary>
        /// 根据Origin获得GradeCode
        /// </summary>
        public int GetGradeCode(string gradeId)
        {
            return int.Parse( _dbh.ExecuteScalar("SELECT Id FROM `db_grade` WHERE OriginalId='"+EscapeSql(gradeId)+"'").ToString());
        }

        /// <summary>
        /// 根据学校编码获得年级列表
        /// </summary>
        /// <param name="schoolCode">学校编码</param>
        public List<Grade> GetGradeBySchoolCode(string schoolCode)
        {
            string sql = string.Format(@"SELECT t1.* FROM `db_grade` as t1 LEFT JOIN db_school as t2 ON t1.school = t2.Id WHERE t2.OriginalId = '{0}'", EscapeSql(schoolCode));
            return _dbh.ExecuteAsEntityList<Grade>(sql);
        }
    }
}
