/*
 * Hosts the Xamarin.Forms app as a single-task activity and turns incoming intents into app
 * actions. OnCreate sets up the Forms plugins, the page registrations, the application and a
 * notification channel. Because the activity is single-task, a later intent arrives in
 * OnNewIntent, which stores it in Intent so the following OnResume can act on it. A shared image
 * is copied into the directory for files opened from other apps and shown in the layout preview. A
 * custom-scheme link goes to the location selection page, and a URL relayed by LaunchActivity
 * opens in an external browser; each handled intent is then cleared so later resumes skip it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Provider;
using AndroidX.Lifecycle;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms.Platform;
using Java.Lang;
using Rg.Plugins.Popup;
using FENLEDEX.Android.Common;
using FENLEDEX.Android.Models.Photo;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages;
using FENLEDEX.Views.Pages.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using PathEx = FENLEDEX.Models.FileAccess.PathEx;
using PM = Android.Content.PM;
using Permission = FENLEDEX.Android.Models.Permission.Permission;
using Uri = Android.Net.Uri;

#nullable enable
namespace FENLEDEX.Android
{
    /// <summary>
    /// Single-task launch mode keeps one instance, so an intent sent while it exists reaches
    /// OnNewIntent instead of OnCreate. The filters accept views of the app's own scheme, browsable
    /// links with the canonicspl scheme, and shares of the listed image MIME types.
    /// </summary>
    [Activity(Name = "jp.co.selnevel.ic.photolayout.MainActivity", Label = "@string/App_Name_Short", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = PM.ConfigChanges.Orientation | PM.ConfigChanges.ScreenSize, Exported = true, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { Intent.ActionView }, Label = "@string/App_Name_Short", Categories = new[] { Intent.CategoryDefault }, DataScheme = "jp.co.selnevel.ic.photolayout")]
    //ムービー拡張子（.m4v）は通信中だとWebページ閲覧アプリに関連付けられてしまい、.avi や.wmv形式も開けないので、拡張子の記載はしない
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "canonicspl")]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeTypes = new[] { "image/jpeg", "image/png", "image/heif", "image/heic", "image/jpg" })]
    public class MainActivity : FormsAppCompatActivity
    {
        // Whoever waits on the Wi-Fi panel must assign this before starting the panel with request
        // code Panel_Wifi, because OnActivityResult completes whatever is stored here.
        public TaskCompletionSource<bool>? WifiPanelCompletionSource { get; set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Forms.Init(this, savedInstanceState);
            OnBackPressedDispatcher.AddCallback(this, new BackPressedCallback(this));
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();
            CachedImageRenderer.Init(true);
            // The image cache is cleared only on a fresh start; a restore from saved state keeps
            // it.
            if (savedInstanceState == null)
            {
                ImageService.Instance.InvalidateCacheAsync(CacheType.All);
            }
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Popup.Init(this);
            ToolbarResource = Resource.Layout.toolbar;
            // Both branches lock the screen to portrait. Tablets also map these two view models to
            // tablet pages, and that mapping is registered before the assembly-wide
            // RegisterViewModels call.
            if (Common.UIUtils.IsTablet())
            {
                RequestedOrientation = ScreenOrientation.Portrait;
                NavigationService.Instance.Register(typeof(LayoutPreviewViewModel), typeof(LayoutPreviewPage_Tablet));
                NavigationService.Instance.Register(typeof(WalkThroughViewModel), typeof(WalkThroughPage_Tablet));
            }
            else
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            NavigationService.Instance.RegisterViewModels(typeof(App).Assembly);
            // LoadApplication comes after all plugin and navigation setup. The soft-input setting
            // below needs the Application.Current that creating App sets.
            LoadApplication(new App());
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            Firebase.Messaging.FirebaseMessaging.Instance.AutoInitEnabled = true;
            CreateNotificationChannel();
            IsPlayServicesAvailable();
        }

        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            // Replacing Intent lets OnResume, which runs after this, handle the new intent instead
            // of the one that created the activity.
            this.Intent = intent;
        }

        protected override void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] Result resultCode, Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch ((MainActivityRequestCode)requestCode)
            {
                case MainActivityRequestCode.PERMISSIONS_CAMERA:
                case MainActivityRequestCode.PERMISSIONS_PHOTOS:
                default:
                    break;

                // Code waiting on the panel resumes with true whatever result code the panel
                // returned; every other request code is ignored here.
                case MainActivityRequestCode.Panel_Wifi:
                    WifiPanelCompletionSource?.SetResult(true);
                    break;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Intent is set to null once it has been handled, so this returns at once on later
            // resumes.
            if ((this.Intent == null))
            {
                return;
            }
            switch (this.Intent.Action)
            {
                case Intent.ActionSend:
                    Java.Lang.Object? parcelable = null;
                    string? dstPath = null;
                    // Returns inside this try still run the finally block, so the intent is
                    // cleared even when the share is refused.
                    try
                    {
                        if ((App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsIgnoringOpenFile))
                        {
                            NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Processing_OpenCanNot, LocalizeStrings.gl_OK);
                            return;
                        }
                        if ((this.Intent.Extras == null))
                        {
                            return;
                        }

#pragma warning disable CA1416
                        // OSバージョン依存部分
                        if ((int)Build.VERSION.SdkInt >= 33)
                        {
                            // From API 33 the typed overload is used, and older versions take the
                            // untyped one. If there is no stream extra, the intent's data Uri is
                            // tried instead.
                            parcelable = this.Intent.GetParcelableExtra(Intent.ExtraStream, Class.FromType(typeof(Uri)));
                        }
                        else
                        {
#pragma warning restore CA1416
                            parcelable = this.Intent.GetParcelableExtra(Intent.ExtraStream);
                        }
                        if ((parcelable == null))
                        {
                            parcelable = this.Intent.Data;
                        }

                        if ((parcelable is Uri uri))
                        {
                            // A Uri whose authority matches the one InternalFileProvider declares
                            // comes from this app itself and is ignored.
                            if (uri.Authority == "FENLEDEXProvider")
                            {
                                return;
                            }
                            var helpImageDirPath = PathEx.GetDirectoryPath(DirectoryKey.OpenFromOtherApp);
                            if (!FileEx.Exists(helpImageDirPath))
                            {
                                FileEx.CreateDirectory(helpImageDirPath);
                            }

                            var extensionText = Path.GetExtension(uri.ToString());
                            // dstFilePath holds a MIME type here, not a path. The type is tried
                            // first from the Uri's extension, then from the extension of the
                            // MediaStore display name, then from the MediaStore MIME type. Only
                            // that last step throws when no extension can be derived. For example,
                            // a Uri ending in .png whose MIME type is supported keeps ".png" and
                            // is saved as ReceivedImage.png.
                            var dstFilePath = MimeType.GetMimeType(extensionText);
                            if (!PhotoSelectionService.Instance.IsSupportImageType(dstFilePath))
                            {
                                dstFilePath = MimeType.GetMimeType(System.IO.Path.GetExtension(LocalPhotoProvider.GetDisplayNameFromMediaStore(uri)));
                                extensionText = MimeType.GetFileExtension(dstFilePath);
                                if (!PhotoSelectionService.Instance.IsSupportImageType(dstFilePath))
                                {
                                    dstFilePath = LocalPhotoProvider.GetMimeTypeFromMediaStore(uri);
                                    extensionText = MimeType.GetFileExtension(dstFilePath);
                                    if (string.IsNullOrEmpty(extensionText))
                                    {
                                        throw new System.NotSupportedException("Received Image (" + uri.ToString() + ")");
                                    }
                                }
                            }

                            // The fixed name means each share replaces the earlier file with the
                            // same extension. The old file is deleted first because File.OpenWrite
                            // does not truncate, so a shorter image would otherwise keep stale
                            // trailing bytes.
                            dstPath = System.IO.Path.Combine(helpImageDirPath, "ReceivedImage" + extensionText);
                            if (FileEx.Exists(dstPath))
                            {
                                FileEx.DeleteFile(dstPath);
                            }

                            using (var input = global::Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
                            using (var output = File.OpenWrite(dstPath))
                            {
                                input.CopyTo(output);
                            }

                            // The check runs on the copied file, so content whose type looked
                            // supported but cannot be laid out is rejected here.
                            if (!ImageUtils.IsLayoutSupportImage(dstPath))
                            {
                                throw new System.NotSupportedException("Received Image (" + dstPath + ")");
                            }

                            ApplicationLink.OpenLayoutPreview(dstPath);
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any failure, including the NotSupportedException cases above, shows the
                        // unsupported-image alert without awaiting it and removes a partly written
                        // copy. Errors during that removal are only logged.
                        _ = NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unsupported_Image, LocalizeStrings.gl_OK);
                        try
                        {
                            if (FileEx.Exists(dstPath))
                            {
                                FileEx.DeleteFile(dstPath);
                            }
                        }
                        catch (System.Exception e)
                        {
                            DebugLog.Error(this, e);
                        }
                    }
                    finally
                    {
                        // The Java object is disposed on every path.
                        parcelable?.Dispose();
                        this.Intent = null;
                    }
                    break;

                case Intent.ActionView:
                    if (this.Intent.DataString == null)
                    {
                        return;
                    }
                    // A custom-scheme link acts only while the location selection page is showing,
                    // which is reinitialized with the link as its callback URL. Otherwise the link
                    // is dropped.
                    if (this.Intent.Scheme == "canonicspl")
                    {
                        if (NavigationService.Instance.CurrentPage is PhotoLocationSelectPage)
                        {
                            var initParameta = new Dictionary<string, object>()
                            {
                                { "SourcePage", "Web"},
                                { "CallbackURL",  this.Intent.DataString}
                            };
                            (NavigationService.Instance.CurrentPage as PhotoLocationSelectPage)?.ViewModel.ReInitialize(initParameta);
                        }
                        this.Intent = null;
                    }
                    break;

                default:
                    if (this.Intent.Extras == null)
                    {
                        return;
                    }
                    // LaunchActivity forwards this extra in an intent with no action, which is why
                    // it lands in this default branch.
                    var openURL = this.Intent.Extras.GetString("OpenExternalBrowserURL");
                    if (openURL != null)
                    {
                        IsPlayServicesAvailable();
                        try
                        {
                            // The Uri constructor throws on a malformed string, and that error is
                            // logged. The browser task is not awaited and handles its own errors.
                            _ = ToFCMIntroductionCommand(new System.Uri(openURL));
                        }
                        catch (System.Exception e)
                        {
                            DebugLog.Error(this, e);
                        }
                        this.Intent = null;
                    }
                    break;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[]? permissions, [global::Android.Runtime.GeneratedEnum] PM.Permission[]? grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The result goes to the app's permission helper, if one exists, and to
            // Xamarin.Essentials, so requests pending in either can complete.
            Permission.Instance?.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// スワイプ戻る時のイベント
        /// </summary>
        private class BackPressedCallback : AndroidX.Activity.OnBackPressedCallback
        {
            private readonly MainActivity mainActivity;

            /// <summary>
            /// Passing true enables the callback from the moment it is created.
            /// </summary>
            public BackPressedCallback(MainActivity mainActivity) : base(true)
            {
                this.mainActivity = mainActivity;
            }

            // A swipe back reaches only the dispatcher: it takes the activity's own Back (popups and
            // Forms pages first), with this callback stepped aside meanwhile.
            public override void HandleOnBackPressed()
            {
                // Disabling first means any dispatch OnBackPressed makes through the dispatcher
                // skips this callback instead of re-entering it. Re-enabling afterwards lets the
                // callback catch the next back gesture.
                Enabled = false;
                mainActivity.OnBackPressed();
                Enabled = true;
            }
        }

        /// <summary>
        /// FCMの通信が利用可能かどうか
        /// </summary>
        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            // Only ConnectionResult.Success gives true; any other status, such as missing or
            // outdated Play services, gives false.
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// NotificationChannel作成(Builder.SetChannelIdで使用されるため)
        /// </summary>
        private void CreateNotificationChannel()
        {
            NotificationManager notificationManager = (NotificationManager)GetSystemService(global::Android.Content.Context.NotificationService);
            // The channel ID must match the one notifications pass to SetChannelId. Creating a
            // channel whose ID already exists does not add a second one, so repeating this on
            // every OnCreate still leaves a single channel, with its badge turned off.
            NotificationChannel channel = new NotificationChannel("General_Push_Importance_High", LocalizeStrings.gl_Notification_Channel, NotificationImportance.High);
            channel.SetShowBadge(false);
            notificationManager.CreateNotificationChannel(channel);
        }

        private async System.Threading.Tasks.Task ToFCMIntroductionCommand(System.Uri uri)
        {
            try
            {
                // The URL opens outside the app. If no browser can take it, the error is logged
                // and the user is told that none is available.
                await Browser.OpenAsync(uri, BrowserLaunchMode.External);
            }
            catch (System.Exception e)
            {
                DebugLog.Error(this, e);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_No_Available_Web_Browser, LocalizeStrings.gl_OK);
            }
        }
    }
}
