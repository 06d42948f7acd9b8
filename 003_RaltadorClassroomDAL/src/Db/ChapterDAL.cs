using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Db
{
    public class ChapterDAL : BaseDAL<Chapter>
    {
        public void DeleteBySchoolId(string schoolid)
        { 
            
        }
    }
}
