/*
 * Computes and draws the rectangle that holds the date text on a printed or saved page.
 * CalculateDateDrawBounds stores the layout map and print attributes, then derives the base size
 * and the date rectangle. It must run before any drawing, and the public constructor calls it.
 * DrawPrintDecoration rebuilds the same rectangle from the stored state and passes it, with the
 * page matrix, to DateRenderer, and saved images are drawn the same way. getOffset supplies the
 * inset for each paper type and borderless mode.
 */
using SkiaSharp;
using FENLEDEX.Library.DateGlyphs;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Layout.Information;
using System.Linq;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Models.Layout.Decoration
{
    public class DateItem : DecorationItem
    {
        private string _dateText;
        private Xamarin.Forms.Size _originalBaseSize;
        private Xamarin.Forms.Rectangle _originalDateBounds;
        private bool _isInvalid = false;
        private FENLEDEX.Library.Layout.PrintAttributes _printAttributes;
        public override int LayerLevel
        {
            get { return 1; }
        }

        public string DateText
        {
            get { return _dateText; }
            set { SetProperty(ref _dateText, value, () => DateText); }
        }

        // 表示用原寸基準サイズ
        public Xamarin.Forms.Size OriginalBaseSize
        {
            get { return _originalBaseSize; }
            private set { SetProperty(ref _originalBaseSize, value, () => OriginalBaseSize); }
        }

        // 表示用原寸基準での日付描画矩形(余白を含む)
        public Xamarin.Forms.Rectangle OriginalDateBounds
        {
            get { return _originalDateBounds; }
            private set { SetProperty(ref _originalDateBounds, value, () => OriginalDateBounds); }
        }

        public bool IsInvalid
        {
            get => _isInvalid;
            set { SetProperty(ref _isInvalid, value, () => IsInvalid); }
        }
        /// <summary>
        /// Reachable only through the public constructor, which ensures the layout map and
        /// attributes are set before any draw.
        /// </summary>
        private DateItem()
            : base()
        {

        }

        public DateItem(LayoutMap layoutmap, PrintAttributes attributes)
            :this()
        {
            CalculateDateDrawBounds(layoutmap, attributes);
        }

        public void CalculateDateDrawBounds(LayoutMap layoutmap, PrintAttributes attributes)
        {
            // Stored for DrawPrintDecoration and getOffset, which read these fields instead of
            // taking parameters. getOffset must therefore run after this assignment.
            _layoutMap = layoutmap;
            _printAttributes = attributes;
            var information = LayoutInfoGetterService.Instance.Get(attributes.LayoutType,
                attributes.PaperType, attributes.Borderless, attributes.BorderWidthType);

            // 余白なしのイメージ矩形
            var imagerect = information.ImageRects?.FirstOrDefault();
            // When the layout information has no image rectangles, the bounds fall back to an
            // empty rectangle at the origin. A stamp sheet then gets a zero base size.
            var noneMarginImageBouds = imagerect?.DrawRect ?? default(System.Drawing.Rectangle);
            if (attributes.LayoutType == LayoutType.StampSheet)
            {
                // ステッカーは紙のサイズと印刷範囲が一致しないため、余白なしのサイズはレイアウト情報から取得
                OriginalBaseSize = new Xamarin.Forms.Size(noneMarginImageBouds.Width, noneMarginImageBouds.Height);
            }
            else
            {
                // 余白なしの背景矩形(bit単位)
                OriginalBaseSize = new Xamarin.Forms.Size(layoutmap.PaperSize.Width, layoutmap.PaperSize.Height);
            }

            // 日付の表示位置オフセット取得(余白なしのサイズ単位で高解像度)
            var offset = getOffset();

            // 日付を印画する矩形(余白なしのサイズ単位で高解像度)
            var outterBounds = Xamarin.Forms.Rectangle.Zero;
            if (attributes.LayoutType == LayoutType.StampSheet ||
                attributes.Borderless == Borderless.HighQualityBorderless)
            {
                // ステッカ、高画質フチなし時は余白なしの高解像度サイズ
                outterBounds = new Xamarin.Forms.Rectangle(noneMarginImageBouds.X, noneMarginImageBouds.Y,
                    noneMarginImageBouds.Width, noneMarginImageBouds.Height);
            }
            else
            {
                // それ以外はプリンタの印刷範囲内のサイズ
                var printingRect = layoutmap.PrintingRect;
                outterBounds = new Xamarin.Forms.Rectangle(printingRect.X, printingRect.Y, printingRect.Width, printingRect.Height);
            }

            // Inflating by the negated offset shrinks every side. For example, a printing
            // rectangle at 0,0 of 1000 by 1500 with the postcard offset 70, 46 becomes a rectangle
            // at 70,46 of 860 by 1408.
            outterBounds = outterBounds.Inflate(-offset.X, -offset.Y);
            OriginalDateBounds = outterBounds;
        }

        // デコレーションデータから出力画像へ
        public override void DrawPrintDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            // Uses the state captured by CalculateDateDrawBounds. The rectangle is rebuilt by the
            // same steps rather than read from OriginalDateBounds, so both copies of this logic
            // must change together.
            var layoutmap = _layoutMap;
            var attributes = _printAttributes;
            var information = LayoutInfoGetterService.Instance.Get(attributes.LayoutType,
                attributes.PaperType, attributes.Borderless, attributes.BorderWidthType);

            // 余白なしのイメージ矩形
            var imagerect = information.ImageRects?.FirstOrDefault();
            var noneMarginImageBouds = imagerect?.DrawRect ?? default(System.Drawing.Rectangle);

            // 日付の表示位置オフセット取得(余白なしのサイズ単位で高解像度)
            var offset = getOffset();

            // 日付を印画する矩形(余白なしのサイズ単位で高解像度)
            var outterBounds = Xamarin.Forms.Rectangle.Zero;
            if (attributes.LayoutType == LayoutType.StampSheet ||
                attributes.Borderless == Borderless.HighQualityBorderless)
            {
                // ステッカ、高画質フチなし時は余白なしの高解像度サイズ
                outterBounds = new Xamarin.Forms.Rectangle(noneMarginImageBouds.X, noneMarginImageBouds.Y,
                    noneMarginImageBouds.Width, noneMarginImageBouds.Height);
            }
            else
            {
                // それ以外はプリンタの印刷範囲内のサイズ
                var printingRect = layoutmap.PrintingRect;
                outterBounds = new Xamarin.Forms.Rectangle(printingRect.X, printingRect.Y, printingRect.Width, printingRect.Height);
            }
            outterBounds = outterBounds.Inflate(-offset.X, -offset.Y);

            var renderer = new DateRenderer();
            // The inset rectangle is converted to an SKRect and passed, with the page matrix and
            // DateText, to DateRenderer, which draws on the given canvas.
            renderer.DrawDateText(DateText, canvas, pageMatrix, outterBounds.ToSKRect());
        }

        public override void DrawSaveImageDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            // Saved images carry the date in the same place as prints.
            DrawPrintDecoration(canvas, pageMatrix);
        }

        private Xamarin.Forms.Point getOffset()
        {
            // Paper types not listed below keep the offset 0,0, so the date rectangle equals the
            // base rectangle.
            var offset = new Xamarin.Forms.Point();
            if (_printAttributes.LayoutType == LayoutType.StampSheet ||
                   _printAttributes.Borderless == Borderless.HighQualityBorderless)
            {
                // Stamp sheets and high-quality borderless use the same inset of 32 on both axes,
                // whatever the paper type.
                offset.X = 32;
                offset.Y = 32;
            }
            else
            {
                switch (_printAttributes.PaperType)
                {
                    case PaperType.PaperSize2Inch: // W(50.8mm)
                        offset.X = 112;
                        offset.Y = 126;
                        break;
                    case PaperType.PaperSize3Inch: // CP(86.4mm)
                        offset.X = 132;
                        offset.Y = 98;
                        break;
                    case PaperType.PaperSizePostcard: // PC(100mm)
                        offset.X = 70;
                        offset.Y = 46;
                        break;
                }
            }
            return offset;
        }
    }
}
