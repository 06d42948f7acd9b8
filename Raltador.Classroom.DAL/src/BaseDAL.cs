/*
 * Generic data-access base for an entity type T that wraps a DBHelper. Each instance builds its
 * own helper from a connection string read from config.xml, then passes inserts, deletes, updates
 * and queries on to that helper. Batch delete and batch update run inside a helper transaction
 * that commits only if every item succeeds, while batch insert goes item by item without one. The
 * paging overloads that take a table name first count matching rows with a separate COUNT query to
 * get the page total, then fetch the requested page, and return both in a DataResults.
 */
using Raltador.Classroom.DAL.Util;
using Raltador.DBHelpers.Interfaces;
using Raltador.DBHelpers.Models;
using Raltador.DBHelpers.MySql;
using Raltador.SOA.Bridge;
using System;
using System.Collections.Generic;

namespace Raltador.Classroom.DAL
{
    /// <summary>
    /// 数据库访问基类
    /// </summary>
    /// <typeparam name="T">数据表对应的实体对象</typeparam>
    public class BaseDAL<T> where T : class, new()
    {
        /// <summary>
        /// 数据库链接字符串
        /// </summary>
        private static string _connStr = null;
        /// <summary>
        /// 使用ORM进行数据访问
        /// </summary>
        internal DBHelper _dbh = null;
        /// <summary>
        /// The config file is read only while the cached string is null or empty, so in practice it
        /// is read on the first construction for each T.
        /// </summary>
        public BaseDAL()
        {
            if (string.IsNullOrEmpty(_connStr))
                _connStr = (new XmlConfigUtil("config.xml")).Read("DBConn");
            _dbh = new DBHelper(_connStr);
        }

        /// <summary>
        /// 得到一个表的总记录数
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public string GetTableCount(string TableName)
        {
            string sql = "Select Count(*) From " + TableName;
            // The scalar result is converted with ToString directly, with no null check, unlike
            // the filtered overload below.
            return _dbh.ExecuteScalar(sql).ToString();
        }
        /// <summary>
        /// 获取符合条件的表记录数
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="SqlWhere"></param>
        /// <returns></returns>
        public string GetTableCount(string TableName, string SqlWhere, params object[] parameters)
        {
            // SqlWhere is inserted after "Where" as given, so it must be a bare condition; the
            // parameters are passed to the helper with it.
            string sql = "Select Count(*) From " + TableName + " Where " + SqlWhere;

            object count = _dbh.ExecuteScalar(sql, parameters);
            // A null scalar is reported as "0", so callers such as the paging overloads can always
            // parse the result as an integer.
            return count == null ? "0" : count.ToString();
        }
        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="model">表模型-建议使用ORM生成</param>
        /// <returns></returns>
        public virtual bool Add(T model)
        {
            return _dbh.Insert<T>(model);
        }

