/*
 * Permission data access comes entirely from BaseDAL<Permission>; nothing is added here.
 */
using Raltador.Classroom.DAL.Base;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Rbac
{
    public class PermissionDAL : BaseDAL<Permission>
    {
    }
}
