// Stand-in for the Java.Net binding: TCP and UDP sockets, handed on to System.Net.Sockets. Timeouts
// follow Java: SoTimeout bounds blocking reads (0 = wait for ever); a timed-out receive throws
// SocketTimeoutException, a timed-out stream read an IOException (as Xamarin's stream wrapper does).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Java.Net
{
    public class SocketException : Java.IO.IOException
    {
        public SocketException(string message) : base(message)
        {
        }
    }

    public class SocketTimeoutException : SocketException
    {
        public SocketTimeoutException(string message) : base(message)
        {
        }
    }

    public class InetAddress : Java.Lang.Object
    {
        internal InetAddress(IPAddress address) => Address = address;

        internal IPAddress Address { get; }

        public string HostAddress => Address.ToString();

        public static InetAddress GetByName(string host)
        {
            if (string.IsNullOrEmpty(host))
            {
                return new InetAddress(IPAddress.Loopback);
            }
            if (IPAddress.TryParse(host, out var ip))
            {
                return new InetAddress(ip);
            }
            try
            {
                var found = Dns.GetHostAddresses(host);
                return new InetAddress(found.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? found.First());
            }
            catch (System.Exception e)
            {
                // An unresolvable host throws SocketException in this stub, where Java throws
                // UnknownHostException, which is not a SocketException.
                throw new SocketException("Unable to resolve host \"" + host + "\": " + e.Message);
            }
        }

    }

    public abstract class SocketAddress : Java.Lang.Object
    {
    }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostname, int port)
        {
            HostString = hostname;
            Port = port;
        }

        public string HostString { get; }

        public int Port { get; }
    }

    public class Socket : Java.Lang.Object
    {
        private TcpClient _client;
        private Stream _stream;
        private int _soTimeout;
        private bool _noDelay;

        public Socket()
        {
        }

        /// <summary>Read timeout in milliseconds; 0 means none.</summary>
        public int SoTimeout
        {
            get => _soTimeout;
            set
            {
                _soTimeout = value;
                if (_client != null)
                {
                    _client.ReceiveTimeout = value;
                }
            }
        }

        public bool TcpNoDelay
        {
            get => _noDelay;
            set
            {
                _noDelay = value;
                if (_client != null)
                {
                    _client.NoDelay = value;
                }
            }
        }

        public void Connect(SocketAddress endpoint, int timeout)
        {
            if (!(endpoint is InetSocketAddress address))
            {
                throw new ArgumentException("Unsupported address type");
            }
            var ip = InetAddress.GetByName(address.HostString).Address;
            var client = new TcpClient(ip.AddressFamily);
            try
            {
                var connect = client.ConnectAsync(ip, address.Port);
                if (timeout > 0 ? !connect.Wait(timeout) : !connect.Wait(-1))
                {
                    throw new SocketTimeoutException("failed to connect to " + address.HostString + " (port " + address.Port + ") after " + timeout + "ms");
                }
            }
            catch (AggregateException e)
            {
                client.Dispose();
                // A refused or failed connection gives a plain SocketException here, where Java
                // throws ConnectException, a subclass of it.
                throw new SocketException("failed to connect to " + address.HostString + " (port " + address.Port + "): " + e.InnerException?.Message);
            }
            catch (SocketTimeoutException)
            {
                client.Dispose();
                throw;
            }
            // Connecting again, even after Close, swaps in a new connection here, where Java
            // throws SocketException for a socket that is already connected or closed.
            _client = client;
            _client.ReceiveTimeout = _soTimeout;
            _client.NoDelay = _noDelay;
            _stream = _client.GetStream();
        }

        public Stream InputStream => _stream ?? throw new SocketException("Socket is not connected");

        public Stream OutputStream => _stream ?? throw new SocketException("Socket is not connected");

        public void Close()
        {
            _stream?.Dispose();
            _client?.Dispose();
            _stream = null;
            _client = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class DatagramPacket : Java.Lang.Object
    {
        private byte[] _buf;

        public DatagramPacket(byte[] buf, int length)
        {
            _buf = buf;
            Length = length;
        }

        public DatagramPacket(byte[] buf, int length, InetAddress address, int port) : this(buf, length)
        {
            Address = address;
            Port = port;
        }

        public InetAddress Address { get; set; }

        public int Port { get; set; }

        /// <summary>Bytes to send, or bytes received.</summary>
        public int Length { get; set; }

        public byte[] GetData() => _buf;
    }

    public class DatagramSocket : Java.Lang.Object
    {
        private UdpClient _client;

        /// <summary>A socket bound to any free local port, broadcast allowed.</summary>
        public DatagramSocket()
        {
            _client = new UdpClient(0) { EnableBroadcast = true };
        }

        /// <summary>Receive timeout in milliseconds; 0 means none.</summary>
        public int SoTimeout
        {
            // A closed socket reads as 0 here, where Java throws SocketException; the setter does
            // throw.
            get => _client?.Client.ReceiveTimeout ?? 0;
            set => Client.Client.ReceiveTimeout = value;
        }

        private UdpClient Client => _client ?? throw new SocketException("Socket is closed");

        public void Send(DatagramPacket p)
        {
            try
            {
                Client.Send(p.GetData(), p.Length, new IPEndPoint(p.Address.Address, p.Port));
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw new SocketException(e.Message);
            }
        }

        public void Receive(DatagramPacket p)
        {
            var sender = new IPEndPoint(IPAddress.Any, 0);
            byte[] data;
            try
            {
                data = Client.Receive(ref sender);
            }
            catch (System.Net.Sockets.SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                throw new SocketTimeoutException("Poll timed out");
            }
            catch (System.Net.Sockets.SocketException e)
            {
                throw new SocketException(e.Message);
            }
            var buf = p.GetData();
            // Received bytes are cut to the whole buffer here, where Java cuts them to the
            // packet's Length.
            var n = Math.Min(data.Length, buf.Length);
            Array.Copy(data, buf, n);
            p.Length = n;
            p.Address = new InetAddress(sender.Address);
            p.Port = sender.Port;
        }

        public void Close()
        {
            _client?.Dispose();
            _client = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }
    }
}
