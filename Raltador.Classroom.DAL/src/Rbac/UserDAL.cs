/*
 * Manages teacher login accounts across rbac_user, db_userinfo and the role and permission link
 * tables. Login checks the code and the MD5 hash of the password and rejects a disabled userinfo.
 * It then gathers roles and merges direct and role permissions into one list sorted by Id; the
 * admin code gets every permission instead. Finally it logs a Logincount row and saves
 * LastLoginTime. AddUser, UpdateUser and DeleteUser write the account, its userinfo and its links,
 * and catch exceptions into Transfer.Bool's Message. AddUserBase and UpdateUserBase find the
 * account's Id again through GetTeacherCode by OriginalId.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.Model.Rbac;
using Raltador.DBHelpers.MySql;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Db;

namespace Raltador.Classroom.DAL.Rbac
{
    public class UserDAL : BaseDAL<User>
    {
        /// <summary>
        /// Doubles backslashes and single quotes for use inside quoted SQL literals; null stays
        /// null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Result is false, with a message, for an unknown code, a wrong password or a disabled
        /// account. Only a full pass sets Result true, fills User, Userinfo, Role and Permission,
        /// and records the login.
        /// </summary>
        public Transfer.UserData Login(string code, string pass)
        {
            Transfer.UserData data = new Transfer.UserData();
            data.Message = String.Empty;
            
            // Only the first account with this Code is used.
            List<User> list = _dbh.GetBySQL<User>(string.Format("Code = '{0}'", EscapeSql(code)));
            if (list.Count == 0)
            {
                data.Result = false;
                data.Message = "没有找到登陆账号,请确认您的账号信息";
            }
            else
            {
                User user = list[0];
                // Pass holds an MD5 hash, as AddUser stores it, so the input is hashed before the
                // comparison.
                string inputPass = Util.Md5.MD5(pass);
                if (user.Pass != inputPass)
                {
                    data.Result = false;
                    data.Message = "密码错误,请确认您的密码";
                }
                else
                {
                    data.User = user;

                    // Userinfo is looked up by the account Id; a missing row gives an empty
                    // Userinfo rather than null.
                    List<Userinfo> userInfoList = _dbh.GetBySQL<Userinfo>(string.Format("User ='{0}'", data.User.Id));
                    if (userInfoList.Count == 0)
                    {
                        data.Userinfo = new Userinfo();
                    }
                    else
                    {
                        data.Userinfo = userInfoList[0];
                    }

                    // The disabled check runs only when Userinfo.Id is non-zero. A disabled
                    // account returns early, before roles, permissions or login counting.
                    if (data.Userinfo.Id != 0)
                    {
                        if (data.Userinfo.IsDisabled == true)
                        {
                            data.Result = false;
                            data.Message = "您的账号已被禁用";
                            return data;
                        }
                    }

                    List<Userrole> userRoleList = _dbh.GetBySQL<Userrole>(string.Format("t_rbac_userrole.User = '{0}'", data.User.Id), true);
                    
                    // Role is always set and is empty when the user has no role links, so the
                    // permission loop over roles can run without a null check.
                    data.Role = new List<Role>();
                    if (userRoleList.Count != 0)
                    {
                        foreach (Userrole item in userRoleList)
                        {
                            data.Role.Add(item.Role);
                        }
                    }

                    data.Permission = new List<Permission>();

                    // The admin code takes every permission from PermissionDAL.GetAll in the order
                    // returned, skipping the merge and the sort below.
                    if (code == "admin")
                    {
                        data.Permission.Clear();
                        data.Permission = new PermissionDAL().GetAll();
                    }
                    else
                    {
                        //用户所有权限
                        List<Userpermission> userPermissionList = _dbh.GetBySQL<Userpermission>(string.Format("t_rbac_userpermission.User = '{0}'", data.User.Id), true);
                        if (userPermissionList.Count != 0)
                        {
                            foreach (Userpermission userPermission in userPermissionList)
                            {
                                // Direct permissions are added first; Find by Id drops a
                                // permission already in the list.
                                Permission perm = data.Permission.Find(e => e.Id == userPermission.Permission.Id);
                                if (perm != null)
                                {
                                    continue;
                                }
                                data.Permission.Add(userPermission.Permission);
                            }
                        }



                        foreach (Role r in data.Role)
                        {
                            //角色所有权限
                            List<Rolepermission> rolePermissionList = _dbh.GetBySQL<Rolepermission>(string.Format("t_rbac_rolepermission.Role = '{0}'", r.Id), true);
                            // One query per role. A permission already present, whether direct or
                            // from an earlier role, is not added again.
                            foreach (Rolepermission rolePermission in rolePermissionList)
                            {
                                Permission perm = data.Permission.Find(e => e.Id == rolePermission.Permission.Id);
                                if (perm != null)
                                {
                                    continue;
                                }
                                data.Permission.Add(rolePermission.Permission);
                            }
                        }

                        //重新排序
                        for (int i = 0; i < data.Permission.Count; i++)
                        {
                            for (int j = i + 1; j < data.Permission.Count; j++)
                            {
                                // Exchange sort into ascending Id: after pass i, slot i holds the
                                // smallest remaining Id. With Ids 7,3,5, pass 0 swaps in 3 to give
                                // 3,7,5, and pass 1 swaps in 5 to give 3,5,7.
                                if (data.Permission[j].Id < data.Permission[i].Id)//小in大前
                                {
                                    //交换
                                    Permission temp = data.Permission[j];
                                    data.Permission[j] = data.Permission[i];
                                    data.Permission[i] = temp;
                                }
                            }
                        }
                    }


                    //===统计学校登陆人次
                    {
                        // LastLoginTime is only set in memory here; the Update after the
                        // Logincount insert saves it.
                        user.LastLoginTime = DateTime.Now;



                        // Each successful login, admin included, adds a Logincount row of Type
                        // TEACHER carrying the user's School and OriginalId.
                        Logincount logincount = new Logincount();
                        logincount.School = user.School;
                        logincount.Type = "TEACHER";
                        logincount.Code = user.OriginalId;
                        new LogincountDAL().Add(logincount);

                        _dbh.Update<User>(user);
                    }

                    data.Result = true;
                }
            }
            return data;
        }

        /// <summary>
        /// 更新班主任信息
        /// </summary>
        /// <param name="user">班主任登陆账户</param>
        /// <param name="userinfo">班主任</param>
        /// <returns></returns>
        public bool UpdateUserBase(User user, Userinfo userinfo)
        {
            // Saves the account, then copies only Name into the userinfo found through the account
            // Id looked up by OriginalId. Returns true when there is no userinfo row, and false
            // when either update fails.
            if (new UserDAL().Update(user))
            {
                //更新班主任名称
                int id = new UserDAL().GetTeacherCode(user.OriginalId);                
                List<Userinfo> userinfoList = new UserinfoDAL().GetBySQL(string.Format("User = '{0}'", id));
                if (userinfoList.Count!=0)
                {
                    Userinfo temp = userinfoList[0];
                    temp.Name = userinfo.Name;
                    if (new UserinfoDAL().Update(temp))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
                
               
            }
            else
            {
                return false;
            }
        }

        /// <param name="user">班主任登陆账户</param>
        /// <param name="userinfo">班主任</param>
        /// <returns></returns>
        public bool AddUserBase(User user, Userinfo userinfo)
        {
            // The new account's Id is read back by OriginalId, so user must carry an OriginalId.
            // The userinfo is then linked to a User that carries just that Id.
            if (new UserDAL().Add(user))
            {
                int id = new UserDAL().GetTeacherCode(user.OriginalId);
                userinfo.User = new User { Id = id };
                if (new UserinfoDAL().Add(userinfo))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Registers an account after checking that its Code is unused, then adds its userinfo,
        /// role links and permission links.
        /// </summary>
        public Transfer.Bool AddUser(string code, string pass, Userinfo info, List<int> roleList, List<int> permissionList)
        {
            Transfer.Bool data = new Transfer.Bool();
            try
            {
                //检查账号
                List<User> list = _dbh.GetBySQL<User>(string.Format("Code ='{0}'", EscapeSql(code)));
                if (list.Count != 0)
                {
                    data.Result = false;
                    data.Message = "[ " + code + " ] ,此账号已注册.";
                }
                else
                {
                    User user = new User();
                    user.Code = code;
                    // Stored as an MD5 hash, the same form Login compares against.
                    user.Pass = Util.Md5.MD5(pass);

                    user.CreateTime = DateTime.Now;
                    if (_dbh.Insert<User>(user))
                    {
                        // Re-reads the row by Code to get the Id assigned on insert, which the
                        // userinfo and link rows need.
                        User userTemp = _dbh.GetBySQL<User>(string.Format("Code ='{0}'", EscapeSql(code)))[0];

                        info.User = userTemp;
                        // A photo is uploaded only when both PhoteUrl and FileBase64 are
                        // non-empty; PhoteUrl is then replaced by what UploadFile returns.
                        if (!string.IsNullOrEmpty(info.PhoteUrl) && !string.IsNullOrEmpty(info.FileBase64))
                            info.PhoteUrl = Util.FileUtil.UploadFile(info.FileBase64, info.PhoteUrl);

                        _dbh.Insert<Userinfo>(info);

                        foreach (int roleid in roleList)
                        {
                            Userrole userRole = new Userrole();
                            userRole.User = userTemp;
                            userRole.Role = new Role { Id = roleid };
                            _dbh.Insert<Userrole>(userRole);
                        }

                        foreach (int permId in permissionList)
                        {
                            Userpermission userPerm = new Userpermission();
                            userPerm.User = userTemp;
                            userPerm.Permission = new Permission { Id = permId };
                            _dbh.Insert<Userpermission>(userPerm);
                        }

                        // Result is true once the account row is inserted and the later inserts
                        // return without throwing.
                        data.Result = true;
                    }
                    else
                    {
                        data.Result = false;
                        data.Message = "[ " + code + " ] ,注册失败.";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null role or permission list, ends in Result
                // false with its message and stack trace.
                data.Result = false;
                data.Message = "[ 发生异常 ]:" + e.Message + "\r\n" + e.StackTrace;
            }

            return data;
        }

        public Transfer.Bool DeleteUser(string code)
        {
            Transfer.Bool data = new Transfer.Bool();
            try
            {
                List<User> list = _dbh.GetBySQL<User>(string.Format("Code ='{0}'", EscapeSql(code)));
                if (list.Count != 0)
                {
                    User user = list[0];

                    // The Id is taken from the loaded user before its rbac_user row is deleted, so
                    // the userinfo, role and permission deletes can still match it.
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_user Where Code ='{0}'", EscapeSql(user.Code)));
                    _dbh.ExecuteNonQuery(string.Format("Delete From db_userinfo Where User ='{0}'", user.Id));
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userrole Where User = '{0}'", user.Id));
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userpermission Where User = '{0}'", user.Id));

                    data.Result = true;
                }
                else
                {
                    data.Message = "未找到账户";
                    data.Result = false;
                }
            }
            catch (Exception e)
            {
                data.Result = false;
                data.Message = "[ 发生异常 ]:" + e.Message + "\r\n" + e.StackTrace;
            }

            return data;
        }

        /// <summary>
        /// Refuses the admin code. For any other code it rewrites the account and its userinfo, and
        /// replaces all its role and permission links.
        /// </summary>
        public Transfer.Bool UpdateUser(string code,string pass, Userinfo info, List<int> roleList, List<int> permissionList)
        {
            Transfer.Bool data = new Transfer.Bool();
            try
            {
                if (code == "admin")
                {
                    data.Result = false;
                    data.Message = "管理员账户不允许修改";
                    return data;
                }
                else
                {

                    // Index [0] throws when no account has this code; the catch turns that into
                    // Result false.
                    User user = _dbh.GetBySQL<User>(string.Format("Code ='{0}'", EscapeSql(code)))[0];
                    // A pass equal to the stored hash is kept as it is, so a caller can send back
                    // the existing hash to leave the password unchanged; any other value is
                    // hashed.
                    if (user.Pass != pass)
                    {
                        user.Pass = Util.Md5.MD5(pass);
                    }
                    _dbh.Update<User>(user);

                    if (!string.IsNullOrEmpty(info.PhoteUrl) && !string.IsNullOrEmpty(info.FileBase64))
                        info.PhoteUrl = Util.FileUtil.UploadFile(info.FileBase64, info.PhoteUrl);

                    _dbh.Update<Userinfo>(info);

                    // Old links are deleted first and then one row is inserted per list entry, so
                    // the lists become the account's full set of links.
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userrole Where User = '{0}'", user.Id));
                    _dbh.ExecuteNonQuery(string.Format("Delete From rbac_userpermission Where User = '{0}'", user.Id));


                    foreach (int roleid in roleList)
                    {
                        Userrole userRole = new Userrole();
                        userRole.User = user;
                        userRole.Role = new Role { Id = roleid };
                        _dbh.Insert<Userrole>(userRole);
                    }

                    foreach (int permId in permissionList)
                    {
                        Userpermission userPerm = new Userpermission();
                        userPerm.User = user;
                        userPerm.Permission = new Permission { Id = permId };
                        _dbh.Insert<Userpermission>(userPerm);
                    }


                    data.Result = true;
                }

            }
            catch (Exception e)
            {
                data.Result = false;
                data.Message = "[ 发生异常 ]:" + e.Message + "\r\n" + e.StackTrace;
            }

            return data;
        }

        /// <summary>
        /// 启动或关闭用户状态，true启动，false关闭
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="startorstop"></param> 
        public Transfer.Bool StartOrStopUser(int userid, bool startorstop)
        {
            Transfer.Bool data = new Transfer.Bool();

            // true writes IsDisabled 0 and false writes 1, e.g. StartOrStopUser(5, false) disables
            // user 5. Result is false when no db_userinfo row was affected.
            string sql = string.Format("UPDATE `db_userinfo` SET `IsDisabled`='{0}' WHERE User ='{1}'", startorstop ? 0 : 1, userid);
            if (_dbh.ExecuteNonQuery(sql)>0)
            {               
                data.Result = true;
            }
            else
            {
                data.Result = false;
                data.Message = "启动或关闭失败";
            }

            return data;
        }

        /// <summary>
        /// 根据老师编号获取Id
        /// </summary>
        /// <param name="teacherId"></param>
        /// <returns></returns>
        public int GetTeacherCode(string teacherId)
        {
            // Maps an OriginalId to the numeric rbac_user Id by running int.Parse on the scalar
            // result.
            return int.Parse(_dbh.ExecuteScalar("SELECT Id FROM `rbac_user` WHERE OriginalId='"+EscapeSql(teacherId)+"'").ToString());
        }

    }
}
