/*
 * Compares two T objects by reading one public instance property, given by name, through
 * reflection. The Type used comes from the caller, from a class name, or from a sample object. For
 * any direction other than ASC the two values are swapped, reversing the order, and they are then
 * compared case-insensitively.
 */
namespace Raltador.DBHelpers.Util
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    /// <summary>
    /// 排序类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SortReverser<T> : IComparer<T>
    {
        SortReverserInfo info;
        Type type = null;
        public SortReverser(Type type, string name, SortReverserInfo.Direction direction)
        {
            this.type = type;
            info.name = name;
            if (direction != SortReverserInfo.Direction.ASC)
                info.direction = direction;

        }
        public SortReverser(string className, string name, SortReverserInfo.Direction direction)
        {
            try
            {
                // Passing true makes an unknown class name throw; the catch rethrows a plain
                // Exception with the same message.
                type = Type.GetType(className, true);
                info.name = name;
                info.direction = direction;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        public SortReverser(T t, string name, SortReverserInfo.Direction direction)
        {
            // The type is the sample's runtime type, which may be a subclass of T.
            type = t.GetType();
            info.name = name;
            info.direction = direction;
        }
        int IComparer<T>.Compare(T t1, T t2)
        {
            object x = type.InvokeMember(info.name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, t1, null);
            object y = type.InvokeMember(info.name, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public, null, t2, null);
            // For a non-ASC direction with values 1 and 2, the swap compares 2 with 1 and gets a
            // positive result, so 1 sorts after 2.
            if (info.direction != SortReverserInfo.Direction.ASC)
                Swap(ref x, ref y);
            // Strings compare ignoring case, so "abc" and "ABC" are equal.
            return new CaseInsensitiveComparer().Compare(x, y);
        }
        void Swap(ref object x, ref object y)
        {
            object temp = x;
            x = y;
            y = temp;
        }
    }
}
