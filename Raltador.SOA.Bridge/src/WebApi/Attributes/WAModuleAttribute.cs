/*
 * Attribute that gives a class a module title, at most once per class. Title stays null when the
 * parameterless constructor is used.
 */
using System;

namespace Raltador.SOA.Bridge.WebApi.Attributes
{
    /// <summary>
    /// Web API help 模块标题
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false)]
    public class WAModuleAttribute : Attribute
    {
        public string Title = null;
        public WAModuleAttribute() { }
        public WAModuleAttribute(string title)
        {
            Title = title;
        }
    }
}
