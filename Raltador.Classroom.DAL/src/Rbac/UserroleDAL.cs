/*
 * Replaces a user's role links in one transaction. It deletes all rbac_userrole rows for the user,
 * then inserts one row per given role Id. It commits on success and rolls back when any step
 * throws.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Rbac
{
    public class UserroleDAL : BaseDAL<Userrole>
    {
        public Transfer.Bool UpdateUserRole(int id, List<int> roleList)
        {
            Transfer.Bool data = new Transfer.Bool();
            //删除与重新添加同在一个事务中
            _dbh.TransactionBegin();
            try
            {
                _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userrole Where User = '{0}'", id));

                foreach (int roleId in roleList)
                {
                    Userrole rolePerm = new Userrole();
                    rolePerm.User = new User { Id = id };
                    rolePerm.Role = new Role { Id = roleId };
                    _dbh.Insert<Userrole>(rolePerm);
                }

                data.Result = true;
            }
            catch (Exception e)
            {
                data.Result = false;
                data.Message = "[ 发生异常 ]:" + e.Message + "\r\n" + e.StackTrace;
            }
            // Result is false only through the catch, so a failed insert also rolls back the
            // delete, leaving the old roles in place.
            if (data.Result) _dbh.TransactionCommit(); else _dbh.TransactionRollBack();

            return data;
        }

    }
}
