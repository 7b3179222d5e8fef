/*
 * TCP client wrapper: open with address, port, send and receive timeouts and a no-delay flag, then
 * use the streams, then close.
 */
using System.IO;
using System.Net.Sockets;

namespace FENLEDEX.Models.Printer.CPNP.Sockets
{
    public interface ITcpClientEx
    {
        void Open(string ipAddress, int portNum, int sendTimeout, int recvTimeout, bool isNoDelay);
        Stream GetInputStream();
        Stream GetOutputStream();
        void Close();
    }
}
