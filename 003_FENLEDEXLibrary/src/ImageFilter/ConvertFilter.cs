/*
 * ConvertColor builds three 256-entry tone tables for the current ImageFilter with CreateCurves.
 * It then walks the pixel and mask buffers together, four bytes a pixel. Each pixel whose mask red
 * byte is not 0 gets its new colour from luma grey, a sepia matrix, saturation then the tables, or
 * the tables alone. That colour is then mixed with the old one by the mask byte, and the fourth
 * byte is never written. A filter that neither switch names gets identity tables, so its pixels
 * stay unchanged.
 */
using System;

namespace FENLEDEX.Library.ImageFilter
{
    /// <summary>
    /// Applies one ImageFilter to RGBA pixels (4 bytes a pixel, red first). A mask of the same
    /// layout says where: pixels whose mask is black stay as they are, white ones get the full
    /// filter and grey ones a blend.
    /// </summary>
    public class ConvertFilter
    {
        private const int BytesPerPixel = 4;

        public ImageFilter ImageFilter { get; set; }

        /// <summary>
        /// Filters pixelCount pixels at pixels in place, weighted by the red channel of mask.
        /// </summary>
        public unsafe void ConvertColor(int pixelCount, IntPtr pixels, IntPtr mask)
        {
            // Does nothing when there is no filter or a buffer is null; a pixelCount of zero or
            // less runs no iterations.
            if (ImageFilter == ImageFilter.None || pixels == IntPtr.Zero || mask == IntPtr.Zero) return;

            var red = new byte[256];
            var green = new byte[256];
            var blue = new byte[256];
            // The tables are rebuilt on every call, so they always follow the ImageFilter set when
            // the call is made.
            CreateCurves(ImageFilter, red, green, blue);

            byte* p = (byte*)pixels.ToPointer();
            byte* m = (byte*)mask.ToPointer();
            // Both buffers must hold at least pixelCount pixels, since both pointers advance four
            // bytes a step with no bounds check.
            for (int i = 0; i < pixelCount; i++, p += BytesPerPixel, m += BytesPerPixel)
            {
                // Only the mask's red byte is read; a value of 0 leaves the pixel as it is and
                // skips the filter work.
                int weight = m[0];
                if (weight == 0) continue;

                int r = p[0];
                int g = p[1];
                int b = p[2];
                int nr, ng, nb;
                switch (ImageFilter)
                {
                    case ImageFilter.BlackWhite:
                        // For r = g = b = 100, Luma gives (25600 + 128) >> 8 = 100, so greys keep
                        // their value.
                        nr = ng = nb = Luma(r, g, b);
                        break;
                    case ImageFilter.Sepia:
                        // Division truncates and the sums can pass 255: white gives 344, 306 and
                        // 238, clamped to (255, 255, 238).
                        nr = Clamp((r * 393 + g * 769 + b * 189) / 1000);
                        ng = Clamp((r * 349 + g * 686 + b * 168) / 1000);
                        nb = Clamp((r * 272 + g * 534 + b * 131) / 1000);
                        break;
                    case ImageFilter.POPArt:
                        // Strong saturation, then the curves posterize.
                        Saturate(ref r, ref g, ref b, 1.8);
                        // Saturate clamps to 0..255, so these indexes stay inside the tables.
                        nr = red[r]; ng = green[g]; nb = blue[b];
                        break;
                    case ImageFilter.Hefe:
                        Saturate(ref r, ref g, ref b, 1.3);
                        nr = red[r]; ng = green[g]; nb = blue[b];
                        break;
                    case ImageFilter.Earlybird:
                        Saturate(ref r, ref g, ref b, 0.8);
                        nr = red[r]; ng = green[g]; nb = blue[b];
                        break;
                    default:
                        nr = red[r]; ng = green[g]; nb = blue[b];
                        break;
                }

                if (weight == 255)
                {
                    p[0] = (byte)nr;
                    p[1] = (byte)ng;
                    p[2] = (byte)nb;
                }
                else
                {
                    // This is a rounded blend: nr = 200, r = 100 and weight 128 give (25600 +
                    // 12700 + 127) / 255 = 150.
                    p[0] = (byte)((nr * weight + r * (255 - weight) + 127) / 255);
                    p[1] = (byte)((ng * weight + g * (255 - weight) + 127) / 255);
                    p[2] = (byte)((nb * weight + b * (255 - weight) + 127) / 255);
                }
            }
        }

