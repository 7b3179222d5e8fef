/*
 * Builds the preview's photo list and page count, and handles page navigation, undo/redo for paint
 * strokes and reshuffles, moves to the paper and photo screens, settings-panel flags, and
 * printing. Photo selection comes from the shared PhotoSelectionService.Instance, and print images
 * pass through the shared PrintHistoryService.Instance. Printing runs in order:
 * ExecutePrintCommand checks the layout and permissions, AddHistory renders each page into history
 * or temporary images, SetSendImages collects those images, and then CPIS is opened or the print
 * progress modal is pushed. Operations that rebuild the preview run between
 * BeginIgnoringOpenVoiceInteraction and EndIgnoringOpenVoiceInteraction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.ApplicationLink;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.PrintHistory;
using FENLEDEX.Models.Preference;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Pages;
using FENLEDEX.Library.Constants;
using Rg.Plugins.Popup.Extensions;
using static FENLEDEX.Common.UIUtils;

namespace FENLEDEX.ViewModels.Pages
{
    // PreviewPageの内容
    public partial class LayoutPreviewViewModel : ApplicationVoiceInteractionViewModelBase
    {
        /// <summary>
        /// Returns the images the layout is built from and, as a side effect, sets IsPhotoSelected.
        /// With no selection it returns bundled sample images; with a selection it also records
        /// _lastSelectedIds.
        /// </summary>
        List<IBaseImage> GetPhotoList()
        {
            List<IBaseImage> photoList = PhotoSelectionService.Instance.SelectedPhotos.Select((x) => (IBaseImage)x).ToList();

            // An empty selection takes this branch, so the preview always has images to lay out.
            if (photoList.Count <= 0)
            {
                // 写真が選択されていない場合
                IsPhotoSelected = false;

                // サンプル写真を使用する
                photoList = new List<IBaseImage>();
                // Five bundled resource images serve as placeholders and are reused in turn.
                var list = new List<IBaseImage>()
                {
                    new TmpPhoto { Id = "FENLEDEX.Resources.PreviewTmpImage.img_preview_tmpimage_1.png" },
                    new TmpPhoto { Id = "FENLEDEX.Resources.PreviewTmpImage.img_preview_tmpimage_2.png" },
                    new TmpPhoto { Id = "FENLEDEX.Resources.PreviewTmpImage.img_preview_tmpimage_3.png" },
                    new TmpPhoto { Id = "FENLEDEX.Resources.PreviewTmpImage.img_preview_tmpimage_4.png" },
                    new TmpPhoto { Id = "FENLEDEX.Resources.PreviewTmpImage.img_preview_tmpimage_5.png" },
                };
                // Exactly MaxPrintPage sample entries are added, so the sample layout fills the
                // printable page count. For example, MaxPrintPage 12 yields samples 1 to 5, 1 to
                // 5, then 1 and 2. If MaxPrintPage is zero or less, the list stays empty.
                var maxCount = MaxPrintPage;
                var idx = 0;
                for (var i = 0; i < maxCount; i++)
                {
                    photoList.Add(list[idx]);
                    idx++;
                    // Wraps back to the first sample once all five have been used.
                    if (list.Count() <= idx)
                    {
                        idx = 0;
                    }
                }
            }
            else
            {
                // 写真が選択されている場合

                IsPhotoSelected = true;

                // ローカルキャッシュ情報がゆがんでいたら無視する(取得写真枚数と、選択された写真枚数が異なればゆがんでいるとみなす)
                if (!IsSameIdImageLayout)
                {
                    // Only when IsSameIdImageLayout is false and the cached list has entries is
                    // the result replaced by the cached BaseImage values, in cache order.
                    // Otherwise the selected photos are returned as they are.
                    if (_localPhotos != null && _localPhotos.Any())
                    {
                        photoList = _localPhotos?.Select(x => x.BaseImage).ToList();
                    }
                }

                // localPhotoListの作成(プリント前の履歴保存でも使用)
                _lastSelectedIds =
                PhotoSelectionService.Instance.SelectedPhotos?
                .Where(x => x != null)?
                .Select(x => x?.Id)?
                .ToList();

            }

            // The returned list is either the selection, the cached images, or the repeating
            // samples, depending on the branch taken above.
            return photoList;
        }

        /// <summary>
        /// LayoutCreatorの状態から、ページ数の数を数える
        /// </summary>
        /// <remarks>写真未選択時は1を出力する</remarks>
        /// <param name="layouter">対象のLayoutCreator</param>
        private void SetPageCount(LayoutCreator layouter)
        {
            // With no selection the layout holds sample images, so the page count is fixed at 1
            // instead of being asked of the layouter.
            int pageCount;
            var selectPhotoCount = PhotoSelectionService.Instance.SelectedPhotos.Count;
            if (selectPhotoCount > 0)
            {
                pageCount = layouter.GetPageCount();
            }
            else
            {
                pageCount = 1;
            }
            // PageCount is also the denominator in SetPageNumberString and the bound used by
            // SetSendImages.
            PageCount = pageCount;
        }

        /// <summary>
        /// アンドゥボタンが押された時のコマンド
        /// </summary>
        private void OnUndo()
        {
            // Precondition: at least one stroke exists, because Last throws on an empty sequence.
            // The IsUndo flag from UpdateUndoRedo is what enables this action.
            var polyLine = PaintSettingDataSource.PaintItem.Polylines.Last();
            // The removed stroke is pushed onto the undo store so that OnRedo can take it back
            // from the end.
            _paintUndoRedoHandler.PolylineUndoData.Add(polyLine);
            var count = PaintSettingDataSource.PaintItem.Polylines.Count;
            // Removes the same last stroke by index, so the drawing and the undo store stay in
            // step.
            PaintSettingDataSource.PaintItem.Polylines.RemoveAt(count - 1);
            // The flag stays set after the undo, for other members of this view model to read.
            _isUndoRedoExecuted = true;
        }

        /// <summary>
        /// リドゥボタンが押された時のコマンド
        /// </summary>
        private void OnRedo()
        {
            // The flag is true only for the duration of the Add below, so code reacting to the
            // polyline collection during that call can tell the stroke came from redo.
            _addPolylineByRedo = true;

            // The store works last-in first-out, so the most recently undone stroke is restored
            // first. As with undo, Last throws if the store is empty.
            var polyLine = _paintUndoRedoHandler.PolylineUndoData.Last();
            var undoCount = _paintUndoRedoHandler.PolylineUndoData.Count;
            _paintUndoRedoHandler.PolylineUndoData.RemoveAt(undoCount - 1);
            PaintSettingDataSource.PaintItem.Polylines.Add(polyLine);
            _addPolylineByRedo = false;

            _isUndoRedoExecuted = true;
        }

        /// <summary>
        /// アンドゥーリドゥボタン活性非活性を切り替える
        /// </summary>
        private void UpdateUndoRedo()
        {
            // A missing paint item or a null polyline collection both count as zero strokes when
            // asking whether undo is possible.
            if (PaintSettingDataSource.PaintItem != null)
            {
                IsUndo = _paintUndoRedoHandler.IsUndoEnabled(PaintSettingDataSource.PaintItem.Polylines?.Count ?? 0);
            }
            else
            {
                IsUndo = _paintUndoRedoHandler.IsUndoEnabled(0);
            }

            // Redo availability depends only on the handler's own stored strokes.
            IsRedo = _paintUndoRedoHandler.IsRedoEnabled();
        }

        /// <summary>
        /// セットシャッフルアンドゥボタンが押された時のコマンド
        /// </summary>
        private void OnReShuffleUndo()
        {
            //OpenVoice禁止
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // The handler returns a stored page list, and passing it to UpdatePreview rebuilds the
            // preview from that saved arrangement instead of a new shuffle.
            var layoutPageList = _reShuffleUndoRedoHandler.OnReShuffleUndo();
            UpdatePreview(false, false, true, false, true, layoutPageList); // リシャッフル
            // Refreshes both buttons after moving back in the reshuffle history, so they match the
            // handler's new position.
            UpdateReShuffleUndoRedo();
            _isShuffleUndoRedoExecuted = true;

            //OpenVoice許可
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// セットシャッフルリドゥボタンが押された時のコマンド
        /// </summary>
        private void OnReShuffleRedo()
        {
            //OpenVoice禁止
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // Mirrors OnReShuffleUndo, but steps forward in the reshuffle history.
            var layoutPageList = _reShuffleUndoRedoHandler.OnReShuffleRedo();
            UpdatePreview(false, false, true, false, true, layoutPageList); // リシャッフル
            UpdateReShuffleUndoRedo();
            _isShuffleUndoRedoExecuted = true;

            //OpenVoice許可
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// セットシャッフルのアンドゥーリドゥ活性非活性を切り替える
        /// </summary>
        private void UpdateReShuffleUndoRedo()
        {
            // Both flags come straight from the reshuffle handler, so they are refreshed after
            // every change to its history.
            IsReShuffleUndo = _reShuffleUndoRedoHandler.IsUndoEnabled();
            IsReShuffleRedo = _reShuffleUndoRedoHandler.IsRedoEnabled();
        }

        /// <summary>
        /// 指定したRendererから、指定したLayoutPageの画像を描画して、そのストリームを得る
        /// </summary>
        /// <param name="renderer">指定するLayoutRenderer</param>
        /// <param name="page">LayoutPage</param>
        /// <param name="cancelToken">CancellationToken</param>
        /// <param name="decorationItems">デコレーションアイテム</param>
        /// <param name="pageNumber">ページ番号</param>
        private Stream LayoutImageRender(LayoutRenderer renderer, LayoutPage page, CancellationToken cancelToken,
            List<BaseDecorationItem> decorationItems = null, int pageNumber = 0)
        {

            // The caller receives and owns this stream; it is not disposed here.
            var memoryStream = new MemoryStream();
            if (decorationItems != null)
            {
                // Decoration items are handed to the renderer as IAdditionalImage values so they
                // are drawn onto the page image.
                var iAdditionalImageList = new List<IAdditionalImage>(decorationItems);
                renderer.RenderPageImage(memoryStream, page, cancelToken, false, iAdditionalImageList);
            }
            else
            {
                renderer.RenderPageImage(memoryStream, page, cancelToken, false);
            }
            // Rendering leaves the position after the written bytes; rewinding lets the caller
            // read the image from its first byte.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        /// <summary>
        /// 指定したRendererから、プレビューページの指定のLayoutPageの画像を描画して、そのImageSourceを得る
        /// </summary>
        /// <remarks>プレビューページの描画は一部プリントと異なる</remarks>
        /// <param name="renderer">指定するLayoutRenderer</param>
        /// <param name="page">LayoutPage</param>
        /// <param name="pageIndex">ページ番号</param>
        private ImageSource RenderPreviewPage(LayoutRenderer renderer, LayoutPage page, int pageIndex)
        {
            // Rendering is deferred. The Stream delegate calls RenderPreview only when the image
            // is requested, passing the request's token and its current cancellation state. The
            // Key combines renderer, page index, page and print attributes.
            return new LayoutStreamImageSource
            {
                Key = _previewCacheKey.MakeKey(renderer, pageIndex, page,
                _layoutSettingDataSource.PrintSettings.Attributes),
                Stream = async t => RenderPreview(renderer, page, t, t.IsCancellationRequested)
            };
        }

        /// <summary>
        /// ページ番号表記文字の設定
        /// 　ページ　2/9
        /// </summary>
        void SetPageNumberString()
        {
            // CurrentPagePosition is zero-based, so it is shifted by one. Position 1 with
            // PageCount 9 fills the two placeholders of the localized format with 2 and 9.
            var current = CurrentPagePosition + 1;
            var num = string.Format(LocalizeStrings.gl_Preview_Page_Number, current, PageCount);
            PreviewPageNumberString = num;
        }

        /// <summary>
        /// 次のページを表示します
        /// </summary>
        void ToNextPages()
        {
            // No bounds check happens here; CanMoveNextPage is the guard.
            CurrentPagePosition = CurrentPagePosition + 1;
        }

        /// <summary>
        /// 次ページ表示可能かどうかを返します
        /// </summary>
        /// <returns>遷移可能ならtrue</returns>
        bool CanMoveNextPage()
        {
            // Moving forward needs a page after the current one plus the shared condition from
            // CanMovePage.
            return !IsLastPage && CanMovePage();
        }

        /// <summary>
        /// 前ページ表示します
        /// </summary>
        void ToPrevPage()
        {
            CurrentPagePosition = CurrentPagePosition - 1;
        }

        /// <summary>
        /// 前ページ表示可能かどうかを返します
        /// </summary>
        /// <returns>遷移可能ならtrue</returns>
        bool CanMovePrevPage()
        {
            // Moving back needs a position above the first page (index 0) plus the shared
            // condition from CanMovePage.
            return 0 < CurrentPagePosition && CanMovePage();
        }

        /// <summary>
        ///ページ遷移時の共通の条件を返します
        /// </summary>
        /// <returns>ページ遷移可能ならtrue</returns>
        bool CanMovePage()
        {
            // Paging is blocked while zoomed in, and whenever a sub-panel replaces the root
            // settings panel.
            return !IsZoom && IsRootSettingPanal;
        }

        /// <summary>
        /// リシャッフルボタンが押された時のコマンド
        /// </summary>
        void ReShuffleCommand()
        {
            //OpenVoice禁止
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // シャッフル分ライブラリの中でシードを違う数字に更新する
            _creator.Refresh();
            // 今ある情報をリメイクする
            UpdatePreview(false, false, true, false, true);

            // Runs after Refresh and UpdatePreview, so the page list stored in the history is the
            // newly shuffled one.
            _reShuffleUndoRedoHandler.OnReShuffle(LayoutPreviewPageList);
            // Refreshes the reshuffle buttons now that the history has a new entry.
            UpdateReShuffleUndoRedo();

            //OpenVoice許可
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// 拡大表示・縮小表示を切り替えるコマンド
        /// </summary>
        void ToggleZoom()
        {
            // Only flips the flag. CanMovePage reads it, so paging stays disabled while zoomed in.
            IsZoom = !IsZoom;
        }

        /// <summary>
        /// 用紙設定画面へ遷移する
        /// </summary>
        /// <returns>Task</returns>
        async Task ToPaperSettingPageAsync()
        {
            // A stamp-only layout moves on without asking, because result starts out true.
            var result = _layoutSettingDataSource.PrintSettings.Category == Library.PrintCapabilities.LayoutCategory.StampOnly;
            // Stamp以外の場合は、確認メッセージ出力
            if (!result)
            {
                // Any other category asks first. Answering No leaves result false, so no
                // navigation happens.
                result = await NavigationService.Instance.
                    DisplayAlertAsync(LocalizeStrings.ms_Confirm_Discard_Editing_SettingChange,
                    LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
            }

            if (result)
            {
                // These parameters are handed to PaperSettingViewModel with the current layout
                // category, the modal transition mode, and a back button enabled.
                var paramDict = new Dictionary<string, object>()
                {
                    { "SourcePage", "LayoutPreview" },
                    { "LayoutPreviewLayoutCategory", _layoutSettingDataSource.PrintSettings.Category },
                    { "LayoutPreviewTransisionMode", NavigationState.Modal },
                    { "EnableBackButton", true }
                };
                // The paper setting screen opens as a modal over the preview.
                await NavigationService.Instance.PushModalAsync<PaperSettingViewModel>(paramDict);
            }
        }

        /// <summary>
        /// 新しい印刷設定を適用する
        /// </summary>
        /// <param name="printSettings">新しい印刷設定</param>
        void ApplyNewPrintSettings(PrintSettings printSettings)
        {
            //OpenVoice禁止
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // The layout source is updated first, because the category check below reads its
            // PrintSettings.
            _layoutSettingDataSource.UpdatePrintSettings(printSettings);

            // The overcoat, QR code and corner sources receive the same settings object, so every
            // panel works from one configuration.
            _overcoatSettingDataSource.UpdatePrintSettings(printSettings);
            _qrCodeSettingDataSource.UpdatePrintSettings(printSettings);
            _cornerSettingDataSource.UpdatePrintSettings(printSettings);
            // For normal layouts the reshuffle history is cleared and the buttons refreshed, since
            // stored page lists came from the previous settings.
            if (_layoutSettingDataSource.PrintSettings.Category == LayoutCategory.NormalLayout)
            {
                _reShuffleUndoRedoHandler.ClearCount();
                UpdateReShuffleUndoRedo();
            }

            // For stamp-only layouts resetDeco is false: the two decoration-reset arguments are
            // false and the final argument is true. Every other category gets the reverse.
            var resetDeco = _layoutSettingDataSource.PrintSettings.Category != LayoutCategory.StampOnly;
            UpdatePreview(true, true, true, resetDeco, resetDeco, null, !resetDeco);

            // The paper type label is refreshed on every printer except when IsQX10 is true.
            if (!IsQX10)
            {
                UpdatePaperTypeLabel();
            }
            //OpenVoice許可
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        /// <summary>
        /// 写真選択画面へ遷移する
        /// </summary>
        async Task ToPhotoSelectAsync()
        {
            // 写真アクセス許可
            var photoRet = await AccessPhotoLibraryAndStorageAsync();
            // If access is refused, the method stops before any confirmation is shown.
            if (photoRet == false)
            {
                return;
            }

            // 他の写真画面へ遷移する前に確認する
            var result = await NavigationService.Instance.
                    DisplayAlertAsync(LocalizeStrings.ms_Confirm_Discard_Editing_PhotoChange,
                    LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);

            // 写真選択へ遷移する
            if (result)
            {
                // The photo screen opens modally without a back button and skips its own cancel
                // confirmation, because this method has already asked the user.
                var paramDict = new Dictionary<string, object>()
                {
                    { "SourcePage", "LayoutPreview" },
                    { "IsSkipConfirmCancelPhotos", true},
                    { "LayoutPreviewTransisionMode", NavigationState.Modal },
                    { "EnableBackButton", false }
                };
                // The second argument to PushModalAsync is true, as it is for every photo-screen
                // push in this file.
                await NavigationService.Instance.PushModalAsync<PhotoLocationSelectViewModel>(paramDict, true);
            }
        }

        /// <summary>
        /// 写真入れ替えコマンドを処理する。
        /// </summary>
        /// <param name="photo">選択されている写真(null可)</param>
        /// <returns>実行に利用したタスク</returns>
        async Task ToPhotoSwapCommand(IPhoto photo)
        {
            // 写真アクセス許可
            var photoRet = await AccessPhotoLibraryAndStorageAsync();
            // Without photo access the swap does not start and no swap target is stored.
            if (photoRet == false)
            {
                return;
            }

            // 写真入れ替えのために選択している写真を保存
            if (photo == null)
            {
                //photoがないなら入れ替え位置は最後の位置にする
                PhotoSelectionService.Instance.SwappingPhoto =
                    DependencyService.Get<IPhoto>(DependencyFetchTarget.NewInstance);
            }
            else
            {
                // The chosen photo is stored on the shared selection service so the photo
                // selection flow can find which image to replace.
                PhotoSelectionService.Instance.SwappingPhoto = photo;
            }

            // Uses the same navigation parameters as ToPhotoSelectAsync, but no discard
            // confirmation is shown for a swap.
            var paramDict = new Dictionary<string, object>()
            {
                { "SourcePage", "LayoutPreview" },
                { "IsSkipConfirmCancelPhotos", true},
                { "LayoutPreviewTransisionMode", NavigationState.Modal },
                { "EnableBackButton", false }
            };
            await NavigationService.Instance.PushModalAsync<PhotoLocationSelectViewModel>(paramDict, true);
        }

        /// <summary>
        /// 設定画面の戻るボタンの表示の変更
        /// </summary>
        void SetSettingBackButton()
        {
            // The branches run in priority order: paint, QR code, corner, then the general case.
            // The first active editor decides, so QR code state is ignored during paint editing.
            var isBackButton = false;
            if (PaintSettingDataSource.IsPaintEdit)
            {
                // While painting, the back button appears only if the current preview page allows
                // selecting items.
                if (LayoutPreviewPageList.CurrentLayoutPreview.IsEnableSelectItems)
                {
                    isBackButton = true;
                }
            }
            else if (QrCodeSettingDataSource.IsEditQrCode)
            {
                // While editing a QR code, only the QrCodeSetting mode shows the back button.
                if (QrCodeSettingDataSource.SettingMode == QrCodeSettingMode.QrCodeSetting)
                {
                    isBackButton = true;
                }
            }
            else if (CornerSettingDataSource.IsEditing)
            {
                // Corner editing always shows the back button.
                isBackButton = true;
            }
            else if (LayoutSettingDataSource.CurrentListKey != OperationItemKey.StampList && !TextSettingDataSource.IsEditText && !IsRootSettingPanal)
            {
                // In the general case the button shows when the stamp list is not open, text is
                // not being edited, and the panel is not the root.
                isBackButton = true;
            }
            // The flag is set once at the end, so every path that matches no branch leaves it
            // false.
            IsSettingBackButton = isBackButton;
        }

        /// <summary>
        /// プレビュー下のメニューをルート画面にするか判定する
        /// </summary>
        void SetIsRootSettingPanal()
        {
            // The panel counts as root only when the layout operation is at its root and none of
            // the five editors (paint, text, overcoat, QR code, corner) is active.
            if (LayoutSettingDataSource.IsCurrentOperationRoot &&
                !PaintSettingDataSource.IsPaintEdit &&
                !TextSettingDataSource.IsEditText &&
                !OvercoatSettingDataSource.IsSelecting &&
                !QrCodeSettingDataSource.IsEditQrCode &&
                !CornerSettingDataSource.IsEditing)
            {
                IsRootSettingPanal = true;
                // Undo/redo is hidden at root. The else branch does not touch IsUndoRedoVisible,
                // so other code sets it when a sub-panel opens.
                IsUndoRedoVisible = false;
            }
            else
            {
                // Any active editor or non-root operation makes the panel non-root, which also
                // blocks paging through CanMovePage.
                IsRootSettingPanal = false;
            }
        }

        /// <summary>
        /// レイアウトのボタンを切り替える
        /// </summary>
        void ChangeCanExcuteLayout()
        {
            // ルート画面で写真が選択されている場合は、タッチ可能のままにしておく
            if (IsRootSettingPanal && IsPhotoSelected)
            {
                // Layout buttons stay usable only on the root panel with real photos; while sample
                // images are shown they are disabled.
                CanExcuteLayout = true;
            }
            else
            {
                CanExcuteLayout = false;
            }
        }

        /// <summary>
        /// プリントボタンのコマンドを実行する
        /// </summary>
        /// <returns>プリントコマンドのタスク</returns>
        async Task ExecutePrintCommand()
        {
            // This is a re-entrancy guard. A second tap while a print is still awaiting returns
            // immediately. The flag is cleared only in the finally block.
            if (_isExecuteDone)
            {
                return;
            }
            _isExecuteDone = true;

            // The try/finally means every exit, including the early returns below, restores the
            // current page's settings, clears the guard, and re-enables voice interaction.
            try
            {
                //OpenVoice禁止
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

                // プリントプレビュー画面に自分が表示されていない場合、プリントボタンの実行を行わない。
                var page = NavigationService.Instance.CurrentPage;
                // Printing runs only when the top page is the phone or tablet preview page, so a
                // tap arriving after navigation does nothing.
                if (page.GetType() != typeof(LayoutPreviewPage) && page.GetType() != typeof(LayoutPreviewPage_Tablet))
                {
                    return;
                }
                // 現在Popupが画面に表示されている場合、プリントボタンの実行を行わない。
                if (NavigationService.Instance.IsDisplayingPopup)
                {
                    return;
                }

                // Filled by the continuation after rendering, and used afterwards by both printer
                // branches.
                List<HistoryImage> sendImages = null;

                // Temporary images from an earlier attempt are removed before new ones are
                // rendered.
                PrintHistoryService.Instance.ClearTmpImages();

                // 写真選択→ページ数を少し減らす→プリントボタンを押すと、一部のページが白になっていないかをチェック
                if (CheckLayoutHasBlank())
                {
                    // Blank areas only trigger a confirmation; answering No ends the print here.
                    var ret = await NavigationService.Instance.
                    DisplayAlertAsync(LocalizeStrings.ms_Confirm_Layout_Space_ForPrint,
                    LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
                    if (!ret)
                    {
                        return;
                    }
                }

                // はみ出た場合のQRコードがあるかをチェック
                if (CheckQrCodeInPaper())
                {
                    // Same pattern for QR codes that extend past the paper.
                    var ret = await NavigationService.Instance.
                    DisplayAlertAsync(LocalizeStrings.ms_Confirm_QRCode_Not_Fit_On_Paper,
                    LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
                    if (!ret)
                    {
                        return;
                    }
                }

                // プリント実行可能枚数を超えているかをチェック
                if (!await CheckOverPrintablePageNum())
                {
                    // CheckOverPrintablePageNum returns false only when the user declines printing
                    // over the page limit.
                    return;
                }

                // アンドロイドであれば、ストレージ書き込みの権限を許可しているかチェックする
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Storage permission is requested on Android only, before anything is written.
                    var isStorageAllowed = await AccessStorage();
                    if (isStorageAllowed == false)
                    {
                        return;
                    }
                }

                // CPIS仕様変更(QX-20 7.1版)で、プリント前にCPIS使用制限を行うように修正
                IApplicationLinkManager linkManager = null;
                // CPIS path. linkManager is obtained only here and stays null otherwise; it is
                // used only in the matching CPIS branch further down.
                if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                    PrinterTypeConstans.PrinterType.CPIS)
                {
                    // CPIS使用制限管理クラスのインスタンスを作成
                    linkManager = DependencyService.Get<IApplicationLinkManager>();

                    // CPIS使用可能か
                    var canOpenCpis = await ApplicationLink.CanOpenCPISAsync(linkManager);
                    if (canOpenCpis == false)
                    {
                        return;
                    }

                    // The color-adjustment notice appears only when images were adjusted, and the
                    // borderless notice after it always appears. Both are informational, with only
                    // an OK button.
                    if (_isImageColorAdjusted)
                    {
                        await NavigationService.Instance.
                            DisplayAlertAsync(LocalizeStrings.ms_Confirm_Printer_Setting,
                                LocalizeStrings.gl_OK);
                    }

                    await NavigationService.Instance.
                        DisplayAlertAsync(LocalizeStrings.ms_Confirm_Borderless_Print_Setting,
                            LocalizeStrings.gl_OK);
                }

                // 無線の場合
                else if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                         PrinterTypeConstans.PrinterType.LegacyLine ||
                         ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                         PrinterTypeConstans.PrinterType.NewWifi)
                {
                    // Wireless printers need Wi-Fi permission on Android only; other platforms go
                    // straight on.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Wifi書き込み権限の許可をしているかいないかのチェック
                        var wifiRet = await AccessWifi();
                        if (wifiRet == false)
                        {
                            return;
                        }
                    }
                }

                // The first delegate does the work. The second receives an ExceptionType and the
                // exception and handles failures. The third is empty.
                await ExceptionUtils.CatchAsync(
                    async () =>
                    {
                        // Passing Cancel to the progress dialog lets its cancel action signal the
                        // token used by rendering and image collection.
                        var cancelTokenSource = new CancellationTokenSource();

                        await NavigationService.Instance.ShowProgressDialog(LocalizeStrings.ms_Preparing,
                            cancelTokenSource.Cancel, false);

                        // History saving is on unless the preference has been set to false.
                        var isSaveHistory = PreferenceUtil.Load("IsSavePrintHistory", true);
                        // Starts from the document-wide attributes; AddHistory's callbacks
                        // overwrite them with each page's attributes as it renders.
                        PrintHistoryService.Instance.PrintSettingAttributes =
                            _layoutSettingDataSource.PrintSettings.Attributes;
                        // Rendering runs on the thread pool. The continuation runs only after it
                        // has finished, so images are collected only once rendering has completed.
                        await Task.Run(() => AddHistory(isSaveHistory, cancelTokenSource.Token))
                            .ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    // Rethrows the inner exception instead of the
                                    // AggregateException, so the error delegate sees the original
                                    // exception type.
                                    throw t.Exception.InnerException;
                                }

                                // A cancel from the progress dialog during rendering stops the
                                // flow before any images are collected.
                                cancelTokenSource.Token.ThrowIfCancellationRequested();

                                // Picks from history or temporary images to match where AddHistory
                                // stored them.
                                sendImages = SetSendImages(isSaveHistory, cancelTokenSource.Token);

                                // No stored images becomes an exception, which the error delegate
                                // handles instead of the printer branches.
                                if (sendImages == null)
                                {
                                    throw new Exception();
                                }
                            });

                        // CPISプリントの場合
                        if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                            PrinterTypeConstans.PrinterType.CPIS)
                        {
                            // CPIS起動
                            ApplicationLink.OpenCPIS(linkManager, sendImages.ToArray(),
                                cancelTokenSource.Token);

                            // The progress dialog closes after CPIS has been asked to open with
                            // the images.
                            await NavigationService.Instance.DissmissProgressDialog(false);

                            // Logs analyst data only after the CPIS hand-off.
                            SendLogAnalystPrintPreviewInfo();
                        }
                        // 無線プリントの場合
                        else if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                                 PrinterTypeConstans.PrinterType.LegacyLine ||
                                 ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType ==
                                 PrinterTypeConstans.PrinterType.NewWifi)
                        {
                            // Analyst values are recorded, marked as a print made from the preview
                            // rather than from history.
                            SetAnalystPreviewVal();
                            AnalystLogger.PrintFromHistory = false;

                            // Builds one PrintAttributes entry per image sent, with the printer
                            // type left as Unknown.
                            var printAttributes = new List<PrintAttributes>();
                            for (var i=0;i < sendImages.Count(); i++)
                            {
                                var ps = LayoutSettingDataSource.PrintSettings;
                                // Loads page i's settings into the shared print settings before
                                // the attributes are read from the layout data source.
                                LayoutPreviewPageList.LoadPrintSettingForPage(i, ref ps);
                                var attributes = _layoutSettingDataSource.PrintSettings.Attributes;
                                printAttributes.Add(new PrintAttributes(attributes, PrinterTypeConstans.PrinterType.Unknown));
                            }

                            // The images and their attributes go to PrintProgressViewModel under
                            // these two keys.
                            var paramDict = new Dictionary<string, object>()
                            {
                                { "PrintImagesKey", sendImages },
                                { "PrintSettingsKey", printAttributes }
                            };

                            // The progress dialog closes before the print progress modal is
                            // pushed, so the two do not overlap.
                            await NavigationService.Instance.DissmissProgressDialog(false);
                            await NavigationService.Instance.
                                PushModalAsync<PrintProgressViewModel>(paramDict, true);
                        }

                    },
                    async (t, e) =>
                    {
                        // On failure, temporary images are cleared and the dialog closed. A cancel
                        // shows no message, a file I/O error shows the low-space message, and
                        // anything else shows the unknown-error message.
                        PrintHistoryService.Instance.ClearTmpImages();

                        await NavigationService.Instance.
                            DissmissProgressDialog(false);

                        if (t != ExceptionType.Cancel)
                        {
                            if (t == ExceptionType.FileIO)
                            {
                                await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Not_Enough_Space, LocalizeStrings.gl_OK);
                            }
                            else
                            {
                                await NavigationService.Instance.
                                    DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error,
                                        LocalizeStrings.gl_OK);
                            }
                        }
                    },
                    () => { });
            }
            finally
            {
                // The send loop loads other pages' settings, so the settings of the page on screen
                // are reloaded whatever the outcome.
                var printSetting = LayoutSettingDataSource.PrintSettings;
                LayoutPreviewPageList.LoadPrintSettingForPage(CurrentPagePosition, ref printSetting);
                // Clearing the guard last lets the next tap start a new print.
                _isExecuteDone = false;

                //OpenVoice許可
                App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
            }
        }

        /// <summary>
        /// ページに白い部分が存在するかどうかをチェック
        /// </summary>
        /// <returns>白い部分が残っているならtrue</returns>
        private bool CheckLayoutHasBlank(bool isOnlyCurrentPage = false)
        {
            // By default the whole document is checked; passing true limits the check to the page
            // shown. ExecutePrintCommand uses the default.
            bool result;
            if (isOnlyCurrentPage)
            {
                result = HasBlankAtCurrentPage;
            }
            else
            {
                result = HasBlank;
            }

            return result;
        }

        /// <summary>
        /// 印刷用紙の外側に部分が存在するかをチェック
        /// </summary>
        /// <returns>QRコードがページからはみ出ているならtrue</returns>
        private bool CheckQrCodeInPaper()
        {
            // True if any page has a QR code item outside the paper.
            return LayoutPreviewPageList.HasOverPaperQrCodeItem();
        }

        /// <summary>
        /// プリンタの最大印刷可能枚数を超えているかをチェック
        /// </summary>
        /// <returns>印刷可能かどうか</returns>
        private async Task<bool> CheckOverPrintablePageNum()
        {
            // Starts true, so no prompt appears and printing continues when the page limit is not
            // exceeded.
            var isContinue = true;
            if (IsOverPageForPrint)
            {
                
                // Over the limit, the user chooses whether to go on.
                var result = await NavigationService.Instance.
                    DisplayAlertAsync(LocalizeStrings.ms_Max_Count_Pages,
                        LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);

                // Yes keeps isContinue true and No sets it false; there is no third case.
                if (result)
                {
                    // 超えていても続行する
                    isContinue = true;
                }
                else if (!result)
                {
                    // キャンセル
                    isContinue = false;
                }
            }

            // ExecutePrintCommand stops printing when this is false.
            return isContinue;
        }

        /// <summary>
        /// プリント用の画像を作成して、プリント履歴または一時画像へ保存を行う。
        /// </summary>
        /// <param name="isSaveHistory">プリント履歴に保存するかどうか</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>タスク</returns>
        async Task AddHistory( bool isSaveHistory, CancellationToken cancelToken)
        {
            // Applied per page before rendering. When FinishGloss is present and is anything but
            // FineMatte, overcoat decorations are removed from that page. Without the key, the
            // list is left unchanged.
            var runAction = new Action<
                    List<BaseDecorationItem>, IReadOnlyDictionary<AttributeKey, string>>((decoList, attributes)
                    =>
                {
                    if (attributes.ContainsKey(AttributeKey.FinishGloss))
                    {
                        if (attributes[AttributeKey.FinishGloss] !=
                            PrintFinishType.FineMatte.ToString())
                        {
                            decoList.RemoveAll((deco) => deco is OvercoatItem);
                        }
                    }
                });

            // Only the history path also passes PrintHistoryService.Instance.RemoveOld,
            // RenderPageType.Print and false. The temporary path passes just the callback, token
            // and page action.
            if (isSaveHistory)
            {
                await RenderImageAsync(
                    (stream, token, attributes) =>
                    {
                        // The attributes are set just before each image is added, so the service
                        // holds the settings of the page whose stream is being stored.
                        PrintHistoryService.Instance.PrintSettingAttributes = attributes;
                        PrintHistoryService.Instance.AddHistoryImage(stream);
                    }, PrintHistoryService.Instance.RemoveOld, RenderPageType.Print, false,
                    cancelToken: cancelToken, runAction: runAction);
            }
            else
            {
                await RenderImageAsync(
                    (stream, token, attributes) =>
                    {
                        PrintHistoryService.Instance.PrintSettingAttributes = attributes;
                        // Same as above, but the stream is kept as a temporary image instead of a
                        // history entry.
                        PrintHistoryService.Instance.AddTmpImage(stream);
                    }, cancelToken: cancelToken, runAction: runAction);
            }
        }



        /// <summary>
        /// CPIS/無線プリントで使うSendImagesの設定を行う
        /// </summary>
        /// <param name="isSaveHistory">プリント履歴に保存するかどうか</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        private List<HistoryImage> SetSendImages(bool isSaveHistory, CancellationToken cancelToken)
        {
            // Picks images from the source AddHistory wrote to. An empty source returns null,
            // which the caller treats as a failure.
            List<HistoryImage> sendImages = new List<HistoryImage>(0);
            var printHistoryService = PrintHistoryService.Instance;
            var images = isSaveHistory?printHistoryService.HistoryImageList:printHistoryService.EnumTmpImages();
            if (!images.Any()) return null;
            // When over the limit, only MaxPrintPage images are taken. For example, PageCount 12
            // and MaxPrintPage 10 give limit 2, so indices 11 down to 2 are used, which is 10
            // images.
            var limit = IsOverPageForPrint ? PageCount - MaxPrintPage : 0;
            // Indices are walked from PageCount - 1 downwards, so images are added in reverse
            // index order. The source needs at least PageCount entries.
            for (int i = PageCount - 1; i >= limit; i--)
            {
                // The progress dialog's cancel is honored between images.
                cancelToken.ThrowIfCancellationRequested();
                sendImages.Add(images.ToList()[i]);
            }
            // Contains MaxPrintPage images when over the limit, otherwise PageCount images.
            return sendImages;
        }
    }
}
