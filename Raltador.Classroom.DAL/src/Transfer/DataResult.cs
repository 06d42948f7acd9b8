using System.Collections.Generic;

namespace Raltador.Classroom.DAL.Transfer
{
    /// <summary>
    /// 表示数据查询结果的数据传输对象。
    /// </summary>
    public class DataResult<T> where T : class
    {
        /// <summary>
        /// 符合搜索条件的数据行数。
        /// </summary>
        public int RowCount { get; set; }

        /// <summary>
        /// 实际搜索到的数据集，大小不超过搜索条件中设置的单页容量。
        /// </summary>
        public List<T> DataList { get; set; }
    }
}
