/*
 * Codes stored on a UserToken to say why its connection closed. UserToken.Reset and RePostReceive
 * restore Normal.
 */
namespace Raltador.SOA.Bridge.Enums
{
    /// <summary>
    /// 关闭连接原因
    /// </summary>
    public enum CloseSocketReason
    {
        Normal = 0,
        ProcessPocError = 1,
        ReceiveOvertime = 2,
        ActiveOverTime = 3,
        SendException = 4,
        ReceiveException = 5,
        AcceptException = 6,
        ConnectException = 7,
    }
}
