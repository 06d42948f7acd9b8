/*
 * Holds one user record under the TableInfo name rbac_user: a Code, a Pass string, creation and
 * last login times, an OriginalId and a School. Unlike in Grade and Subject, School here is a
 * string rather than a School object. The properties are plain and raise no change notification.
 */
using System;
using Raltador.DBHelpers.Attributes;

namespace Raltador.Classroom.Model.Rbac
{
    [TableInfo(Name="rbac_user")]
    public class User
    {
        private int _id;
        private string _code;
        private string _pass;
        private DateTime _createtime;
        private DateTime? _lastlogintime;
        private string _originalid;
        private string _school;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Pass
        {
            get { return _pass; }
            set { _pass = value; }
        }

        public DateTime CreateTime
        {
            get { return _createtime; }
            set { _createtime = value; }
        }

        /// <summary>
        /// LastLoginTime is nullable, so it can hold null. CreateTime is not nullable and defaults
        /// to DateTime.MinValue.
        /// </summary>
        public DateTime? LastLoginTime
        {
            get { return _lastlogintime; }
            set { _lastlogintime = value; }
        }

        public string OriginalId
        {
            get { return _originalid; }
            set { _originalid = value; }
        }

        public string School
        {
            get { return _school; }
            set { _school = value; }
        }

    }
}
