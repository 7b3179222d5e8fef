using System.Drawing;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;

namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// Shows the trimmed photo of BaseImageForm in DefaultImageRect while its brightness, contrast
    /// and saturation (ColorAdjustSettings) are adjusted; the page replaces or edits the settings
    /// as the sliders move.
    /// </summary>
    public class PhotoAdjustView : SKCanvasView
    {
        public static readonly BindableProperty DefaultImageRectProperty =
            BindableProperty.Create(nameof(DefaultImageRect), typeof(Rectangle), typeof(PhotoAdjustView), Rectangle.Zero, propertyChanged: Redraw);

        public static readonly BindableProperty BaseImageFormProperty =
            BindableProperty.Create(nameof(BaseImageForm), typeof(ImageForm), typeof(PhotoAdjustView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((PhotoAdjustView)bindable).LoadBitmap());

        public static readonly BindableProperty ColorAdjustSettingsProperty =
            BindableProperty.Create(nameof(ColorAdjustSettings), typeof(ColorAdjustSettings), typeof(PhotoAdjustView), null, BindingMode.TwoWay, propertyChanged: Redraw);

        public static new readonly BindableProperty ScaleProperty =
            BindableProperty.Create(nameof(Scale), typeof(float), typeof(PhotoAdjustView), 1f, propertyChanged: Redraw);

        public static new readonly BindableProperty RotationProperty =
            BindableProperty.Create(nameof(Rotation), typeof(float), typeof(PhotoAdjustView), 0f, propertyChanged: Redraw);

        public static readonly BindableProperty TranslationProperty =
            BindableProperty.Create(nameof(Translation), typeof(PointF), typeof(PhotoAdjustView), PointF.Empty, propertyChanged: Redraw);

        public static readonly BindableProperty ClipRectProperty =
            BindableProperty.Create(nameof(ClipRect), typeof(Rectangle), typeof(PhotoAdjustView), Rectangle.Zero, propertyChanged: Redraw);

        private SKBitmap _bitmap;

        public Rectangle DefaultImageRect { get => (Rectangle)GetValue(DefaultImageRectProperty); set => SetValue(DefaultImageRectProperty, value); }
        public ImageForm BaseImageForm { get => (ImageForm)GetValue(BaseImageFormProperty); set => SetValue(BaseImageFormProperty, value); }
        public ColorAdjustSettings ColorAdjustSettings { get => (ColorAdjustSettings)GetValue(ColorAdjustSettingsProperty); set => SetValue(ColorAdjustSettingsProperty, value); }
        public new float Scale { get => (float)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public new float Rotation { get => (float)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public PointF Translation { get => (PointF)GetValue(TranslationProperty); set => SetValue(TranslationProperty, value); }
        public Rectangle ClipRect { get => (Rectangle)GetValue(ClipRectProperty); set => SetValue(ClipRectProperty, value); }

        public PhotoAdjustView()
        {
            PaintSurface += OnPaintSurface;
        }

        private static void Redraw(BindableObject bindable, object oldValue, object newValue)
        {
            ((SKCanvasView)bindable).InvalidateSurface();
        }

        private void LoadBitmap()
        {
            LoadBaseImage(BaseImageForm, ref _bitmap);
            InvalidateSurface();
        }

        /// <summary>
        /// Disposes the bitmap and decodes the base image of the form into it (null when it has none);
        /// TouchManipulationView loads its photo the same way.
        /// </summary>
        internal static void LoadBaseImage(ImageForm form, ref SKBitmap bitmap)
        {
            bitmap?.Dispose();
            bitmap = null;
            using (var stream = form?.BaseImage?.LoadImage())
            {
                bitmap = stream == null ? null : SKBitmap.Decode(stream);
            }
        }

        /// <summary>
        /// The trimming values as a matrix for a photo drawn into rect: scaled and turned about the
        /// rect's centre, then moved (TouchManipulationView hands it back as the trimming matrix).
        /// </summary>
        internal static SKMatrix TrimmingMatrix(SKRect rect, float scale, float rotation, PointF translation)
        {
            return SKMatrix.CreateScale(scale, scale, rect.MidX, rect.MidY)
                .PostConcat(SKMatrix.CreateRotationDegrees(rotation, rect.MidX, rect.MidY))
                .PostConcat(SKMatrix.CreateTranslation(translation.X, translation.Y));
        }

        /// <summary>
        /// The photo is placed centred on DefaultImageRect, then turned, scaled and moved by the
        /// trimming values.
        /// </summary>
        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear(SKColors.Transparent);
            if (_bitmap == null || Width <= 0 || DefaultImageRect.Width <= 0)
            {
                return;
            }
            float pixelScale = (float)(canvas.DeviceClipBounds.Width / Width);
            var rect = new SKRect((float)DefaultImageRect.Left, (float)DefaultImageRect.Top, (float)DefaultImageRect.Right, (float)DefaultImageRect.Bottom);
            var matrix = TrimmingMatrix(rect, Scale <= 0 ? 1f : Scale, Rotation, Translation);
            canvas.Save();
            canvas.Scale(pixelScale);
            canvas.Concat(ref matrix);
            canvas.DrawBitmap(_bitmap, rect);
            canvas.Restore();
        }
    }
}
