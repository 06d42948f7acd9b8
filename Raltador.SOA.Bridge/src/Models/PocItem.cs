using System.Net;

namespace Raltador.SOA.Bridge.Models
{
    /// <summary>
    /// POC包上下文
    /// </summary>
    public class PocItem
    {
        /// <summary>
        /// 接收数据
        /// </summary>
        public byte[] ReceiveBuffer;
        /// <summary>
        /// 接收数据偏移量
        /// </summary>
        public int ReceiveBufferOffset;
        /// <summary>
        /// 接收数据大小
        /// </summary>
        public int ReceiveBufferSize;
        /// <summary>
        /// 数据大小
        /// </summary>
        public int ReceiveDataSize;
        /// <summary>
        /// 远程节点地址
        /// </summary>
        public EndPoint RemoteEndpoint;
        /// <summary>
        /// 用户令牌
        /// </summary>
        public UserToken UserToken;

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Clears only the size and the token; the receive buffer and its offset are kept for
            // reuse.
            this.ReceiveDataSize = 0;
            this.UserToken = null;
        }
        /// <summary>
        /// 解析发送数据
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="addLengthHeader">是否添加长度头</param>
        public void ParseSendBuffer(byte[] buffer, int offset, int count, bool addLengthHeader = false)
        {
            // UserToken must be set before this is called, otherwise it throws.
            this.UserToken.SendPackageBuffer.WriteBuffer(buffer, offset, count, addLengthHeader);
        }
        /// <summary>
        /// 解析接收包
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void ParseReceiveBuffer(byte[] buffer, int offset, int count)
        {
            // ReceiveBuffer needs room for count bytes after ReceiveBufferOffset; the size is
            // replaced, not added to.
            System.Buffer.BlockCopy(buffer, offset, this.ReceiveBuffer, this.ReceiveBufferOffset, count);
            this.ReceiveDataSize = count;
        }
    }
}
