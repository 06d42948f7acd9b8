/*
 * Data access for Classmac rows; it adds no members beyond BaseDAL<Classmac>.
 */
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Db
{
    public class ClassmacDAL:BaseDAL<Classmac>
    {
    }
}
