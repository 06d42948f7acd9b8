/*
 * Holds one SQL command parameter: its name, DbType, direction (Input unless set), value and size
 * (Int32.MaxValue unless set). The two-argument constructor picks the DbType from the value's
 * runtime type. GetParameters finds each parameter symbol followed by word characters in a command
 * text. It pairs the matches in order with positional values and rejects any count mismatch.
 */
namespace Raltador.DBHelpers.Models
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using MSSQL = System.Data.SqlClient;


    using System.Text.RegularExpressions;
    /// <summary>
    /// 指定参数
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// 参数变量名(SQL语句中的参数名)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数类型：可在Name变量中指定类型
        /// </summary>
        public DbType type;

        /// <summary>
        /// 输入（默认）
        /// 输出
        /// 双向
        /// 返回值（RETURN）
        /// </summary>
        public ParameterDirection Direction = ParameterDirection.Input;

        /// <summary>
        /// 参数的值
        /// </summary>
        public object value;

        /// <summary>
        /// 参数长度
        /// </summary>
        public int size = Int32.MaxValue;

        public Parameter() { }

        public Parameter(string name, object value)
        {
            this.Name = name;
            // Checks run in this order, and anything not listed becomes String; for example 5L
            // gives Int64, while a float, a string or null all give String.
            if (value is byte[]) this.type = DbType.Binary;
            else if (value is bool) this.type = DbType.Boolean;
            else if (value is DateTime) this.type = DbType.DateTime;
            else if (value is double) this.type = DbType.Double;
            else if (value is int) this.type = DbType.Int32;
            else if (value is Int64) this.type = DbType.Int64;
            else if (value is decimal) this.type = DbType.Decimal;
            else this.type = DbType.String;
            this.value = value;
        }
        /// <summary>
        /// The caller's type is used as given and no inference runs; Direction stays Input.
        /// </summary>
        public Parameter(string name, object value, DbType type)
        {
            this.Name = name;
            this.type = type;
            this.value = value;
        }
        public Parameter(string name, object value, DbType type, ParameterDirection direction)
        {
            this.Name = name;
            this.value = value;
            this.type = type;
            this.Direction = direction;
        }
        /// <summary>
        /// 获取SQL参数集合
        /// </summary>
        /// <param name="commandText"></param>
        /// <param name="parameterSymbol"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        internal static Parameter[] GetParameters(string commandText, string parameterSymbol, params object[] parameters)
        {
            List<Parameter> parameterList = new List<Parameter>();
            // With symbol "@" and text "where id=@id and n=@name", the matches are "@id" and
            // "@name"; a name written twice, such as "@id ... @id", yields two matches and so
            // needs two values.
            MatchCollection matchs = Regex.Matches(commandText, parameterSymbol + "\\w{1,}");
            // The number of matches must equal the number of values exactly, or nothing is built.
            if (matchs.Count != parameters.Length) throw new Exception("传入的参数与匹配的参数数目不一致，请检查SQL语句中“" + parameterSymbol + "”与参数数目是否匹配");
            for (int i = 0; i < parameters.Length; i++)
            {
                // The i-th match pairs with the i-th value, and the name keeps its symbol, such as
                // "@id"; the type is inferred from the value.
                parameterList.Add(new Parameter(matchs[i].Value, parameters[i]));
            }
            return parameterList.ToArray();
        }
        /// <summary>
        /// 重写ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An unset name prints as the text "null" instead of returning a null reference.
            return Name == null ? "null" : Name;
        }

    }
}
