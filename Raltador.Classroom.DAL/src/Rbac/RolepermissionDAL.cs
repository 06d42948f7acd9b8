/*
 * Creates a role together with its permission links, and rewrites an existing role's permission
 * set. Both methods work through the inherited _dbh helper and write one Rolepermission row per
 * permission id. Both report through Bool, turning any exception into Result false with the
 * message and stack trace.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.DAL.Base;
using Raltador.Classroom.Model.Rbac;
using Raltador.DBHelpers.Interfaces;
using Raltador.DBHelpers.Models;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Transfer;

namespace Raltador.Classroom.DAL.Rbac
{
    public class RolepermissionDAL : BaseDAL<Rolepermission>
    {
        /// <summary>
        /// 添加角色
        /// </summary>
        /// <param name="name">角色名</param>
        /// <param name="permissionList">权限列表</param>
        /// <returns></returns>
        public Bool AddRolepermission(string name, List<int> permissionList)
        {
            Bool ret = new Bool();
            try
            {
                // Doubles backslashes and single quotes so the name stays inside the quoted
                // literal, e.g. a'b is searched as a''b. A null name is searched as empty but
                // stored unchanged.
                string safeName = (name ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
                List<Role> roleList = _dbh.GetBySQL<Role>(string.Format("Name ='{0}'", safeName));

                // A role whose name already exists is rejected with a message rather than merged
                // with the new permissions.
                if (roleList.Count == 0)
                {
                    Role role = new Role();
                    role.Name = name;

                    if (_dbh.Insert<Role>(role))
                    {
                        // Insert only reports success, so the new row and its Id are fetched by
                        // querying the name again, and the first match is used.
                        List<Role> rolelist = _dbh.GetBySQL<Role>(string.Format("Name ='{0}'", safeName));
                        Role newrole = rolelist[0];
                        // Insert results are ignored and ids are neither checked nor deduplicated,
                        // so a repeated id gives repeated rows. An empty list leaves the role with
                        // no permissions, and Result is still true.
                        foreach (var id in permissionList)
                        {
                            Rolepermission roleperm = new Rolepermission();
                            roleperm.Role = newrole;
                            roleperm.Permission = new Permission() { Id = id };
                            _dbh.Insert<Rolepermission>(roleperm);
                        }
                        ret.Result = true;
                    }
                    else
                    {
                        ret.Message = "角色添加失败";
                        ret.Result = false;
                    }
                }
                else
                {
                    ret.Message = "角色已存在";
                    ret.Result = false;
                }
            }
            catch (Exception ex)
            {
                ret.Result = false;
                ret.Message = "[ 发生异常 ]:" + ex.Message + "\r\n" + ex.StackTrace;
            }
            return ret;
        }

        /// <summary>
        /// 更新角色
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="permissionList">权限列表</param>
        /// <returns></returns>
        public Bool UpdateRolepermission(Role role, List<int> permissionList)
        {
            Bool ret = new Bool();
            try
            {
                // Replaces the whole permission set: the role row is updated, every existing link
                // for role.Id is deleted, then each listed id is inserted. An empty list therefore
                // removes all permissions, and the return value of Update is not checked.
                _dbh.Update<Role>(role);
                _dbh.ExecuteNonQuery(string.Format("Delete From rbac_rolepermission Where Role = '{0}'"
                    , role.Id));
                // A throw partway through this loop leaves only the links inserted so far, and the
                // method reports Result false.
                foreach (var id in permissionList)
                {
                    Rolepermission rolePerm = new Rolepermission();
                    rolePerm.Role = role;
                    rolePerm.Permission = new Permission() { Id = id };
                    _dbh.Insert<Rolepermission>(rolePerm);
                }
                ret.Result = true;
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
