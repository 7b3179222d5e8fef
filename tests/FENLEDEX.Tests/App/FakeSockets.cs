/*
 * Swaps the UDP and TCP clients registered with Xamarin.Forms DependencyService for in-memory
 * ones, and Dispose registers UdpClientEx and TcpClientEx again. The two kinds of client share
 * state through static fields. Printer answers each UDP request and Sent records it, while TCP
 * reads come from TcpInput and writes go to TcpOutput. Because that state is static, only one test
 * may use it at a time. TcpInput must be set before a TCP session opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using FENLEDEX.Android.Models.Sockets;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;
using Xamarin.Forms;

namespace FENLEDEX.Tests.AppTests
{
    /// <summary>
    /// In-memory sockets put in place of the platform ones while a test plays the printer; Dispose puts
    /// the platform ones back.
    /// </summary>
    internal sealed class FakeSockets : IDisposable
    {
        /// <summary>The printer's answer to a UDP request (null: no answer).</summary>
        public static Func<byte[], byte[]> Printer;
        /// <summary>
        /// Each entry is the bytes sent, the address and the port, in send order; adds happen under
        /// a lock on the list.
        /// </summary>
        public static readonly List<(byte[] Request, string Ip, int Port)> Sent = new List<(byte[], string, int)>();
        /// <summary>What the printer sends on the TCP session.</summary>
        public static byte[] TcpInput = new byte[0];
        /// <summary>
        /// Replaced by each Tcp.Open, so it holds only the latest session's writes.
        /// </summary>
        public static MemoryStream TcpOutput;

        /// <summary>
        /// Only Printer and Sent are reset; TcpInput keeps whatever the last test set.
        /// </summary>
        public static FakeSockets Install(Func<byte[], byte[]> printer)
        {
            Printer = printer;
            Sent.Clear();
            DependencyService.Register<IUdpClientEx, Udp>();
            DependencyService.Register<ITcpClientEx, Tcp>();
            return new FakeSockets();
        }

        public void Dispose()
        {
            // Printer, Sent and the TCP fields are not cleared here.
            DependencyService.Register<IUdpClientEx, UdpClientEx>();
            DependencyService.Register<ITcpClientEx, TcpClientEx>();
        }

        private sealed class Udp : IUdpClientEx
        {
            /// <summary>
            /// Replies queue per client object, so only the client that sent a request can receive
            /// the answer.
            /// </summary>
            private readonly Queue<byte[]> _replies = new Queue<byte[]>();

            public void Open(int sendTimeout, int recvTimeout)
            {
            }

            public void Send(byte[] sendBuf, int sendLength, string ipAddress, int portNum)
            {
                // Only the first sendLength bytes count, so spare room in the send buffer is not
                // recorded.
                var request = sendBuf.Take(sendLength).ToArray();
                lock (Sent)
                {
                    Sent.Add((request, ipAddress, portNum));
                }
                var reply = Printer?.Invoke(request);
                if (reply != null)
                {
                    _replies.Enqueue(reply);
                }
            }

            /// <summary>
            /// An empty queue throws a timed-out SocketException, the way a receive with no answer
            /// ends.
            /// </summary>
            public byte[] Receive() => _replies.Count > 0 ? _replies.Dequeue() : throw new SocketException((int)SocketError.TimedOut);

            public void Close()
            {
            }
        }

        private sealed class Tcp : ITcpClientEx
        {
            private Stream _input;

            public void Open(string ipAddress, int portNum, int sendTimeout, int recvTimeout, bool isNoDelay)
            {
                // Each session reads TcpInput from its start; the stream wraps the array rather
                // than copying it.
                _input = new MemoryStream(TcpInput);
                TcpOutput = new MemoryStream();
            }

            public Stream GetInputStream() => _input;

            public Stream GetOutputStream() => TcpOutput;

            public void Close()
            {
            }
        }
    }
}
