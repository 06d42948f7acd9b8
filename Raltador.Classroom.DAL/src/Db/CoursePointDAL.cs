/*
 * Data access for CoursePoint rows; it adds no members beyond BaseDAL<CoursePoint>.
 */
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.DAL.Db
{
    public class CoursePointDAL : BaseDAL<CoursePoint>
    {
    }
}
