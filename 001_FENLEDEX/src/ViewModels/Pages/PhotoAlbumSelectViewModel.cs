/*
 * Shows the albums or folders of one photo location and routes the user's choice onward. Local
 * albums are listed through a cancellable task each time the page appears or resumes. Cloud
 * folders either arrive already loaded from the caller or are fetched in pages through the
 * load-more command. Loading is cancelled when the page disappears or the app sleeps. Most load
 * and navigation steps run inside a begin/end pair on the application link model that sets aside
 * incoming voice-interaction requests for that time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.Pages.Base;

namespace FENLEDEX.ViewModels.Pages
{
    public class PhotoAlbumSelectViewModel : BasePhotoViewModel
    {
        public const string InitializeParamPageTitleKey = "PageTitle";

        /// <summary>
        /// An optional list prepared by the previous page. When it is present, the page shows it as
        /// is and does not enumerate local albums.
        /// </summary>
        public const string InitializeParamAcquiredPhotoLocationListKey = "AcquiredPhotoLocationList";

        public const string InitializeParamAcquiredPhotoLocationListIsLastKey = "AcquiredPhotoLocationListIsLast";

        private ObservableCollection<PhotoLocation> _albums;

        private bool _isDisplayNoPhotoLabel;

        private PhotoLocation _selectedAlbum;

        private ICommand _itemSelectedCommand;

        private ICommand _loadMoreCommand;

        /// <summary>
        /// Wraps the local album enumeration so OnDisappearing and OnSleep can cancel it.
        /// </summary>
        private AsyncTaskUtils<IEnumerable<PhotoLocation>> _getAlbumsTask;

        private IEnumerable<PhotoLocation> _acquiredList;

        public ObservableCollection<PhotoLocation> Albums
        {
            get => _albums; set => SetProperty(ref _albums, value);
        }

        public bool IsDisplayNoPhotoLabel
        {
            get => _isDisplayNoPhotoLabel; set => SetProperty(ref _isDisplayNoPhotoLabel, value);
        }

        public PhotoLocation SelectedAlbum
        {
            get => _selectedAlbum; set => SetProperty(ref _selectedAlbum, value);
        }

        public ICommand ItemSelectedCommand
        {
            get
            {
                if (_itemSelectedCommand == null) _itemSelectedCommand = new AsyncDelegateCommand<PhotoLocation>(OnItemSelected);
                return _itemSelectedCommand;
            }
        }

        public ICommand LoadMoreCommand
        {
            get
            {
                // Local locations get no load-more command, so paging only applies to cloud
                // sources.
                if (_sourceLocation.IsLocal) return null;

                if (_loadMoreCommand == null) _loadMoreCommand = new AsyncDelegateCommand(OnLoadMore);
                return _loadMoreCommand;
            }
        }

        private bool _isFirstAppear = true;

        public PhotoAlbumSelectViewModel()
        {
            _albums = new ObservableCollection<PhotoLocation>();
            _getAlbumsTask = new AsyncTaskUtils<IEnumerable<PhotoLocation>>();
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);

            if (param != null)
            {
                var param_dict = param as Dictionary<string, object>;
                // The location and directory id entries are required. The dictionary indexer
                // throws if either key is missing.
                _sourceLocation = (PhotoLocation)param_dict[InitializeParamPhotoLocationKey];
                _directoryId = (string)param_dict[InitializeParamDirectoryIdKey];
                _acquiredList = param_dict.ContainsKey(InitializeParamAcquiredPhotoLocationListKey) ? (IEnumerable<PhotoLocation>)param_dict[InitializeParamAcquiredPhotoLocationListKey] : null;
                // A missing flag counts as "more pages may follow".
                _isLastPage = param_dict.ContainsKey(InitializeParamAcquiredPhotoLocationListIsLastKey) && (bool)param_dict[InitializeParamAcquiredPhotoLocationListIsLastKey];

                var pageTitle = param_dict.ContainsKey(InitializeParamPageTitleKey) ? (string)param_dict[InitializeParamPageTitleKey] : null;
                Title = pageTitle ?? LocalizeStrings.gl_AlbumSelect_Title;

                // The info button is added only for this one location id, and OnTappedInfoButton
                // checks the same id again.
                if (_sourceLocation.Id == "000x")
                {
                    RightBarButtonItem = new BarButtonItem
                    {
                        Icon = BarButtonItem.IconType.Info,
                        Click = OnTappedInfoButton
                    };
                }
            }
        }

        public override void ReInitialize(object param)
        {
            base.ReInitialize(param);
        }

        public override async void OnAppearing()
        {
            // Any pending ignore state is cleared first. A fresh ignore is then held for the whole
            // load and released at the end of the method.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.ClearIgnoringOpenVoiceInteraction();
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            
            base.OnAppearing();

            if (_isFirstAppear)
            {
                _isFirstAppear = false;

                if (_acquiredList == null)
                {
                    Albums = await GetAlbums();
                }
                else
                {
                    Albums = new ObservableCollection<PhotoLocation>(_acquiredList);
                }
                // Advances the page counter past the page already shown, so the next OnLoadMore
                // requests the following page.
                _currentPage++;

                // The empty-state label is shown when no albums were found, including after a
                // cancelled or failed load, which returns an empty collection.
                IsDisplayNoPhotoLabel = !Albums.Any();
            }

            // Refreshed on every appearance, because the selection may have changed on pages
            // visited in between.
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        public override void OnDisappearing()
        {
            _getAlbumsTask?.CancelTask();
            _getCloudPhotosTask?.CancelTask();
            base.OnDisappearing();
        }

        public override void OnSleep()
        {
            _getAlbumsTask?.CancelTask();
            _getCloudPhotosTask?.CancelTask();
            base.OnSleep();
        }

        public override async void OnResume()
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            base.OnResume();

            // Only locally enumerated albums are reloaded on resume. A list supplied by the caller
            // is kept, including any pages added by load-more.
            if (_acquiredList == null)
            {
                Albums = await GetAlbums();
            }

            IsDisplayNoPhotoLabel = !Albums.Any();
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        public override bool? OnBackButtonPressed()
        {
            // While a popup is shown, back is consumed so that the popup stays and the page does
            // not navigate.
            if (NavigationService.Instance.IsDisplayingPopup)
            {
                return true;
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Returns an empty collection when the enumeration is cancelled or fails. On any other
        /// error the user is alerted, the selection is cleared and the app goes back to the
        /// photo-location page.
        /// </summary>
        private async Task<ObservableCollection<PhotoLocation>> GetAlbums()
        {
            var albums = new ObservableCollection<PhotoLocation>();

            try
            {
                await OnIndicatorStart();

                var localAlbumList = await _getAlbumsTask?.RunTaskAsync((CancellationToken cancelToken) =>
                {
                    return _localPhotoProvider?.EnumAlbums(cancelToken);
                });
                albums = new ObservableCollection<PhotoLocation>(localAlbumList);

                await OnIndicatorEnd();
            }
            catch (System.OperationCanceledException)
            {
                await OnIndicatorEnd();
            }
            catch (System.Exception ex)
            {
                DebugLog.Error(this, ex);

                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);

                SelectionClearAtError();
                await ToPhotoLocationPage();
            }

            return albums;
        }

        /// <summary>
        /// Local albums open photo selection by album id, with null treated as empty. Cloud items
        /// fetch that folder's contents under the current location and move on.
        /// </summary>
        private async Task OnItemSelected(PhotoLocation item)
        {
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            if (item.IsLocal)
            {
                await ToPhotoSelectPage(null, null, item.Id ?? string.Empty);
            }
            else
            {
                await GetCloudPhotosAndToNextPage(_sourceLocation.Id, item.Id, _sourceLocation.DisplayTitle);
            }

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// Appends only the results that are PhotoLocation items. Other entries in the fetched page
        /// are skipped.
        /// </summary>
        private async Task OnLoadMore()
        {
            if (_isLastPage)
            {
                return;
            }

            try
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                await OnIndicatorStart();
                var added = await GetCloudPhotos(_sourceLocation.Id, _directoryId, _currentPage);
                // The counter moves only after a successful fetch. A failure leaves it as it was,
                // and the page then navigates away.
                _currentPage++;

                foreach (var photo in added)
                {
                    var item = photo as PhotoLocation;
                    if (item != null)
                    {
                        Albums.Add(item);
                    }
                }
                await OnIndicatorEnd();
            }
            catch (System.Exception ex)
            {
                DebugLog.Error(this, ex);

                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_WebService_FileAccess_Failed, LocalizeStrings.gl_OK);

                SelectionClearAtError();
                await ToPhotoLocationPage();
            }
            finally
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        /// <summary>
        /// Shows which account is connected for this location. The lookup runs on a worker thread
        /// behind a progress dialog that cannot be cancelled, and the result is formatted into the
        /// confirmation message.
        /// </summary>
        private async void OnTappedInfoButton()
        {
            if (_sourceLocation.Id != "000x")
            {
                return;
            }

            try
            {
                // Both ignore states are begun here and ended in reverse order in finally, so they
                // are released whether the lookup succeeds or fails.
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenFile();
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                var googleDrivePhotoProvider = new CloudPhotoProvider();
                await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Processing, null, false);
                var result = await Task.Run(() =>
                {
                    return googleDrivePhotoProvider?.GetUserInfo("000x");
                });
                await NavigationService.Instance.DissmissProgressDialog(false);
                await NavigationService.Instance.DisplayAlertAsync(string.Format(LocalizeStrings.ms_Confirm_Connected_Google_Account, result), LocalizeStrings.gl_OK);
            }
            catch (System.Exception ex)
            {
                DebugLog.Error(this, ex);

                // The progress dialog is dismissed before the error alert, so the two never
                // overlap.
                await NavigationService.Instance.DissmissProgressDialog(false);
                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_WebService_Connect_Failed, LocalizeStrings.gl_OK);
            }
            finally
            {
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenFile();
            }
        }
    }
}
