using System;
using System.IO;
using System.Reflection;
using System.Threading;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
	/// <summary>
	/// CPNP Transfer data Class
	/// </summary>
	public class CPNPTrans : ICPNPTrans
	{
		/********************
		 * Data Declaration
		 ********************/
		private CPNPSock _sock = new CPNPSock();		/* TCP access class */
		/// <summary>
		/// Each UDP call opens and closes its own client, so this instance holds no open socket
		/// between calls.
		/// </summary>
		private CPNPUDP _udp = new CPNPUDP();			/* UDP access class */
		private CPNPMakedata _makedata = new CPNPMakedata();	/* Protocol data create class */
		/// <summary>
		/// Reused for every UDP and TCP reply, so each parsed result reads it before the next call
		/// overwrites it.
		/// </summary>
		private byte[] _rBuf = new byte[4096];		/* CPNP receive buffer */
		/// <summary>
		/// All transfer packets are built here; a packet larger than this makes the data builder
		/// return a negative length and the send is abandoned.
		/// </summary>
		private byte[] _wBuf = new byte[524356];	/* CPNP send buffer */

		private MemoryStream _imageStream;
		private MemoryStream _ocStream;			/* OvercoatResource Steream */
		private bool _isOvercoat;
		private CPNPMakedata.OvercoatTransferTypeCP _ocTransferTypeCP = CPNPMakedata.OvercoatTransferTypeCP.None;

		/// <summary>
		/// Execute [CPNP + R] sequence. Get PrinterInfoLiteData
		/// </summary>
		/// <param name="ipv4">ip address</param>
		/// <returns>DevideId String</returns>
		public string GetDeviceId(string ipv4)
		{
			return _udp.GetDeviceID(ipv4);
		}

		/// <summary>
		/// Get Connectless information.
		/// </summary>
		/// <param name="ipaddr">ip address</param>
		/// <returns>Connectless information</returns>
		public CPNPConnectless GetConnectlessInfo(string ipaddr)
		{
			// A reply shorter than 512 bytes, or a failed read returning -1, is treated as no
			// printer info; the buffer is then passed whole, not trimmed to the read length.
			if (_udp.Read(ipaddr, _rBuf, _rBuf.Length) < CPNPConnectless.Size)
			{
				return null;
			}

			return new CPNPConnectless(_rBuf);
		}

		/// <summary>
		/// Execute [CPNP + R] sequence. Get PrinterInfoLiteData
		/// </summary>
		/// <param name="ipaddr">ip address</param>
		/// <returns>DevideId String</returns>
		public string GetConnectlessDeviceId(string ipaddr)
		{
			return _udp.GetDeviceID(ipaddr);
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
			_sock.Close();
		}

		/// <summary>
		/// Open image file
		/// </summary>
		/// <param name="stream">Image Data stream</param>
		/// <param name="imageWidth">Image width</param>
		/// <param name="imageHeight">Image height</param>
		/// <param name="connectless">Connectless info</param>
		/// <param name="ocResourceName">Ovecoat resource name string</param>
		/// <returns>result</returns>
		public bool OpenImage(Stream stream, int imageWidth, int imageHeight, CPNPConnectless connectless, string ocResourceName)
		{
			if (stream == null)
			{
				return false;
			}

			// Reset first so a failed or missing overcoat load leaves no overcoat flag from a
			// previous job.
			_isOvercoat = false;

			_imageStream = new MemoryStream();
			// The caller's stream may already be read to its end, so it is rewound before copying.
			stream.Position = 0;
			stream.CopyTo(_imageStream);
			int imageLength = (int)_imageStream.Length;

			// image size validity check
			if ((imageWidth > connectless.MaxW) ||
			   (imageHeight > connectless.MaxH) ||
			   (imageWidth < connectless.MinW) ||
			   (imageHeight < connectless.MinH))
			{
				return false;
			}

			// Overcoat file open
			if (!string.IsNullOrEmpty(ocResourceName))
			{
				// The overcoat data comes from an embedded resource; a name that is not embedded
				// fails the whole open.
				using (Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(ocResourceName))
				{
					if (str == null)
					{
						return false;
					}

					_ocStream = new MemoryStream();
					str.CopyTo(_ocStream);
				}

				_isOvercoat = true;
			}

			// Must run after the image copy so the builder gets the full byte length.
			_makedata.Init(imageLength, imageWidth, imageHeight);
			return true;
		}

		/// <summary>
		/// Close image file
		/// </summary>
		public void CloseImage()
		{
			if (_imageStream != null)
			{
				try
				{
					_imageStream.Close();
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);
				}
				finally
				{
					_imageStream = null;
				}
			}

			if (_ocStream != null)
			{
				try
				{
					_ocStream.Dispose();
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);
				}
				finally
				{
					_ocStream = null;
				}
			}
		}

		/// <summary>
		/// Get print request
		/// </summary>
		/// <returns>No problem is connected, problem is null</returns>
		public CPNPConnected GetStatus()
		{
			int readlength = -1;

			// Polls up to 100 times; a negative read waits 10 ms, so an unresponsive socket gives
			// up after about 1 second plus read time.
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

			// Only a final negative read is a failure; a last read of 0 still builds a status from
			// an empty reply.
			if (readlength < 0)
			{
				return null;
			}

			return new CPNPConnected(_rBuf, readlength);
		}

		/// <summary>
		/// Send start print
		/// </summary>
		/// <returns>result</returns>
		public bool SendStartPrint()
		{
			// The start packet states whether overcoat data will follow, so OpenImage must have
			// set the flag before this call.
			byte[] startBuf = _makedata.MakeStartPrint(_isOvercoat);
			int length = _sock.Write(startBuf, 0, startBuf.Length);

			// A partial write counts as failure; the start packet is never resent.
			return startBuf.Length == length;
		}

		/// <summary>
		/// Send end print
		/// </summary>
		/// <returns>result</returns>
		public bool SendEndPrint()
		{
			byte[] endBuf = _makedata.MakeEndPrint();
			int length = _sock.Write(endBuf, 0, endBuf.Length);

			return endBuf.Length == length;
		}

		/// <summary>
		/// Send Transfer image data
		/// </summary>
		/// <param name="connected">Connected data</param>
		/// <returns>result</returns>
		public bool SendTransfer(CPNPConnected connected)
		{
			// The printer's status says which part of the data to send next, so each call sends
			// only one requested chunk.
			long extraReq = connected.ExtraDataRequest;
			long extraReq2 = connected.ExtraDataRequest2;

			int sendLen = 0;
			int sendPtr = 0;
			int toLen;
			bool result = true;

			// Make Data
			lock (this)
			{
				sendLen = _makedata.MakePrintDataTransferQX(_wBuf, _wBuf.Length, extraReq, extraReq2, _imageStream);
			}

			if (sendLen < 0)
			{
				return false;
			}

			// Send Data
			toLen = sendLen;
			// Writes may be partial; loops until the whole packet is sent or a write returns
			// negative. A write of 0 just retries.
			while (true)
			{
				// The lock is taken per write so other callers locking this object can run between
				// chunks.
				lock (this)
				{
					// 切断されたかどうかはまだチェックされない
					sendLen = _sock.Write(_wBuf, sendPtr, toLen - sendPtr);
					if (sendLen > 0)
					{
						sendPtr += sendLen;
					}

					if (sendLen < 0)
					{
						result = false;
						break;
					}

					if (sendPtr >= toLen)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Send image userarea data.
		/// </summary>
		/// <param name="connected">Connected data</param>
		/// <returns>result</returns>
		public bool SendTransferOcData(CPNPConnected connected)
		{
			long extraReq = connected.ExtraDataRequest;
			long extraReq2 = connected.ExtraDataRequest2;

			int sendLen = 0;
			int sendPtr = 0;
			int toLen;
			bool result = true;

			// Make Data
			lock (this)
			{
				// Uses the overcoat stream loaded in OpenImage; reached only for overcoat jobs.
				sendLen = _makedata.MakeOcDataTransferQX(_wBuf, _wBuf.Length, extraReq, extraReq2, _ocStream);
			}

			if (sendLen < 0)
			{
				return false;
			}

			// Send Data
			toLen = sendLen;
			while (true)
			{
				lock (this)
				{
					// 切断されたかどうかはまだチェックされない
					sendLen = _sock.Write(_wBuf, sendPtr, toLen - sendPtr);
					if (sendLen > 0)
					{
						sendPtr += sendLen;
					}

					if (sendLen < 0)
					{
						result = false;
						break;
					}

					if (sendPtr >= toLen)
					{
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Send resume data
		/// </summary>
		/// <returns>result</returns>
		public bool SendResumePrint()
		{
			byte[] resumeBuf = _makedata.MakeResumePrint();
			int length = _sock.Write(resumeBuf, 0, resumeBuf.Length);

			return resumeBuf.Length == length;
		}
		/// <summary>
		/// Open image file (QX)
		/// </summary>
		public bool OpenImageQX(Stream stream, int imageWidth, int imageHeight, CPNPConnectless connectless, string ocResourceName)
		{
			return OpenImage(stream, imageWidth, imageHeight, connectless, ocResourceName);
		}

		/// <summary>
		/// Open image file (CP); the overcoat pattern follows the print size.
		/// </summary>
		public bool OpenImageCP(Stream stream, int imageWidth, int imageHeight, CPNPConnectless connectless, string ocResourceName, CPNPMakedata.PrintSize printSize)
		{
			if (!OpenImage(stream, imageWidth, imageHeight, connectless, ocResourceName))
			{
				return false;
			}

			_ocTransferTypeCP = CPNPMakedata.OvercoatTransferTypeCP.None;
			if (_isOvercoat)
			{
				switch (printSize)
				{
					case CPNPMakedata.PrintSize.CardSizeCP:
						_ocTransferTypeCP = CPNPMakedata.OvercoatTransferTypeCP.CP2ndGWhole1bitPatternCardSize;
						break;
					case CPNPMakedata.PrintSize.LSizeCP:
						_ocTransferTypeCP = CPNPMakedata.OvercoatTransferTypeCP.CP2ndGWhole1bitPatternLSize;
						break;
					case CPNPMakedata.PrintSize.PostSizeCP:
						_ocTransferTypeCP = CPNPMakedata.OvercoatTransferTypeCP.CP2ndGWhole1bitPatternPostCardSize;
						break;
				}
			}
			return true;
		}

		public bool SendTransferQX(CPNPConnected connected)
		{
			return SendTransfer(connected);
		}

		public bool SendTransferOcDataQX(CPNPConnected connected)
		{
			return SendTransferOcData(connected);
		}

		/// <summary>
		/// Send Transfer image data (CP)
		/// </summary>
		public bool SendTransferCP(CPNPConnected connected)
		{
			int sendLen;
			lock (this)
			{
				sendLen = _makedata.MakePrintDataTransferCP(_wBuf, _wBuf.Length, connected.ExtraDataRequest, connected.ExtraDataRequest2, _imageStream, _ocTransferTypeCP);
			}
			return SendBuffer(sendLen);
		}

		/// <summary>
		/// Send overcoat data (CP)
		/// </summary>
		public bool SendTransferOcDataCP(CPNPConnected connected)
		{
			int sendLen;
			lock (this)
			{
				sendLen = _makedata.MakeOcDataTransferCP(_wBuf, _wBuf.Length, _ocTransferTypeCP, connected.ExtraDataRequest, connected.ExtraDataRequest2, _ocStream);
			}
			return SendBuffer(sendLen);
		}

		public bool SendStartSpool(System.Collections.Generic.List<CPNPMakedata.SPOOLPRINTPAGEDATA> pageDatas)
		{
			byte[] buf = _makedata.MakeStartSpool(pageDatas);
			return buf.Length == _sock.Write(buf, 0, buf.Length);
		}

		public bool SendExecuteSpoolPrint()
		{
			byte[] buf = _makedata.MakeExecuteSpoolPrint();
			return buf.Length == _sock.Write(buf, 0, buf.Length);
		}

		public bool SendCancelPrint()
		{
			byte[] buf = _makedata.MakeCancelPrint();
			return buf.Length == _sock.Write(buf, 0, buf.Length);
		}

		/// <summary>
		/// Writes the first sendLen bytes of the send buffer; a negative length is a failed build.
		/// </summary>
		private bool SendBuffer(int sendLen)
		{
			if (sendLen < 0)
			{
				return false;
			}

			int sendPtr = 0;
			while (sendPtr < sendLen)
			{
				lock (this)
				{
					int written = _sock.Write(_wBuf, sendPtr, sendLen - sendPtr);
					if (written < 0)
					{
						return false;
					}
					sendPtr += written;
				}
			}
			return true;
		}
	}
}
