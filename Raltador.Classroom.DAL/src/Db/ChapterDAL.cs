/*
 * Removes a school's chapters along with the course points that belong to them.
 */
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Db
{
    public class ChapterDAL : BaseDAL<Chapter>
    {
        /// <summary>
        /// 删除学校的章节及其知识点
        /// </summary>
        public void DeleteBySchoolId(string schoolid)
        { 
            // Course points go first, since the subquery finds their chapter ids through the
            // db_chapter rows deleted by the next statement.
            _dbh.ExecuteNonQuery("DELETE FROM `db_coursepoint` WHERE ChapterId IN (SELECT ChapterId FROM `db_chapter` WHERE SchoolId = @SchoolId)", schoolid);
            _dbh.ExecuteNonQuery("DELETE FROM `db_chapter` WHERE SchoolId = @SchoolId", schoolid);
        }
    }
}
