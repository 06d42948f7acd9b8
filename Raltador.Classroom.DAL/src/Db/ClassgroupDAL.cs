/*
 * Deletes a class group after first removing its db_groupstudend member rows.
 */
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Db
{
    public class ClassgroupDAL : BaseDAL<Classgroup>
    {
        public bool DeleteClassgroup(int groupid)
        {
            string sql = string.Format("Delete From db_groupstudend Where ClassGroup = '{0}'", groupid);
            _dbh.ExecuteNonQuery(sql);
            // The returned bool reflects only the group delete.
            return _dbh.Delete<Classgroup>(groupid);
        }
    }
}
