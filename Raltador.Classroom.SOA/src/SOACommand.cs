/*
 * Routes POST requests to data-access and classroom-screen operations by matching the lowercased
 * tail of the url against one large switch. Each case decodes positional JSON parameters and
 * serializes the result back to JSON. The request body is a JSON array of strings, and each
 * element is itself JSON text that FromJson decodes to the type the case needs, so the indices
 * each case reads fix the argument order for that path. Calls that touch the classroom-screen
 * state lock AndroidGlobal.SyncRoot. Any exception during a POST is logged through Debuger and
 * turned into an empty reply. GET requests get a plain-text server time, and DownloadFolder
 * supplies a constant folder name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using Raltador.SOA.Bridge;
using Raltador.Classroom.Model;
using Raltador.Classroom.Model.Rbac;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.DAL;
using Raltador.Classroom.DAL.Rbac;
using Raltador.Classroom.DAL.Db;
using Raltador.Classroom.DAL.Biz;
using Raltador.Classroom.DAL.Transfer;

namespace Raltador.Classroom.SOA
{
    /// <summary>
    /// SOA命令处理类
    /// </summary>
    public class SOACommand : IHttp
    {
        #region // 获取文件落地目录
        /// <summary>
        /// 获取文件落地目录
        /// </summary>
        /// <returns></returns>
        public override string DownloadFolder()
        {
            // Overrides the base member with a constant relative folder name that is the same on
            // every call; nothing here combines it with a root path or checks that the folder
            // exists.
            return "Upload";
        }
        #endregion

        /// <summary>
        /// Every GET gets the same reply built from the server's local clock, whatever its url,
        /// query values or deviceCount. The text is not JSON-encoded, unlike POST results, and its
        /// date format follows the server's current culture.
        /// </summary>
        public override string ExecuteGet(string url, NameValueCollection getData, int? deviceCount)
        {
            return "SOA --> Server Time:" + DateTime.Now;
        }

        #region // 执行指令
        /// <summary>
        /// 获取执行数据
        /// </summary>
        /// <param name="url">指令地址：/soa/ver/class/method</param>
        /// <param name="postData">Json数组类型，如:["param1","param2"]</param>
        /// <returns></returns>
        public override string ExecutePost(string url, string postData, int? deviceCount)
        {
            // Everything below runs inside one try. Any failure, such as malformed JSON, a missing
            // array element, a non-numeric count, or indexing [0] into an empty result, ends in
            // the catch, which logs it and returns an empty string instead of propagating to the
            // HTTP layer.
            try
            {
                // Lowercasing the whole url first means every case label below must be written in
                // lowercase, because a label containing an uppercase letter could never match.
                // Only the url is lowercased; the argument values in postData keep their case.
                url = url.ToLower();  //将链接小写，然后对比

                // The body is decoded in two layers: first into a list of strings here, then each
                // element on its own by FromJson with the type the matching case expects. Example:
                // element text 5 decodes as int 5, element text "abc" including its quotes decodes
                // as the string abc, and element text null decodes as a null string.
                List<string> aryParm = FromJson<List<string>>(postData);
                //去掉SOA头
                String urlTrimSoa = url.Substring(url.IndexOf("/", 14) + 1);

                // urlTrimSoa holds the part of the url after the first slash found at or beyond
                // index 14, and that remainder, such as rbac/login, is what the switch compares.
                // If no slash exists from that index, IndexOf yields -1 and the whole url is kept.
                // A url shorter than 14 characters makes IndexOf throw, which the catch handles.
                urlTrimSoa = urlTrimSoa.ToLower();

                // Each case returns directly, so no path falls through into another. An unmatched
                // path reaches default, which replies with plain text rather than JSON.
                switch (urlTrimSoa)
                {
                    #region ====== 不需要token的方法 ======
                    // Reads no parameters and returns the string 0 serialized as JSON, so the
                    // client receives a quoted "0", not a number.
                    case "sys/nettest":     //返回客户端信息
                        return ToJson("0");
                    // Formats the server's local time with a fixed pattern, so this reply, unlike
                    // ExecuteGet's, does not depend on the server's culture; the result is a JSON
                    // string.
                    case "sys/gettime":     //数据时间
                        return ToJson(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // Takes two string parameters in order and serializes whatever UserDAL.Login
                    // returns. An array with fewer than two elements makes the indexer throw and
                    // ends in the catch.
                    case "rbac/login":      // 登录管理
                        return ToJson(new UserDAL().Login(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1])));
                    #endregion
                    #region // Rbac 模块
                    // The condition starts with 1=1 so that each optional filter can be appended
                    // with AND. The role in parameter 0 is decoded as a nullable int and formatted
                    // into the text, while the name in parameter 1 is bound through @name with %
                    // on both sides. Example: role 3 and name li give 1=1 AND User IN(... Role
                    // ='3') AND Name Like @name, with the single value %li%.
                    case "rbac/getusercount": // 获取用户记录
                        //Where
                        String userWhere = " 1=1 ";
                        List<object> userValues = new List<object>();
                        int? userSearchRole = FromJson<Nullable<int>>(aryParm[0]);
                        if (userSearchRole != null)
                        {
                            userWhere += String.Format(" AND User IN(SELECT User FROM rbac_userrole WHERE Role ='{0}') ", FromJson<Nullable<int>>(aryParm[0]));
                        }
                        // Parameter 1 is decoded once to test for null and again for the value. An
                        // empty string passes the null test and adds the pattern %%, which matches
                        // every non-null name.
                        if (FromJson<String>(aryParm[1]) != null)
                        {
                            userWhere += " AND Name Like @name ";
                            userValues.Add("%" + FromJson<String>(aryParm[1]) + "%");
                        }
                        // userValues is turned into an array in the order the placeholders were
                        // appended, and GetTableCount receives the values in that order.
                        return ToJson(new UserinfoDAL().GetTableCount("db_userinfo", userWhere, userValues.ToArray()));
                    case "rbac/getuserbysql": // 获取用户记录
                        // The decoded string is passed unchanged as the whole condition; the other
                        // paths below ending in bysql follow the same pattern.
                        return ToJson(new UserDAL().GetBySQL(FromJson<String>(aryParm[0])));
                    case "rbac/getuser": // 获取用户信息
                        // Forwards four positional values in order: two ints, a nullable int where
                        // a JSON null means no value, and a string.
                        return ToJson(new UserinfoDAL().GetUser(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<Nullable<int>>(aryParm[2]), FromJson<String>(aryParm[3])));
                    case "rbac/getuserbyid": // 获取当个用户信息
                        return ToJson(new UserinfoDAL().GetUserById(FromJson<int>(aryParm[0])));
                    case "rbac/adduserbase": // 保存用户信息
                        // Decodes a User from parameter 0 and a Userinfo from parameter 1; the add
                        // and update paths differ only in which UserDAL method receives them.
                        return ToJson(new UserDAL().AddUserBase(FromJson<User>(aryParm[0]), FromJson<Userinfo>(aryParm[1])));
                    case "rbac/updateuserbase": // 保存用户信息
                        return ToJson(new UserDAL().UpdateUserBase(FromJson<User>(aryParm[0]), FromJson<Userinfo>(aryParm[1])));
                    case "rbac/adduser": // 保存用户信息
                        // Expects five parameters in order: two strings, a Userinfo object and two
                        // int lists; updateuser below uses the same shape.
                        return ToJson(new UserDAL().AddUser(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1]), FromJson<Userinfo>(aryParm[2]), FromJson<List<int>>(aryParm[3]), FromJson<List<int>>(aryParm[4])));
                    case "rbac/deleteuser": // 删除用户
                        return ToJson(new UserDAL().DeleteUser(FromJson<string>(aryParm[0])));
                    case "rbac/updateuser": // 更新用户
                        return ToJson(new UserDAL().UpdateUser(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1]), FromJson<Userinfo>(aryParm[2]), FromJson<List<int>>(aryParm[3]), FromJson<List<int>>(aryParm[4])));
                    case "rbac/startorstopuser": //  设置用户权限
                        // Takes an int id and a bool flag, both decoded from their JSON forms, so
                        // the flag must be sent as true or false rather than as a quoted string.
                        return ToJson(new UserDAL().StartOrStopUser(FromJson<int>(aryParm[0]), FromJson<bool>(aryParm[1])));
                    case "rbac/getallpermission": // 获取所有权限
                        return ToJson(new PermissionDAL().GetAll());
                    case "rbac/getallrole": // 获取用户记录
                        return ToJson(new RoleDAL().GetAll());
                    case "rbac/getrolepermission": // 获取角色权限
                        // The role id is decoded as an int before formatting, so the condition
                        // receives its decimal digits; for example, 4 becomes Role ='4'.
                        return ToJson(new RolepermissionDAL().GetBySQL(String.Format("Role ='{0}'", FromJson<int>(aryParm[0]))));
                    case "rbac/addrolepermission": // 新增角色权限
                        return ToJson(new RolepermissionDAL().AddRolepermission(FromJson<string>(aryParm[0]), FromJson<List<int>>(aryParm[1])));
                    case "rbac/updaterolepermission": //  更换角色权限
                        // This update takes a whole Role object in parameter 0, while
                        // addrolepermission takes a plain string there, so clients must send the
                        // matching shape for each path.
                        return ToJson(new RolepermissionDAL().UpdateRolepermission(FromJson<Role>(aryParm[0]), FromJson<List<int>>(aryParm[1])));
                    case "rbac/deleterole": // 删除角色
                        return ToJson(new RoleDAL().DeleteRole(FromJson<int>(aryParm[0])));
                    #endregion
                    #region // DB 模块
                    // Parameters 0 and 1 are the page values and parameter 2 is an optional name
                    // filter. The same condition, including its ORDER BY, goes to both the count
                    // query and the page query, so RowCount and DataList describe the same
                    // filtered set.
                    case "db/getschool": //获取学段列表
                        int schoolRows = 0;
                        string schoolWhere = " 1=1 ";
                        List<object> schoolValues = new List<object>();
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                        {
                            schoolWhere += " And Name Like @name";
                            schoolValues.Add("%" + FromJson<string>(aryParm[2]) + "%");
                        }
                        schoolWhere += " ORDER BY Id DESC";
                        DataResult<School> schoolResult = new DataResult<School>();
                        // GetTableCount's result is parsed with Int32.Parse, so a non-numeric or
                        // empty count throws into the catch and the client gets an empty reply.
                        schoolResult.RowCount = Int32.Parse(new SchoolDAL().GetTableCount("db_school", schoolWhere, schoolValues.ToArray()));
                        schoolResult.DataList = new SchoolDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out schoolRows, schoolWhere, schoolValues.ToArray());
                        return ToJson(schoolResult);
                    case "db/getschoolbyoid": // 获取某一学校
                        // Looks up schools by OriginalId through a bound parameter and returns
                        // only the first match, or a JSON null when nothing matches; any further
                        // matches are ignored.
                        List<School> schoolList = new SchoolDAL().GetBySQL("OriginalId = @oid", FromJson<string>(aryParm[0]));
                        if (schoolList.Count != 0)
                        {
                            return ToJson(schoolList[0]);
                        }
                        return ToJson(null);
                    case "db/getgradecount": // 获取列表
                        // The school id is decoded as an int first, and the condition text carries
                        // an Order By clause into the count call along with the filter.
                        return ToJson(new GradeDAL().GetTableCount("db_grade", String.Format("School = '{0}' Order By Sort", FromJson<int>(aryParm[0]))));
                    case "db/getgrade": // 获取分页列表
                        int gradeRows = 0;
                        // Here the school id is parameter 2, because parameters 0 and 1 are the
                        // page values; in getgradecount it is parameter 0.
                        return ToJson(new GradeDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out gradeRows, String.Format("School = '{0}' Order By Sort,OriginalId DESC", FromJson<int>(aryParm[2]))));
                    case "db/getgradebyschoolcode":
                        return ToJson(new GradeDAL().GetGradeBySchoolCode(FromJson<string>(aryParm[0])));
                    case "db/addgrade":
                        // Add and update each take a single Grade object decoded from parameter 0;
                        // deletegrade takes only its int id.
                        return ToJson(new GradeDAL().Add(FromJson<Grade>(aryParm[0])));
                    case "db/updategrade": // 设置年级
                        return ToJson(new GradeDAL().Update(FromJson<Grade>(aryParm[0])));
                    case "db/deletegrade":
                        return ToJson(new GradeDAL().DeleteGrade(FromJson<int>(aryParm[0])));
                    case "db/getclasscount": // 获取班级列表记录数
                        String classWhere = " 1=1 ";
                        // Grade and red-flag filters are each optional, with a JSON null skipping
                        // that filter, and both are decoded as nullable ints before being
                        // formatted in. Example: parameters 2 and null give 1=1 And Grade = '2'.
                        // The count is taken from db_class through GradeDAL's GetTableCount, which
                        // receives the table name explicitly.
                        int? searchClassGrade = FromJson<Nullable<int>>(aryParm[0]);
                        if (searchClassGrade != null)
                        {
                            classWhere += String.Format(" And Grade = '{0}' ", FromJson<Nullable<int>>(aryParm[0]));
                        }
                        int? searchClassRedFlag = FromJson<Nullable<int>>(aryParm[1]);
                        if (searchClassRedFlag != null)
                        {
                            classWhere += String.Format(" And RedFlag = '{0}' ", FromJson<Nullable<int>>(aryParm[1]));
                        }
                        return ToJson(new GradeDAL().GetTableCount("db_class", classWhere));
                    case "db/getclass": // 获取班级列表
                        // Forwards the two page values and two nullable filters; a JSON null in
                        // either filter position is passed on as null.
                        return ToJson(new ClassDAL().GetClass(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<Nullable<int>>(aryParm[2]), FromJson<Nullable<int>>(aryParm[3])));
                    case "db/addclass": // 添加班级
                        return ToJson(new ClassDAL().Add(FromJson<Class>(aryParm[0])));
                    case "db/updateclass": // 更新班级
                        return ToJson(new ClassDAL().Update(FromJson<Class>(aryParm[0])));
                    case "db/deleteclass": // 删除班级
                        return ToJson(new ClassDAL().Delete(FromJson<int>(aryParm[0])));
                    case "db/classgetbysql": // 获取班级列表Bysql
                        return ToJson(new ClassDAL().GetBySQL(FromJson<string>(aryParm[0]), true));
                    case "db/getsubject": // 获取科目
                        int subjectRows = 0;
                        string subjectWhere = " 1=1 ";
                        List<object> subjectValues = new List<object>();
                        // The school filter is an exact match on parameter 2 and the course name
                        // is a LIKE on parameter 3. Values are added in the same order that
                        // @school and @name appear in the condition.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                        {
                            subjectWhere += " And SchoolOriginalId = @school";
                            subjectValues.Add(FromJson<string>(aryParm[2]));
                        }
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[3])))
                        {
                            subjectWhere += " And CourseName Like @name";
                            subjectValues.Add("%" + FromJson<string>(aryParm[3]) + "%");
                        }
                        subjectWhere += " ORDER BY Id DESC";
                        DataResult<Subject> subjectResult = new DataResult<Subject>();
                        subjectResult.RowCount = Int32.Parse(new SubjectDAL().GetTableCount("db_subject", subjectWhere, subjectValues.ToArray()));
                        // As with schools, the count and the page come from the same condition and
                        // values, so RowCount matches the filtered set the pages are drawn from.
                        subjectResult.DataList = new SubjectDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out subjectRows, subjectWhere, subjectValues.ToArray());
                        return ToJson(subjectResult);
                    case "db/getsubjectbysql":
                        return ToJson(new SubjectDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    // Path labels are compared as exact text, so this path and db/updatesdevice
                    // must be requested exactly as spelled here.
                    case "db/getsettting":
                        return ToJson(new SettingDAL().GetAll());
                    case "db/updatesetting":
                        // Parameter 0 carries the whole list of Setting objects as one JSON array,
                        // and the list is handed to UpdateSetting in a single call.
                        List<Setting> settingList = FromJson<List<Setting>>(aryParm[0]);
                        return ToJson(new SettingDAL().UpdateSetting(settingList));
                    case "db/getdevice":
                        // No filter is applied; only the two page values are read, and the count
                        // covers every row in db_device.
                        int deviceRows = 0;
                        string deviceWhere = " 1=1 ";
                        deviceWhere += " ORDER BY Id DESC";
                        DataResult<Device> deviceResult = new DataResult<Device>();
                        deviceResult.RowCount = Int32.Parse(new DeviceDAL().GetTableCount("db_device", deviceWhere));
                        deviceResult.DataList = new DeviceDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out deviceRows, deviceWhere);
                        return ToJson(deviceResult);
                    case "db/adddevice":
                        return ToJson(new DeviceDAL().Add(FromJson<Device>(aryParm[0])));
                    case "db/updatesdevice":
                        // Takes a list of Device objects in one parameter, while adddevice takes a
                        // single object.
                        return ToJson(new DeviceDAL().Updates(FromJson<List<Device>>(aryParm[0])));
                    case "db/deletedevice":
                        return ToJson(new DeviceDAL().Delete(FromJson<int>(aryParm[0])));
                    case "db/getdeviceinid":
                        // An empty or null list returns an empty JSON array without touching the
                        // database, so no empty IN() clause is ever built.
                        if (String.IsNullOrEmpty(FromJson<string>(aryParm[0])))
                        {
                            return ToJson(new List<Device>());
                        }
                        // 列表如 'mac1','mac2'：每个Mac作为一个参数
                        string[] deviceMacs = FromJson<string>(aryParm[0]).Split(',').Select(e => e.Trim().Trim('\'')).ToArray();
                        // Each cleaned Mac gets its own numbered placeholder. Example: the text
                        // 'aa', 'bb' splits into 'aa' and  'bb'; trimming spaces and then single
                        // quotes leaves aa and bb, and the condition becomes Mac in(@mac0,@mac1)
                        // with values aa and bb in that order.
                        return ToJson(new DeviceDAL().GetBySQL(String.Format("Mac in({0})", String.Join(",", deviceMacs.Select((e, i) => "@mac" + i))), deviceMacs));
                    case "db/getstudent": //获取学生列表
                        // Parameter 2 is read as a string only to test it for emptiness, then read
                        // again as an int. When it is empty or null, the class argument is passed
                        // as null and the other three parameters are forwarded unchanged.
                        if (!String.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                        {
                            return ToJson(new StudendDAL().GetAllStudent(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<int>(aryParm[2]), FromJson<String>(aryParm[3])));
                        }
                        return ToJson(new StudendDAL().GetAllStudent(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), null, FromJson<String>(aryParm[3])));
                    case "db/addstudent": // 新增学生
                        // Add takes a Studend object, and update goes through UpdateStudent rather
                        // than a generic Update; delete takes only the int id.
                        return ToJson(new StudendDAL().Add(FromJson<Studend>(aryParm[0])));
                    case "db/updatestudent": // 更新学生
                        return ToJson(new StudendDAL().UpdateStudent(FromJson<Studend>(aryParm[0])));
                    case "db/deletestudent": // 删除学生
                        return ToJson(new StudendDAL().Delete(FromJson<int>(aryParm[0])));
                    case "db/addstudentexcel":
                        return ToJson(new StudendDAL().AddExcel(FromJson<int>(aryParm[0]), FromJson<String>(aryParm[1])));
                    case "db/getnogroupingbyclass":
                        return ToJson(new StudendDAL().GetNoGroupByClass(FromJson<int>(aryParm[0])));
                    case "db/getstudentbyhasmac":
                        // The class value from parameter 0 is formatted straight into the
                        // condition, and only students whose Mac is set are returned.
                        return ToJson(new StudendDAL().GetBySQL(String.Format("Class = '{0}' And Mac is not null", FromJson<string>(aryParm[0]))));
                    case "db/updateserverstudata":
                        // ExternalDAL is built with an empty string here, and parameters 0 and 1
                        // are forwarded as a string and an int.
                        return ToJson(new ExternalDAL(String.Empty).UpdateClassStudent(FromJson<String>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "db/getclassgroup": // 获取班级组
                        int classGroupRows = 0;
                        string classGroupWhere = " 1=1 ";
                        // Unlike the neighbouring list paths, the name and class filters are
                        // written into the condition text itself rather than bound, and the count
                        // call receives no values array.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                            classGroupWhere += string.Format(" And Name Like '%{0}%'", FromJson<string>(aryParm[2]));
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[3])))
                            classGroupWhere += string.Format(" And Class = '{0}'", FromJson<string>(aryParm[3]));
                        classGroupWhere += " ORDER BY Id DESC";
                        DataResult<Classgroup> classGroupResult = new DataResult<Classgroup>();
                        classGroupResult.RowCount = Int32.Parse(new ClassgroupDAL().GetTableCount("db_classgroup", classGroupWhere));
                        // The page call reuses classGroupWhere, so the paged rows and RowCount
                        // come from the same filter and ordering.
                        classGroupResult.DataList = new ClassgroupDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out classGroupRows, classGroupWhere);
                        return ToJson(classGroupResult);
                    case "db/addclassgroup": // 新增班级组
                        return ToJson(new ClassgroupDAL().Add(FromJson<Classgroup>(aryParm[0])));
                    case "db/updateclassgroup": // 更新班级组
                        return ToJson(new ClassgroupDAL().Update(FromJson<Classgroup>(aryParm[0])));
                    case "db/deleteclassgroup": // 删除班级组
                        return ToJson(new ClassgroupDAL().DeleteClassgroup(FromJson<int>(aryParm[0])));
                    case "db/getgroupstudent": // 获取组内学生
                        int groupStudentRows = 0;
                        string groupStudentWhere = " 1=1 ";
                        List<object> groupStudentValues = new List<object>();
                        // The group filter is optional and bound through @group. The page call
                        // passes an extra true before the values array, while the count call takes
                        // the values alone.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                        {
                            groupStudentWhere += " And ClassGroup = @group";
                            groupStudentValues.Add(FromJson<string>(aryParm[2]));
                        }
                        groupStudentWhere += " ORDER BY Id DESC";
                        DataResult<Groupstudend> groupStudentResult = new DataResult<Groupstudend>();
                        groupStudentResult.RowCount = Int32.Parse(new GroupstudendDAL().GetTableCount("db_groupstudend", groupStudentWhere, groupStudentValues.ToArray()));
                        groupStudentResult.DataList = new GroupstudendDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out groupStudentRows, groupStudentWhere, true, groupStudentValues.ToArray());
                        return ToJson(groupStudentResult);
                    case "db/addgroupstudent": // 新增组内学生
                        // Adding takes a list of Groupstudend objects, so several members can be
                        // inserted in one request; deleting takes a list of string ids.
                        return ToJson(new GroupstudendDAL().Add(FromJson<List<Groupstudend>>(aryParm[0])));
                    case "db/deletegroupstudent": //删除组内学生
                        return ToJson(new GroupstudendDAL().Deletes(FromJson<List<String>>(aryParm[0])));
                    case "db/getstudentbygroup": // 获取组内学生
                        // The column is qualified with the t_db_groupstudend table name, and the
                        // group id is decoded as an int before it is formatted in.
                        return ToJson(new GroupstudendDAL().GetBySQL(String.Format("t_db_groupstudend.ClassGroup = '{0}'", FromJson<int>(aryParm[0])), true));
                    case "db/getstudentgroupbysql": // 获取组内学生
                        return ToJson(new GroupstudendDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "db/getresource":
                        int resourceRows = 0;
                        string resourceWhere = " 1=1 ";
                        List<object> resourceValues = new List<object>();
                        // Name is a LIKE filter and student is an exact match; each filter is
                        // added only when its parameter is non-empty, keeping the placeholders and
                        // values in the same order.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2])))
                        {
                            resourceWhere += " And Name Like @name";
                            resourceValues.Add("%" + FromJson<string>(aryParm[2]) + "%");
                        }
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[3])))
                        {
                            resourceWhere += " And Studend = @student";
                            resourceValues.Add(FromJson<string>(aryParm[3]));
                        }
                        resourceWhere += " ORDER BY Id DESC";
                        DataResult<Resource> resourceResult = new DataResult<Resource>();
                        resourceResult.RowCount = Int32.Parse(new ResourceDAL().GetTableCount("db_resource", resourceWhere, resourceValues.ToArray()));
                        resourceResult.DataList = new ResourceDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), out resourceRows, resourceWhere, resourceValues.ToArray());
                        return ToJson(resourceResult);
                    case "db/getresourcepagebysql":
                        string resourcePWhere = " 1=1 ";
                        // Parameter 2 is a raw condition fragment joined after 1=1 And, and an
                        // empty one selects the whole table. This overload takes the table name
                        // and returns a DataResults that already holds the page.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2]))) resourcePWhere += " And " + FromJson<string>(aryParm[2]);
                        ClassworkDAL cwDal = new ClassworkDAL();
                        DataResults<Resource> resourcePResult = new ResourceDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "db_resource", resourcePWhere);
                        // After paging, each resource with a Classwork set has it replaced by the
                        // row fetched by that Classwork's Id, one extra query per resource.
                        // Resources without a Classwork keep null, and an empty or null page skips
                        // the loop entirely.
                        if (resourcePResult.DataList != null && resourcePResult.DataList.Count != 0)
                        {
                            foreach (Resource resource in resourcePResult.DataList)
                            {
                                if (resource.Classwork != null)
                                    resource.Classwork = cwDal.GetByAllSql(String.Format("Select * From biz_classwork Where Id = '{0}'", resource.Classwork.Id));
                            }
                        }
                        return ToJson(resourcePResult);
                    case "db/getresourcbysql":
                        // This path and getresourcbysqlfalse differ only in the extra true passed
                        // to GetBySQL.
                        return ToJson(new ResourceDAL().GetBySQL(FromJson<string>(aryParm[0]), true));
                    case "db/getresourceaslist":
                        return ToJson(new ResourceDAL().GetResourceAsList(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1])));
                    case "db/getresourcbysqlfalse":
                        return ToJson(new ResourceDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "db/updateresource":
                        return ToJson(new ResourceDAL().UpdateResource(FromJson<Resource>(aryParm[0])));
                    case "db/updateresourcelistnoimage":
                        return ToJson(new ResourceDAL().Updates(FromJson<List<Resource>>(aryParm[0])));
                    case "db/updateresourcelist":
                        // The list variant takes UpdateResource items and goes through
                        // UpdateResourceList, while updateresourcelistnoimage takes plain Resource
                        // items and goes through Updates.
                        return ToJson(new ResourceDAL().UpdateResourceList(FromJson<List<UpdateResource>>(aryParm[0])));
                    case "db/getclasspc":
                        return ToJson(new ClassmacDAL().GetBySQL(FromJson<string>(aryParm[0]), true));
                    case "db/getgradepc":
                        return ToJson(new GradeDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "db/addclasspc":
                        return ToJson(new ClassmacDAL().Add(FromJson<Classmac>(aryParm[0])));
                    case "db/updateclasspc":
                        return ToJson(new ClassmacDAL().Update(FromJson<Classmac>(aryParm[0])));
                    case "db/getchapter":
                        return ToJson(new ChapterDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "db/getcoursepoint":
                        return ToJson(new CoursePointDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "db/getquestionbankcountbysql":
                        QuestionBankDAL qbCountDao = new QuestionBankDAL();
                        string qbCountWhere = " 1=1 ";
                        // An empty fragment leaves only 1=1. The count comes back as a string, so
                        // the client receives it as a quoted JSON string.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[0])))
                            qbCountWhere += " And " + FromJson<string>(aryParm[0]);
                        string qbCount = qbCountDao.GetTableCount("db_questionbank", qbCountWhere);
                        return ToJson(qbCount);
                    case "db/getquestionbankbysql":
                        QuestionBankDAL qbDao = new QuestionBankDAL();
                        string qbWhere = " 1=1 ";
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2]))) qbWhere += " And " + FromJson<string>(aryParm[2]);
                        DataResults<QuestionBank> qbResult = qbDao.GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "db_questionbank", qbWhere);
                        // Each row on the page then gets CreateUserName from its own GetUserName
                        // lookup on CreateUser, so a page of n rows costs n extra lookups.
                        foreach( QuestionBank qb in qbResult.DataList)
                        {
                            qb.CreateUserName = qbDao.GetUserName(qb.CreateUser);
                        }
                        return ToJson(qbResult);
                    case "db/addqustionbank":
                        return ToJson(new QuestionBankDAL().Add(FromJson<QuestionBank>(aryParm[0])));
                    case "db/updatequstionbank":
                        return ToJson(new QuestionBankDAL().UpdateBank(FromJson<QuestionBank>(aryParm[0])));
                    case "db/deletequstionbank":
                        return ToJson(new QuestionBankDAL().DeleteBank(FromJson<QuestionBank>(aryParm[0])));
                    case "db/getquestionbysql":
                        string qWhere = " 1=1 ";
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2]))) qWhere += " And " + FromJson<string>(aryParm[2]);
                        return ToJson(new QuestionDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "db_question", qWhere));
                    case "db/addqustion":
                        // The fully qualified name selects the Model.Db Question type explicitly
                        // for the add, update and delete question paths.
                        return ToJson(new QuestionDAL().AddQuestion(FromJson<Raltador.Classroom.Model.Db.Question>(aryParm[0])));
                    case "db/updatequstion":
                       return ToJson(new QuestionDAL().UpdateQuestion(FromJson<Raltador.Classroom.Model.Db.Question>(aryParm[0])));
                    case "db/deletequstion":
                        // The whole Question object is decoded but only its Id reaches Delete. A
                        // JSON null here leaves question null, so the Id access throws into the
                        // catch.
                        Raltador.Classroom.Model.Db.Question question = FromJson<Raltador.Classroom.Model.Db.Question>(aryParm[0]);
                        return ToJson(new QuestionDAL().Delete(question.Id));
                    #endregion

                    #region// Ext 模块
                    case "school/updateall":
                        // Runs UpdateSchool on the request thread, so the reply waits until it
                        // finishes.
                        return ToJson(new ExternalDAL(string.Empty).UpdateSchool());
                    #endregion

                    #region// Ext 同步模块
                    case "schooldataupdate/run":
                        // UpdateRun is started on a new background thread, and the reply, a JSON
                        // null, is sent at once, before that work finishes. Exceptions thrown on
                        // that thread are not caught by this method's catch, and as a background
                        // thread it does not keep the process alive on shutdown.
                        Thread updateRunThread = new Thread(new ThreadStart(new ExternalDAL(FromJson<String>(aryParm[0])).UpdateRun));
                        updateRunThread.IsBackground = true;
                        updateRunThread.Start();
                        return ToJson(null);
                    case "schooldataupdate/getstate":
                        // Get and set state both use an ExternalDAL built with an empty string and
                        // take no parameters.
                        return ToJson(new ExternalDAL(String.Empty).GetState());
                    case "schooldataupdate/setstate":
                        return ToJson(new ExternalDAL(String.Empty).SetState());
                    #endregion

                    #region// BIZ 模块
                    #region 普通接口
                    case "biz/getclassworkpagebysql":
                        string cwWhere = " 1=1 ";
                        // Same raw-fragment pattern as the other page paths: parameters 0 and 1
                        // are the page values and parameter 2 is an optional condition appended
                        // after 1=1 And.
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2]))) cwWhere += " And " + FromJson<string>(aryParm[2]);
                        return ToJson(new ClassworkDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "biz_classwork", cwWhere));
                    case "biz/getglasswork":
                        return ToJson(new ClassworkDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "biz/addclasswork":
                        return ToJson(new ClassworkDAL().Add(FromJson<Classwork>(aryParm[0])));
                    case "biz/addclassworkandreturn":
                        return ToJson(new ClassworkDAL().AddReturn(FromJson<Classwork>(aryParm[0])));
                    case "biz/addclassworkoverall":
                        // Takes a Classwork from parameter 0 and a QuestionBank from parameter 1
                        // and passes both to AddOverAll together.
                        return ToJson(new ClassworkDAL().AddOverAll(FromJson<Classwork>(aryParm[0]), FromJson<QuestionBank>(aryParm[1])));
                    case "biz/deleteclasswork":
                        return ToJson(new ClassworkDAL().DeleteClassWork(FromJson<Classwork>(aryParm[0])));
                    case "biz/getlogincountbyschool":
                        return ToJson(new LogincountDAL().GetLoginCountBySchool(FromJson<List<String>>(aryParm[0])));
                    case "biz/getlogincountbyclass":
                        return ToJson(new LogincountDAL().GetLoginCountByClass(FromJson<string>(aryParm[0])));
                    case "biz/getlogincountbyteacher":
                        return ToJson(new LogincountDAL().GetLoginCountByTeacher(FromJson<string>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<int>(aryParm[2])));
                    case "biz/getquestionsendbysql":
                        string qsWhere = " 1=1 ";
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[2]))) qsWhere += " And " + FromJson<string>(aryParm[2]);
                        return ToJson(new QuestionsendDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "biz_questionsend", qsWhere));
                    case "biz/getquestionsendby_tsql":
                        return ToJson(new QuestionsendDAL().GetBySQL(FromJson<string>(aryParm[0])));
                    case "biz/workstatistics":
                        // Forwards two ints, a nullable int where a JSON null means no value, and
                        // a string, in that order.
                        return ToJson(new QuestionsendDAL().WorkStatistics(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<int?>(aryParm[2]), FromJson<string>(aryParm[3])));
                    case "biz/getalivideolist":
                        // Parameter 0 is used twice: as the ExternalDAL constructor argument and
                        // as the first of the eleven string arguments to GetVideo. Parameters 0
                        // through 10 must all be present, or the indexer throws into the catch.
                        return ToJson(new ExternalDAL(FromJson<String>(aryParm[0])).GetVideo(FromJson<String>(aryParm[0]), FromJson<String>(aryParm[1]), FromJson<String>(aryParm[2]),
                            FromJson<String>(aryParm[3]), FromJson<String>(aryParm[4]), FromJson<String>(aryParm[5]), FromJson<String>(aryParm[6]), FromJson<String>(aryParm[7]),
                            FromJson<String>(aryParm[8]), FromJson<String>(aryParm[9]), FromJson<String>(aryParm[10])));
                    case "biz/getalivideoplayauth":
                        // Same pattern as the video list: parameter 0 builds the ExternalDAL and
                        // is also the first of four strings passed to GetPlayAuth.
                        return ToJson(new ExternalDAL(FromJson<String>(aryParm[0])).GetPlayAuth(FromJson<String>(aryParm[0]), FromJson<String>(aryParm[1]),
                            FromJson<String>(aryParm[2]), FromJson<String>(aryParm[3])));
                    case "biz/uploadquestionbank":
                        return ToJson(new SubjectDAL().UpLoadQuestionBank(FromJson<String>(aryParm[0])));
                    #endregion

                    #region 班级大屏接口
                    case "biz/regionpc":
                        // Serializes the newly constructed AndroidMethod object itself rather than
                        // the result of a method call. Like every call in this region,
                        // construction happens while holding AndroidGlobal.SyncRoot, so only one
                        // such operation runs at a time across request threads, and the lock is
                        // held through ToJson because the return expression is evaluated inside
                        // the lock.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod(FromJson<String>(aryParm[0]), FromJson<String>(aryParm[1]), FromJson<int>(aryParm[2]), FromJson<String>(aryParm[3])));
                    case "biz/insertscreen":
                        // The byte array in parameter 1 is decoded by Json.NET from a base64
                        // string, so clients must send the screen data in that form.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().InsertClassScreen(FromJson<int>(aryParm[0]), FromJson<Byte[]>(aryParm[1])));
                    case "biz/closescreen":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseClassScreen(FromJson<int>(aryParm[0])));
                    case "biz/addpraise":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AddPraise(FromJson<List<String>>(aryParm[0])));
                    case "biz/addquestion":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AddQuestion(FromJson<int>(aryParm[0]), FromJson<Question>(aryParm[1])));
                    case "biz/closequestion":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseQuestion(FromJson<int>(aryParm[0])));
                    case "biz/getanswer":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().GetAnswer(FromJson<int>(aryParm[0])));
                    case "biz/sendclasswork":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().SendClassWork(FromJson<int>(aryParm[0]), FromJson<Classwork>(aryParm[1])));
                    case "biz/closeclasswork":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseClassWork(FromJson<int>(aryParm[0])));
                    case "biz/lockclass":
                        // Takes the class id, a list of strings and a bool that chooses between
                        // locking and unlocking, in that order.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().LockOrUnLockClass(FromJson<int>(aryParm[0]), FromJson<List<string>>(aryParm[1]), FromJson<bool>(aryParm[2])));
                    case "biz/sendquickanswer":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().SendQuickAnswer(FromJson<int>(aryParm[0])));
                    case "biz/getquickanswer":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().GetQuickAnswer(FromJson<int>(aryParm[0])));
                    case "biz/openvideo":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().OpenVideo(FromJson<string>(aryParm[0])));
                    case "biz/closevideo":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseVideo(FromJson<string>(aryParm[0])));
                    case "biz/openbroadcast":
                        // Opening a broadcast takes two strings, while closing it takes only an
                        // int, so the two paths cannot share a parameter list.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().OpenBroadcastVideo(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1])));
                    case "biz/closebroadcast":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseBroadcastVideo(FromJson<int>(aryParm[0])));
                    case "biz/openclassvideo":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().OpenClassVideo(FromJson<int>(aryParm[0])));
                    case "biz/closeclassvideo":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseClassVideo(FromJson<int>(aryParm[0])));
                    #endregion

                    #region 学生机接口
                    case "biz/checkupdate":
                        // Reads no parameters and does not take the lock, unlike the screen calls
                        // around it.
                        return ToJson(new DeviceDAL().CheckUpdate());
                    case "biz/getstudentbymac":
                        // Looks up students by the Mac in parameter 0; if none match, the reply is
                        // a JSON null and nothing else changes. Otherwise only the first match is
                        // used: the device table is brought in line, the student's Class and that
                        // class's School are reloaded in full, a STUDENT login record is written,
                        // and the student is registered through the AndroidMethod constructor
                        // before the enriched student is returned.
                        List<Studend> studentList = new StudendDAL().GetBySQL("Mac = @mac", FromJson<string>(aryParm[0]));
                        if (studentList.Count != 0)
                        {
                            List<Device> deviceList = new DeviceDAL().GetBySQL("Mac = @mac", FromJson<string>(aryParm[0]));
                            // When no device row has this Mac, a new Device is added with only Mac
                            // set. Otherwise the first existing row is given the same Mac and
                            // passed to Update.
                            if (deviceList.Count == 0)
                            {
                                Device device = new Device();
                                device.Mac = FromJson<string>(aryParm[0]);
                                new DeviceDAL().Add(device);
                            }
                            else
                            {
                                deviceList[0].Mac = FromJson<string>(aryParm[0]);
                                new DeviceDAL().Update(deviceList[0]);
                            }
                            // Both reloads take element [0] directly, so an empty lookup throws
                            // into the catch and the client gets an empty reply, even though the
                            // device row has already been written by then.
                            studentList[0].Class = new ClassDAL().GetBySQL(String.Format("t_db_class.Id ='{0}'", studentList[0].Class.Id), true)[0];
                            // This step must follow the class reload, because it reads the school
                            // id through the reloaded Class.Grade.
                            studentList[0].Class.Grade.School = new SchoolDAL().GetBySQL(String.Format("Id ='{0}'", studentList[0].Class.Grade.School.Id))[0];
                            // The login record takes the school and class OriginalIds from the
                            // objects just reloaded, so it has to come after both lookups.
                            Logincount logincount = new Logincount();
                            logincount.School = studentList[0].Class.Grade.School.OriginalId;
                            logincount.Type = "STUDENT";
                            logincount.Code = studentList[0].OriginalId;
                            logincount.Class = studentList[0].Class.OriginalId;
                            new LogincountDAL().Add(logincount);
                            // Registration reuses the four-argument constructor from biz/regionpc,
                            // fed from the student row instead of request parameters, and takes
                            // the same lock.
                            lock (AndroidGlobal.SyncRoot) new AndroidMethod(studentList[0].Mac, studentList[0].OriginalId, studentList[0].Class.Id, studentList[0].Name);
                            return ToJson(studentList[0]);
                        }
                        return ToJson(null);
                    case "biz/updatestudentbyiod":
                        return ToJson(new StudendDAL().UpdateStudentByOid(FromJson<String>(aryParm[0]), FromJson<String>(aryParm[1])));
                    case "biz/resourceadd":
                        return ToJson(new ResourceDAL().AddResource(FromJson<Resource>(aryParm[0])));
                    case "biz/getmemory":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().FindMemory(FromJson<String>(aryParm[0])));
                    case "biz/getclassimage":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().GetClassImage(FromJson<int>(aryParm[0])));
                    case "biz/closepraise":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().ClosePraise(FromJson<String>(aryParm[0])));
                    case "biz/getquestion":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().GetQuestion(FromJson<int>(aryParm[0])));
                    case "biz/addanswer":
                        // Takes the class id and a ClassAnswer object decoded from parameter 1.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AddAnswer(FromJson<int>(aryParm[0]), FromJson<ClassAnswer>(aryParm[1])));
                    case "biz/closeanswer":
                       lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().CloseAnswer(FromJson<string>(aryParm[0])));
                    case "biz/getclasswork":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AndroidGetClassWork(FromJson<int>(aryParm[0])));
                    case "biz/closeclassworkresource":
                        // Expects five parameters in order: a string, two ints and two strings.
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AndroidCloseClassWork(FromJson<String>(aryParm[0]), FromJson<int>(aryParm[1]),
                            FromJson<int>(aryParm[2]), FromJson<String>(aryParm[3]), FromJson<String>(aryParm[4])));
                    case "biz/gethomework":
                        // Goes through ClassworkDAL rather than AndroidMethod, so this path and
                        // the homework paths after it run without the lock.
                        return ToJson(new ClassworkDAL().AndroidGetClassWork(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "biz/gethomeworkresource":
                        // Both filters are optional and qualified with the t_db_resource table
                        // name. With neither given the condition is just 1=1, and every row
                        // GetBySQL returns for it is listed.
                        string resourceResourceWhere = " 1=1 ";
                        List<object> resourceResourceValues = new List<object>();
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[0])))
                        {
                            resourceResourceWhere += " And t_db_resource.Classwork = @classwork";
                            resourceResourceValues.Add(FromJson<string>(aryParm[0]));
                        }
                        if (!string.IsNullOrEmpty(FromJson<string>(aryParm[1])))
                        {
                            resourceResourceWhere += " And t_db_resource.Studend = @student";
                            resourceResourceValues.Add(FromJson<string>(aryParm[1]));
                        }
                        return ToJson(new ResourceDAL().GetBySQL(resourceResourceWhere, true, resourceResourceValues.ToArray()));
                    case "biz/gethomeworkoverall":
                        return ToJson(new ClassworkDAL().GetClassOverAll(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "biz/gethomeworkoverallquestion":
                        return ToJson(new ClassworkDAL().GetClassOverAllQuestionSend(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "biz/gethomeworkoverallquestionre":
                        return ToJson(new ClassworkDAL().GetClassOverAllQuestionSendRe(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "biz/getstudentworkoverallquestionre":
                        return ToJson(new ClassworkDAL().GetStudentWorkOverAllQuestionSendRe(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "biz/gethomeworkoverallresource":
                        // Takes three ints in order, one more than the other overall paths above.
                        return ToJson(new ClassworkDAL().GetClassOverAllResource(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<int>(aryParm[2])));
                    case "biz/closequickanswer":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AndroidGetQuickAnswer(FromJson<string>(aryParm[0])));
                    case "db/deleteresource":
                        return ToJson(new ResourceDAL().Delete(FromJson<int>(aryParm[0])));
                    case "db/addresources":
                        return ToJson(new ResourceDAL().AddList(FromJson<List<Resource>>(aryParm[0])));
                    case "db/addclassworkstudent":
                        Classwork classwork = FromJson<Classwork>(aryParm[0]);
                        // Type is overwritten with STUDENT whatever value the client sent, before
                        // the classwork is added.
                        classwork.Type = "STUDENT";
                        return ToJson(new ClassworkDAL().AddClassWork(classwork));
                    case "db/getclassworkbystudent":
                        return ToJson(new ClassworkDAL().GetClassworkByStudent(FromJson<int>(aryParm[0]), FromJson<string>(aryParm[1])));
                    case "db/getclassworkbyclass":
                        return ToJson(new ClassworkDAL().GetClassworkByStairs(FromJson<string>(aryParm[0])));
                    case "db/getschoolsubject":
                        // Filters subjects by the school OriginalId through a bound parameter,
                        // with no paging.
                        return ToJson(new SubjectDAL().GetBySQL("SchoolOriginalId = @school", FromJson<string>(aryParm[0])));
                    case "biz/androidopenvideo":
                        lock (AndroidGlobal.SyncRoot) return ToJson(new AndroidMethod().AndroidOpenVideo(FromJson<string>(aryParm[0]), FromJson<string>(aryParm[1])));
                    
                    //添加学生端作业
                    case "biz/addstudentworkall":
                        // Takes a Studendwork from parameter 0 and a QuestionBank from parameter
                        // 1.
                        return ToJson(new StudendworkDAL().AddOverAll(FromJson<Studendwork>(aryParm[0]), FromJson<QuestionBank>(aryParm[1])));
                    case "biz/getstudentclasswork":
                        return ToJson(new StudendworkDAL().GetWorkAll(FromJson<int>(aryParm[0]), FromJson<String>(aryParm[1]), FromJson<int>(aryParm[2])));
                    case "biz/getstudentworkoverallquestion":
                        return ToJson(new StudendworkDAL().GetStudentOverAllQuestionSend(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "db/addstudentworkresources":
                        return ToJson(new ResourceDAL().AddStudentWorkResourceList(FromJson<List<Resource>>(aryParm[0])));
                    case "biz/getstudentworkoverallresource":
                        return ToJson(new StudendworkDAL().GetStudentOverAllResource(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<int>(aryParm[2])));
                    #endregion
                    case "biz/stclssworkscore":
                        // This path and the two after it each take a single int id and serialize
                        // what the matching QuestionsendDAL statistics method returns.
                        return ToJson(new QuestionsendDAL().StatisticsSource(FromJson<int>(aryParm[0])));
                    case "biz/restclssworkscore":
                        return ToJson(new QuestionsendDAL().StatisticsSourceRe(FromJson<int>(aryParm[0])));
                    case "biz/reststudentworkscore":
                        return ToJson(new QuestionsendDAL().StatisticsStudentSourceRe(FromJson<int>(aryParm[0])));
                    #endregion

                    #region// 外部WEB 模块
                    // Parameters are read as follows: 0 and 1 are page values, 2 is the
                    // question-bank type, 4 the creating user, 5 subject, 6 chapter, 7 point, 8
                    // school and 9 grade. Two condition fragments are built side by side:
                    // outQbqWhere is used by the first two branches of the final condition, and
                    // outQbEh, which never receives school or grade filters, is used by the last
                    // branch.
                    case "outweb/getqustionbank":
                        string outQbqWhere = " 1=1 ";
                        string outQbEh = "1=1 ";

                        // For the four type codes listed, chapter and point are not filtered at
                        // all. Every other type, including a null type, takes the default branch
                        // and filters on them as well.
                        switch (FromJson<string>(aryParm[2]))
                        {
                            case "YKSJ":
                            case "QZSJ":
                            case "QMSJ":
                            case "ZKSJ":
                                // An empty filter value does not mean any value: it adds IS NULL,
                                // so only rows with that column unset match. For example, an empty
                                // subject restricts every branch to SubJectId IS NULL.
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[5])))
                                {
                                    outQbqWhere += " And SubJectId = @subject ";
                                    outQbEh += " And SubJectId = @subject ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And SubJectId IS NULL ");
                                    outQbEh += String.Format(" And SubJectId IS NULL ");
                                }
                                // School and grade go into outQbqWhere only, so for these types
                                // outQbEh stays limited to the subject filter.
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[8])))
                                {
                                    outQbqWhere += " And SchoolId = @school ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And SchoolId IS NULL ");
                                }
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[9])))
                                {
                                    outQbqWhere += " And GradeId = @grade ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And GradeId IS NULL ");
                                }
                                break;
                            default:
                                // In the default branch, subject, chapter and point each go into
                                // both fragments, with the same IS NULL rule for empty values.
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[5])))
                                {
                                    outQbqWhere += " And SubJectId = @subject ";
                                    outQbEh += " And SubJectId = @subject ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And SubJectId IS NULL ");
                                    outQbEh += String.Format(" And SubJectId IS NULL ");
                                }
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[6])))
                                {
                                    outQbqWhere += " And ChapterId = @chapter ";
                                    outQbEh += " And ChapterId = @chapter ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And ChapterId IS NULL ");
                                    outQbEh += String.Format(" And ChapterId IS NULL ");
                                }
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[7])))
                                {
                                    outQbqWhere += " And PointId = @point ";
                                    outQbEh += " And PointId = @point ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And PointId IS NULL ");
                                    outQbEh += String.Format(" And PointId IS NULL ");
                                }
                                // As in the listed-type branch, school and grade affect
                                // outQbqWhere only.
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[8])))
                                {
                                    outQbqWhere += " And SchoolId = @school ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And SchoolId IS NULL ");
                                }
                                if (!string.IsNullOrEmpty(FromJson<string>(aryParm[9])))
                                {
                                    outQbqWhere += " And GradeId = @grade ";
                                }
                                else
                                {
                                    outQbqWhere += String.Format(" And GradeId IS NULL ");
                                }
                                break;
                        }

                        // AND binds tighter than OR in SQL, so the condition reads as three
                        // alternatives. The first is rows of the type created by the given user
                        // that match outQbqWhere. The second is shared rows of the type (IsShare
                        // '1') that match outQbqWhere. The third is shared rows of the type with
                        // CreateUser '0' that match outQbEh and whose SchoolId contains the school
                        // prefix. The trailing ORDER BY applies to the whole result.
                        string outQbWhere = String.Format("Type = @type And CreateUser = @user And {0} Or IsShare ='1' And Type = @type And {0} Or IsShare ='1' And Type = @type And {1} And CreateUser ='0' And SchoolId Like @schoolLike ORDER BY Id Desc",
                            outQbqWhere, outQbEh);
                        // schoolLike keeps only the part of the school value before the first
                        // underscore and wraps it in %, so abc_2 gives %abc% and a null school
                        // gives %% through the ?? fallback. Keys for filters the condition does
                        // not use are never read.
                        Dictionary<string, object> outQbValues = new Dictionary<string, object>() { { "type", FromJson<string>(aryParm[2]) }, { "user", FromJson<string>(aryParm[4]) },
                            { "subject", FromJson<string>(aryParm[5]) }, { "chapter", FromJson<string>(aryParm[6]) }, { "point", FromJson<string>(aryParm[7]) }, { "school", FromJson<string>(aryParm[8]) },
                            { "grade", FromJson<string>(aryParm[9]) }, { "schoolLike", "%" + (FromJson<string>(aryParm[8]) ?? String.Empty).Split('_')[0] + "%" } };
                        // 条件中同名参数会重复出现，按出现顺序逐个改名为 @p1、@p2…
                        List<object> outQbParams = new List<object>();
                        // Each placeholder occurrence is renamed in turn and its value appended,
                        // so repeated names become distinct positional parameters. Example with a
                        // listed type code, subject and school set and grade empty: the first
                        // branch yields @p1 to @p4, the second @p5 to @p7 and the third @p8 to
                        // @p10, ten values in all. \w+ is greedy, so @schoolLike is looked up
                        // whole, and a name missing from the dictionary throws into the catch.
                        outQbWhere = Regex.Replace(outQbWhere, "@(\\w+)", m => { outQbParams.Add(outQbValues[m.Groups[1].Value]); return "@p" + outQbParams.Count; });
                        // The page call receives the renamed condition together with the values in
                        // placeholder order.
                        DataResults<QuestionBank> outQbResult = new QuestionBankDAL().GetPageBySQL(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), "db_questionbank", outQbWhere, outQbParams.ToArray());
                        return ToJson(outQbResult);
                    case "outweb/addhomework":
                        int outhomeworkClass = 0;
                        // The class is resolved from its OriginalId in parameter 0. When none
                        // matches, its Id stays 0 and the classwork is still added with that Id.
                        // The creator and name come from parameters 1 and 2, and Type is fixed to
                        // AFTERSCHOOL.
                        List<Class> classList = new ClassDAL().GetBySQL("OriginalId = @oid", FromJson<string>(aryParm[0]));
                        if (classList != null && classList.Count != 0)
                        {
                            outhomeworkClass = classList[0].Id;
                        }
                        Classwork outHomeWork = new Classwork();
                        outHomeWork.Class = new Class() { Id = outhomeworkClass };
                        outHomeWork.CreateUser = FromJson<string>(aryParm[1]);
                        outHomeWork.Name = FromJson<string>(aryParm[2]);
                        outHomeWork.Type = "AFTERSCHOOL";
                        return ToJson(new ClassworkDAL().Add(outHomeWork));
                    case "outweb/addhomeworkoverall":
                        int outhomeworkClassOverAll = 0;
                        List<Class> classListoverall = new ClassDAL().GetBySQL("OriginalId = @oid", FromJson<string>(aryParm[0]));
                        if (classListoverall != null && classListoverall.Count != 0)
                        {
                            outhomeworkClassOverAll = classListoverall[0].Id;
                        }
                        Classwork outHomeWorkOverAll = new Classwork();
                        outHomeWorkOverAll.Class = new Class() { Id = outhomeworkClassOverAll };
                        outHomeWorkOverAll.CreateUser = FromJson<string>(aryParm[1]);
                        outHomeWorkOverAll.Name = FromJson<string>(aryParm[2]);
                        outHomeWorkOverAll.Type = "OVERALL";
                        // Same class lookup as addhomework, with Type fixed to OVERALL and a
                        // QuestionBank carrying only the Id from parameter 3.
                        return ToJson(new ClassworkDAL().AddOverAll(outHomeWorkOverAll, new QuestionBank() { Id = FromJson<int>(aryParm[3]) }));
                    case "outweb/classblackboard":
                        // This path and outweb/classwork forward the same four parameters, two
                        // ints and two strings, to different ClassworkDAL methods.
                        return ToJson(new ClassworkDAL().GetClassBoard(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<string>(aryParm[2]), FromJson<string>(aryParm[3])));
                    case "outweb/classwork":
                        return ToJson(new ClassworkDAL().GetClassWork(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<string>(aryParm[2]), FromJson<string>(aryParm[3])));
                    case "outweb/afterclasswork":
                        // Expects six parameters: two ints, three strings and a final int.
                        return ToJson(new ClassworkDAL().GetAfterClassWork(FromJson<int>(aryParm[0]), FromJson<int>(aryParm[1]), FromJson<string>(aryParm[2]), FromJson<string>(aryParm[3]), 
                            FromJson<string>(aryParm[4]), FromJson<int>(aryParm[5])));
                    case "outweb/addresource":
                        // Takes a Resource and a string; updatereresource below uses the same
                        // shape but calls UpdateResource.
                        return ToJson(new ClassworkDAL().AddResource(FromJson<Resource>(aryParm[0]), FromJson<string>(aryParm[1])));
                    case "outweb/updatereresource":
                        return ToJson(new ClassworkDAL().UpdateResource(FromJson<Resource>(aryParm[0]), FromJson<string>(aryParm[1])));

                    case "outweb/getclassrequestion":
                        return ToJson(new ClassworkDAL().GetClassOverAllQuestionSendReWx(FromJson<int>(aryParm[0]), FromJson<String>(aryParm[1])));
                    #region 微教案
                    case "outweb/stnothasresource":
                        return ToJson(new QuestionsendDAL().WorkStatisticsWx(FromJson<String>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "outweb/stclssworkchoose":
                        // This path and the next call the same statistics method and differ only
                        // in the fixed question-type label they pass.
                        return ToJson(new QuestionsendDAL().ChooseStatisticsClass(FromJson<int>(aryParm[0]), "选择题"));
                    case "outweb/stclssworkjudge":
                        return ToJson(new QuestionsendDAL().ChooseStatisticsClass(FromJson<int>(aryParm[0]), "判断题"));
                    case "outweb/stclssworkscore":
                        return ToJson(new QuestionsendDAL().StatisticsClass(FromJson<int>(aryParm[0])));
                    case "outweb/pathclassworksource":
                        // This path and pathreclassworksource both take a string and an int and
                        // differ only in the QuestionsendDAL method called.
                        return ToJson(new QuestionsendDAL().PathClassWork(FromJson<String>(aryParm[0]), FromJson<int>(aryParm[1])));
                    case "outweb/pathreclassworksource":
                        return ToJson(new QuestionsendDAL().PathClassReWork(FromJson<String>(aryParm[0]), FromJson<int>(aryParm[1])));
                    #endregion
                    // The label contains an underscore, so this path is requested as out_web
                    // rather than outweb like the rest of the region; it forwards six strings to
                    // SendClassSms.
                    case "out_web/sendclasssms":
                        return ToJson(new ExternalDAL(String.Empty).SendClassSms(FromJson<String>(aryParm[0]), FromJson<String>(aryParm[1]), FromJson<String>(aryParm[2]), FromJson<String>(aryParm[3]), FromJson<String>(aryParm[4]), FromJson<String>(aryParm[5])));
                    #endregion

                    #region// 测试模块
                    case "get/memory":
                        // Serializes AndroidGlobal.MemoryList while holding the same lock as the
                        // classroom-screen calls, so the serialization never overlaps any of those
                        // locked calls.
                        lock (AndroidGlobal.SyncRoot) return ToJson(AndroidGlobal.MemoryList);
                    case "check/check":
                        // Blocks the request thread for ten seconds, then replies in plain text
                        // with parameter 0 exactly as received, still in its JSON form because it
                        // is not passed through FromJson.
                        Thread.Sleep(10000);
                        return "线程:" + aryParm[0] + "完成";
                    #endregion
                    default:
                        // Echoes the unmatched path back as plain text in the lowercased form that
                        // was compared, not as JSON.
                        return "无效API:" + urlTrimSoa;
                }
            }
            catch (Exception e)
            {
                // Only the message and stack trace are logged. The caller gets an empty string,
                // which is not valid JSON, so failure can be told apart from a JSON null result,
                // which arrives as the text null.
                Debuger.Print(e.Message + "\r\n" + e.StackTrace);
                return String.Empty;
            }
        }
        # endregion

        #region // json to model
        /// <summary>
        /// json to model
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        private T FromJson<T>(string json)
        {
            // Uses Json.NET with default settings. A JSON null decodes to null for reference and
            // nullable types, which is how optional parameters are signalled throughout
            // ExecutePost, and malformed text throws into ExecutePost's catch.
            return JsonConvert.DeserializeObject<T>(json);
        }
        #endregion


        #region // model to json
        /// <summary>
        /// model to json
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private string ToJson(object obj)
        {
            // Default Json.NET serialization: a null object becomes the text null, and a string
            // becomes a quoted JSON string, so the string 0 is sent as "0".
            return JsonConvert.SerializeObject(obj);
        }
        #endregion
    }
}
