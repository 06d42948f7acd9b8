/*
 * Lists user accounts for administration by joining db_userinfo with rbac_user, and builds a full
 * profile of one user from its account, detail row, roles and permissions. The user list is paged,
 * and each listed user's roles are loaded with one extra query per user. A non-admin user's
 * permissions are the union of direct grants and every role's grants, with duplicates removed by
 * Id. The user whose code is "admin" receives every permission instead. SQL text is assembled with
 * string.Format, and free text passes through EscapeSql.
 */
using System;
using System.Collections.Generic;
using Raltador.Classroom.DAL.Transfer;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Rbac;

namespace Raltador.Classroom.DAL.Db
{
    public class UserinfoDAL : BaseDAL<Userinfo>
    {
        /// <summary>
        ///  获取管理人员
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="roleId">查询条件为RoleID</param>
        /// <param name="username">查询条件为用户名</param>
        /// <returns></returns>
        public List<GetUserData> GetUser(int pagesize, int pageindex, int? roleId, string username)
        {
            // where keeps a leading and a trailing space, and each appended clause ends with one,
            // because it is joined straight between "WHERE" and "ORDER" with no separators.
            string where = " 1=1 ";
            // roleId limits the list to users who hold that role in rbac_userrole.
            if (roleId != null)
            {
                where += string.Format(" AND t2.Id IN(SELECT User FROM rbac_userrole WHERE Role ='{0}') ", roleId);
            }
            // Only null skips the name filter; an empty string yields Like '%%', which matches
            // every non-null name.
            if (username != null)
            {
                where += string.Format(" AND t1.Name Like '%{0}%' ", EscapeSql(username));
            }
            // Paging is 1-based: pageindex 2 with pagesize 10 gives LIMIT 10,10, ordered by
            // account id.
            string str = "SELECT t2.`Id`, t2.`Code`, t1.`Name`, t2.`CreateTime`,t1.`IsDisabled`,t2.OriginalId,t2.School FROM `db_userinfo` as t1 LEFT JOIN `rbac_user` as t2 ON t1.User = t2.Id WHERE" + where + "ORDER by t2.Id LIMIT " + string.Format("{0},{1}", ((pageindex - 1) * pagesize).ToString(), pagesize);
            var list = _dbh.ExecuteAsEntityList<GetUserData>(str);
            foreach (var item in list)
            {
                item.RoleList = new List<Role>();
                // One query per listed user; a user with no role rows keeps an empty, non-null
                // RoleList.
                var userrolelist = _dbh.GetBySQL<Userrole>(string.Format("t_rbac_userrole.User = '{0}'", item.Id), true);
                if (userrolelist.Count != 0)
                {
                    foreach (var item2 in userrolelist)
                    {
                        item.RoleList.Add(item2.Role);
                    }
                }
            }

            return list;
        }
        /// <summary>
        /// 班级分配班主任时获取未绑定班级的用户
        /// </summary>
        /// <returns></returns>
        public List<GetUserData> GetNotSetTeacher(string flag)
        {
            // flag names a column of biz_classteacher; doubling backticks keeps it one quoted
            // identifier, and null becomes an empty name. Users with any row where that column is
            // '1' are left out.
            string str = string.Format("SELECT t2.`Id`, t2.`Code`, t1.`Name`, t2.`CreateTime`,t1.`IsDisabled` FROM `db_userinfo` as t1 LEFT JOIN `rbac_user` as t2 ON t1.User = t2.Id WHERE User NOT IN ( Select User FROM biz_classteacher Where `{0}` = '1' )", (flag ?? string.Empty).Replace("`", "``"));
            return _dbh.ExecuteAsEntityList<GetUserData>(str);
        }
        /// <summary>
        /// 根据班级获取老师
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public List<GetUserData> GetTeacherByClassTeacher(int classId)
        {
            // The condition on t2 drops users without a classteacher row, so only teachers of
            // classId whose ETeachFlag is '0' are returned.
            string str = string.Format("SELECT t3.Id, t3.Code, t1.Name, t3.CreateTime,t1.`IsDisabled` FROM `db_userinfo` as t1 LEFT JOIN biz_classteacher as t2 ON t1.User = t2.User LEFT JOIN rbac_user as t3 ON t1.User = t3.Id WHERE t2.Class ='{0}' And t2.ETeachFlag = '0'", classId);
            return _dbh.ExecuteAsEntityList<GetUserData>(str);
        }
        /// <summary>
        /// 根据id获取用户基本信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UserData GetUserById(int id)
        {
            //用户基本信息
            var res = new UserData();
            // Expects the user and its db_userinfo row to exist; an empty result makes the [0]
            // index throw.
            var userList = _dbh.GetBySQL<User>(string.Format("Id = '{0}'", id));
            res.User = userList[0];
            //用户详细信息
            var userinfoList = _dbh.GetBySQL<Userinfo>(string.Format("User ='{0}'", res.User.Id));
            res.Userinfo = userinfoList[0];

            //角色信息
            var rolelist = _dbh.GetBySQL<Userrole>(string.Format("t_rbac_userrole.User = '{0}'", res.User.Id), true);
            res.Role = new List<Role>();
            if (rolelist.Count != 0)
            {
                foreach (var item in rolelist)
                {
                    res.Role.Add(item.Role);
                }
            }
            //权限信息
            res.Permission = new List<Permission>();
            // The "admin" code takes every permission from PermissionDAL and skips the user and
            // role grant tables.
            if (res.User.Code == "admin")
            {
                res.Permission.Clear();
                res.Permission = new Rbac.PermissionDAL().GetAll();
            }
            else
            {
                var userPermissionList = _dbh.GetBySQL<Userpermission>(string.Format("t_rbac_userpermission.User = '{0}'", res.User.Id), true);
                if (userPermissionList.Count != 0)
                {
                    foreach (var item in userPermissionList)
                    {
                        // Direct grants come first, then role grants, each added only if its Id is
                        // not already present: direct {1,2} and a role with {2,3} give {1,2,3}.
                        var p = res.Permission.Find(e => e.Id == item.Permission.Id);
                        if (p == null)
                        {
                            res.Permission.Add(item.Permission);
                        }
                    }
                }
                foreach (var item in res.Role)
                {
                    var rolepermissionList = _dbh.GetBySQL<Rolepermission>(string.Format("t_rbac_rolepermission.Role = '{0}'", item.Id), true);
                    foreach (var rolePermission in rolepermissionList)
                    {
                        var permission = res.Permission.Find(e => e.Id == rolePermission.Permission.Id);
                        if (permission == null)
                        {
                            res.Permission.Add(rolePermission.Permission);
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// 直接删除掉关联表db_userinfo的数据
        /// </summary>
        /// <param name="userid"></param>
        public void DeleteSql(int userid)
        {
            // Removes only the user's db_userinfo rows; the rbac_user account and the role rows
            // are left in place.
            string sql = string.Format("Delete From db_userinfo Where User ='{0}'", userid);
            _dbh.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Doubles backslashes and single quotes for quoted literals; null stays null.
        /// </summary>
        private static string EscapeSql(object value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToString().Replace("\\", "\\\\").Replace("'", "''");
        }


        /// <summary>
        /// Row shape filled by the three list queries. Only GetUser selects OriginalId and School
        /// and fills RoleList, so these stay unset in results from the other two.
        /// </summary>
        public class GetUserData
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public DateTime CreateTime { get; set; }
            public bool IsDisabled { get; set; }
            public string OriginalId { get; set; }
            public string School { get; set; }
            public List<Role> RoleList { get; set; }
        }
    }
}
