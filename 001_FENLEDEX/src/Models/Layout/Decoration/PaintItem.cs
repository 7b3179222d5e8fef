/*
 * Freehand drawing decoration. It holds the pen mode, size, colour and a collection of polylines,
 * and renders them into a new Skia bitmap each time SkiaBitmap is read. The bitmap size is the
 * contents size divided by Scale and multiplied by the device screen scale, which is fetched on
 * the main thread after construction. The drawing is offset so the MaxCanvasWidth ×
 * MaxCanvasHeight area sits in the middle. The item cannot be selected, and its layer level can be
 * replaced through SetLayerLevel.
 */
using System;
using System.Collections.ObjectModel;
using SkiaSharp;
using FENLEDEX.Common;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Views.Controls;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// EraserPen makes CurrentColor transparent; the other modes use the selected colour.
    /// </summary>
    public enum PaintMode
    {
        None,
        NomalPen,
        BurredPen,
        EraserPen
    }

    /// <summary>
    /// 手書きアイテム
    /// </summary>
    public class PaintItem : DecorationItem
    {
        private PaintMode _paintMode = PaintMode.None;
        /// <summary>
        /// Starts at DecorationImage. SetLayerLevel replaces it with any integer, without checking
        /// it against DecorationLayerLevel.
        /// </summary>
        private int _layerLevel = (int)DecorationLayerLevel.DecorationImage;

        private float _penSize = 0f;
        private ObservableCollection<PaintPolyline> _polylines = new ObservableCollection<PaintPolyline>();

        private float _maxCanvasWidth;
        private float _maxCanvasHeight;
        private float _scale = 1.0f;

        /// <summary>
        /// Stays 1 until the main-thread callback queued by the constructor runs, so a bitmap built
        /// before then uses a scale of 1.
        /// </summary>
        private float _screanScale = 1f;

        public override bool CanSelect
        {
            get { return false; }
            set { }
        }

        public override int LayerLevel => _layerLevel;

        public void SetLayerLevel(int layerLevel)
        {
            _layerLevel = layerLevel;
        }

        public override bool DeleteOldLayer
        {
            get { return true; }
        }

        public PaintItem()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _screanScale = UIUtils.ScreenScale();
            });
        }

        /// <summary>
        /// Disposes each polyline and then sets Polylines to null, so reads of Polylines after
        /// Dispose return null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (Polylines != null)
            {
                foreach (var polyline in Polylines)
                {
                    polyline.Dispose();
                }
                Polylines = null;
            }
        }

        public PaintMode PaintMode
        {
            get
            {
                return _paintMode;
            }
            set
            {
                SetProperty(ref _paintMode, value);
                // CurrentColor depends on PaintMode, so its binding is notified as well.
                RaisePropertyChanged(nameof(CurrentColor));
            }
        }

        public float PenSize
        {
            get { return _penSize; }
            set
            {
                SetProperty(ref _penSize, value);
            }
        }

        public float MaxCanvasWidth
        {
            get { return _maxCanvasWidth; }
            set
            {
                SetProperty(ref _maxCanvasWidth, value);
            }
        }

        public float MaxCanvasHeight
        {
            get { return _maxCanvasHeight; }
            set
            {
                SetProperty(ref _maxCanvasHeight, value);
            }
        }

        Color _selectdColor;
        public Color SelectdColor
        {
            get
            {
                return this._selectdColor;
            }
            set
            {
                SetProperty(ref _selectdColor, value);
                // CurrentColor is derived from the selected colour, so it is notified here too.
                RaisePropertyChanged(nameof(CurrentColor));
            }
        }

        public Color CurrentColor
        { 
            get 
            { 
                if(this.PaintMode == PaintMode.EraserPen)
                {
                    return Color.Transparent;
                }

                return _selectdColor; 
            }
        }

        public ObservableCollection<PaintPolyline> Polylines
        {
            get { return _polylines; }
            set
            {
                SetProperty(ref _polylines, value);
            }
        }

        public float Scale
        {
            get { return _scale; }
            set { SetProperty(ref _scale, value); }
        }

        /// <summary>
        /// Builds a new bitmap on every read. Example: ContentsWidth 100, Scale 2 and screen scale
        /// 3 give ceil(50) × 3 = 150 pixels. With MaxCanvasWidth 40, the x offset is (150 − 40 × 3)
        /// / 2 = 15.
        /// </summary>
        public override SKBitmap SkiaBitmap
        {
            get
            {
                SKBitmap skBitmap = null;
                try
                {
                    float targetScale = Scale;
                    // A Scale of zero or less is treated as 1, so the division below stays finite.
                    if (targetScale <= 0)
                    {
                        targetScale = 1.0f;
                    }
                    var width = (int)(Math.Ceiling(ContentsWidth / targetScale) * _screanScale);
                    var height = (int)(Math.Ceiling(ContentsHeight / targetScale) * _screanScale);
                    skBitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                    var canvas = new SKCanvas(skBitmap);

                    var x = (width - MaxCanvasWidth * _screanScale) / 2f;
                    var y = (height - MaxCanvasHeight * _screanScale) / 2f;

                    // Clearing leaves every pixel outside the strokes transparent.
                    canvas.Clear();
                    canvas.Translate(x, y);
                    PaintRenderer.DrawPaint(canvas, Polylines);
                }
                catch (Exception e)
                {
                    // On failure the error is logged, and the bitmap created so far is returned,
                    // or null if allocation failed.
                    DebugLog.Error(this, e);
                }

                return skBitmap;
            }
        }
    }
}
