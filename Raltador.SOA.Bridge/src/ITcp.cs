/*
 * Abstract handler for a TCP host. DoWork gets one packet context, and UserOnline and UserOffline
 * get a connection's token, offline also getting its close reason.
 */
using Raltador.SOA.Bridge.Enums;
using Raltador.SOA.Bridge.Models;

namespace Raltador.SOA.Bridge
{
    /// <summary>
    /// 处理器接口
    /// </summary>
    public abstract class ITcp
    {
        /// <summary>
        /// 包处理
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public abstract bool DoWork(PocItem item);

        public abstract void UserOnline(UserToken userToken);
        public abstract void UserOffline(UserToken userToken, CloseSocketReason closeSocketReason);
    }
}
