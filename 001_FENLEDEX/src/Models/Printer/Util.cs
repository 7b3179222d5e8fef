/*
 * Conversion helpers for the printer protocol code. They read and write little-endian integers in
 * byte arrays, format IP, MAC and firmware bytes, match received packet headers, and look up
 * key:value entries in a device ID string. UtilTimeout measures the time elapsed since its
 * construction, for a deadline check.
 */
using System;

namespace FENLEDEX.Models.Printer
{
    public static class Util
    {
        public static string GetIpAddress(byte[] ipAddress)
        {
            int[] ipInt = new int[4];
            for (int i = 0; i < ipAddress.Length; i++)
            {
                ipInt[i] = ipAddress[i];
            }

            return String.Join(".", ipInt);
        }

        /// <summary>
        /// BitConverter gives uppercase hex pairs joined by '-', and these are changed to ':',
        /// giving for example "00:1A:2B:3C:4D:5E". An empty array yields null.
        /// </summary>
        public static string GetMacAddress(byte[] macAddress)
        {
            string result = null;
            if (macAddress.Length != 0)
            {
                result = BitConverter.ToString(macAddress);
                result = result.Replace("-", ":");
            }
            return result;
        }

        /// <summary>
        /// Each byte is taken as one character and the characters are joined with dots, so bytes
        /// 0x31, 0x30, 0x32 ("102") give "1.0.2".
        /// </summary>
        public static string GetExtFirmVersion(byte[] extFirmVersion)
        {
            int byteLen = extFirmVersion.Length;
            char[] extFirstTmp = new Char[byteLen];
            for (int i = 0; i < byteLen; i++)
            {
                extFirstTmp[i] = (char)extFirmVersion[i];
            }

            return String.Join(".", extFirstTmp);
        }


        public static string GetIntFirmVersion(byte[] intFirmVersion)
        {
            string firmRevMsg = null;
            // Exactly four bytes are required; any other length returns null.
            if (intFirmVersion.Length < 4 || intFirmVersion.Length > 4)
            {
                return firmRevMsg;
            }

            // Two 16-bit values are read in the platform's byte order; on little-endian hardware,
            // bytes 01 00 02 00 give "1.2".
            ushort firmwareMain = BitConverter.ToUInt16(intFirmVersion, 0);
            ushort firmwareSub = BitConverter.ToUInt16(intFirmVersion, 2);

            firmRevMsg += firmwareMain.ToString() + "." + firmwareSub.ToString();

            return firmRevMsg;
        }

        /// <summary>
        /// Returns the same receiveBuffer, not a copy, when its first infoLength bytes equal info,
        /// and null at the first mismatch. Both arrays must hold at least infoLength bytes.
        /// </summary>
        public static byte[] Extract(byte[] info, byte[] receiveBuffer, int infoLength)
        {
            for (int i = 0; i < infoLength; i++)
            {
                if (receiveBuffer[i] != info[i])
                {
                    return null;
                }
            }
            return receiveBuffer;
        }

        public static int ByteToU(byte byteToConvert)
        {
            int retValue;
            // Round-trips the byte through its decimal text, so the result is simply the byte's
            // value, 0–255.
            retValue = int.Parse(Convert.ToString(byteToConvert));

            return retValue;
        }

        /// <summary>
        /// Convert bytes-> int value.
        /// </summary>
        /// <param name="bytesToConvert">Input byte data.</param>
        /// <param name="position">byte data start position.</param>
        /// <param name="length">convert length.</param>
        /// <returns>int value.</returns>
        public static int BytesToU(byte[] bytesToConvert, byte position, int length)
        {
            // position is a byte, so only offsets 0–255 can be addressed.
            int retValue = 0;
            for (int i = 0; i < length; i++)
            {
                // Little-endian: byte i is shifted by 8×i bits, so bytes 34 12 read with length 2
                // give 0x1234.
                retValue += bytesToConvert[position + i] << i * 8;
            }
            return retValue;
        }

        /// <summary>
        ///Convert bytes->long value
        /// </summary>
        /// <param name="bytesToConvert">Input byte data.</param>
        /// <param name="position">byte data start position.</param>
        /// <param name="length">convert length.</param>
        /// <returns>long type value.</returns>
        public static long BytesToUl(byte[] bytesToConvert, byte position, int length)
        {
            long retValue = 0;
            for (int i = 0; i < length; i++)
            {
                // The shift is done in long, so a fourth byte of 0x80 or more stays positive
                // and up to eight bytes are placed little-endian.
                retValue += (long)bytesToConvert[position + i] << i * 8;
            }
            return retValue;
        }

        /// <summary>
        /// long型のデータをbyte配列に変換する。
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="data"></param>
        public static void LongToBytes(byte[] buf, int offset, int size, long data)
        {
            int i;
            for (i = 0; i < size; i++)
            {
                // Writes little-endian, the inverse of BytesToUl: 0x00020000 with size 4 stores 00
                // 00 02 00 starting at offset.
                buf[i + offset] = (byte)((data >> (i * 8)) & 0xFF);
            }
        }

        public static string ParseDeviceId(string deviceId, string deviceIdType)
        {
            string value = "";

            // Entries are split on ';', and the first non-empty entry that contains the key text
            // anywhere and has exactly one ':' wins. For example, "MFG:X;MDL:Y;" with "MDL"
            // returns "Y".
            string[] deviceIds = deviceId.Split(';');

            foreach (string str in deviceIds)
            {
                if (str != "")
                {
                    if (str.Contains(deviceIdType))
                    {
                        string[] tmps = str.Split(':');
                        if (tmps.Length == 2)
                        {
                            value = tmps[1];
                            return value;
                        }
                    }
                }
            }

            // When no entry matches, the result is an empty string, never null.
            return value;
        }

        public static bool ParseDeviceId(string deviceId, string deviceIdType, string typeOutput)
        {
            string value = "";

            string[] deviceIds = deviceId.Split(';');

            foreach (string str in deviceIds)
            {
                if (str != "")
                {
                    if (str.Contains(deviceIdType))
                    {
                        string[] tmps = str.Split(':');
                        if (tmps.Length == 2)
                        {
                            value = tmps[1];
                            break;
                        }
                    }
                }
            }

            // The found value is compared exactly and case-sensitively; a missing entry compares
            // "" against typeOutput.
            if (value == typeOutput)
            {
                return true;
            }

            return false;
        }

    }

    public class UtilTimeout
    {
        DateTime _createTime = new DateTime();
        int _timeoutSpan;

        public UtilTimeout(int timeoutSpan = 4000)
        {
            // The clock starts at construction, so the instance should be created just before the
            // wait it bounds.
            _createTime = DateTime.Now;
            _timeoutSpan = timeoutSpan;
        }

        public bool IsOver
        {
            get
            {
                var time = DateTime.Now - _createTime;
                // The comparison is strictly greater, so exactly timeoutSpan ms elapsed still
                // reports false; the default span is 4000 ms. DateTime.Now is wall-clock time, so
                // a change to the system clock shifts the result.
                return time.TotalMilliseconds > _timeoutSpan;
            }
        }
    }
}
