using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers.Util;
using System;

namespace Raltador.DBHelpers.Attributes
{
    /// <summary>
    /// 数据库表名
    /// </summary>
    public class TableInfoAttribute:Attribute
    {
        /// <summary>
        /// 数据库的表名称
        /// </summary>
        public string Name = null;
    }
}
