/*
 * Plain data holder for a remote IP, a port kept as text, and a login ID.
 */
namespace Raltador.SOA.Bridge.Model
{
    /// <summary>
    /// 计算机信息
    /// </summary>
    public class User
    {
        public string Ip { get; set; }
        public string Port { get; set; }
        public string LoginId { get; set; }
    }
}
