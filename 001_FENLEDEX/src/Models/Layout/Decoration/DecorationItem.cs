/*
 * Base model for a decoration on a layout preview that keeps two coordinate systems in step.
 * Preview values are ShiftX/ShiftY and ContentsWidth/ContentsHeight; original-size values are
 * OriginalTranslationX/Y and OriginalWidth/OriginalHeight, linked by preview = original ×
 * PreviewRetio. Width and Height add a fixed margin around the contents, and each setter updates
 * its partner, with equality checks ending the recursion. InitSizeFromOriginalSize seeds the item
 * from original values, and a later PreviewRetio change rescales preview size, offset and limits.
 * Subclasses adjust behaviour through overridable flags such as CeilingContentSize,
 * IsReflectViewRectToOriginalRect, LayerLevel and DeleteOldLayer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Xamarin.Forms;
using SkiaSharp;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout.Layouter;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// デコレーションアイテムの基底クラス
    /// </summary>
    public class DecorationItem : BindableBase, ILayerModel, IAdditionalImage, IDisposable
    {
        /// <summary>ID</summary>
        private string  _id;
        public string ID
        {
            get { return this._id; }
            set
            {
                this.SetProperty(ref this._id, value);
            }
        }

        private string _imageName;
        public string ImageName
        {
            get { return _imageName; }
            set { SetProperty(ref _imageName, value); }
        }

        private float _shiftX;
        public float ShiftX
        {
            get { return _shiftX; }
            set
            {
                SetProperty(ref _shiftX, value);

                // The offset is converted back to original units by dividing by PreviewRetio:
                // ShiftX 50 at ratio 0.5 gives OriginalTranslationX 100. A zero shift is assigned
                // directly, so 0 is never divided by a ratio that is still 0.
                if (IsReflectViewRectToOriginalRect)
                {
                    if (_shiftX.Equals(0f)) OriginalTranslationX = 0f;
                    else OriginalTranslationX = _shiftX / PreviewRetio;
                }
            }
        }

        private float _shiftY;
        public float ShiftY
        {
            get { return _shiftY; }
            set
            {
                SetProperty(ref _shiftY, value);
                // Same conversion as ShiftX, applied to the vertical offset.
                if (IsReflectViewRectToOriginalRect)
                {
                    if (_shiftY.Equals(0f)) OriginalTranslationY = 0f;
                    else OriginalTranslationY = _shiftY / PreviewRetio;
                }
            }
        }

        private float _width		= 0f;
        public float Width
        {
            get { return _width; }
            set
            {
                // Width is the contents width plus the margin on both sides, 54 with the default
                // 27 per side. Values smaller than that margin are ignored.
                var contentMargin = GetContentsMarginWidth();

                if (contentMargin <= value)
                {
                    // This equality check stops Width and ContentsWidth from calling each other
                    // forever. Width 154 sets ContentsWidth 100, which sets Width back to 154, and
                    // the call stops here.
                    if(!_width.Equals(value))
                    {
                        SetProperty(ref _width, value);
                        ContentsWidth = _width - contentMargin;
                    }
                }
            }
        }

        private float _height		= 0f;
        public virtual float Height
        {
            get { return _height; }
            set
            {
                var contentMargin = GetContentsMarginHeight();

                // Height follows the same rule as Width: it must be at least the vertical margin,
                // and the contents height is derived from it.
                if (contentMargin <= value)
                {
                    if (!_height.Equals(value))
                    {
                        SetProperty(ref _height, value);
                        ContentsHeight = _height - contentMargin;
                    }
                }
            }
        }

        private float _contentsWidth        = 0f;
        public float ContentsWidth
        {
            get { return _contentsWidth; }
            set
            {
                // Negative contents sizes are ignored; zero is accepted.
                if (0f <= value)
                {
                    if(!_contentsWidth.Equals(value))
                    {
                        var v = value;
                        // With rounding on, Width 154.5 gives contents 100.5, stored as 101, and
                        // Width is then pushed to 155. The final Width can therefore differ from
                        // the value assigned.
                        if (CeilingContentSize)
                        {
                            v = (float)Math.Ceiling(value);
                        }
                        SetProperty(ref _contentsWidth, v);
                        Width = _contentsWidth + GetContentsMarginWidth();

                        if (IsReflectViewRectToOriginalRect)
                        {
                            // Original width is the contents divided by the ratio: contents 100 at
                            // ratio 0.5 gives 200.
                            OriginalWidth = _contentsWidth / PreviewRetio;
                        }
                    }
                }
            }
        }

        private float _contentsHeight       = 0f;
        public float ContentsHeight
        {
            get { return _contentsHeight; }
            set
            {
                // Same rules as ContentsWidth, applied to the height.
                if (0f <= value)
                {
                    if(!_contentsHeight.Equals(value))
                    {
                        var v = value;
                        if (CeilingContentSize)
                        {
                            v = (float)Math.Ceiling(value);
                        }
                        SetProperty(ref _contentsHeight, v);
                        Height = _contentsHeight + GetContentsMarginHeight();

                        if (IsReflectViewRectToOriginalRect)
                        {
                            OriginalHeight = _contentsHeight / PreviewRetio;
                        }
                    }
                }
            }
        }

        private double _rotation    = 0d;
        public double Rotation
        {
            get { return _rotation; }
            set
            {
                SetProperty(ref _rotation, value);
            }
        }

        private bool _canSelect		 = true;
        public virtual bool CanSelect
        {
            get { return _canSelect; }
            set
            {
                SetProperty(ref _canSelect, value);
            }
        }

        private bool _isSelect		 = false;
        public virtual bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (CanSelect)
                {
                    SetProperty(ref _isSelect, value);
                }
            }
        }

        /// <summary>拡大縮小された描画サイズ</summary>
        private Xamarin.Forms.Size _scaledSize    = Xamarin.Forms.Size.Zero;
        public Xamarin.Forms.Size ScaledSize
        {
            get { return _scaledSize; }
            set
            {
                // Only the width sets the scale, and the same factor is applied to the height,
                // which keeps the aspect ratio. ScaledSize width 254 minus margin 54 gives 200;
                // against ContentsWidth 100 that is a factor of 2, so ContentsHeight doubles too.
                // The requested height is used only in the zero check.
                try
                {
                    // The requested size is stored even when the checks below reject it, so
                    // ScaledSize can differ from the actual size.
                    SetProperty(ref _scaledSize, value);

                    var updateWidth     = _scaledSize.Width - GetContentsMarginWidth();
                    var updateHeight    = _scaledSize.Height - GetContentsMarginHeight();
                    
                    // A size that does not exceed the margin leaves the contents unchanged.
                    if (updateWidth <= 0 || updateHeight <= 0)
                    {
                        return;
                    }

                    var scale   = updateWidth / ContentsWidth;
                    updateWidth = ContentsWidth * scale;
                    updateHeight= ContentsHeight * scale;

                    // A limit of 0 means no limit. A size beyond any positive limit is rejected as
                    // a whole, not clamped.
                    if ((0 < MinWidth && updateWidth < MinWidth) ||
                       (0 < MinHeight && updateHeight < MinHeight) ||
                       (0 < MaxWidth && updateWidth > MaxWidth) ||
                       (0 < MaxHeight && updateHeight > MaxHeight))
                    {
                        return;
                    }

                    ContentsWidth = (float)updateWidth;
                    ContentsHeight= (float)updateHeight;
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown.
                    DebugLog.Error(this, e);
                }
            }
        }

        /// <summary>
        /// Limits are in preview units, and 0 disables them. UpdateSizeInfo rescales the positive
        /// ones when PreviewRetio changes.
        /// </summary>
        private float _minWidth     = 0f;
        public float MinWidth
        {
            get { return _minWidth; }
            set
            {
                SetProperty(ref _minWidth, value);
            }
        }

        private float _minHeight    = 0f;
        public float MinHeight
        {
            get { return _minHeight; }
            set
            {
                SetProperty(ref _minHeight, value);
            }
        }

        private float _maxWidth     = 0f;
        public float MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                SetProperty(ref _maxWidth, value);
            }
        }

        private float _maxHeight    = 0f;
        public float MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                SetProperty(ref _maxHeight, value);
            }
        }

        private Xamarin.Forms.Rectangle _dragArea = Xamarin.Forms.Rectangle.Zero;
        public Xamarin.Forms.Rectangle DragArea
        {
            get { return _dragArea; }
            set
            {
                SetProperty(ref _dragArea, value);
            }
        }

        private float _previewRetio = 0f;
        public float PreviewRetio
        {
            get { return _previewRetio; }
            set
            {
                // The old ratio is kept so UpdateSizeInfo can rescale the limits. Nothing is
                // recalculated while OriginalWidth is still 0.
                var preRatio = _previewRetio;
                SetProperty(ref _previewRetio, value);
                if (!preRatio.Equals(value))
                {
                    if (!OriginalWidth.Equals(0f))
                    {
                        UpdateSizeInfo(preRatio);
                    }
                }
            }
        }

        /// <summary>
        /// Margin added on each side around the contents; the margin helpers double it.
        /// </summary>
        public virtual float OperationItemMargin
        {
            get
            {
                return 27f;
            }
        }

        /// <summary>
        /// When true, contents sizes are rounded up to whole units.
        /// </summary>
        protected virtual bool CeilingContentSize
        {
            get { return false; }
        }

        /// <summary>
        /// Public delegate field: DeleteCommand invokes it and can execute only while a handler is
        /// attached.
        /// </summary>
        public EventHandler RemoveRequest;

        DelegateCommand _deletetCommand;
        public DelegateCommand DeleteCommand
        {
            get
            {
                // Created on first access; Dispose drops it, so a later read builds a new command.
                if (_deletetCommand == null)
                {
                    _deletetCommand = new DelegateCommand(ExecuteDeleteCommand, CanExecuteDeleteCommand);
                }

                return _deletetCommand;
            }
        }

        public virtual SKBitmap SkiaBitmap => null;

        public virtual int LayerLevel => 0;

        /// <summary>
        /// When false, changes to the preview size and offset are not written back to the original
        /// values.
        /// </summary>
        protected virtual bool IsReflectViewRectToOriginalRect => true;

        public virtual bool DeleteOldLayer
        {
            get { return true; }
        }

        public DateTime? DateTimeOriginal { get; }
        public string    Id => null;
        public string    Path => null;
        /// <summary>
        /// Explicit implementations keep these fixed zeros apart from the preview's float Width and
        /// Height.
        /// </summary>
        int IBaseImage.Width => 0;
        int IBaseImage.Height => 0;
        public ExifOrientation Orientation => ExifOrientation.None;

        /// <summary>
        /// Position and size in original units, as set by InitSizeFromOriginalSize or back-computed
        /// from the preview values.
        /// </summary>
        public virtual PointF TranslatedPoint => new PointF(OriginalTranslationX, OriginalTranslationY);

        public virtual SizeF TranslatedSize => new SizeF(OriginalWidth, OriginalHeight);

        public float OriginalWidth { get; private set; }
        public float OriginalHeight { get; private set; }

        public float OriginalTranslationX { get; private set; }
        public float OriginalTranslationY { get; private set; }

        public virtual void UpdateDataSource() { }

        public virtual Stream LoadImage()
        {
            if (string.IsNullOrEmpty(this.ImageName))
            {
                return null;
            }
            // Reads an embedded resource from the assembly of the runtime type, so a subclass in
            // another assembly finds its own resources. ImageName has to be the manifest resource
            // name.
            return this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(this.ImageName);
        }

        public Stream LoadImage(System.Drawing.Size targetSize, bool isReflectScreenScale = true)
        {
            // Both size arguments are ignored; the result is the same as LoadImage().
            return LoadImage();
        }

        public virtual void Dispose()
        {
            // Clearing the handler makes DeleteCommand report that it cannot execute.
            RemoveRequest = null;
            _deletetCommand = null;
        }

        /// <summary>
        /// Seeds the item from original-size values. The ratio goes straight into the field, so the
        /// PreviewRetio setter's rescaling does not run. Originals are set first, so the contents
        /// setters back-compute the same values. Example: original width 200 at ratio 0.5 gives
        /// ContentsWidth 100 and Width 154.
        /// </summary>
        public void InitSizeFromOriginalSize(float originalX, float originalY, float originalWidth, float originalHeight, float ratio)
        {
            OriginalWidth = originalWidth;
            OriginalHeight = originalHeight;

            OriginalTranslationX = originalX;
            OriginalTranslationY = originalY;
            _previewRetio = ratio;

            // 原寸に応じたプレビューサイズとする
            ContentsWidth = OriginalWidth * PreviewRetio;
            ContentsHeight = OriginalHeight * PreviewRetio;

            ShiftX = OriginalTranslationX * PreviewRetio;
            ShiftY = OriginalTranslationY * PreviewRetio;
        }

        public virtual void DrawPrintDecoration(SKCanvas canvas, AffineMatrix pageMatrix) { }

        public virtual void DrawSaveImageDecoration(SKCanvas canvas, AffineMatrix pageMatrix) { }

        private void ExecuteDeleteCommand()
        {
            // CanExecuteDeleteCommand reports false while no handler is attached.
            RemoveRequest.Invoke(this, EventArgs.Empty);
        }

        private bool CanExecuteDeleteCommand()
        {
            return RemoveRequest != null;
        }

        float GetContentsMarginWidth()
        {
            return OperationItemMargin * 2f;
        }
        float GetContentsMarginHeight()
        {
            return OperationItemMargin * 2f;
        }

        /// <summary>
        /// Re-derives the preview values from the original values at the new ratio, then rescales
        /// positive limits by new/old ratio: MinWidth 50 at old ratio 0.5 becomes 100 at 1.0. An
        /// old ratio of 0 skips the rescale, because dividing by it has no finite result.
        /// </summary>
        void UpdateSizeInfo(float oldPreviewRatio)
        {
            // プレビューサイズ再計算
            ContentsWidth       = OriginalWidth * PreviewRetio;
            ContentsHeight      = OriginalHeight * PreviewRetio;

            ShiftX              = OriginalTranslationX * PreviewRetio;
            ShiftY              = OriginalTranslationY * PreviewRetio;

            if (0f < oldPreviewRatio)
            {
                // 最大、最小サイズ再計算
                if (0f < this.MinWidth)
                {
                    MinWidth = this.MinWidth / oldPreviewRatio * PreviewRetio;
                }
                if (0f < this.MaxWidth)
                {
                    MaxWidth = this.MaxWidth / oldPreviewRatio * PreviewRetio;
                }

                if (0f < this.MinHeight)
                {
                    MinHeight = this.MinHeight / oldPreviewRatio * PreviewRetio;
                }
                if (0f < this.MaxHeight)
                {
                    MaxHeight = this.MaxHeight / oldPreviewRatio * PreviewRetio;
                }
            }
        }
    }
}
