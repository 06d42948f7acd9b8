using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Util;
namespace Raltador.Classroom.DAL.Db
{
    public class GroupstudendDAL : BaseDAL<Groupstudend>
    {
    }
}
