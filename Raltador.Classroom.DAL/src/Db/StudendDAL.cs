/*
 * Reads and writes student rows for the classroom database through the _dbh helper, building SQL
 * text with string formatting. The paged listing runs a count query and a page query over the same
 * filter. It then swaps each student's id-only class for the full class record, using one batch
 * lookup. Spreadsheet import runs its inserts in one transaction. The Mac and device updates, the
 * group-based filter and the class-wide delete each work on their own. Free-text values pass
 * through EscapeSql before being placed inside quoted SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Raltador.Classroom.DAL.Util;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using System.IO;

namespace Raltador.Classroom.DAL.Db
{
    public class StudendDAL : BaseDAL<Studend>
    {

        #region 获取所有学生信息
        /// <summary>
        /// 获取所有学生信息
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="classid"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataResult<Studend> GetAllStudent(int pagesize, int pageindex, int? classid, string name)
        {
            var res = new DataResult<Studend>();
            // "1=1" lets each optional filter be appended as " And ..." without checking whether
            // it is the first condition; with no filters every student matches.
            string where = "1=1";
            if (classid != null)
            {
                where += string.Format(" And t1.Class = '{0}' ", classid.Value);
            }
            if (!string.IsNullOrEmpty(name))
            {
                where += string.Format(" And t1.Name Like '%{0}%' ", EscapeSql(name));
            }
            string str_sql = "SELECT COUNT(*) FROM `db_studend` as t1 LEFT JOIN `db_class` as t2 ON t1.Class = t2.Id LEFT JOIN `db_grade` as t3 ON t2.Grade = t3.Id WHERE " + where + " ORDER BY t3.Sort, t2.Sort";
            // RowCount is the total matching the filter across all pages, not the size of this
            // page; a null scalar counts as 0.
            res.RowCount = _dbh.ExecuteScalar(str_sql) == null ? 0 : int.Parse(_dbh.ExecuteScalar(str_sql).ToString());
            // LIMIT offset is (pageindex - 1) * pagesize, so pageindex is 1-based: pageindex 3
            // with pagesize 20 gives LIMIT 40,20, rows 41 to 60 in grade order, then class order.
            string str_sql_2 = "SELECT t1.* FROM `db_studend` as t1 LEFT JOIN `db_class` as t2 ON t1.Class = t2.Id LEFT JOIN `db_grade` as t3 ON t2.Grade = t3.Id WHERE " + where + " ORDER BY t3.Sort, t2.Sort LIMIT " + string.Format(" {0},{1} ", ((pageindex - 1) * pagesize).ToString(), pagesize.ToString());
            var studendlist = Studend.ToList(_dbh.ExecuteAsDataTable(str_sql_2));
            //加载学生所属班级的完整信息
            string str_class_id = string.Empty;
            foreach (var item in studendlist)
            {
                if (item.Class != null)
                {
                    // Builds a quoted, comma-separated id list: classes 3 and 5 give "'3','5',". A
                    // class shared by several students appears once per student, which IN accepts.
                    str_class_id += "'" + item.Class.Id + "'" + ",";
                }
            }
            // No student on the page has a class, or the page is empty, so the batch lookup is
            // skipped and the rows are returned as loaded.
            if (string.IsNullOrEmpty(str_class_id))
            {
                res.DataList = studendlist;
                return res;
            }
            // Drops the trailing comma so the list fits inside In(...).
            str_class_id = str_class_id.Substring(0, str_class_id.Length - 1);
            var classlist = _dbh.GetBySQL<Model.Db.Class>(string.Format("t_db_class.Id In({0})", str_class_id), true);
            foreach (var item in studendlist)
            {
                if (item.Class != null)
                {
                    var c = classlist.Find(e => e.Id == item.Class.Id);
                    if (c != null)
                    {
                        item.Class = c;
                    }
                    else {
                        // A student whose class id matched no returned class record loses its
                        // class reference instead of keeping the id-only stub.
                        item.Class = null;
                    }
                }
            }
            res.DataList = studendlist;
            return res;
        }
        #endregion

        #region 添加excel
        /// <summary>
        /// 添加excel
        /// </summary>
        /// <param name="base64Excel"></param>
        /// <returns></returns>
        public Bool AddExcel(int classid, string base64Excel)
        {
            var res = new Bool();
            // The path is relative, so it resolves against the process working directory; the
            // class id and a timestamp down to ten-thousandths of a second keep the names apart.
            var filePath = "temp/" + "class_" + classid + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".xlsx";
            File.WriteAllBytes(filePath, Convert.FromBase64String(base64Excel));
            // Writing, parsing and deleting run before the transaction and outside the try, so a
            // bad base64 string or an unreadable workbook throws to the caller instead of setting
            // res.Message.
            var dt = ExcelUtil.ExcelToDataTable(filePath, false);
            File.Delete(filePath);
            #region 插入数据库
            // 执行插入，全部成功才提交
            _dbh.TransactionBegin();
            try
            {
                // Starts at row 1, so the sheet's first row is never imported. Columns 0, 1 and 2
                // are read as name, sex and card number, and every student goes into classid.
                for (int i = 1; i <= dt.Rows.Count - 1; i++)
                {
                    Studend studend = new Studend();
                    studend.Class = new Model.Db.Class() { Id = classid };
                    studend.Name = dt.Rows[i][0].ToString();
                    studend.Sex = dt.Rows[i][1].ToString();
                    studend.IcCardNo = dt.Rows[i][2].ToString();
                    _dbh.Insert(studend);
                }
                res.Result = true;
            }
            catch (Exception vEx)
            {
                res.Result = false;
                res.Message = "[ 发生异常 ]:" + vEx.Message + "\r\n" + vEx.StackTrace;
            }
            // Commits only when every row went in; the first failing insert ends the loop, and all
            // rows from this import are rolled back.
            if (res.Result) _dbh.TransactionCommit(); else _dbh.TransactionRollBack();
            #endregion;

            return res;
        }
        #endregion

        #region 根据班级id获取所有未分组的学生
        /// <summary>
        /// 根据班级id获取所有未分组的学生
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public List<Studend> GetNoGroupByClass(int classId)
        {
            // Gathers every student who belongs to any group of the class, across all of its
            // groups.
            List<Studend> studendList = new List<Studend>();
            var classgrouplist = _dbh.GetBySQL<Model.Db.Classgroup>(string.Format("Class = '{0}'", classId));
            foreach (var item in classgrouplist)
            {
                var groupstudendlist = _dbh.GetBySQL<Model.Db.Groupstudend>(string.Format("ClassGroup = '{0}'", item.Id));
                foreach (var item2 in groupstudendlist)
                {
                    studendList.Add(item2.Studend);
                }
            }
            string tmp_str = string.Empty;
            foreach (var item in studendList)
            {
                tmp_str += "'" + item.Id + "'" + ",";
            }
            if (!string.IsNullOrEmpty(tmp_str))
            {
                tmp_str = tmp_str.Substring(0, tmp_str.Length - 1);
            }
            // With no grouped students the Not IN clause is left off, since an empty IN() is not
            // valid SQL, and all students of the class are returned. For example, grouped ids 7
            // and 8 in class 2 give "Class ='2' And Id Not IN('7','8')".
            string condition = string.Format("Class ='{0}'", classId);
            if (!string.IsNullOrEmpty(tmp_str))
            {
                condition += string.Format(" And Id Not IN({0})", tmp_str);
            }
            return _dbh.GetBySQL<Studend>(condition);
        }
        #endregion

        #region 修改学生信息
        public bool UpdateStudent(Studend studend)
        {
            // Without a Mac the student row is updated directly. With one, a Device row carrying
            // that Mac is created first if none exists. Either way the result is the outcome of
            // the student update.
            if (string.IsNullOrEmpty(studend.Mac))
            {
                return _dbh.Update(studend);
            }
            else {
                var deviceList = _dbh.GetBySQL<Device>(string.Format("Mac = '{0}'", EscapeSql(studend.Mac)));
                if (deviceList.Count == 0) {
                    var device = new Device();
                    device.Mac = studend.Mac;
                    _dbh.Insert(device);
                }
                return _dbh.Update(studend); 
            }
        }
        #endregion

        #region 根据班级id删除连带的学生
        public void DeleteStudentByClassId(int classid)
        {
            // Removes every student row of the class in one statement.
            string sqltext = string.Format("DELETE FROM `db_studend` WHERE Class='{0}'", classid);
           _dbh.ExecuteNonQuery(sqltext);
        }
        #endregion

        #region 停用设备后修改原学生Mac和替换用学生Mac相同
        public bool UpdateStudentByOid(string mac, string oid)
        {
            //sql清除使用和替换用学生之前的Mac地址
            string sqltext = string.Format("UPDATE `db_studend` SET `Mac`='' WHERE Mac = '{0}'", EscapeSql(mac), EscapeSql(oid));
            // Clearing this Mac from every student who holds it comes first, so that after the
            // next update the Mac sits only on students with the given OriginalId.
            _dbh.ExecuteNonQuery(sqltext);
            //sql将OriginalId对应学生的Mac地址设为该Mac
            string sqltext2 = string.Format("UPDATE `db_studend` SET `Mac`='{0}' WHERE OriginalId = '{1}'", EscapeSql(mac), EscapeSql(oid));
            // True only when at least one student has that OriginalId; the clearing step above has
            // already run either way.
            if (_dbh.ExecuteNonQuery(sqltext2) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Doubles backslashes and single quotes so text can sit inside a quoted SQL literal. Null
        /// stays null, and string.Format renders it as an empty string, giving ''.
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
