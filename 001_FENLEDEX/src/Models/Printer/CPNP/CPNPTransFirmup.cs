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
    public class CPNPTransFirmup
    {
        /********************
		 * Data Declaration
		 ********************/
        private CPNPSock _sock = new CPNPSock();		/* TCP access class */
        private CPNPUDP _udp = new CPNPUDP();			/* UDP access class */
        /// <summary>
        /// Created only by OpenFirmFile, which must succeed before any send method is called.
        /// </summary>
        private CPNPMakedataFirmup _makedata;	        /* Protocol data create class */
        private byte[] _rBuf = new byte[4096];		/* CPNP receive buffer */
        private byte[] _wBuf = new byte[524356];	/* CPNP send buffer */
        private Stream _fileStream;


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
            _sock.Close();
        }

		/// <summary>
		/// Open firmup file.
		/// </summary>
		/// <param name="resourceId">Firmup file Resource ID</param>
		/// <returns>result</returns>
		public bool OpenFirmFile(string resourceId)
        {
            byte[] crc = new byte[4];
            byte[] size = new byte[4];

            if (string.IsNullOrEmpty(resourceId))
            {
                return false;
            }

            using (Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceId))
            {
                if (str == null)
                {
                    return false;
                }
                _fileStream = new MemoryStream();
                str.CopyTo(_fileStream);
                // The trailer fields are read 12 bytes from the end: 4 bytes here, then the next
                // 4. For a 1000-byte file they are bytes 988-991 and 992-995.
                _fileStream.Seek(_fileStream.Length - 12, SeekOrigin.Begin);
                _fileStream.Read(crc, 0, 4);
                _fileStream.Read(size, 0, 4);
            }

            // The full file length, trailer included, is what the builder is given.
            _makedata = new CPNPMakedataFirmup((int)_fileStream.Length, crc, size);

            return true;
        }

		/// <summary>
		/// Open firmup file from a downloaded file.
		/// </summary>
		/// <param name="filePath">Firmup file path</param>
		/// <returns>result</returns>
		public bool OpenFirmFileFromFilePath(string filePath)
		{
			byte[] crc = new byte[4];
			byte[] size = new byte[4];

			if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
			{
				return false;
			}

			_fileStream = new MemoryStream(File.ReadAllBytes(filePath));
			// Same trailer fields as OpenFirmFile: 12 and 8 bytes from the end.
			_fileStream.Seek(_fileStream.Length - 12, SeekOrigin.Begin);
			_fileStream.Read(crc, 0, 4);
			_fileStream.Read(size, 0, 4);

			_makedata = new CPNPMakedataFirmup((int)_fileStream.Length, crc, size);

			return true;
		}

		/// <summary>
		/// Send Transfer firmware data and report the part of the file sent so far (0 to 1).
		/// </summary>
		public bool SendTransfer(CPNPConnected connected, Action<double> progressCallback)
		{
			bool result = SendTransfer(connected);
			if (result && _fileStream != null && _fileStream.Length > 0)
			{
				progressCallback?.Invoke(Math.Min(1.0, (double)(connected.ExtraDataRequest + connected.ExtraDataRequest2) / _fileStream.Length));
			}
			return result;
		}

		/// <summary>
		/// Close firmup file.
		/// </summary>
		public void CloseFirmFile()
		{
			if (_fileStream != null)
			{
				try
				{
					_fileStream.Dispose();
				}
				catch (Exception e)
				{
					DebugLog.Error(this, e);
				}
				finally
				{
					_fileStream = null;
				}
			}
		}

		/// <summary>
		/// Get Status.
		/// </summary>
		/// <returns>No problem is connected, problem is null</returns>
		public CPNPConnected GetStatus()
        {
            int readlength = -1;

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

		/// <summary>
		/// Send start firmup.
		/// </summary>
		/// <returns>result</returns>
		public bool SendStartFirmup()
		{
			byte[] startBuf = _makedata.MakeStartFirmup();
			int length = _sock.Write(startBuf, 0, startBuf.Length);

			return startBuf.Length == length;
		}
        
		/// <summary>
		/// Send Transfer firmware data
		/// </summary>
		/// <param name="connected">Connected data</param>
		/// <returns>result</returns>
		public bool SendTransfer(CPNPConnected connected)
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
                // The builder seeks the firmware stream to the offset the printer asked for, so
                // where the trailer read left it does not matter.
                sendLen = _makedata.MakeTransferFirmData(_wBuf, _wBuf.Length, extraReq, extraReq2, _fileStream);
            }

            if (sendLen < 0)
            {
                return false;
            }

            // Send Data
            toLen = sendLen;
            // Loops on partial writes until the requested chunk is sent; a negative write ends the
            // transfer as failed.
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
		/// Send execute firmup.
		/// </summary>
		/// <returns>result</returns>
		public bool SendExecuteFirmup()
		{
			// Sent only after all requested data; the printer begins the update on this command.
			byte[] startBuf = _makedata.MakeExecuteFirmup();
			int length = _sock.Write(startBuf, 0, startBuf.Length);

			return startBuf.Length == length;
		}
	}
}
