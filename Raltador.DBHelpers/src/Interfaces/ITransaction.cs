using System.Data.SqlClient;

namespace Raltador.DBHelpers.Interfaces
{
    /// <summary>
    /// TransactionCommit and TransactionRollBack end the transaction started by TransactionBegin,
    /// so call TransactionBegin first.
    /// </summary>
    public interface ITransaction
    {
        /// <summary>
        /// 启动事务
        /// </summary>
        void TransactionBegin();
        /// <summary>
        /// 回滚事务
        /// </summary>
        void TransactionRollBack();
        /// <summary>
        /// 提交事务
        /// </summary>
        void TransactionCommit();
    }
}
