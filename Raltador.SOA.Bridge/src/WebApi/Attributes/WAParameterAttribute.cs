using System;

namespace Raltador.SOA.Bridge.WebApi.Attributes
{
    /// <summary>
    /// Web API help 参数
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method, AllowMultiple = true)]
    public class WAParameterAttribute : Attribute, IComparable
    {
        /// <summary>
        /// Several may be placed on one method; Index gives their order.
        /// </summary>
        public WAParameterAttribute() { }
        public WAParameterAttribute(int index, string name, string description)
        {
            this.Index = index;
            this.Name = name;
            this.Description = description;
        }

        public int Index { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Orders by Index; a null or different type for obj causes a NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            WAParameterAttribute att = obj as WAParameterAttribute;
            return this.Index.CompareTo(att.Index);
        }
    }
}
