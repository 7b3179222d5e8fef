/*
 * TestPhoto implements IBaseImage as a solid-colour picture that is generated as a PNG whenever it
 * is loaded, so layout can load and render it and tests can compare pixels with Color. Static
 * helpers build numbered photos and starting PrintSettings, render a LayoutPage to a bitmap, and
 * compare colours with a tolerance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Library.PrintSettings;
using SkiaSharp;
using static FENLEDEX.Library.Constants.PrinterTypeConstans;

namespace FENLEDEX.Tests.Library
{
    /// <summary>
    /// A photo of one colour, made with SkiaSharp, and the helpers the layout tests share.
    /// </summary>
    internal sealed class TestPhoto : IBaseImage
    {
        /// <summary>
        /// Many cycles through these eight colours, so photo8 gets Palette[0] again and colours
        /// repeat past eight photos.
        /// </summary>
        private static readonly SKColor[] Palette =
        {
            new SKColor(220, 30, 30), new SKColor(30, 160, 60), new SKColor(40, 60, 200), new SKColor(230, 200, 20),
            new SKColor(190, 40, 170), new SKColor(20, 170, 190), new SKColor(240, 120, 20), new SKColor(100, 40, 150),
        };

        public TestPhoto(string id, SKColor color, int width = 160, int height = 120)
        {
            Id = id;
            Color = color;
            Width = width;
            Height = height;
        }

        public SKColor Color { get; }
        public string Id { get; }
        public string Path => Id;
        public int Width { get; }
        public int Height { get; }
        public ExifOrientation Orientation => ExifOrientation.Normal;
        public DateTime? DateTimeOriginal => null;

        public Stream LoadImage()
        {
            using (var bitmap = new SKBitmap(Width, Height))
            {
                bitmap.Erase(Color);
                // The PNG bytes are copied into a new MemoryStream before the bitmap is disposed,
                // and the caller owns that stream.
                return new MemoryStream(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            }
        }

        /// <summary>
        /// The target size and scale flag are ignored, so this overload returns the full
        /// Width×Height picture.
        /// </summary>
        public Stream LoadImage(Size targetSize, bool isReflectScreenScale = true) => LoadImage();

        public static List<IBaseImage> Many(int count) =>
            Enumerable.Range(0, count).Select(i => (IBaseImage)new TestPhoto("photo" + i, Palette[i % Palette.Length])).ToList();

        /// <summary>The settings the app starts a job with for this printer, layout and paper.</summary>
        public static PrintSettings Settings(PrinterType printer, LayoutType layout, PaperType paper) =>
            new PrintSettings(printer, layout.ToLayoutCategory(), new PaperSetting { Paper = paper, Layout = layout });

        public static SKBitmap Render(LayoutPage page)
        {
            using (var stream = new MemoryStream())
            {
                new LayoutRenderer().RenderPageImage(stream, page, CancellationToken.None);
                // Rewinding makes decoding start at the first byte written.
                stream.Position = 0;
                return SKBitmap.Decode(stream);
            }
        }

        /// <summary>
        /// Alpha is ignored here. For example, (220, 30, 30) against (235, 40, 20) differs by 15 +
        /// 10 + 10 = 35, which is near.
        /// </summary>
        public static bool Near(SKColor a, SKColor b) =>
            Math.Abs(a.Red - b.Red) + Math.Abs(a.Green - b.Green) + Math.Abs(a.Blue - b.Blue) < 40;
    }
}
