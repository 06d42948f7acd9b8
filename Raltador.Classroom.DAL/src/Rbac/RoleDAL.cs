/*
 * Deletes a role by id and, only when that delete reports success, also deletes the user and
 * permission link rows that reference the id, reporting the outcome through Bool.
 */
using System;
using Raltador.Classroom.Model.Rbac;
using Raltador.Classroom.DAL.Base;
using Raltador.DBHelpers.MySql;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.DAL.Db;

namespace Raltador.Classroom.DAL.Rbac
{
    public class RoleDAL : BaseDAL<Role>
    {
        public Bool DeleteRole(int id)
        {
            Bool ret = new Bool();
            try
            {
                
                ret.Result = _dbh.Delete<Role>(id);

                // The link deletes run after the role row is already gone, so if either one
                // throws, the catch sets Result false even though the role itself has been
                // removed.
                if (ret.Result)
                {
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userrole Where Role = '{0}'"
                        , id
                        ));
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_rolepermission Where Role = '{0}'"
                        , id)); 
                }
            }
            catch (Exception ex)
            {
                ret.Result = false;
                ret.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            return ret;
        }
    }
}
