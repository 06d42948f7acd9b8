/*
 * Runs SQL against MySQL through ADO.NET. Each call either uses a fresh short-lived connection or,
 * while a transaction is open, the single connection and transaction held in _connTran and
 * _sqlTran. TransactionBegin sets both fields. The query methods check _sqlTran to choose their
 * path, and commit or rollback clears the fields again. Parameter objects are translated by
 * AddParameter before every command. The paging methods count matching rows with ExecuteScalar,
 * build a LIMIT offset,count clause and hand the final query to inherited entity-loading helpers.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers.Interfaces;
using Raltador.DBHelpers.Models;

namespace Raltador.DBHelpers.MySql
{
    /// <summary>
    ///  数据库操作类
    /// </summary>
    public class DBHelper : IDBHelper<DBTypeMySQL>, ITransaction
    {

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public DBHelper(string connectionString)
        {
            // Every connection this instance opens is built from this string, including the one
            // that carries a transaction.
            _connStr = connectionString;
        }

        #region==============属性

        private string _connStr = null;

        /// <summary>
        /// The field is static, so one lock is shared by every DBHelper instance in the process and
        /// paging calls are serialized across all of them.
        /// </summary>
        private static object _connectionLock = new object();

        #endregion
        #region===============方法

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        /// <returns></returns>
        private MySqlConnection CreateNewConnection()
        {
            // Returns an unopened connection; each caller decides whether to open it and is
            // responsible for disposing it.
            return new MySqlConnection(_connStr);
        }
        /// <summary>
        /// 参数加载
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="parameters"></param>
        private void AddParameter(MySqlCommand cmd, params Parameter[] parameters)
        {
            // Clearing first makes the command hold exactly the parameters passed in this call.
            cmd.Parameters.Clear();
            // Names are normalized to the @ prefix, so "id" becomes "@id" while "@id" is left as
            // is.
            foreach (Parameter item in parameters)
            {
                //参数对象
                MySqlParameter parameter = new MySqlParameter();

                //参数名称
                parameter.ParameterName = item.Name.StartsWith("@") ? item.Name : "@" + item.Name;
                //参数类型
                parameter.DbType = item.type;
                //参数大小
                parameter.Size = item.size;
                //参数方向
                parameter.Direction = item.Direction;
                //参数值
                if (item.Direction == ParameterDirection.Input || item.Direction == ParameterDirection.InputOutput)
                {
                    // A null value is sent as DBNull so the column receives SQL NULL; Output and
                    // ReturnValue parameters get no value because the server fills them.
                    parameter.Value = item.value == null ? DBNull.Value : item.value;
                }

                cmd.Parameters.Add(parameter);
            }

        }
        #endregion
        #region==============数据库操作
        /// <summary>
        /// 查询，返回一个DataTable
        /// </summary>
        /// <param name="sqlCommand">sql语句／存储过程的名称</param>
        /// <param name="isStoredProcedure">是否使用存储过程</param>
        /// <returns>返回一个DataTable</returns>
        public override DataTable ExecuteAsDataTable(string sqlCommand, bool isStoredProcedure, params Parameter[] parameters)
        {
            //数据表
            DataTable dataTable = new DataTable();

            //数据库连接
            MySqlConnection conn = CreateNewConnection();
            //非事务，创建新的连接，直连
            if (_sqlTran == null)
            {
                // Without a transaction, the connection opened here belongs to this call, and the
                // finally block closes it even if Fill throws.
                conn.Open();
                try
                {
                    //命令
                    MySqlCommand cmd = new MySqlCommand(sqlCommand, conn);

                    // CommandTimeout is measured in seconds; only the non-transaction path and the
                    // transactional branch below set it, while ExecuteNonQuery and ExecuteScalar
                    // keep the connector default.
                    cmd.CommandTimeout = 80000;
                    //设置存储过程
                    if (isStoredProcedure) cmd.CommandType = CommandType.StoredProcedure;
                    //添加参数
                    AddParameter(cmd, parameters);

                    //适配器
                    MySqlDataAdapter adapter = new MySqlDataAdapter(cmd);

                    // The connection is already open, so the adapter leaves it open and the
                    // finally block does the closing.
                    adapter.Fill(dataTable);
                    adapter.Dispose();
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }

                return dataTable;

            }
            else//事务
            {
                //事务处理
                MySqlCommand cmd = new MySqlCommand(sqlCommand, _connTran);
                cmd.CommandTimeout = 80000;
                // A command run on a connection with an active MySQL transaction must reference
                // that transaction, or the connector rejects it.
                cmd.Transaction = _sqlTran;
                //设置存储过程
                if (isStoredProcedure) cmd.CommandType = CommandType.StoredProcedure;

                //参数
                AddParameter(cmd, parameters);

                //执行
                MySqlDataReader reader = cmd.ExecuteReader();
                // Load drains the reader into the table; the reader is closed afterwards because a
                // MySQL connection allows only one open reader, and the shared transaction
                // connection must stay usable for the next command.
                dataTable.Load(reader);
                reader.Close();

                // In this branch conn was created but never opened; all work ran on _connTran,
                // which stays open for the transaction.
                conn.Dispose();
                return dataTable;
            }

        }
        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="parameters">条件</param>
        /// <returns>影响的记录数</returns>
        public override int ExecuteNonQuery(string commandText, params Parameter[] parameters)
        {
            // Created before the branch, but it is opened and used only when no transaction is
            // active.
            MySqlConnection conn = CreateNewConnection();

            if (_sqlTran == null)
            {
                int affectedRows = 0;
                conn.Open();
                try
                {
                    MySqlCommand cmd = new MySqlCommand(commandText, conn);

                    AddParameter(cmd, parameters);

                    affectedRows = cmd.ExecuteNonQuery();
                    // LastInsertedId holds the auto-increment value produced by this command and
                    // is kept on the instance so the caller can read it after the call returns.
                    LastInsertedId = cmd.LastInsertedId;
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }

                return affectedRows;

            }
            else
            {
                int affectedRows = 0;
                MySqlCommand cmd = new MySqlCommand(commandText, _connTran);

                cmd.Transaction = _sqlTran;

                AddParameter(cmd, parameters);

                affectedRows = cmd.ExecuteNonQuery();
                // Same as the direct path, so callers read the new id the same way inside a
                // transaction.
                LastInsertedId = cmd.LastInsertedId;

                conn.Dispose();

                return affectedRows;

            }
        }

        /// <summary>
        /// 执行查询语句，返回第一行第一列的值
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="parameters">条件</param>
        /// <returns>返回第一行第一列的值</returns>
        public override object ExecuteScalar(string commandText, params Parameter[] parameters)
        {
            MySqlConnection conn = CreateNewConnection();
            if (_sqlTran == null)
            {
                object obj = null;
                conn.Open();
                try
                {
                    MySqlCommand cmd = new MySqlCommand(commandText, conn);

                    AddParameter(cmd, parameters);

                    // ADO.NET returns the first column of the first row, null when there are no
                    // rows, and DBNull when that cell is NULL.
                    obj = cmd.ExecuteScalar();
                }
                finally
                {
                    conn.Close();
                    conn.Dispose();
                }
                return obj;
            }
            else
            {
                object obj = null;
                MySqlCommand cmd = new MySqlCommand(commandText, _connTran);

                AddParameter(cmd, parameters);

                // Binding the transaction after adding parameters is fine because both happen
                // before execution.
                cmd.Transaction = _sqlTran;

                obj = cmd.ExecuteScalar();

                conn.Dispose();

                return obj;
            }

        }

        /// <summary>
        /// 检测数据库连接是否正常
        /// </summary>
        /// <returns>连接是否正常，正常为True，异常为False</returns>
        public override bool TestConnectionState()
        {
            // Any failure while opening maps to false, so the cause of the failure is not
            // reported.
            try
            {
                MySqlConnection conn = CreateNewConnection();

                conn.Open();
                conn.Close();
                conn.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取表格主键名字
        /// </summary>
        public override string GetKeyFieldName(string tableName)
        {
            MySqlConnection conn = CreateNewConnection();

            DataTable dt = new DataTable();

            // Inside a transaction the connection stays closed, so the adapter opens and closes it
            // itself and the schema query runs outside the transaction on a separate connection.
            if (_sqlTran == null)
                conn.Open();
            try
            {
                // WHERE 1=2 returns no rows but still yields the column schema; AddWithKey makes
                // Fill also populate PrimaryKey.
                MySqlCommand cmd = new MySqlCommand("SELECT * FROM `" + tableName + "` WHERE 1=2", conn);
                MySqlDataAdapter adapter = new MySqlDataAdapter(cmd);
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                adapter.Fill(dt);//这里将创建数据表dt的架构
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Close only what this method opened; dispose in both cases.
                if (_sqlTran == null) conn.Close();
                conn.Dispose();
            }

            DataColumn[] columns = dt.PrimaryKey;
            if (columns.Length == 0)
                throw new Exception("未在表 " + tableName + " 中找到主键，请确认该表是否有主键？");

            // For a composite key only the first column is returned, so a key of (a, b) yields
            // "a".
            return columns[0].ColumnName;

        }
        #endregion

        #region==============事务操作

        /// <summary>
        /// 事务
        /// </summary>
        private MySqlTransaction _sqlTran = null;
        /// <summary>
        /// This connection owns the transaction; the two fields are set together in
        /// TransactionBegin and cleared together on commit or rollback.
        /// </summary>
        private MySqlConnection _connTran = null;

        /// <summary>
        /// 启动事务
        /// </summary>
        public void TransactionBegin()
        {
            // Only one transaction per instance at a time; a second begin before commit or
            // rollback throws.
            if (_sqlTran != null)
                throw new Exception("事务正在进行中，无法重复执行。");

            //连接
            _connTran = CreateNewConnection();
            _connTran.Open();


            //事务
            _sqlTran = _connTran.BeginTransaction();
        }
        /// <summary>
        /// 事务回滚
        /// </summary>
        public void TransactionRollBack()
        {
            if (_sqlTran == null)
                throw new Exception("未绑定事务，无法执行该方法");
            try
            {
                // Rollback errors are swallowed so the finally block can still reset state and
                // release the connection.
                _sqlTran.Rollback();
            }
            catch (Exception)
            {
                //do nothing
            }
            finally
            {
                // With _sqlTran null again, later calls go back to the per-call connection path.
                _sqlTran = null;
                _connTran.Close();
                _connTran.Dispose();
            }
        }
        /// <summary>
        /// 事务提交
        /// </summary>
        public void TransactionCommit()
        {
            if (_sqlTran == null)
                throw new Exception("未绑定事务，无法执行该方法");
            try
            {

                // A failed commit is rethrown, but the finally block has already discarded the
                // transaction, so a retry needs a new TransactionBegin.
                _sqlTran.Commit();

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _sqlTran = null;
                _connTran.Close();
                _connTran.Dispose();
            }
        }
        #endregion

        #region===================BySQL



        /// <summary>
        /// 根据SQL语句获取分页数据
        /// </summary>
        /// <param name="pageSize">每页数据</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="rowCount">返回总行数</param>
        /// <param name="sqlWhere">条件</param>
        /// <returns>返回结果集</returns>
        public List<T> GetPageBySQL<T>(int pageSize, int pageIndex, out int rowCount, string sqlWhere, params object[] parameters) where T : class,new()
        {
            lock (_connectionLock)
            {
                string tableName = GetTableName<T>();
                // Throws when the table has no primary key, so this overload also fails on keyless
                // tables even though keyName is not used afterwards.
                string keyName = GetKeyFieldName(tableName);

                string stringWhere = string.IsNullOrEmpty(sqlWhere) ? string.Empty : " WHERE " + sqlWhere;

                // The count and the page query share the same WHERE text and parameters, so
                // rowCount matches the filter applied to the page.
                string sqlCount = "SELECT COUNT(*) FROM " + tableName + (string.IsNullOrEmpty(sqlWhere) ? string.Empty : " WHERE " + sqlWhere);
                //总行数
                rowCount = Convert.ToInt32(ExecuteScalar(sqlCount, parameters));

                //数据
                Type t = typeof(T);
                // Only public instance properties are considered when building the column list.
                PropertyInfo[] pis = t.GetProperties();
                if (pis.Length == 0)
                {
                    return new List<T>();
                }
                string fieldNames = "";
                foreach (var item in pis)
                {
                    // Properties marked Filter, or with CanSelect false, are left out of the
                    // SELECT list; with properties Id, Name and a Filter-marked Extra, fieldNames
                    // becomes ",Id,Name".
                    object[] attribs = item.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                    FieldInfoAttribute fieldInfo = attribs.Length == 0 ? null : (FieldInfoAttribute)attribs[0];
                    if (fieldInfo != null && fieldInfo.Filter)//非表字段
                        continue;
                    if (fieldInfo != null && !fieldInfo.CanSelect) continue;//不允许将该字段作为查询条件
                    //字段
                    fieldNames += "," + item.Name;
                }

                // Substring(1) drops the leading comma. pageIndex is 1-based: pageIndex 3 with
                // pageSize 20 gives LIMIT 40,20. If every property is excluded, fieldNames is
                // empty and Substring(1) throws.
                string sql = "SELECT " + fieldNames.Substring(1) + " FROM " + tableName + stringWhere +
                    " LIMIT " + ((pageIndex - 1) * pageSize) + "," + pageSize;


                return ExecuteAsEntityList<T>(sql, parameters);
            }


        }
        /// <summary>
        /// 根据SQL语句获取分页数据
        /// </summary>
        /// <param name="pageSize">每页数据</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="rowCount">返回总行数</param>
        /// <param name="sqlWhere">条件</param>
        /// <returns>返回结果集</returns>
        public List<T> GetPageBySQL<T>(int pageSize, int pageIndex, out int rowCount, string sqlWhere, bool getChildData, params object[] parameters) where T : class,new()
        {
            // This overload first selects only the key values for the page, then loads full
            // entities filtered by those keys, which lets GetBySQL add child data.
            lock (_connectionLock)
            {
                string tableName = GetTableName<T>();
                string keyName = GetKeyFieldName(tableName);

                //查询sql
                string sqlQuery = " LIMIT " + ((pageIndex - 1) * pageSize) + "," + pageSize;

                //查询总行数
                string sqlCount = "SELECT count(*) FROM " + tableName + (string.IsNullOrEmpty(sqlWhere) ? string.Empty : " WHERE " + sqlWhere);

                //总行数
                rowCount = Convert.ToInt32(ExecuteScalar(sqlCount, parameters));

                //查询sql
                string sqlBase = string.Format("SELECT {0} FROM {1} {2} {3}", keyName, tableName, string.IsNullOrEmpty(sqlWhere) ? string.Empty : " WHERE " + sqlWhere, sqlQuery);

                // One column per row: the primary key values of the requested page, in server
                // order.
                DataTable dtKeys = ExecuteAsDataTable(sqlBase, parameters);

                string sqlIn = "";
                for (int i = 0; i < dtKeys.Rows.Count; i++)
                {
                    // Each key is escaped and quoted, so keys 5 and 7 build ",'5','7'".
                    sqlIn += ",'" + MySqlHelper.EscapeString(dtKeys.Rows[i][0].ToString()) + "'";
                }

                // An empty page returns at once without a second query.
                if (sqlIn.Length == 0) return new List<T>();

                sqlIn = sqlIn.Substring(1);
                // For table user with key id this yields " t_user.id in('5','7')", the key column
                // qualified with a t_ prefix.
                string sqlWhereNew = string.Format(" t_{0}.{1} in({2})", tableName, keyName, sqlIn);

                // No parameters are forwarded, because the key values are already inlined in the
                // filter.
                return GetBySQL<T>(sqlWhereNew, getChildData);

            }

        }

        #endregion


    }
}
