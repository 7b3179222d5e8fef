/*
 * Declares platform hooks for checking, opening and updating linked apps and for opening the OS
 * settings and the share menu, with enums naming the apps and the outcomes.
 */
using System;
using System.Threading.Tasks;
using FENLEDEX.Models.PrintHistory;

namespace FENLEDEX.Models.ApplicationLink
{
    public enum CanOpenApplicationStatus
    {
        Unknown,
        OpenPossible,
        OldVersionOrNotInstalled,

        // Other spellings used by the platform code
        True = OpenPossible,
        /// <summary>
        /// True and Error alias OpenPossible (1) and OldVersionOrNotInstalled (2), while Unknown is
        /// the zero default.
        /// </summary>
        Error = OldVersionOrNotInstalled,
    }

    public enum LinkApplication
    {
        None,
        CPIS,
        FENLEDEX,
        FirmupDummy,

        // Other spelling used by the platform code
        FENLEDEXDummy = FirmupDummy
    }
    public enum OpenOSSettingMessageType
    {
        LocalNetworkAccessMessage,
        LimitedPhotoAccessMessage,
    }

    public interface IApplicationLinkManager
    {
        Task<CanOpenApplicationStatus> CanOpenApplication(LinkApplication app);
        Task<bool> OpenApplicationStore(LinkApplication app);
        /// <summary>
        /// The cancellation token is nullable and optional, so callers may omit it.
        /// </summary>
        void OpenCPIS(HistoryImage[] images, System.Threading.CancellationToken? cancelToken = null);
        Task<bool> OpenOSSettingsFENLEDEX();
        void OpenShareMenu(string targetPath, Xamarin.Forms.View fview);
        Version GetStoreAppVersionFENLEDEX();
    }
}
