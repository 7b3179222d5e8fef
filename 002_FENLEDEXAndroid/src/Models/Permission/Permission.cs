/*
 * Handles Android runtime permissions for the shared IPermissions interface, and also decides
 * whether to warn about app hibernation. Every public permission method first maps a
 * PermissionGroup to manifest permission names chosen by API level; a null list means no
 * permission is needed. The method then works on the Activity taken from IContextService.Current.
 * RequestPermissionsAsync shows the system dialog and awaits _completionSource, which only
 * OnRequestPermissionsResult completes, so the activity's permission result must reach that method
 * on this same object. Initialize records the first initialised object in the static Instance, and
 * only one request can be pending because each request replaces the shared completion source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Permission;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.OS;
using Android.Gms.Common;
using Android.Content.PM;

using System.Linq;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Permission.Permission))]

namespace FENLEDEX.Android.Models.Permission
{
    /// <summary>
    /// Android固有のパーミッション管理
    /// </summary>
    public class Permission : IPermissions
    {

        /// <summary>
        /// PermissionResultで指定するリクエストコード
        /// </summary>
        private const int PermissionCode = 1;

        /// <summary>
        /// アプリハイバネーション解除通知対象経過日数
        /// </summary>
        private const double NotifyAppHibernationElapsedDays = 90;

        /// <summary>
        /// コールバック検知
        /// </summary>
        private TaskCompletionSource<(PermissionGroup, PermissionStatus)> _completionSource;

        /// <summary>
        /// インスタンス
        /// </summary>
        public static Permission Instance { get; private set; }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize()
        {
            // Only the first object to call Initialize becomes Instance; later calls leave it
            // unchanged.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// パーミッション要求の理由を表示すべきかの確認
        /// </summary>
        /// <param name="context"> Context Service </param>
        /// <param name="permission"> Permission Value </param>
        /// <returns> true  = Open
        ///           false = Not Open </returns>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(IContextService context, PermissionGroup permission)
        {
            // マニフェストへの登録名一覧の取得
            List<string> manifestNames = GetManifestNames(permission);

            // 権限グループに紐づくマニフェストへの登録がない場合(ProxyMode等)は対象外
            if (context == null || manifestNames == null || manifestNames.Count == 0)
            {
                // A group needing no permission (null names), empty names or a missing context all
                // mean no rationale should be shown.
                return Task.FromResult(false);
            }

            // Activityに変換できない場合は対象外
            Activity activity = context.Current as Activity;
            if (activity == null)
            {
                return Task.FromResult(false);
            }

            bool isRequestPermissionRationale = false;
            // True if any single permission in the group wants a rationale; the loop does not stop
            // early, but the result is the same.
            foreach (string manifestName in manifestNames)
            {
                if (ActivityCompat.ShouldShowRequestPermissionRationale(activity, manifestName))
                {
                    isRequestPermissionRationale = true;
                }
            }

            return Task.FromResult(isRequestPermissionRationale);
        }

        /// <summary>
        /// パーミッションの状態の確認
        /// </summary>
        /// <param name="context"> Context Service </param>
        /// <param name="permission"> Permission Value </param>
        /// <returns> PermissionStatus </returns>
        public Task<PermissionStatus> CheckPermissionStatusAsync(IContextService context, PermissionGroup permission)
        {
            // マニフェストへの登録名一覧の取得
            List<string> manifestNames = GetManifestNames(permission);

            // 権限グループに紐づくマニフェストへの登録がない場合(ProxyMode等)は許可
            if (manifestNames == null)
            {
                // A null list means the group needs no runtime permission on this device, e.g.
                // Notifications below API 33, so it is reported Granted without touching the
                // context.
                return Task.FromResult(PermissionStatus.Granted);
            }

            // Activityに変換できない or マニフェストへの登録がない(ProxyMode)場合は拒否
            if (context == null || manifestNames.Count == 0)
            {
                // Checked after the null case, so groups that need nothing are still Granted even
                // without a context.
                return Task.FromResult(PermissionStatus.Unknown);
            }

            // Activityに変換できない場合は拒否
            Activity activity = context.Current as Activity;
            if (activity == null)
            {
                return Task.FromResult(PermissionStatus.Unknown);
            }

            // パーミッションの確認(一つでも拒否されていれば拒否とする)
            PermissionStatus status = PermissionStatus.Granted;
            // Starts Granted and switches to Denied if any name is refused, e.g. Location with
            // fine access refused but coarse allowed yields Denied. Below API 23 (M) every name is
            // skipped and the status stays Granted.
            foreach (string manifestName in manifestNames)
            {
                // Android 5.1以前は許可されているものとして扱う
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
                {
                    // Compared against the platform Granted value, so any other result counts as
                    // refused.
                    if (ContextCompat.CheckSelfPermission(activity, manifestName) != global::Android.Content.PM.Permission.Granted)
                    {
                        status = PermissionStatus.Denied;
                    }
                }
            }

            return Task.FromResult(status);
        }

        /// <summary>
        /// パーミッションのリクエスト
        /// </summary>
        /// <param name="context"> Context Service </param>
        /// <param name="permission"> Permission Value </param>
        /// <returns> PermissionStatus </returns>
        public async Task<PermissionStatus> RequestPermissionsAsync(IContextService context, PermissionGroup permission)
        {
            // マニフェストへの登録名一覧の取得
            List<string> manifestNames = GetManifestNames(permission);

            // 権限グループに紐づくマニフェストへの登録がない場合(ProxyMode等)は許可
            if (manifestNames == null)
            {
                // Same early returns as CheckPermissionStatusAsync: groups needing nothing are
                // Granted without any dialog being shown.
                return PermissionStatus.Granted;
            }

            // Activityに変換できない or マニフェストへの登録がない(ProxyMode)場合は拒否
            if (context == null || manifestNames.Count == 0)
            {
                return PermissionStatus.Unknown;
            }

            // Activityに変換できない場合は拒否
            Activity activity = context.Current as Activity;
            if (activity == null)
            {
                return PermissionStatus.Unknown;
            }

            // Created before RequestPermissions, so the callback that arrives when the dialog
            // closes finds a source to complete; this replaces any earlier source.
            _completionSource = new TaskCompletionSource<(PermissionGroup, PermissionStatus)>();
            // PermissionCode 1 lets OnRequestPermissionsResult tell this request apart from other
            // callbacks; a result with a different code completes the wait with Unknown.
            ActivityCompat.RequestPermissions(activity, manifestNames.ToArray(), PermissionCode);

            //ここで待ってあげないと先に進んでくれない
            var (_, status) = await _completionSource.Task.ConfigureAwait(false);
            return status;
        }

        /// <summary>
        /// On request permissions result
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            // 不正値チェック
            if (permissions == null || permissions.Length == 0)
            {
                // An empty permission list returns without completing the source, so a pending
                // RequestPermissionsAsync keeps waiting.
                return;
            }

            // 未要求のコールバック ※callback:アプリ初回起動時1度だけ来るのでここで制御
            if (requestCode != PermissionCode || _completionSource == null || _completionSource.Task.Status == TaskStatus.Canceled)
            {
                // Callbacks with an unexpected code, with no request started, or after
                // cancellation still complete any existing source with (Any, Unknown);
                // TrySetResult does nothing if the task has already finished.
                _completionSource?.TrySetResult((PermissionGroup.Any, PermissionStatus.Unknown));
                return;
            }

            // 権限グループの取得
            PermissionGroup permissionGroup = GetPermissionGroupForManifestName(permissions[0]);

            // 許可チェック
            PermissionStatus status = PermissionStatus.Unknown;
            // Granted only when every result is granted; the first refused result gives Denied and
            // stops the loop, and an empty grantResults leaves Unknown. Example: [Granted, Denied]
            // gives Denied.
            for (int i = 0; i < grantResults.Length; i++)
            {
                global::Android.Content.PM.Permission permissionResult = grantResults[i];

                if (permissionResult == global::Android.Content.PM.Permission.Granted)
                {
                    status = PermissionStatus.Granted;
                }
                else
                {
                    status = PermissionStatus.Denied;
                    break;
                }
            }

            // _completionSource is not cleared afterwards, so later callbacks call TrySetResult on
            // an already finished task, which has no effect unless a new request has replaced the
            // source.
            _completionSource.TrySetResult((permissionGroup, status));
        }

        /// <summary>
        /// Is possible to use Precise Location
        /// </summary>
        /// <see cref="https://developer.android.com/training/location/permissions#approximate-request"/>
        /// <returns>
        ///     true  : Can use precise location
        ///     false : Can not use precise location
        /// </returns>
        public bool IsPossibleUsePreciseLocation()
        {
            bool isPossible = false;

            // See:https://developer.android.com/training/location/permissions#approximate-request
            // "On devices that run Android 12 (API level 31) or higher, a user can grant only approximate location."
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.S)
            {
                // True only from API 31 (S); every earlier level returns false.
                isPossible = true;
            }

            return isPossible;
        }

        /// <summary>
        /// Needs to notify app hibernation
        /// </summary>
        /// <param name="utcLaunchDateTime"> Launched DateTime </param>
        /// <param name="utcRecentLaunchDateTime"> Recent Launched DateTime </param>
        /// <see cref="https://developer.android.com/guide/disabling-apps#problems"/>
        /// <see cref="https://developer.android.com/topic/performance/app-hibernation#notify-user"/>
        /// <see cref="https://developer.android.com/reference/android/content/Intent#ACTION_MANAGE_UNUSED_APP_RESTRICTIONS"/>
        /// <see cref="https://developer.android.com/reference/androidx/core/app/UnusedAppRestrictionsConstants#the-ui-for-your-activity-must-handle-the-action_manage_unused_app_restrictions-intent-action"/>
        /// <returns>
        ///     true  : Need to notify
        ///     false : Do not need to notify
        /// </returns>
        public bool NeedsNotifyAppHibernation(DateTime utcLaunchDateTime, DateTime utcRecentLaunchDateTime)
        {
            bool isNeedsNotify = false;

            // Days from the recent launch to this launch. For example, launches 100 days apart
            // give 100, which passes the 90-day threshold, while a recent launch later than the
            // current one gives a negative value that never notifies.
            double elapsedDays = (utcLaunchDateTime - utcRecentLaunchDateTime).TotalDays;
            if (NotifyAppHibernationElapsedDays <= elapsedDays)
            {
                // Even after 90 days, a notice is needed only when the device can show the
                // unused-app restrictions setting.
                isNeedsNotify = HasUnusedAppRestrictionsOption();
            }

            return isNeedsNotify;
        }

        /// <summary>
        /// Settingsアプリで未使用アプリの制限オプションを表示できるかどうか
        /// </summary>
        /// <returns>
        ///     true  : 表示できる
        ///     false : 表示できない
        /// </returns>
        public bool HasUnusedAppRestrictionsOption()
        {
            bool hasOption = false;

            BuildVersionCodes buildVersionCodes = Build.VERSION.SdkInt;

            // Android 11(API 30)以降
            if ((int)buildVersionCodes >= (int)BuildVersionCodes.R)
            {
                // API 30 and later always offer the option.
                hasOption = true;
            }
            // Android 6.0(API 23) 以降かつAndroid 11(API 30)より前で、Google Play開発者サービスが利用できる端末
            else if ((int)buildVersionCodes >= (int)BuildVersionCodes.M && (int)buildVersionCodes < (int)BuildVersionCodes.R)
            {
                // API 23 to 29 depend on Google Play services reporting Success; anything below 23
                // keeps false.
                var availability = GoogleApiAvailability.Instance;
                int result = availability.IsGooglePlayServicesAvailable(Application.Context);

                // Google Play開発者サービスが利用可能
                if (result == ConnectionResult.Success)
                {
                    hasOption = true;
                }
            }

            return hasOption;
        }
        #region private

        /// <summary>
        /// Get android.Manifest names
        /// </summary>
        /// <param name="permissionGroup"> Permission Group </param>
        /// <returns> android.Manifest Names List </returns>
        private List<string> GetManifestNames(PermissionGroup permissionGroup)
        {
            // Starts as an empty list that each case fills; a null result instead tells callers
            // the group needs no runtime permission on this device.
            var names = new List<string>();
           
            switch (permissionGroup)
            {
                // Storage names depend on API level: 33 and later check only media image reads, 30
                // to 32 only external reads, and below 30 both external read and write.
                case PermissionGroup.Storage:
                    /* Android 13 (API level 33)以降のみ : 画像メディア付属ファイル読み込み権限申請追加 */
                    if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
                    {
                        names.Add(global::Android.Manifest.Permission.ReadMediaImages);
                    }
                    /* Android 13(API level 33)より前かつAndroid11(API Level 30)以降は ReadExternalStorageを確認 */
                    else if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.R)
                    {
                        names.Add(global::Android.Manifest.Permission.ReadExternalStorage);
                    }
                    /* Android 11(API Level 30)より前の場合は ReadExternalStorageとWriteExternalStorageの両方を確認 */
                    else
                    {
                        names.Add(global::Android.Manifest.Permission.ReadExternalStorage);
                        names.Add(global::Android.Manifest.Permission.WriteExternalStorage);
                    }
                    break;
                // Camera and Location request several names together, and callers treat the whole
                // group as denied if any one is refused.
                case PermissionGroup.Camera:
                    names.Add(global::Android.Manifest.Permission.Camera);
                    names.Add(global::Android.Manifest.Permission.Flashlight);
                    break;
                case PermissionGroup.Location:
                    names.Add(global::Android.Manifest.Permission.AccessCoarseLocation);
                    names.Add(global::Android.Manifest.Permission.AccessFineLocation);
                    names.Add(global::Android.Manifest.Permission.AccessNetworkState);
                    names.Add(global::Android.Manifest.Permission.AccessWifiState);
                    names.Add(global::Android.Manifest.Permission.ChangeWifiState);
                    break;
                case PermissionGroup.Notifications:
                    /* Android 13 (API level 33)以降をターゲットとするアプリは以下の許可が必要 */
                    if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
                    {
                        names.Add(global::Android.Manifest.Permission.PostNotifications);
                    }
                    else
                    {
                        // Below API 33 notifications need no runtime permission, so null makes
                        // callers report Granted.
                        names = null;
                    }
                    break;
                case PermissionGroup.Proxy:
                case PermissionGroup.Any:
                default:
                    // Proxy, Any and unlisted groups also map to null and are treated as granted.
                    names = null;
                    break;
            }

            return names;
        }

        /// <summary>
        /// Get PermissionGroup
        /// </summary>
        /// <param name="permission"> Permission </param>
        /// <returns> PermissionGroup (String to ENUM value) </returns>
        private static PermissionGroup GetPermissionGroupForManifestName(string permission)
        {
            PermissionGroup permissionGroup;

            // Reverses GetManifestNames; the case labels compile because the
            // Android.Manifest.Permission members are constant strings.
            switch (permission)
            {
                case global::Android.Manifest.Permission.ReadExternalStorage:
                case global::Android.Manifest.Permission.WriteExternalStorage:
                case global::Android.Manifest.Permission.ReadMediaImages:
                    permissionGroup = PermissionGroup.Storage;
                    break;
                case global::Android.Manifest.Permission.Camera:
                case global::Android.Manifest.Permission.Flashlight:
                    permissionGroup = PermissionGroup.Camera;
                    break;
                case global::Android.Manifest.Permission.AccessCoarseLocation:
                case global::Android.Manifest.Permission.AccessFineLocation:
                case global::Android.Manifest.Permission.AccessNetworkState:
                case global::Android.Manifest.Permission.AccessWifiState:
                case global::Android.Manifest.Permission.ChangeWifiState:
                    permissionGroup = PermissionGroup.Location;
                    break;
                // PostNotifications maps to Notifications only on API 33 and later, matching
                // GetManifestNames; on older devices it falls to Any, like any unknown name.
                case global::Android.Manifest.Permission.PostNotifications:
                    /* Android 13 (API level 33)以降をターゲットとするアプリは以下の許可が必要 */
                    if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
                    {
                        permissionGroup = PermissionGroup.Notifications;
                    }
                    else
                    {
                        permissionGroup = PermissionGroup.Any;
                    }
                    break;
                default:
                    permissionGroup = PermissionGroup.Any;
                    break;
            }

            return permissionGroup;
        }
        #endregion
    }
}