        /// <summary>
        /// Tone curves of each filter, one table a channel.
        /// </summary>
        private static void CreateCurves(ImageFilter filter, byte[] red, byte[] green, byte[] blue)
        {
            // Entry i maps x = i / 255 through the filter's curves; a filter with no case keeps r
            // = g = b = x, which is an identity table.
            for (int i = 0; i < 256; i++)
            {
                double x = i / 255.0;
                double r = x, g = x, b = x;
                switch (filter)
                {
                    case ImageFilter.Crossprocess:
                        // Contrasty red and green, flat blue lifted in the shadows.
                        r = SCurve(x, 0.6);
                        g = SCurve(x, 0.4);
                        b = 0.15 + x * 0.7;
                        break;
                    case ImageFilter.Earlybird:
                        // Faded, warm.
                        r = 0.12 + SCurve(x, 0.2) * 0.88;
                        g = 0.08 + x * 0.84;
                        b = 0.05 + x * 0.7;
                        break;
                    case ImageFilter.Hefe:
                        // Strong contrast, slightly warm.
                        r = SCurve(x, 0.7);
                        g = SCurve(x, 0.6) * 0.97;
                        b = SCurve(x, 0.6) * 0.88;
                        break;
                    case ImageFilter.POPArt:
                        // Four levels a channel.
                        r = g = b = Math.Round(SCurve(x, 0.5) * 3) / 3;
                        break;
                    case ImageFilter.ToyCamera_Cold:
                        r = SCurve(x, 0.5) * 0.9;
                        g = SCurve(x, 0.5);
                        b = 0.1 + SCurve(x, 0.4) * 0.9;
                        break;
                    case ImageFilter.ToyCamera_Warm:
                        r = 0.08 + SCurve(x, 0.5) * 0.92;
                        g = 0.04 + SCurve(x, 0.5) * 0.92;
                        b = SCurve(x, 0.5) * 0.8;
                        break;
                    case ImageFilter.Xpro2:
                        // Yellow-green highlights over blue shadows.
                        r = SCurve(x, 0.5);
                        g = SCurve(x, 0.6);
                        b = 0.12 + x * 0.68;
                        break;
                }
                // Clamping is needed because curves can leave 0..1: SCurve at strength 0.7 gives
                // about -0.006 for x = 0.1.
                red[i] = (byte)Clamp((int)Math.Round(r * 255));
                green[i] = (byte)Clamp((int)Math.Round(g * 255));
                blue[i] = (byte)Clamp((int)Math.Round(b * 255));
            }
        }

        /// <summary>
        /// Contrast curve through (0,0), (0.5,0.5) and (1,1); strength 0 is the identity.
        /// </summary>
        private static double SCurve(double x, double strength)
        {
            // s is a half cosine; the result moves x toward s, reaching it at strength 0.5 and
            // overshooting above that.
            double s = 0.5 - 0.5 * Math.Cos(Math.PI * x);
            return x + (s - x) * strength * 2;
        }

        /// <summary>
        /// Each channel moves away from the pixel's luma by factor, or toward it when factor is
        /// below 1: (200, 100, 50) has luma 124 and at 1.8 becomes (255, 81, 0).
        /// </summary>
        private static void Saturate(ref int r, ref int g, ref int b, double factor)
        {
            int y = Luma(r, g, b);
            r = Clamp((int)Math.Round(y + (r - y) * factor));
            g = Clamp((int)Math.Round(y + (g - y) * factor));
            b = Clamp((int)Math.Round(y + (b - y) * factor));
        }

        /// <summary>
        /// The weights sum to 256 and the added 128 rounds, so 255 stays 255 and the result stays
        /// within 0..255.
        /// </summary>
        private static int Luma(int r, int g, int b)
        {
            return (77 * r + 150 * g + 29 * b + 128) >> 8;
        }

        private static int Clamp(int value)
        {
            return value < 0 ? 0 : (value > 255 ? 255 : value);
        }
    }
}
