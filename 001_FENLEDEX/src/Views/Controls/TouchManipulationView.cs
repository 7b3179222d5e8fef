/*
 * Paints a photo decoded from BaseImageForm inside the image rectangle, transformed by Matrix and
 * then scaled to device pixels. UpdateMatrix rebuilds Matrix from BitmapRect and the three
 * trimming values whenever Scale, Rotation or Translation changes. Setting Matrix, like setting
 * BitmapRect, only asks for a repaint. Setting DefaultImageRect copies it into BitmapRect but does
 * not rebuild Matrix, so after the rectangle changes the matrix keeps the old pivot until one of
 * the trimming values changes.
 */
using System.Drawing;
using FENLEDEX.Library.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Shows the photo of BaseImageForm for trimming: the bitmap is drawn into BitmapRect (the image's
    /// rectangle, DefaultImageRect) through Matrix. Scale, Rotation and Translation are the trimming values
    /// of the image (not of this view) and are kept in two-way bindings with the view model; a change of
    /// one makes Matrix again (PhotoAdjustView.TrimmingMatrix).
    /// </summary>
    public class TouchManipulationView : SKCanvasView
    {
        public static readonly BindableProperty DefaultImageRectProperty =
            BindableProperty.Create(nameof(DefaultImageRect), typeof(Rectangle), typeof(TouchManipulationView), Rectangle.Zero,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var rect = (Rectangle)newValue;
                    ((TouchManipulationView)bindable).BitmapRect = new SKRect((float)rect.Left, (float)rect.Top, (float)rect.Right, (float)rect.Bottom);
                });

        public static readonly BindableProperty BaseImageFormProperty =
            BindableProperty.Create(nameof(BaseImageForm), typeof(ImageForm), typeof(TouchManipulationView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TouchManipulationView)bindable).LoadBitmap());

        public static new readonly BindableProperty ScaleProperty =
            BindableProperty.Create(nameof(Scale), typeof(float), typeof(TouchManipulationView), 1f, BindingMode.TwoWay, propertyChanged: UpdateMatrix);

        public static new readonly BindableProperty RotationProperty =
            BindableProperty.Create(nameof(Rotation), typeof(float), typeof(TouchManipulationView), 0f, BindingMode.TwoWay, propertyChanged: UpdateMatrix);

        public static readonly BindableProperty TranslationProperty =
            BindableProperty.Create(nameof(Translation), typeof(PointF), typeof(TouchManipulationView), PointF.Empty, BindingMode.TwoWay, propertyChanged: UpdateMatrix);

        /// <summary>
        /// Two-way, so the matrix built in UpdateMatrix is pushed back to the bound source; the
        /// identity default leaves the photo untransformed until a trimming value changes.
        /// </summary>
        public static readonly BindableProperty MatrixProperty =
            BindableProperty.Create(nameof(Matrix), typeof(SKMatrix), typeof(TouchManipulationView), SKMatrix.CreateIdentity(), BindingMode.TwoWay, propertyChanged: Redraw);

        public static readonly BindableProperty BitmapRectProperty =
            BindableProperty.Create(nameof(BitmapRect), typeof(SKRect), typeof(TouchManipulationView), SKRect.Empty, BindingMode.TwoWay, propertyChanged: Redraw);

        public static readonly BindableProperty IsProcessingTouchEventProperty =
            BindableProperty.Create(nameof(IsProcessingTouchEvent), typeof(bool), typeof(TouchManipulationView), false, BindingMode.TwoWay);

        /// <summary>
        /// Owned by this view: LoadBaseImage disposes the previous bitmap before decoding the next,
        /// and null means there is nothing to draw.
        /// </summary>
        private SKBitmap _bitmap;

        public Rectangle DefaultImageRect { get => (Rectangle)GetValue(DefaultImageRectProperty); set => SetValue(DefaultImageRectProperty, value); }
        public ImageForm BaseImageForm { get => (ImageForm)GetValue(BaseImageFormProperty); set => SetValue(BaseImageFormProperty, value); }
        public new float Scale { get => (float)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public new float Rotation { get => (float)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public PointF Translation { get => (PointF)GetValue(TranslationProperty); set => SetValue(TranslationProperty, value); }
        public SKMatrix Matrix { get => (SKMatrix)GetValue(MatrixProperty); set => SetValue(MatrixProperty, value); }
        public SKRect BitmapRect { get => (SKRect)GetValue(BitmapRectProperty); set => SetValue(BitmapRectProperty, value); }
        public bool IsProcessingTouchEvent { get => (bool)GetValue(IsProcessingTouchEventProperty); set => SetValue(IsProcessingTouchEventProperty, value); }

        public TouchManipulationView()
        {
            PaintSurface += OnPaintSurface;
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((SKCanvasView)bindable).InvalidateSurface();
        }

        /// <summary>
        /// Reads all three trimming values from the view, so the one that just changed is used
        /// together with the current others. Example: BitmapRect 0,0,200,300, Scale 2, Rotation 0
        /// and Translation (10,0) scale about the centre (100,150), sending corner (0,0) to
        /// (-100,-150), then move it to (-90,-150).
        /// </summary>
        private static void UpdateMatrix(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TouchManipulationView)bindable;
            view.Matrix = PhotoAdjustView.TrimmingMatrix(view.BitmapRect, view.Scale, view.Rotation, view.Translation);
        }

        private void LoadBitmap()
        {
            PhotoAdjustView.LoadBaseImage(BaseImageForm, ref _bitmap);
            InvalidateSurface();
        }

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            // Width is zero or negative before layout; returning here after the clear leaves an
            // empty canvas and keeps the division below off zero.
            if (_bitmap == null || Width <= 0)
            {
                return;
            }
            // Device pixels per layout unit: a canvas 1080 pixels wide in a view 360 units wide
            // gives 3.
            float pixelScale = (float)(canvas.DeviceClipBounds.Width / Width);
            var matrix = SKMatrix.CreateScale(pixelScale, pixelScale);
            // PreConcat applies Matrix first, in layout units, and the pixel scale after it, so
            // BitmapRect and Translation stay in layout units.
            matrix = matrix.PreConcat(Matrix);
            canvas.SetMatrix(matrix);
            // With no rectangle set, the bitmap is drawn at the origin at its own pixel size,
            // still through the matrix.
            var rect = BitmapRect.IsEmpty ? SKRect.Create(_bitmap.Width, _bitmap.Height) : BitmapRect;
            canvas.DrawBitmap(_bitmap, rect);
            // Returns the canvas to identity so the transform is not left set after this pass.
            canvas.ResetMatrix();
        }
    }
}
