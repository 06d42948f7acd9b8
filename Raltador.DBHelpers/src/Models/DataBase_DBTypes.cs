/*
 * Declares four classes deriving from DatabaseTypeBase, each with only a public parameterless
 * constructor and no members of its own, so they differ from each other only by type.
 */
namespace Raltador.DBHelpers.Models
{
    using MSSQL = System.Data.SqlClient;
    using System.Data.OleDb;

    public class DBTypeSqlServer : DatabaseTypeBase
    {
        public DBTypeSqlServer() { }
    }
    public class DBTypeOracle : DatabaseTypeBase
    {
        public DBTypeOracle() { }
    }
    public class DBTypeDefault : DatabaseTypeBase
    {
        public DBTypeDefault() { }
    }
    public class DBTypeMySQL : DatabaseTypeBase
    {
        public DBTypeMySQL() { }
    }
}
