using System.Threading;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
	/// <summary>
	/// CPNP Transfer data Class for softAP setting
	/// </summary>
	public class CPNPTransChangeSetting
	{
		/********************
		 * Data Declaration
		 ********************/
		private CPNPSock _sock = new CPNPSock();		/* TCP access class */
		private CPNPUDP _udp = new CPNPUDP();			/* UDP access class */
		private CPNPMakedataChangeSetting _makedata = new CPNPMakedataChangeSetting();	/* Protocol data create class */
		private byte[] _rBuf = new byte[4096];		/* CPNP receive buffer */

		/// <summary>
		/// Get Connectless information.
		/// </summary>
		/// <param name="ipaddr">ip address</param>
		/// <returns>Connectless information</returns>
		public CPNPConnectless GetConnectlessInfo(string ipaddr)
		{
			if (_udp.Read(ipaddr, _rBuf, _rBuf.Length) < CPNPConnectless.Size)
			{
				return null;
			}

			return new CPNPConnectless(_rBuf);
		}

		/// <summary>
		/// Socket open return -1 error, other is success.
		/// </summary>
		/// <param name="ipaddr">ip address</param>
		/// <param name="cont">continuation mode</param>
		/// <returns>success is 0, fail is -1</returns>
		public int OpenSocket(string ipaddr, bool cont)
		{
			return _sock.Open(ipaddr, cont);
		}

		/// <summary>
		/// socket close
		/// </summary>
		public void CloseSocket()
		{
			// Closes without the session-end message that CPNPTrans sends on close.
			_sock.CloseNoSendSessionEnd();
		}

		/// <summary>
		/// Change setting soft ap passphrase.
		/// </summary>
		/// <param name="passphrase">Soft AP Passphrase</param>
		public void SendChangeSetting(string passphrase)
		{
			byte[] resumeBuf = _makedata.MakeChangeSoftApSetting(passphrase);
			// The write result is ignored; success is known only from a later GetStatus reply.
			_sock.Write(resumeBuf, 0, resumeBuf.Length);
		}

		/// <summary>
		/// Execute change setting.
		/// </summary>
		public void SendExecuteChangeSetting()
		{
			byte[] resumeBuf = _makedata.MakeExecuteChangeSetting();
			_sock.Write(resumeBuf, 0, resumeBuf.Length);
		}

		/// <summary>
		/// Get print request
		/// </summary>
		/// <returns>No problem is connected, problem is null</returns>
		public CPNPConnected GetStatus()
		{
			int readlength = -1;

			// Same polling rule as the print path: up to 100 reads, 10 ms pause after each
			// negative one.
			for (int i = 0; i < 100; i++)
			{
				readlength = _sock.Read(_rBuf, _rBuf.Length);
				if (readlength < 0)
				{
					Thread.Sleep(10);
				}
				else if (readlength != 0)
				{
					break;
				}
			}

			if (readlength < 0)
			{
				return null;
			}

			return new CPNPConnected(_rBuf, readlength);
		}
	}
}
