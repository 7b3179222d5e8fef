/*
 * Renders layout pages to images, both for the on-screen preview and for the output handed to a
 * writer, and handles page deletion and refreshing the preview when the app resumes. The resume
 * handler rebuilds the preview on the main thread, keeping the reshuffled pages unless a reset is
 * requested, and shows tips only on the first appearance. RenderImageAsync renders pages one by
 * one on a background thread, turning calendar media a quarter turn before writing, and retries
 * once per remaining count after an I/O failure. RenderPreviewPage renders a single page through
 * _previewTaskUtils and keeps IsLoading and voice-interaction suppression set until a continuation
 * clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using SkiaSharp;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using static FENLEDEX.Views.CustomDialog.ProgressDialog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// Class LayoutPreviewViewModel.
    /// Implements the <see cref="FENLEDEX.ViewModels.ModelBase.ApplicationVoiceInteractionViewModelBase" />
    /// </summary>
    /// <seealso cref="FENLEDEX.ViewModels.ModelBase.ApplicationVoiceInteractionViewModelBase" />
    public partial class LayoutPreviewViewModel : ApplicationVoiceInteractionViewModelBase
    {
        #region Method

        /// <summary>
        /// Executes when app resume from background.
        /// </summary>
        public async Task OnAppResumeFromBackgroundAsync(bool isResetPreview, bool isInitPreviewItem)
        {
            // Waits 50 ms, then queues the refresh on the main thread; this method does not wait
            // for that queued work to run.
            await Task.Delay(50);
            Device.BeginInvokeOnMainThread(() =>
            {
                //to avoid no UI execution
                List<LayoutPage> reShufflePages = null;
                // With a shuffled layout, a reset clears the reshuffle undo/redo history and
                // refreshes its state; otherwise the current reshuffled pages are passed on so the
                // refresh keeps them. reShufflePages stays null when the layout is not shuffled or
                // on reset.
                if (IsShuffleLayout)
                {
                    if (isResetPreview)
                    {
                        _reShuffleUndoRedoHandler.ClearCount();
                        UpdateReShuffleUndoRedo();
                    }
                    else
                        reShufflePages = _reShuffleUndoRedoHandler.GetCurrentPages();
                }
                UpdatePreview(isResetPreview, isInitPreviewItem, isResetPreview, isInitPreviewItem, false, reShufflePages, false);

                if (_layoutSettingDataSource.PrintSettings.Category == LayoutCategory.Calendar)
                {
                    // For calendars the flag is not cleared here, so the delayed tips step after
                    // the dispatch still sees it set; only the mask-only progress dialog is shown
                    // now.
                    if(_isFirstAppearing)
                    {
                        NavigationService.Instance.ShowProgressDialog(ProgressDialogType.MaskOnly, null, null, false);
                    }
                }
                else
                {
                    if (_isFirstAppearing)
                    {
                        // For other categories tips are shown at once and the flag is cleared, so
                        // later resumes skip this.
                        ShowTipsIfNeeded(_layoutSettingDataSource.PrintSettings.Category);

                        _isFirstAppearing = false;
                    }
                }
            });

            if (_layoutSettingDataSource.PrintSettings.Category == LayoutCategory.Calendar)
            {
                //1 second delay for progress dialog
                if (_isFirstAppearing)
                {
                    // Calendar tips appear one second after the mask dialog, and the flag is
                    // cleared on the calling thread after queuing them.
                    await Task.Delay(1000);
                    Device.BeginInvokeOnMainThread(() => ShowTipsIfNeeded(LayoutCategory.Calendar));
                    _isFirstAppearing = false;
                }
            }
        }

        //アプリ内で編集して終わると同じページを再表示して編集を続けられるので、ページを消して表示する
        public void ResetPreview()
        {
            // Clears the page list first so that UpdatePreview rebuilds every page rather than
            // reusing the previously shown ones.
            LayoutPreviewPageList.Clear();
            UpdatePreview(true, false, true, false, false, null, false);
        }

        /// <summary>
        /// pageInfo is indexed from 0 to pageCount - 1, and writer is called once per page with
        /// that page's print attributes. The page index lives outside the try, so after a retry the
        /// loop resumes at the page that failed instead of starting over.
        /// </summary>
        public async Task RenderImageAsync(int pageCount, 
            List<(LayoutPage LayoutPage, List<BaseDecorationItem> DrawItems, IReadOnlyDictionary<AttributeKey, string> PrintAttributes)> pageInfo,
            CancellationToken cancelToken,
            Action<int> prepareRetry,
            Action<Stream, CancellationToken, IReadOnlyDictionary<AttributeKey, string>> writer)
        {
            await Task.Run(() =>
            {
                // Remembers the remaining-page count passed to the last retry; a second I/O
                // failure with the same remaining count is rethrown instead of retried. Example:
                // PageCount 5, failure at i = 2 gives newCount 3 and prepareRetry(3); if page 2
                // fails again, newCount is 3 again and the exception propagates.
                int prepareRetryLimit = 0;
                int i = 0;
                while (i < pageCount)
                {
                    try
                    {
                        for (; i < pageCount; i++)
                        {
                            using (Stream stream = LayoutImageRender(renderer, pageInfo[i].LayoutPage, cancelToken, pageInfo[i].DrawItems, i))
                            {
                                // When the media source attribute names the calendar paper type,
                                // the rendered image is decoded, rotated and re-encoded before
                                // writing; otherwise the render stream goes to the writer as is.
                                if (LayoutSettingDataSource.PrintSettings.Attributes[AttributeKey.MediaSource] == PaperTypeLandscape.Calendar.ToString()) // S-19-013
                                {
                                    using (SKBitmap originalSKbitmap = SKBitmap.Decode(stream))
                                    using (SKBitmap rotatedSKbitmap = new SKBitmap(originalSKbitmap.Height, originalSKbitmap.Width))
                                    {
                                        using (var canvas = new SKCanvas(rotatedSKbitmap))
                                        {
                                            // Translating by the new width, then rotating 90
                                            // degrees, maps a source point (x, y) to (width - y,
                                            // x). In the 400x600 example the source origin lands
                                            // at (600, 0), so the image turns clockwise and stays
                                            // inside the canvas.
                                            canvas.Translate(rotatedSKbitmap.Width, 0);
                                            canvas.RotateDegrees(90);

                                            canvas.DrawBitmap(originalSKbitmap, 0, 0);
                                        }
                                        // Re-encoded as JPEG at quality 100, and the writer reads
                                        // from the encoded data's stream.
                                        using (SKImage skImage = SKImage.FromBitmap(rotatedSKbitmap))
                                        using (SKData imageData = skImage.Encode(SKEncodedImageFormat.Jpeg, 100))
                                        using (Stream copyStream = imageData.AsStream())
                                        {
                                            writer(copyStream, cancelToken, pageInfo[i].PrintAttributes);
                                        }
                                    }
                                }
                                else
                                {
                                    writer(stream, cancelToken, pageInfo[i].PrintAttributes);
                                }
                            }
                            // Cancellation is checked after each page is written; the resulting
                            // OperationCanceledException is logged by the general catch and
                            // rethrown.
                            cancelToken.ThrowIfCancellationRequested();
                        }
                    }
                    catch (IOException ioException)
                    {
                        DebugLog.Error(this, ioException);

                        bool retryLimitedPrint = false;
                        if (prepareRetry != null)
                        {
                            // Uses the PageCount property, not the pageCount parameter, to work
                            // out how many pages remain from the failed index.
                            int newCount = PageCount - i;
                            if (prepareRetryLimit != newCount)
                            {
                                prepareRetryLimit = newCount;

                                try
                                {
                                    // If prepareRetry throws, the error is logged and
                                    // retryLimitedPrint stays false, so the original I/O exception
                                    // is rethrown.
                                    prepareRetry(newCount);
                                    retryLimitedPrint = true;
                                }
                                catch (Exception retryException)
                                {
                                    DebugLog.Error(this, retryException);
                                }
                            }
                        }
                        if (!retryLimitedPrint)
                        {
                            //もう一度プリントできないならスローするしかない
                            throw;
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog.Error(this, e);
                        throw;
                    }
                }
            });
        }

        private async Task<Stream> RenderPreviewPage(LayoutPage page, CancellationTokenSource cancelTokenSource)
        {
            // Voice interaction is suppressed and IsLoading set before rendering starts; the
            // continuation below undoes both whatever the outcome.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();
            IsLoading = true;
            var token = cancelTokenSource.Token;
            _currentPreviewTask = _previewTaskUtils.RunTask((input, cancelToken) =>
            {
                try
                {
                    // Preview rendering passes no draw items and page index 0.
                    var res = LayoutImageRender(renderer, page, cancelToken, null, 0);
                    
                    return res;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown untouched so the task ends canceled and skips the
                    // photo-reset path below.
                    throw;
                }
                catch (Exception)
                {
                    // Any other failure clears the photo selection, rebuilds the preview and shows
                    // an error alert on the main thread, then rethrows so the task faults.
                    PhotoSelectionService.Instance.SwappingPhoto = null;
                    PhotoSelectionService.Instance.SelectedPhotos.Clear();
                    PhotoSelectionService.Instance.ClearPhotoCountInAlbum();
                    
                    DebugLog.Info(this, "RenderPreviewPage ERROR: Rendering Image Failed." );
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        //Restore Preview if undo redo
                        UpdatePreview(true, true, true, false, false, null, false);
                        _ = NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
                    });
                    throw;
                }
                
            }, page, token);

            _currentPreviewTask.ContinueWith(task =>
            {
                try
                {
                    if (task.IsCompleted)
                    {
                        DebugLog.Info(this, "RenderPreviewPage SUCCESS");
                    }
                    if (task.IsCanceled)
                    {
                        DebugLog.Info(this, "RenderPreviewPage CANCEL");
                    }
                    //Unexpected faulted (e.g. sd card image)
                    if (task.IsFaulted)
                    {
                        // On a fault, checks whether any photo placed on this page no longer
                        // exists, but only while photos are selected. A missing file clears the
                        // selection, restores the preview and alerts; anything else is only
                        // logged.
                        var isImagePhoto = true;
                        if (PhotoSelectionService.Instance.SelectedPhotos.Count > 0)
                        {
                            foreach (var i in page.ImageForms)
                            {
                                var photoLayout = i.BaseImage as IPhoto;
                                if (photoLayout != null && !photoLayout.Exists())
                                {
                                    isImagePhoto = false;
                                    break;
                                }
                            }
                        }
                        if (!isImagePhoto)
                        {
                            PhotoSelectionService.Instance.SwappingPhoto = null;
                            PhotoSelectionService.Instance.SelectedPhotos.Clear();
                            PhotoSelectionService.Instance.ClearPhotoCountInAlbum();

                            DebugLog.Info(this, "RenderPreviewPage ERROR: Image Not Exist");
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                //Restore Preview if undo redo
                                UpdatePreview(true, true, true, false, false, null, false);
                                _ = NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
                            });
                        }
                        else
                        {
                            DebugLog.Info(this, "RenderPreviewPage ERROR: !!!!!!!!!!!! Other Error)");
                        }
                    }

                }
                catch (Exception e)
                {
                    DebugLog.Error(this, e);
                }
                // Runs after every outcome, including errors caught above, so the loading state
                // and voice suppression are always released.
                IsLoading = false;
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            });
            // Awaiting the task passes the rendered stream to the caller, or rethrows its
            // cancellation or fault.
            return await _currentPreviewTask;
        }

        /// <summary>
        /// Deletes the page asynchronous.
        /// </summary>
        public async Task DeletePageAsync()
        {
            try
            {
                LayoutPreviewItem currentLayoutPreview = LayoutPreviewPageList.CurrentLayoutPreview;
                IList<ImageForm> imageForms = currentLayoutPreview.LayoutPage.ImageForms;

                // The last remaining page cannot be deleted; the user only gets a notice.
                if (PageCount <= 1)
                {
                    await NavigationService.Instance.DisplayAlertAsync(
                        LocalizeStrings.ms_Delete_Last_Page,
                        LocalizeStrings.gl_OK);
                }
                else
                {
                    var answer = await NavigationService.Instance.DisplayAlertAsync(
                        LocalizeStrings.ms_Confirm_Delete_Page,
                        LocalizeStrings.gl_Yes,
                        LocalizeStrings.gl_No);
                    if (answer)
                    {
                        foreach (var i in imageForms)
                        {
                            // A photo leaves the selection only if the layout uses same-id images
                            // or no other image form shares its id; the count includes this form,
                            // so 1 means it is the only one. Each slot is then reset to the empty
                            // template and marked invalid.
                            var sameIdImageFormList = LayoutPreviewPageList.GetImageFormsFromId(i.BaseImage.Id);
                            if (IsSameIdImageLayout
                                || sameIdImageFormList.Count <= 1)
                            {
                                PhotoSelectionService.Instance.SelectedPhotos.Remove(i.BaseImage as IPhoto);
                            }
                            i.BaseImage = LayoutPreviewPageList.GetEmptyPhotoTemplate();
                            i.IsValid = false;
                        }
                        // The page's reshuffle undo entry is removed at the current position
                        // before moving to the previous page, while CurrentPagePosition still
                        // points at the deleted page.
                        _reShuffleUndoRedoHandler.RemoveUndoStackPage(CurrentPagePosition);
                        ToPrevPage();
                        LayoutPreviewPageList.RemovePage(currentLayoutPreview);
                        // Rebuilds _localPhotos from the remaining pages' image forms after the
                        // removal.
                        _localPhotos = LayoutPreviewPageList.GetImageForms();
                        
                        _isPageDeleted = true;
                        // Refreshes with the reshuffle handler's current pages so a shuffled
                        // layout keeps its arrangement after the deletion.
                        UpdatePreview(true, false, true, false, false, _reShuffleUndoRedoHandler.GetCurrentPages(), false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while deleting is logged and reported with a generic error alert
                // instead of propagating.
                DebugLog.Error(this, ex);
                await NavigationService.Instance.DisplayAlertAsync(
                    LocalizeStrings.ms_Unknown_Error,
                    LocalizeStrings.gl_OK);
            }
        }

        #endregion
    }
}
