/*
 * Drives a page where the user picks photos from a grid, either from the device library or from a
 * cloud listing. Local sources load every item in one query, while cloud sources page in more
 * items through LoadMoreCommand. A tap checks the photo and then toggles it in the shared
 * PhotoSelectionService.Instance.TempSelectedPhotos, and a zoom tap opens a preview. Initialize
 * must run before OnAppearing, because both read _sourceLocation. Most async paths wrap their work
 * in Begin/EndIgnoringOpenVoiceInteraction, so voice-interaction navigation cannot interrupt them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages.Base;
using FENLEDEX.Views.Controls.GridView;
using Xamarin.Forms;
using FENLEDEX.Models.VoiceInteraction;
using FENLEDEX.Models.Preference;
using FENLEDEX.Models;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.Common.NavigationService;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// 選択ページのVM.
    /// </summary>
    public class PhotoSelectViewModel : BasePhotoViewModel
    {
        /// <summary>
        /// Pageのタイトル.
        /// </summary>
        public const string InitializeParamPageTitleKey = "PageTitle";

        /// <summary>
        /// 確定されている写真リスト.
        /// </summary>
        public const string InitializeParamAcquiredPhotoListKey = "AcquiredPhotoList";

        /// <summary>
        /// 最終ページフラグ.
        /// </summary>
        public const string InitializeParamAcquiredPhotoListIsLastKey = "AcquiredPhotoListIsLast";

        /// <summary>
        /// Each load path replaces this collection with a new one rather than changing it in place.
        /// The int positions passed to the grid commands are indexes into it.
        /// </summary>
        private ObservableCollection<IPhoto> _photos;
        /// <summary>
        /// 写真データリスト.
        /// </summary>
        public ObservableCollection<IPhoto> Photos
        {
            get { return _photos; }
            set { SetProperty(ref _photos, value); }
        }

        /// <summary>
        /// Recomputed after the first load and on every resume, so it is true whenever the current
        /// Photos collection is empty.
        /// </summary>
        private bool _isDisplayNoPhotoLabel;
        /// <summary>
        /// 写真なしラベル表示.
        /// </summary>
        public bool IsDisplayNoPhotoLabel
        {
            get { return _isDisplayNoPhotoLabel; }
            set { SetProperty(ref _isDisplayNoPhotoLabel, value); }
        }

        /// <summary>
        /// Non-null only while the preview is open. The back button and the preview cancel command
        /// close the preview by setting it to null.
        /// </summary>
        private GridPreviewInfo _previewInfo;
        /// <summary>
        /// 写真プレビュー表示向け情報.
        /// </summary>
        public GridPreviewInfo PreviewInfo
        {
            get { return _previewInfo; }
            set { SetProperty(ref _previewInfo, value); }
        }

        /// <summary>
        /// Updated after each selection toggle while a preview is open. OnPreviewCheckMarkTapped
        /// also reads it to decide whether a cloud photo can skip the size check.
        /// </summary>
        private bool _previewSourceSelected;
        /// <summary>
        /// ビューアが閉じられた際に選択フレームの表示を同期するためのプロパティ.
        /// </summary>
        public bool PreviewSourceSelected
        {
            get { return _previewSourceSelected; }
            set { SetProperty(ref _previewSourceSelected, value); }
        }

        private ICommand _singleTappedItemCommand;
        /// <summary>
        /// アイテムタップ時のコマンド.
        /// </summary>
        public ICommand SingleTappedItemCommand
        {
            get
            {
                // Each command is created on first access and then cached, so every binding read
                // gets the same instance.
                if (_singleTappedItemCommand == null)
                {
                    _singleTappedItemCommand = new AsyncDelegateCommand<int>(OnSingleTappedItem);
                }

                return _singleTappedItemCommand;
            }
        }

        private ICommand _longPressedItemCommand;
        /// <summary>
        /// アイテム長押し時のコマンド.
        /// </summary>
        public ICommand LongPressedItemCommand
        {
            get
            {
                if (_longPressedItemCommand == null)
                {
                    _longPressedItemCommand = new AsyncDelegateCommand<int>(OnLongPressedItem);
                }

                return _longPressedItemCommand;
            }
        }

        private ICommand _zoomButtonTappedCommand;
        /// <summary>
        /// ズームボタンタップ時のコマンド.
        /// </summary>
        public ICommand ZoomButtonTappedCommand
        {
            get
            {
                if (_zoomButtonTappedCommand == null)
                {
                    _zoomButtonTappedCommand = new AsyncDelegateCommand<int>(OnZoomButtonTapped);
                }

                return _zoomButtonTappedCommand;
            }
        }

        private ICommand _loadMoreCommand;
        /// <summary>
        /// スクロール時のコマンド.
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get
            {
                // For local sources the binding receives null, so scrolling never triggers paging.
                // The command is created and cached only on the cloud path.
                if (_sourceLocation.IsLocal)
                {
                    // ローカルの場合は項目全て読み込むため、追加読込しない
                    return null;
                }
                else
                {
                    if (_loadMoreCommand == null)
                    {
                        _loadMoreCommand = new AsyncDelegateCommand(OnLoadMore);
                    }

                    return _loadMoreCommand;
                }
            }
        }

        /// <summary>
        /// プレビュー表示時のタップコマンド.
        /// </summary>
        public ICommand PreviewViewTappedCommand { get; }

        private ICommand _previewCancelCommand;
        /// <summary>
        /// プレビューキャンセルボタンのコマンド.
        /// </summary>
        public ICommand PreviewCancelCommand
        {
            get
            {
                if (_previewCancelCommand == null)
                {
                    _previewCancelCommand = new DelegateCommand(OnPreviewCancelTapped);
                }

                return _previewCancelCommand;
            }
        }

        private ICommand _previewCheckMarkCommand;
        /// <summary>
        /// プレビューチェック（写真）ボタンのコマンド.
        /// </summary>
        public ICommand PreviewCheckMarkCommand
        {
            get
            {
                if (_previewCheckMarkCommand == null)
                {
                    _previewCheckMarkCommand = new AsyncDelegateCommand<IBaseImage>(OnPreviewCheckMarkTapped);
                }

                return _previewCheckMarkCommand;
            }
        }

        /// <summary>
        /// 写真選択前の切替処理が実行中か示すフラグ.
        /// </summary>
        public bool IsPreviewCreating { get; set; }

        /// <summary>
        /// ソートヘッダ表示フラグ.
        /// </summary>
        public bool IsSortHeaderVisible
        {
            // Matches Initialize, which forces Normal order for non-local sources, because only
            // local sources show the sort header.
            get { return _sourceLocation.IsLocal; }
        }

        private bool _isSortOrderMenuVisible = false;
        /// <summary>
        /// ソートメニュー表示フラグ.
        /// </summary>
        public bool IsSortOrderMenuVisible
        {
            get { return _isSortOrderMenuVisible; }
            set { SetProperty(ref _isSortOrderMenuVisible, value); }
        }

        private ICommand _toggleSortOrderMenuCommand;
        /// <summary>
        /// ソートメニュー表示/非表示トグルボタンのコマンド.
        /// </summary>
        public ICommand ToggleSortOrderMenuCommand
        {
            get
            {
                if (_toggleSortOrderMenuCommand == null)
                {
                    _toggleSortOrderMenuCommand = new DelegateCommand(ToggleSortOrderMenu);
                }

                return _toggleSortOrderMenuCommand;
            }
        }

        /// <summary>
        /// Starts from the order stored in preferences by the constructor. Initialize can override
        /// it, and SetSortOrder changes it.
        /// </summary>
        private GridView.GridViewSortOrder _viewModelSortOrder;
        /// <summary>
        /// GridView のソート順.
        /// GridViewSortOrderは Normal / Reverse / Randam の設定があるが、
        /// ここで設定できるのは Normal / Reverse のみ.
        /// </summary>
        public GridView.GridViewSortOrder ViewModelSortOrder
        {
            get { return _viewModelSortOrder; }
            set { SetProperty(ref _viewModelSortOrder, value); }
        }

        private ICommand _setSortOrderCommand;
        /// <summary>
        /// ソートメニューの表示/非表示の切替え及び GridView のソート順を設定する.
        /// GridViewSortOrderは Normal / Reverse / Randam の設定があるが、
        /// ここで設定できるものは Normal / Reverse のみ.
        /// </summary>
        public ICommand SetSortOrderCommand
        {
            get
            {
                if (_setSortOrderCommand == null)
                {
                    _setSortOrderCommand = new DelegateCommand<GridView.GridViewSortOrder>(SetSortOrder);
                }

                return _setSortOrderCommand;
            }
        }

        /// <summary>
        /// Photos handed in by the caller. When present they are shown as-is, and neither
        /// OnAppearing nor OnResume queries the provider.
        /// </summary>
        private IEnumerable<IPhoto> _acquiredList;

        /// <summary>
        /// Wraps the provider query so it can be cancelled. OnDisappearing and OnSleep cancel it.
        /// </summary>
        private AsyncTaskUtils<IEnumerable<IPhoto>> _getPhotosTask;

        /// <summary>
        /// Background-task id taken in OnZoomButtonTapped and released in that method's final
        /// callback.
        /// </summary>
        private long _taskId;

        private IVoiceInteractionParameters _viParameters;

        /// <summary>
        /// Limits the permission checks and the initial load in OnAppearing to the first
        /// appearance.
        /// </summary>
        private bool _isFirstAppear = true;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public PhotoSelectViewModel() : base()
        {
            // The right bar button asks for confirmation and then clears the whole shared
            // selection.
            RightBarButtonItem = new BarButtonItem
            {
                TitleText = LocalizeStrings.gl_SelectPhoto_DeselectAll,
                Click = OnAllDeselectItem
            };

            _photos = new ObservableCollection<IPhoto>();
            _getPhotosTask = new AsyncTaskUtils<IEnumerable<IPhoto>>();

            var Appropriate = "New";
            var ViewSet = GridView.GridViewSortOrder.Normal;

            // The literal "New" is passed to Load and compared against its result. A match selects
            // Normal order, and any other result selects Reverse.
            var value = PreferenceUtil.Load("SelectPhotoSortOrder", Appropriate);
            if (value == Appropriate)
            {
                ViewSet = GridView.GridViewSortOrder.Normal;
            }
            else
            {
                ViewSet = GridView.GridViewSortOrder.Reverse;
            }

            ViewModelSortOrder = ViewSet;
        }

        /// <summary>
        // ページ初期化.
        /// </summary>
        public override void Initialize(object param)
        {
            // The base class runs first; this override then reads its own keys from the same
            // dictionary.
            base.Initialize(param);

            if (param != null)
            {
                // The location and directory-id keys are read with the indexer, so both must be
                // present. The other keys are optional and checked with ContainsKey.
                var dict = (Dictionary<string, object>)param;

                _sourceLocation = (PhotoLocation)dict[InitializeParamPhotoLocationKey];
                _directoryId = (string)dict[InitializeParamDirectoryIdKey];
                _acquiredList = dict.ContainsKey(InitializeParamAcquiredPhotoListKey) ? (IEnumerable<IPhoto>)dict[InitializeParamAcquiredPhotoListKey] : null;
                // Stays false unless the flag is present and true. A missing flag lets OnLoadMore
                // keep requesting pages.
                _isLastPage = dict.ContainsKey(InitializeParamAcquiredPhotoListIsLastKey) && (bool)dict[InitializeParamAcquiredPhotoListIsLastKey];
                _viParameters = dict.ContainsKey(InitializeParamVoiceInteractionParametersKey) ? (IVoiceInteractionParameters)dict[InitializeParamVoiceInteractionParametersKey] : null; 

                var title = dict.ContainsKey(InitializeParamPageTitleKey) ? (string)dict[InitializeParamPageTitleKey] : null;
                // Uses the localized default title when no title key is given or its value is
                // null.
                Title = title ?? LocalizeStrings.gl_SelectPhoto_Title;

                // ローカル以外はソートヘッダは非表示なので、常に通常表示固定
                if (_sourceLocation.IsLocal != true)
                {
                    // Overrides the preference loaded in the constructor, so a stored Reverse
                    // order never applies to cloud listings.
                    ViewModelSortOrder = GridView.GridViewSortOrder.Normal;
                }

                // Voice-interaction launches get a left Cancel button that runs OnCancel to leave
                // the page.
                if(this._sourceLocation.Id == "VoiceInteractionReceive")
                {
                    LeftBarButtonItem = new BarButtonItem
                    {
                        TitleText = LocalizeStrings.gl_Cancel,
                        Click = OnCancel
                    };
                }
            }
        }

        /// <summary>
        /// 再初期化.
        /// </summary>
        public override void ReInitialize(object param)
        {
            base.ReInitialize(param);
        }

        /// <summary>
        /// 表示.
        /// </summary>
        public async override void OnAppearing()
        {   
            // Clears any earlier ignore state before beginning a new one. The finally block ends
            // it even when the permission check returns early.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            try
            {
                base.OnAppearing();
                // 初回表示時のみ実行される処理
                if (_isFirstAppear)
                {
                    // 音声アシスタントからの起動の場合のみ.
                    if (this._sourceLocation.Id == "VoiceInteractionReceive")
                    {
                        // 表示の前にデバイスの写真へのアクセスとストレージの書き込みの許可をもらう
                        if (!await UIUtils.AccessPhotoLibraryAndStorageAsync())
                        {
                            // Denied permission leaves the page through OnCancel. Because this
                            // returns before _isFirstAppear is cleared, a later appearance would
                            // repeat the check.
                            this.OnCancel();
                            return;
                        }

                        // Limited library access on iOS only shows a warning, and loading
                        // continues with whatever the provider returns.
                        if(Device.RuntimePlatform=="iOS")
                        {
                            if(await UIUtils.IsLimitedAccessPhotoLibrary())
                            {
                                // 一部アクセスの警告
                                await ApplicationLink.DisplayAlertOpenOSSettingsFENLEDEX(OpenOSSettingMessageType.LimitedPhotoAccessMessage);
                            }
                        }
                    }

                    // Cleared before the load is awaited, so an OnAppearing call that runs during
                    // the load skips this block.
                    _isFirstAppear = false;

                    if (_acquiredList == null)
                    {
                        // With no list handed in, the provider is queried through GetPhotos. On
                        // cancellation or error that method returns an empty collection.
                        Photos = await GetPhotos();
                    }
                    else
                    {
                        Photos = new ObservableCollection<IPhoto>(_acquiredList);
                    }
                    // The first page counts as consumed whether it came from the query or from the
                    // handed-in list, so the next OnLoadMore requests the page after it.
                    _currentPage++;

                    IsDisplayNoPhotoLabel = !Photos.Any();
                }

                // Re-read on every appearance, because other pages may have changed the shared
                // selection.
                SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
            }
            finally
            {
                //OnAppearingが二回以上呼ばれる場合、解除が中途になる可能性がある。
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        /// <summary>
        /// 非表示.
        /// </summary>
        public override void OnDisappearing()
        {
            // Stops any provider or cloud query still running, so it does not finish after the
            // page is gone.
            _getPhotosTask?.CancelTask();
            _getCloudPhotosTask?.CancelTask();

            base.OnDisappearing();
        }

        /// <summary>
        /// Back押下.
        /// </summary>
        public override bool? OnBackButtonPressed()
        {
            if (NavigationService.Instance.IsDisplayingPopup)
            {
                return true;
            }

            if (IsPreviewCreating)
            {
                return true;
            }

            if (PreviewInfo != null)
            {
                PreviewInfo = null;
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// サスペンド(Androidのみで呼ばれない).
        /// </summary>
        public override void OnSleep()
        {
            _getPhotosTask?.CancelTask();
            _getCloudPhotosTask?.CancelTask();

            base.OnSleep();
        }

        /// <summary>
        /// 表示復帰.
        /// </summary>
        public async override void OnResume()
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            base.OnResume();

            // サスペンド時にスキャンを停止しているので再取得する
            if (_acquiredList == null)
            {
                Photos = await GetPhotos();
            }
            // Runs even when _acquiredList is set, so the label reflects whatever Photos holds at
            // resume.
            IsDisplayNoPhotoLabel = !Photos.Any();

            // Reads the shared selection again, since it may have changed while the app was in the
            // background.
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// Always returns a collection and never null. On cancellation it is empty. On any other
        /// error it is also empty, and the method alerts the user, clears the selection and
        /// navigates to the location page first.
        /// </summary>
        private async Task<ObservableCollection<IPhoto>> GetPhotos()
        {
            ObservableCollection<IPhoto> photos = new ObservableCollection<IPhoto>();

            try
            {
                await OnIndicatorStart();

                // Voice-interaction launches query with the stored _viParameters, and all other
                // sources query by _directoryId. The task helper supplies the cancellation token.
                IEnumerable<IPhoto> newPhotos = await _getPhotosTask?.RunTaskAsync(cancelToken => (this._sourceLocation.Id == "VoiceInteractionReceive") ? this._localPhotoProvider?.QueryOfVoiceInteraction(_viParameters,cancelToken) : this._localPhotoProvider?.Query(_directoryId, cancelToken));
                photos = new ObservableCollection<IPhoto>(newPhotos);

                await OnIndicatorEnd();
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from OnDisappearing or OnSleep, so it only turns the
                // indicator off, with no alert.
                await OnIndicatorEnd();
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                await OnIndicatorEnd(); // ダイアログ前にインジケータオフ
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);

                // The selection is cleared before navigating away, so no photos picked from the
                // failed listing remain selected.
                SelectionClearAtError();
                await ToPhotoLocationPage();
            }

            return photos;
        }

        /// <summary>
        /// アイテムタップ時処理.
        /// </summary>
        private async Task OnSingleTappedItem(int position)
        {
            // ElementAt throws for a position outside the collection. The null check only covers a
            // null collection or a null entry.
            IPhoto photo = _photos?.ElementAt(position);
            if (photo == null)
            {
                return;
            }

            // Entries with this MIME type are folders. Tapping one opens the next level instead of
            // changing the selection.
            if (photo?.MimeType == "text/directory")
            {
                // フォルダの場合は次の階層へ遷移する
                await GetCloudPhotosAndToNextPage(_sourceLocation.Id, photo.Id, _sourceLocation.DisplayTitle);
            }
            else
            {
                // Local photos are always size-checked. A cloud photo skips the check when it has
                // no Path yet, or when it is already selected, since that tap will deselect it.
                // For example, a cloud photo with Path "" gets isSkipSizeCheck true.
                bool isSkipSizeCheck = false;
                if (photo?.LocationId != "Local")
                {
                    if (string.IsNullOrEmpty(photo?.Path))
                    {
                        isSkipSizeCheck = true;
                    }
                    else
                    {
                        isSkipSizeCheck = PhotoSelectionService.Instance.TempSelectedPhotos.Any(i => i?.Id == photo?.Id);
                    }
                }

                // Check failures show their own alert inside CanSingleTappedItem, so nothing more
                // is needed here when it returns false.
                if (await CanSingleTappedItem(photo, isSkipSizeCheck))
                {
                    await OnSingleTappedItem(photo);
                }
            }
        }

        /// <summary>
        /// 写真の選択状態を切り替える.
        /// </summary>
        private async Task OnSingleTappedItem(IPhoto photo)
        {
            if (photo == null)
            {
                return;
            }

            // The toggle runs on a thread-pool thread, and the UI sees its results only through
            // property setters and NotifyAll.
            await Task.Run(() =>
            {
                var selectedPhotos = PhotoSelectionService.Instance.TempSelectedPhotos;
                if (selectedPhotos.Any(i => i?.Id == photo?.Id))
                {
                    // Photos are matched by Id, not by reference. The loop stops at the first
                    // match, so enumeration does not continue after the collection changed.
                    foreach (var selected in selectedPhotos)
                    {
                        if (selected?.Id == photo?.Id)
                        {
                            selectedPhotos?.Remove(selected);
                            if (photo.LocationId == "Local")
                            {
                                // Per-album counts are kept only for local photos, and the call
                                // receives the size of the current grid.
                                PhotoSelectionService.Instance.UpdatePhotoCountInAlbumByDeSelected(photo.AlbumId, Photos.Count);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    selectedPhotos?.Add(photo);
                    if (photo.LocationId == "Local")
                    {
                        PhotoSelectionService.Instance.UpdatePhotoCountInAlbumBySelected(photo.AlbumId, Photos.Count);
                    }
                }

                // The property is set back and the count re-read, then NotifyAll is given just the
                // toggled photo so its cell can redraw.
                PhotoSelectionService.Instance.TempSelectedPhotos = selectedPhotos;
                SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
                PhotoSelectionService.Instance.NotifyAll(new List<IPhoto> { photo });

                if (PreviewInfo != null)
                {
                    // Keeps the preview's selection frame in step with the toggle, so it still
                    // matches when the viewer closes.
                    PreviewSourceSelected = selectedPhotos.Any(i => i?.Id == photo?.Id);
                }
            });
        }

        /// <summary>
        /// Returns true for NoError and for any result not handled below. The three handled errors
        /// each show an alert and return false. Exceptions from Check propagate to the caller after
        /// the finally block runs.
        /// </summary>
        private async Task<bool> CanSingleTappedItem(IPhoto photo, bool isSkipSizeCheck = false)
        {
            if (photo == null)
            {
                return false;
            }

            PhotoSelectionService.CheckResult pscResult = PhotoSelectionService.CheckResult.NoError;
            try
            {
                // 加工中のインジケータ表示設定
                photo.DownloadStartAction = OnDownloadStart;
                // While Check runs, any download it starts drives the busy indicator through these
                // callbacks.
                photo.DownloadCompleteAction = OnDownloadComplete;

                pscResult = await PhotoSelectionService.Instance.Check(photo, isSkipSizeCheck);
            }
            finally
            {
                // Forces the indicator off and detaches the callbacks even if Check throws, so the
                // photo keeps no reference to this page.
                OnDownloadComplete(photo);

                photo.DownloadStartAction = null;
                photo.DownloadCompleteAction = null;
            }

            if (pscResult == PhotoSelectionService.CheckResult.MaxNumError)
            {
                DebugLog.Error(this, null, "選択可能枚数の上限エラー.");
                // The limit shown to the user is read from the service, so the message follows
                // MaxSelectableNum.
                await NavigationService.Instance.DisplayAlertAsync(string.Format(LocalizeStrings.ms_Max_Count_Photos, PhotoSelectionService.Instance.MaxSelectableNum),
                                                                   LocalizeStrings.gl_OK);
                return false;
            }
            else if (pscResult == PhotoSelectionService.CheckResult.InvalidPhotoError)
            {
                DebugLog.Error(this, null, "非対応の写真エラー.");
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Invalid_Photos,
                                                                   LocalizeStrings.gl_OK);
                return false;
            }
            else if (pscResult == PhotoSelectionService.CheckResult.LimitSizeError)
            {
                DebugLog.Error(this, null, "画像サイズ上限エラー.");
                // A size-limit failure shows the same message as an unsupported photo.
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Invalid_Photos,
                                                                   LocalizeStrings.gl_OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// アイテム長押し時処理.
        /// </summary>
        private async Task OnLongPressedItem(int position)
        {
            // 長押し処理は不要.
            return;
        }

        /// <summary>
        /// ズームボタンタップ時処理.
        /// </summary>
        private async Task OnZoomButtonTapped(int position)
        {
            IPhoto photo = _photos?.ElementAt(position);
            if (photo == null)
            {
                return;
            }
            // Folders have no preview, so zooming on one does nothing.
            if (photo?.MimeType == "text/directory")
            {
                return;
            }

            // 写真タップ処理中は、OpenVoiceInteractionからの遷移を禁止する
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            bool isEmptySize = true;
            // CatchAsync takes three delegates: the body, a handler that receives the exception
            // type, and a final action that runs last.
            await ExceptionUtils.CatchAsync(
                async () =>
                {
                    // バックグラウンド
                    _taskId = AppInfo.BeginBackgroundTask();

                    // スリープ移行を防ぐ
                    AppInfo.SetKeepScreen(true);

                    // ビューア選択処理時のインジケータ表示
                    photo.DownloadStartAction = OnDownloadStart;
                    photo.DownloadCompleteAction = OnDownloadComplete;
                    
                    // クラウドで（アルバムではない）未アップロードの場合
                    if ((photo?.LocationId != "Local") && (string.IsNullOrEmpty(photo?.Path)))
                    {
                        await OnIndicatorStart();

                        // 一度選択し、選択解除されているケースがあるので、ダウンロード要求
                        // DownloadCloudPhoto は、内部でDownload済みかのチェックを行っているので
                        // 未ダウンロードの場合がダウンロードされる
                        await PhotoSelectionService.Instance.DownloadCloudPhoto(photo);
                        await OnIndicatorEnd();
                    }

                    // 加工可能な用途かのチェックを行う
                    isEmptySize = await PhotoSelectionService.Instance.IsEmptySize(photo);
                    
                    OnDownloadComplete(photo);

                    // 写真が用紙より小さい場合
                    if (isEmptySize)
                    {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Invalid_Photos,
                                                                   LocalizeStrings.gl_OK);
                    }
                    else
                    {
                        var selectedPhotos = PhotoSelectionService.Instance.TempSelectedPhotos;

                        // The preview opens with its selection frame set from the shared
                        // selection, matched by Id.
                        PreviewInfo = new GridPreviewInfo(photo, LocalizeStrings.gl_Close, null, selectedPhotos.Any(i => i?.Id == photo?.Id));
                    }
                },
                async (exceptionType, e) =>
                {
                    DebugLog.Error(this, e);

                    OnDownloadComplete(photo);

                    // Cancellation stays silent. A file I/O failure reports low storage and keeps
                    // the page. Any other failure clears the selection and leaves the page.
                    if (exceptionType == ExceptionType.Cancel)
                    {
                        // 何もしない
                        return;
                    }
                    else if (exceptionType == ExceptionType.FileIO)
                    {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Not_Enough_Space, LocalizeStrings.gl_OK);
                    }
                    else
                    {
                        await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_WebService_FileAccess_Failed, LocalizeStrings.gl_OK);

                        SelectionClearAtError();
                        await ToPhotoLocationPage();
                    }
                },
                () =>
                {
                    // Always undoes the keep-screen flag and the background task from the body,
                    // and detaches the indicator callbacks.
                    AppInfo.SetKeepScreen(false);
                    AppInfo.EndBackgroundTask(_taskId);

                    photo.DownloadStartAction = null;
                    photo.DownloadCompleteAction = null;
                });

            // 写真タップ処理中は、OpenVoiceInteractionからの遷移を禁止する 解除
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }


        /// <summary>
        /// すべて選択解除の確認処理
        /// </summary>
        private async void OnAllDeselectItem()
        {
            if (await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Deselect_All_Photos,
                                                                   LocalizeStrings.gl_Yes,
                                                                   LocalizeStrings.gl_No))
            {
                // A copy is taken before Clear empties the shared collection, so NotifyAll can
                // still redraw the cells that were selected.
                var previousSelected = PhotoSelectionService.Instance.TempSelectedPhotos?.ToList();

                // 写真選択のクリア
                PhotoSelectionService.Instance.TempSelectedPhotos.Clear();

                // Album counts are reset together with the selection, so they do not stay out of
                // step with it.
                PhotoSelectionService.Instance.ClearPhotoCountInAlbum();

                // 偽装情報を上書きしないようにするために、件数を直接渡すのではなく取得する
                SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
                PhotoSelectionService.Instance.NotifyAll(previousSelected);
            }
        }

        /// <summary>
        /// スクロール読込処理.
        /// </summary>
        private async Task OnLoadMore()
        {
            // Once the last page is flagged, further scrolling makes no requests.
            if (_isLastPage == true)
            {
                return;
            }

            try
            {
                // クラウド通信中は、OpenVoiceInteractionからの遷移を禁止する
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                await OnIndicatorStart();

                // Requests the page at the current counter, which is advanced only after the fetch
                // and cast succeed.
                var photos = await GetCloudPhotos(_sourceLocation.Id, _directoryId, _currentPage);

                List<IPhoto> castedPhotos = CastToPhotos(photos);
                _currentPage = _currentPage + 1;

                List<IPhoto> newPhotos = Photos.ToList();

                newPhotos.AddRange(castedPhotos);
                // The merged list is rebuilt into a new collection. Distinct uses the default
                // equality of IPhoto, keeps first occurrences in order, and drops entries equal to
                // ones already shown.
                Photos = new ObservableCollection<IPhoto>(newPhotos.Distinct());

                // 画面の表示を再度行わせる
                PhotoSelectionService.Instance.NotifyAll(null);

                await OnIndicatorEnd();
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_WebService_FileAccess_Failed, LocalizeStrings.gl_OK);

                // Any failure while paging clears the selection and navigates away, as in
                // GetPhotos.
                SelectionClearAtError();
                await ToPhotoLocationPage();
            }
            finally
            {
                // クラウド通信終了
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();

            }

         
        }

        /// <summary>
        /// プレビュー画面のキャンセルボタン押下時処理.
        /// </summary>
        private void OnPreviewCancelTapped()
        {
            // Closes the preview. The selection is left unchanged.
            PreviewInfo = null;
        }

        /// <summary>
        /// プレビュー画面のチェック（写真）ボタン押下時処理.
        /// </summary>
        private async Task OnPreviewCheckMarkTapped(IBaseImage item)
        {
            // Returns before Begin is called, so no ignore state is started without a matching
            // End.
            if(item == null)
            {
                return;
            }

            // ボタン押下処理中は、OpenVoiceInteractionからの遷移を禁止する
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            try
            {
            // If the item is not an IPhoto, photo is null, CanSingleTappedItem returns false, and
            // nothing is toggled.
            var photo = item as IPhoto;
            bool isSkipSizeCheck = false;
            if (photo?.LocationId != "Local")
            {
                if (PreviewSourceSelected == true)
                {
                    // クラウドの場合、最初の画像を選択していても
                    // OnZoomButtonTapped時点では未クリックのため、
                    // スリーブフラグはfalseでCanSingleTappedItem内の
                    // サイズチェックで引っ掛かってしまう為、
                    // 選択済みの場合はサイズチェックをスキップする
                    isSkipSizeCheck = true;
                }
            }
            // Uses the same check-then-toggle path as a grid tap, so selecting from the preview
            // follows the same limits.
            if (await CanSingleTappedItem(photo, isSkipSizeCheck))
            {
                await OnSingleTappedItem(photo);
            }
            }
            finally
            {
            // ボタン押下処理中は、OpenVoiceInteractionからの遷移を禁止する 解除
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        /// <summary>
        /// DL開始
        /// </summary>
        /// <param name="photo">写真データ</param>
        private async void OnDownloadStart(IPhoto photo)
        {
            // Used as the photo's download-start callback while a check or preview is prepared. A
            // null photo is ignored.
            if (photo != null)
            {
                await OnIndicatorStart();
            }
        }

        /// <summary>
        /// DL終了
        /// </summary>
        /// <param name="photo">写真データ</param>
        private async void OnDownloadComplete(IPhoto photo)
        {
            // Also called directly after checks and on errors, so the indicator is turned off even
            // when no download callback fired.
            if (photo != null)
            {
                await OnIndicatorEnd();
            }
        }

        /// <summary>
        /// ソートメニューの表示/非表示の切替え.
        /// </summary>
        private void ToggleSortOrderMenu()
        {
            // Flips the menu state. SetSortOrder also calls this to close the menu after a choice.
            IsSortOrderMenuVisible = !IsSortOrderMenuVisible;
        }

        /// <summary>
        /// ソートメニューの表示/非表示の切替え及び GridView のソート順を設定する.
        /// </summary>
        private void SetSortOrder(GridView.GridViewSortOrder sortOrder)
        {
            // Normal is stored as SelectPhotoSortOrderNew and any other order as
            // SelectPhotoSortOrderOld, then the menu is toggled closed.
            ViewModelSortOrder = sortOrder;
            PreferenceUtil.Save(PreferenceKey.SelectPhotoSortOrder, sortOrder == GridView.GridViewSortOrder.Normal ? PreferenceKey.SelectPhotoSortOrderNew : PreferenceKey.SelectPhotoSortOrderOld);
            ToggleSortOrderMenu();
        }

        /// <summary>
        /// 写真選択で中止時の処理.
        /// </summary>
        private async void OnCancel()
        {
            // Marks voice-interaction processing as finished and stores the photo layout category
            // by its enum name before leaving the page.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.IsVoiceInteractionInProcessing = false;
            PreferenceUtil.Save("VoiceInteractionDisplayLayoutCategory", LayoutCategory.Photo.ToString());

            await PopAsync(null, true);
        }
    }
}
