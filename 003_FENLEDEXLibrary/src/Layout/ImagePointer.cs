/*
 * Wraps a SkiaSharp bitmap to expose its size, raw pixel address and the byte offsets of red,
 * green and blue within each pixel. The offsets are chosen once in the constructor from the
 * bitmap's color type. Callers should check IsColorTypeSupported before reading them.
 */
using System;
using SkiaSharp;

namespace FENLEDEX.Library.Layout
{
    public class ImagePointer : IImagePointer
    {
        private SKBitmap _bitmap;
        public int Width
        {
            get
            {
                return _bitmap.Width;
            }
        }

        public int Height
        {
            get
            {
                return _bitmap.Height;
            }
        }

        public IntPtr Pointer
        {
            get
            {
                return _bitmap.GetPixels();
            }
        }

        public int RedIndex { get; private set; }
        public int GreenIndex { get; private set; }
        public int BlueIndex { get; private set; }
        public int ByteIncrement { get; private set; }

        public bool IsColorTypeSupported { get; private set; }

        public ImagePointer(SKBitmap bitmap)
        {
            _bitmap = bitmap;
            SetRGBIndexes(bitmap.ColorType);
        }


        /// <summary>
        /// Only the two 4-byte-per-pixel layouts are recognised. For Bgra8888 blue is byte 0 and
        /// red is byte 2, for Rgba8888 the reverse, and green is byte 1 in both.
        /// </summary>
        private void SetRGBIndexes(SKColorType type)
        {
            switch (type)
            {
                case SKColorType.Bgra8888:
                    BlueIndex = 0; GreenIndex = 1; RedIndex = 2; ByteIncrement = 4;
                    IsColorTypeSupported = true;
                    break;
                case SKColorType.Rgba8888:
                    RedIndex = 0; GreenIndex = 1; BlueIndex = 2; ByteIncrement = 4;
                    IsColorTypeSupported = true;
                    break;
                // Other color types leave the three indexes and ByteIncrement at their default of
                // zero.
                default:
                    IsColorTypeSupported = false;
                    break;
            }
        }
    }
}
