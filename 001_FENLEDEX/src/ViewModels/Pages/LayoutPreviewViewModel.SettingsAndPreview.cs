/*
 * Handles back and home navigation, preview-area resizing, and PropertyChanged events from the
 * layout, paint, text, overcoat, QR code and corner setting data sources. Those events update the
 * title-bar buttons, the root-panel state, undo/redo and the page's decoration items.
 * UpdatePreview does the main work: it stops an earlier preview task, optionally resets the page
 * number, edit state and trimming, and rebuilds the LayoutCreator when asked. It then turns the
 * preview area into an integer render size and hands a LayoutRenderer to UpdagePreviewList.
 * UpdagePreviewList creates or reuses one LayoutPage per page position, renders it, and trims
 * surplus preview items. InitCreater must run before UpdagePreviewList because UpdagePreviewList
 * reads _creator, and _creator, _localPhotos, PreviewAreaWidth/Height and IsShuffleLayout are
 * shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FENLEDEX.Common;
using FENLEDEX.Common.Binding;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.NavigationItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Layout;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Resources.Overcoat;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    ///レイアウトプレビュー画面ViewModel
    /// </summary>
    public partial class LayoutPreviewViewModel : ApplicationVoiceInteractionViewModelBase
    {
        #region オーバーライド

        /// <summary>
        /// ハードウェアバックボタン押下時の処理
        /// </summary>
        /// <returns>バックボタンの処理を抜けるかどうか</returns>
        public override bool? OnBackButtonPressed()
        {
            // モーダルが表示されているときは何もしない
            if (NavigationService.Instance.IsDisplayingPopup)
            {
                // While a popup is displayed the press is consumed here, so neither deselection
                // nor navigation happens underneath it.
                return true;
            }
            // 設定項目もしくは下部メニュー操作時はそれぞれの親階層への移息
            if (!IsRootSettingPanal)
            {
                // Away from the root panel, back steps up by deselecting items instead of leaving
                // the page; the root flag is refreshed by SetIsRootSettingPanal from the
                // data-source handlers below.
                DeselectAllItem();
            }
            else
            {
                //それ以外は前の画面へ戻る
                OnBack(null, true);
            }
            // Both paths return true, so the method never yields false or null and the press is
            // always treated as handled here.
            return true;
        }

        #endregion オーバーライド

        #region ----- ナビゲーションバー -----

        private void OnTappedHomeButton()
        {
            // The home button leaves the page through the same OnBack(null, true) call as a back
            // press at the root panel.
            OnBack(null, true);
        }

        #endregion ----- ナビゲーションバー -----

        #region ----- プレビュー部分 -----

        /// <summary>
        /// プレビューエリアのサイズ変更時の処理を行う
        /// </summary>
        /// <param name="previewRect">
        /// プレビューエリアのサイズ
        /// </param>
        /// <param name="pageRect">
        /// ページのサイズ
        /// </param>
        /// <param name="bindableObject">
        /// プレビューアイテム
        /// </param>
        public void OnPreviewSizeChange(Rectangle previewRect, Rectangle pageRect, object bindableObject)
        {
            // プレビュー回転中のロジックをスキップする
            if (!(bindableObject is LayoutPreviewItem changedItem))
            {
                // Any bindableObject that is not a LayoutPreviewItem, including null, ends the
                // call here without touching the stored preview size.
                return;
            }

            // 表示中のページ以外は更新しない
            if (LayoutPreviewPageList?.CurrentLayoutPreview != null &&
                !LayoutPreviewPageList.CurrentLayoutPreview.Equals(changedItem))
            {
                // Only the page currently shown goes on; if the list or its CurrentLayoutPreview
                // is null this check does not stop the call.
                return;
            }

            // Begin and End bracket the whole resize handling; UpdatePreview catches its own
            // exceptions, so the End call below is reached after it returns.
            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.BeginIgnoringOpenVoiceInteraction();

            // プレビューサイズが変わった場合のみ更新する
            if (!PreviewAreaWidth.Equals((float)previewRect.Width) || !PreviewAreaHeight.Equals((float)previewRect.Height))
            {
                // プレビューサイズの更新境界値
                PreviewAreaWidth = (float)previewRect.Width;
                // The new size is stored before the positive-size check, so a zero size is
                // remembered and a later non-zero size still counts as a change.
                PreviewAreaHeight = (float)previewRect.Height;
                // Zero or negative dimensions, or a failing list check, skip re-rendering entirely
                // while keeping the stored size.
                if (0 < PreviewAreaWidth &&
                    0 < PreviewAreaHeight &&
                    !LayoutPreviewPageList.NullOrEmpty(LayoutPreviewPageList))
                {
                    // シャッフルレイアウトの場合ロケートをしない都合上初回以外表示がリセットされるのでその対策
                    IsShuffleLayout = _layoutSettingDataSource.PrintSettings.Category == LayoutCategory.Shuffle;
                    // needRepaintON is passed as initRenderer; true makes UpdatePreview rebuild
                    // the creator and page count, and false keeps the existing creator.
                    var needRepaintON = true;
                    List<LayoutPage> shuffleUndoRedoPages = null;
                    // For a shuffle layout the pages held by the shuffle undo/redo handler are
                    // reused instead of laying pages out again, so the shown arrangement stays as
                    // it was.
                    if (IsShuffleLayout)
                    {
                        needRepaintON = false;
                        // シャッフルレイアウト時は再描写によりページが変更された場合はページの入れ替え防止
                        shuffleUndoRedoPages = _reShuffleUndoRedoHandler.GetCurrentPages();
                    }

                    // プレビューエリアのサイズのサイズを更新
                    UpdatePreview(needRepaintON, false, false, false, false, shuffleUndoRedoPages);
                    // Refreshes the corner decoration of the page that is current after the
                    // update.
                    UpdateCornerItem(LayoutPreviewPageList.CurrentLayoutPreview);
                }
            }

            App.ApplicationCurrentDataModel.ApplicationLinkDataModel.EndIgnoringOpenVoiceInteraction();
        }

        #endregion ----- プレビュー部分 -----

        public override void OnOrientationChange(DeviceOrientation newOrientation)
        {
            // Only forwards to the base class; no preview work is done here on rotation.
            base.OnOrientationChange(newOrientation);
        }

        #region ----- レイアウト設定関連 -----

        private bool IsSameIdImageLayout
        {
            get
            {
                // True for SameIdImage, IdPhotoRepeat and IdPhotoTakeOver; it turns off same-ID
                // drag swapping on new pages and skips InheritingValidState in UpdagePreviewList.
                return LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.SameIdImage ||
                    LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.IdPhotoRepeat ||
                    LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.IdPhotoTakeOver;
            }
        }

        private bool IsSameIdImageRepeatLayout
        {
            get
            {
                // Narrower than IsSameIdImageLayout because it leaves out IdPhotoTakeOver;
                // UpdagePreviewList uses it to carry photos over by ID instead of by page index.
                return LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.SameIdImage ||
                    LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.IdPhotoRepeat;
            }
        }

        /// <summary>
        /// 写真領域の選択が可能かどうか
        /// </summary>
        private bool IsEnableSelectPhotoArea
        {
            get
            {
                // Depends on IsShuffleLayout, which OnPreviewSizeChange sets from the category;
                // the value is copied onto each newly created preview item.
                return !IsShuffleLayout;
            }
        }

        /// <summary>
        /// 写真の削除が可能かどうか
        /// </summary>
        private bool IsEnableDeletePhoto
        {
            get
            {
                // Starts from IsEnabledPhotoSelection and only narrows it: IdPhotoRepeat forces
                // false whatever that property says.
                var enableDelete = IsEnabledPhotoSelection;

                // 証明写真プリントは、常に設定された枚数の写真が表示されている必要があるため、削除不可能
                if (LayoutSettingDataSource.PrintSettings.Category == LayoutCategory.IdPhotoRepeat)
                {
                    enableDelete = false;
                }
                return enableDelete;
            }
        }

        /// <summary>
        /// 写真の交換が可能かどうか
        /// </summary>
        private bool IsEnableDragSwap
        {
            get
            {
                // Three independent rules can clear the flag and none sets it back, so a Full
                // layout, a shuffle layout or IdPhotoRepeat each alone disable swapping.
                var enableDragSwap = true;
                var category = _layoutSettingDataSource.PrintSettings.Category;
                // Enum.Parse throws if the stored LayoutType attribute is not a name of the enum.
                var layoutType = (LayoutType)Enum.Parse(typeof(LayoutType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.LayoutType]);
                if (layoutType == LayoutType.Full || layoutType == LayoutType.FullWithMargin)
                {
                    // レイアウトが写真面いっぱいの場合は不可能
                    enableDragSwap = false;
                }
                if (IsShuffleLayout)
                {
                    enableDragSwap = false;
                }
                // 証明写真プリントは、常に設定された枚数をシリーズ写真で印刷するレイアウトであるため、交換不可能
                if (category == LayoutCategory.IdPhotoRepeat)
                {
                    enableDragSwap = false;
                }
                return enableDragSwap;
            }
        }

        /// <summary>
        /// レイアウト設定のプロパティが書き換わった時の処理
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生理由</param>
        private void LayoutSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // レイアウト操作項目が選択された場合
            if (e.PropertyName == nameof(LayoutSettingDataSource.SelectOperationItem))
            {
                // Selected operation items and selected stamp items both go through
                // ExecLayoutOperation; a MaximumLayerException becomes an alert with MaxPrintPage
                // formatted into its text.
                var item = LayoutSettingDataSource.SelectOperationItem;
                // A null selection, such as a cleared choice, runs nothing.
                if (item != null)
                {
                    try
                    {
                        // 選択された操作を実行
                        ExecLayoutOperation(item);
                    }
                    catch (MaximumLayerException)
                    {
                        // 上限の層数を超えたのでエラー
                        NavigationService.Instance.DisplayAlertAsync(
                                string.Format(LocalizeStrings.ms_Stamp_Text_Limit, MaxPrintPage),
                                LocalizeStrings.gl_OK);
                    }
                }
            }

            // The checks are separate ifs, but one event carries one property name, so at most one
            // of the two operation branches runs.
            if (e.PropertyName == nameof(LayoutSettingDataSource.SelectStampOperationItem))
            {
                var item = LayoutSettingDataSource.SelectStampOperationItem;
                if (item != null)
                {
                    try
                    {
                        // 選択された操作を実行
                        ExecLayoutOperation(item);
                    }
                    catch (MaximumLayerException)
                    {
                        // 上限の層数を超えたのでエラー
                        NavigationService.Instance.DisplayAlertAsync(
                                string.Format(LocalizeStrings.ms_Stamp_Text_Limit, MaxPrintPage),
                                LocalizeStrings.gl_OK);
                    }
                }
            }

            //ヘッダーのタイトルを変更
            if (e.PropertyName == nameof(LayoutSettingDataSource.CurrentListKey))
            {
                // This branch returns early, so a CurrentListKey change never reaches the later
                // checks.
                var key = LayoutSettingDataSource.CurrentListKey;
                if (key == OperationItemKey.StampList)
                {
                    // Only the stamp list changes the title and the bar buttons; for other keys
                    // they stay as they are and only SetSettingBackButton runs.
                    Title = LocalizeStrings.gl_Setting_Stamp;
                    LeftBarButtonItem = null;
                    // The close button on the stamp list leaves the page through OnBack, as the
                    // home button does.
                    RightBarButtonItem = new BarButtonItem()
                    {
                        Icon = BarButtonItem.IconType.Close,
                        Click = () =>
                        {
                            OnBack(null, true);
                        }
                    };
                }
                SetSettingBackButton();
                return;
            }

            if (e.PropertyName == nameof(LayoutSettingDataSource.IsCurrentOperationRoot))
            {
                // A change of the operation root updates the root-panel flag and then the back
                // button.
                SetIsRootSettingPanal();
                SetSettingBackButton();
            }
        }

        #endregion ----- レイアウト設定関連 -----

        #region ----- 手書き設定関連 -----

        /// <summary>
        /// 手書き設定データソースのPropertyChangedイベント
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生理由</param>
        private void PaintSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each SettingMode change is turned into page state: pen modes lock item selection and
            // show undo/redo, action modes act once and fall back to SelectItem, and selection
            // modes unlock items.
            if (e.PropertyName == nameof(PaintSettingDataSource.SettingMode))
            {
                var currentItem = LayoutPreviewPageList.CurrentLayoutPreview;
                switch (PaintSettingDataSource.SettingMode)
                {
                    case PaintSettingMode.NomalPen:
                    case PaintSettingMode.BurredPen:
                    case PaintSettingMode.EraserPen:
                        // The paint item is brought to the front only while it has no strokes
                        // (Polylines null or empty); once strokes exist its current stacking
                        // position is kept.
                        if (PaintSettingDataSource.PaintItem.Polylines == null || PaintSettingDataSource.PaintItem.Polylines.Count <= 0)
                        {
                            currentItem.BringToFront(PaintSettingDataSource.PaintItem);
                        }
                        // Decoration items cannot be selected while a pen is active; the None and
                        // SelectItem cases switch this back on.
                        currentItem.IsEnableSelectItems = false;
                        IsUndoRedoVisible = true;
                        // The current stroke count is passed as the undo limit, 0 when Polylines
                        // is null; with 3 existing strokes the handler gets 3.
                        _paintUndoRedoHandler.SetOperationalUndoLimit(PaintSettingDataSource.PaintItem.Polylines?.Count ?? 0);
                        break;

                    case PaintSettingMode.Clear:
                        // SettingMode is reset before ClearPaint; if the data source notifies on
                        // this set, the SelectItem case runs nested inside this handler, as it
                        // does for the two move cases.
                        PaintSettingDataSource.SettingMode = PaintSettingMode.SelectItem;
                        ClearPaint();
                        break;

                    case PaintSettingMode.MoveTopMost:
                        // Moves the paint layer to the top of the page's items and returns to
                        // SelectItem mode in the same step.
                        currentItem.BringToFront(PaintSettingDataSource.PaintItem);
                        PaintSettingDataSource.SettingMode = PaintSettingMode.SelectItem;
                        break;

                    case PaintSettingMode.MoveBackMost:
                        // Moves the paint layer to the bottom of the page's items and returns to
                        // SelectItem mode in the same step.
                        currentItem.SendToBack(PaintSettingDataSource.PaintItem);
                        PaintSettingDataSource.SettingMode = PaintSettingMode.SelectItem;
                        break;

                    case PaintSettingMode.None:
                    case PaintSettingMode.SelectItem:
                        // 手書き編集操作以外は操作可能に戻す
                        currentItem.IsEnableSelectItems = true;
                        IsUndoRedoVisible = false;
                        _paintUndoRedoHandler.DisposePolylineData();
                        break;

                    default:
                        break;
                }

                // Runs after every SettingMode change, including values that fall to default.
                UpdateUndoRedo();
            }
            else if (e.PropertyName == nameof(PaintSettingDataSource.IsPaintEdit))
            {
                // Entering or leaving paint editing changes whether the panel counts as the root.
                SetIsRootSettingPanal();
            }
            else if (e.PropertyName == nameof(PaintSettingDataSource.AddPaintItem) ||
                e.PropertyName == nameof(PaintSettingDataSource.RemovePaintItem))
            {
                // Only strokes added by the user are recorded; while _addPolylineByRedo is set, an
                // added stroke is not treated as a new user action.
                if (e.PropertyName == nameof(PaintSettingDataSource.AddPaintItem)
                    && !_addPolylineByRedo)
                {
                    // A new user stroke while redo is possible discards the redo data first, so
                    // after undoing two strokes and drawing again those two cannot be redone.
                    if (_paintUndoRedoHandler.IsRedoEnabled())
                    {
                        _paintUndoRedoHandler.DisposePolylineData();
                    }

                    // Records the user stroke with the paint item's stroke count after the add.
                    _paintUndoRedoHandler.AddPaintItemDrawnByUser(PaintSettingDataSource.PaintItem.Polylines.Count);
                }
                // Both adding and removing strokes refresh the undo/redo buttons.
                UpdateUndoRedo();
            }

            // Reached for every paint property except none, so the back button is refreshed even
            // for changes not handled above.
            SetSettingBackButton();
        }

        #endregion ----- 手書き設定関連 -----

        #region ----- 文字入力設定関連 -----

        /// <summary>
        /// 文字入力設定データソースのPropertyChangedイベント
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生理由</param>
        private void TextSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the text edit flag matters here; it updates the root-panel flag and the back
            // button.
            if (e.PropertyName == nameof(TextSettingDataSource.IsEditText))
            {
                SetIsRootSettingPanal();
                SetSettingBackButton();
                return;
            }
        }

        #endregion ----- 文字入力設定関連 -----

        #region ----- 保護コート設定 -----

        /// <summary>
        /// 保護コート設定データソースのPropertyChangedイベント
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生理由</param>
        private void OvercoatSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Overcoat type and color changes are handled together by comparing the page's stored
            // values with the data source's current ones.
            if (e.PropertyName == nameof(OvercoatSettingDataSource.SelectOvercoatItem) ||
                e.PropertyName == nameof(OvercoatSettingDataSource.SelectOvercoatColorItem))
            {
                var currentItem = LayoutPreviewPageList.CurrentLayoutPreview;
                _ = currentItem.PagePrintSettings.TryGetValue(AttributeKey.OvercoatPrintingType, out var overcoatType);
                // The stored type is a string in PagePrintSettings and is parsed back to
                // OvercoatType for the comparison.
                var prevOvercoat = (OvercoatType)Enum.Parse(typeof(OvercoatType), overcoatType);

                _ = currentItem.PagePrintSettings.TryGetValue(AttributeKey.OvercoatPrintingColor, out var overcoatColor);
                var prevOvercoatColor = (OvercoatColorType)Enum.Parse(typeof(OvercoatColorType), overcoatColor);

                var nextOvercoat = OvercoatSettingDataSource.CurrentOvercoatType;
                var nextOvercoatColor = OvercoatSettingDataSource.CurrentOvercoatColorType;

                // The image size comes from the layout's print attributes and is needed only when
                // the item is replaced.
                var overcoatSize = OvercoatResource.GetCPOvercoatImageSize(_layoutSettingDataSource.PrintSettings.Attributes);
                //前回設定してきた保護コートと変更後が違う場合
                if (prevOvercoat != nextOvercoat || prevOvercoatColor != nextOvercoatColor)
                {
                    SetOvercoatItem(currentItem, OvercoatSettingDataSource.SelectOvercoatItem.ItemKey, nextOvercoat, nextOvercoatColor, OvercoatSettingDataSource.SelectOvercoatItem.PreviewImageName, OvercoatSettingDataSource.SelectOvercoatItem.PrintImageName, overcoatSize);
                    ExecLayoutOperation(OvercoatSettingDataSource.SelectOvercoatItem);
                }
                return;
            }
            if (e.PropertyName == nameof(OvercoatSettingDataSource.IsSelecting))
            {
                // A pending conflict on the overcoat type attribute starts AdjustOvercoatConflict;
                // the task is not awaited, so SetIsRootSettingPanal runs right after it starts.
                if (LayoutSettingDataSource.PrintSettings.ConflictAttribute == AttributeKey.OvercoatPrintingType)
                {
                    AdjustOvercoatConflict().ContinueWith(_ =>
                    {
                    });
                }
                SetIsRootSettingPanal();
                return;
            }
        }

        #endregion ----- 保護コート設定 -----

        #region ----- QRコード設定 -----

        /// <summary>
        /// QRコード設定データソースのPropertyChangedイベント
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベントの発生理由</param>
        private void QrCodeSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(QrCodeSettingDataSource.IsEditQrCode))
            {
                // The QR edit flag updates the root-panel flag and the back button, then stops.
                SetIsRootSettingPanal();
                SetSettingBackButton();
                return;
            }

            if (e.PropertyName == nameof(QrCodeSettingDataSource.SettingMode))
            {
                // URL input hides the left button; any other mode restores a Home button only when
                // none is set, so an existing button is kept.
                if (QrCodeSettingDataSource.SettingMode == QrCodeSettingMode.UrlInput)
                {
                    LeftBarButtonItem = null;
                }
                else if (LeftBarButtonItem == null)
                {
                    LeftBarButtonItem = new BarButtonItem()
                    {
                        Icon = BarButtonItem.IconType.Home,
                        Click = OnTappedHomeButton,
                    };
                }

                SetSettingBackButton();

                // currentItem may be null, and then qrCodeItem is null as well.
                LayoutPreviewItem currentItem = LayoutPreviewPageList.CurrentLayoutPreview;
                QrCodeItem qrCodeItem = currentItem?.GetQrCodeItem();

                // Leaving URL input with no QR item or an empty URL ends QR editing; an existing
                // item is removed from the page and the data source is cleared before returning.
                if (QrCodeSettingDataSource.SettingMode != QrCodeSettingMode.UrlInput && string.IsNullOrEmpty(qrCodeItem?.UrlString))
                {
                    if (qrCodeItem != null)
                    {
                        // 空のURLでレイアウト画面に戻るとQRコード削除
                        currentItem.DecorationItems.Remove(qrCodeItem);
                        QrCodeSettingDataSource.QrCodeItem = null;
                        // SettingMode is set to None inside this handler, so a notification from
                        // that set runs this same branch again with no item left.
                        QrCodeSettingDataSource.SettingMode = QrCodeSettingMode.None;
                        QrCodeSettingDataSource.UrlText = string.Empty;
                        LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem = null;
                    }
                    QrCodeSettingDataSource.IsEditQrCode = false;
                    SetIsRootSettingPanal();
                    return;
                }
                // Reached only in UrlInput mode, because every other mode with no item or an empty
                // URL returned above.
                if (qrCodeItem == null)
                {
                    if (QrCodeSettingDataSource.SettingMode == QrCodeSettingMode.None)
                    {
                        QrCodeSettingDataSource.UrlText = string.Empty;
                        QrCodeSettingDataSource.IsEditQrCode = false;
                        currentItem.DecorationItems.Remove(qrCodeItem);
                        QrCodeSettingDataSource.QrCodeItem = null;
                        SetIsRootSettingPanal();
                    }
                    else
                    {
                        // A new QR item is built from the layout's print attributes and takes the
                        // URL typed so far.
                        var item = new QrCodeItem(new PrintAttributes(_layoutSettingDataSource.PrintSettings.Attributes));
                        item.UrlString = QrCodeSettingDataSource.UrlText;
                        // 用紙の中央に QR コードのサイズ (画像の大きさ) で置く (スタンプと同じ。プレビューはページの表示倍率で)
                        item.InitSizeFromOriginalSize(0, 0, item.QrCodeImageSize, item.QrCodeImageSize, currentItem.GetPaintItem().PreviewRetio);
                        // The new item is added to the page, stored in the data source and
                        // selected, so later mode changes find it through GetQrCodeItem.
                        currentItem.AddItem(item);
                        QrCodeSettingDataSource.QrCodeItem = item;
                        LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem = item;
                    }
                }
            }
        }

        #endregion ----- QRコード設定 -----

        #region ----- コーナー装飾設定 -----

        /// <summary>
        /// コーナー装飾設定データソースのPropertyChanged
        /// </summary>
        /// <param name="sender">イベントの送信元</param>
        /// <param name="e">イベントの種類</param>
        private void CornerSettingDataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(CornerSettingDataSource.IsEditing):
                    {
                        // Entering or leaving corner editing updates the root-panel flag and the
                        // back button.
                        SetIsRootSettingPanal();
                        SetSettingBackButton();
                        break;
                    }
                case nameof(CornerSettingDataSource.Corner):
                    {
                        // The corner choice is written into the print settings before the current
                        // page's corner item is redrawn from them.
                        CornerSettingDataSource.ReflectPrintSettings();
                        UpdateCornerItem(LayoutPreviewPageList.CurrentLayoutPreview);

                        // 印刷するページ数が1枚か複数枚か判別し、1枚なら案内を表示しない
                        if (PageCount > 1)
                        {
                            ShowNotificationViewAllPage = true;
                        }
                        break;
                    }
                case nameof(CornerSettingDataSource.IsInOperation):
                    {
                        // The operation state decides whether deselecting all items is allowed, so
                        // the command re-checks CanExecute.
                        DeselectAllItemCommand.RaiseCanExecuteChanged();
                        break;
                    }
                default:
                    break;
            }
        }

        #endregion ----- コーナー装飾設定 -----

        #region ----- プレビュー往復メソッド群 -----

        /// <summary>
        /// プレビューの更新
        /// </summary>
        /// <remarks>
        /// initPageNumberがtrueのとき表示されているページ番号を最初のページに初期化します
        /// initEditItemがtrueのとき編集内容を初期化します
        /// </remarks>
        /// <param name="initRenderer">ページのレイアウトマップの設定を作り直すかどうか</param>
        /// <param name="initPageNumber">ページ番号の初期化を行うかどうか</param>
        /// <param name="updatePreviewCache">プレビューの更新を行うかどうか</param>
        /// <param name="initEditItem">編集状態の初期化を行うかどうか</param>
        /// <param name="resetEditPhotos">編集中の写真のクロッピング状態をリセットするかどうか</param>
        /// <param name="shuffleUndoRedoPages">シャッフルUndo,Redo用ページ</param>
        /// <param name="idPhotoTakeOverLayout">証明写真敷き詰めレイアウト時の写真引き継ぎフラグ</param>
        private void UpdatePreview(bool initRenderer, bool initPageNumber, bool updatePreviewCache, bool initEditItem, bool resetEditPhotos, List<LayoutPage> shuffleUndoRedoPages = null, bool idPhotoTakeOverLayout = false)
        {
            // Any exception inside is logged and shown as a generic alert, and the method returns
            // normally to its caller.
            try
            {
                // 以前の更新処理が残っている場合は処理を中止
                _previewTaskUtils.CancelTask();
                // プレビューキャッシュを更新する場合は更新キーを更新する
                if (updatePreviewCache)
                {
                    // A new cache key is made only when the caller asks for the preview cache to
                    // be refreshed.
                    _previewCacheKey.Update();
                }

                // ページ番号の初期化処理
                if (initPageNumber)
                {
                    // Returns to the first page and drops invalid or placeholder photos from
                    // _localPhotos.
                    CurrentPagePosition = 0;
                    RemoveEmptyPhotosFromPhotoList();
                }

                // 編集データの初期化処理
                if (initEditItem)
                {
                    // Print settings are reset, every page is cleared and the local photos are
                    // emptied, so UpdagePreviewList then builds each page from scratch.
                    _layoutSettingDataSource.InitializePrintSetting();
                    LayoutPreviewPageList.ClearAllPage();
                    _localPhotos.Clear();
                }

                //写真のトリミングを初期化処理。
                if (resetEditPhotos)
                {
                    // Trimming and color adjustment are reset on the pages' image forms.
                    LayoutPreviewPageList.ResetImageFormsTrimming();
                    LayoutPreviewPageList.ResetImageFormsColorAdjust();
                }

                // The creator is built when missing or when initRenderer is true, and PageCount is
                // taken from it straight away, because UpdagePreviewList loops up to PageCount.
                if (_creator == null || initRenderer)
                {
                    //クリエイター領域の初期化処理。
                    InitCreater();
                    //ホームで設定したページ数を取得。
                    SetPageCount(_creator);
                }

                //プレビューサイズの値を取得。
                int x = (int)PreviewAreaWidth;
                // The float preview size is cut to whole pixels first.
                int y = (int)PreviewAreaHeight;
                // Float型からInt型へキャストをするとき小数以下が切り捨てられるので1ドット足りなくなることがある
                // 小数第1位が0.1より大きい場合は切り上げた値を設定することで足りなくならないようにする
                if (Math.Abs(PreviewAreaWidth % 1) > 0.1)
                {
                    x = (int)Math.Ceiling(PreviewAreaWidth + 0.5);
                }
                if (Math.Abs(PreviewAreaHeight % 1) > 0.1)
                {
                    y = (int)Math.Ceiling(PreviewAreaHeight + 0.5);
                }

                // Approximate rendering is chosen, and the page is limited to the computed x by y
                // size.
                RenderOption option = new RenderOption();
                // プレビュー表示では近似的に拡大縮小ができる描画方法を有効にする
                option.RenderPageType = RenderPageType.Approximate;
                // プレビューのスペース分の大きさ
                option.PageLimitSize = new System.Drawing.Size(
                    x,
                    y);

                // One renderer with this option is shared by every page rendered in this update.
                LayoutRenderer renderer = new LayoutRenderer(option);

                //プレビューページリストにレンダー情報を設定
                UpdagePreviewList(renderer, shuffleUndoRedoPages, idPhotoTakeOverLayout);

                //シャッフルレイアウトのUndoRedo用ページを初期化
                if (IsShuffleLayout & initRenderer && shuffleUndoRedoPages == null)
                {
                    // Shuffle pages are pushed to the undo/redo handler only when they were newly
                    // laid out with a rebuilt renderer; replayed undo/redo pages are not pushed
                    // again.
                    _reShuffleUndoRedoHandler.PushLayoutPages(LayoutPreviewPageList);
                }

                //ローカル写真を更新。
                _localPhotos = LayoutPreviewPageList.GetImageForms();
                // ImageFormsの色補正調整状態をチェック
                _isImageColorAdjusted = false;
                // The flag becomes true at the first non-null photo whose color adjustment is not
                // reset and stays false when there is none.
                foreach (var item in _localPhotos)
                {
                    if ((item != null) && (!item.ColorAdjustSettings.IsReseted))
                    {
                        _isImageColorAdjusted = true;
                        break;
                    }
                }

                // With no pages, the paint item and per-page settings are not synced.
                if (LayoutPreviewPageList.Items.Count > 0)
                {
                    var item = LayoutPreviewPageList.CurrentLayoutPreview?.GetPaintItem();
                    // The paint item is reassigned only when it differs from the current page's
                    // one.
                    if (PaintSettingDataSource.PaintItem == null || !PaintSettingDataSource.PaintItem.Equals(item))
                    {
                        PaintSettingDataSource.PaintItem = item;
                    }
                    // シャッフルレイアウトのアトリビュートを書き換えていた場合でも、
                    // リサイズ操作やページめくりが起こった時には設定アトリビュートに戻す
                    // PrintSettingsを参照渡しにすることでレイアウト設定の回転をアトリビュートに格納する
                    PrintSettings pSettings = LayoutSettingDataSource.PrintSettings;
                    // The current page's own settings are loaded into the shared PrintSettings
                    // after a resize or a page change.
                    LayoutPreviewPageList.LoadPrintSettingForPage(CurrentPagePosition, ref pSettings);
                }
                // Blank detection is tracked separately for all pages and for the current page;
                // then the date, corner and frame decorations of the current page are refreshed.
                HasBlank = LayoutPreviewPageList.HasBlankAllPage();
                HasBlankAtCurrentPage = LayoutPreviewPageList.CurrentLayoutPreview.LayoutPage.HasBlank();
                UpdateDateItem(LayoutPreviewPageList.CurrentLayoutPreview);
                UpdateCornerItem(LayoutPreviewPageList.CurrentLayoutPreview);
                UpdateFrameItem(LayoutPreviewPageList.CurrentLayoutPreview);
            }
            catch (Exception e)
            {
                // Errors are logged with this view model as the source before the alert is shown.
                DebugLog.Error(this, e);
                NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
            }
        }

        /// <summary>
        /// 用紙名のラベルを更新する
        /// </summary>
        private void UpdatePaperTypeLabel()
        {
            // Both attributes are parsed with Enum.Parse, which throws for a value that is not an
            // enum name.
            PaperType paperType = (PaperType)Enum.Parse(typeof(PaperType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.PaperSize]);
            LayoutType layoutType = (LayoutType)Enum.Parse(typeof(LayoutType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.LayoutType]);
            string paperTypeString = string.Empty;

            // Only the listed paper sizes get a name; any other size leaves the label part empty.
            switch (paperType)
            {
                case PaperType.KG_Borderless_P:
                case PaperType.Letter20_Borderless_P:
                    paperTypeString = LocalizeStrings.gl_Setting_Paper_P;
                    break;

                case PaperType.KG_Borderless_L:
                case PaperType.Letter20_Borderless_L:
                    paperTypeString = LocalizeStrings.gl_Setting_Paper_L;
                    break;

                case PaperType.S_Borderless_C:
                    paperTypeString = LocalizeStrings.gl_Setting_Paper_C;
                    break;

                default:
                    break;
            }

            // RX1 printers show the print finish next to the paper name; other printers show only
            // the paper name.
            string previewPaperLabel;
            //プリンタ種類が「Rx」の場合
            if (ApplicationCurrentViewModel.PrinterViewModel.CurrentPrinterType == PrinterTypeConstans.PrinterType.RX1)
            {
                PrintFinishType printFinish = (PrintFinishType)Enum.Parse(typeof(PrintFinishType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.PrintFinish]);
                string printFinishString;
                switch (printFinish)
                {
                    case PrintFinishType.Gloss100:
                        printFinishString = LocalizeStrings.gl_Setting_Print_Finish_Gloss_100;
                        break;

                    case PrintFinishType.Gloss50:
                        printFinishString = LocalizeStrings.gl_Setting_Print_Finish_Gloss_50;
                        break;

                    case PrintFinishType.Gloss20:
                        printFinishString = LocalizeStrings.gl_Setting_Print_Finish_Gloss_20;
                        break;

                    // An unknown finish is labeled the same as Gloss100.
                    default:
                        // [光沢モード」の標準値は「Gloss100」
                        printFinishString = LocalizeStrings.gl_Setting_Print_Finish_Gloss_100;
                        break;
                }
                previewPaperLabel = string.Format(LocalizeStrings.gl_Preview_Paper_Type_And_Print_Finish, paperTypeString, printFinishString);
            }
            else
            {
                previewPaperLabel = string.Format(LocalizeStrings.gl_Preview_Paper_Type, paperTypeString);
            }

            //証明写真プリントモードの場合
            if (_layoutSettingDataSource.PrintSettings.Category == LayoutCategory.IdPhotoRepeat)
            {
                // ID photo printing adds a second line with the photo size; a layout not listed
                // gives an empty size.
                string idPhotoSize = string.Empty;
                switch (layoutType)
                {
                    case LayoutType.IdPhoto002x002:
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_2x2in;
                        break;
                    case LayoutType.IdPhoto040x050:
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_40x50mm;
                        break;
                    case LayoutType.IdPhoto035x045:
                        // Line breaks in this label are turned into spaces so the size fits on one
                        // line.
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_35x45mm_Passport.Replace("\n", " ");
                        break;
                    case LayoutType.IdPhoto030x040:
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_30x40mm;
                        break;
                    case LayoutType.IdPhoto025x035:
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_25x35mm;
                        break;
                    case LayoutType.IdPhoto025x030:
                        idPhotoSize = LocalizeStrings.gl_IdPhotSize_25x30mm;
                        break;
                    default:
                        break;
                }
                previewPaperLabel = previewPaperLabel + "\n" + string.Format(LocalizeStrings.gl_Preview_Photo_Size, idPhotoSize);
            }

            // The finished label is published once, after every part is built.
            PaperTypeString = previewPaperLabel;
        }

        /// <summary>
        /// プレビューページリストにレンダー情報を設定
        /// </summary>
        /// <param name="renderer">レンダーオブジェクト</param>
        /// <param name="shuffleUndoRedoPages">シャッフルUndo,Redo用ページ</param>
        /// <param name="idPhotoTakeOverLayout">証明写真敷き詰めレイアウト時の写真引き継ぎフラグ</param>
        private void UpdagePreviewList(LayoutRenderer renderer, List<LayoutPage> shuffleUndoRedoPages = null, bool idPhotoTakeOverLayout = false)
        {
            // previewCount is taken before the loop, so items appended in the loop count as new;
            // with 2 existing items and PageCount 4, positions 0 and 1 are updated and 2 and 3 are
            // added.
            var previewCount = LayoutPreviewPageList.Items.Count;
            for (var position = 0; position < PageCount; position++)
            {
                bool isLoadedPos = position < previewCount;
                if (isLoadedPos)
                {
                    //設定ページが既にレイアウトリストにある場合はそのレイアウトの設定を読み込む
                    //ページ毎にアトリビュートを設定する
                    PrintSettings pSettings = LayoutSettingDataSource.PrintSettings;
                    // Existing pages load their own settings into the shared PrintSettings before
                    // their layout page is made.
                    LayoutPreviewPageList.LoadPrintSettingForPage(position, ref pSettings);
                }
                else
                {
                    //設定ページがレイアウトリストにない場合はデフォルト値でレイアウトを作成
                    LayoutSettingDataSource.InitializePrintSetting();
                }

                LayoutPage newLayoutPage = null;
                try
                {
                    // Replayed shuffle pages are indexed by position, so the list must hold at
                    // least PageCount pages.
                    if (shuffleUndoRedoPages != null)
                    {
                        //リレイアウト非対象属性再設定
                        _creator.UpdateLayoutPageNonRelocateAttributes(shuffleUndoRedoPages[position], _layoutSettingDataSource.PrintSettings.Attributes);
                        newLayoutPage = shuffleUndoRedoPages[position];
                    }
                    else
                    {
                        // Otherwise a fresh layout page is made from the creator using the current
                        // attributes.
                        newLayoutPage = _creator.CreateLayoutPage(position, _layoutSettingDataSource.PrintSettings.Attributes);
                    }
                }
                catch (System.IO.FileNotFoundException e)
                {
                    // A missing file is logged and handed to HandleFileNotFoundError, and the loop
                    // carries on.
                    DebugLog.Error(this, e);
                    HandleFileNotFoundError();
                }
                // Outside shuffle layouts, photos and their adjustments are carried onto the new
                // page: by ID for same-ID repeat categories, or by page index for the others.
                if (!IsShuffleLayout)
                {
                    if (IsSameIdImageRepeatLayout)
                    {
                        if (idPhotoTakeOverLayout)
                        {
                            // 証明写真敷き詰めレイアウトを引き継ぐ場合、写真を選択状態にして引き継ぎ
                            LayoutPreviewPageList.ReflectImageFormToTargetPageTakeOverLayout(position, newLayoutPage);
                        }
                        else
                        {
                            //IDレイアウトが有効ならIDが同じ写真は画像に色補正調整を引き継ぐ
                            LayoutPreviewPageList.ReflectImageFormToTargetPageFromSameId(newLayoutPage);
                        }
                    }
                    else
                    {
                        //そのページの写真領域と重なる位置にある画像に色補正調整を引き継ぐ
                        LayoutPreviewPageList.ReflectImageFormToTargetPageFromPageIndex(position, newLayoutPage);
                    }
                }

                // Every position is rendered again with the shared renderer, whether the item is
                // new or reused.
                ImageSource previewSource = RenderPreviewPage(renderer, newLayoutPage, position);

                // A reused item keeps its object and decorations and only gets the new layout
                // page, preview image and preview-area info.
                if (isLoadedPos)
                {
                    //レイアウトが作られていれば、プレビューにも値を設定
                    LayoutPreviewPageList.Items[position].LayoutPage = newLayoutPage;
                    LayoutPreviewPageList.Items[position].PreviewSource = previewSource;
                    LayoutPreviewPageList.SetPreviewAreaInfo(LayoutPreviewPageList.Items[position],
                                                            newLayoutPage.LayoutMap,
                                                            renderer.RenderOption);
                }
                else
                {
                    //レイアウトが作られていなければ、リストに追加
                    var item = new LayoutPreviewItem(null)
                    {
                        LayoutPage = newLayoutPage,
                        PreviewSource = previewSource,
                        DragSwapPhotoCommand = DragSwapPhotoCommand,
                        RemovePhotoCommand = RemovePhotoCommand,
                        PhotoAdditionCommand = PhotoAdditionCommand,
                    };
                    // Each new page gets its own paint layer before its decorations are added.
                    var paintItem = new PaintItem();
                    item.AddItem(paintItem);
                    LayoutPreviewPageList.SetPreviewAreaInfo(item, newLayoutPage.LayoutMap, renderer.RenderOption);
                    // Date, corner and frame decorations are applied here because the current-page
                    // refresh in UpdatePreview only covers the page being shown.
                    UpdateDateItem(item);
                    UpdateCornerItem(item);
                    UpdateFrameItem(item);

                    // 操作許可の動的変更
                    item.IsEnableDragSwap = IsEnableDragSwap;
                    item.ArrowSameIdImageDragSwap = !IsSameIdImageLayout;
                    item.IsEnableSelectPhotoArea = IsEnableSelectPhotoArea;
                    item.IsEnableDeletePhoto = IsEnableDeletePhoto;
                    LayoutPreviewPageList.Items.Add(item);
                    // The new page keeps the settings it was laid out with, so it prints before it was ever shown.
                    PrintSettings newPageSettings = LayoutSettingDataSource.PrintSettings;
                    LayoutPreviewPageList.LoadPrintSettingForPage(position, ref newPageSettings);
                }
            }

            // ページ数が減っていたらアイテムを削除する
            if (PageCount < previewCount)
            {
                // Surplus items are disposed and removed from the end backwards so indices stay
                // valid; with 5 items and PageCount 3, index 4 goes first, then 3.
                for (var position = previewCount - 1; position >= PageCount; position--)
                {
                    LayoutPreviewPageList.Items[position]?.Dispose();
                    LayoutPreviewPageList.Items.RemoveAt(position);
                }
            }

            if (!IsSameIdImageLayout && _localPhotos != null)
            {
                // _localPhotos still holds the photos from before this update, because
                // UpdatePreview reassigns it only afterwards.
                LayoutPreviewPageList.InheritingValidState(_localPhotos);
            }
        }

        /// <summary>
        /// クリエイターを初期化する
        /// </summary>
        private void InitCreater()
        {
            // Each call replaces the creator with a new one, discarding any previous layout state
            // it held.
            _creator = new LayoutCreator();

            LayoutType type = (LayoutType)Enum.Parse(typeof(LayoutType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.LayoutType]);
            PaperType paperType = (PaperType)Enum.Parse(typeof(PaperType), _layoutSettingDataSource.PrintSettings.Attributes[AttributeKey.PaperSize]);
            // The creator gets the layout type, the paper size, the photo list and an empty-photo
            // template, which is null when the page list is null.
            _creator.Initialize(type, paperType, GetPhotoList(), LayoutPreviewPageList?.GetEmptyPhotoTemplate());
        }

        /// <summary>
        /// 空写真をリストから削除する
        /// </summary>
        private void RemoveEmptyPhotosFromPhotoList()
        {
            //リレイアウトでページ数減少が発生するとリストを間引く必要が出る
            if (_localPhotos != null && _localPhotos.Any())
            {
                // The loop runs backwards so each removal leaves later indices untouched; [valid,
                // TmpPhoto, invalid] becomes [valid].
                for (var pos = _localPhotos.Count - 1; pos >= 0; pos--)
                {
                    if (!_localPhotos[pos].IsValid || _localPhotos[pos].BaseImage is TmpPhoto)
                    {
                        _localPhotos.RemoveAt(pos);
                    }
                }
            }
        }

        #endregion ----- プレビュー往復メソッド群 -----
    }
}
