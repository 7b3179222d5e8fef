/*
 * Android implementation of IApplicationLinkManager, registered with the Xamarin.Forms dependency
 * service, for working with other installed apps. It checks whether an app can be launched by
 * asking PackageManager which activities resolve a probe intent, opens store pages, and reads the
 * published app version by fetching the store's web page and parsing it. It sends images to the
 * CPIS app as FileProvider content URIs under the FENLEDEXProvider authority. A share dialog
 * either copies an image into the export folder, through MediaStore on Android 10 and later or by
 * a direct file copy before that, or hands the image to the system chooser. Most members launch
 * from the activity found through FENLEDEXApplication.CurrentActivity.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using AndroidX.Core.Content;
using Java.IO;
using Java.Util;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Resources.Localize;
using FileNotFoundException = System.IO.FileNotFoundException;
using MediaStore = Android.Provider.MediaStore;
using PackageInfoFlags = Android.Content.PM.PackageInfoFlags;
using View = Android.Views.View;
using Uri = Android.Net.Uri;
using Android.OS;
using FENLEDEX.Android.Models.FileAccess;
using System.Collections.Generic;
using Android.Media;
using File = System.IO.File;
using FileEx = FENLEDEX.Models.FileAccess.FileEx;
using PathEx = FENLEDEX.Models.FileAccess.PathEx;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.ApplicationLink.ApplicationLinkManager))]

namespace FENLEDEX.Android.Models.ApplicationLink
{
    /// <summary>
    /// アプリケーション連携クラス(SPLのみ)
    /// </summary>
    public class ApplicationLinkManager : IApplicationLinkManager
    {
        #region プライベート メンバー

        // 状態取得可能なURLスキーム
        public const string URLSchemeFENLEDEX = "jp.co.selnevel.ic.photolayout";
        // プリント代行Mobile連携に必要なコンテンツプロバイダ
        public const string ContentProviderFENLEDEX = "FENLEDEXProvider";

        /// <summary>
        /// Request codes passed to StartActivityForResult, so a returning result can be matched to
        /// the CPIS launch or to the share chooser.
        /// </summary>
        public const int RequestCodeCPIS = 1;
        public const int RequestCodeActionSend = 2;

        // CP+連携のためのパッケージ名
        private const string PackageNameCPIS = "jp.co.selnevel.bsd.ad.pixmaprint";
        // CP+連携のためのクラス名
        private const string ClassNameCPIS = "jp.co.selnevel.bsd.ad.pixmaprint.EulaActivity";
        // CP+連携のためのURLスキーム
        private const string URLSchemeCPISPhotos = "canonij1photos://";

        // 連携アプリケーションの情報を取得するためのApp Store/Google Play のアプリ情報URL(CP+用)
        private const string StoreURLCPIS = "market://details?id=jp.co.selnevel.bsd.ad.pixmaprint";
        // 連携アプリケーションの情報を取得するためのApp Store/Google Play のアプリ情報URL(FENLEDEX)
        private const string StoreURLSPL = "market://details?id=jp.co.selnevel.ic.photolayout";
        // ストアのアプリ詳細ページ(Web): FENLEDEXの公開バージョンを取得する(StoreURLSPLと同じ ?id= を付ける)
        private static readonly string StorePageURL = FENLEDEX.Constants.AddressSettings.Get("FENLEDEX_STORE_URL", "https://play.google.com/store/apps/details");

        // ファームアップ用ダミー連携アプリケーション確認用URLスキーム
        private const string URLSchemeFirmupDummy = "fenledex-staging-firmup://";

        #endregion

        #region 公開メソッド(極力ここには)

        /// <summary>
        /// 対象アプリケーションが起動可能か確認
        /// </summary>
        /// <param name="app">対象アプリケーション</param>
        /// <returns>対象アプリケーションが起動可能かどうか true:起動可能 false:起動不可</returns>
        public Task<CanOpenApplicationStatus> CanOpenApplication(LinkApplication app)
        {
            // Unknown stays the result for None, for any unlisted value and for any exception
            // thrown by the probe.
            CanOpenApplicationStatus result = CanOpenApplicationStatus.Unknown;

            try
            {
                switch (app)
                {
                    case LinkApplication.CPIS:
                        // The CPIS app is probed with a send-multiple action on its photos scheme,
                        // and the dummy app with a view action on its scheme.
                        result = ExistURLScheme(Intent.ActionSendMultiple, URLSchemeCPISPhotos);
                        break;

                    case LinkApplication.FENLEDEXDummy:
                        result = ExistURLScheme(Intent.ActionView, URLSchemeFirmupDummy);
                        break;

                    case LinkApplication.None:
                    default:
                        break;
                }
            }
            catch
            {
                result = CanOpenApplicationStatus.Unknown;
            }

            // All work is synchronous; the value is wrapped in a completed task to fit the
            // interface.
            return Task.FromResult(result);
        }

        /// <summary>
        /// アプリケーションストアを開く
        /// </summary>
        /// <param name="app">対象アプリケーション</param>
        /// <returns>True : 成功 / False : 失敗</returns>
        public Task<bool> OpenApplicationStore(LinkApplication app)
        {
            var result = true;

            try
            {
                // For None or any unlisted value, url stays null. Any exception while building or
                // starting the intent, including a missing current activity, turns the result into
                // false.
                string url = default;
                switch (app)
                {
                    case LinkApplication.CPIS:
                        url = StoreURLCPIS;
                        break;

                    // This method handles FENLEDEX, whereas CanOpenApplication handles
                    // FENLEDEXDummy.
                    case LinkApplication.FENLEDEX:
                        url = StoreURLSPL;
                        break;

                    case LinkApplication.None:
                    default:
                        break;
                }

                using (var intent = new Intent(Intent.ActionView, Uri.Parse(url)))
                {
                    (Application.Context as FENLEDEXApplication).CurrentActivity.StartActivity(intent);
                }
            }
            catch
            {
                result = false;
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Returns true without doing anything on Android.
        /// </summary>
        public Task<bool> OpenOSSettingsFENLEDEX()
        {
            // Android現状未使用
            return Task.FromResult(true);
        }

        public Version GetStoreAppVersionFENLEDEX()
        {
            // The store's details page of the app shows its current version (itemprop="softwareVersion").
            // A page that can't be read or shows no version gives null (unknown): no version-up notice.
            try
            {
                using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // The query part of StoreURLSPL, from '?' onward, is appended to the web page
                    // address. The call blocks the caller until the page arrives or the 10-second
                    // timeout ends it.
                    string page = client.GetStringAsync(StorePageURL + StoreURLSPL.Substring(StoreURLSPL.IndexOf('?'))).GetAwaiter().GetResult();
                    // The capture takes the first run of digits and dots after the tag that holds
                    // the softwareVersion attribute; for example, a tag followed by " 2.3.1"
                    // captures "2.3.1".
                    var match = System.Text.RegularExpressions.Regex.Match(page, "itemprop=\"softwareVersion\"[^>]*>\\s*([0-9.]+)");
                    // Version.TryParse needs two to four numeric parts, so "2.3.1" parses, while
                    // "2" or "2.3." gives null, just as a failed match does.
                    return match.Success && Version.TryParse(match.Groups[1].Value, out Version version) ? version : null;
                }
            }
            catch (Exception ex)
            {
                // Network, timeout and parse failures are logged, and null is returned instead of
                // being thrown.
                DebugLog.Error(this, ex);
                return null;
            }
        }

        /// <summary>
        /// CP+を起動して画像を渡す
        /// </summary>
        /// <param name="images">画像データ配列</param>
        /// <param name="cancelToken">処理キャンセルトークン</param>
        public void OpenCPIS(HistoryImage[] images, CancellationToken? cancelToken = null)
        {
            // Only a null array is checked here; an empty array is rejected by GetExtraFilesURI.
            if (images == null) { throw new ArgumentNullException(nameof(images)); }

            global::Android.Net.Uri[] files;
            try
            {
                // Cancellation and provider failures from URI creation are logged here and then
                // rethrown to the caller.
                files = GetExtraFilesURI(images.Cast<IBaseImage>().ToArray(), cancelToken);
            }
            catch (Exception ex)
            {
                // 引数内にnullやcancelが含まれる場合への考慮
                DebugLog.Error(this, ex);
                throw;
            }

            // Declared outside the try so the finally block can dispose the Java list and its
            // items whether the launch succeeds or fails.
            ArrayList array = null;
            try
            {
                // 処理キャンセルチェック
                cancelToken?.ThrowIfCancellationRequested();

                // The using declaration disposes the intent when the try block ends, after the
                // activity has been started.
                using var intent = new Intent(Intent.ActionSendMultiple);
                intent.SetType("image/jpeg");

                array = new ArrayList();
                // The URIs are put into a Java ArrayList because the stream extra of a
                // send-multiple intent takes a list of URIs.
                foreach (Uri item in files)
                {
                    array.Add(item);
                }
                intent.PutExtra(Intent.ExtraStream, array);

                // Lets the receiving app read the content URIs without holding storage permission
                // itself.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);

                intent.SetFlags(ActivityFlags.MultipleTask);
                intent.SetFlags(ActivityFlags.NewTask);

                // An explicit package and class name make the intent go only to that activity
                // rather than to any matching app.
                intent.SetClassName(PackageNameCPIS, ClassNameCPIS);
                (Application.Context as FENLEDEXApplication).CurrentActivity.StartActivityForResult(intent, RequestCodeCPIS);
            }
            catch (Exception ex)
            {
                // AndroidConfigurationExceptionの考慮
                DebugLog.Error(this, ex);
                throw;
            }
            finally
            {
                // The Java wrappers are released once the intent has been handed over, or after a
                // failure.
                if (array != null)
                {
                    foreach (var item in array.ToArray())
                    {
                        item.Dispose();
                    }

                    array.Dispose();
                }
            }
        }

        /// <summary>
        /// 共有メニューを開く
        /// </summary>
        /// <param name="targetPath">画像パス</param>
        /// <param name="fview">対象のView</param>
        public void OpenShareMenu(string targetPath, Xamarin.Forms.View fview)
        {
            // An empty path is rejected the same way as null.
            if (string.IsNullOrEmpty(targetPath)) { throw new ArgumentNullException(nameof(targetPath)); }

            // End runs in the finally block as soon as ShowSelectionDialog returns, which happens
            // once the dialog is shown, not after the user picks an item.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            try
            {
                ShowSelectionDialog(targetPath);
            }
            catch (Exception ex)
            {
                // Errors while building or showing the dialog are logged and swallowed, so the
                // caller sees no exception.
                DebugLog.Error(this, ex);
            }
            finally
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }
        #endregion

        #region プライベートメソッド

        /// <summary>
        /// Intentに設定した内容でアプリケーションが動作可能か調査する
        /// </summary>
        /// <param name="intent">configureに設定した内容が設定されているIntent</param>
        /// <returns>true:動作確認完了false:動作不可</returns>
        private static bool CanOpenIntent(Intent intent)
        {
            var canOpen = false;

            if (intent != null)
            {
                PackageManager pm = global::Android.App.Application.Context.PackageManager;
                IList<ResolveInfo> queryIntentActivities = null;
                // On Android 13 and later, the flags go through the ResolveInfoFlags overload;
                // older versions use the int-flag overload, which is marked obsolete, with the
                // warning suppressed.
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
                {
                    queryIntentActivities = pm.QueryIntentActivities(intent,
                        PackageManager.ResolveInfoFlags.Of((long)PackageInfoFlags.MatchAll));
                }

#pragma warning disable 0618
                else
                {
                    queryIntentActivities = pm.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
                }
#pragma warning restore 0618

                // True when at least one activity resolves the intent; a null intent gives false.
                if (queryIntentActivities.Count > 0)
                {
                    canOpen = true;
                }
            }

            return canOpen;
        }

        /// <summary>
        /// 添付ファイルのURIリストを作成
        /// </summary>
        /// <param name="images">画像情報を含んだIBaseImageを継承したインスタンスの配列</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>URIの配列</returns>
        private global::Android.Net.Uri[] GetExtraFilesURI(IBaseImage[] images, CancellationToken? cancelToken = null)
        {
            // An empty array throws the same ArgumentNullException as null.
            if (images == null || images.Length == 0)
            {
                throw new ArgumentNullException(nameof(images));
            }

            global::Android.Net.Uri[] result;
            try
            {
                // The list starts at capacity 0 and grows as entries are added; each path must lie
                // under a directory that the provider configuration for authority "FENLEDEXProvider"
                // exposes, otherwise GetUriForFile throws.
                var list = new List<global::Android.Net.Uri>(0);

                foreach (var item in images)
                {
                    // 処理キャンセルチェック
                    cancelToken?.ThrowIfCancellationRequested();

                    var file = new Java.IO.File(item.Path);
                    // Turns the file path into a content URI under the FENLEDEXProvider authority,
                    // so other apps receive a grantable URI rather than a raw path.
                    var fileProvider = AndroidX.Core.Content.FileProvider.GetUriForFile(global::Android.App.Application.Context, ContentProviderFENLEDEX, file);
                    list.Add(fileProvider);
                }

                result = list.ToArray();
            }
            catch (Exception ex)
            {
                // セキュリティ上の制約などファイル読み取り異常の考慮
                DebugLog.Error(this, ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// 共有先選択ダイアログを表示する
        /// </summary>
        /// <param name="targetPath">画像パス</param>
        private void ShowSelectionDialog(string targetPath)
        {
            try
            {
                // Not cancelable, so the dialog closes only through the Cancel button or by
                // choosing an item.
                AlertDialog.Builder builder = new AlertDialog.Builder((Application.Context as FENLEDEXApplication).CurrentActivity);
                builder.SetCancelable(false);
                // The empty handler simply lets the button dismiss the dialog.
                builder.SetNegativeButton(LocalizeStrings.gl_Cancel, (sender,e) =>
                {
                });
                builder.SetTitle(LocalizeStrings.gl_Preview_Share_Title);
                string[] items = {
                LocalizeStrings.gl_Preview_Share_SaveImage,
                LocalizeStrings.gl_Preview_Share_OpenIn
                };

                // e.Which is the index into items: 0 saves the image and 1 opens the share
                // chooser. SaveLayoutImage catches its own exceptions, so this async handler does
                // not throw.
                builder.SetItems(items, async (sender, e) =>
                {
                    switch (e.Which)
                    {
                        case 0:
                            await SaveLayoutImage(targetPath);
                            break;
                        case 1:
                            OpenIn(targetPath);
                            break;
                        default:
                            break;
                    }
                });

                AlertDialog dialog = builder.Create();
                dialog.Show();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// レイアウトシート画像を端末に保存する
        /// </summary>
        /// <param name="srcPath">シート画像</param>
        private async Task SaveLayoutImage(string srcPath)
        {
            try
            {
                // The progress dialog goes up before the copy runs on a worker thread, and every
                // exit path below dismisses it before showing a message.
                await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Export_Processing, null, false);

                await Task.Run(() =>
                {
                    // ファイルをPictureフォルダへコピーし共有場所を生成
                    // もしPictureにExpoｒｔパスがない想定し初期化
                    DateTime currentDateTime = DateTime.UtcNow;
                    string tmpNewFileName = "";
                    try
                    {
                        // The UTC timestamp becomes 16 digits (year, month, day, hour, minute,
                        // second and hundredths) followed by ".jpg".
                        tmpNewFileName = currentDateTime.ToString("yyyyMMddHHmmssff") + ".jpg";
                    }
                    // フォーマットエラー例外を拾い、カルチャーインストにしてみる
                    catch (Exception e)
                    {
                        // If formatting with the current culture throws, the same pattern is
                        // retried with the invariant culture.
                        tmpNewFileName = currentDateTime.ToString("yyyyMMddHHmmssff", CultureInfo.InvariantCulture) + ".jpg";
                    }

                    // The copy and scan happen only when this yields a non-empty path; otherwise
                    // nothing is written, and the completion message is still shown.
                    string targetPath = PathEx.UniquePath(ImagePathUtils.PathCombine(PathEx.GetDirectoryPath(DirectoryKey.EXPORT), tmpNewFileName));

                    if (!string.IsNullOrEmpty(targetPath))
                    {
                        CopyShareImageToExternalStorage(srcPath, targetPath);
                        // Asks the media scanner to index the new file so it shows up in gallery
                        // apps; no completion callback is used.
                        MediaScannerConnection.ScanFile(global::Android.App.Application.Context, new string[] { targetPath }, null, null);
                    }
                });

                await NavigationService.Instance.DissmissProgressDialog(false);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Export_Complete, LocalizeStrings.gl_OK);
            }
            catch (System.IO.IOException e)
            {
                // IOException is reported as lack of space, and every other exception as an
                // unknown error.
                await NavigationService.Instance.DissmissProgressDialog(false);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Not_Enough_Space, LocalizeStrings.gl_OK);
            }
            catch (Exception e)
            {
                await NavigationService.Instance.DissmissProgressDialog(false);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
            }
        }

        /// <summary>
        /// シェア用経路(ExternalStorage)へファイルをコピーする
        /// </summary>
        /// <param name="srcFilePath">シート画像</param>
        /// <param name="destFilePath">保存先パス</param>
        private void CopyShareImageToExternalStorage(string srcFilePath, string destFilePath)
        {
            // Empty or null paths are rejected with InvalidDataException before any file is
            // opened.
            if (String.IsNullOrEmpty(srcFilePath))
            {
                throw new System.IO.InvalidDataException(nameof(srcFilePath));
            }
            if (String.IsNullOrEmpty(destFilePath))
            {
                throw new System.IO.InvalidDataException(nameof(destFilePath));
            }


            // FileShare.ReadWrite lets the source stay open elsewhere while it is read.
            using (var sFs = System.IO.File.Open(srcFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                // On Android 10 and later, the file is written through MediaStore: the destination
                // path is split into a relative directory and a file name, which become the new
                // row's columns.
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Q)
                {
                    string volumeName;
                    string relativePath;
                    ImagePathUtils.SeparateVolumeFromRelativePath(destFilePath, out volumeName, out relativePath);

                    string saveDir;
                    string saveFileName;
                    ImagePathUtils.SeparateDirAndFileNameFromPath(relativePath, out saveDir, out saveFileName);

                    string mimeType = "image/jpeg";

                    using (var value = new ContentValues())
                    {
                        value.Put(MediaStore.IMediaColumns.RelativePath, saveDir);
                        value.Put(MediaStore.IMediaColumns.DisplayName, saveFileName);
                        value.Put(MediaStore.IMediaColumns.MimeType, mimeType);
                        // IsPending hides the new entry from other apps until the copy is done;
                        // the Update after the copy clears it.
                        value.Put(MediaStore.IMediaColumns.IsPending, true);

                        // The row is inserted into the images collection of the primary external
                        // volume, and its output stream receives the bytes.
                        using (var contentUri = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternalPrimary))
                        {
                            var contentResolver = global::Android.App.Application.Context.ContentResolver;
                            using (global::Android.Net.Uri destUri = contentResolver.Insert(contentUri, value))
                            {
                                using (var outputStream = contentResolver.OpenOutputStream(destUri))
                                {
                                    sFs.CopyTo(outputStream);
                                    value.Put(MediaStore.IMediaColumns.IsPending, false);
                                    contentResolver.Update(destUri, value, null, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Before Android 10, the target directory is created if absent, and
                    // File.Create makes the file or overwrites one already there.
                    var dp = System.IO.Path.GetDirectoryName(destFilePath);
                    if (!FileEx.Exists(dp))
                    {
                        FileEx.CreateDirectory(dp);
                    }
                    using (var dFs = System.IO.File.Create(destFilePath))
                    {
                        sFs.CopyTo(dFs);
                    }
                }
            }
        }


        /// <summary>
        /// "○○に付属"でファイルを共有する
        /// </summary>
        /// <param name="targetPath">シート画像</param>
        private void OpenIn(string targetPath)
        {
            try
            {
                // The file, URI and intents are Java wrappers that are disposed once the chooser
                // has been started.
                using (var file = new Java.IO.File(targetPath))
                using (var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(global::Android.App.Application.Context, ContentProviderFENLEDEX, file))
                using (var sendIntent = new Intent(Intent.ActionSend))
                {
                    sendIntent.SetType("image/jpeg");

                    // シートファイルを添付
                    sendIntent.PutExtra(Intent.ExtraStream, uri);

                    // URI permissionの設定
                    // See: http://developer.android.com/reference/android/content/Intent.html#FLAG_GRANT_READ_URI_PERMISSION
                    sendIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

                    // 処理の戻り方指定
                    sendIntent.SetFlags(ActivityFlags.MultipleTask);
                    sendIntent.SetFlags(ActivityFlags.NewTask);

                    // The chooser wraps the send intent, but the check below tests the inner send
                    // intent, so the chooser opens only when some activity accepts a single JPEG
                    // send.
                    using (var intent = Intent.CreateChooser(sendIntent, LocalizeStrings.gl_Preview_Share_Description))
                    {
                        if (CanOpenIntent(sendIntent))
                        {
                            (Application.Context as FENLEDEXApplication).CurrentActivity.StartActivityForResult(intent, RequestCodeActionSend);
                        }
                        else { DebugLog.Info(this, "Not Found Available Application."); }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// URL SCHEME存在確認
        /// </summary>
        /// <param name="intentAction">インテントのアクション</param>
        /// <param name="scheme">URLスキーム</param>
        /// <returns>確認結果</returns>
        private CanOpenApplicationStatus ExistURLScheme(string intentAction, string scheme)
        {
            // Exceptions from the query are not caught here; CanOpenApplication maps them to
            // Unknown.
            CanOpenApplicationStatus result = CanOpenApplicationStatus.Unknown;

            PackageManager pm = global::Android.App.Application.Context.PackageManager;
            using (Intent prIntent = new Intent(intentAction, Uri.Parse(scheme)))
            {
                IList<ResolveInfo> queryIntentActivities = null;
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Tiramisu)
                {
                    queryIntentActivities = pm.QueryIntentActivities(prIntent,
                        PackageManager.ResolveInfoFlags.Of((long)PackageInfoFlags.MatchAll));
                }

#pragma warning disable 0618
                else
                {
                    queryIntentActivities = pm.QueryIntentActivities(prIntent, PackageInfoFlags.MatchAll);
                }
#pragma warning restore 0618
                // True when any activity resolves the probe intent, and Error when none does or
                // the list is null.
                if (queryIntentActivities != null && queryIntentActivities.Count > 0)
                {
                    result = CanOpenApplicationStatus.True;
                }
                else
                {
                    result = CanOpenApplicationStatus.Error;
                }
            }
            return result;
        }
        #endregion

    }
}
