/*
 * Runs two UDP request–reply exchanges with a printer address: one returns a device ID string, the
 * other copies a response payload into a caller buffer. Each call copies a request template into
 * the shared _sendBuf and stamps a new packet id into bytes 8–9. It then gets a fresh IUdpClientEx
 * from DependencyService, sends once and reads replies. The client is closed in finally.
 * Exceptions are logged, and failures come back as null or -1.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer.PrinterProtocol.Socket;

namespace FENLEDEX.Models.Printer.PrinterProtocol.CPNP
{
	/// <summary>
	/// CPNP UDP Data Class
	/// </summary>
	public class CPNPUDP
	{
		/********************
		 * Code Declaration
		 ********************/
		private const int TimeoutUdp = 1000; // [mSec]
		private const int DefaultMaxDataWriteSize = 33792;

		/********************
		 * Data Declaration
		 ********************/
		private byte[] _sendBuf = new byte[33856];
		/// <summary>
		/// Shared by both exchanges. GetPacketId increments before returning, so the first id sent
		/// is 2.
		/// </summary>
		private uint _privatePacketid = 1;

		/**
		 * Packet-ID 取得処理
		 */
		private uint GetPacketId()
		{
			_privatePacketid++;
			// Keeps ids in 1..0xFFFF, because only two bytes are written. For example, 0xFFFF
			// increments to 0x10000, which resets to 1, so 0 is never sent.
			if ((1 > _privatePacketid) || (0xFFFF < _privatePacketid))
			{
				_privatePacketid = 1;
			}
			return _privatePacketid;
		}

		/// <summary>
		/// Execute [CPNP + R] sequence. Get PrinterInfoLiteData
		/// </summary>
		/// <param name="ipv4">ip address</param>
		/// <returns>DevideId String</returns>
		public string GetDeviceID(string ipv4)
		{
			if (ipv4 == null)
			{
				return null;
			}

			// --- CPNP+R コマンド作成 ---
			Array.Copy(CPNPDefines.PacketDeviceId, 0, _sendBuf, 0, CPNPDefines.PacketDeviceId.Length);

			// packetid
			uint packetid = GetPacketId();
			// Big-endian: id 0x1234 puts 0x12 in byte 8 and 0x34 in byte 9.
			_sendBuf[8] = (byte)((packetid & 0xFF00) >> 8);
			_sendBuf[9] = (byte)(packetid & 0x00FF);

			// --- CPNP+R 送受信 ---
			String devideid = null;
			IUdpClientEx current = null;
			try
			{
				current = DependencyService.Get<IUdpClientEx>(DependencyFetchTarget.NewInstance);

				// Broadcast送信
				// socket open
				current.Open(TimeoutUdp, TimeoutUdp);
				// windowsの場合は受信子バッファだけが初期化されないためソケットをopenごとに作る
				current.Send(_sendBuf, CPNPDefines.PacketDeviceId.Length, ipv4, 8609);
				// Wait
				Thread.Sleep(10);

				// Receive check loop
				int receivecount = 0;
				// Only exceptions count as retries, up to 5. A reply that fails the header match
				// or the size check ends the loop at once, and null is returned.
				while (receivecount < 5)
				{
					try
					{
						byte[] rBuf = current.Receive();

						// --- CPNP+R Response 解析 ---
						byte[] cbuf = Util.Extract(CPNPDefines.PacketDeviceIdCheck, rBuf, CPNPDefines.PacketDeviceIdCheck.Length);
						if (cbuf == null)
						{
							break;
						}

						// パケットサイズチェック
						int packetsize = (Util.ByteToU(cbuf[12]) * 0x1000000) + (Util.ByteToU(cbuf[13]) * 0x10000) +
											  (Util.ByteToU(cbuf[14]) * 0x100) + Util.ByteToU(cbuf[15]);
						// Size is big-endian from bytes 12–15; for example, 00 00 00 20 gives 32.
						// A size over 1024, or one that does not fit the packet, is rejected.
						if ((packetsize > cbuf.Length - 1) || (packetsize > 1024))
						{
							break;
						}

						// --- DeviceID 取得 ---
						byte[] strBuff = new byte[packetsize - 2]; // Subtract NULL character
						// The ID text starts at offset 18 and is packetsize minus 2 bytes long. A
						// size below 2 makes the array length negative, which throws and counts as
						// a retry.
						Array.Copy(cbuf, 18, strBuff, 0, packetsize - 2);

						devideid = Encoding.ASCII.GetString(strBuff);
						break;
					}
					catch (Exception e)
					{
						DebugLog.Error(this, e);
						receivecount++;
					}
				}
			}
			catch (Exception e)
			{
				DebugLog.Error(this, e);
			}
			finally
			{
				if (current != null)
				{
					// socket close
					current.Close();
				}
			}
			return devideid;
		}

		/// <summary>
		/// Execute [CPNP + r] sequence
		/// </summary>
		/// <param name="ipv4">ip address</param>
		/// <param name="databuf">Receive data</param>
		/// <param name="datalen">databuf length</param>
		/// <returns>received length</returns>
		public int Read(string ipv4, byte[] databuf, int datalen)
		{
			if (ipv4 == null || databuf == null || datalen < 1)
			{
				return -1;
			}

			// Buffers shorter than 512 bytes are refused before anything is sent.
			if (datalen < 512)
			{
				return -1;
			}

			// --- CPNP+r コマンド作成 ---
			Array.Copy(CPNPDefines.PacketRead, 0, _sendBuf, 0, CPNPDefines.PacketRead.Length);

			// packetid
			uint packetid = GetPacketId();
			_sendBuf[8] = (byte)((packetid & 0xFF00) >> 8);
			_sendBuf[9] = (byte)(packetid & 0x00FF);

			// --- CPNP+r 送受信 ---
			int readlen = -1;
			IUdpClientEx current = null;
			try
			{
				current = DependencyService.Get<IUdpClientEx>(DependencyFetchTarget.NewInstance);

				// Broadcast送信
				// socket open
				current.Open(TimeoutUdp, TimeoutUdp);
				// windowsの場合は受信子バッファだけが初期化されないためソケットをopenごとに作る
				current.Send(_sendBuf, CPNPDefines.PacketRead.Length, ipv4, 8609);
				// Wait
				Thread.Sleep(10);

				// Receive check loop
				int receivecount = 0;
				while (receivecount < 5)
				{
					try
					{
						byte[] rBuf = current.Receive();


						// --- CPNP+r Response 解析 ---
						byte[] cbuf = Util.Extract(CPNPDefines.PacketReadCheck, rBuf, CPNPDefines.PacketReadCheck.Length);
						if (cbuf == null)
						{
							break;
						}

						// パケットサイズチェック
						int packetsize = (Util.ByteToU(cbuf[12]) * 0x1000000) + (Util.ByteToU(cbuf[13]) * 0x10000) +
											  (Util.ByteToU(cbuf[14]) * 0x100) + Util.ByteToU(cbuf[15]);
						// The payload must fit both the received packet and the caller's buffer,
						// or nothing is copied and -1 is returned.
						if ((packetsize > cbuf.Length) || (packetsize > datalen))
						{
							break;
						}

						// --- データ返却 ---
						Array.Copy(cbuf, 16, databuf, 0, packetsize);
						// The payload is copied from offset 16, and its length becomes the return
						// value.
						readlen = packetsize;
						break;
					}
					catch (Exception e)
					{
						DebugLog.Error(this, e);
						receivecount++;
					}
				}
			}
			catch (Exception e)
			{
				DebugLog.Error(this, e);
			}
			finally
			{
				if (current != null)
				{
					// socket close
					current.Close();
				}
			}

			return readlen;
		}
	}
}
