/*
 * Gets OS permissions for the camera, location (for Wi-Fi), storage, the photo library and
 * notifications. Each one passes through AccessAsync: return at once if already granted, show a
 * rationale when a message is given and the platform asks for one, request the permission, and on
 * refusal offer to open the OS app settings. Each method returns true only when the permission
 * ends up Granted.
 */
using System.Threading.Tasks;
using FENLEDEX.Library.Permission;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;

namespace FENLEDEX.Common
{
    /// <summary>
    /// OSの権限確認・要求（IPermissions を使い、理由説明と拒否時の案内を表示する）
    /// </summary>
    public static partial class UIUtils
    {
        /// <summary>
        /// カメラへのアクセス許可を得る
        /// </summary>
        public static Task<bool> AccessCamera()
        {
            // The rationale text is the Android one on every platform. Only the denied text
            // depends on the runtime platform.
            return AccessAsync(PermissionGroup.Camera,
                LocalizeStrings.ms_Camera_Access_Rationale_Android,
                Device.RuntimePlatform == Device.Android ? LocalizeStrings.ms_Camera_Access_Denied_Android : LocalizeStrings.ms_Camera_Access_Denied_iOS);
        }

        /// <summary>
        /// Wi-Fi（位置情報）へのアクセス許可を得る
        /// </summary>
        public static Task<bool> AccessWifi()
        {
            // Android12以降は正確な位置情報についての文言を使う
            bool isAndroid12 = DependencyService.Get<IPermissions>()?.IsPossibleUsePreciseLocation() ?? false;
            // When no IPermissions implementation is registered, isAndroid12 is false and the
            // older location texts are used. AccessAsync then returns false anyway.
            return AccessAsync(PermissionGroup.Location,
                isAndroid12 ? LocalizeStrings.ms_Wifi_Access_Rationale_Android12 : LocalizeStrings.ms_Wifi_Access_Rationale_Android,
                isAndroid12 ? LocalizeStrings.ms_Wifi_Access_Denied_Android12 : LocalizeStrings.ms_Wifi_Access_Denied_Android);
        }

        /// <summary>
        /// ストレージへのアクセス許可を得る
        /// </summary>
        public static Task<bool> AccessStorage()
        {
            return AccessAsync(PermissionGroup.Storage,
                LocalizeStrings.ms_Photo_Access_Rationale_Android,
                LocalizeStrings.ms_Photo_Access_Denied_Android);
        }

        /// <summary>
        /// 写真ライブラリとストレージへのアクセス許可を得る
        /// </summary>
        public static Task<bool> AccessPhotoLibraryAndStorageAsync()
        {
            return AccessAsync(PermissionGroup.Storage,
                LocalizeStrings.ms_Photo_Access_Rationale_Android,
                Device.RuntimePlatform == Device.Android ? LocalizeStrings.ms_Photo_Access_Denied_Android : LocalizeStrings.ms_Photo_Access_Denied_iOS);
        }

        /// <summary>
        /// 写真ライブラリへのアクセスが一部の写真に限られているか（IPermissions に限定アクセスの区別は無い）
        /// </summary>
        public static Task<bool> IsLimitedAccessPhotoLibrary()
        {
            // Always reports full access, whatever the real library state.
            return Task.FromResult(false);
        }

        /// <summary>
        /// 通知の許可を得る
        /// </summary>
        public static Task<bool> AccessNotification()
        {
            // Both messages are null, so no rationale and no settings prompt are shown. The user
            // sees only the OS request.
            return AccessAsync(PermissionGroup.Notifications, null, null);
        }

        /// <summary>
        /// 権限を確認し、無ければ要求する
        /// </summary>
        /// <param name="group">権限グループ</param>
        /// <param name="rationaleMessage">要求前に表示する理由（null なら表示しない）</param>
        /// <param name="deniedMessage">拒否時に表示する案内（null なら表示しない）</param>
        /// <returns>許可された（true）/されない（false）</returns>
        private static async Task<bool> AccessAsync(PermissionGroup group, string rationaleMessage, string deniedMessage)
        {
            var permissions = DependencyService.Get<IPermissions>();
            if (permissions == null)
            {
                // When no platform implementation is registered, the method returns false without
                // showing any dialog.
                return false;
            }

            var context = ContextService.ContextService.Get();
            var status = await permissions.CheckPermissionStatusAsync(context, group);
            // An already granted permission returns at once, with no dialogs and no request.
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (rationaleMessage != null && await permissions.ShouldShowRequestPermissionRationaleAsync(context, group))
            {
                // The alert is awaited, so the OS request appears only after the user dismisses
                // the rationale.
                await NavigationService.NavigationService.Instance.DisplayAlertAsync(rationaleMessage, LocalizeStrings.gl_OK);
            }

            status = await permissions.RequestPermissionsAsync(context, group);
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            // 拒否された場合は、OSのアプリ設定を開くか確認する
            if (deniedMessage != null &&
                false == await NavigationService.NavigationService.Instance.DisplayAlertAsync(deniedMessage, LocalizeStrings.gl_Close, LocalizeStrings.gl_OS_AppSetting))
            {
                // The OS settings open only when the denied alert answers false. The method
                // returns false either way, so the caller must ask again after the user comes back
                // from the settings.
                await DependencyService.Get<IApplicationLinkManager>().OpenOSSettingsFENLEDEX();
            }
            return false;
        }
    }
}
