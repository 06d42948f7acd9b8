/*
 * Checks how UserToken cuts a TCP stream into packets, each a two-byte big-endian length followed
 * by that many body bytes. A real loopback socket pair feeds bytes to WorkReceive. WorkReceive
 * calls back with the offset and count of each complete body in ReceivePackageBuffer and keeps a
 * partial packet until a later receive completes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Raltador.SOA.Bridge.Models;
using Xunit;

namespace Raltador.Classroom.Tests
{
    public class FramingTests
    {
        [Fact]
        public void TwoPacketsInOneReceiveAreHandedOnAndPartialThirdIsKept()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect((IPEndPoint)listener.LocalEndpoint);
            using var server = listener.AcceptSocket();
            listener.Stop();

            var token = new UserToken(8);
            var bodies = new List<string>();
            void Receive(params byte[] bytes)
            {
                client.Send(bytes);
                while (server.Available < bytes.Length) Thread.Sleep(5);
                var args = new SocketAsyncEventArgs();
                args.SetBuffer(new byte[64], 0, 64);
                var done = new ManualResetEventSlim();
                args.Completed += (s, e) => done.Set();
                // ReceiveAsync returns false when it finished synchronously, and then Completed is
                // not raised, so only a pending receive is waited on.
                if (server.ReceiveAsync(args)) done.Wait();
                Assert.True(token.WorkReceive(args, (t, offset, count) =>
                    bodies.Add(string.Concat(t.ReceivePackageBuffer.Buffer.Skip(offset).Take(count).Select(b => (char)b)))));
            }

            // Frames: length 2 "ab", length 3 "cde", then length 2 with only "f". The last three
            // bytes (0, 2, 'f') stay in the buffer, hence a DataCount of 3.
            Receive(0, 2, (byte)'a', (byte)'b', 0, 3, (byte)'c', (byte)'d', (byte)'e', 0, 2, (byte)'f');
            Assert.Equal(new[] { "ab", "cde" }, bodies);
            Assert.Equal(3, token.ReceivePackageBuffer.DataCount);

            // One more byte completes the third body as "fg" and leaves the buffer empty.
            Receive((byte)'g');
            Assert.Equal(new[] { "ab", "cde", "fg" }, bodies);
            Assert.Equal(0, token.ReceivePackageBuffer.DataCount);
        }
    }
}
