/*
 * Wraps a single Java socket behind ITcpClientEx: Open replaces any earlier connection, the stream
 * getters expose the connected socket's streams, and Close releases it.
 */
using System.IO;
using Java.Net;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Sockets.TcpClientEx))]

namespace FENLEDEX.Android.Models.Sockets
{
    public class TcpClientEx : ITcpClientEx
    {
        private Socket _socket = null;

        public void Open(string ipAddress, int portNum, int sendTimeout, int recvTimeout, bool isNoDelay)
        {
            Close();

            _socket = new Socket();

            SocketAddress socketAddress = new InetSocketAddress(ipAddress, portNum);
            // Connect blocks up to 3000 ms and throws on failure, leaving _socket holding the
            // unconnected socket until the next Open or Close.
            _socket.Connect(socketAddress, 3000); // conn timeout：3sec

            // SoTimeout limits how long reads from the input stream block, and it is taken from
            // sendTimeout.
            _socket.SoTimeout = sendTimeout;
            _socket.TcpNoDelay = isNoDelay;
        }

        public Stream GetInputStream()
        {
            // Null before Open or after Close.
            return _socket?.InputStream;
        }

        public Stream GetOutputStream()
        {
            return _socket?.OutputStream;
        }

        public void Close()
        {
            _socket?.Close();
            _socket?.Dispose();
            _socket = null;
        }
    }
}
