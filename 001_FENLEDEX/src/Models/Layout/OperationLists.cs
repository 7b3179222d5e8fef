/*
 * Builds the option lists for the layout print-settings menus. Each class derives from
 * AbstractLayoutOperationListWithPrintSettings and names the attribute its choices come from. The
 * three root lists (CP, CP second generation and QX) pair each operation key with an attribute,
 * choosing the pairs by layout category. They then hand the pairs to
 * GetWhiteItemKeyListWithCheckAttribute and return its result. The other lists let the base
 * Initialize fill Items and then adjust the items: text buttons for dates, embedded-resource names
 * and generated B2B icons for frames, a blank tile for the None filter, and overcoat image names
 * chosen by the current color type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using FENLEDEX.Common;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using FENLEDEX.Resources;
using FENLEDEX.Resources.Overcoat;

using Xamarin.Essentials;
using Xamarin.Forms;

using FENLEDEXLib = FENLEDEX.Library;
using FENLEDEXSettingItem = FENLEDEX.Models.Layout.LayoutSettingItem;

namespace FENLEDEX.Models.Layout
{
    /// <summary>
    /// チラシのレイアウト用印刷詳細設定リスト
    /// </summary>
    public class OperationListCP : AbstractLayoutOperationListWithPrintSettings
    {
        /// <summary>
        /// Adds no state of its own; the key and the settings go straight to the base constructor.
        /// </summary>
        public OperationListCP(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        /// <summary>
        /// The attribute these list choices are built from. The subclasses below differ mainly in
        /// this key. The root menus are tied to no one setting (Invalid): choosing an operation
        /// writes no value.
        /// </summary>
        protected override AttributeKey TargetAttributeKey => AttributeKey.Invalid;

        /// <summary>
        /// Collects operation keys in menu order, each paired with an attribute, and the category
        /// decides which are added. Album yields only the first five pairs. Stamp adds Filter,
        /// BorderColor, DeletePage and DateType, plus Frame when B2B paths exist, for nine or ten.
        /// Motif or HomeMade also get FillDots, Stamp, Text and Paint, for thirteen or fourteen.
        /// </summary>
        protected override IEnumerable<string> GetWhiteItemKeyList()
        {
            // These five pairs are added for every category and always keep the first five places.
            var list = new List<Tuple<string, AttributeKey>>
            {
                Tuple.Create(OperationItemKey.PaperSetting.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.LayoutOrientation.ToString(), AttributeKey.LayoutOrientation),
                Tuple.Create(OperationItemKey.Borderless.ToString(), AttributeKey.Borderless),
                Tuple.Create(OperationItemKey.FittingMethod.ToString(), AttributeKey.FittingMethod),
                Tuple.Create(OperationItemKey.SelectPhotos.ToString(), AttributeKey.PaperType)
            };

            //アルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Album)
            {
                list.Add(Tuple.Create(OperationItemKey.Filter.ToString(), AttributeKey.FilterType));
                list.Add(Tuple.Create(OperationItemKey.BorderColor.ToString(), AttributeKey.BorderColor));
                list.Add(Tuple.Create(OperationItemKey.DeletePage.ToString(), AttributeKey.PaperType));
                list.Add(Tuple.Create(OperationItemKey.DateType.ToString(), AttributeKey.DateType));
            }

            //モチーフ入れかホームメイドレイアウトの場合は表示
            if (_printSettings.Category == LayoutCategory.Motif
                || _printSettings.Category == LayoutCategory.HomeMade)
            {
                list.Add(Tuple.Create(OperationItemKey.FillDots.ToString(), AttributeKey.FillDots));
            }

            //スタンプとアルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Stamp
                && _printSettings.Category != LayoutCategory.Album)
            {
                // Stamp, Text and Paint are passed along with FillDots rather than an attribute of
                // their own, so the base method receives FillDots for all three.
                list.Add(Tuple.Create(OperationItemKey.Stamp.ToString(), AttributeKey.FillDots));
                list.Add(Tuple.Create(OperationItemKey.Text.ToString(), AttributeKey.FillDots));
                list.Add(Tuple.Create(OperationItemKey.Paint.ToString(), AttributeKey.FillDots));
            }

            //アルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Album)
            {
                // Frame is offered only when GetB2BFrameFilePathList returns a list that is
                // neither null nor empty; a null result is treated like an empty one here.
                var paths = GetB2BFrameFilePathList();
                if (paths != null && 0 < paths.Count)
                {
                    //B2Bフレームが存在する場合のみリストに表示する
                    list.Add(Tuple.Create(OperationItemKey.Frame.ToString(), AttributeKey.PaperType));
                }
            }

            // The tuples are not returned themselves; the caller gets whatever
            // GetWhiteItemKeyListWithCheckAttribute produces from them.
            return GetWhiteItemKeyListWithCheckAttribute(list);
        }
    }

    /// <summary>
    /// チラシ(第2世代)のレイアウト用印刷詳細設定リスト
    /// </summary>
    public class OperationListCP2ndG : AbstractLayoutOperationListWithPrintSettings
    {
        public OperationListCP2ndG(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.Invalid;

        /// <summary>
        /// Follows the same category rules as OperationListCP, then appends the Overcoat and QrCode
        /// entries after Frame.
        /// </summary>
        protected override IEnumerable<string> GetWhiteItemKeyList()
        {
            var list = new List<Tuple<string, AttributeKey>>
            {
                Tuple.Create(OperationItemKey.PaperSetting.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.LayoutOrientation.ToString(), AttributeKey.LayoutOrientation),
                Tuple.Create(OperationItemKey.Borderless.ToString(), AttributeKey.Borderless),
                Tuple.Create(OperationItemKey.FittingMethod.ToString(), AttributeKey.FittingMethod),
                Tuple.Create(OperationItemKey.SelectPhotos.ToString(), AttributeKey.PaperType)
            };

            //アルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Album)
            {
                list.Add(Tuple.Create(OperationItemKey.Filter.ToString(), AttributeKey.FilterType));
                list.Add(Tuple.Create(OperationItemKey.BorderColor.ToString(), AttributeKey.BorderColor));
                list.Add(Tuple.Create(OperationItemKey.DeletePage.ToString(), AttributeKey.PaperType));
                list.Add(Tuple.Create(OperationItemKey.DateType.ToString(), AttributeKey.DateType));
            }

            //モチーフ入れかホームメイドレイアウトの場合は表示
            if (_printSettings.Category == LayoutCategory.Motif
                || _printSettings.Category == LayoutCategory.HomeMade)
            {
                list.Add(Tuple.Create(OperationItemKey.FillDots.ToString(), AttributeKey.FillDots));
            }

            //スタンプとアルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Stamp
                && _printSettings.Category != LayoutCategory.Album)
            {
                list.Add(Tuple.Create(OperationItemKey.Stamp.ToString(), AttributeKey.FillDots));
                list.Add(Tuple.Create(OperationItemKey.Text.ToString(), AttributeKey.FillDots));
                list.Add(Tuple.Create(OperationItemKey.Paint.ToString(), AttributeKey.FillDots));
            }

            //アルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Album)
            {
                var paths = GetB2BFrameFilePathList();
                if (paths != null && 0 < paths.Count)
                {
                    //B2Bフレームが存在する場合のみリストに表示する
                    list.Add(Tuple.Create(OperationItemKey.Frame.ToString(), AttributeKey.PaperType));
                }
            }

            //ブックとモチーフ入れとポスターの場合は表示
            if (_printSettings.Category == LayoutCategory.Book
                || _printSettings.Category == LayoutCategory.Motif
                || _printSettings.Category == LayoutCategory.Poster)
            {
                // Overcoat is added only for Book, Motif and Poster; every other category goes
                // without it in this list.
                list.Add(Tuple.Create(OperationItemKey.Overcoat.ToString(), AttributeKey.OvercoatType));
            }

            //スタンプとアルバムの場合は非表示
            if (_printSettings.Category != LayoutCategory.Stamp
                && _printSettings.Category != LayoutCategory.Album)
            {
                // The QR entry is skipped only when both hold: the category is MiniPhoto and
                // LayoutCategoryType equals the MiniPhotoQR name. MiniPhoto with another layout
                // type still gets QrCode, and so does Poster. For any category other than
                // MiniPhoto the || short-circuits, so the Attributes lookup is never made.
                if (_printSettings.Category != LayoutCategory.MiniPhoto
                    || _printSettings.Attributes[AttributeKey.LayoutCategoryType] != LayoutType.MiniPhotoQR.ToString())
                {
                    //ミニフォトのQRコード付きは非表示
                    list.Add(Tuple.Create(OperationItemKey.QrCode.ToString(), AttributeKey.PaperType));
                }
            }

            return GetWhiteItemKeyListWithCheckAttribute(list);
        }
    }

    /// <summary>
    /// 一括印刷用印刷詳細設定リスト
    /// </summary>
    public class OperationListQX : AbstractLayoutOperationListWithPrintSettings
    {
        public OperationListQX(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.Invalid;

        /// <summary>
        /// Unlike the CP lists, the batch list starts from a fixed set of twelve pairs. In this
        /// list Frame is paired with FrameType, and Stamp, Text and Paint are paired with
        /// PaperType.
        /// </summary>
        protected override IEnumerable<string> GetWhiteItemKeyList()
        {
            var list = new List<Tuple<string, AttributeKey>>
            {
                Tuple.Create(OperationItemKey.TabOrientation.ToString(), AttributeKey.TabOrientation),
                Tuple.Create(OperationItemKey.BorderWidth.ToString(), AttributeKey.BorderWidth),
                Tuple.Create(OperationItemKey.Frame.ToString(), AttributeKey.FrameType),

                Tuple.Create(OperationItemKey.Stamp.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.Text.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.Paint.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.Filter.ToString(), AttributeKey.FilterType),
                Tuple.Create(OperationItemKey.Overcoat.ToString(), AttributeKey.OvercoatType),

                Tuple.Create(OperationItemKey.SelectPhotos.ToString(), AttributeKey.PaperType),
                Tuple.Create(OperationItemKey.DeletePage.ToString(), AttributeKey.PaperType),

                Tuple.Create(OperationItemKey.DateType.ToString(), AttributeKey.DateType),

                Tuple.Create(OperationItemKey.Corner.ToString(), AttributeKey.PaperType)
            };

            //アルバムに対応
            if (_printSettings.Category == LayoutCategory.Album)
            {
                // Album is the only category that changes this list; it appends PaperSetting as
                // the thirteenth and last entry.
                list.Add(Tuple.Create(OperationItemKey.PaperSetting.ToString(), AttributeKey.PaperType));
            }

            return GetWhiteItemKeyListWithCheckAttribute(list);
        }
    }

    /// <summary>
    /// 用紙の向きの印刷詳細設定リスト
    /// </summary>
    public class LayoutOrientationList : AbstractLayoutOperationListWithPrintSettings
    {
        public LayoutOrientationList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        /// <summary>
        /// This list and the next six override only the attribute key; building and selecting items
        /// is left entirely to the base class.
        /// </summary>
        protected override AttributeKey TargetAttributeKey => AttributeKey.LayoutOrientation;
    }

    /// <summary>
    /// 台紙の向きの印刷詳細設定リスト
    /// </summary>
    public class TabOrientationList : AbstractLayoutOperationListWithPrintSettings
    {
        public TabOrientationList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.TabOrientation;
    }

    /// <summary>
    /// 余白の印刷詳細設定リスト
    /// </summary>
    public class BorderlessList : AbstractLayoutOperationListWithPrintSettings
    {
        public BorderlessList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.Borderless;
    }

    /// <summary>
    /// 余白の印刷詳細設定リスト
    /// </summary>
    public class BorderWidthList : AbstractLayoutOperationListWithPrintSettings
    {
        public BorderWidthList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.BorderWidth;
    }

    /// <summary>
    /// 画像へのフィットの印刷詳細設定リスト
    /// </summary>
    public class FittingMethodList : AbstractLayoutOperationListWithPrintSettings
    {
        public FittingMethodList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.FittingMethod;
    }

    /// <summary>
    /// 枠の色の印刷詳細設定リスト
    /// </summary>
    public class BorderColorList : AbstractLayoutOperationListWithPrintSettings
    {
        public BorderColorList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.BorderColor;
    }

    /// <summary>
    /// 塗りつぶしの色の印刷詳細設定リスト
    /// </summary>
    public class FillDotsList : AbstractLayoutOperationListWithPrintSettings
    {
        public FillDotsList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.FillDots;
    }

    /// <summary>
    /// 撮影日付の印刷詳細設定リスト
    /// </summary>
    public class DateTypeList : AbstractLayoutOperationListWithPrintSettings
    {
        public DateTypeList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.DateType;

        /// <summary>
        /// The base call comes first, so the text-button change acts on the items present once
        /// base.Initialize has finished.
        /// </summary>
        public override void Initialize(IEnumerable<string> blackListKeys = null)
        {
            base.Initialize(blackListKeys);

            ConvertResourcePath();
        }

        /// <summary>
        /// Changes no path; it only sets IsTextButton on every item.
        /// </summary>
        private void ConvertResourcePath()
        {
            foreach (var item in Items)
            {
                //ボタンで印刷時の印刷結果プレビューの撮影日付画像が中央ぞろえされないためここで文字で画像を作らないように文字のボタンにする
                item.IsTextButton = true;
            }
        }
    }

    /// <summary>
    /// 枠の印刷詳細設定リスト
    /// </summary>
    public class FrameList : AbstractLayoutOperationListWithPrintSettings
    {
        /// <summary>
        /// These are the namespace prefix and the token passed to ConvertToEmbeddedResourceID when
        /// frame image names are rewritten.
        /// </summary>
        private const string FramePath = "FENLEDEX.Resources.Frame";
        private const string ReplaceStr = "frame";

        public FrameList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.FrameType;

        /// <summary>
        /// The order of steps matters. Built-in frames are rewritten or cleared first, B2B frames
        /// are then put in front, and selection runs last so it sees the final list. For a paper
        /// outside the range, Items is emptied, so only B2B frames and a new None item can appear;
        /// with no B2B paths the list stays empty.
        /// </summary>
        public override void Initialize(IEnumerable<string> blackListKeys = null)
        {
            base.Initialize(blackListKeys);

            // The range check relies on the PaperType enum declaring Paper100_2L through
            // Paper500_7L as one contiguous block. Reordering that enum changes which papers get
            // built-in frames. The tab orientation is the paper (the QX10's tab papers), kept under
            // PaperType.
            var paperType = _printSettings.GetValue<PaperType>(AttributeKey.PaperType);
            if (paperType >= PaperType.Paper100_2L && paperType <= PaperType.Paper500_7L)
            {
                ConvertResourcePath();
            }
            else
            {
                //対象外の用紙の場合は枠自体の表示をしない
                Items.Clear();
            }

            AddB2BFrame();

            // An item is marked only when its key equals the name of the stored FrameType. If
            // nothing matches, for example after Items was cleared, no item is selected and no
            // exception is raised.
            var settingFrameType = _printSettings.GetValue<FENLEDEXLib.PrintCapabilities.FrameType>(AttributeKey.FrameType);
            var item = Items.FirstOrDefault(a => a.ItemKey == settingFrameType.ToString());
            if (item != null)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Reads the border-width resource string once and applies it to every frame item in this
        /// pass.
        /// </summary>
        private void ConvertResourcePath()
        {
            var widthRes = ResourceStringFromBorderWidth();

            foreach (var item in Items)
            {
                // The None item gets an empty caption and image name, the none icon for both the
                // normal and highlighted state, and null preview and print names.
                if (item.ItemKey == FENLEDEXLib.PrintCapabilities.FrameType.None.ToString())
                {
                    item.Caption = "";
                    item.ImageName = "";
                    item.ImageStream = GetNoneIconStream();
                    item.HighlightImageStream = GetNoneIconStream();
                    item.PreviewImageName = null;
                    item.PrintImageName = null;
                }
                else
                {
                    // Every other item keeps its key, but both image names go through
                    // ConvertToEmbeddedResourceID with FramePath, ReplaceStr and "frame_" joined
                    // with the width string. The resulting names therefore depend on the current
                    // border width.
                    item.PreviewImageName = ConvertToEmbeddedResourceID(item.PreviewImageName, FramePath, ReplaceStr, "frame_" + widthRes);
                    item.PrintImageName = ConvertToEmbeddedResourceID(item.PrintImageName, FramePath, ReplaceStr, "frame_" + widthRes);
                }
            }
        }

        /// <summary>
        /// Inserts up to five B2B frames at the head of Items in path order, then moves None to
        /// position 0. For example, seven paths give None, B2BFrame_1 to B2BFrame_5, then the
        /// remaining built-in frames; the sixth and seventh paths are not shown. With no paths,
        /// Items is left untouched.
        /// </summary>
        private void AddB2BFrame()
        {
            var b2bFramePaths = GetB2BFrameFilePathList();
            if (b2bFramePaths.Any())
            {
                var max = 5;
                for (var i = 0; i < b2bFramePaths.Count && i < max; i++)
                {
                    // Each B2B item uses its file path as both preview and print image, and its
                    // icon shows its 1-based number.
                    var newItem = new FENLEDEXSettingItem.LayoutOperationItem
                    {
                        ItemKey = "B2BFrame_" + (i + 1),
                        Caption = "",
                        ImageStream = GetB2BIconStream((i + 1).ToString()),
                        HighlightImageStream = GetB2BIconStream((i + 1).ToString()),
                        PreviewImageName = b2bFramePaths[i],
                        PrintImageName = b2bFramePaths[i]
                    };
                    // Inserting at index i keeps the B2B items in path order and ahead of every
                    // built-in frame.
                    Items.Insert(i, newItem);
                }

                // Only the first None item is removed, and a fresh one is built in its place. This
                // also adds None when Items was cleared for an unsupported paper.
                var removeItems = Items.Where(i => i.ItemKey == FENLEDEXLib.PrintCapabilities.FrameType.None.ToString());
                if (removeItems.Any())
                {
                    Items.Remove(removeItems.First());
                }
                //1番目に「なし」を再挿入
                var noItem = new FENLEDEXSettingItem.LayoutOperationItem
                {
                    ItemKey = FENLEDEXLib.PrintCapabilities.FrameType.None.ToString(),
                    Caption = "",
                    ImageName = "",
                    ImageStream = GetNoneIconStream(),
                    HighlightImageStream = GetNoneIconStream(),
                    PreviewImageName = null,
                    PrintImageName = null,
                };
                Items.Insert(0, noItem);
            }
        }

        /// <summary>
        /// B2B枠用設定アイコンを作成（所定の順山で作成）
        /// </summary>
        private Stream GetB2BIconStream(string drawString)
        {
            // Draws a square white JPEG tile with the number in black serif type and a black
            // outline, sized from the screen scale. At scale 1.5 this gives width and height 60,
            // border 3, text size 45 and margin (60 - 45) / 2 = 7, all truncated by the int casts.
            Stream stream = new MemoryStream();
            var magnification = UIUtils.ScreenScale();
            //40x40
            var width = (int)(40 * magnification);
            var height = width;
            var borderSize = (int)(2 * magnification);
            var charSize = (int)(30 * magnification);
            var marginSize = (width - charSize) / 2;
            //画像作成
            var bitmap = new SkiaSharp.SKBitmap(width, height);
            using (var paint = new SkiaSharp.SKPaint())
            {
                paint.TextSize = charSize;
                paint.Color = SkiaSharp.SKColors.Black;
                paint.Typeface = SkiaSharp.SKTypeface.FromFamilyName("serif");

                //開始位置を計算
                var rect = new SkiaSharp.SKRect();
                // MeasureText fills rect with the text bounds relative to the baseline, so
                // rect.Top is negative for glyphs that rise above it.
                paint.MeasureText(drawString, ref rect);
                using (var canvas = new SkiaSharp.SKCanvas(bitmap))
                {
                    // Setting the baseline at marginSize - rect.Top puts the top of the glyphs at
                    // marginSize; margin 7 with rect.Top -32 gives a baseline at 39. Horizontally
                    // the text starts at the margin and is not centred by its measured width.
                    var pointCenter = new SkiaSharp.SKPoint(marginSize, marginSize - rect.Top);
                    canvas.Clear(SkiaSharp.SKColors.White);
                    canvas.DrawText(drawString, pointCenter, paint);

                    //枠線
                    var pointBorder = new SkiaSharp.SKPoint(0, 0);
                    var rectBorder = new SkiaSharp.SKRect(pointBorder.X, pointBorder.Y, pointBorder.X + width, pointBorder.Y + height);
                    // The same paint is reused for the outline, so the style and stroke width
                    // change only after the text is drawn. The stroke is centred on the bitmap
                    // edges, so about half of it falls outside the tile.
                    paint.Style = SkiaSharp.SKPaintStyle.Stroke;
                    paint.StrokeWidth = borderSize;
                    canvas.DrawRect(rectBorder, paint);
                    canvas.Flush();
                }
            }
            using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
            {
                // The bitmap is encoded as JPEG at quality 100, and the encoded data is handed
                // back as a stream.
                stream = image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 100).AsStream();
            }
            return stream;
        }
    }

    /// <summary>
    /// フィルターの印刷詳細設定リスト
    /// </summary>
    public class FilterList : AbstractLayoutOperationListWithPrintSettings
    {
        public FilterList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.FilterType;

        public override void Initialize(IEnumerable<string> blackListKeys = null)
        {
            base.Initialize(blackListKeys);

            ConvertResourcePath();
        }

        /// <summary>
        /// Only the first item whose key is the FilterType.None name is changed, and then the loop
        /// stops; every other filter item keeps what the base set.
        /// </summary>
        private void ConvertResourcePath()
        {
            foreach (var item in Items)
            {
                if (item.ItemKey == FENLEDEXLib.PrintCapabilities.FilterType.None.ToString())
                {
                    // フィルターサンプル無し
                    item.Caption = "";
                    item.ImageName = "";
                    item.ImageStream = GetNoneIconStream();
                    item.HighlightImageStream = GetNoneIconStream();
                    item.PreviewImageName = null;
                    item.PrintImageName = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// オーバーコート種別の印刷詳細設定リスト
    /// </summary>
    public class OvercoatList : AbstractLayoutOperationListWithPrintSettings
    {
        public OvercoatList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.OvercoatType;

        public override void Initialize(IEnumerable<string> blackListKeys = null)
        {
            base.Initialize(blackListKeys);

            ConvertResourcePath();
        }

        /// <summary>
        /// Adds nothing to the base behavior, and the overcoat image names set in Initialize are
        /// not rebuilt here.
        /// </summary>
        public override void UpdatePrintSettings(PrintSettings printSettings)
        {
            base.UpdatePrintSettings(printSettings);
        }

        private void ConvertResourcePath()
        {
            // The color type is read once from the current settings, so every overcoat item gets
            // images for that one color.
            var colorType = _printSettings.GetValue<OvercoatColorType>(AttributeKey.OvercoatColorType);
            foreach (var item in Items)
            {
                // Keys that parse as an OvercoatType get a preview name from the false call and a
                // print name from the true call. This Enum.TryParse overload is case-sensitive and
                // also accepts numeric strings.
                if (Enum.TryParse<OvercoatType>(item.ItemKey, out var type))
                {
                    item.PreviewImageName = OvercoatResource.GetOvercoatImageResource(false, type, colorType, _printSettings.Attributes);
                    item.PrintImageName = OvercoatResource.GetOvercoatImageResource(true, type, colorType, _printSettings.Attributes);
                }
                else
                {
                    // Any other key leaves the item with no preview or print image.
                    item.PreviewImageName = null;
                    item.PrintImageName = null;
                }
            }
        }
    }

    /// <summary>
    /// オーバーコート色種別の印刷詳細設定リスト
    /// </summary>
    public class OvercoatColorTypeList : AbstractLayoutOperationListWithPrintSettings
    {
        public OvercoatColorTypeList(string listKey, PrintSettings printSettings)
            : base(listKey, printSettings)
        {
        }

        protected override AttributeKey TargetAttributeKey => AttributeKey.OvercoatColorType;

        /// <summary>
        /// Only forwards to the base implementation; this list keeps no image names of its own.
        /// </summary>
        public override void UpdatePrintSettings(PrintSettings printSettings)
        {
            base.UpdatePrintSettings(printSettings);
        }
    }
}
