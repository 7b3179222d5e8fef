using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLEDEX.Common;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Analyst;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models.Photo;
using FENLEDEX.Resources.Localize;
using FENLEDEX.ViewModels.ModelBase;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.ViewModels.Pages
{
    /// <summary>
    /// The members of the preview that the other parts call (operations of the setting panel,
    /// decoration items of a page, photos of the preview, rendering for print).
    /// </summary>
    public partial class LayoutPreviewViewModel : ApplicationVoiceInteractionViewModelBase
    {
        // プレビューに並んでいる写真 (ページ順)
        private List<ImageForm> _localPhotos;

        // プリント画像を描くレンダラー (RenderImageAsync で作る)
        private LayoutRenderer renderer;

        #region ----- 日付・角丸 -----

        /// <summary>
        /// ページの日付を印刷設定 (DateType) に合わせる: 日付なしなら外し、ありなら位置を計算し直す。
        /// </summary>
        private void UpdateDateItem(LayoutPreviewItem item)
        {
            if (item?.LayoutPage == null)
            {
                return;
            }

            var attributes = new PrintAttributes(_layoutSettingDataSource.PrintSettings.Attributes);
            var dateItem = item.DecorationItems.OfType<DateItem>().FirstOrDefault();
            // DateType None removes the date item. Otherwise an existing item is reused and
            // recalculated, so a page keeps at most one DateItem.
            if (attributes.DateType == DateType.None)
            {
                if (dateItem != null)
                {
                    item.DecorationItems.Remove(dateItem);
                }
                return;
            }

            if (dateItem == null)
            {
                item.AddItem(dateItem = new DateItem(item.LayoutPage.LayoutMap, attributes));
            }
            else
            {
                dateItem.CalculateDateDrawBounds(item.LayoutPage.LayoutMap, attributes);
                // Undoes InvalidDateItem for a page that is shown again.
                dateItem.IsInvalid = false;
            }
            // 日付は写真の撮影日 (DateType の並び、数字と / だけ)
            var taken = item.LayoutPage.ImageForms.FirstOrDefault()?.BaseImage?.DateTimeOriginal;
            dateItem.DateText = taken?.ToString(attributes.DateType == DateType.Ymd ? "yyyy/MM/dd" : attributes.DateType == DateType.Mdy ? "MM/dd/yyyy" : "dd/MM/yyyy",
                System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 離れるページの日付を無効にする (次に表示した時に UpdateDateItem で計算し直す)。
        /// </summary>
        private void InvalidDateItem(LayoutPreviewItem item)
        {
            var dateItem = item?.DecorationItems.OfType<DateItem>().FirstOrDefault();
            if (dateItem != null)
            {
                dateItem.IsInvalid = true;
            }
        }

        /// <summary>
        /// ページの角丸を印刷設定 (BorderlessPrintingCornerType) と写真の位置に合わせる。
        /// </summary>
        private void UpdateCornerItem(LayoutPreviewItem item)
        {
            if (item?.LayoutPage == null)
            {
                return;
            }

            var map = item.LayoutPage.LayoutMap;
            var attributes = new PrintAttributes(_layoutSettingDataSource.PrintSettings.Attributes);
            // 印刷では DecorationItems の一つとして描き、画面では item.CornerItem を CornerDrawView が描く
            var cornerItem = item.DecorationItems.OfType<CornerItem>().FirstOrDefault();
            // Created only once per page and reused afterwards, so repeated calls never add a
            // second CornerItem.
            if (cornerItem == null)
            {
                cornerItem = new CornerItem();
                item.AddItem(cornerItem);
            }
            item.CornerItem = cornerItem;
            // Covers the whole paper from its origin. PhotoRects then mark where the photos sit.
            cornerItem.DrawRect = new Rectangle(0, 0, map.PaperSize.Width, map.PaperSize.Height);
            cornerItem.PhotoRects = map.GetDisplayImageRect()
                .Select(r => new Rectangle(r.imageRect.X, r.imageRect.Y, r.imageRect.Width, r.imageRect.Height))
                .ToList();
            // the corners show the border colour; a layout without one (QX) shows the white paper
            cornerItem.MaskColor = map.BorderColor.IsEmpty ? System.Drawing.Color.White : map.BorderColor;
            cornerItem.CornerRadiusRatio = CornerItem.ToCornerRadiusRatio(attributes.CornerRadius);
        }

        /// <summary>
        /// ページの枠を印刷設定 (FrameType) に合わせる: 枠なしなら外し、ありなら枠一覧の画像を印刷範囲いっぱいに置く。
        /// </summary>
        private void UpdateFrameItem(LayoutPreviewItem item)
        {
            if (item?.LayoutPage == null)
            {
                return;
            }

            var printSettings = _layoutSettingDataSource.PrintSettings;
            var frameType = new PrintAttributes(printSettings.Attributes).FrameType;
            // 枠の画像は枠一覧 (FrameList) の項目のもの: 内蔵の枠はフチの幅の画像、B2B 枠はファイル
            string imageName = null;
            if (frameType != FrameType.None)
            {
                var frameList = LayoutOperationListGetter.GetList(printSettings, OperationItemKey.FrameList.ToString());
                // imageName stays null when the list has no item for this frame type. That case is
                // handled like no frame.
                imageName = frameList.Items.FirstOrDefault(i => i.ItemKey == frameType.ToString())?.PrintImageName;
                // Paired with GetList; the list is not used after this.
                LayoutOperationListGetter.ReleaseList(frameList);
            }

            var frameItem = item.DecorationItems.OfType<BaseDecorationItem>().FirstOrDefault(i => i is FrameItem || i is B2BFrameItem);
            // A frame with a different image is replaced, not edited. This way switching between
            // built-in and B2B frames gets the right item class.
            if (frameItem != null && frameItem.ImageName != imageName)
            {
                item.DecorationItems.Remove(frameItem);
                frameItem = null;
            }
            if (string.IsNullOrEmpty(imageName))
            {
                return;
            }
            if (frameItem == null)
            {
                // Relies on every B2B frame value being ordered at or after B2BFrame_1 in
                // FrameType.
                frameItem = frameType >= FrameType.B2BFrame_1 ? new B2BFrameItem() : (BaseDecorationItem)new FrameItem();
                frameItem.ImageName = imageName;
                item.AddItem(frameItem);
            }
            var printingRect = item.LayoutPage.LayoutMap.PrintingRect;
            // Sized on every call, including for a reused frame, so it follows the current
            // printing rect and preview scale.
            frameItem.InitSizeFromOriginalSize(0, 0, printingRect.Width, printingRect.Height, item.GetPaintItem().PreviewRetio);
        }

        #endregion ----- 日付・角丸 -----

        #region ----- 設定パネルの操作 -----

        /// <summary>
        /// 設定パネルで選ばれた項目を実行する。
        /// </summary>
        /// <exception cref="MaximumLayerException">スタンプ・文字をこれ以上置けない</exception>
        private void ExecLayoutOperation(LayoutOperationItem item)
        {
            var currentItem = LayoutPreviewPageList?.CurrentLayoutPreview;
            // Early returns skip SetIsRootSettingPanal and SetSettingBackButton at the end.
            if (item == null || currentItem == null)
            {
                return;
            }

            // スタンプ一覧の項目はスタンプを置く
            if (LayoutSettingDataSource.CurrentListKey == OperationItemKey.StampList)
            {
                // Checked before anything is created. At the limit, MaximumLayerException reaches
                // the caller and the page is unchanged.
                CheckMaximumLayer(currentItem);
                var stamp = new Models.Layout.Decoration.StampItem { ImageName = item.PreviewImageName };
                // 用紙の中央に画像の大きさで置く (プレビューはページの表示倍率で)
                using (var image = SkiaSharp.SKBitmap.Decode(stamp.LoadImage()))
                {
                    // The decoded bitmap is used only for its size and is disposed right after.
                    stamp.InitSizeFromOriginalSize(0, 0, image.Width, image.Height, currentItem.GetPaintItem().PreviewRetio);
                }
                currentItem.AddItem(stamp);
                currentItem.SelectedDecorationItem = stamp;
                return;
            }

            // 値一覧 (向き、フチ、日付 ...) の項目: 値は一覧 (LayoutOperationList.SelectItem) が印刷設定に書いたので、
            // レイアウトし直す
            if (AttributeValueLists.Contains(LayoutSettingDataSource.CurrentListKey))
            {
                UpdatePreview(true, false, true, false, false);
                return;
            }

            // 選ばれた QR コードの一覧の項目 (キーは QrCodeSettingMode) はそのコードの設定パネルをそのモードで開く
            if (LayoutSettingDataSource.CurrentListKey == OperationItemKey.SelectedQrCodeList && currentItem.SelectedDecorationItem is QrCodeItem selectedQrCodeItem)
            {
                QrCodeSettingDataSource.QrCodeItem = selectedQrCodeItem;
                // Enum.Parse throws if ItemKey is not a QrCodeSettingMode name.
                QrCodeSettingDataSource.SettingMode = (QrCodeSettingMode)Enum.Parse(typeof(QrCodeSettingMode), item.ItemKey);
                return;
            }

            // Enum.Parse throws on null or unknown names, so such keys are ignored here. Keys that
            // only open another list also end here or in default.
            if (item.ItemKey == null || !Enum.IsDefined(typeof(OperationItemKey), item.ItemKey))
            {
                return;
            }
            var key = (OperationItemKey)Enum.Parse(typeof(OperationItemKey), item.ItemKey);
            switch (key)
            {
                case OperationItemKey.PaperSetting:
                    // The navigation tasks are not awaited; ExecLayoutOperation returns before the
                    // navigation finishes.
                    _ = ToPaperSettingPageAsync();
                    break;
                case OperationItemKey.SelectPhotos:
                    _ = ToPhotoSelectAsync();
                    break;
                case OperationItemKey.SwapPhoto:
                    // LayoutPhotoItem.Index is 1-based, so Index 2 means ImageForms[1]. The
                    // argument is null when no photo is selected or the index is out of range.
                    _ = ToPhotoSwapCommand(currentItem.SelectedDecorationItem is LayoutPhotoItem photoItem
                        ? currentItem.LayoutPage.ImageForms.ElementAtOrDefault(photoItem.Index - 1)?.BaseImage as IPhoto
                        : null);
                    break;
                case OperationItemKey.DeletePage:
                    _ = DeletePageAsync();
                    break;
                case OperationItemKey.Text:
                    {
                        CheckMaximumLayer(currentItem);
                        var textItem = new Models.Layout.Decoration.TextItem();
                        // 用紙の中央に用紙の高さの 1/10 の文字で置く (幅は用紙まで。大きさは描いた文字に合わせて変わる)
                        textItem.MaxWidth = (float)currentItem.DecorationAreaWidth;
                        // Example: a paper height of 1800 gives a text height of 180 in the same
                        // units.
                        textItem.InitSizeFromOriginalSize(0, 0, 0, currentItem.LayoutPage.LayoutMap.PaperSize.Height / 10f, currentItem.GetPaintItem().PreviewRetio);
                        currentItem.AddItem(textItem);
                        currentItem.SelectedDecorationItem = textItem;
                        TextSettingDataSource.TextItem = textItem;
                        break;
                    }
                case OperationItemKey.Edit:
                    if (currentItem.SelectedDecorationItem is Models.Layout.Decoration.TextItem selectedText)
                    {
                        TextSettingDataSource.TextItem = selectedText;
                    }
                    else if (currentItem.SelectedDecorationItem is QrCodeItem selectedQrCode)
                    {
                        QrCodeSettingDataSource.QrCodeItem = selectedQrCode;
                        QrCodeSettingDataSource.IsEditQrCode = true;
                    }
                    break;
                case OperationItemKey.Triming:
                    ToTrimmingPage(currentItem);
                    break;
                case OperationItemKey.PhotoAdjust:
                    ToPhotoAdjustPage(currentItem);
                    break;
                case OperationItemKey.Paint:
                    PaintSettingDataSource.IsPaintEdit = true;
                    break;
                case OperationItemKey.QrCode:
                    // The page's QR code is edited; without one, URL input starts (the SettingMode handler adds the item).
                    if (currentItem.GetQrCodeItem() is QrCodeItem pageQrCode)
                    {
                        QrCodeSettingDataSource.QrCodeItem = pageQrCode;
                    }
                    else
                    {
                        QrCodeSettingDataSource.SettingMode = QrCodeSettingMode.UrlInput;
                    }
                    break;
                case OperationItemKey.Corner:
                    CornerSettingDataSource.IsEditing = true;
                    break;
                case OperationItemKey.Overcoat:
                    {
                        // Initialize fills the coat lists, selects the page's coat and turns on selecting
                        var attributes = new PrintAttributes(_layoutSettingDataSource.PrintSettings.Attributes);
                        OvercoatSettingDataSource.Initialize(attributes.OvercoatType, attributes.OvercoatColorType, _layoutSettingDataSource.PrintSettings.Attributes);
                        break;
                    }
                case OperationItemKey.MoveTopMost:
                    if (currentItem.SelectedDecorationItem != null)
                    {
                        currentItem.BringToFront(currentItem.SelectedDecorationItem);
                    }
                    break;
                case OperationItemKey.MoveBackMost:
                    if (currentItem.SelectedDecorationItem != null)
                    {
                        currentItem.SendToBack(currentItem.SelectedDecorationItem);
                    }
                    break;
                default:
                    // 一覧を開く項目 (NextListKeys) は LayoutSettingDataSource が遷移する
                    break;
            }
            SetIsRootSettingPanal();
            SetSettingBackButton();
        }

        /// <summary>
        /// スタンプ・文字の数が上限 (MaxPrintPage) に達していれば MaximumLayerException。
        /// </summary>
        private void CheckMaximumLayer(LayoutPreviewItem currentItem)
        {
            // Only stamps and texts count toward the limit. QR codes, frames, dates, corners and
            // coats don't. With a limit of 10 and 10 present, adding one more throws.
            var count = currentItem.DecorationItems.Count(x => x is Models.Layout.Decoration.StampItem || x is Models.Layout.Decoration.TextItem);
            if (MaxPrintPage <= count)
            {
                throw new MaximumLayerException();
            }
        }

        /// <summary>
        /// 印刷設定の値を選ぶ一覧 (選ぶとレイアウトし直す)。
        /// </summary>
        private static readonly OperationItemKey[] AttributeValueLists =
        {
            OperationItemKey.LayoutOrientationList,
            OperationItemKey.TabOrientationList,
            OperationItemKey.BorderlessList,
            OperationItemKey.BorderWidthList,
            OperationItemKey.BorderColorList,
            OperationItemKey.FillDotsList,
            OperationItemKey.FrameList,
            OperationItemKey.FilterList,
            OperationItemKey.DateTypeList,
            OperationItemKey.FittingMethodList,
        };

        /// <summary>
        /// 選ばれている写真の ImageForm と、全ページを通した位置。
        /// </summary>
        private (ImageForm imageForm, int index) GetSelectedImageForm(LayoutPreviewItem currentItem)
        {
            if (!(currentItem.SelectedDecorationItem is LayoutPhotoItem photoItem))
            {
                return (null, -1);
            }
            // Index is 1-based within the page.
            var imageForm = currentItem.LayoutPage?.ImageForms.ElementAtOrDefault(photoItem.Index - 1);
            // The second value is the position across all pages, not within the page. It is -1
            // when nothing is selected or the form is not found.
            return (imageForm, imageForm == null ? -1 : LayoutPreviewPageList.GetImageForms().IndexOf(imageForm));
        }

        /// <summary>
        /// 選ばれている写真のトリミング画面へ。戻った時の結果を ImageForm に入れる。
        /// </summary>
        private void ToTrimmingPage(LayoutPreviewItem currentItem)
        {
            var (imageForm, index) = GetSelectedImageForm(currentItem);
            if (imageForm == null)
            {
                return;
            }
            // The position across all pages and the matrix from before trimming are kept in
            // fields.
            _trimmingIndex = index;
            _trimmingDrawMatrix = imageForm.Matrix;

            // Captures this ImageForm instance, so the result goes to the photo that was trimmed.
            ReflectTrimmingDelegate reflect = args =>
            {
                imageForm.TrimmingMatrix = args.TrimmingMatrix;
                imageForm.Matrix = args.Matrix;
                imageForm.FitFillButtonState = args.FitFillButtonState;
            };
            // This index is the position within the page, unlike _trimmingIndex.
            var param = Tuple.Create(currentItem.LayoutPage, currentItem.LayoutPage.ImageForms.IndexOf(imageForm), reflect, IsSameIdImageLayout, false);
            _ = NavigationService.Instance.PushAsync<LayoutTrimmingViewModel>(param);
        }

        /// <summary>
        /// 選ばれている写真の色調整画面へ。戻った時の結果を ImageForm に入れる。
        /// </summary>
        private void ToPhotoAdjustPage(LayoutPreviewItem currentItem)
        {
            var (imageForm, index) = GetSelectedImageForm(currentItem);
            if (imageForm == null)
            {
                return;
            }
            _adjustIndex = index;
            // A separate ColorAdjustSettings object from the one that reflect writes into.
            _colorAdjustSettings = new ColorAdjustSettings(imageForm.ColorAdjustSettings);

            ReflectPhotoAdjustDelegate reflect = args =>
            {
                // The adjust page's Brightness is stored as Luminanse.
                imageForm.ColorAdjustSettings.Luminanse = args.Brightness;
                imageForm.ColorAdjustSettings.Contrast = args.Contrast;
                imageForm.ColorAdjustSettings.Saturation = args.Saturation;
            };
            var param = Tuple.Create(currentItem.LayoutPage, currentItem.LayoutPage.ImageForms.IndexOf(imageForm), reflect);
            _ = NavigationService.Instance.PushAsync<LayoutPhotoAdjustViewModel>(param);
        }

        /// <summary>
        /// ページの手書きを全部消す。
        /// </summary>
        private void ClearPaint()
        {
            var polylines = PaintSettingDataSource.PaintItem?.Polylines;
            if (polylines == null)
            {
                return;
            }
            // Iterates a copy, because the list itself is cleared afterwards. Each polyline is
            // disposed before it is dropped.
            foreach (var polyline in polylines.ToList())
            {
                polyline.Dispose();
            }
            polylines.Clear();
            // The undo and redo history is dropped along with the lines.
            _paintUndoRedoHandler.DisposePolylineData();
            UpdateUndoRedo();
        }

        /// <summary>
        /// ページの保護コートを選ばれたものに替え、印刷設定に残す。
        /// </summary>
        private void SetOvercoatItem(LayoutPreviewItem currentItem, string itemKey, OvercoatType overcoatType, OvercoatColorType overcoatColorType,
            string previewImageName, string printImageName, System.Drawing.Size overcoatSize)
        {
            // Every existing coat is removed, so the page ends with exactly one coat item. ToList
            // allows removing while iterating.
            foreach (var old in currentItem.DecorationItems.OfType<OvercoatItem>().ToList())
            {
                currentItem.DecorationItems.Remove(old);
            }

            OvercoatItem overcoatItem;
            // OvercoatType.None still adds an item, an OvercoatClearItem, rather than leaving the
            // page without one.
            if (overcoatType == OvercoatType.None)
            {
                overcoatItem = new OvercoatClearItem();
            }
            else
            {
                overcoatItem = new OvercoatImageItem { PrintImageName = printImageName };
            }
            overcoatItem.ID = itemKey;
            overcoatItem.ImageName = previewImageName;
            overcoatItem.OvercoatType = overcoatType;
            overcoatItem.OvercoatColorType = overcoatColorType;
            overcoatItem.PrintImageSizeCP = overcoatSize;
            overcoatItem.RelatedAttributes = _layoutSettingDataSource.PrintSettings.Attributes;
            currentItem.AddItem(overcoatItem);

            // Stored as enum names, after the item has been added.
            _layoutSettingDataSource.PrintSettings.SetStringValue(AttributeKey.OvercoatPrintingType, overcoatType.ToString());
            _layoutSettingDataSource.PrintSettings.SetStringValue(AttributeKey.OvercoatPrintingColor, overcoatColorType.ToString());
        }

        /// <summary>
        /// 保護コートと仕上げの設定がぶつかった時: 確認して、受けるなら仕上げを合わせ、受けないなら保護コートを戻す。
        /// </summary>
        private async Task AdjustOvercoatConflict()
        {
            var printSettings = LayoutSettingDataSource.PrintSettings;
            var accept = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Overcoat_Only_Normal_Gloss,
                LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
            if (accept)
            {
                printSettings.AcceptConflictAttributeChange();
            }
            else
            {
                printSettings.RejectConflictAttributeChange();
            }
            // Whichever way the user answers, the coat panel and the layout are refreshed from the
            // resulting settings.
            OvercoatSettingDataSource.UpdatePrintSettings(printSettings);
            UpdatePreview(false, false, true, false, false);
        }

        /// <summary>
        /// 選択を外し、編集中の設定を閉じて、設定パネルをルートに戻す。
        /// </summary>
        private void DeselectAllItem()
        {
            if (LayoutPreviewPageList?.CurrentLayoutPreview != null)
            {
                LayoutPreviewPageList.CurrentLayoutPreview.SelectedDecorationItem = null;
            }
            if (TextSettingDataSource.IsEditText)
            {
                TextSettingDataSource.SettingMode = TextSettingMode.None;
            }
            if (PaintSettingDataSource.IsPaintEdit)
            {
                PaintSettingDataSource.SettingMode = PaintSettingMode.SelectItem;
                PaintSettingDataSource.IsPaintEdit = false;
            }
            if (QrCodeSettingDataSource.IsEditQrCode)
            {
                QrCodeSettingDataSource.IsEditQrCode = false;
            }
            // Reset unconditionally, unlike the edit modes above.
            CornerSettingDataSource.IsEditing = false;
            OvercoatSettingDataSource.IsSelecting = false;

            _layoutSettingDataSource.SetRootAttributeItems();
            SetIsRootSettingPanal();
            SetSettingBackButton();
        }

        /// <summary>
        /// 角丸を操作している間は選択を外さない。
        /// </summary>
        private bool CanDeselectAllItem()
        {
            return !CornerSettingDataSource.IsInOperation;
        }

        /// <summary>
        /// ページの飾りが選ばれた (外された) 時、その飾りの操作一覧を出す。
        /// </summary>
        private void ShowSelectedDecorationItemMenu(object sender, EventArgs e)
        {
            // The selection is read now, before the switch runs later on the main thread.
            var selected = LayoutPreviewPageList?.CurrentLayoutPreview?.SelectedDecorationItem;
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (selected)
                {
                    case null:
                        _layoutSettingDataSource.SetRootAttributeItems();
                        break;
                    case QrCodeItem _:
                        _layoutSettingDataSource.SetOperationItemKey(OperationItemKey.SelectedQrCodeList, null);
                        break;
                    case LayoutPhotoItem _:
                        _layoutSettingDataSource.SetOperationItemKey(OperationItemKey.SelectedImageList, null);
                        break;
                    case Models.Layout.Decoration.TextItem _:
                        _layoutSettingDataSource.SetOperationItemKey(OperationItemKey.SelectedTextList, null);
                        break;
                    // Any other decoration item, such as a stamp, gets the stamp list.
                    default:
                        _layoutSettingDataSource.SetOperationItemKey(OperationItemKey.SelectedStampList, null);
                        break;
                }
                SetIsRootSettingPanal();
                SetSettingBackButton();
                // Makes the command check CanDeselectAllItem again after the selection changes.
                DeselectAllItemCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// 設定一覧の配置が終わった時、パネルの状態を合わせ直す。
        /// </summary>
        private void OnLayoutSettingLayoutCompleted()
        {
            SetIsRootSettingPanal();
            SetSettingBackButton();
        }

        /// <summary>
        /// キーボードの高さが変わった時: 文字入力・URL入力の欄をキーボードの上に出す。
        /// </summary>
        private void ChangeKeyboardHeight(float keyboardHeight)
        {
            // A height of 0 or less means the keyboard is hidden.
            IsShowKeyboard = 0 < keyboardHeight;
            TextSettingDataSource.TextViewBottom = keyboardHeight;
            QrCodeSettingDataSource.TextViewBottom = keyboardHeight;
        }

        /// <summary>
        /// このカテゴリで見せるヒントがあればヒント画面を出す。
        /// </summary>
        private async void ShowTipsIfNeeded(LayoutCategory category)
        {
            // This method is async void, so its exceptions are caught and logged here. The caller
            // cannot observe them.
            try
            {
                // カレンダーは最初にマスクだけのダイアログを出して待っている
                if (category == LayoutCategory.Calendar)
                {
                    await NavigationService.Instance.DissmissProgressDialog();
                }
                var tips = TipsList.TipsToShow(category);
                if (tips == null || tips.Count == 0)
                {
                    return;
                }
                var param = new Dictionary<string, object>
                {
                    { TipsViewModel.InitializeParamTipsTypeListKey, tips },
                };
                await NavigationService.Instance.PushModalAsync<TipsViewModel>(param);
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        /// <summary>
        /// 共有メニュー: 表示中のページを保存用に描いて共有用の一時フォルダに置き、共有メニュー (画像を保存 / 他のアプリで開く) を出す。
        /// </summary>
        private async Task OpenShareMenu(object param)
        {
            var directory = PathEx.GetDirectoryPath(DirectoryKey.TmpShare);
            Directory.CreateDirectory(directory);
            // A fixed name: File.Create truncates, so each share overwrites the previous file.
            var path = Path.Combine(directory, "layout_share.jpg");
            // Counts writer calls. Only the call whose count equals CurrentPagePosition (0-based)
            // writes the file: with position 2, the third call.
            var pageIndex = 0;
            await RenderImageAsync((stream, token, attributes) =>
            {
                if (pageIndex++ == CurrentPagePosition)
                {
                    using (var file = File.Create(path))
                    {
                        stream.CopyTo(file);
                    }
                }
            }, renderPageType: RenderPageType.SaveImage);
            Models.ApplicationLink.ApplicationLink.OpenShareMenu(DependencyService.Get<Models.ApplicationLink.IApplicationLinkManager>(), path, null);
        }

        #endregion ----- 設定パネルの操作 -----

        #region ----- 写真 -----

        /// <summary>
        /// 選ばれている写真が、前にこの画面を出した時と違うかどうか。
        /// </summary>
        private bool IsChangedPhotos()
        {
            var selectedIds = PhotoSelectionService.Instance.SelectedPhotos?.Where(x => x != null).Select(x => x.Id).ToList() ?? new List<string>();
            // With no earlier list, the photos always count as changed. Order matters, and null
            // entries are ignored.
            if (_lastSelectedIds == null)
            {
                return true;
            }
            return !selectedIds.SequenceEqual(_lastSelectedIds);
        }

        /// <summary>
        /// ページ内の2つの写真を入れ替える (ImageForms の位置 from, to)。
        /// </summary>
        private void DragSwapPhoto((int, int) positions)
        {
            var (from, to) = positions;
            var imageForms = LayoutPreviewPageList?.CurrentLayoutPreview?.LayoutPage?.ImageForms;
            // from and to are 0-based positions in ImageForms. Equal or out-of-range positions
            // change nothing.
            if (imageForms == null || from == to || from < 0 || to < 0 || imageForms.Count <= from || imageForms.Count <= to)
            {
                return;
            }

            var fromImage = imageForms[from].BaseImage;
            var toImage = imageForms[to].BaseImage;
            imageForms[from].BaseImage = toImage;
            imageForms[to].BaseImage = fromImage;
            // Each matrix belonged to the other photo, so both are reset.
            imageForms[from].ResetMatrix();
            imageForms[to].ResetMatrix();

            // 選択順も入れ替えて、レイアウトし直しても入れ替えたままにする
            var selected = PhotoSelectionService.Instance.SelectedPhotos;
            var fromIndex = selected.IndexOf(fromImage as IPhoto);
            var toIndex = selected.IndexOf(toImage as IPhoto);
            // The selection order is swapped only when both photos are in the selection.
            if (0 <= fromIndex && 0 <= toIndex)
            {
                selected[fromIndex] = toImage as IPhoto;
                selected[toIndex] = fromImage as IPhoto;
            }
            UpdatePreview(true, false, true, false, false);
        }

        /// <summary>
        /// 空いている写真の場所 (index) に写真を足す: 写真選択へ。
        /// </summary>
        private void PhotoAddition(int index)
        {
            _swappingIndex = index;
            _ = ToPhotoSwapCommand(null);
        }

        /// <summary>
        /// ページの写真を外す。最後の1枚なら確認する。
        /// </summary>
        private async Task RemovePhoto(LayoutPhotoItem item)
        {
            // Index is 1-based. Items that are not an IPhoto, such as samples, are not removed.
            var imageForm = item?.LayoutPage?.ImageForms.ElementAtOrDefault(item.Index - 1);
            if (!(imageForm?.BaseImage is IPhoto photo))
            {
                return;
            }
            // Asks only when at most one photo remains selected. Declining leaves everything
            // unchanged.
            if (PhotoSelectionService.Instance.SelectedPhotos.Count <= 1)
            {
                var result = await NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Confirm_Delete_Last_Photo,
                    LocalizeStrings.gl_Yes, LocalizeStrings.gl_No);
                if (!result)
                {
                    return;
                }
            }
            PhotoSelectionService.Instance.SelectedPhotos.Remove(photo);
            _localPhotos?.Remove(imageForm);
            UpdatePreview(true, false, true, false, false);
        }

        /// <summary>
        /// レイアウトを作る時に写真のファイルが見つからなかった: 選択を空にしてサンプルで作り直し、知らせる。
        /// </summary>
        private void HandleFileNotFoundError()
        {
            // 選んだ写真がない時 (サンプル写真) は作り直しても同じなので何もしない
            if (PhotoSelectionService.Instance.SelectedPhotos.Count == 0)
            {
                return;
            }
            // The selection is cleared before the rebuild, so the layout is built without the
            // missing files.
            PhotoSelectionService.Instance.SwappingPhoto = null;
            PhotoSelectionService.Instance.SelectedPhotos.Clear();
            PhotoSelectionService.Instance.ClearPhotoCountInAlbum();
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdatePreview(true, true, true, false, false, null, false);
                _ = NavigationService.Instance.DisplayAlertAsync(LocalizeStrings.ms_Unknown_Error, LocalizeStrings.gl_OK);
            });
        }

        #endregion ----- 写真 -----

        #region ----- 描画 -----

        /// <summary>
        /// プレビューのページ画像 (飾りは画面の上に重ねるので描かない)。
        /// </summary>
        private Stream RenderPreview(LayoutRenderer previewRenderer, LayoutPage page, CancellationToken cancelToken, bool isCanceled)
        {
            // Returns null, not an image, when rendering was cancelled or there is no page.
            if (isCanceled || page == null)
            {
                return null;
            }
            return LayoutImageRender(previewRenderer, page, cancelToken);
        }

        /// <summary>
        /// 全ページをプリント用に描き、ページ毎に writer へ渡す。
        /// </summary>
        /// <param name="writer">描いた画像とそのページの属性を受け取る</param>
        /// <param name="prepareRetry">書き込みに失敗した時、残りのページ数で準備し直す</param>
        /// <param name="renderPageType">描き方 (null はプリント)</param>
        /// <param name="isReflectScreenScale">画面の倍率を反映するか</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <param name="runAction">ページ毎に、描く飾りの一覧をそのページの属性で絞る</param>
        public async Task RenderImageAsync(
            Action<Stream, CancellationToken, IReadOnlyDictionary<AttributeKey, string>> writer,
            Action<int> prepareRetry = null,
            RenderPageType? renderPageType = null,
            bool isReflectScreenScale = false,
            CancellationToken cancelToken = default(CancellationToken),
            Action<List<BaseDecorationItem>, IReadOnlyDictionary<AttributeKey, string>> runAction = null)
        {
            // Each call replaces the renderer field with a new one.
            renderer = new LayoutRenderer(new RenderOption
            {
                RenderPageType = renderPageType ?? RenderPageType.Print,
                IsReflectScreenScale = isReflectScreenScale,
            });

            var pageInfo = new List<(LayoutPage LayoutPage, List<BaseDecorationItem> DrawItems, IReadOnlyDictionary<AttributeKey, string> PrintAttributes)>();
            foreach (var item in LayoutPreviewPageList.Items)
            {
                IReadOnlyDictionary<AttributeKey, string> attributes = item.PagePrintSettings;
                // A new list per page, so runAction can filter it without changing the page's own
                // DecorationItems.
                var drawItems = item.DecorationItems.OfType<BaseDecorationItem>().ToList();
                runAction?.Invoke(drawItems, attributes);
                pageInfo.Add((item.LayoutPage, drawItems, attributes));
            }

            await RenderImageAsync(pageInfo.Count, pageInfo, cancelToken, prepareRetry, writer);
        }

        #endregion ----- 描画 -----

        #region ----- 分析ログ -----

        /// <summary>
        /// プレビューの飾りの数を分析ログの送信値にする。
        /// </summary>
        private void SetAnalystPreviewVal()
        {
            AnalystLogger.DecorationItemDict(LayoutPreviewPageList.Items.ToList(), out var decoParam, out var decoParam2);
            AnalystLogger.PrintPreviewInfo = decoParam;
            AnalystLogger.PrintPreviewInfo2 = decoParam2;
        }

        /// <summary>
        /// プレビューの分析ログを送る。
        /// </summary>
        private void SendLogAnalystPrintPreviewInfo()
        {
            SetAnalystPreviewVal();
            AnalystLogger.SendLogAnalystPreviewInfo();
        }

        #endregion ----- 分析ログ -----
    }
}
