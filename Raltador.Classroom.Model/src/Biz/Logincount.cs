/*
 * Records one row of the biz_logincount table: school, code, type and class name as plain strings,
 * plus an id and creation time, with no logic beyond accessors.
 */
using System;
using Raltador.DBHelpers;
using Raltador.DBHelpers.Attributes;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.Model.Biz
{
    [TableInfoAttribute(Name= "biz_logincount")]
    public class Logincount
    {
        private int _id;
        private string _school;
        private string _code;
        private DateTime _createTime;
        private string _type;
        private string _class;
        public int Id { get { return _id; } set { _id = value; } }
        public String School { get { return _school; } set { _school = value; } }
        public String Code { get { return _code; } set { _code = value; } }
        /// <summary>
        /// NOW() is attached as this column's insert value.
        /// </summary>
        [FieldInfo(InsertValue = "NOW()")]
        public DateTime CreateTime { get { return _createTime; } set { _createTime = value; } }

        public string Type { get { return _type; } set { _type = value; } }
        //班级
        public String Class { get { return _class; } set { _class = value; } }
    
    }
}
