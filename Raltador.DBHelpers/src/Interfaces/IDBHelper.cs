/*
 * Maps entity classes to SQL through reflection and leaves command execution to subclasses, with
 * one subclass per database type. The constructor picks identifier quotes and a parameter prefix
 * from DBTypeClass, and every statement built here uses them. Reads run GetBySQL, then
 * GetSelectCommand, then ExecuteAsDataTable, then DataTableToEntity and SetProperty.
 * GetSelectCommand gives columns f_ aliases and records them in _sqlAsList, and SetProperty looks
 * them up again, so the same instance must build the SELECT before mapping its rows. Writes get
 * column lists from GetFieldNames and values from GetParameters, both ordered by name, and pass
 * them to ExecuteNonQuery. Most public wrappers rethrow failures with the SQL text in the message
 * and the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using Raltador.DBHelpers.Attributes;
using Raltador.DBHelpers.Util;
using Raltador.DBHelpers.Models;

namespace Raltador.DBHelpers.Interfaces
{
    /// <summary>
    /// The type argument chooses the SQL dialect. Subclasses supply the abstract members: query and
    /// command execution, the connection test and the key-column lookup. LastInsertedId has a
    /// protected setter, so only subclasses can set it, and Insert reads it after a successful
    /// insert.
    /// </summary>
    public abstract class IDBHelper<DBTypeClass> where DBTypeClass : DatabaseTypeBase
    {

        /// <summary>
        /// 扩展的SQL字列列表
        /// key=表名_列名 Value = 列长名[f_开始]
        /// </summary>
        private Dictionary<string, string> _sqlAsList = new Dictionary<string, string>();

        /// <summary>
        /// Left and right quote strings wrapped around table and column names in generated SQL.
        /// They are set once in the constructor.
        /// </summary>
        private string _leftParentheses = null;
        private string _rightParentheses = null;
        /// <summary>
        /// Prefix put before every parameter name, both in the SQL text and in the names of the
        /// Parameter objects, so the two match when the command runs.
        /// </summary>
        private string _parameterSymbol = null;

        public IDBHelper()
        {
            if (typeof(DBTypeClass) == typeof(DBTypeOracle))
            {
                this._leftParentheses = "\"";
                this._rightParentheses = "\"";
                this._parameterSymbol = ":AB";
            }
            else if (typeof(DBTypeClass) == typeof(DBTypeMySQL))
            {
                this._leftParentheses = "`";
                this._rightParentheses = "`";
                this._parameterSymbol = "@";
            }
            else
            {
                this._leftParentheses = "[";
                this._rightParentheses = "]";
                this._parameterSymbol = "@";
            }
        }

        /// <summary>
        /// 执行命令并返回首行首列
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="parameters">参数列表</param>
        /// <returns></returns>
        public abstract object ExecuteScalar(string commandText, params Parameter[] parameters);

        /// <summary>
        /// 最近一次执行的插入语句生成的自增主键值
        /// </summary>
        public long LastInsertedId { get; protected set; }

        /// <summary>
        /// 测试数据库连接状态
        /// </summary>
        /// <returns></returns>
        public abstract bool TestConnectionState();

        /// <summary>
        /// 获取指定表的主键字段名
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public abstract string GetKeyFieldName(string tableName);

        /// <summary>
        /// 根据Type获取SQL语句
        /// </summary>
        /// <param name="type"></param>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        private string GetSelectCommand<T>(string sqlWhere, bool getChildData) where T : class, new()
        {
            // Builds the full SELECT text and, as a side effect, registers column aliases in
            // _sqlAsList. For example, on a fresh instance a class Foo with properties Id and
            // Name, with Id read first, gives "SELECT t_Foo.[Id] AS f_aaa,t_Foo.[Name] AS f_aab
            // FROM [Foo] t_Foo", followed by " WHERE " and sqlWhere when that is given.
            Type type = typeof(T);

            string tableName = GetTableName(type);
            // The main table's alias "t_" + tableName is also the key prefix in _sqlAsList. The
            // GetBySQL callers pass the table name to DataTableToEntity so that SetProperty can
            // rebuild the same keys.
            string SQLSelect = "SELECT " + GetFieldsAsFields(type, "t_" + tableName);
            string SQLFrom = "FROM " + this._leftParentheses + tableName + this._rightParentheses + " t_" + tableName;

            if (getChildData)
            {
                PropertyInfo[] pList = type.GetProperties();
                foreach (PropertyInfo property in pList)
                {
                    object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                    FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];
                    if (fieldInfo != null && fieldInfo.Filter)
                    {
                        continue;
                    }
                    // A property counts as a child entity when its type comes from a module other
                    // than the core library (typeof(object)). Each child adds a LEFT JOIN from this table's column,
                    // named after the property, to the child table's key.
                    if (property.DeclaringType.IsClass && property.PropertyType.Module.Name != typeof(object).Module.Name)
                    {
                        string ctableName = GetTableName(property.PropertyType);
                        string cKeyName = GetKeyFieldName(ctableName);
                        // Child columns are aliased under "t_" + property name. DataTableToEntity
                        // later calls SetProperty with the property name, which rebuilds exactly
                        // these keys. tempName is null when the child type has no public
                        // properties, and then no child columns are added.
                        string tempName = GetFieldsAsFields(property.PropertyType, "t_" + property.Name);
                        if (tempName != null)
                            SQLSelect += ("," + tempName);
                        // Joins the parent's column, named after the property, to the child
                        // table's key column as returned by GetKeyFieldName for the child table.
                        SQLFrom += " LEFT JOIN " + this._leftParentheses + ctableName + this._rightParentheses + " t_" + property.Name + " ON t_" + tableName + "." + this._leftParentheses
                                   + property.Name + this._rightParentheses + " = t_" + property.Name + "." + this._leftParentheses + cKeyName + this._rightParentheses;
                    }
                }
            }

            // The condition is appended as raw text after the joins. It can refer to the main
            // table through its alias t_<tableName> and to joined tables through t_<propertyName>.
            if (!string.IsNullOrEmpty(sqlWhere))
            {
                SQLFrom += (" WHERE " + sqlWhere);
            }

            // The SELECT list is built last because the child loop adds to both parts. Here it is
            // placed in front of the FROM part.
            SQLFrom = SQLSelect + " " + SQLFrom;

            return SQLFrom;
        }


        /// <summary>
        /// Returns the public properties sorted by Name in ascending order. Its one caller is
        /// Update.
        /// </summary>
        private List<PropertyInfo> GetPropertyList(Type type)
        {
            PropertyInfo[] pList = type.GetProperties();

            List<PropertyInfo> list = new List<PropertyInfo>(pList);
            SortReverser<PropertyInfo> sort = new SortReverser<PropertyInfo>(typeof(PropertyInfo), "Name", SortReverserInfo.Direction.ASC);
            list.Sort(sort);

            return list;
        }

        /// <summary>
        /// Copies one row into the public properties of entity. When entityName is given, each
        /// column name comes from _sqlAsList using the key "t_" + entityName + "_" + property. That
        /// key must have been registered by GetFieldsAsFields, or the dictionary indexer throws.
        /// When entityName is null or empty, the column must be named exactly like the property.
        /// </summary>
        private void SetProperty(object entity, string entityName, DataRow row, List<object> childEntityList)
        {
            Type entityType = entity.GetType();
            PropertyInfo[] pList = entityType.GetProperties();

            foreach (PropertyInfo property in pList)
            {
                object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];
                if (fieldInfo != null && fieldInfo.Filter)
                {
                    continue;
                }

                if (fieldInfo != null && !fieldInfo.CanSelect)
                {
                    continue;
                }

                string rowName;
                if (!string.IsNullOrEmpty(entityName))
                    rowName = this._sqlAsList["t_" + entityName + "_" + property.Name];
                else
                    rowName = property.Name;
                // A column missing from the result, or holding DBNull, is skipped, so the property
                // keeps whatever value the constructor gave it.
                if (!row.Table.Columns.Contains(rowName))
                {
                    continue;
                }
                if (row[rowName] == DBNull.Value)
                {
                    continue;
                }

                // This branch handles properties that are not child entities; their values are
                // assigned directly, with no conversion.
                if (!property.DeclaringType.IsClass || property.PropertyType.Module.Name == typeof(object).Module.Name)
                {
                    // The check passes when the types are equal or when the property type's full
                    // name contains the value's short type name. For example, an int? property has
                    // a full name containing "Int32", so an Int32 column value is accepted. A long
                    // column value for an int property throws.
                    if (property.PropertyType.FullName.IndexOf(row[rowName].GetType().Name) == -1
                        && property.PropertyType != row[rowName].GetType())
                        throw new Exception(string.Format(
                            entityType.FullName + "属性类型错误：无法将字段{0}类型{1}转换为{2}类型，请尝试将其类型更改为{2}",
                            property.Name, property.PropertyType.FullName, row[rowName].GetType().FullName));

                    property.SetValue(entity, row[rowName], null);
                }
                else
                {
                    // For a child entity, the column holds only the foreign key. A new child is
                    // created, only its key property is set from the column, and the child is
                    // assigned to the parent. The child's other fields are filled later by
                    // DataTableToEntity.
                    string cName = GetTableName(property.PropertyType);
                    string kName = GetKeyFieldName(cName);
                    // The child type needs a public parameterless constructor. Otherwise
                    // GetConstructor returns null and Invoke throws a NullReferenceException.
                    object objValue = property.PropertyType.GetConstructor(new Type[0]).Invoke(null);
                    //吧对象推入到列表
                    if (childEntityList != null)
                        childEntityList.Add(objValue);
                    Type childEntityType = objValue.GetType(); //子类的Type
                    // The child type must declare a public property named exactly like the key
                    // column of its table.
                    PropertyInfo childEntityProperty = childEntityType.GetProperty(kName);//子类的主键信息
                    Type dataValueType = row[rowName].GetType();

                    // No conversion is attempted: the key property's type must equal the runtime
                    // type of the column value, for example Int32 with Int32.
                    if (childEntityProperty.PropertyType != dataValueType)
                    {
                        throw new Exception(entityType.FullName + "." + property.Name +
                            "." + kName + " 属性是 " + childEntityProperty.PropertyType.FullName + " ，无法与数据库表 " + cName + " 字段 " + property.Name + " 类型 " + dataValueType.FullName + " 进行匹配。");
                    }
                    childEntityProperty.SetValue(objValue, row[rowName], null);//设置子类主键值
                    property.SetValue(entity, objValue, null);   //设置整个对象类的子类属性值
                }
            }
        }

        /// <summary>
        /// 获取当前类型中的可设定字段为Fields的方式表达，解析结果为 parentName.fieldName as fieldName,parentName.fieldName as fieldName,parentName.fieldName as fieldName
        /// </summary>
        /// <param name="entityType">要解析的类</param>
        /// <param name="tableName">类的名称为字段的初始名称</param>
        /// <returns></returns>
        internal string GetFieldsAsFields(Type entityType, string tableName)
        {
            // Builds a comma-separated list of "tableName.[Prop] AS f_xxx" items and registers
            // each alias in _sqlAsList. It returns null when the type has no public properties,
            // and an empty string when every property is filtered or cannot be selected.
            string fieldsAsFields = string.Empty;

            if (!entityType.IsClass)
                throw new Exception("传入的类型不是Class类，无法解析");

            PropertyInfo[] pList = entityType.GetProperties();
            if (pList.Length == 0)
                return null;

            foreach (PropertyInfo property in pList)
            {
                object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];
                if (fieldInfo != null && fieldInfo.Filter)
                {
                    continue;
                }
                if (fieldInfo != null && !fieldInfo.CanSelect)
                {
                    continue;
                }

                string key = tableName + "_" + property.Name;

                // The candidate alias comes from the dictionary size before insertion. For
                // example, with two entries already stored, NumberToAZ(2) gives "f_aac". The
                // candidate is discarded when the key already exists.
                string value = "f_" + NumberToAZ(this._sqlAsList.Count);

                // If a key was already seen, the stored alias is reused. The same table prefix and
                // property therefore always map to the same alias for the life of this instance,
                // and SetProperty depends on that to find its column.
                if (!this._sqlAsList.ContainsKey(key))
                    this._sqlAsList.Add(key, value);

                fieldsAsFields = fieldsAsFields + tableName + "." + this._leftParentheses + property.Name + this._rightParentheses + " AS " + this._sqlAsList[key] + ",";
            }
            if (fieldsAsFields == string.Empty)
                return string.Empty;
            else
            {
                // Drops the trailing comma left by the loop.
                fieldsAsFields = fieldsAsFields.Substring(0, fieldsAsFields.Length - 1);
                return fieldsAsFields;
            }
        }


        /// <summary>
        /// DataTable数据转换为实体集合
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        internal List<T> DataTableToEntity<T>(DataTable dt, string entityName, bool getChildData) where T : class,new()
        {
            // Produces one T per row, in row order. Each entity is built with T's parameterless
            // constructor and filled by SetProperty.
            List<T> entityList = new List<T>();
            List<object> childEntityList = new List<object>();
            foreach (DataRow row in dt.Rows)
            {
                try
                {
                    // 创建数据对应的实体类
                    T entity = new T();
                    Type entityType = entity.GetType();
                    //通过反射设置当前类属性
                    this.SetProperty(entity, entityName, row, childEntityList);

                    // Second pass for child entities. Each child object, which SetProperty created
                    // with only its key set, is filled from the joined columns registered under
                    // "t_" + property name. That alias data exists only if GetSelectCommand was
                    // run with getChildData on this instance.
                    if (getChildData)
                    {
                        PropertyInfo[] pList = entityType.GetProperties();
                        foreach (PropertyInfo property in pList)
                        {
                            string pcName = GetTableName(property.PropertyType);

                            object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                            FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];
                            if (fieldInfo != null && fieldInfo.Filter)
                            {
                                continue;
                            }

                            // This test checks PropertyType.IsClass, while SetProperty and
                            // GetSelectCommand check DeclaringType.IsClass. The same property can
                            // therefore be judged a child in one place but not the other.
                            if (property.PropertyType.IsClass && property.PropertyType.Module.Name != typeof(object).Module.Name)
                            {
                                // The child is read back from the entity. It is null when
                                // SetProperty left it unset, for example because the foreign key
                                // column was DBNull, and then that child is skipped.
                                object objValue = entityType.GetProperty(property.Name).GetValue(entity, null);
                                if (objValue != null)
                                    this.SetProperty(objValue, property.Name, row, null);
                            }
                        }
                    }
                    childEntityList.Clear();
                    entityList.Add(entity);
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged, so a failure on any row aborts the
                    // whole conversion and no partial list is returned.
                    throw;
                }
            }
            return entityList;
        }


        /// <summary>
        /// 数字转字母最小36进制
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string NumberToAZ(int num)
        {
            // Writes num in base 36 with at least three digits, most significant first. Digit
            // values 0 to 25 are a to z and 26 to 35 are 0 to 9. Examples: 0 gives "aaa", 1 gives
            // "aab" and 36 gives "aba". A fourth character appears once num reaches 36^3, which is
            // 46656.
            string ctype = "";
            //  10个数字和26个字母组成36个字符
            string stype = "abcdefghijklmnopqrstuvwxyz0123456789";
            for (int i = 0; i < 3 || num != 0; i++)
            {
                ctype = stype[num % stype.Length] + ctype;
                num /= stype.Length;
            }
            return ctype;
        }

        /// <summary>
        /// 获取参数列表
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="isUpdate">是否为更新操作</param>
        /// <returns></returns>
        public List<Models.Parameter> GetParameters<T>(T entity, bool isUpdate) where T : class, new()
        {
            // Builds one parameter per property that survives the attribute filters. On insert,
            // properties with CanInsert false or with an InsertValue are skipped. On update,
            // properties with an UpdateValue are skipped, because GetFieldNames and Update write
            // those values into the SQL as literal text. CanUpdate is not checked, so a property
            // left out of the SET list still gets a parameter, for example one used in the WHERE
            // clause.
            List<Models.Parameter> listValue = new List<Models.Parameter>();

            Type entityType = entity.GetType();
            if (!entityType.IsClass)
                throw new Exception("传入的类型不是Class类，无法解析");

            PropertyInfo[] pList = entityType.GetProperties();
            if (pList.Length == 0)
                throw new Exception("传入的类型不包含任何属性，解析终止");

            foreach (PropertyInfo property in pList)
            {
                // The value is read before the filters run, so filtered properties are also read.
                object value = property.GetValue(entity, null);

                object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];

                if (fieldInfo != null)
                {
                    if (fieldInfo.Filter)
                    {
                        continue;
                    }


                    if (!isUpdate && !fieldInfo.CanInsert)
                    {
                        continue;
                    }

                    if (!isUpdate && fieldInfo.InsertValue != null)
                    {
                        continue;
                    }

                    if (isUpdate && fieldInfo.UpdateValue != null)
                    {
                        continue;
                    }
                }

                // A child entity is sent as the value of its key property, that is, the foreign
                // key. A null child stays null.
                if (property.DeclaringType.IsClass && property.PropertyType.Module.Name != typeof(object).Module.Name && value != null)
                {
                    Type propertyValueType = value.GetType();
                    string pcName = GetTableName(propertyValueType);
                    string pkName = GetKeyFieldName(pcName);
                    try
                    {
                        // If the child has no property named like its key column, GetProperty
                        // returns null and the call throws. The catch turns that into a message
                        // naming the property it expected.
                        value = value.GetType().GetProperty(pkName).GetValue(value, null);
                    }
                    catch (Exception)
                    {
                        throw new Exception("请检查该对象是否存在属性：" + propertyValueType.Name + "." + pkName);
                    }
                }

                // The parameter is named after the column, as GetFieldNames names its marker.
                string name = (fieldInfo == null || string.IsNullOrEmpty(fieldInfo.Name)) ? property.Name : fieldInfo.Name;

                // byte[] values are given DbType.Binary explicitly. All other values use the
                // two-argument Parameter constructor.
                if (property.PropertyType == typeof(byte[]))
                {
                    listValue.Add(new Models.Parameter(this._parameterSymbol + name, value, System.Data.DbType.Binary));
                    continue;
                }

                listValue.Add(new Models.Parameter(this._parameterSymbol + name, value));
            }

            // Sorted by Name in ascending order, which matches the name-sorted property list that
            // Insert uses for its column list.
            SortReverser<Models.Parameter> sort = new SortReverser<Models.Parameter>(typeof(Models.Parameter), "Name", SortReverserInfo.Direction.ASC);
            listValue.Sort(sort);

            return listValue;
        }

        /// <summary>
        /// Same as the four-argument form with addKeyParentheses set to true.
        /// </summary>
        public string GetFieldNames(List<PropertyInfo> propertyList, ExecuteType executeType, string prefix)
        {
            return GetFieldNames(propertyList, executeType, prefix, true);
        }

        public string GetFieldNames(List<PropertyInfo> propertyList, ExecuteType executeType, string prefix, bool addKeyParentheses)
        {
            // Works in two modes. When prefix is null or empty, it returns bare column names such
            // as "Id,Name", with no quotes and no default values. When prefix is set, each name
            // becomes prefix + name. That name is replaced by the InsertValue or UpdateValue text
            // for the current operation, if one exists. Otherwise it is quoted when
            // addKeyParentheses is true and written raw when it is false. Insert's VALUES list,
            // with prefix "@" and no quotes, gives "@Name" for a plain property and the
            // InsertValue text itself for a property that has one.
            string names = string.Empty;

            // An empty list throws. A list whose properties are all skipped returns an empty
            // string instead.
            if (propertyList.Count == 0)
                throw new Exception("传入的类型不包含任何属性，解析终止");

            foreach (PropertyInfo property in propertyList)
            {
                object[] fieldInfos = property.GetCustomAttributes(typeof(FieldInfoAttribute), true);
                FieldInfoAttribute fieldInfo = fieldInfos.Length == 0 ? null : (FieldInfoAttribute)fieldInfos[0];

                if (executeType == ExecuteType.Insert && fieldInfo != null && !fieldInfo.CanInsert)
                {
                    continue;
                }

                if (executeType == ExecuteType.Update && fieldInfo != null && !fieldInfo.CanUpdate)
                {
                    continue;
                }

                if (executeType == ExecuteType.Select && fieldInfo != null && !fieldInfo.CanSelect)
                {
                    continue;
                }

                if (fieldInfo != null && fieldInfo.Filter)
                {
                    continue;
                }

                string name;
                // The column name is the attribute's Name when that is set, and the property name
                // otherwise.
                if (fieldInfo != null && !string.IsNullOrEmpty(fieldInfo.Name))
                    name = fieldInfo.Name;
                else
                    name = (fieldInfo == null || string.IsNullOrEmpty(fieldInfo.Name)) ? property.Name : fieldInfo.Name;

                if (string.IsNullOrEmpty(prefix))
                {
                    names = names + "," + name;
                }
                else
                {
                    if (!string.IsNullOrEmpty(prefix))
                        name = prefix + name;

                    object defaultValue = null;

                    if (executeType == ExecuteType.Insert && fieldInfo != null && fieldInfo.InsertValue != null)
                        defaultValue = fieldInfo.InsertValue;
                    else if (executeType == ExecuteType.Update && fieldInfo != null && fieldInfo.UpdateValue != null)
                        defaultValue = fieldInfo.UpdateValue;

                    if (addKeyParentheses && defaultValue == null)
                        names = names + "," + this._leftParentheses + name + this._rightParentheses;
                    else if (defaultValue != null)
                        names = names + "," + defaultValue;
                    else
                        names = names + "," + name;

                }
            }
            if (names == string.Empty)
                return string.Empty;
            else
            {
                // Removes the leading comma that each item is prefixed with.
                names = names.Substring(1);
                return names;
            }
        }

        /// <summary>
        /// 获取实体类对应表的主键字段名
        /// </summary>
        /// <returns></returns>
        public string GetKeyFieldName<T>() where T : class, new()
        {
            // Resolves T's table name and then asks the subclass for that table's key column.
            string tableName = this.GetTableName<T>();
            return GetKeyFieldName(tableName);
        }

        /// <summary>
        /// Bare column names with no prefix. The addKeyParentheses argument has no effect when
        /// prefix is empty.
        /// </summary>
        public string GetFieldNames(List<PropertyInfo> propertyList, ExecuteType type)
        {
            return GetFieldNames(propertyList, type, string.Empty, true);
        }

        /// <summary>
        /// TableInfoAttribute is looked up without inheritance. Its Name is used when it is set,
        /// and the class name otherwise.
        /// </summary>
        public string GetTableName(Type type)
        {
            object[] objAtts = type.GetCustomAttributes(typeof(TableInfoAttribute), false);
            if (objAtts.Length == 0)
                return type.Name;
            else
            {
                TableInfoAttribute att = (TableInfoAttribute)objAtts[0];
                if (string.IsNullOrEmpty(att.Name))
                    return type.Name;
                else
                    return att.Name;
            }
        }

        public string GetTableName<T>() where T : class, new()
        {
            Type type = typeof(T);
            return GetTableName(type);
        }


        #region ==================== 不定个参数的其他方式执行SQL语句并返回结果 ==================================================================================================================

        /// <summary>
        /// The single abstract query entry point that every DataTable, list and entity overload
        /// here ends up calling. isStoredProcedure is true only when called from the
        /// ExecuteProcAsDataTable overloads.
        /// </summary>
        public abstract DataTable ExecuteAsDataTable(string sqlCommand, bool isStoredProcedure, params Parameter[] parameters);

        /// <summary>
        /// Returns the first column of each row as a string and skips DBNull cells, so the list can
        /// be shorter than the row count.
        /// </summary>
        public List<string> ExecuteAsStringList(string commandText, params Parameter[] parameters)
        {
            DataTable dataTable = ExecuteAsDataTable(commandText, parameters);
            List<string> list = new List<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (row[0] == DBNull.Value)
                    continue;
                list.Add(row[0].ToString());
            }

            return list;
        }

        public List<T> ExecuteAsList<T>(string commandText, params Parameter[] parameters)
        {
            DataTable dataTable = ExecuteAsDataTable(commandText, parameters);
            List<T> list = new List<T>();
            foreach (DataRow row in dataTable.Rows)
            {
                if (row[0] == DBNull.Value)
                    continue;
                // The cell is cast directly, so for value types T must match the column's runtime
                // type exactly. For example, an Int32 column read as long throws
                // InvalidCastException.
                list.Add((T)row[0]);
            }

            return list;
        }

        /// <summary>
        /// 执行不定个格式化参数的命令　返回首行首列
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public object ExecuteScalar(string commandText, params object[] parameters)
        {
            try
            {
                // Parameter.GetParameters builds the Parameter array from the command text, this
                // dialect's prefix and the given values. Any failure here or during execution is
                // rethrown with the SQL in the message.
                Parameter[] paras = Parameter.GetParameters(commandText, this._parameterSymbol, parameters);
                return ExecuteScalar(commandText, paras);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public object ExecuteScalar(string commandText)
        {
            try
            {
                // The empty Parameter array makes this call resolve to the abstract overload
                // instead of the object[] one.
                return ExecuteScalar(commandText, new Parameter[0]);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行一次指定命令集合
        /// </summary>
        /// <param name="sqlCommand">指定的命令行</param>
        /// <returns>表</returns>
        public DataTable ExecuteAsDataTable(string sqlCommand)
        {
            try
            {
                // Runs as plain SQL, not a stored procedure, with no parameters.
                return ExecuteAsDataTable(sqlCommand, false, new Parameter[0]);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sqlCommand + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行不定个格式化参数的命令　返回DataTable;带有参数对象构造器;
        /// </summary>
        /// <param name="sqlCommand">指定的命令行</param>
        /// <param name="parameters">可变参数</param>
        /// <returns>表</returns>
        public DataTable ExecuteAsDataTable(string sqlCommand, params object[] parameters)
        {
            try
            {
                // Converts the loose values into Parameters using this dialect's prefix, then runs
                // the command as plain SQL.
                Parameter[] paras = Parameter.GetParameters(sqlCommand, this._parameterSymbol, parameters);
                return ExecuteAsDataTable(sqlCommand, false, paras);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sqlCommand + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行一次指定命令集合
        /// </summary>
        /// <param name="sqlCommand">指定的命令行</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>表</returns>
        public DataTable ExecuteAsDataTable(string sqlCommand, params Parameter[] parameters)
        {
            try
            {
                // The explicit false selects the abstract three-argument overload, so this call
                // does not recurse into itself.
                return ExecuteAsDataTable(sqlCommand, false, parameters);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sqlCommand + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public DataTable ExecuteProcAsDataTable(string sqlCommand, params object[] parameters)
        {
            try
            {
                // Like the object[] query overload, but sends the text as a stored procedure name.
                Parameter[] paras = Parameter.GetParameters(sqlCommand, this._parameterSymbol, parameters);
                return ExecuteAsDataTable(sqlCommand, true, paras);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sqlCommand + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="sqlCommand">存储过程名称</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>表</returns>
        public DataTable ExecuteProcAsDataTable(string sqlCommand, params Parameter[] parameters)
        {
            // Unlike the object[] form, this overload does not wrap exceptions; they pass through
            // unchanged.
            return ExecuteAsDataTable(sqlCommand, true, parameters);
        }

        #endregion



        #region ==================== 执行SQL语句并返回一个实体集合结果 ==================================================================================================================

        /// <summary>
        /// 执行一次指定命令集合返回实体集合
        /// </summary>
        /// <param name="commandText">指定的命令行</param>
        /// <param name="parameters">参数集合</param>
        /// <returns>表</returns>
        public List<T> ExecuteAsEntityList<T>(string commandText, params Parameter[] parameters) where T : class, new()
        {
            try
            {
                DataTable dt = ExecuteAsDataTable(commandText, false, parameters);
                // entityName is null, so SetProperty matches columns by property name. The SQL
                // must therefore return columns named like the properties, not f_ aliases.
                return DataTableToEntity<T>(dt, null, false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行一次指定命令集合并返回实体集合
        /// </summary>
        /// <param name="commandText">指定的命令行</param>
        /// <returns>表</returns>
        public List<T> ExecuteAsEntityList<T>(string commandText) where T : class, new()
        {
            try
            {
                DataTable dt = ExecuteAsDataTable(commandText, false, new Parameter[0]);
                // Same mapping as the parameterized form: column names must equal property names.
                return DataTableToEntity<T>(dt, null, false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> ExecuteAsEntityList<T>(string commandText, bool getChildData) where T : class, new()
        {
            try
            {
                DataTable dt = ExecuteAsDataTable(commandText, false, new Parameter[0]);
                // With getChildData, the child pass looks up aliases under "t_" + property name.
                // Those exist only if GetSelectCommand registered them earlier on this instance.
                return DataTableToEntity<T>(dt, null, getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// The only overload here that passes an entityName, so the columns it returns must use the
        /// aliases registered in _sqlAsList under that name.
        /// </summary>
        private List<T> ExecuteAsEntityList<T>(string commandText, string entityName, params object[] parameters) where T : class, new()
        {
            try
            {
                Parameter[] paras = Parameter.GetParameters(commandText, this._parameterSymbol, parameters);
                DataTable dt = ExecuteAsDataTable(commandText, false, paras);
                return DataTableToEntity<T>(dt, entityName, false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> ExecuteAsEntityList<T>(string commandText, params object[] parameters) where T : class, new()
        {
            try
            {
                Parameter[] paras = Parameter.GetParameters(commandText, this._parameterSymbol, parameters);
                DataTable dt = ExecuteAsDataTable(commandText, false, paras);
                return DataTableToEntity<T>(dt, null, false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }


        /// <summary>
        /// Combines parameter building with the optional child-entity pass. Rows are still matched
        /// to the main entity by property name.
        /// </summary>
        public List<T> ExecuteAsEntityList<T>(string commandText, bool getChildData, params object[] parameters) where T : class, new()
        {
            try
            {
                Parameter[] paras = Parameter.GetParameters(commandText, this._parameterSymbol, parameters);
                DataTable dt = ExecuteAsDataTable(commandText, false, paras);
                return DataTableToEntity<T>(dt, null, getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }


        #endregion



        #region ==================== Get方法 ==================================================================================================================



        public List<T> GetBySQL<T>(string sqlWhereText, bool getChildData, params Parameter[] parameters) where T : class, new()
        {
            // The SELECT is built before the try block, so errors raised while building it reach
            // the caller without the SQL-text wrapper. The table name is then passed on so that
            // SetProperty finds the aliases this call just registered.
            string sql = GetSelectCommand<T>(sqlWhereText, getChildData);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, parameters);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(string sqlWhereText, bool getChildData, params object[] parameters) where T : class, new()
        {
            string sql = GetSelectCommand<T>(sqlWhereText, getChildData);
            // Parameters are built from the full generated SELECT, not from sqlWhereText alone.
            Parameter[] paras = Parameter.GetParameters(sql, this._parameterSymbol, parameters);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, paras);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(string sqlWhereText, params Parameter[] parameters) where T : class, new()
        {
            string sql = GetSelectCommand<T>(sqlWhereText, false);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, parameters);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(string sqlWhereText, params object[] parameters) where T : class, new()
        {
            string tableName = this.GetTableName<T>();
            string sql = GetSelectCommand<T>(sqlWhereText, false);
            Parameter[] paras = Parameter.GetParameters(sql, this._parameterSymbol, parameters);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, paras);
                // Maps rows through the aliases registered for T's table by GetSelectCommand just
                // above.
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(string sqlWhereText, bool getChildData) where T : class, new()
        {
            // No parameters are sent, so sqlWhereText must not contain parameter markers.
            string sql = GetSelectCommand<T>(sqlWhereText, getChildData);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, new Parameter[0]);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(bool getChildData) where T : class, new()
        {
            // A null condition produces no WHERE clause, so every row of the table is read, along
            // with the joined child rows when getChildData is set.
            string sql = GetSelectCommand<T>(null, getChildData);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, new Parameter[0]);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), getChildData);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>(string sqlWhereText) where T : class, new()
        {
            string sql = GetSelectCommand<T>(sqlWhereText, false);
            try
            {
                DataTable dt = ExecuteAsDataTable(sql, false, new Parameter[0]);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        public List<T> GetBySQL<T>() where T : class, new()
        {
            string sql = GetSelectCommand<T>(null,false);
            try
            {
                // Goes through the one-argument ExecuteAsDataTable overload, which runs the
                // command as plain SQL with no parameters.
                DataTable dt = ExecuteAsDataTable(sql);
                return DataTableToEntity<T>(dt, this.GetTableName<T>(), false);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }


        #endregion


        #region ==================== 增删该查方法 ( 实体类集合 增 改 查 ) ==================================================================================================================

        /// <summary>
        /// 执行增删该操作
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>返回操作行数</returns>
        public abstract int ExecuteNonQuery(string commandText, params Parameter[] parameters);

        /// <summary>
        /// 执行不定个格式化参数的命令　返回操作行数
        /// </summary>
        /// <param name="commandText"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string commandText)
        {
            // The empty array makes this call resolve to the abstract overload instead of the
            // object[] one.
            try
            {
                return ExecuteNonQuery(commandText, new Parameter[0]);
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 执行不定个格式化参数的命令　返回操作行数
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int ExecuteNonQuery(string commandText, params object[] parameters)
        {
            try
            {
                // Builds the Parameters from the command text and this dialect's prefix before
                // running the command.
                return ExecuteNonQuery(commandText, Parameter.GetParameters(commandText, this._parameterSymbol, parameters));
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + commandText + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        /// <summary>
        /// 将实体类对象，以Values() 方式进行插入，此方式需要定义规则 所有实体类都以 表名 左括号 主键 右括号 方式进行组织
        /// </summary>
        /// <param name="entity">传入需要插入的实体类型数据</param>
        /// <returns>返回执行状态</returns>
        public bool Insert<T>(T entity) where T : class, new()
        {
            //获取表名
            string tableName = this.GetTableName<T>();
            //按照字母顺序将列表中的字段进行排序

            List<PropertyInfo> propertyList = new List<PropertyInfo>(typeof(T).GetProperties());
            // Properties are sorted by name so that the column list and the parameter list come
            // out in the same order. GetParameters sorts its parameters by name as well.
            SortReverser<PropertyInfo> sort = new SortReverser<PropertyInfo>(typeof(PropertyInfo),
                "Name", SortReverserInfo.Direction.ASC);
            // The ordering comes from a SortReverser keyed on Name in ascending order, the same
            // one GetParameters uses.
            propertyList.Sort(sort);

            //执行插入后的SQL语句组织
            //方式：INSERT INTO Rule_group([Description],[Link],[State],[Sort],[id],[Name]) VALUES (@Description,@Link,@State,@Sort,@id,@Name)
            string sql = string.Format("INSERT INTO " + this._leftParentheses + "{0}" + this._rightParentheses + "({1}) VALUES({2})",
                tableName,
                GetFieldNames(propertyList, ExecuteType.Insert), //见实体类转换为插入后的表达方式，Name
                GetFieldNames(propertyList, ExecuteType.Insert, this._parameterSymbol, false));    //将字段转换为参数，@Name，@Decription
                                                                             //参数值由实体属性传入。
            List<Models.Parameter> listValue = GetParameters<T>(entity, false);

            try
            {
                // The insert counts as successful when at least one row was affected.
                bool inserted = ExecuteNonQuery(sql, listValue.ToArray()) > 0;
                //将自增主键写回实体
                PropertyInfo key = inserted && LastInsertedId > 0 ? typeof(T).GetProperty(GetKeyFieldName<T>()) : null;
                // The generated key is written back only when the key property is an int.
                // LastInsertedId is cast down to int, so, for example, 42 sets the key to 42. Key
                // properties of any other type are left unchanged.
                if (key != null && key.PropertyType == typeof(int))
                    key.SetValue(entity, (int)LastInsertedId, null);
                return inserted;
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }


        /// <summary>
        /// 更新实体类中设置可以更新的字段
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Update<T>(T entity) where T : class, new()
        {
            string tableName = this.GetTableName<T>();
            // The null prefix makes GetFieldNames return bare names, which are then split back
            // into single names. Each name is passed to typeof(T).GetProperty, so a column whose
            // FieldInfo Name differs from its property name finds no property there.
            string[] names = GetFieldNames(GetPropertyList(typeof(T)), ExecuteType.Update,null,false).Split(',');

            string strValue = string.Empty;

            foreach (string name in names)
            {
                //如果该属性存在则为FieldInfo的特性
                object[] objAtts = typeof(T).GetProperty(name).GetCustomAttributes(typeof(FieldInfoAttribute), false);
                FieldInfoAttribute att = objAtts.Length == 0 ? null : (FieldInfoAttribute)objAtts[0];
                if (att != null && att.Filter)
                {
                    continue;
                }

                // Each SET item is either "[Col] = @Col", bound to the parameter from
                // GetParameters, or "[Col] = " followed by the UpdateValue text taken as it
                // stands.
                if (att == null || att.UpdateValue == null)
                    strValue = strValue + this._leftParentheses + name + this._rightParentheses + " = " + this._parameterSymbol + name + ",";
                else
                    strValue = strValue + this._leftParentheses + name + this._rightParentheses + " = " + att.UpdateValue + ",";
            }
            // Removes the trailing comma. For a MySQL class Foo with a CanUpdate-false key Id and
            // one property Name, the result is Update `Foo` SET `Name` = @Name WHERE `Id` = @Id.
            strValue = strValue.Substring(0, strValue.Length - 1);
            // The WHERE clause binds the key through a parameter named after the key field. That
            // only works if GetParameters produced a parameter with that name, meaning the key
            // property or its FieldInfo Name is named exactly like the key field.
            string sql = string.Format("Update " + this._leftParentheses + "{0}" + this._rightParentheses + " SET {1} WHERE " + this._leftParentheses + "{2}" + this._rightParentheses + " = " + this._parameterSymbol + "{2}", tableName, strValue, GetKeyFieldName<T>());
            //替换SQL中的参数为实体类中的值
            List<Models.Parameter> listValue = GetParameters<T>(entity, true);
            try
            {
                return ExecuteNonQuery(sql, listValue.ToArray()) > 0;
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }


        public bool Delete<T>(object keyValue) where T : class, new()
        {
            string tableName = this.GetTableName<T>();
            string keyName = this.GetKeyFieldName<T>();
            string sql = string.Format("DELETE FROM " + this._leftParentheses + "{0}" + this._rightParentheses + " WHERE {1} = " + this._parameterSymbol + "{1}", tableName, keyName);
            try
            {
                return ExecuteNonQuery(sql, new Parameter[] { new Parameter(this._parameterSymbol + keyName, keyValue) }) > 0;
            }
            catch (Exception ex)
            {
                Exception newEx = new Exception("SQL语句：[" + sql + "]" + "\r\n错误描述：" + ex.Message, ex);
                throw newEx;
            }
        }

        #endregion
    }
}
