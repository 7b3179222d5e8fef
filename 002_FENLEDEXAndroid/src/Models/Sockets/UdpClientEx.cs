/*
 * Wraps one Java datagram socket behind IUdpClientEx. Open must come before Send or Receive, which
 * use the socket without a null check. Close releases the socket, and a later Open creates a new
 * one.
 */
using System;
using Java.Net;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Sockets.UdpClientEx))]

namespace FENLEDEX.Android.Models.Sockets
{
    public class UdpClientEx : IUdpClientEx
    {
        private DatagramSocket _socket = null;

        public void Open(int sendTimeout, int recvTimeout)
        {
            Close();
            // SoTimeout bounds how long Receive blocks, and it is taken from sendTimeout.
            _socket = new DatagramSocket
            {
                SoTimeout = sendTimeout,
            };
        }

        public void Send(byte[] sendBuf, int sendLength, string ipAddress, int portNum)
        {
            // The address is resolved by name on every call, and only the first sendLength bytes
            // of sendBuf are sent.
            using (DatagramPacket sendPacket = new DatagramPacket(sendBuf, sendLength, InetAddress.GetByName(ipAddress), portNum))
            {
                _socket.Send(sendPacket);
            }
        }

        public byte[] Receive()
        {
            // A datagram longer than 4096 bytes is cut to this buffer's size. The copy below keeps
            // only the bytes actually received, so a 120-byte reply returns a 120-byte array.
            byte[] recvBuf = new byte[4096];
            using (DatagramPacket recvPacket = new DatagramPacket(recvBuf, recvBuf.Length))
            {
                _socket.Receive(recvPacket);

                byte[] recvResult = new byte[recvPacket.Length];
                Array.Copy(recvPacket.GetData(), recvResult, recvPacket.Length);
                DebugLog.End(this);

                return recvResult;
            }
        }

        public void Close()
        {
            _socket?.Close();
            _socket?.Dispose();
            _socket = null;
        }
    }
}
