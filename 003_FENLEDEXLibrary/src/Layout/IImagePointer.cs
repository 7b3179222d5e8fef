/*
 * Describes raw pixel memory: its size, a base pointer, byte offsets for each color channel, the
 * byte step between pixels, and whether its color type is usable.
 */
using System;
using SkiaSharp;

namespace FENLEDEX.Library.Layout
{
    public interface IImagePointer
    {
        int Width { get; }
        int Height { get; }
        IntPtr Pointer { get; }
        int RedIndex { get; }
        int GreenIndex { get; }
        int BlueIndex { get; }
        int ByteIncrement { get; }
        // 画像によってはSKColor型(ARGB)でないことがあるので確認する
        bool IsColorTypeSupported { get; }
    }
}
