/*
 * Turns a scanned QX10 setup QR string into Wi-Fi settings, builds a printer SSID from a scanned
 * id, and checks a user password. GenerateWifiSettingsFromQRCode splits the scan on '$' into four
 * parts. It then checks the total length, the prefix, the model name and the part lengths, and
 * builds the SSID and password from the model, MAC and password parts. Any failed check is logged
 * and returns null.
 */
using System;
using System.Text.RegularExpressions;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Network;

namespace FENLEDEX.Models.Printer.PrinterSpec.QX10
{
    /// <summary>
    /// QX10QRCodeコードユーティリティ
    /// </summary>
    public static class QX10QRCodeUtil
    {
        /// <summary>
        /// スキャン文字列バイト数[Byte]
        /// </summary>
        private const int QRCodeMaxScanLength = 30;

        /// <summary>
        /// 要素数
        /// </summary>
        private const int QRCodeElementLength = 4;

        /// <summary>
        /// 接頭辞
        /// </summary>
        private const string QRCodePrefix = "SPLQR:";

        /// <summary>
        /// 接頭辞文字列バイト数[Byte]
        /// </summary>
        private const int QRCodePrefixLength = 6;

        private const string QX10ModelName = "QX10";

        /// <summary>
        /// 要素
        /// </summary>
        private enum QRCodeElement
        {
            /// <summary>
            /// These values are indexes into the array that Split returns on '$'.
            /// </summary>
            PrefixAndVersion = 0,
            ModelName = 1,
            MACAddress = 2,
            Password = 3
        }

        /// <summary>
        /// 各MACアドレス文字列バイト数[Byte]
        /// </summary>
        private const int QRCodeMACAddressLength = 6;

        /// <summary>
        /// パスワード文字列バイト数[Byte]
        /// </summary>
        private const int QRCodePasswordLength = 3;

        #region Password

        /// <summary>
        /// PSK(事前共通鍵の文字数)パスワード最大バイト数
        /// </summary>
        public const int PasswordMaxLength = 16;

        /// <summary>
        /// PSK(事前共通鍵の文字数)パスワード最小バイト数
        /// </summary>
        private const int PasswordMinLength = 8;

        #endregion

        #region Generate

        /// <summary>
        /// QXプリンタのWifiSettingsクラスを作成する
        /// </summary>
        /// <returns>QXプリンタのWifiSettingsクラス</returns>
        /// <param name="qrcode">スキャンしたQRコード文字列</param>
        public static WifiSettings GenerateWifiSettingsFromQRCode(string qrcode)
        {
            // The length is taken from the raw scan, so the '$' separators count toward the
            // 30-character limit.
            int scanLength = qrcode.Length;
            char[] splitChar = { '$' };
            // RemoveEmptyEntries drops empty parts, so "a$$b" gives two parts; exactly four
            // non-empty parts are needed.
            string[] qrcodeElements = qrcode.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);

            if (scanLength > QRCodeMaxScanLength || qrcodeElements.Length != QRCodeElementLength)
            {
                DebugLog.Info(null,
                               $"ScanResult Length invalid. " +
                                $"ScanLength = {scanLength} " +
                                $"QRCodeElementLength = {qrcodeElements.Length}");
                return null;
            }

            // The first part must be at least 6 characters long before its first 6 can be compared
            // with the prefix; anything after the prefix is not checked.
            if (qrcodeElements[(int)QRCodeElement.PrefixAndVersion].Length < QRCodePrefixLength)
            {
                DebugLog.Info(null,
                               $"ScanResult Prefix invalid. " +
                                $"PrefixLength = {qrcodeElements[(int)QRCodeElement.PrefixAndVersion].Length}");
                return null;
            }

            // Prefix
            if (qrcodeElements[(int)QRCodeElement.PrefixAndVersion].Substring(0, QRCodePrefixLength) != QRCodePrefix)
            {
                DebugLog.Info(null,
                               $"ScanResult Prefix invalid. " +
                                $"Prefix = {qrcodeElements[(int)QRCodeElement.PrefixAndVersion].Substring(0, QRCodePrefixLength)}");
                return null;
            }

            // ModelName
            if (!qrcodeElements[(int)QRCodeElement.ModelName].StartsWith(QX10ModelName))
            {
                DebugLog.Info(null,
                               $"ScanResult ModelName mismatch.");
                return null;
            }

            // MacAddress、Password
            if (qrcodeElements[(int)QRCodeElement.MACAddress].Length != QRCodeMACAddressLength ||
                qrcodeElements[(int)QRCodeElement.Password].Length != QRCodePasswordLength)
            {
                DebugLog.Info(null,
                               $"ScanResult MAC Address Passsword Length invalid.");
                DebugLog.Info(null,
                               $"MAC Address Length = {qrcodeElements[(int)QRCodeElement.MACAddress].Length} " +
                                $"MAC Address = {qrcodeElements[(int)QRCodeElement.MACAddress]}");
                DebugLog.Info(null,
                               $"Password Length = {qrcodeElements[(int)QRCodeElement.Password].Length}");
                return null;
            }

            // For example, "SPLQR:1$QX10$AAAAAA$BBB" is 23 characters long and gives the SSID
            // "QX10-AAAAAA" and the password "BBBAAAAAA".
            string ssidName = qrcodeElements[(int)QRCodeElement.ModelName] + "-" + qrcodeElements[(int)QRCodeElement.MACAddress];
            // The password is the 3-character password part followed by the 6-character MAC part,
            // so it is always 9 characters long.
            string password = qrcodeElements[(int)QRCodeElement.Password] + qrcodeElements[(int)QRCodeElement.MACAddress];

            return new WifiSettings
            {
                SsidName = ssidName,
                Password = password
            };
        }

        /// <summary>
        /// QX10のプリンタ名称(ssidのHost部分："QX10-00D5FE")を作成する
        /// </summary>
        /// <returns>QX10のプリンタ名称</returns>
        /// <param name="id">バーコードなどで取り込んだMACアドレス</param>
        public static string GenerateSsidFromId(string id)
        {
            // Takes the 6 characters starting at index 3, so id must have at least 9 characters or
            // Substring throws ArgumentOutOfRangeException.
            return QX10ModelName + "-" + id.Substring(3, 6);
        }

        #endregion

        /// <summary>
        /// パスワードをチェックする
        /// </summary>
        /// <param name="password">パスワード</param>
        /// <returns><c>true</c>, 利用可能なパスワード, <c>false</c> 利用不可能なパスワード</returns>
        public static bool CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // 半角英数字以外を検出する
            if (Regex.IsMatch(password, "[^a-zA-Z0-9]"))
            {
                return false;
            }

            // 最小8桁かつ最大16桁
            if (password.Length < PasswordMinLength || password.Length > PasswordMaxLength)
            {
                return false;
            }

            return true;
        }
    }
}
