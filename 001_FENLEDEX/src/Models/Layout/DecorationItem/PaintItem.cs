/*
 * Holds freehand pen strokes and the current pen settings, and turns the strokes into a bitmap
 * through PaintRenderer. PaintMode and SelectdColor decide CurrentColor, and both setters re-raise
 * it. SkiaBitmap sizes a new bitmap from the content size, Scale and the screen scale, then
 * centres the MaxCanvas area before drawing the polylines. Dispose releases every polyline and
 * drops the collection.
 */
using Newtonsoft.Json;
using SkiaSharp;
using FENLEDEX.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Controls.Decoration;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class PaintItem : Base.BaseDecorationItem
    {
        private PaintMode _paintMode;
        private float _penSize;
        private float _maxCanvasWidth;
        private float _maxCanvasHeight;
        private Xamarin.Forms.Color _selectdColor;

        public override bool CanSelect { get => false; set { } }

        /// <summary>
        /// Starts at 5; SetLayerLevel changes it without raising a property change.
        /// </summary>
        private int _layerLevel = 5;
        public override int LayerLevel => this._layerLevel;

        public void SetLayerLevel(int layerLevel)
        {
            this._layerLevel = layerLevel;
        }

        public override bool DeleteOldLayer => true;

        public PaintMode PaintMode
        {
            get => _paintMode;

            set
            {
                SetProperty(ref _paintMode, value);
                this.RaisePropertyChanged(nameof(CurrentColor));
            }
        }

        public float PenSize { get => this._penSize; set => SetProperty(ref _penSize, value); }

        public float MaxCanvasWidth { get => this._maxCanvasWidth; set => SetProperty(ref _maxCanvasWidth, value); }

        public float MaxCanvasHeight { get => this._maxCanvasHeight; set => SetProperty(ref _maxCanvasHeight, value); }

        public Xamarin.Forms.Color SelectdColor
        {
            get => _selectdColor;
            set
            {
                SetProperty(ref _selectdColor, value);
                this.RaisePropertyChanged(nameof(CurrentColor));
            }
        }

        public Xamarin.Forms.Color CurrentColor
        {
            get
            {
                // The eraser draws in transparent, whatever color is selected.
                if (this.PaintMode == PaintMode.EraserPen)
                {
                    return Xamarin.Forms.Color.Transparent;
                }

                return this._selectdColor;
            }
        }


        private ObservableCollection<PaintPolyline> _polylines = new ObservableCollection<PaintPolyline>();
        /// <summary>
        /// Excluded from Json.NET serialization, so the strokes are not written out with the item.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<PaintPolyline> Polylines { get => _polylines; set => SetProperty(ref _polylines, value); }

        private float _scale = 1;

        public float Scale
        {
            get => this._scale;
            set => SetProperty(ref _scale, value);
        }

        /// <summary>
        /// Stays at 1 until the screen-scale read posted by the constructor has run.
        /// </summary>
        private float _screanScale = 1;

        /// <summary>
        /// Each read allocates a new bitmap that the caller owns. On an exception the error is
        /// logged and the bitmap built so far is returned, or null if allocation failed.
        /// </summary>
        public override SKBitmap SkiaBitmap
        {
            get
            {

                SKBitmap result = null;
                try
                {
                    var scale = this.Scale;
                    // A zero or negative Scale is treated as 1 so the division below stays valid.
                    if (scale <= 0)
                    {
                        scale = 1;
                    }

                    // Example: ContentsWidth 300, Scale 2 and screen scale 3 give ceil(150) × 3 =
                    // 450 pixels wide.
                    var width = (int)(Math.Ceiling(this.ContentsWidth / scale) * _screanScale);
                    var height = (int)(Math.Ceiling(this.ContentsHeight / scale) * _screanScale);

                    result = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                    var canvas = new SKCanvas(result);

                    // Centres the MaxCanvas area: with width 450 and MaxCanvasWidth 100 at screen
                    // scale 3, the shift is (450 − 300) / 2 = 75.
                    var offsetX = (width - (this.MaxCanvasWidth * _screanScale)) / 2;
                    var offsetY = (height - (this.MaxCanvasHeight * _screanScale)) / 2;
                    canvas.Clear();
                    canvas.Translate(offsetX, offsetY);

                    PaintRenderer.DrawPaint(canvas, Polylines);

                }
                catch (Exception ex)
                {
                    DebugLog.Error(this, ex);
                }

                return result;
            }
        }

        public PaintItem() : base()
        {
            // The screen scale is read later on the main thread, so bitmaps made before that runs
            // use a scale of 1.
            Device.BeginInvokeOnMainThread(() =>
            {
                _screanScale = UIUtils.ScreenScale();
            });
        }

        /// <summary>
        /// Dispose the object.
        /// クラス内で作成したメモリを解放する場合はオーバーライドを検討
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Skipped once Polylines has been cleared, so a second Dispose call only repeats
            // base.Dispose.
            if (Polylines != null)
            {
                foreach (var polyline in Polylines)
                {
                    polyline.Dispose();
                }

                Polylines = null;
            }
        }
        
    }
}
