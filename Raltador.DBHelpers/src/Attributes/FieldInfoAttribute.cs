using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers.Util;
using System;

namespace Raltador.DBHelpers.Attributes
{
    /// <summary>
    /// 自定义属性，映射方法
    /// </summary>
    public class FieldInfoAttribute : Attribute
    {
        /// <summary>
        /// 映射字段名称
        /// </summary>
        public string Name = null;
        /// <summary>
        /// 可以更新到数据库的值，与CanUpdate属性相关联
        /// </summary>
        public Object UpdateValue = null;
        /// <summary>
        /// 可以插入到数据的值，与CanInsert属性相关联
        /// </summary>
        public Object InsertValue = null;
        /// <summary>
        /// 是否可以更新到数据库
        /// </summary>
        public bool CanUpdate = true;
        /// <summary>
        /// 是否可以插入到数据库
        /// </summary>
        public bool CanInsert = true;
        /// <summary>
        /// 是否可以从数据库获取
        /// </summary>
        public bool CanSelect = true;
        /// <summary>
        ///  是否是简单的提交过滤条件
        ///  如果为真则将此条件加入查询语句
        /// </summary>
        public bool Filter = false;
    }
}
