using System.Collections.Generic;

namespace Raltador.Classroom.Data
{
    /// <summary>
    /// 分页查询结果（服务端 DataResult / DataResults 的应答均可读入）
    /// </summary>
    public class DataResult<T>
    {
        /// <summary>
        /// 总页数
        /// </summary>
        public int MaxPage { get; set; }

        /// <summary>
        /// 当前页数据
        /// </summary>
        public List<T> DataList { get; set; }
    }
}
