/*
 * Starts the Xamarin.Forms app and picks its first screen. The constructor sets up the preference
 * and permission services, the shared static data and view models, and the layout resources for
 * phone or tablet. It also loads the analytics setting and chooses the EULA, the analytics survey
 * or the home page as the root of a navigation page. Two background tasks run alongside: one works
 * out StartupState and IsApplicationVersionUp from stored timestamps and the store version, the
 * other downloads firmware info. OnSleep and OnResume pass the lifecycle event on to the current
 * BasePage.
 */
using Rg.Plugins.Popup.Extensions;
using FENLEDEX.Common;
using FENLEDEX.Common.ContextService;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.Permission;
using FENLEDEX.Library.Preference;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.DataModel;
using FENLEDEX.Models.Network;
using FENLEDEX.Models.Preference;
using FENLEDEX.Models.Printer;
using FENLEDEX.Resources.Layout;
using FENLEDEX.ViewModels;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages;
using FENLEDEX.Views.Pages.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static FENLEDEX.Common.UIUtils;

namespace FENLEDEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region Data

        /// <summary>
        /// A 14-digit timestamp, year first down to seconds. It is used to write and parse both
        /// RecentLaunchDateTime and VersionUpNotifyTime.
        /// </summary>
        private const string DateTimeStringFormat = "yyyyMMddHHmmss";
        /// <summary>
        /// Created only when still null, so if the constructor runs again in the same process the
        /// existing model is kept.
        /// </summary>
        public static ApplicationCurrentDataModel ApplicationCurrentDataModel { get; private set; }
        public static ApplicationCurrentViewModel ApplicationCurrentViewModel { get; private set; }
        /// <summary>
        /// Written by CheckStoreAppVersion on a background task. It stays false until that task
        /// finishes, even if a newer version exists.
        /// </summary>
        public static bool IsApplicationVersionUp { get; set; }
        /// <summary>
        /// Keeps its default unless CheckAppStartupState assigns it. The hibernation branch sets it
        /// only when a notification is needed.
        /// </summary>
        public static AppStartupState StartupState { get; set; }

        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public App()
        {
            InitializeComponent();

            // Initialize DependencyService
            DependencyService.Get<IPreference>().Initialize(ContextService.Get());
            DependencyService.Get<IPermissions>().Initialize();

            // DataModel初期化
            if (ApplicationCurrentDataModel == null)
            {
                ApplicationCurrentDataModel = new ApplicationCurrentDataModel();
            }

            // ViewModel初期化
            if (ApplicationCurrentViewModel == null)
            {
                ApplicationCurrentViewModel = new ApplicationCurrentViewModel();
            }

            // プリンタステータス用スレッド実行
            _ = PrinterManager.Instance;

            // 各種サイズ設定
            ContentView layoutResource;
            // Both layout classes supply resources under the same keys, so only the values differ
            // by form factor.
            if (IsTablet())
            {
                layoutResource = new LayoutResource_Tablet();
            }
            else
            {
                layoutResource = new LayoutResource_Phone();
            }
            foreach (var res in layoutResource.Resources)
            {
                // Keys already in the application dictionary are overwritten rather than added,
                // because ResourceDictionary.Add throws on a duplicate key.
                if (Current.Resources.ContainsKey(res.Key))
                {
                    Current.Resources[res.Key] = res.Value;
                }
                else
                {
                    Current.Resources.Add(res.Key, res.Value);
                }
            }
            // デコレーションのテンプレート (プレビュー画面が StaticResource で引く)
            Current.Resources.MergedDictionaries.Add(new Views.Controls.Decoration.DecorationItemTemplate());

            // Initialize the analytic settings
            AnalystLogger.LoadAnalystAvailable();
            // Captured once here and reused below, so the analytics survey can only appear when
            // analytics is available.
            bool isEnableAnalyst = AnalystLogger.IsAnalystAvailable;
            if (!isEnableAnalyst)
            {
                AnalystLogger.AnalystForceDisable();
            }

            // Initialize the main page
            Page initPage;
            // On Android the EULA wins over everything else. In that branch neither the survey nor
            // the access notification is scheduled. On other platforms the EULA is never chosen
            // here.
            if (Device.RuntimePlatform == Device.Android && EulaViewModel.IsNeedDisplayEula())
            {
                EulaViewModel viewModel = new EulaViewModel();
                viewModel.Initialize(new Dictionary<string, string> { { "Mode", "Eula" }, { "IsVisibleButton", "1" }, { "DistTransition", "Back" } });
                initPage = new EulaPage { ViewModel = viewModel };
            }
            else
            {
                if (isEnableAnalyst && EulaViewModel.IsNeedDisplaySurvey())
                {
                    EulaViewModel viewModel = new EulaViewModel();
                    // Differs from the EULA setup only in the Mode and DistTransition entries.
                    viewModel.Initialize(new Dictionary<string, string> { { "Mode", "Analytics" }, { "IsVisibleButton", "1" }, { "DistTransition", "Home" } });
                    initPage = new EulaPage { ViewModel = viewModel };
                }
                else
                {
                    // Initialize ViewModel
                    HomeViewModel viewModel = new HomeViewModel();

                    // Create View
                    initPage = new HomePage { ViewModel = viewModel };
                }

                //pop up access permission notification on Android unless the license agreement is displayed
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The notification is queued on the main thread, so it runs after the
                    // constructor returns and MainPage has been assigned.
                    Device.BeginInvokeOnMainThread(async () => await AccessNotification());
                }
            }

            // Not awaited. The first page can appear before StartupState and
            // IsApplicationVersionUp are set.
            Task.Run(CheckAppLaunch);
            Task.Run(() => {
                PrinterService.Instance.DownloadLatestFirmInfos();
                // The flag is raised only after the download call has returned.
                PrinterService.Instance.NeedsFirmUpdateCheck = true;
            });

            // iOS wraps the root in BaseNavigationPage, while other platforms use the stock
            // NavigationPage.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainPage = new BaseNavigationPage(initPage);
            }
            else
            {
                MainPage = new NavigationPage(initPage);
            }

            //start analytics
            AnalystLogger.SendLogAnalystLang();
        }
        #endregion

        #region Application event handling

        /// <summary>
        /// Called when launching application
        /// </summary>
        protected override void OnStart()
        {
            DebugLog.Start(this);
            DebugLog.End(this);
        }

        /// <summary>
        /// Called when paused application
        /// </summary>
        protected override void OnSleep()
        {
            DebugLog.Start(this);

            // Pages that do not derive from BasePage get no sleep callback.
            var page = NavigationService.Instance.CurrentPage as BasePage;
            page?.OnSleep();

            if (Device.RuntimePlatform == Device.Android)
            {
                var net = new Models.Network.Network();
                // Android only: a Wi-Fi change still in progress is cancelled when the app is
                // paused.
                if (net.IsProcessingChangeWifi())
                {
                    net.CancelChangingWifi();
                }
            }

            DebugLog.End(this);
        }

        /// <summary>
        /// Called when resuming application
        /// </summary>
        protected override void OnResume()
        {
            DebugLog.Start(this);

            var page = NavigationService.Instance.CurrentPage as BasePage;
            page?.OnResume();

            DebugLog.End(this);
        }

        /// <summary>
        /// Check App
        /// </summary>
        private void CheckAppLaunch()
        {
            // Both checks run one after the other on the same background thread, with the startup
            // state first.
            CheckAppStartupState();
            CheckStoreAppVersion();
        }

        private void CheckStoreAppVersion()
        {
            // 前回のバージョンアップ通知からシステム時刻が3日経過しているかチェックする
            string notifyTime = PreferenceUtil.Load("VersionUpNotifyTime", String.Empty);
            // An empty value means no notification time was stored, so the three-day wait is
            // skipped.
            if (!string.IsNullOrEmpty(notifyTime))
            {
                DateTime lastNotifyTime = DateTime.ParseExact(notifyTime, DateTimeStringFormat, null);
                //UTCだと現在時刻（DateTime.Now）と掛けたときに時差がでて判定がおかしくなるため、DateTime.Nowを使う
                if ((DateTime.Now - lastNotifyTime).TotalDays < 3)
                {
                    // While throttled, the flag is cleared whatever the store version is. For
                    // example, a last notice 2.9 days ago gives TotalDays 2.9 < 3, so this returns
                    // early.
                    IsApplicationVersionUp = false;
                    return;
                }
            }

            // 現在のバージョンチェック
            Version currentVersion = new Version(AppInfo.VersionString);

            // ストアAPIからバージョンを取得
            Version appVersion = DependencyService.Get<IApplicationLinkManager>().GetStoreAppVersionFENLEDEX();

            // Version compares numerically field by field. Installed 1.2.0 against store 1.10.0
            // compares 2 < 10, giving true. Any Version compares greater than null, so a null
            // store version gives false.
            IsApplicationVersionUp = (currentVersion.CompareTo(appVersion) < 0);
        }

        private void CheckAppStartupState()
        {
            //テストのためにUTCで管理
            DateTime now = DateTime.UtcNow;

            // 起動日時前回記録
            string recentLaunchDateTime = PreferenceUtil.Load("RecentLaunchDateTime", string.Empty);
            // Invariant culture keeps the stored digits parseable by TryParseExact regardless of
            // the device's regional settings.
            string currentLaunchDateTime = now.ToString(DateTimeStringFormat, CultureInfo.InvariantCulture);
            DebugLog.Info(this, "Recent app launch date:" + recentLaunchDateTime + " (now:" + currentLaunchDateTime + ")");

            // 起動時刻前回記録取り出し
            DateTime recentLaunchTime = now;
            // Parsing fails when nothing has been stored yet. In that case RecentLaunchVersion
            // decides between FirstLaunch (empty) and AppUpdated (present).
            if (DateTime.TryParseExact(recentLaunchDateTime, DateTimeStringFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out recentLaunchTime))
            {
                // 起動ステータス判定
                try
                {
                    // 一定時間アプリがバックグラウンドに居た
                    if (DependencyService.Get<IPermissions>().NeedsNotifyAppHibernation(now, recentLaunchTime))
                    {
                        StartupState = AppStartupState.AppHibernation;
                    }
                }
                catch (Exception e)
                {
                    // A failing hibernation check is only logged. StartupState stays unchanged and
                    // the new launch time is still saved below.
                    DebugLog.Error(this, e);
                }
            }
            else
            {
                // 旧バージョンからのアップデート直後
                StartupState = (string.IsNullOrEmpty(PreferenceUtil.Load("RecentLaunchVersion", string.Empty)))
                    ? AppStartupState.FirstLaunch  // アップデート後初起動
                    : AppStartupState.AppUpdated; // アプリケーション更新直後
            }

            //　起動日時記録を更新
            PreferenceUtil.Save("RecentLaunchDateTime", currentLaunchDateTime);
        }
        #endregion
    }
}
