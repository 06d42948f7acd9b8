namespace Raltador.DBHelpers.Util
{
    /// <summary>
    /// 排序实例信息，name代表字段名称
    /// </summary>
    public struct SortReverserInfo
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string name;
        /// <summary>
        /// 排序方式ASC DESC
        /// </summary>
        public Direction direction;
        /// <summary>
        /// 排序对象，只对服务器查询有效
        /// </summary>
        public Target target;

        /// <summary>
        /// 排序方向
        /// </summary>
        public enum Direction
        {
            /// <summary>
            /// ASC is value zero, so a default SortReverserInfo sorts ascending.
            /// </summary>
            ASC,
            DESC
        }
        /// <summary>
        /// 排序对象
        /// </summary>
        public enum Target
        {
            /// <summary>
            /// CUSTOMER is value zero, so an unset target is CUSTOMER; per the field comment,
            /// target only matters for server queries.
            /// </summary>
            CUSTOMER,
            FORM,
            FIELD,
            SERVER
        }
    }
}
