namespace Raltador.SOA.Bridge.WebApi.Enums
{
    /// <summary>
    /// Web API 类型
    /// </summary>
    public enum ApiType
    {
        /// <summary>
        /// Kind of operation shown in the API help.
        /// </summary>
        Add = 0,
        Delete = 1,
        Update = 2,
        Select = 3,
        Other = 4,
    }
}
