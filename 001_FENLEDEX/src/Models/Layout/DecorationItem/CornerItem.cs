/*
 * Draws rounded-corner masks over photo areas on printed and saved pages. A CornerRadius choice
 * becomes a ratio through a fixed table. That ratio, the photo rectangles and the mask color are
 * stored on the item and handed to CornerRenderer when a page is drawn. Print and save-image
 * output take the same path, and nothing is drawn while the ratio is zero or below.
 */
using SkiaSharp;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Views.Controls.Decoration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class CornerItem : Base.BaseDecorationItem
    {
        /// <summary>
        /// Ratio for each corner size; for example, Medium gives 0.17. Only these four keys exist.
        /// </summary>
        private static readonly ReadOnlyDictionary<CornerRadius, float> CornerRadiusTable = new ReadOnlyDictionary<CornerRadius, float>(
            new Dictionary<CornerRadius, float>()
            {
                {CornerRadius.Small,    0.05f},
                {CornerRadius.Medium,   0.17f},
                {CornerRadius.Large,    0.33f},
                {CornerRadius.Largest,  0.50f}
            }
        );

        private float _cornerRadiusRatio = 0;

        public override bool CanSelect
        {
            get => false;
            set { }
        }

        public override int LayerLevel => 8;

        public float CornerRadiusRatio
        {
            get => this._cornerRadiusRatio;
            set => SetProperty(ref _cornerRadiusRatio, value);
        }

        private IList<Xamarin.Forms.Rectangle> _photoRects = new List<Xamarin.Forms.Rectangle>();

        public IList<Xamarin.Forms.Rectangle> PhotoRects
        {
            get => _photoRects;
            set => SetProperty(ref _photoRects, value);
        }

        private Xamarin.Forms.Rectangle _drawRect = default(Xamarin.Forms.Rectangle);

        public Xamarin.Forms.Rectangle DrawRect
        {
            get => _drawRect;
            set => SetProperty(ref _drawRect, value);
        }

        Color _maskColor;

        public Color MaskColor
        {
            get => _maskColor;
            set => this.SetProperty(ref _maskColor, value);
        }

        public override bool DeleteOldLayer => true;

        public CornerItem() : base()
        {
        }

        public static float ToCornerRadiusRatio(CornerRadius cornerRadius)
        {
            // For a value not in the table, TryGetValue leaves ratio at 0, and drawing then skips
            // the corner.
            CornerRadiusTable.TryGetValue(cornerRadius, out var ratio);
            return ratio;
        }

        public override void DrawPrintDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            if (0 >= this.CornerRadiusRatio)
            {
                return;
            }

            // The rectangles are copied into a list before rendering, so the renderer works on a
            // snapshot of PhotoRects.
            var paintRects = this.PhotoRects.ToList();

            // An empty Size is passed as the last argument.
            CornerRenderer.DrawCorner(canvas, this.CornerRadiusRatio,  paintRects, MaskColor, pageMatrix, default(Xamarin.Forms.Size));
        }

        public override void DrawSaveImageDecoration(SKCanvas canvas, AffineMatrix pageMatrix)
        {
            this.DrawPrintDecoration(canvas, pageMatrix);
        }
    }
}
