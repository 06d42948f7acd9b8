/*
 * Lists supported database kinds (internal, as it has no access modifier) and the four statement
 * kinds.
 */
using Raltador.DBHelpers.Util;

namespace Raltador.DBHelpers.Models
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    enum DatabaseType
    {
        /// <summary>
        /// Being first, SQLServer is value zero, the default of an unset DatabaseType.
        /// </summary>
        SQLServer,
        Oracle,
        None
    }

    /// <summary>
    /// 数据库操作类型
    /// </summary>
    public enum ExecuteType
    {
        Insert,
        Delete,
        Update,
        Select
    }
}
