/*
 * Static helpers that turn raw byte fields from printer replies into text (IP address, MAC
 * address, version strings), pack and unpack little-endian integers, and read values from a device
 * ID string made of "key:value" entries separated by semicolons. Two small stateful helpers
 * support polling loops: PrinterUtilTimeout reports when a fixed span has passed since it was
 * created, and PollingTime returns a growing wait interval on each call until Reset.
 */
using Newtonsoft.Json.Converters;
using FENLEDEX.Constants;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using System;
using System.Linq;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンタ共通のUtilクラス（Unit から名前変更）
    /// </summary>
    public static class PrinterUtil
    {
        public static string GetIpAddress(byte[] ipAddress)
        {
            int[] intAry = new int[4];
            for(int cnt = 0;cnt < ipAddress.Length; cnt++) {
                intAry[cnt] = (int)ipAddress[cnt];
            }
            return String.Join(".", intAry);
        }

        /// <summary>
        /// BitConverter.ToString produces upper-case hex pairs joined by '-', and these are turned
        /// into ':', so {0x00,0x1A,0xFF} gives "00:1A:FF"; an empty array gives null.
        /// </summary>
        public static String GetMacAddress(byte[] macAddress)
        {
            String result = null;
            if(macAddress.Length != 0) {
                result = BitConverter.ToString(macAddress);
                result = result.Replace("-", ":");
            }

            return result;
        }

        /// <summary>
        /// Each byte becomes the char with that code and the chars are joined by dots, so bytes
        /// 0x31,0x32,0x30 give "1.2.0".
        /// </summary>
        public static String GetExtFirmVersion(byte[] extFirmVersion)
        {
            int length = extFirmVersion.Length;

            char[] charArray = new char[length];
            for(int cnt = 0; cnt < length; cnt++) {
                charArray[cnt] = (char)extFirmVersion[cnt];
            }
            return String.Join(".", charArray);
        }

        public static String GetIntFirmVersion(byte[] intFirmVersion)
        {
            // バージョンのデータが不正な場合何もしない
            String result = null;
            // Only an array of exactly four bytes is accepted; every other length returns null.
            if(intFirmVersion.Length < 4 || intFirmVersion.Length > 4) {
                return result;
            }

            // The two 16-bit halves are read in the platform's byte order; on a little-endian
            // device {0x01,0x00,0x02,0x00} gives "1.2".
            UInt16 high = BitConverter.ToUInt16(intFirmVersion, 0);
            UInt16 low = BitConverter.ToUInt16(intFirmVersion, 2);

            // 共通処理の読みやすさ優先の為、ベタで記述
            result = result + high.ToString() + "." + low.ToString();

            return result;
        }

        /// <summary>
        /// Compares the first infoLength bytes of receiveBuffer with info, returns null at the
        /// first difference and otherwise returns the same receiveBuffer array; an infoLength of 0
        /// always returns the buffer.
        /// </summary>
        public static byte[] Extract(byte[] info, byte[] receiveBuffer, int infoLength)
        {
            for(var i = 0; i < infoLength; i++) {
                if(receiveBuffer[i] != info[i]) {
                    return null;
                }
            }
            return receiveBuffer;
        }

        public static int ByteToU(byte byteToConvert)
        {
            // Converting to a decimal string and parsing it back gives the byte's own value, from
            // 0 to 255.
            return int.Parse(Convert.ToString(byteToConvert));
        }

        public static int BytesToU(byte[] bytesToConvert, byte position, int length)
        {
            int result = 0;
            for(int cnt = 0; cnt < length; cnt++) {
                // The bytes are little-endian, with the byte at position as the lowest:
                // {0x34,0x12} at position 0 with length 2 gives 0x1234, which is 4660.
                result += bytesToConvert[position + cnt] << cnt * 8;
            }
            return result;
        }

        public static long BytesToUl(byte[] bytesToConvert, byte position, int length)
        {
            long result = 0;
            for(int cnt = 0; cnt < length; cnt++) {
                // The cast to long before shifting lets bytes at shifts of 32 bits or more reach
                // the upper half of the result.
                result += (long)bytesToConvert[position + cnt] << cnt * 8;
            }
            return result;
        }

        public static void LongToBytes(byte[] buf, int offset, int size, long data)
        {
            for(int cnt = 0; cnt < size; cnt++) {
                // This is the inverse of BytesToUl: data 0x1234 with size 2 writes 0x34 then 0x12
                // from offset, and bytes above size are dropped.
                buf[cnt + offset] = (byte)((data >> cnt * 8) & 0xff);
            }
        }

        /// <summary>
        /// プリンタ内部ID(Bonjour ラベル)から key の値を取り出します。
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetDeviceIdValue(string deviceId, string key)
        {
            string result = "";
            string[] ValueMapList = deviceId.Split(';');
            foreach(string item in ValueMapList) {
                // Contains matches the key anywhere in the entry, value text included. Entries
                // with other than exactly one ':' are skipped, and the first entry that qualifies
                // wins: "MFG:A;MDL:B-1;" with key "MDL" gives "B-1".
                if(item != "" && item.Contains(key) == true) {
                    string[] mapData = item.Split(':');
                    if(mapData.Length == 2) {
                        result = mapData[1];
                        break;
                    }
                }
            }
            // プリンタのエラー時などに値が存在しない場合、空文字列で返却する
            return result;
        }

        /// <summary>
        /// プリンタ内部ID(Bonjour ラベル)の key のセットが value と一致するかチェック
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsMatchDeviceId(string deviceId, string key, string value)
        {
            string result = "";
            string[] ValueMapList = deviceId.Split(';');
            foreach(string item in ValueMapList) {
                if(item != "" && item.Contains(key) == true) {
                    string[] mapData = item.Split(':');
                    if(mapData.Length == 2) {
                        result = mapData[1];
                        break;
                    }
                }
            }

            // The lookup is the same as in GetDeviceIdValue, so a missing key leaves the result
            // empty and it matches only an empty value.
            if(result == value) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    ///  タイムアウト時間取得クラス
    /// </summary>
    public class PrinterUtilTimeout
    {
        private DateTime _createTime;
        private int _timeoutSpan;

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// <param name="timeoutSpan">タイムアウト判定のない状態での最大時間[ms]</param>
        public PrinterUtilTimeout(int timeoutSpan = 4000)
        {
            // The start time is captured once, so IsOver always measures from construction and
            // cannot be restarted.
            _createTime = DateTime.Now;
            _timeoutSpan = timeoutSpan;
        }

        /// <summary>
        ///  タイムアウト経過判定
        /// </summary>
        public bool IsOver {
            get {
                double workTimeSpan = (DateTime.Now - _createTime).TotalMilliseconds;
                // The comparison is strict, so with the default span IsOver is still false at
                // exactly 4000 ms.
                return (workTimeSpan > _timeoutSpan) ? true : false;
            }
        }
    }

    /// <summary>
    ///  ステータス取得ポーリング時間取得クラス
    /// </summary>
    public class PollingTime
    {
        private int _counter;

        /// <summary>
        ///  ポーリング時間取得
        /// </summary>
        /// <returns></returns>
        public int GetMilliseconds()
        {
            int result;
            // The first ten calls return 10 ms. The calls after that return 20, 40, 80, 160, 320
            // and 640, and then 1000 once 10 << (_counter − 9) reaches 1280.
            if(_counter < 10) { // ミリ秒の呼出し回数
                result = 10;
                _counter++;

            }
            else if((10 << (_counter - 9)) < 1000) {
                result = 10 << (_counter - 9);
                _counter++;
            }
            else {
                // The counter stops increasing here, so every later call returns 1000 until Reset.
                result = 1000;// 最大ポーリング時間
            }

            return result;
        }

        /// <summary>
        ///  カウンタリセット
        /// </summary>
        public void Reset()
        {
            // After a reset the next calls start again with the ten 10 ms intervals.
            _counter = 0;
        }
    }
}
