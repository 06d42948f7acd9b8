/*
 * A growable byte buffer that frames packets with a two-byte, big-endian body length. The first
 * DataCount bytes of Buffer are the valid data. WriteBuffer appends bytes, can add the length
 * header first, and enlarges the array when the room left is short. GetFirstPackage reports the
 * total size of a complete leading packet. ClearFirstPackage and Clear(count) drop leading bytes
 * by shifting the rest down to index 0, so the next header always starts at byte 0.
 */
using System;

namespace Raltador.SOA.Bridge.Models
{
    /// <summary>
    /// POC包数据
    /// </summary>
    public class PackageBuffer
    {
        /// <summary>
        /// 包长度描述两个字节
        /// </summary>
        public static int PackageHeaderLength = 2;
        /// <summary>
        /// 数据缓存区
        /// </summary>
        public byte[] Buffer;
        /// <summary>
        /// 数据总数
        /// </summary>
        public int DataCount;
        /// <summary>
        /// 构造POC包数据
        /// </summary>
        /// <param name="size"></param>
        public PackageBuffer(int size)
        {
            this.Buffer = new byte[size]; 
            this.DataCount = 0;
        }
        public int GetDataCount()
        {
            return this.DataCount;
        }
        public int GetReserveCount()
        {
            return this.Buffer.Length - this.DataCount;
        }
        public bool GetFirstPackage(ref int count)
        {
            // Needs more than the header. With two or fewer bytes buffered, no packet is reported.
            if (this.DataCount <= PackageBuffer.PackageHeaderLength)
                return false;

            // Big-endian header: bytes 1 and 44 give 1*256+44 = 300 body bytes.
            int bodyLength = this.Buffer[0] * 256 + this.Buffer[1];
            if (bodyLength > 65535)
            {
                this.DataCount = 0;
                return false;
            }
            if (bodyLength + PackageBuffer.PackageHeaderLength > this.DataCount)
                return false;

            // A 300-byte body gives count 302, the whole packet including its header.
            count = bodyLength + PackageBuffer.PackageHeaderLength;
            return true;
        }
        public void ClearFirstPackage()
        {
            if (this.DataCount <= PackageBuffer.PackageHeaderLength) return;
            int bodyLength = this.Buffer[0] * 256 + this.Buffer[1];
            if (bodyLength > 65535 || bodyLength >= this.Buffer.Length)
                this.DataCount = 0;
            this.Clear(bodyLength + PackageBuffer.PackageHeaderLength);
        }
        public void Clear()
        {
            this.DataCount = 0;
        }
        public void Clear(int count)
        {
            // Dropping as many bytes as the array holds just empties the buffer.
            if (count >= this.Buffer.Length)
            {
                this.DataCount = 0;
            }
            else
            {
                // Moves the remaining DataCount - count bytes to the front. For example, 10
                // buffered bytes with count 4 leave 6 bytes starting at index 0.
                System.Buffer.BlockCopy(this.Buffer, count, this.Buffer, 0, this.DataCount - count);
                this.DataCount -= count;
            }
        }
        public void SetBufferSize(int size)
        {
            // Only grows; a size at or below the current length leaves the buffer unchanged. The
            // whole old array is copied, not just DataCount bytes.
            if (size <= this.Buffer.Length) return;
            byte[] buffer = new byte[size];
            System.Buffer.BlockCopy(this.Buffer, 0, buffer, 0, this.Buffer.Length);
            this.Buffer = buffer;
        }
        public void WriteBuffer(byte[] buffer, int offset, int count, bool addLengthHeader = false)
        {
            int needCount = addLengthHeader ? count + PackageBuffer.PackageHeaderLength : count;
            if (this.GetReserveCount() < needCount)
            {
                // New capacity is the old length plus twice the needed bytes. A 1024-byte array
                // holding 1000 bytes with 100 incoming has only 24 free, so it grows to 1224.
                int size = this.Buffer.Length + needCount * 2;
                byte[] newBuffer = new byte[size];
                System.Buffer.BlockCopy(this.Buffer, 0, newBuffer, 0, this.DataCount);
                this.Buffer = newBuffer;
            }
            if (addLengthHeader)
            {
                // The header is written big-endian, so count 300 gives bytes 1 and 44. Counts
                // above 65535 make Convert.ToByte throw OverflowException.
                this.Buffer[this.DataCount] = Convert.ToByte(count / 256);
                this.Buffer[this.DataCount + 1] = Convert.ToByte(count % 256);
                this.DataCount += 2;
            }
            System.Buffer.BlockCopy(buffer, offset, this.Buffer, this.DataCount, count);
            this.DataCount += count;
        }
        public void WriteBuffer(byte[] buffer)
        {
            this.WriteBuffer(buffer, 0, buffer.Length, false);
        }
    }
}
