/*
 * Marks a method with its API kind, URL, description and optional remarks, at most once per
 * method. All values are plain settable properties for help or documentation code to read.
 */
using System;
using Raltador.SOA.Bridge.WebApi.Enums;

namespace Raltador.SOA.Bridge.WebApi.Attributes
{
    [AttributeUsageAttribute(AttributeTargets.Method, AllowMultiple = false)]
    public class WAMethodAttribute : Attribute
    {
        public WAMethodAttribute() { }
        public WAMethodAttribute(ApiType apiType, string url, string description)
        {
            ApiType = apiType;
            Url = url;
            Description = description;
        }
        /// <summary>
        /// Chains to the three-argument constructor, then adds remarks.
        /// </summary>
        public WAMethodAttribute(ApiType apiType, string url, string description, string remarks)
            : this(apiType, url, description)
        {
            Remarks = remarks;
        }
        public ApiType ApiType { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
        public string Remarks { get; set; }
    }
}
