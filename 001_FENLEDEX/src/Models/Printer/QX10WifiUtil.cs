/*
 * Turns a scanned QR string into Wi-Fi credentials and validates passphrase and password text.
 * GenerateWifiSettingsFromQRCode splits the code on '$' into exactly four parts (prefix, model
 * name, MAC and password). It builds the SSID as model-MAC and the password as the password part
 * followed by the MAC. The passphrase helpers work on a nine-character layout given by
 * PassphraseIndex: one check character, two random characters and six MAC characters.
 * CheckPassphraseFormat verifies the check character against a sum of positions in UsableCharas.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FENLEDEX.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Network;

namespace FENLEDEX.Models.Printer
{
    public static class QX10WifiUtil
    {
        public static WifiSettings GenerateWifiSettingsFromQRCode(string qrcode)
        {
            //図 3.6.11.5-1 QR コードに含まれる情報の詳細
            Int32 ScanLength = qrcode.Length;
            // Empty entries are dropped, so "$$" does not create a blank part and the count check
            // sees only non-empty parts.
            var delimitter = "$".ToCharArray();

            string[] qrcodeInformation = qrcode.Split(delimitter, StringSplitOptions.RemoveEmptyEntries);

            //Check scan QRCoed result legnth
            if (ScanLength > QRCodeMaxScanLength || qrcodeInformation.Length != QRCodeElementLength)
            {
                DebugLog.Info(null, string.Format("ScanResult Length invalid. " +
                         "ScanLength = {0} QRCodeElementLength = {1}", ScanLength, qrcodeInformation.Length));
                return null;
            }

            //Check scan QRCoed result prefix
            if (qrcodeInformation[(int)QRCodeElement.Prefix].Length < QRCodePrefixLength)
            {
                DebugLog.Info(null, string.Format("ScanResult Prefix invalid. " +
                        "PrefixLength = {0}", qrcodeInformation[(int)QRCodeElement.Prefix].Length));
                return null;
            }
            // Only the first six characters must equal QRCodePrefix, and anything after them in
            // the prefix part is ignored; the check above guarantees Substring has six characters
            // to read.
            if (qrcodeInformation[(int)QRCodeElement.Prefix].Substring(0, QRCodePrefixLength) != QRCodePrefix)
            {
                DebugLog.Info(null, string.Format("ScanResult Prefix invalid. " +
                        "Prefix = {0}", qrcodeInformation[(int)QRCodeElement.Prefix].Substring(0, QRCodePrefixLength)));
                return null;
            }

            //Check scan QRCoed result mac address length and password length
            if (qrcodeInformation[(int)QRCodeElement.MACAddress].Length != QRCodeMACAddressLength || qrcodeInformation[(int)QRCodeElement.Password].Length != QRCodePasswordLength)
            {
                DebugLog.Info(null, string.Format("ScanResult MAC Address Passsword Length invalid."));
                DebugLog.Info(null, string.Format("MAC Address Length = {0} MAC Address = {1}",
                    qrcodeInformation[(int)QRCodeElement.MACAddress].Length, qrcodeInformation[(int)QRCodeElement.MACAddress]));

                DebugLog.Info(null, string.Format("Password Length = {0}",
                    qrcodeInformation[(int)QRCodeElement.Password].Length));
                return null;
            }

            // Worked example: "SPLQR:$QX10$A1B2C3$abc" gives the SSID "QX10-A1B2C3" and the
            // password "abcA1B2C3".
            string ssid = qrcodeInformation[(int)QRCodeElement.ModelName] + "-" + qrcodeInformation[(int)QRCodeElement.MACAddress];
            string password = qrcodeInformation[(int)QRCodeElement.Password] + qrcodeInformation[(int)QRCodeElement.MACAddress];

            WifiSettings wifiSettings = new WifiSettings
            {
                SsidName = ssid,
                Password = password,
            };

            return wifiSettings;
        }

        public static string GenerateSsidFromPassphrase(string passphrase)
        {
            // Uses characters 3–8, the six MAC positions, so "312A1B2C3" gives "QX10-A1B2C3". A
            // string shorter than nine characters makes Substring throw.
            return QX10ModelName + "-" + passphrase.Substring((int)PassphraseIndex.Mac0, 6);
        }


        public static bool CheckPassphrase(string passphrase)
        {
            if (string.IsNullOrEmpty(passphrase))
            {
                return false;
            }

            // Any character outside uppercase A–Z and 0–9, including a lowercase letter, rejects
            // the passphrase.
            if (Regex.IsMatch(passphrase, "[^A-Z0-9]"))
            {
                return false;
            }

            if (passphrase.Length != 9)
            {
                return false;
            }

            return true;
        }

        public static bool CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // Unlike CheckPassphrase, this allows letters of either case.
            if (Regex.IsMatch(password, "[^a-zA-Z0-9]"))
            {
                return false;
            }

            // The length must fall within 8–16, inclusive.
            if (password.Length < PasswordMinLength || password.Length > PasswordMaxLength)
            {
                return false;
            }

            return true;
        }

        public static bool CheckPassphraseFormat(string passphrase)
        {
            // Length is checked first so that every index used below exists.
            if (passphrase.Length != 9)
            {
                return false;
            }

            char[] passchars = passphrase.ToCharArray();

            if (!UsableCharas.Contains(passchars[(int)PassphraseIndex.ErrorDetection])
             || !UsableCharas.Contains(passchars[(int)PassphraseIndex.Rand0])
             || !UsableCharas.Contains(passchars[(int)PassphraseIndex.Rand1]))
            {
                return false;
            }

            if (Regex.IsMatch(passphrase.Substring((int)PassphraseIndex.Mac0), "[^A-Z0-9]"))
            {
                return false;
            }

            int index = 0;
            for (int i = (int)PassphraseIndex.Rand1; i < passchars.Length; i++)
            {
                index += UsableCharas.FindIndex(obj => obj.Equals(passchars[i]));
            }
            int cnt = UsableCharas.Count;
            // Worked example: "312000000" sums 1+2+0×6 = 3, and 3 % 34 = 3. UsableCharas[3] is
            // '3', which equals character 0, so the passphrase passes.
            int mod = index % cnt;

            // A sum pulled negative by -1 entries gives a negative remainder, which fails here
            // instead of indexing the list.
            if (mod < 0 || !passchars[(int)PassphraseIndex.ErrorDetection].Equals(UsableCharas[mod]))
            {
                return false;
            }

            return true;

        }

        static List<char> UsableCharas = new List<char>()
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
            'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K',
            'L', 'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'U', 'V',
            'W', 'X', 'Y', 'Z'
        };

        public const string QX10ModelName = "QX10";
        /// <summary>
        /// Limit on the whole scanned string; QRCodeElementLength is the required number of
        /// non-empty '$'-separated parts.
        /// </summary>
        public const int QRCodeMaxScanLength = 30;
        public const int QRCodeElementLength = 4;
        public const int QRCodePrefixLength = 6;
        public const int QRCodeMACAddressLength = 6;
        public const int QRCodePasswordLength = 3;
        public const string QRCodePrefix = "SPLQR:";
        public const int PasswordMinLength = 8;
        public const int PasswordMaxLength = 16;

        enum QRCodeElement
        {
            Prefix = 0,
            ModelName,
            MACAddress,
            Password,
        }

        /// <summary>
        /// Character positions in the nine-character passphrase; Rand1 sits at 1 and Rand0 at 2.
        /// </summary>
        enum PassphraseIndex
        {
            ErrorDetection = 0,
            Rand1,
            Rand0,
            Mac0,
            Mac1,
            Mac2,
            Mac3,
            Mac4,
            Mac5
        }

    }
}
