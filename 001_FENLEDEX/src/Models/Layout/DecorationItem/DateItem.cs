/*
 * Places a date string inside the printable area of a page and draws it with DateRenderer.
 * CalculateDateDrawBounds runs in the constructor and can be called again. It stores the layout
 * map and print attributes and derives a base size and date bounds from them. Both are shrunk by a
 * margin that depends on layout, border mode and paper type. DrawPrintDecoration rebuilds the area
 * from the same stored inputs at draw time. The private constructor is only reached through the
 * public one, so those inputs are set before any drawing.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.DateGlyphs;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Layout.Information;
using FENLEDEX.Library.PrintCapabilities;
using System.Drawing;
using System.Linq;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class DateItem : Base.BaseDecorationItem
    {
        private string _dateText;
        private Xamarin.Forms.Size _originalBaseSize;
        private Xamarin.Forms.Rectangle _originalDateBounds;
        private bool _isInvalid;

        public override int LayerLevel => 3;

        public string DateText
        {
            get => _dateText;
            set => SetProperty(ref _dateText, value);
        }

        public Xamarin.Forms.Size OriginalBaseSize
        {
            get => this._originalBaseSize;
            private set => SetProperty(ref _originalBaseSize, value);
        }

        public Xamarin.Forms.Rectangle OriginalDateBounds
        {
            get => this._originalDateBounds;
            private set => SetProperty(ref _originalDateBounds, value);
        }

        public bool IsInvalid
        {
            get => this._isInvalid;
            set => SetProperty(ref _isInvalid, value);
        }


        private DateItem() : base()
        {
        }

        /// <summary>
        /// Inputs kept from the last CalculateDateDrawBounds call; GetOffset and
        /// DrawPrintDecoration read them.
        /// </summary>
        PrintAttributes _printAttributes;
        LayoutMap _layoutMap;

        public DateItem(LayoutMap layoutmap, PrintAttributes attributes) : this()
        {
            CalculateDateDrawBounds(layoutmap, attributes);
        }

        /// <summary>
        /// Updates OriginalBaseSize and OriginalDateBounds from the layout information found for
        /// the attributes' layout type, paper type, border mode and border width.
        /// </summary>
        public void CalculateDateDrawBounds(LayoutMap layoutmap, PrintAttributes attributes)
        {
            _layoutMap = layoutmap;
            _printAttributes = attributes;

            var item = LayoutInfoGetterService.Instance.Get(attributes.LayoutType, attributes.PaperType, attributes.Borderless, attributes.BorderWidthType);

            // Uses the first image rectangle of that layout; when there is none, every field of
            // drawRect is zero.
            var drawRect = item.ImageRects.FirstOrDefault()?.DrawRect ?? default(System.Drawing.Rectangle);

            //枠指定印刷の場合、OriginalBaseSizeは
            if (attributes.LayoutType == LayoutType.Frame)
            {
                OriginalBaseSize = new Xamarin.Forms.Size(drawRect.Width, drawRect.Height);
            }
            else
            {
                OriginalBaseSize = new Xamarin.Forms.Size(layoutmap.PaperSize.Width, layoutmap.PaperSize.Height);
            }


            // This must run after _printAttributes is assigned above, because GetOffset reads it.
            var systemMargin = GetOffset();

            Xamarin.Forms.Rectangle printingRect;
            // Frame layouts measure bounds from the image rectangle placed at origin (0,0),
            // matching OriginalBaseSize. Borderless layouts use that rectangle at its page
            // position. All other layouts use the layout map's printing rectangle.
            if (attributes.LayoutType == LayoutType.Frame)
            {
                printingRect = new Xamarin.Forms.Rectangle(0, 0, drawRect.Width, drawRect.Height);
            }
            else if (attributes.Borderless == Borderless.On)
            {
                printingRect = new Xamarin.Forms.Rectangle(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height);
            }
            else
            {
                var photoRect = layoutmap.PrintingRect;
                printingRect = new Xamarin.Forms.Rectangle(photoRect.X, photoRect.Y, photoRect.Width, photoRect.Height);
            }

            // Inflating by negative margins moves each edge inward: with L paper's 70×46 margin,
            // (0, 0, 1000, 700) becomes (70, 46, 860, 608).
            printingRect = printingRect.Inflate(-systemMargin.X, -systemMargin.Y);

            this.OriginalDateBounds = printingRect;
        }

        public override void DrawPrintDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            var layoutmap = _layoutMap;
            var printAttributes = _printAttributes;

            var item = LayoutInfoGetterService.Instance.Get(printAttributes.LayoutType, printAttributes.PaperType, printAttributes.Borderless, printAttributes.BorderWidthType);

            var drawRect = item.ImageRects.FirstOrDefault()?.DrawRect ?? default(System.Drawing.Rectangle);


            var systemMargin = GetOffset();

            Xamarin.Forms.Rectangle printingRect;
            // Unlike CalculateDateDrawBounds, frame layouts keep the image rectangle's own X and Y
            // here, so the date is placed at its page position rather than at the origin.
            if (printAttributes.LayoutType == LayoutType.Frame || printAttributes.Borderless == Borderless.On)
            {
                printingRect = new Xamarin.Forms.Rectangle(drawRect.X, drawRect.Y, drawRect.Width, drawRect.Height);
            }
            else
            {
                var photoRect = layoutmap.PrintingRect;
                printingRect = new Xamarin.Forms.Rectangle(photoRect.X, photoRect.Y, photoRect.Width, photoRect.Height);
            }

            printingRect = printingRect.Inflate(-systemMargin.X, -systemMargin.Y);

            var renderer = new DateRenderer();
            // The text is laid out inside the shrunk rectangle, converted to an SKRect.
            renderer.DrawDateText(this.DateText, canvas, pageMatrix, printingRect.ToSKRect());
        }

        public override void DrawSaveImageDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            this.DrawPrintDecoration(canvas, pageMatrix);
        }

        /// <summary>
        /// Returns the inward margin per side in X and Y: 32×32 for frame or borderless layouts,
        /// otherwise a value chosen by paper type.
        /// </summary>
        private Xamarin.Forms.Point GetOffset()
        {
            Xamarin.Forms.Point result = default(Xamarin.Forms.Point);

            if (_printAttributes.LayoutType == LayoutType.Frame || _printAttributes.Borderless == Borderless.On)
            {
                result.X = 32;
                result.Y = 32;
                return result;
            }

            // A4, Kg, KgWide, Postcard, Wide and any paper type not listed keep the zero margin
            // from default(Point).
            switch (_printAttributes.PaperType)
            {
                case PaperType.A4:
                case PaperType.Kg:
                case PaperType.KgWide:
                case PaperType.Postcard:
                case PaperType.Wide:
                    break;

                case PaperType.L:
                    result.X = 70;
                    result.Y = 46;
                    break;

                case PaperType.Card:
                    result.X = 112;
                    result.Y = 126;
                    break;
                case PaperType.HalfWide:
                    result.X = 132;
                    result.Y = 98;
                    break;
            }

            return result;

        }
    }
}
