/*
 * Hands app-link actions to an IApplicationLinkManager and asks the user through NavigationService
 * alerts. CanOpenCPISAsync checks whether CPIS can be opened and, if not, offers to open its store
 * page; it returns false in that case whatever the user picks. DisplayAlertOpenOSSettingsFENLEDEX
 * shows one of two permission alerts and opens the app's OS settings page when the user chooses
 * it. OpenLayoutPreview works on a background task: it flags the link data model as opening a
 * file, replaces the photo selection with one photo built from the received path, and moves the
 * home view model to layout preview.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Printer;
using FENLEDEX.Views.Pages;
using FENLEDEX.Views.Pages.Base;
using System.IO;
using System.Threading;
using FENLEDEX.Models.Photo;
using FENLEDEX.Library.Constants;
using FENLEDEX.Models.PrintHistory;
using System.Collections.ObjectModel;
using FENLEDEX.Models.Preference;
using FENLEDEX.Library.Common;
using FENLEDEX.Library;

namespace FENLEDEX.Models.ApplicationLink
{
    /// <summary>
    /// Implementation of application link logic used in FENLEDEX.
    /// </summary>
    public static class ApplicationLink
    {
        public static async Task<bool> CanOpenCPISAsync(IApplicationLinkManager linkManager)
        {
            bool isContinue = true;
            // Any status other than OpenPossible counts as not openable and leads to the install
            // prompt.
            if (await linkManager.CanOpenApplication(LinkApplication.CPIS) != CanOpenApplicationStatus.OpenPossible)
            {
                /* Prompt to install from AppStore */
                bool isInstall = await NavigationService.Instance.DisplayAlertAsync(
                    string.Format(LocalizeStrings.ms_Install_App_CPIS, LocalizeStrings.gl_App_Name), LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
                if (isInstall)
                {/* Install CPIS */
                    bool openStore = await linkManager.OpenApplicationStore(LinkApplication.CPIS);
                    if (false == openStore)
                    {/* Perhaps the AppStore does not have CPIS(can not link JP-store). */
                    }
                }
                else
                {/* Cancel link operation */

                }
                // Whether or not the store was opened, the caller gets false and should stop the
                // link operation.
                isContinue = false;
            }
            return isContinue;
        }

        public static void OpenCPIS(IApplicationLinkManager linkManager, HistoryImage[] images, CancellationToken? cancelToken = null)
        {
            linkManager.OpenCPIS(images, cancelToken);
        }
        /// <summary>
        /// Returns true only when the OS settings page was opened; an unknown message type shows no
        /// alert and returns false.
        /// </summary>
        public static async Task<bool> DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType messageType)
        {
            bool openOSSettings = false;
            switch (messageType)
            {
                // Here the settings option is the second button, and DisplayAlertAsync returns
                // false for it, so false means "open settings".
                case OpenOSSettingMessageType.LocalNetworkAccessMessage:
                    // If permission status is denied, show explanation in print screen and launch application permission setting page.
                    if (false == await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_LocalNetwork_Access_Denied_iOS,
                            LocalizeStrings.gl_Close, LocalizeStrings.gl_OS_AppSetting))
                    {
                        openOSSettings = true;
                    }
                    break;
                // Here the settings option is the first (Yes) button, so true means "open
                // settings".
                case OpenOSSettingMessageType.LimitedPhotoAccessMessage:
                    // Launch OS Settings if you want to support the malfunction role to allow refusal and access rights of OS Settings?
                    if (await NavigationService.Instance.DisplayAlertAsync(
                        LocalizeStrings.ms_Confirm_Permission_Select_Photo,
                        LocalizeStrings.gl_Yes, LocalizeStrings.gl_No))
                    {
                        openOSSettings = true;
                    }
                    break;
                default:
                    openOSSettings = false;
                    break;
            }
            // Settings are opened through the IApplicationLinkManager registered in
            // DependencyService, not through a manager passed by a caller.
            if (openOSSettings)
            {
                /* Open OS setting for App */
                await DependencyService.Get<IApplicationLinkManager>().OpenOSSettingsFENLEDEX();
            }
            return openOSSettings;
        }

        public static void OpenShareMenu(IApplicationLinkManager linkManager, string targetPath, View fview)
        {
            linkManager.OpenShareMenu(targetPath,fview);
        }

        /// <summary>
        /// 外部アプリケーションを開く処理
        /// </summary>
        /// <param name="targetPath"></param>
        public static void OpenLayoutPreview(string targetPath)
        {
            // The work runs on a thread-pool task after a 50 ms delay, so this method returns
            // before the page is checked or the selection changes.
            Task.Run(async () =>
            {
                await Task.Delay(50);
                // If the current page is not a HomePage, the cast yields null and nothing happens,
                // not even the processing flag.
                HomePage page = NavigationService.Instance.CurrentPage as BasePage as HomePage;
                if (null != page)
                {
                    /* in process to open file */
                    App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsOpenInProcessing = true;

                    // Earlier selections and per-album counts are cleared so that only the
                    // received file stays selected.
                    PhotoSelectionService.Instance.SelectedPhotos.Clear();
                    /* clear Selected Count In Album */
                    PhotoSelectionService.Instance.ClearPhotoCountInAlbum();

                    // NewInstance gives a fresh IPhoto for the received file.
                    var item = DependencyService.Get<IPhoto>(DependencyFetchTarget.NewInstance);
                    // The MIME type comes from the file extension of the received path.
                    string mimeType = MimeType.GetMimeType(Path.GetExtension(targetPath));
                    item.UpdateProperty("ReceivedImage", targetPath, "0", "0", ExifOrientation.TopLeft, "Share", null, null, mimeType);
                    // A new collection is assigned rather than added to, so the selection holds
                    // exactly this one item.
                    PhotoSelectionService.Instance.SelectedPhotos = new ObservableCollection<IPhoto> { item };
                    (page.ViewModel as ViewModels.Pages.HomeViewModel).ToLayoutPreview();
                }
            });
        }
    }
}
