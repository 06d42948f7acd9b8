/*
 * Holds a user's profile details for the db_userinfo table, attached to an Rbac.User account:
 * name, phone, course, awards, teacher text, avatar URL and a disabled flag. Every member is a
 * plain accessor with no checks.
 */
using System;
using Raltador.DBHelpers;
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Db
{
    /// <summary>
    /// 用户信息详情
    /// </summary>
    [TableInfoAttribute(Name = "db_userinfo")]
    public class Userinfo
    {
        private int _id;
        /// <summary>
        /// Refers to the account object itself rather than an id, so a Userinfo can be built with
        /// User left null.
        /// </summary>
        private Rbac.User _user;
        private string _name;
        private string _phone;
        private string _course;
        private string _awards;
        private string _teacherWrote;
        private string _photeUrl;
        /// <summary>
        /// Defaults to false, so a new profile counts as enabled until this is set.
        /// </summary>
        private bool _isDisabled;
        /// <summary>
        /// Only this field's property carries FieldInfo Filter; it holds the avatar as a Base64
        /// string next to the PhoteUrl path.
        /// </summary>
        private string _fileBase64;
        /// <summary>
        /// 标识
        /// </summary>
        public int Id { get { return _id; } set { _id = value; } }
        /// <summary>
        /// 用户
        /// </summary>
        public Rbac.User User { get { return _user; } set { _user = value; } }
        /// <summary>
        /// 姓名
        /// </summary>
        public String Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// 联系方式
        /// </summary>
        public String Phone { get { return _phone; } set { _phone = value; } }
        /// <summary>
        /// 执教科目
        /// </summary>
        public String Course { get { return _course; } set { _course = value; } }
        /// <summary>
        /// 个人荣誉
        /// </summary>
        public String Awards { get { return _awards; } set { _awards = value; } }
        /// <summary>
        /// 教师文案
        /// </summary>
        public String TeacherWrote { get { return _teacherWrote; } set { _teacherWrote = value; } }
        /// <summary>
        /// 教师头像
        /// </summary>
        public String PhoteUrl { get { return _photeUrl; } set { _photeUrl = value; } }
        /// <summary>
        /// 状态
        /// </summary>
        public bool IsDisabled { get { return _isDisabled; } set { _isDisabled = value; } }
        /// <summary>
        /// 头像的流
        /// </summary>
        [FieldInfo(Filter=true)]
        public string FileBase64 { get { return _fileBase64; } set { _fileBase64 = value; } }
    }
}
