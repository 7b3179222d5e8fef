/*
 * Collects the constants used for firmware updates: the states of a version check, XML element and
 * attribute names, and result codes for update checks and downloads. It also holds the printer
 * types eligible for updates with their USB IDs, and the firmware and HTML file names.
 */
using System.Collections.Generic;
using FENLEDEX.Library.Constants;

namespace FENLEDEX.Library.Constants
{
    public static class PrinterFirmupServiceConstants
    {
        /// <summary>
        /// Members take the implicit values 0 to 4, so None is also the default value of this enum.
        /// </summary>
        public enum PrinterFirmVersionCheckStatus
        {
            /// <summary>
            /// ファーム初期
            /// </summary>
            None,

            /// <summary>
            /// 初回起動確認待ち
            /// </summary>
            NeedCheck,

            /// <summary>
            /// 確認中
            /// </summary>
            Checking,

            /// <summary>
            /// 最新化通知済み
            /// </summary>
            NotifyVersionUp,

            /// <summary>
            /// 確認済み
            /// </summary>
            Complete
        };

        /// <summary>
        /// XML names are case-sensitive, so these strings must match the document's element and
        /// attribute spelling exactly.
        /// </summary>
        public const string XmlFirmwareListRootElement = "firmwarelist";
        public const string XmlItemElement = "item";
        public const string XmlUrlElement = "url";
        public const string XmlFirmwareElement = "firmware";
        public const string XmlFileSizeElement = "filesize";
        public const string XmlChangesElement = "changes";
        public const string XmlEulaElement = "eula";
        public const string XmlCautionElement = "caution";
        public const string XmlIdAttribute = "id";
        public const string XmlVersionAttribute = "version";

        /// <summary>
        /// The aliases share values, leaving five distinct ones: Unknown 0, UpdateAvailable 1,
        /// NoUpdate 2, NotSupported 3 and Error 4. LatestDownloaded equals UpdateAvailable while
        /// LatestNotDownloaded equals NoUpdate. ToString of a shared value may print any of its
        /// names, so compare values rather than names.
        /// </summary>
        public enum FirmupStatus
        {
            Unknown,
            NG_None = Unknown,
            None = Unknown,
            UpdateAvailable,
            LatestDownloaded = UpdateAvailable,
            NeedsFirmup = UpdateAvailable,
            Old = UpdateAvailable,
            OK_NeedsFirmup = UpdateAvailable,
            NoUpdate,
            Latest = NoUpdate,
            NoNeedsFirmup = NoUpdate,
            LatestNotDownloaded = NoUpdate,
            OK_NotRequired = NoUpdate,
            NotSupported,
            CannotJudge = NotSupported,
            Error,
            ConnectionError = Error,
        }

        /// <summary>
        /// Members are ordinals from 0 (Unknown) to 12 (Canceled), not HTTP status numbers, so a
        /// numeric status code cannot be cast to them directly. Aliases such as Success or Ng share
        /// the value of the name they are set to.
        /// </summary>
        public enum FirmupDownloadStatus
        {
            Unknown,
            None = Unknown,
            OK,
            Ok = OK,
            Success = OK,
            Accepted,
            Redirect,
            ReDirect = Redirect,
            InvalidParameter,
            ParameterError = InvalidParameter,
            Unauthorized,
            Authentication = Unauthorized,
            Forbidden,
            PermissionNeeded = Forbidden,
            Error,
            Ng = Error,
            RequestTimeout,
            ServerNoResponse = RequestTimeout,
            NotFound,
            WrongFileOrUrl = NotFound,
            GatewayTimeout,
            InternalServerError,
            ServerHttpError = InternalServerError,
            Canceled,
            Cancel = Canceled,
        }

        // 対象プリンターの USBID を指定
        public static readonly Dictionary<PrinterTypeConstans.PrinterType, string> FirmupEnablePrinterUsbIdDictionary =
            new Dictionary<PrinterTypeConstans.PrinterType, string>()
            {
                {PrinterTypeConstans.PrinterType.QX, "32f2"},
                {PrinterTypeConstans.PrinterType.CP2ndG, "3302"}
            };

        public const string FirmwareFileNameExt = ".cnn";
        /// <summary>
        /// Takes two arguments: string.Format(FirmwareFileNameFormat, "a", "b") gives "a_b.cnn",
        /// which ends in FirmwareFileNameExt.
        /// </summary>
        public const string FirmwareFileNameFormat = "{0}_{1}.cnn";
        public const string FirmwareChangesHtmlFileName = "change.html";
        public const string FirmwareCautionHtmlFileName = "caution.html";
        public const string FirmwareEulaHtmlFileName = "eula.html";
    }
}
