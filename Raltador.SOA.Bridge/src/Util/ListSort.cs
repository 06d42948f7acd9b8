using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Raltador.SOA.Bridge.Util
{
    /// <summary>
    /// 列表排序
    /// </summary>
    public static class ListSort
    {
        /// <summary>
        /// 泛型方法排序
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="list">List<T>列表</param>
        /// <param name="field">根据字段排序</param>
        /// <param name="isDesc">DESC</param>
        /// <remarks>列表根据字段排序</remarks>
        public static void Sort<T>(List<T> list, string field, bool isDesc)
        {
            // Values are compared as their own type: numbers and dates by value, strings as text,
            // and a null value comes first.
            list.Sort(delegate(T info1, T info2)
            {
                Type type = typeof(T);
                // The property is looked up again on every comparison; an unknown field name
                // throws during the sort.
                PropertyInfo pi = type.GetProperty(field);
                return isDesc ? Comparer.Default.Compare(pi.GetValue(info2, null), pi.GetValue(info1, null)) : Comparer.Default.Compare(pi.GetValue(info1, null), pi.GetValue(info2, null));
            });
        }
    }
}
