/*
 * Replaces a user's direct permission links in one transaction. It deletes all rbac_userpermission
 * rows for the user, then inserts one row per given permission Id. It commits when every step
 * succeeds and rolls back when any step throws.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Rbac
{
    public class UserpermissionDAL : BaseDAL<Userpermission>
    {
        public Transfer.Bool UpdatePermission(int id, List<int> permissionList)
        {
            Transfer.Bool data = new Transfer.Bool();
            //删除与重新添加同在一个事务中
            _dbh.TransactionBegin();
            try
            {
                _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userpermission Where User = '{0}'", id));

                foreach (int permId in permissionList)
                {
                    Userpermission rolePerm = new Userpermission();
                    rolePerm.User = new User { Id = id };
                    rolePerm.Permission = new Permission { Id = permId };
                    _dbh.Insert<Userpermission>(rolePerm);
                }

                data.Result = true;
            }
            catch (Exception e)
            {
                data.Result = false;
                data.Message = "[ 发生异常 ]:" + e.Message + "\r\n" + e.StackTrace;
            }
            // Result is false only through the catch, so a failed insert also undoes the earlier
            // delete; the exception text and stack trace are returned in Message.
            if (data.Result) _dbh.TransactionCommit(); else _dbh.TransactionRollBack();

            return data;
        }
    }
}
