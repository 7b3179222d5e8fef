/*
 * Measures and rasterises text for ITextRenderer. GetTextInfo is the shared path: GetStaticLayout
 * turns the TextAttribute into a Paint and a StaticLayout as wide as the widest line.
 * GetTextMargin then adds 10% of the density-scaled font size on each side, and GetDrawSize rounds
 * the padded size up to whole pixels. GetTextSize returns only that size, while DrawText also
 * paints the background colour and the centred layout into an ARGB bitmap and encodes it as PNG.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Text;
using Android.Content.Res;
using Android.Text.Style;
using FENLEDEX.Android.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Layout = Android.Text.Layout;
using SizeF = Android.Util.SizeF;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Renderer.TextRenderer))]

namespace FENLEDEX.Android.Models.Renderer
{
    public class TextRenderer : ITextRenderer
    {
        /// <summary>
        /// Get Text Size.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public Size GetTextSize(string text, float fontSize, TextAttribute attribute)
        {
            var info = GetTextInfo(text, fontSize, attribute);
            return new Size(info.size.Width, info.size.Height);
        }

        /// <summary>
        /// Get Text Margin.
        /// </summary>
        /// <param name="fontSize"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public Thickness GetTextMargin(float fontSize, TextAttribute attribute)
        {
            Thickness margin = new Thickness();

            // Convert size unit
            float density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
            // Margins are in device pixels, while the paint in GetStaticLayout uses fontSize
            // without this scaling. For example, fontSize 20 at density 2 gives size 40 and 4 px
            // on every side; the attribute does not change the result.
            float size = fontSize * density;

            margin.Bottom = size * 0.1f;
            margin.Top = size * 0.1f;
            margin.Left = size * 0.1f;
            margin.Right = size * 0.1f;

            return margin;
        }

        /// <summary>
        /// Generate text image, and return image data file path and text size.
        /// </summary>
        /// <returns></returns>
        public Size DrawText(out Stream textImageStream, string text, float fontSize, TextAttribute attribute)
        {
            Size textImageSize = new Size();
            // Null or empty text yields an empty MemoryStream and a 0×0 size, whereas an exception
            // while drawing yields a null stream and a 0×0 size.
            textImageStream = new MemoryStream();

            // No text
            if (string.IsNullOrEmpty(text))
            {
                return textImageSize;
            }

            try
            {
                // Set background color
                var backGroundColor = attribute.BackGroundColor.ToAndroid();

                // Get text size
                var (textLayout, textSize) = GetTextInfo(text, fontSize, attribute);
                // The rectangle matches the padded size from GetTextInfo, which is already whole
                // pixels, so the int casts for the bitmap lose nothing.
                RectF rect = new RectF(0, 0, textSize.Width, textSize.Height);

                // Create textImage
                Bitmap textBitmap = Bitmap.CreateBitmap((int)rect.Width(), (int)rect.Height(), Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(textBitmap);

                // Paint backGround
                Paint backGroundPaint = new Paint
                {
                    Color = backGroundColor,
                };
                backGroundPaint.SetStyle(Paint.Style.Fill);
                // Save and Restore keep each drawing step's canvas state separate. The background
                // fills the whole bitmap before the text is drawn over it.
                canvas.Save();
                canvas.DrawRect(rect, backGroundPaint);
                canvas.Restore();

                // Paint Character
                canvas.Save();
                // Centring the layout in the padded rectangle places it one margin from each edge,
                // up to rounding: a 100×30 layout in a 108×38 image gives dx = 4 and dy = 4.
                float dx = (rect.Width() - textLayout.Width) / 2.0f;
                float dy = (rect.Height() - textLayout.Height) / 2.0f;
                canvas.Translate(dx, dy);
                textLayout.Draw(canvas);
                canvas.Restore();

                // return image size
                textImageSize.Width = rect.Width();
                textImageSize.Height = rect.Height();

                // Encoded only after all drawing, so the PNG holds both background and text.
                textImageStream = ImageUtils.CreatePNGStream(textBitmap);
            }
            catch (Exception ex)
            {
                DebugLog.Error(this, ex);
                textImageStream = null;
                textImageSize.Width = 0;
                textImageSize.Height = 0;
            }

            return textImageSize;
        }

        /// <summary>
        /// Convert fontFamily to Font-family-name.
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        private string GetFontFamilyName(FontKind kind)
        {
            // Kinds without a case fall back to the sans-serif family, and Fantasy maps to
            // UIInfo.Verdana.
            string fontFamilyName = UIInfo.SansSarif;

            switch (kind)
            {
                case FontKind.SansSerif:
                    fontFamilyName = UIInfo.SansSarif;
                    break;
                case FontKind.Monospace:
                    fontFamilyName = UIInfo.Monospace;
                    break;
                case FontKind.Cursive:
                    fontFamilyName = UIInfo.Cursive;
                    break;
                case FontKind.Fantasy:
                    fontFamilyName = UIInfo.Verdana;
                    break;
            }

            return fontFamilyName;
        }

        /// <summary>
        /// Convert font style.
        /// </summary>
        /// <returns>The font style.</returns>
        /// <param name="style">style</param>
        private TypefaceStyle GetFontStyle(FontStyle style)
        {
            // Styles without a case fall back to Normal.
            TypefaceStyle fontStyle = TypefaceStyle.Normal;

            switch (style)
            {
                case FontStyle.Normal:
                    fontStyle = TypefaceStyle.Normal;
                    break;
                case FontStyle.Bold:
                    fontStyle = TypefaceStyle.Bold;
                    break;
                case FontStyle.Italic:
                    fontStyle = TypefaceStyle.Italic;
                    break;
                case FontStyle.Bolditalic:
                    fontStyle = TypefaceStyle.BoldItalic;
                    break;
            }

            return fontStyle;
        }

        /// <summary>
        /// Convert FontAlign
        /// </summary>
        /// <returns>The font align.</returns>
        /// <param name="align">align</param>
        private global::Android.Text.Layout.Alignment GetFontAlign(FontAlign align)
        {
            global::Android.Text.Layout.Alignment fontAlign;

            // AlignNormal and AlignOpposite follow the text direction, so Left and Right are
            // literal only for left-to-right text. Unknown values fall back to AlignNormal.
            switch (align)
            {
                case FontAlign.Left:
                    fontAlign = global::Android.Text.Layout.Alignment.AlignNormal;
                    break;
                case FontAlign.Center:
                    fontAlign = global::Android.Text.Layout.Alignment.AlignCenter;
                    break;
                case FontAlign.Right:
                    fontAlign = global::Android.Text.Layout.Alignment.AlignOpposite;
                    break;
                default:
                    fontAlign = global::Android.Text.Layout.Alignment.AlignNormal;
                    break;
            }

            return fontAlign;
        }

        private StaticLayout GetStaticLayout(string text, float fontSize, TextAttribute attribute)
        {
            string textToDraw = text;
            string fontFamily = this.GetFontFamilyName(attribute.FontFamily);
            var fontStyle = this.GetFontStyle(attribute.Style);
            var textAlign = this.GetFontAlign(attribute.Align);
            var textColor = attribute.TextColor.ToAndroid();

            // Anti-aliasing smooths glyph edges, and the text size is taken in pixels straight
            // from fontSize.
            Paint paint = new Paint();
            paint.SetTypeface(Typeface.Create(fontFamily, fontStyle));
            paint.TextSize = fontSize;
            paint.Color = textColor;
            paint.AntiAlias = true;

            // Calculate the maximum number of lines of text
            int textWidthMax = 0;
            // Each '\n'-separated line is measured and rounded up, and the largest width is kept;
            // for example, lines of 40.2 and 57.6 px give 58.
            string[] textArr = text.Split('\n');
            foreach (var t in textArr)
            {
                int lineWidth = (int)Math.Ceiling(paint.MeasureText(t));
                if (textWidthMax < lineWidth)
                {
                    textWidthMax = lineWidth;
                }
            }

            // With the widest line as the layout width, every line fits on one row without extra
            // wrapping. Line spacing is 1× with no added space and no font padding.
            return new StaticLayout(
                textToDraw, new TextPaint(paint), textWidthMax, textAlign, 1, 0, false);
        }

        /// <summary>
        /// Margins are added before rounding up to whole pixels; for example, layout width 100 plus
        /// margins of 4 and 4 gives 108.
        /// </summary>
        private SizeF GetDrawSize(StaticLayout staticLayout, Thickness margin)
        {
            int width = (int)Math.Ceiling(staticLayout.Width + margin.Left + margin.Right);
            int height = (int)Math.Ceiling(staticLayout.Height + margin.Top + margin.Bottom);
            return new SizeF(width, height);
        }

        // Convert Layout information to image size.
        private (StaticLayout staticLayout, SizeF size) GetTextInfo(string text, float fontSize, TextAttribute attribute)
        {
            // GetTextSize and DrawText both go through this path, so they report the same size for
            // the same inputs.
            var staticLayout = GetStaticLayout(text, fontSize, attribute);
            Thickness margin = GetTextMargin(fontSize, attribute);
            var size = GetDrawSize(staticLayout, margin);
            return (staticLayout, size);
        }
    }
}
