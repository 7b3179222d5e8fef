using System.Text.RegularExpressions;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Printer.PrinterSpec.QX10;

namespace FENLEDEX.Models.Printer.PrinterSpec
{
    /// <summary>
    /// Wi-Fi settings of a printer from its QR code or from its printer ID, per printer type.
    /// QR code: "SPLQR:&lt;version&gt;$&lt;model&gt;$&lt;last 6 of MAC&gt;$&lt;3 characters&gt;" (at most 30 characters);
    /// SSID "&lt;model&gt;-&lt;last 6 of MAC&gt;", password "&lt;3 characters&gt;&lt;last 6 of MAC&gt;".
    /// Printer ID: 9 letters or digits, the last 6 of the MAC at 3 to 8.
    /// </summary>
    public static class QRCodeUtil
    {
        private const int IdLength = 9;

        public static WifiSettings GenerateWifiSettingsFromQRCode(PrinterTypeConstans.PrinterType printerType, string qrCode)
        {
            if (string.IsNullOrEmpty(qrCode))
            {
                return null;
            }

            WifiSettings settings = null;
            if (printerType == PrinterTypeConstans.PrinterType.QX10)
            {
                settings = QX10QRCodeUtil.GenerateWifiSettingsFromQRCode(qrCode);
            }
            else if (printerType == PrinterTypeConstans.PrinterType.CP2ndG)
            {
                // Same layout as the QX10 code, with the model name of the CP printer.
                string qx10Code = ReplaceModelName(qrCode, ModelName(printerType), ModelName(PrinterTypeConstans.PrinterType.QX10));
                settings = qx10Code == null ? null : QX10QRCodeUtil.GenerateWifiSettingsFromQRCode(qx10Code);
                if (settings != null)
                {
                    settings.SsidName = ModelName(printerType) + settings.SsidName.Substring(ModelName(PrinterTypeConstans.PrinterType.QX10).Length);
                }
            }

            if (settings != null)
            {
                settings.SecurityType = SecurityType.WPA2;
            }
            return settings;
        }

        public static bool CheckId(PrinterTypeConstans.PrinterType printerType, string id)
        {
            return !string.IsNullOrEmpty(id) && id.Length == IdMaxLength(printerType) && !Regex.IsMatch(id, "[^a-zA-Z0-9]");
        }

        public static string GenerateSsidFromId(PrinterTypeConstans.PrinterType printerType, string id)
        {
            return ModelName(printerType) + "-" + id.Substring(3, 6);
        }

        public static int IdMaxLength(PrinterTypeConstans.PrinterType printerType)
        {
            return IdLength;
        }

        public static int PasswordMaxLength(PrinterTypeConstans.PrinterType printerType)
        {
            return QX10QRCodeUtil.PasswordMaxLength;
        }

        public static bool CheckPassword(PrinterTypeConstans.PrinterType printerType, string password)
        {
            return QX10QRCodeUtil.CheckPassword(password);
        }

        private static string ModelName(PrinterTypeConstans.PrinterType printerType)
        {
            return printerType == PrinterTypeConstans.PrinterType.QX10 ? "QX10" : "CP1500";
        }

        /// <summary>
        /// The QR code with the model element (the second) starting with modelName replaced by
        /// newModelName; null when the model element does not start with modelName.
        /// </summary>
        private static string ReplaceModelName(string qrCode, string modelName, string newModelName)
        {
            var elements = qrCode.Split('$');
            if (elements.Length < 2 || !elements[1].StartsWith(modelName))
            {
                return null;
            }
            elements[1] = newModelName + elements[1].Substring(modelName.Length);
            return string.Join("$", elements);
        }
    }
}
