/*
 * Declares DatabaseTypeBase, a class with no members beyond a public parameterless constructor.
 */
namespace Raltador.DBHelpers.Models
{
    using MSSQL = System.Data.SqlClient;
    using System.Data.OleDb;
    public class DatabaseTypeBase
    {
        public DatabaseTypeBase() { }
    }
}
