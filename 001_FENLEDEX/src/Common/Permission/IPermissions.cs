/*
 * Declares the permission groups, the possible permission states and the platform permission
 * interface. UIUtils.AccessAsync uses this interface to check a group, show a rationale when the
 * platform asks for one, and request the permission.
 */
using System;
using System.Threading.Tasks;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Permission
{
    /// <summary>
    /// 権限グループ
    /// </summary>
    public enum PermissionGroup
    {
        Any,
        Camera,
        Location,
        Notifications,
        Proxy,
        Storage,
    }

    /// <summary>
    /// 権限の状態
    /// </summary>
    public enum PermissionStatus
    {
        /// <summary>
        /// AccessAsync treats Unknown the same as Denied, because any status other than Granted
        /// leads to a request.
        /// </summary>
        Unknown,
        Granted,
        Denied,
    }

    /// <summary>
    /// OSの権限確認・要求（プラットフォームごとに実装）
    /// </summary>
    public interface IPermissions
    {
        void Initialize();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(IContextService context, PermissionGroup permission);
        Task<PermissionStatus> CheckPermissionStatusAsync(IContextService context, PermissionGroup permission);
        Task<PermissionStatus> RequestPermissionsAsync(IContextService context, PermissionGroup permission);
        bool IsPossibleUsePreciseLocation();
        bool NeedsNotifyAppHibernation(DateTime utcLaunchDateTime, DateTime utcRecentLaunchDateTime);
        bool HasUnusedAppRestrictionsOption();
    }
}
