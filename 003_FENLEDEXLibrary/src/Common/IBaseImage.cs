/*
 * Declares an orientation enum numbered like the EXIF orientation tag, and the contract for an
 * image to be printed: id, path, pixel size, orientation, optional capture time, and two ways to
 * open it as a stream.
 */
using System;
using System.Drawing;
using System.IO;

namespace FENLEDEX.Library.Common
{
    public enum ExifOrientation
    {
        /// <summary>
        /// Implicit values run from 0 to 8, so Normal through Rotate270 are 1 to 8, matching EXIF
        /// tag values, and Undefined is 0.
        /// </summary>
        Undefined,
        Normal,
        FlipHorizontal,
        Rotate180,
        FlipVertical,
        Transpose,
        Rotate90,
        Transverse,
        Rotate270,

        /// <summary>
        /// These aliases share the values of Undefined and Normal, so they compare equal to them.
        /// </summary>
        UnDetermined = Undefined,
        None = Undefined,
        Normal0 = Normal,
        NORMAL = Normal,
        TopLeft = Normal,
    }

    /// <summary>
    /// 印刷画像情報を保持する
    /// </summary>
    public interface IBaseImage
    {
        /// <summary>画像ID</summary>
        string Id { get; }
        /// <summary>画像パス</summary>
        string Path { get; }
        /// <summary>画像幅</summary>
        int Width { get; }
        /// <summary>画像高さ</summary>
        int Height { get; }
        /// <summary>画像回転方向</summary>
        ExifOrientation Orientation { get; }
        /// <summary>撮影日時</summary>
        DateTime? DateTimeOriginal { get; }

        /// <summary>
        /// 画像読み込み
        /// </summary>
        Stream LoadImage();

        /// <summary>
        /// 画像読み込み
        /// </summary>
        /// <param name="targetSize">codecの目標ピクセルレベル</param>
        Stream LoadImage(Size targetSize, bool isReflectScreenScale = true);
    }
}
