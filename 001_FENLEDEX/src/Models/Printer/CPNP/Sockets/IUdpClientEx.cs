/*
 * UDP client wrapper: open with timeouts, send a buffer with a length to an address and port,
 * receive bytes, close.
 */
using System.Net.Sockets;

namespace FENLEDEX.Models.Printer.CPNP.Sockets
{
    public interface IUdpClientEx
    {
        void Open(int sendTimeout, int recvTimeout);
        void Send(byte[] sendBuf, int sendLength, string ipAddress, int portNum);
        byte[] Receive();
        void Close();
    }
}
