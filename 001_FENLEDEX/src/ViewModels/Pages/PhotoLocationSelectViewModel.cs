/*
 * Builds the grouped list of local and cloud photo sources for the photo-source selection page. It
 * shows how many photos in the shared temporary selection come from each source, and routes a
 * tapped source either to the local album page or through the cloud flow. The cloud flow can pass
 * through the terms page or a login browser, and it resumes in ReInitialize when the app returns
 * with SourcePage set to Terms or Web. That later step reuses _sourceLocation, which
 * OnItemSelected stored earlier. Voice-interaction ignoring is bracketed by Begin/End calls, and
 * the Begin made before the login browser opens is ended by OnAppearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.Library.CloudLinkService;
using FENLEDEX.Library.Log;
using FENLEDEX.Models;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages.Base;
using FENLEDEX.Views.Pages;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    public class PhotoLocationSelectViewModel : BasePhotoViewModel
    {
        #region Constants

        /// <summary>
        /// The value under this key drives both entry points: Initialize only tests it against
        /// PaperSetting, and ReInitialize acts only on Terms and Web.
        /// </summary>
        public const string InitializeParamSourcePageKey = "SourcePage";
        public const string InitializeParamSourcePageTerms = "Terms";
        public const string InitializeParamSourcePageWeb = "Web";

        public const string InitializeParamSourcePageHome = "Home";
        public const string InitializeParamSourcePagePaperSetting = "PaperSetting";
        public const string InitializeParamSourcePageIdPhotoSizeSelect = "IdPhotoSizeSelect";
        public const string InitializeParamSourcePageLayoutPreview = "LayoutPreview";

        /// <summary>
        /// The terms result arrives as the string "1" or "0"; ReInitialize continues the cloud flow
        /// only when it equals the Agree value, and any other value leaves the page as it is.
        /// </summary>
        public const string InitializeParamTermsResultKey = "TermsResult";
        public const string InitializeParamTermsResultAgree = "1";
        public const string InitializeParamTermsResultDisagree = "0";

        /// <summary>
        /// Holds the callback URL string that ReInitialize parses into a Uri; a value that fails to
        /// parse counts as a failed login.
        /// </summary>
        public const string InitializeParamCallbackURLKey = "CallbackURL";

        /// <summary>
        /// When true, cancelling leaves without the confirmation prompt, and the temporary
        /// selection and downloaded images are not cleared.
        /// </summary>
        public const string InitializeParamIsSkipConfirmCancelPhotosKey = "IsSkipConfirmCancelPhotos";

        // 戻るボタンを無効にする(クラウド写真選択画面出現を抑止する)
        public const string InitializeParamEnableBackButtonKey = "EnableBackButton";

        #endregion

        #region Fields

        /// <summary>
        /// Starts as an empty ObservableCollection, but UpdateLocations and
        /// UpdateLocationsSelectedCount replace it with a new List each time.
        /// </summary>
        private IEnumerable<PhotoLocationGroup> _locations;

        private ICommand _itemSelectedCommand;

        private string _sourcePage;

        private bool _isSkipConfirmCancelPhotos;

        /// <summary>
        /// Set to true just before the login browser opens. The next OnAppearing then calls
        /// EndIgnoringOpenVoiceInteraction instead of ClearIgnoringOpenVoiceInteraction and resets
        /// the flag.
        /// </summary>
        private bool _isCloudLinkBrowserClosedAfterAppearing;

        #endregion

        #region Properties

        public IEnumerable<PhotoLocationGroup> Locations {
            get { return _locations; }
            set { SetProperty(ref _locations, value); }
        }

        public ICommand ItemSelectedCommand {
            get {
                // Created on first access and reused afterwards; each invocation awaits
                // OnItemSelected with the tapped PhotoLocation.
                return _itemSelectedCommand
                    ?? (_itemSelectedCommand = new AsyncDelegateCommand<PhotoLocation>(OnItemSelected));
            }
        }

        /// <summary>
        /// Starts true, but Initialize sets it to false unless the parameter dictionary holds the
        /// key with a true value. A non-null parameter without the key therefore disables back
        /// handling, while a null parameter keeps it enabled.
        /// </summary>
        private bool _enableBackButton = true;

        #endregion


        public PhotoLocationSelectViewModel() : base()
        {
            Title = LocalizeStrings.gl_PhotoLocation_Title;
            _locations = new ObservableCollection<PhotoLocationGroup>();
        }

        //
        // ViewModelBase
        //

        public override void Initialize(object param)
        {
            base.Initialize(param);

            // With a null parameter, _sourcePage stays unset, the temporary selection is not
            // prepared and no Cancel button is installed.
            if (param == null) {
                return;
            }

            // The cast throws if param is not a Dictionary<string, object>. The indexer on the
            // next line throws if the SourcePage key is absent, because the null-conditional only
            // guards a null dictionary.
            var paramDict = (Dictionary<string, object>)param;
            _sourcePage = (string)paramDict?[InitializeParamSourcePageKey];

            // A missing key yields false; the value must be a boxed bool, or the cast throws.
            _isSkipConfirmCancelPhotos = paramDict.ContainsKey(InitializeParamIsSkipConfirmCancelPhotosKey) &&
                                         (bool)paramDict[InitializeParamIsSkipConfirmCancelPhotosKey];

            _enableBackButton = paramDict.ContainsKey(InitializeParamEnableBackButtonKey) &&
                                (bool)paramDict[InitializeParamEnableBackButtonKey];

            // When coming back from the paper setting page, the existing temporary selection and
            // header are kept unchanged.
            if (_sourcePage != InitializeParamSourcePagePaperSetting) {

                // In swap mode the temporary list starts empty. Otherwise it is a new collection
                // holding the current SelectedPhotos, so additions and removals here do not touch
                // SelectedPhotos itself.
                if (PhotoSelectionService.Instance.SwappingPhoto != null) {
                    PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
                }
                else {
                    // SelectedPhotos から TempSelectedPhotos にコピー。
                    PhotoSelectionService.Instance.TempSelectedPhotos = new ObservableCollection<IPhoto>(
                        PhotoSelectionService.Instance.SelectedPhotos);
                }

                //
                // ヘッダー初期化
                //
                LeftBarButtonItem = new BarButtonItem {
                    TitleText = LocalizeStrings.gl_Cancel,
                    Click = OnCancelSelection
                };
            }
        }

        /// <summary>
        /// Runs when this page is returned to with new parameters, continuing a cloud flow that
        /// OnItemSelected began with _sourceLocation.
        /// </summary>
        public override async void ReInitialize(object param)
        {
            base.ReInitialize(param);

            if (param == null) {
                return;
            }

            var paramDict = (Dictionary<string, object>)param;
            _sourcePage = (string)paramDict?[InitializeParamSourcePageKey];

            if (_sourcePage == InitializeParamSourcePageTerms) {

                // 利用規約結果取得
                if ((string)paramDict?[InitializeParamTermsResultKey] ==
                    InitializeParamTermsResultAgree) {

                    // 利用条件に同意したら一時クレデンシャルを使用可能に
                    _cloudPhotoProvider?.TermsAgreed();

                    // Repeats the login-or-fetch step of OnItemSelected, but here every failure,
                    // including those thrown by NeedsCloudLinkLogin, ends the indicator and shows
                    // the connection-failed message.
                    try {
                        await OnIndicatorStart();

                        // ログイン処理が必要かどうか
                        Uri url = null;
                        // The login check runs on a worker thread and fills url through the
                        // captured local, so the browser below opens the URL the provider
                        // returned.
                        var isLoginRequired = await Task.Run(() => NeedsCloudLinkLogin(ref url));
                        if (isLoginRequired) {
                            await OnIndicatorEnd();

                            // クラウドログイン画面表示
                            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
                            // Set before OpenAsync so that the OnAppearing after the browser
                            // closes ends the Begin call just above.
                            _isCloudLinkBrowserClosedAfterAppearing = true;

                            await DependencyService.Get<ICloudLinkBrowser>().OpenAsync(url);
                        }
                        else {
                            // 写真リスト取得 & 画面遷移
                            await GetCloudPhotosAndToNextPage(
                                _sourceLocation.Id,
                                string.Empty,
                                _sourceLocation.DisplayTitle);
                        }
                    }
                    catch (Exception ex) {
                        DebugLog.Error(this, ex);

                        // On the login path the indicator was already ended before the browser
                        // opened, so this call covers failures before that point or during the
                        // photo fetch.
                        await OnIndicatorEnd();
                        await NavigationService.Instance.DisplayAlertAsync(
                            LocalizeStrings.ms_WebService_Connect_Failed, LocalizeStrings.gl_OK);
                    }
                }
            }
            else if (_sourcePage == InitializeParamSourcePageWeb) {

                // ブラウザーを閉じる
                await DependencyService.Get<ICloudLinkBrowser>().CloseAsync();

                // クラウドアカウントログイン結果取得
                var result = (string)paramDict?[InitializeParamCallbackURLKey];

                // ログイン成功していること
                var isLoginSuccessed = false;
                try {
                    // A null or malformed callback string makes the Uri constructor throw; the
                    // exception is logged and the result stays false.
                    isLoginSuccessed = CloudLinkService.IsCallbackStatsCodeSuccess(new Uri(result));
                }
                catch (Exception ex) {
                    DebugLog.Error(this, ex);
                }

                if (isLoginSuccessed) {
                    // 写真リスト取得 & 画面遷移
                    await GetCloudPhotosAndToNextPage(
                        _sourceLocation.Id,
                        string.Empty,
                        _sourceLocation.DisplayTitle);
                }
                else {
                    // Logs the raw callback string so a failed status can be inspected.
                    DebugLog.Error(this, null, "Callback URI : " + result);

                    await NavigationService.Instance.DisplayAlertAsync(
                        LocalizeStrings.ms_WebService_Connect_Failed, LocalizeStrings.gl_OK);
                }
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Called without arguments, so the cloud group comes from the provider's locally held
            // service list, or from EnumCloudLocations when that list is empty.
            UpdateLocations();

            // Counts must be refreshed after UpdateLocations, because it builds new groups from
            // the providers.
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
            UpdateLocationsSelectedCount();

            if (_isCloudLinkBrowserClosedAfterAppearing) {

                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
                _isCloudLinkBrowserClosedAfterAppearing = false;
            }
            else {
                // When the browser flag is not set, any pending ignore state is cleared instead of
                // being ended.
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        public override bool? OnBackButtonPressed()
        {
            // While a popup is shown, the press is consumed without cancelling the selection.
            if (NavigationService.Instance.IsDisplayingPopup) {

                // ポップアップ中はポップアップを閉じるのみ（ページを戻さない）
                return true;
            }

            // Both branches return true, so with back handling disabled the press does nothing
            // here.
            if (_enableBackButton) {

                OnCancelSelection();
            }

            return true; // default true;
        }

        public override void OnSleep()
        {
            base.OnSleep();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Recounts on resume, because the temporary selection may have changed while the app
            // was asleep.
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
            UpdateLocationsSelectedCount();
        }

        //
        // メソッド
        //

        private async Task DoBack()
        {
            // 戻る操作
            switch (NavigationState) {
                // The way back follows how this page was opened; NavigationState.None leaves the
                // page in place.
                case NavigationState.Push:
                    await PopAsync();
                    break;

                case NavigationState.Modal:
                    await PopModalAsync();
                    break;

                case NavigationState.None:
                    break;
            }
        }

        /// <summary>
        /// Used as the Cancel button handler and by the back button. Voice interaction is ignored
        /// for the whole confirmation and navigation.
        /// </summary>
        private async void OnCancelSelection()
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            var isBackPossible = true;
            // The prompt appears only when there is something to discard and skipping is off.
            // Answering No keeps the selection and stays on the page.
            if (!_isSkipConfirmCancelPhotos
                && PhotoSelectionService.Instance.TempSelectedPhotos.Count > 0) {

                var result = await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_Confirm_Deselect_All_Photos,
                    LocalizeStrings.gl_Yes,
                    LocalizeStrings.gl_No);

                if (result) {
                    PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
                    // Downloaded cloud images are cleared together with the selection they
                    // belonged to.
                    CloudPhotoProvider.ClearDownloadImage();
                }
                else {
                    isBackPossible = false;
                }
            }

            if (isBackPossible) {
                await DoBack();
            }

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        private void UpdateLocations(IEnumerable<PhotoLocation> cloudServices = null)
        {
            var newGroups = new List<PhotoLocationGroup>();

            var localLocations = _localPhotoProvider?.EnumLocalLocations();
            // A null or empty local list produces no local group, so the web service group can be
            // the only one shown.
            if (localLocations?.Any() ?? false) {

                var localGroup = new PhotoLocationGroup(LocalizeStrings.gl_PhotoLocation_Local_Header);
                foreach (var location in localLocations) {
                    localGroup.Add(location);
                }
                newGroups.Add(localGroup);
            }

            // Web services
            var cloudGroup = new PhotoLocationGroup(LocalizeStrings.gl_PhotoLocation_WebService_Header);

            // An explicit list from OnGetCloudServices takes precedence over the provider's
            // locally held service list.
            if (cloudServices?.Any() ?? false) {

                foreach (var service in cloudServices) {
                    cloudGroup.Add(service);
                }
                newGroups.Add(cloudGroup);
            }
            else {

                var services = _cloudPhotoProvider?.EnumCloudServicesFromLocal();
                // The locally held service list is preferred, and EnumCloudLocations is used only
                // when it is empty.
                if (!services.Any()) {
                    services = _cloudPhotoProvider?.EnumCloudLocations();
                }

                if (services.Any()) {
                    foreach (var service in services) {
                        cloudGroup.Add(service);
                    }

                    newGroups.Add(cloudGroup);
                }
            }

            // ここでUIの内容が一度に更新される
            Locations = newGroups;
        }

        private void UpdateLocationsSelectedCount()
        {
            // Only the list is copied; the groups and PhotoLocation objects are the same
            // instances, so SelectedCount is written onto the objects already bound to the UI.
            var localLocations = new List<PhotoLocationGroup>(Locations);
            foreach (var group in localLocations) {
                foreach (var location in group) {
                    // Matches photos to locations by Id. For example, three temporary photos with
                    // LocationId "A" and one with "B" give location A a count of 3, B a count of 1
                    // and every other location 0.
                    var locationSelectedCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count(
                        i => i.LocationId == location.Id);

                    location.SelectedCount = locationSelectedCount;
                }
            }

            // ここでUIの内容が一度に更新される
            Locations = localLocations;
        }

        private async Task OnItemSelected(PhotoLocation item)
        {
            // 画面遷移中は操作できないようロック中に画面遷移中の画面と表示要求画面を確認
            // ページが画面イメージを遷移中に表示要求すると別ページ(6PageNavigation等)に置いて
            // OSの機能でタイミングで他のページ移動が行われてしまう為、再度確認
            if (NavigationService.Instance.CurrentPage.GetType() != typeof(PhotoLocationSelectPage))
                return;

            // Stored for ReInitialize, which continues the cloud flow after the terms page or the
            // login browser.
            _sourceLocation = item;
            if (item.IsLocal) {

                await ToPhotoAlbumSelectPage();
                return;
            }

            // An entry with an empty Id starts a fetch of the cloud service list instead of a
            // login.
            if (item.Id == string.Empty) {

                await OnGetCloudServices();
                return;
            }

            try {
                // Paired with the finally block. The login branch below calls Begin a second time,
                // and that call is ended by OnAppearing through the browser flag.
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                // 利用規約が更新されてクレデンシャルを使用できなくなった際は利用規約再表示
                if (_cloudPhotoProvider.NeedsTermsUpdate) {
                    await ToCloudLinkTermsPage();
                }
                else {
                    try {
                        await OnIndicatorStart();

                        // ログイン処理が必要かどうか
                        Uri url = null;
                        var isLoginRequired = await Task.Run(() => NeedsCloudLinkLogin(ref url));
                        if (isLoginRequired) {
                            await OnIndicatorEnd();

                            // クラウドログイン画面表示
                            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
                            _isCloudLinkBrowserClosedAfterAppearing = true;

                            await DependencyService.Get<ICloudLinkBrowser>().OpenAsync(url);
                        }
                        else {
                            // 写真リスト取得 & 画面遷移
                            await GetCloudPhotosAndToNextPage(
                                _sourceLocation.Id,
                                string.Empty,
                                _sourceLocation.DisplayTitle);
                        }
                    }
                    catch {
                        // Ends the indicator and rethrows, so the outer handlers below decide
                        // which message to show.
                        await OnIndicatorEnd();
                        throw;
                    }
                }
            }
            catch (IOException ioex) {
                DebugLog.Error(this, ioex);
                await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_Not_Enough_Space, LocalizeStrings.gl_OK);
                return;
            }
            catch (Exception ex) {
                DebugLog.Error(this, ex);
                await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_WebService_Connect_Failed, LocalizeStrings.gl_OK);

                // Other failures show the connection message and then call SelectionClearAtError
                // from the base class.
                SelectionClearAtError();
            }
            finally {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        private async Task OnGetCloudServices()
        {
            try {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                await OnIndicatorStart();

                // The service list is fetched inside Task.Run; UpdateLocations then sets the bound
                // Locations property back on the calling thread.
                var services = await Task.Run(() => {
                    // A null or empty result becomes an ApplicationException, so the "no web
                    // service" case is told apart from connection errors in the catches below.
                    var result = _cloudPhotoProvider?.EnumCloudServices()?.ToList();
                    if (result?.Any() ?? false) {
                        return result;
                    }
                    else {
                        // WebServiceが取得できなかった場合
                        throw new ApplicationException("WebService Nothing.");
                    }
                });
                // Replaces the cloud group with the fetched list. The next OnAppearing rebuilds
                // the list again from the provider without an argument.
                UpdateLocations(services);

                await OnIndicatorEnd();
            }
            // WebServiceが取得できなかった場合のエラー
            catch (ApplicationException ex) {
                DebugLog.Error(this, ex);

                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_WebService_Nothing, LocalizeStrings.gl_OK);

                // The provider's service information is cleared only when no services were
                // returned, not when the fetch failed to connect.
                CloudPhotoProvider.ClearServiceInfo();
                return;
            }
            // WebService取得中にタイムアウトなどの接続エラー
            catch (Exception ex) {
                DebugLog.Error(this, ex);

                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_WebService_Get_Failed, LocalizeStrings.gl_OK);
                return;
            }
            finally {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        private async Task ToCloudLinkTermsPage()
        {
            // Opens the shared EULA page in cloud-link terms mode with its confirm button visible.
            // Its result comes back through ReInitialize with SourcePage Terms.
            var param = new Dictionary<string, string> {
                { "Mode", "CloudLinkTerms" },
                { "IsVisibleButton", "1" }, // 確認ボタンの表示（0: 非表示、1: 表示）
                { "DistTransition", "Back" }
            };
            await NavigationService.Instance.PushModalAsync<EulaViewModel>(param);
        }

        /// <summary>
        /// ログイン処理が必要かどうか
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool NeedsCloudLinkLogin(ref Uri url)
        {
            var rc = true;
            var loginURL = _cloudPhotoProvider.GetLoginURL(_sourceLocation.Id);
            if (string.IsNullOrEmpty(loginURL)) {
                throw new InvalidOperationException("Get LoginURL Failed.");
            }

            url = new Uri(loginURL);

            if (url?.Scheme == CloudLinkService.OpenCallbackURLScheme) {
                if (CloudLinkService.IsCallbackStatsCodeSuccess(url)) {
                    rc = false;
                }
                else {
                    throw new InvalidOperationException("CallbackURL StatusCode Failed");
                }
            }

            return rc;
        }
    }

    /// <summary>
    /// Holds one section of the grouped location list: a header Title plus its locations as an
    /// observable collection.
    /// </summary>
    public class PhotoLocationGroup : ObservableCollection<PhotoLocation>
    {
        public string Title { get; set; }

        public PhotoLocationGroup(string title = "")
        {
            this.Title = title;
        }
    }
}
