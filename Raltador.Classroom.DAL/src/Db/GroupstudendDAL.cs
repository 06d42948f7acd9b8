/*
 * Inherits all its data access for Groupstudend from BaseDAL and adds no members.
 */
using Raltador.Classroom.Model.Db;
namespace Raltador.Classroom.DAL.Db
{
    public class GroupstudendDAL : BaseDAL<Groupstudend>
    {
    }
}
