// Stand-in for Android.Graphics: bitmaps, their decoding and encoding, canvas drawing, paints, matrices,
// rectangles, colours and typefaces, handed on to SkiaSharp with Android's semantics (decoders ignore
// EXIF orientation, InSampleSize rounds down to a power of two, drawColor blends over, rotations snap
// near-zero sines and cosines to zero).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Each wrapper holds a SkiaSharp counterpart: a bitmap owns an SKBitmap that Recycle or
    /// Dispose frees, a canvas draws into a mutable bitmap's pixels, and paints, typefaces and
    /// matrices keep Skia forms that drawing hands to the canvas. Decoding copies an unseekable
    /// stream into memory, picks the sample size and fills the options. When the codec cannot
    /// decode at that size, it decodes the whole picture and then resizes it.
    /// </summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap native, bool hasAlpha, bool mutable)
        {
            Native = native;
            HasAlpha = hasAlpha;
            IsMutable = mutable;
        }

        internal SKBitmap Native { get; private set; }

        /// <summary>
        /// After Recycle this throws, as Native is null; Android's getWidth still returns the width
        /// and only logs a warning, and the same holds for Height.
        /// </summary>
        public int Width => Native.Width;

        public int Height => Native.Height;

        public bool HasAlpha { get; set; }

        public bool IsMutable { get; }

        public bool IsRecycled => Native == null;

        public Config GetConfig() => Config.Argb8888;

        public void Recycle()
        {
            Native?.Dispose();
            Native = null;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            // The config argument is ignored: every bitmap here is 32-bit premultiplied in the
            // platform's colour order, and GetConfig always reports ARGB_8888, while Android
            // honours other configs such as RGB_565.
            var native = new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
            native.Erase(SKColors.Transparent);
            return new Bitmap(native, true, true);
        }

        /// <summary>
        /// The subset (x, y, width, height) of source drawn through m: the result is as large as the
        /// subset's mapped bounds. An immutable source with the whole area and no transform is returned
        /// as it is.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
            {
                throw new ArgumentException("the subset must lie within the bitmap");
            }
            if (!source.IsMutable && x == 0 && y == 0 && width == source.Width && height == source.Height && (m == null || m.IsIdentity))
            {
                return source;
            }
            var srcR = new SKRect(x, y, x + width, y + height);
            var dstR = new SKRect(0, 0, width, height);
            Bitmap result;
            using (var paint = new SKPaint())
            {
                SKCanvas canvas;
                if (m == null || m.IsIdentity)
                {
                    result = CreateBitmap(width, height, Config.Argb8888);
                    result.HasAlpha = source.HasAlpha;
                    canvas = new SKCanvas(result.Native);
                }
                else
                {
                    var transformed = !m.RectStaysRect;
                    var deviceR = m.Native.MapRect(dstR);
                    var neww = (int)Math.Round(deviceR.Width, MidpointRounding.AwayFromZero);
                    var newh = (int)Math.Round(deviceR.Height, MidpointRounding.AwayFromZero);
                    result = CreateBitmap(Math.Max(1, neww), Math.Max(1, newh), Config.Argb8888);
                    result.HasAlpha = transformed || source.HasAlpha;
                    canvas = new SKCanvas(result.Native);
                    canvas.Translate(-deviceR.Left, -deviceR.Top);
                    var native = m.Native;
                    canvas.Concat(ref native);
                    paint.FilterQuality = filter ? SKFilterQuality.Low : SKFilterQuality.None;
                    paint.IsAntialias = transformed;
                }
                using (canvas)
                {
                    canvas.DrawBitmap(source.Native, srcR, dstR, paint);
                }
            }
            return result;
        }

        /// <summary>Encodes the pixels into the stream; quality (0-100) applies to JPEG and WEBP.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            if (quality < 0 || quality > 100)
            {
                throw new ArgumentException("quality must be 0..100");
            }
            using (var image = SKImage.FromBitmap(Native))
            using (var data = image.Encode(format.Native, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                stream.Flush();
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Recycle();
            }
            base.Dispose(disposing);
        }

        public sealed class Config : Java.Lang.Object
        {
            private Config(string name) => Name = name;

            internal string Name { get; }

            public static Config Argb8888 { get; } = new Config("ARGB_8888");

            public override string ToString() => Name;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat(SKEncodedImageFormat native) => Native = native;

            internal SKEncodedImageFormat Native { get; }

            /// <summary>
            /// Only JPEG and PNG exist here; Android also offers WEBP formats.
            /// </summary>
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public static class BitmapFactory
    {
        public sealed class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }

            public int InSampleSize { get; set; }

            public int OutWidth { get; set; }

            public int OutHeight { get; set; }

            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (pathName == null || !File.Exists(pathName))
            {
                return Fail(opts);
            }
            try
            {
                using (var stream = File.OpenRead(pathName))
                {
                    return Decode(stream, opts);
                }
            }
            catch (IOException)
            {
                return Fail(opts);
            }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd, Rect outPadding, Options opts)
        {
            return DecodeFile(fd?.FilePath, opts);
        }

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            return stream == null ? Fail(opts) : Decode(stream, opts);
        }

        /// <summary>Decodes a drawable of the app's resources; null when it has no picture.</summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            var path = ResourceTable.FindFile(id);
            // No density scaling happens here: Android scales a drawable from a density-specific
            // folder to the screen's density, while this returns the picture at its stored size.
            return path == null ? null : DecodeFile(path, null);
        }

        private static Bitmap Fail(Options opts)
        {
            if (opts != null)
            {
                opts.OutWidth = -1;
                opts.OutHeight = -1;
                opts.OutMimeType = null;
            }
            return null;
        }

        private static Bitmap Decode(Stream stream, Options opts)
        {
            // SKCodec needs a seekable stream to read the header and then the pixels.
            Stream seekable = stream;
            if (!stream.CanSeek)
            {
                seekable = new MemoryStream();
                stream.CopyTo(seekable);
                seekable.Position = 0;
            }
            using (var managed = new SKManagedStream(seekable, seekable != stream))
            using (var codec = SKCodec.Create(managed))
            {
                if (codec == null)
                {
                    return Fail(opts);
                }
                var sample = 1;
                while (opts != null && sample * 2 <= opts.InSampleSize)
                {
                    sample *= 2;
                }
                var info = codec.Info;
                SKSizeI size;
                if (sample == 1)
                {
                    size = new SKSizeI(info.Width, info.Height);
                }
                else if (codec.EncodedFormat == SKEncodedImageFormat.Jpeg)
                {
                    size = codec.GetScaledDimensions(1f / sample);
                }
                else
                {
                    size = new SKSizeI(Math.Max(1, info.Width / sample), Math.Max(1, info.Height / sample));
                }
                if (opts != null)
                {
                    opts.OutWidth = size.Width;
                    opts.OutHeight = size.Height;
                    opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }
                }
                var hasAlpha = info.AlphaType != SKAlphaType.Opaque;
                var decodeInfo = new SKImageInfo(size.Width, size.Height, SKImageInfo.PlatformColorType, hasAlpha ? SKAlphaType.Premul : SKAlphaType.Opaque);
                var bitmap = new SKBitmap(decodeInfo);
                var result = codec.GetPixels(decodeInfo, bitmap.GetPixels());
                if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                {
                    // The codec cannot scale this format: decode whole, then scale down.
                    bitmap.Dispose();
                    var full = new SKBitmap(new SKImageInfo(info.Width, info.Height, SKImageInfo.PlatformColorType, decodeInfo.AlphaType));
                    result = codec.GetPixels(full.Info, full.GetPixels());
                    if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
                    {
                        full.Dispose();
                        return Fail(opts);
                    }
                    if (size.Width == info.Width && size.Height == info.Height)
                    {
                        bitmap = full;
                    }
                    else
                    {
                        bitmap = full.Resize(decodeInfo, SKFilterQuality.Medium);
                        full.Dispose();
                    }
                }
                return new Bitmap(bitmap, hasAlpha, false);
            }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        private Bitmap _bitmap;

        public Canvas(Bitmap bitmap)
        {
            if (!bitmap.IsMutable)
            {
                throw new InvalidOperationException("Immutable bitmap passed to Canvas constructor");
            }
            _bitmap = bitmap;
            Native = new SKCanvas(bitmap.Native);
        }

        internal SKCanvas Native { get; private set; }

        /// <summary>Returns the count to pass to RestoreToCount.</summary>
        public int Save() => Native.Save();

        public void Restore() => Native.Restore();

        public void RestoreToCount(int saveCount) => Native.RestoreToCount(saveCount);

        public bool ClipRect(RectF rect)
        {
            Native.ClipRect(rect.ToSK());
            return !Native.LocalClipBounds.IsEmpty;
        }

        public void Translate(float dx, float dy) => Native.Translate(dx, dy);

        public void DrawColor(Color color) => Native.DrawColor(color.ToSK(), SKBlendMode.SrcOver);

        public void DrawRect(RectF rect, Paint paint) => Native.DrawRect(rect.ToSK(), paint.Native);

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            using (var p = Paint.ForBitmap(paint))
            {
                Native.DrawBitmap(bitmap.Native, left, top, p);
            }
        }

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            using (var p = Paint.ForBitmap(paint))
            {
                var count = Native.Save();
                var m = matrix.Native;
                Native.Concat(ref m);
                Native.DrawBitmap(bitmap.Native, 0, 0, p);
                Native.RestoreToCount(count);
            }
        }

        internal void DrawText(string text, float x, float y, Paint paint) => Native.DrawText(text, x, y, paint.Native);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Native?.Dispose();
                Native = null;
                _bitmap = null;
            }
            base.Dispose(disposing);
        }
    }

    public class Paint : Java.Lang.Object
    {
        private Typeface _typeface;

        public Paint()
        {
            Native = new SKPaint
            {
                Color = SKColors.Black,
                Style = SKPaintStyle.Fill,
                TextSize = 12,
                IsAntialias = false,
                FilterQuality = SKFilterQuality.None,
                Typeface = Typeface.Default.Native,
            };
            _typeface = Typeface.Default;
        }

        public Paint(Paint paint)
        {
            Native = paint.Native.Clone();
            _typeface = paint._typeface;
        }

        internal SKPaint Native { get; }

        internal static SKPaint ForBitmap(Paint paint)
        {
            // A null paint draws without filtering, as Android does.
            return paint != null ? paint.Native.Clone() : new SKPaint { FilterQuality = SKFilterQuality.None };
        }

        public bool AntiAlias
        {
            get => Native.IsAntialias;
            set => Native.IsAntialias = value;
        }

        public bool FilterBitmap
        {
            get => Native.FilterQuality != SKFilterQuality.None;
            set => Native.FilterQuality = value ? SKFilterQuality.Low : SKFilterQuality.None;
        }

        public Color Color
        {
            get => Color.FromSK(Native.Color);
            set => Native.Color = value.ToSK();
        }

        public float TextSize
        {
            get => Native.TextSize;
            set => Native.TextSize = value;
        }

        public Typeface Typeface => _typeface;

        public void SetARGB(int a, int r, int g, int b) => Native.Color = new SKColor((byte)r, (byte)g, (byte)b, (byte)a);

        public void SetStyle(Style style) => Native.Style = style.Native;

        public Typeface SetTypeface(Typeface typeface)
        {
            _typeface = typeface ?? Typeface.Default;
            Native.Typeface = _typeface.Native;
            Native.FakeBoldText = _typeface.FakeBold;
            Native.TextSkewX = _typeface.FakeItalic ? -0.25f : 0;
            return typeface;
        }

        public float MeasureText(string text) => string.IsNullOrEmpty(text) ? 0 : Native.MeasureText(text);

        /// <summary>The smallest rectangle, in whole pixels, around the ink of text[start..end), relative
        /// to the origin at the baseline.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var r = new SKRect();
            Native.MeasureText(text.Substring(start, end - start), ref r);
            bounds.Set((int)Math.Floor(r.Left), (int)Math.Floor(r.Top), (int)Math.Ceiling(r.Right), (int)Math.Ceiling(r.Bottom));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Native.Dispose();
            }
            base.Dispose(disposing);
        }

        public sealed class Style : Java.Lang.Object
        {
            private Style(SKPaintStyle native) => Native = native;

            internal SKPaintStyle Native { get; }

            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);

            public static Style Stroke { get; } = new Style(SKPaintStyle.Stroke);

            public static Style FillAndStroke { get; } = new Style(SKPaintStyle.StrokeAndFill);
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public sealed class Typeface : Java.Lang.Object
    {
        private Typeface(SKTypeface native, TypefaceStyle style, string family)
        {
            Native = native;
            Style = style;
            Family = family;
        }

        internal SKTypeface Native { get; }

        internal string Family { get; }

        // A family that has no bold (or italic) face is drawn emboldened (or slanted), as Android does.
        internal bool FakeBold => IsBold && Native.FontWeight < (int)SKFontStyleWeight.SemiBold;

        internal bool FakeItalic => IsItalic && Native.FontSlant == SKFontStyleSlant.Upright;

        public TypefaceStyle Style { get; }

        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;

        public bool IsItalic => (Style & TypefaceStyle.Italic) != 0;

        public static Typeface Default { get; } = Create("sans-serif", TypefaceStyle.Normal);

        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            var bold = (style & TypefaceStyle.Bold) != 0;
            var italic = (style & TypefaceStyle.Italic) != 0;
            var native = SKTypeface.FromFamilyName(familyName ?? "sans-serif",
                bold ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal,
                SKFontStyleWidth.Normal,
                italic ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright) ?? SKTypeface.Default;
            return new Typeface(native, style, familyName);
        }

        public static Typeface Create(Typeface family, TypefaceStyle style) => Create((family ?? Default).Family, style);
    }

    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a) => _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);

        public Color(byte r, byte g, byte b, byte a) : this((int)r, g, b, a)
        {
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public int ToArgb() => _argb;

        public static implicit operator int(Color color) => color._argb;

        public static Color Black => new Color(unchecked((int)0xff000000));

        public static Color White => new Color(unchecked((int)0xffffffff));

        public static Color Transparent => new Color(0);

        /// <summary>#RRGGBB or #AARRGGBB; anything else throws (Android's colour names are not used here).</summary>
        public static Color ParseColor(string colorString)
        {
            if (!string.IsNullOrEmpty(colorString) && colorString[0] == '#')
            {
                var hex = colorString.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && long.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v))
                {
                    return new Color(unchecked((int)(hex.Length == 6 ? v | 0xff000000 : v)));
                }
            }
            throw new ArgumentException("Unknown color");
        }

        internal SKColor ToSK() => new SKColor((uint)_argb);

        internal static Color FromSK(SKColor c) => new Color(c.Red, c.Green, c.Blue, c.Alpha);

        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom) => Set(left, top, right, bottom);

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>"left top right bottom", as Rect.flattenToString writes it.</summary>
        public string FlattenToString() => Left + " " + Top + " " + Right + " " + Bottom;

        public override string ToString() => "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")";
    }

    public sealed class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom) => Set(left, top, right, bottom);

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);

        public override string ToString() => "RectF(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
    }

    public class Matrix : Java.Lang.Object
    {
        public Matrix()
        {
            Native = SKMatrix.Identity;
        }

        public Matrix(Matrix src)
        {
            Native = src?.Native ?? SKMatrix.Identity;
        }

        internal SKMatrix Native { get; private set; }

        public bool IsIdentity => Native.IsIdentity;

        /// <summary>True when rectangles map to rectangles: scale and translate, or a quarter turn.</summary>
        public bool RectStaysRect
        {
            get
            {
                var m = Native;
                if (m.Persp0 != 0 || m.Persp1 != 0 || m.Persp2 != 1)
                {
                    return false;
                }
                if (m.SkewX == 0 && m.SkewY == 0)
                {
                    return m.ScaleX != 0 && m.ScaleY != 0;
                }
                return m.ScaleX == 0 && m.ScaleY == 0 && m.SkewX != 0 && m.SkewY != 0;
            }
        }

        /// <summary>Nine values: scaleX, skewX, transX, skewY, scaleY, transY, persp0, persp1, persp2.</summary>
        public void SetValues(float[] values)
        {
            if (values == null || values.Length < 9)
            {
                throw new IndexOutOfRangeException();
            }
            Native = new SKMatrix(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7], values[8]);
        }

        public bool PreScale(float sx, float sy)
        {
            Native = Native.PreConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }

        public bool PostScale(float sx, float sy)
        {
            Native = Native.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }

        public bool PostRotate(float degrees)
        {
            Native = Native.PostConcat(Rotation(degrees));
            return true;
        }

        public bool PostConcat(Matrix other)
        {
            Native = Native.PostConcat(other.Native);
            return true;
        }

        /// <summary>dst = bounds of src mapped through the matrix; true when that is exact.</summary>
        public bool MapRect(RectF dst, RectF src)
        {
            var r = Native.MapRect(src.ToSK());
            dst.Set(r.Left, r.Top, r.Right, r.Bottom);
            return RectStaysRect;
        }

        /// <summary>Maps (x, y) pairs in place, ignoring translation.</summary>
        public void MapVectors(float[] vecs)
        {
            for (var i = 0; i + 1 < vecs.Length; i += 2)
            {
                var v = Native.MapVector(vecs[i], vecs[i + 1]);
                vecs[i] = v.X;
                vecs[i + 1] = v.Y;
            }
        }

        private static SKMatrix Rotation(float degrees)
        {
            var rad = degrees * Math.PI / 180.0;
            var sin = Snap((float)Math.Sin(rad));
            var cos = Snap((float)Math.Cos(rad));
            return new SKMatrix(cos, -sin, 0, sin, cos, 0, 0, 0, 1);
        }

        private static float Snap(float v) => Math.Abs(v) <= 1f / 4096 ? 0 : v;

        public override string ToString() => Native.ToString();
    }
}
