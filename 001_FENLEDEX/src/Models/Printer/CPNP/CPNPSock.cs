using System;
using System.IO;
using Xamarin.Forms;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
	/// <summary>
	/// CPNP TCP session (port 8609). Blocks are written as the CPNPMakedata builders make them; Read asks for
	/// the status with the 8-byte poll block FF FF FF FF 08 00 00 00 and reads the 64-byte status block.
	/// The session has no open or end message of its own: it ends when the socket is closed.
	/// </summary>
	public class CPNPSock
	{
		private const int PortNum = 8609;
		private const int ConnectTimeout = 3000; // [mSec]
		private const int ReadTimeout = 1000; // [mSec]
		private const int StatusSize = 64;
		private static readonly byte[] StatusPoll = { 0xFF, 0xFF, 0xFF, 0xFF, 0x08, 0x00, 0x00, 0x00 };

		private ITcpClientEx _client;
		private Stream _input;
		private Stream _output;

		/// <summary>
		/// Opens the session.
		/// </summary>
		/// <returns>0 connected, 1 printer not found</returns>
		public int Open(string ipAddress, bool isContinue)
		{
			Close();
			try
			{
				_client = DependencyService.Get<ITcpClientEx>(DependencyFetchTarget.NewInstance);
				_client.Open(ipAddress, PortNum, ConnectTimeout, ReadTimeout, true);
				_input = _client.GetInputStream();
				_output = _client.GetOutputStream();
				return 0;
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				Close();
				return 1;
			}
		}

		public void Close()
		{
			CloseNoSendSessionEnd();
		}

		public void CloseNoSendSessionEnd()
		{
			try
			{
				_client?.Close();
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
			}
			_client = null;
			_input = null;
			_output = null;
		}

		/// <summary>
		/// Asks for and reads one status block.
		/// </summary>
		/// <returns>bytes read, -1 when nothing came or the session is closed</returns>
		public int Read(byte[] buf, int len)
		{
			if (_input == null || _output == null)
			{
				return -1;
			}
			try
			{
				_output.Write(StatusPoll, 0, StatusPoll.Length);
				_output.Flush();
				int size = Math.Min(len, StatusSize);
				int read = 0;
				while (read < size)
				{
					int n = _input.Read(buf, read, size - read);
					if (n <= 0)
					{
						return -1;
					}
					read += n;
				}
				return read;
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				return -1;
			}
		}

		/// <returns>bytes written, -1 on error</returns>
		public int Write(byte[] buf, int offset, int len)
		{
			if (_output == null)
			{
				return -1;
			}
			try
			{
				_output.Write(buf, offset, len);
				_output.Flush();
				return len;
			}
			catch (Exception ex)
			{
				DebugLog.Error(this, ex);
				return -1;
			}
		}
	}
}
