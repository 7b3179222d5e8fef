/*
 * Base view model for the pages that browse a photo source and confirm a selection.
 * GetCloudPhotosAndToNextPage fetches one page of a cloud listing and hands it to ToCloudNextPage.
 * That method pushes either the album-select page or the photo-select page, turning folders into
 * placeholder photos where needed. The print settings and layout-preview navigation mode read in
 * Initialize, plus _sourceLocation and the _isLastPage flag set by each query, are forwarded to
 * every page pushed, so the whole chain ends at the same layout preview. ConfirmSelectionCommand
 * commits the pending selection through PhotoSelectionService on a background task. Failures while
 * loading or confirming roll the pending selection back and pop to the location page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.Preference;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Pages;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages.Base
{
    public class BasePhotoViewModel : ApplicationVoiceInteractionViewModelBase
    {
        /// <summary>
        /// Keys of the dictionary passed to Initialize and built by ToPhotoAlbumSelectPage and
        /// ToPhotoSelectPage. The print settings and transition mode are read here and handed on
        /// unchanged to the next page.
        /// </summary>
        public const string InitializeParamLayoutPreviewPrintSettingsKey = "LayoutPreviewPrintSettings";
        public const string InitializeParamLayoutPreviewTransisionModeKey = "LayoutPreviewTransisionMode";
        public const string InitializeParamPhotoLocationKey = "PhotoLocation";
        public const string InitializeParamDirectoryIdKey = "DirectoryId";
        public const string InitializeParamVoiceInteractionParametersKey = "VoiceInteractionParameters";

        /// <summary>
        /// Backing field of `SelectedPhotosCount` property.
        /// </summary>
        private int _selectedPhotosCount;

        /// <summary>
        /// Backing field of `SelectedPhotosCountText` property.
        /// </summary>
        private string _selectedPhotosCountText;

        /// <summary>
        /// Backing field of `IsPhotoSelected` property.
        /// </summary>
        private bool _isPhotoSelected;

        /// <summary>
        /// Backing field of `ConfirmSelectionCommand` Property.
        /// </summary>
        private ICommand _confirmSelectionCommand;

        protected ILocalPhotoProvider _localPhotoProvider;

        /// <summary>
        /// Provider whose Query is run by GetCloudPhotos for one page of a service's directory.
        /// </summary>
        protected CloudPhotoProvider _cloudPhotoProvider;

        /// <summary>
        /// Source whose Id picks the page flow in ToCloudNextPage and which is passed on to each
        /// pushed page. Its Id is read directly there, so it must be set before a listing is
        /// navigated.
        /// </summary>
        protected PhotoLocation _sourceLocation;

        /// <summary>
        /// Updated from the isLast part of every GetCloudPhotos result and passed to the next page,
        /// which uses it to know whether more pages can follow.
        /// </summary>
        protected bool _isLastPage = false;

        protected string _directoryId = string.Empty;

        protected int _currentPage = 1;

        /// <summary>
        /// Chooses the ToLayoutPreview branch. It stays default(NavigationState) when Initialize
        /// gets no entry for it.
        /// </summary>
        protected NavigationState _layoutPreviewTransisionNavigationState;

        /// <summary>
        /// Print settings forwarded to the next page and to the layout preview. It is null when
        /// Initialize gets no entry for it.
        /// </summary>
        protected PrintSettings _layoutPrintSettings;

        /// <summary>
        /// Runs the cloud query with a cancellation token. A cancelled run surfaces as
        /// OperationCanceledException, which GetCloudPhotos absorbs.
        /// </summary>
        protected AsyncTaskUtils<(IEnumerable<ICloudPhoto> cloudPhotos, bool isLast)> _getCloudPhotosTask;

        /// <summary>
        /// Background-task id taken in OnConfirmSelection and released with it in that method's
        /// finalize callback.
        /// </summary>
        private long _taskId;

        /// <summary>
        /// Re-entry guard for OnConfirmSelection, so a second tap while confirming does nothing. It
        /// is cleared in the finally block on every path.
        /// </summary>
        private bool _isExecuteDone = false;


        /// <summary>
        /// Number of photos selected.
        /// </summary>
        public int SelectedPhotosCount
        {
            get => _selectedPhotosCount;
            set
            {
                SetProperty(ref _selectedPhotosCount, value);
                // Every assignment refreshes the text and the flag together. For example, 3 is
                // formatted into the localized count string and sets IsPhotoSelected to true,
                // while 0 sets it to false.
                SelectedPhotosCountText = string.Format(Resources.Localize.LocalizeStrings.gl_SelectPhoto_Count, _selectedPhotosCount);
                IsPhotoSelected = _selectedPhotosCount > 0;
            }
        }

        /// <summary>
        /// Selected photo count text.
        /// ("##/20", etc.)
        /// </summary>
        public string SelectedPhotosCountText
        {
            get => _selectedPhotosCountText;
            set => SetProperty(ref _selectedPhotosCountText, value);
        }

        /// <summary> 
        /// Photo selected state.
        /// If one or more photos are selected, 'True'.
        /// </summary>
        public bool IsPhotoSelected
        {
            get => _isPhotoSelected;
            set => SetProperty(ref _isPhotoSelected, value);
        }

        /// <summary>
        /// Command of Selected Photo decision (Next).
        /// </summary>
        public ICommand ConfirmSelectionCommand
        {
            get
            {
                // Created once and reused. Overlapping runs are blocked inside OnConfirmSelection
                // rather than by the command.
                if (_confirmSelectionCommand == null)
                {
                    _confirmSelectionCommand = new AsyncDelegateCommand(OnConfirmSelection);
                }

                return _confirmSelectionCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to check confirm deselect all photos when voice interaction is true.
        /// </summary>
        public override bool VoiceInteractionConfirmDeselectAllPhotos
        {
            get => true;
        }

        /// <summary>
        /// Gets a value indicating whether to use selected category when voice interaction is true.
        /// </summary>
        public override bool VoiceInteractionUseLayoutCategoryFromPreference
        {
            get => true;
        }

        public BasePhotoViewModel()
        {
            _localPhotoProvider = DependencyService.Get<ILocalPhotoProvider>();
            _cloudPhotoProvider = new CloudPhotoProvider();
            // Every instance gets its own task wrapper, so queries from different pages do not
            // share one.
            _getCloudPhotosTask = new AsyncTaskUtils<(IEnumerable<ICloudPhoto> cloudPhotos, bool isLast)>();
        }

        public override void Initialize(object param)
        {
            base.Initialize(param);
            // When non-null, param must be a Dictionary<string, object>. Missing keys fall back to
            // null settings and the default navigation state.
            if (param != null)
            {
                var parameters = param as Dictionary<string, object>;
                _layoutPrintSettings = parameters.ContainsKey(InitializeParamLayoutPreviewPrintSettingsKey)
                    ? (PrintSettings)parameters[InitializeParamLayoutPreviewPrintSettingsKey]
                    : null;
                _layoutPreviewTransisionNavigationState = parameters.ContainsKey(InitializeParamLayoutPreviewTransisionModeKey)
                    ? (NavigationState)parameters[InitializeParamLayoutPreviewTransisionModeKey]
                    : default(NavigationState);
            }
        }

        public override void ReInitialize(object param)
        {
            base.ReInitialize(param);
        }

        protected async Task OnIndicatorStart()
        {
            await NavigationService.Instance.ShowProgressDialog();
        }

        protected async Task OnIndicatorEnd()
        {
            await NavigationService.Instance.DissmissProgressDialog();
        }

        /// <summary>
        /// Shows the progress indicator, fetches the first listing page and navigates. The pushed
        /// page methods dismiss the indicator themselves. On any failure it logs, dismisses the
        /// indicator, shows a file-access alert, restores the selection and pops back to the
        /// location page.
        /// </summary>
        protected async Task GetCloudPhotosAndToNextPage(string serviceId, string directoryId = "", string displayTitle = null)
        {
            try
            {
                await OnIndicatorStart();
                List<ICloudPhoto> photos = await GetCloudPhotos(serviceId, directoryId);
                await ToCloudNextPage(photos, directoryId, displayTitle);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                await OnIndicatorEnd();
                await NavigationService.Instance.DisplayAlertAsync(Resources.Localize.LocalizeStrings.ms_WebService_FileAccess_Failed, Resources.Localize.LocalizeStrings.gl_OK);
                SelectionClearAtError();

                await ToPhotoLocationPage();
            }
        }

        /// <summary>
        /// Queries the given page and records whether it is the last one. For example, page 2
        /// returning isLast = true sets _isLastPage to true. A cancelled query returns the initial
        /// empty list and leaves _isLastPage unchanged. Other exceptions propagate to the caller.
        /// </summary>
        protected async Task<List<ICloudPhoto>> GetCloudPhotos(string serviceId, string directoryId = "", int page = 1)
        {
            List<ICloudPhoto> photos = new List<ICloudPhoto>();

            try
            {
                var result = await _getCloudPhotosTask?.RunTaskAsync(cancelToken =>
                {
                    var queryResult = _cloudPhotoProvider?.Query(serviceId, directoryId, page, cancelToken);
                    return queryResult.Value;
                });

                var (cloudPhotos, isLast) = result;
                _isLastPage = isLast;

                photos = cloudPhotos?.ToList();
            }
            catch (OperationCanceledException)
            {
                // Do nothing.
            }
            catch (Exception)
            {
                throw;
            }

            return photos;
        }

        /// <summary>
        /// Builds an IPhoto list with folders first, as placeholder photos, followed by the real
        /// photos. For example, [photoA, folderX, photoB] becomes [placeholder X, photoA, photoB].
        /// Exceptions are logged and the items added so far are returned.
        /// </summary>
        protected List<IPhoto> CastToPhotos(IEnumerable<ICloudPhoto> cloudPhotos)
        {
            var photos = new List<IPhoto>();
            try
            {
                // casting Cloud to iPhoto
                List<List<ICloudPhoto>> castedCloudPhotos = cloudPhotos
                                                                    .Select((x, i) => (index: i, value: x))
                                                                    .GroupBy(x => x.value is PhotoLocation)
                                                                    .Select(x => x.Select(v => v.value).ToList())
                                                                    .ToList();

                var photoLocations = new List<PhotoLocation>();
                var iPhotos = new List<IPhoto>();
                foreach (var item in castedCloudPhotos)
                {
                    // Grouping on "is PhotoLocation" yields at most two uniform groups, so the
                    // first item decides the type of the whole group.
                    if (item.First() is PhotoLocation)
                    {
                        photoLocations = item?.Cast<PhotoLocation>().ToList();
                    }
                    else
                    {
                        iPhotos = item?.Cast<IPhoto>().ToList();
                    }
                }

                // Placeholders inherit the location and album ids of the first real photo. When
                // the page has only folders, both ids are empty.
                string locationId = iPhotos.Any() ? iPhotos.First().LocationId : string.Empty;
                string albumId = iPhotos.Any() ? iPhotos.First().AlbumId : string.Empty;

                foreach (var p in photoLocations)
                {
                    if (p is null)
                    {
                        continue;
                    }

                    // NewInstance gives each placeholder its own object. The "-1" sizes and
                    // "text/directory" mime type mark it as a folder rather than an image.
                    var photo = DependencyService.Get<IPhoto>(DependencyFetchTarget.NewInstance);
                    photo?.UpdateProperty(
                        id: p.Id,
                        path: null,
                        width: "-1",
                        height: "-1",
                        orientation: default,
                        locationId: locationId,
                        albumId: albumId,
                        name: p.DisplayTitle,
                        mimeType: "text/directory",
                        dateTime: default,
                        thumbnailURL: string.Empty
                    );

                    photos.Add(photo);
                }

                photos.AddRange(iPhotos);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }

            return photos;
        }

        /// <summary>
        /// Selected photo confirmation. (Handling of the 'Next' button click)
        /// </summary>
        protected async Task OnConfirmSelection()
        {
            // Returns at once while a confirmation is already running.
            if (_isExecuteDone)
            {
                return;
            }
            _isExecuteDone = true;

            try
            {
                // Confirmation proceeds only from the location, album or photo selection pages.
                // The early return still clears the guard in the finally block.
                if (NavigationService.Instance.CurrentPage.GetType() != typeof(PhotoLocationSelectPage)
                    && NavigationService.Instance.CurrentPage.GetType() != typeof(PhotoAlbumSelectPage)
                    && NavigationService.Instance.CurrentPage.GetType() != typeof(PhotoSelectPage))
                {
                    return;
                }

                var cancelTokenSource = new CancellationTokenSource();

                bool isExcluded = false;

                // CatchAsync takes the body, an error handler receiving the exception type and
                // exception, and a finalize callback. The progress dialog's cancel action is wired
                // to this token source.
                await ExceptionUtils.CatchAsync(async () =>
                {
                    // Display progress bar from download start to end
                    await NavigationService.Instance.ShowProgressDialog(
                        Resources.Localize.LocalizeStrings.ms_Processing,
                        cancelTokenSource.Cancel
                    );

                    // Keeps the app alive in the background and the screen on while photos are
                    // confirmed. The finalize callback undoes both.
                    _taskId = AppInfo.BeginBackgroundTask();
                    AppInfo.SetKeepScreen(true);

                    // Analytics are sent only when the derived type is the photo selection view
                    // model.
                    if (this is PhotoSelectViewModel)
                    {
                        SendLogAnalystPhotoSelect();
                    }

                    // Confirmation runs off the UI thread with the cancel token. A true result
                    // means some photos were dropped from the selection.
                    isExcluded = await Task.Run(() => PhotoSelectionService.Instance.ConfirmSelectedPhotos(cancelTokenSource.Token));

                    await NavigationService.Instance.DissmissProgressDialog();

                    // The count is refreshed from the pending selection, which confirmation may
                    // have shrunk.
                    SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
                    // With excluded photos the user stays on this page to review the reduced
                    // selection. Otherwise navigation continues to the layout preview.
                    if (isExcluded)
                    {
                        await NavigationService.Instance.DisplayAlertAsync(Resources.Localize.LocalizeStrings.ms_WebService_InvalidPhoto_Deselect, Resources.Localize.LocalizeStrings.gl_OK);
                    }
                    else
                    {
                        await ToLayoutPreview();
                    }

                },
                 (async (t, e) =>
                 {
                     DebugLog.Error(this, e);
                     await NavigationService.Instance.DissmissProgressDialog();
                     // A cancel only dismisses the dialog. A file IO failure reports low storage
                     // and keeps the selection. Any other failure restores the selection and pops
                     // back to the location page.
                     if (t != ExceptionType.Cancel)
                     {
                         if (t == ExceptionType.FileIO)
                         {
                             await NavigationService.Instance.DisplayAlertAsync(Resources.Localize.LocalizeStrings.ms_Not_Enough_Space, Resources.Localize.LocalizeStrings.gl_OK);
                         }
                         else
                         {
                             await NavigationService.Instance.DisplayAlertAsync(Resources.Localize.LocalizeStrings.ms_WebService_FileAccess_Failed, Resources.Localize.LocalizeStrings.gl_OK);
                             SelectionClearAtError();
                             await ToPhotoLocationPage();
                         }
                     }
                 }),
                 () =>
                 {
                     // Finalize
                     AppInfo.SetKeepScreen(false);
                     // Releases the background task and screen lock taken above, then disposes the
                     // token source.
                     AppInfo.EndBackgroundTask(_taskId);

                     cancelTokenSource?.Dispose();
                     cancelTokenSource = null;
                 });
            }
            finally
            {
                _isExecuteDone = false;
            }
        }

        /// <summary>
        /// Clear the selected state when an error occurs while displaying the screen.
        /// </summary>
        protected void SelectionClearAtError()
        {
            // While a photo is being swapped, the pending selection is emptied. Otherwise it is
            // reset to a copy of the committed selection, so a pending count of 8 over 5 committed
            // drops back to 5.
            if (PhotoSelectionService.Instance.SwappingPhoto != null)
            {
                PhotoSelectionService.Instance.TempSelectedPhotos.Clear();
            }
            else
            {
                PhotoSelectionService.Instance.TempSelectedPhotos = new System.Collections.ObjectModel.ObservableCollection<IPhoto>(PhotoSelectionService.Instance.SelectedPhotos);
            }
            SelectedPhotosCount = PhotoSelectionService.Instance.TempSelectedPhotos.Count;
        }

        protected async Task ToPhotoLocationPage()
        {
            // Pops pages until the photo location selection view model is on top.
            await NavigationService.Instance.PopUntilAsync<PhotoLocationSelectViewModel>();
        }

        /// <summary>
        /// Changed to the photo album selection page when selecting from a removable source.
        /// </summary>
        protected async Task ToPhotoAlbumSelectPage(string displayTitle = null, IEnumerable<PhotoLocation> photoLocations = null, string directoryId = "")
        {
            // Ends the indicator started in GetCloudPhotosAndToNextPage before the new page is
            // pushed.
            await OnIndicatorEnd();
            // Passes the fetched folders, their last-page flag and the source and directory, so
            // the album page can page further. The print settings and transition mode travel along
            // for the eventual layout preview.
            var initParam = new Dictionary<string, object>()
            {
                { InitializeParamPhotoLocationKey, _sourceLocation },
                { InitializeParamDirectoryIdKey, directoryId },
                { PhotoAlbumSelectViewModel.InitializeParamPageTitleKey, displayTitle },
                { PhotoAlbumSelectViewModel.InitializeParamAcquiredPhotoLocationListKey, photoLocations },
                { PhotoAlbumSelectViewModel.InitializeParamAcquiredPhotoLocationListIsLastKey, _isLastPage },
                { InitializeParamLayoutPreviewPrintSettingsKey, _layoutPrintSettings },
                { InitializeParamLayoutPreviewTransisionModeKey, _layoutPreviewTransisionNavigationState }
            };

            await NavigationService.Instance.PushAsync<PhotoAlbumSelectViewModel>(initParam);
        }

        /// <summary>
        /// Changed to the photo Select page when selecting from a removable source.
        /// </summary>
        protected async Task ToPhotoSelectPage(string displayTitle = null, IEnumerable<IPhoto> photos = null, string directoryId = "")
        {
            await OnIndicatorEnd();
            // Same hand-off as the album page, but carries the photo list and its last-page flag.
            var initParam = new Dictionary<string, object>
            {
                { InitializeParamPhotoLocationKey, _sourceLocation },
                { InitializeParamDirectoryIdKey, directoryId },
                { PhotoSelectViewModel.InitializeParamPageTitleKey, displayTitle },
                { PhotoSelectViewModel.InitializeParamAcquiredPhotoListKey, photos },
                { PhotoSelectViewModel.InitializeParamAcquiredPhotoListIsLastKey, _isLastPage },
                { InitializeParamLayoutPreviewPrintSettingsKey, _layoutPrintSettings },
                { InitializeParamLayoutPreviewTransisionModeKey, _layoutPreviewTransisionNavigationState }
            };

            await NavigationService.Instance.PushAsync<PhotoSelectViewModel>(initParam);
        }

        private async Task ToLayoutPreview()
        {
            // Push opens the layout preview with the print settings and removes pages down to the
            // root. Modal closes the modal stack. None leaves navigation as it is.
            switch (_layoutPreviewTransisionNavigationState)
            {
                case NavigationState.Push:
                    // Set before the push so the navigation bar is not refreshed during the stack
                    // rewrite.
                    SkipUpdateNavigationBar = true;
                    var initParam = new Dictionary<string, object>
                     {
                         { LayoutPreviewViewModel.InitializeParamPrintSettingsKey, _layoutPrintSettings },
                     };

                    await NavigationService.Instance.PushAsyncAndRemoveUntilRoot<LayoutPreviewViewModel>(initParam);
                    break;
                case NavigationState.Modal:
                    await PopModalAsync(null, true);
                    break;
                case NavigationState.None:
                    break;
            }
        }

        /// <summary>
        /// Send log analyst, photo select event.
        /// </summary>
        private void SendLogAnalystPhotoSelect()
        {
            // The sort order preference maps "New", also the default when unset, to 0 and any
            // other value to 1.
            var numPhotoOrder = PreferenceUtil.Load("SelectPhotoSortOrder", "New") == "New" ? 0 : 1;
            var eventParam = new Dictionary<string, object>
            {
                { "num_photo_order", numPhotoOrder }
            };
            AnalystLogger.LogEvent("fenledex_photo_select", eventParam);
        }

        /// <summary>
        /// Chooses the next page from what the listing holds. An all-folder, non-empty listing goes
        /// to album selection. A mixed, all-photo or empty listing goes to photo selection, with
        /// folders as placeholders and duplicates removed by Distinct.
        /// </summary>
        private async Task ToCloudNextPage(IEnumerable<ICloudPhoto> cloudPhotos, string directoryId = "", string displayTitle = null)
        {
            try
            {
                // Migrate to the screen according to the type of photo on the next page.
                // Page flow is not distributed for each source. 
                
                // Forward to photo selection page
                if (_sourceLocation.Id == "000n")
                {
                    IEnumerable<IPhoto> iPhotos = CastToPhotos(cloudPhotos).Distinct();
                    await ToPhotoSelectPage(displayTitle, iPhotos, directoryId);
                    return;
                }

                // Forward if it's all directories (album list) or all photos
                if (cloudPhotos.Any())
                {
                    // For example, [folderA, folderB] goes to album selection, while [folderA,
                    // photo1] falls through and becomes [placeholderA, photo1].
                    if (!cloudPhotos.Any(i => i is IPhoto))
                    {
                        var photoLocations = cloudPhotos.Cast<PhotoLocation>();
                        await ToPhotoAlbumSelectPage(displayTitle, photoLocations, directoryId);
                        return;
                    }
                }

                IEnumerable<IPhoto> photos = CastToPhotos(cloudPhotos).Distinct();
                await ToPhotoSelectPage(displayTitle, photos, directoryId);
            }
            catch
            {
                throw;
            }
        }
    }
}
