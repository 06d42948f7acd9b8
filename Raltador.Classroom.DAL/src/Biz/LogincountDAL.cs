/*
 * Builds login-count reports from Logincount rows at three levels: per school, per class within
 * one school, and per teacher on one page of users. Each public method first looks up a School row
 * by its OriginalId. It then fetches the matching Logincount rows for each school, class or user
 * and uses the length of that list as the count. String values go through EscapeSql before being
 * placed in WHERE strings. Class and teacher results are reordered so the largest counts come
 * first, and the results are returned in three plain data classes.
 */
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL.Rbac;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Biz
{
    public class LogincountDAL : BaseDAL<Logincount>
    {
        public List<BySchoolData> GetLoginCountBySchool(List<string> schoolList)
        {
            List<BySchoolData> dataList = new List<BySchoolData>();

            // Output order follows schoolList, and ids with no matching school are dropped
            // silently. If several schools share an id, only the first match is reported.
            foreach (string schoolOriginalId in schoolList)
            {
                List<School> schools = _dbh.GetBySQL<School>(string.Format("OriginalId = '{0}'", EscapeSql(schoolOriginalId)));
                if (schools == null || schools.Count == 0)
                {
                    continue;
                }
                BySchoolData data = new BySchoolData();
                data.SchoolCode = schools[0].OriginalId;
                data.SchoolName = schools[0].Name;
                // Login rows are matched on the school's OriginalId, not on its database Id.
                List<Logincount> teacherList = _dbh.GetBySQL<Logincount>(string.Format("Type ='{0}' And School = '{1}'", "TEACHER", EscapeSql(schools[0].OriginalId)));
                List<Logincount> studentList = _dbh.GetBySQL<Logincount>(string.Format("Type ='{0}' And School = '{1}'", "STUDENT", EscapeSql(schools[0].OriginalId)));
                // Counts are stored as strings here, while the class and teacher reports use ints.
                data.TeacherCount = teacherList.Count.ToString();
                data.StudentCount = studentList.Count.ToString();
                dataList.Add(data);
            }

            return dataList;
        }

        public List<ByClassData> GetLoginCountByClass(string schoolId)
        {
            List<ByClassData> dataList = new List<ByClassData>();
            List<School> schools = _dbh.GetBySQL<School>(string.Format("OriginalId = '{0}'", EscapeSql(schoolId)));
            if (schools == null || schools.Count == 0)
            {
                return dataList;
            }
            // Grades are linked by the school's database Id, while login rows further down are
            // linked by the class OriginalId.
            List<Grade> gradeList = _dbh.GetBySQL<Grade>(string.Format("School = '{0}'", schools[0].Id));
            foreach (Grade grade in gradeList)
            {
                List<Class> classList = _dbh.GetBySQL<Class>(string.Format("Grade = '{0}'",grade.Id));
                foreach (Class classe in classList)
                {
                    List<Logincount> loginCountList = _dbh.GetBySQL<Logincount>(string.Format("Class = '{0}'", EscapeSql(classe.OriginalId)));
                    ByClassData data = new ByClassData();
                    // For example, grade "One" and class "A" give the label "【One】 A".
                    data.ClassName = "【" + grade.Name + "】 " + classe.Name;
                    data.ClassCode = classe.OriginalId;
                    data.Count = loginCountList.Count;

                    dataList.Add(data);
                }
            }
            // This sorts by Count in descending order in place. For each position i, any later
            // element with a larger count is swapped into i. For example, counts [2,5,3] become
            // [5,2,3] and then [5,3,2]. Ties do not keep their original order.
            ByClassData tmp;
            for (int i = 0; i < dataList.Count; i++)
            {
                for (int j = i + 1; j < dataList.Count; j++)
                {
                    if (dataList[j].Count > dataList[i].Count)
                    {
                        tmp = dataList[j];
                        dataList[j] = dataList[i];
                        dataList[i] = tmp;
                    }
                }
            }

            return dataList;
        }

        public DataResult<ByTeacherData> GetLoginCountByTeacher(string schoolId, int pageSize, int pageIndex)
        {
            DataResult<ByTeacherData> result = new DataResult<ByTeacherData>();
            List<School> schools = _dbh.GetBySQL<School>(string.Format("OriginalId = '{0}'", EscapeSql(schoolId)));
            if (schools == null || schools.Count == 0)
            {
                // An unknown school yields a result with no rows and no RowCount set.
                return result;
            }
            int rowCount = 0;
            string where = string.Format("School = '{0}'", EscapeSql(schoolId));
            // RowCount counts every matching user, not just this page, so a caller can compute the
            // number of pages. The filter is on School only.
            result.RowCount = int.Parse(new UserDAL().GetTableCount("rbac_user", where));
            // The out rowCount is never read; RowCount comes from the separate count query above.
            List<User> teachers = _dbh.GetPageBySQL<User>(pageSize, pageIndex, out rowCount, where);
            List<ByTeacherData> dataList = new List<ByTeacherData>();
            foreach (User user in teachers)
            {
                ByTeacherData data = new ByTeacherData();
                data.TeacherCode = user.OriginalId;
                List<Userinfo> infos = _dbh.GetBySQL<Userinfo>(string.Format("User = '{0}'", user.Id));
                // TeacherName stays null when the user has no Userinfo row.
                if (infos.Count != 0)
                {
                    data.TeacherName = infos[0].Name;
                }
                List<Logincount> loginCounts = _dbh.GetBySQL<Logincount>(string.Format("School ='{0}' And Code = '{1}' And Type = '{2}'", EscapeSql(schoolId), EscapeSql(user.OriginalId), "TEACHER"));
                data.TeacherCount = loginCounts.Count;
                dataList.Add(data);
            }
            // The ordering is the same descending swap as in GetLoginCountByClass. Because it runs
            // after paging, it orders only the users on the current page.
            ByTeacherData tmp;
            for (int m = 0; m < dataList.Count; m++)
            {
                for (int j = m + 1; j < dataList.Count; j++)
                {
                    if (dataList[j].TeacherCount > dataList[m].TeacherCount)
                    {
                        tmp = dataList[j];
                        dataList[j] = dataList[m];
                        dataList[m] = tmp;
                    }
                }
            }
            result.DataList = dataList;
            return result;
        }

        /// <summary>
        /// Doubles backslashes and single quotes, so O'Brien becomes O''Brien and a\b becomes a\\b.
        /// A null input is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }

    /// <summary>
    /// Report row for one school, with teacher and student login counts stored as text.
    /// </summary>
    public class BySchoolData
    {
        public string SchoolCode { get; set; }
        public string SchoolName { get; set; }
        public string TeacherCount { get; set; }
        public string StudentCount { get; set; }
    }
    /// <summary>
    /// Report row for one class: its OriginalId, the grade-prefixed display name and the number of
    /// logins.
    /// </summary>
    public class ByClassData
    {
        public string ClassCode { get; set; }
        public string ClassName { get; set; }
        public int Count { get; set; }
    }
    /// <summary>
    /// Report row for one user on the current page, where TeacherCount is that user's number of
    /// TEACHER logins.
    /// </summary>
    public class ByTeacherData
    {
        public string TeacherCode { get; set; }
        public string TeacherName { get; set; }
        public int TeacherCount { get; set; }
    }
}
