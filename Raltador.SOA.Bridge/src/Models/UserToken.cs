/*
 * Per-connection state for a socket server. It holds one receive and one send PackageBuffer, two
 * SocketAsyncEventArgs whose UserToken points back at this object, timestamps, a close reason and
 * flags. Setting AcceptSocket also attaches the socket to both event args, so the constructor must
 * create those first. WorkReceive appends each completed receive to the receive buffer and passes
 * every complete length-prefixed packet to a callback. Any partial packet stays buffered for the
 * next receive. Reset clears state between connections, and RePostReceive refreshes it for each
 * receive cycle.
 */
using System;
using Raltador.SOA.Bridge.Enums;
using System.Net.Sockets;

namespace Raltador.SOA.Bridge.Models
{
    /// <summary>
    /// TCP用户令牌 The UserToken class is used to define a token object that 
    /// you can manage the socket
    /// </summary>
    public class UserToken
    {
        #region 私有变量
        private bool _asyncSending;
        private bool _asyncReving;
        #endregion

        #region 公共成员
        public PackageBuffer ReceivePackageBuffer;
        public PackageBuffer SendPackageBuffer;
        public SocketAsyncEventArgs ReceiveEventArgs;
        public SocketAsyncEventArgs SendEventArgs;
        private DateTime _receiveDateTime;
        public DateTime ConnectDateTime;
        public CloseSocketReason CloseSocketReason;
        /// <summary>
        /// RePostReceive sets this to 0 under the token's lock. Other values are assigned outside
        /// this class.
        /// </summary>
        public int IsReceiveOperating;
        public Boolean Disconnect;
        #endregion

        #region 公共属性
        /// <summary>
        /// 是否正在异步发送
        /// </summary>
        public Boolean AsyncSending
        {
            get { return _asyncSending; }
            set { _asyncSending = value; }
        }
        /// <summary>
        /// 是否正在异步接收
        /// </summary>
        public Boolean AsyncReving
        {
            get { return _asyncReving; }
            set { _asyncReving = value; }
        }
        /// <summary>
        /// 接收时间
        /// </summary>
        public DateTime ReceiveDateTime
        {
            get { return _receiveDateTime; }
            set { _receiveDateTime = value; }
        }
        /// <summary>
        /// 客户端Socket
        /// </summary>
        private Socket _acceptSocket;
        /// <summary>
        /// 客户端Socket
        /// </summary>
        public Socket AcceptSocket
        {
            get { return _acceptSocket; }
            set
            {
                _acceptSocket = value;
                // Both event args must already exist when this setter runs, which the constructor
                // ensures. Assigning null detaches the socket from both.
                ReceiveEventArgs.AcceptSocket = _acceptSocket;
                SendEventArgs.AcceptSocket = _acceptSocket;
            }
        }
        #endregion

        #region 公共方法
        public UserToken(int initBufferSize)
        {
            ReceiveEventArgs = new SocketAsyncEventArgs() { UserToken = this };
            SendEventArgs = new SocketAsyncEventArgs() { UserToken = this };
            // Both times start at construction. RePostReceive later moves ReceiveDateTime forward.
            ReceiveDateTime = ConnectDateTime = DateTime.Now;
            ReceivePackageBuffer = new PackageBuffer(initBufferSize);
            SendPackageBuffer = new PackageBuffer(initBufferSize);
        }

        /// <summary>
        /// 重置 Reset the User Token
        /// </summary>
        public void Reset()
        {
            this.Disconnect = false;
            // Goes through the property, so both event args lose their socket too.
            this.AcceptSocket = null;
            this.CloseSocketReason = CloseSocketReason.Normal;
            // Clear only resets the data counts; the arrays keep any grown size for reuse.
            this.ReceivePackageBuffer.Clear();
            this.SendPackageBuffer.Clear();
        }

        /// <summary>
        /// 处理接收数据
        /// </summary>
        /// <param name="receiveEventArgs"></param>
        /// <returns></returns>
        public Boolean WorkReceive(SocketAsyncEventArgs receiveEventArgs, Action<UserToken, int, int> doReceive)
        {
            //写入实时数据包
            this.ReceivePackageBuffer.WriteBuffer(receiveEventArgs.Buffer, receiveEventArgs.Offset, receiveEventArgs.BytesTransferred, false);

            // Loops so that one receive holding several packets dispatches all of them.
            while (true)
            {
                #region 校验读取包长度
                // With fewer than two bytes the header is incomplete; returning true means wait
                // for more data.
                if (ReceivePackageBuffer.DataCount < PackageBuffer.PackageHeaderLength) return true;

                Int32 current = this.ReceivePackageBuffer.Buffer[0] * 256 + this.ReceivePackageBuffer.Buffer[1];
                // A zero body length returns false, unlike the incomplete cases that return true.
                if (current > 65535 | current == 0) return false;
                // A 300 header with 250 bytes buffered needs 302 bytes, so this returns true and
                // waits.
                if (current + PackageBuffer.PackageHeaderLength > this.ReceivePackageBuffer.DataCount) return true;

                #endregion

                // The body starts right after the header, inside ReceivePackageBuffer.Buffer;
                // doReceive must read it before the Clear below moves the bytes.
                doReceive(this, PackageBuffer.PackageHeaderLength, current); //触发读取

                // Drops the header and body, shifting any following packet to index 0 for the next
                // pass.
                this.ReceivePackageBuffer.Clear(current + PackageBuffer.PackageHeaderLength);
            }


        }
        /// <summary>
        /// 对服务端来说 RePostReceive来讲，没有任何的数据交互，服务端仅仅是重置接受能力而已
        /// </summary>
        public void RePostReceive()
        {
            // Locks the token itself, so these three fields change together for any code that
            // locks the same instance.
            lock (this)
            {
                this.ReceiveDateTime = DateTime.Now;
                this.CloseSocketReason = CloseSocketReason.Normal;
                this.IsReceiveOperating = 0;
            }
        }
        #endregion

    }
}