        /// <summary>
        /// Items are inserted in list order and the method returns false at the first insert that
        /// reports failure. No transaction is begun here, unlike Deletes and Updates, so items
        /// inserted before that point are not rolled back by this method.
        /// </summary>
        public virtual bool Add(List<T> model)
        {
            try
            {
                foreach (var item in model)
                {
                    if (_dbh.Insert<T>(item))
                    {

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return true;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="keyValue">主键值</param>
        /// <returns></returns>
        public virtual bool Delete(object keyValue)
        {
            return _dbh.Delete<T>(keyValue);
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="keyValueList">主键值集合</param>
        /// <returns></returns>
        public bool Deletes(List<string> keyValueList)
        {
            //全部成功才提交，否则回滚
            _dbh.TransactionBegin();
            try
            {
                // An empty list skips the loop and still reaches the commit, so the method returns
                // true.
                if (keyValueList.Count > 0)
                {
                    foreach (var item in keyValueList)
                    {
                        if (_dbh.Delete<T>(item))
                        {

                        }
                        else
                        {
                            _dbh.TransactionRollBack();
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown: the error is printed, the transaction is rolled
                // back and the caller only sees false.
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                _dbh.TransactionRollBack();
                return false;
            }
            _dbh.TransactionCommit();
            return true;
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="model">表模型-建议使用ORM生成</param>
        /// <returns></returns>
        public virtual bool Update(T model)
        {
            return _dbh.Update<T>(model);
        }

        /// <summary>
        /// 批量更新数据
        /// </summary>
        /// <param name="modelList">实体集合</param>
        /// <returns></returns>
        public virtual bool Updates(List<T> modelList)
        {
            //全部成功才提交，否则回滚
            _dbh.TransactionBegin();
            try
            {
                if (modelList.Count > 0)
                {
                    foreach (var item in modelList)
                    {
                        if (_dbh.Update<T>(item))
                        {

                        }
                        else
                        {
                            _dbh.TransactionRollBack();
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debuger.Print(ex.Message + "\r\n" + ex.StackTrace);
                _dbh.TransactionRollBack();
                return false;
            }
            _dbh.TransactionCommit();
            return true;
        }

        /// <summary>
        /// 获取所有
        /// </summary>
        /// <returns></returns>
        public virtual List<T> GetAll()
        {
            return _dbh.GetBySQL<T>();
        }
        /// <summary>
        /// 获取所有
        /// </summary>
        /// <param name="childData">是否加载子集</param>
        /// <returns></returns>
        public virtual List<T> GetAll(bool childData)
        {
            return _dbh.GetBySQL<T>(childData);
        }
        /// <summary>
        /// 得到查询集合
        /// </summary>
        /// <param name="where">查询条件</param>
        /// <returns></returns>
        public List<T> GetBySQL(string where, params object[] parameters)
        {
            return _dbh.GetBySQL<T>(where, parameters);
        }
        public List<T> GetBySQL(string where, bool childData, params object[] parameters)
        {
            return _dbh.GetBySQL<T>(where, childData, parameters);
        }

        /// <summary>
        /// 通过SQL查询并分页
        /// </summary>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="rowCount">总记录数</param>
        /// <param name="sqlWhere">SQL条件</param>
        /// <returns></returns>
        public List<T> GetPageBySQL(int pageSize, int pageIndex, out int rowCount, string sqlWhere, params object[] parameters)
        {
            return _dbh.GetPageBySQL<T>(pageSize, pageIndex, out rowCount, sqlWhere, parameters);
        }
        /// <summary>
        /// 带子集查询并分页
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="rowCount"></param>
        /// <param name="sqlWhere"></param>
        /// <param name="getChild"></param>
        /// <returns></returns>
        public List<T> GetPageBySQL(int pageSize, int pageIndex, out int rowCount, string sqlWhere, bool getChild, params object[] parameters)
        {
            return _dbh.GetPageBySQL<T>(pageSize, pageIndex, out rowCount, sqlWhere, getChild, parameters);
        }

        /// <summary>
        /// 通过SQL查询并分页
        /// </summary>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="tablename">表名</param>
        /// <param name="sqlWhere">SQL条件</param>
        /// <returns></returns>
        public DataResults<T> GetPageBySQL(int pageSize, int pageIndex, string tablename, string sqlWhere, params object[] parameters)
        {
            // MaxPage comes from its own count query, while the page rows come from the helper's
            // paging call, whose rowCount output is discarded here.
            DataResults<T> dr = new DataResults<T>();
            int rowCount = 0;

            int count = int.Parse(this.GetTableCount(tablename, sqlWhere, parameters));
            // Rounds up to whole pages, for example count 25 with pageSize 10 gives 2 + 1 = 3, and
            // count 20 gives 2 + 0 = 2.
            dr.MaxPage = count / pageSize + ((count % pageSize) == 0 ? 0 : 1);

            dr.DataList = this.GetPageBySQL(pageSize, pageIndex, out rowCount, sqlWhere, parameters);
            return dr;
        }
        /// <summary>
        /// 带子集查询并分页
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="tablename"></param>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        public DataResults<T> GetPageBySQL(int pageSize, int pageIndex, string tablename, string sqlWhere, bool getchildata)
        {
            DataResults<T> dr = new DataResults<T>();
            int rowCount = 0;
            // Removes the "t_" + tablename + "." qualifier, because the count query selects
            // directly from tablename. For example, with tablename "user" the condition
            // "t_user.age > 3" becomes "age > 3". The original, still-qualified condition is kept
            // for the page query.
            string sqlWhere1 = sqlWhere.Replace("t_" + tablename + ".", "");
            // No query parameters are given to the count here, so the condition has to be complete
            // without placeholders.
            int count = int.Parse(this.GetTableCount(tablename, sqlWhere1));
            dr.MaxPage = count / pageSize + ((count % pageSize) == 0 ? 0 : 1);

            // With no parameters, the bool argument selects the getChild overload above, because
            // its normal form is preferred over placing the bool in a params array.
            dr.DataList = this.GetPageBySQL(pageSize, pageIndex, out rowCount, sqlWhere, getchildata);
            return dr;
        }
    }
    /// <summary>
    /// 返回结果
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class DataResults<T>
        where T : class
    {
        /// <summary>
        /// Total number of pages, computed by rounding the matching row count up to whole pages of
        /// the requested size.
        /// </summary>
        public int MaxPage { get; set; }
        /// <summary>
        /// Rows of the requested page only, not every matching row.
        /// </summary>
        public List<T> DataList { get; set; }
    }
}
