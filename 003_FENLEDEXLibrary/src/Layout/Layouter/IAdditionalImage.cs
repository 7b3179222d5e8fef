/*
 * Extends the print image contract with a translated position, a size in millimetres, a settable
 * rotation and a decoded SkiaSharp bitmap, plus decoration drawing onto a Skia canvas.
 */
using System.Drawing;
using SkiaSharp;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout.Layouter
{
    public interface IAdditionalImage: IBaseImage
    {
        /// <summary>変換後の画像の座標</summary>
        PointF TranslatedPoint { get; }
        /// <summary>変換後の画像サイズ(mm)</summary>
        SizeF TranslatedSize { get; }
        /// <summary>画像の回転角度</summary>
        double Rotation { get; set; }
        /// <summary>コーデックから生成されたSKBitmapイメージ</summary>
        SKBitmap SkiaBitmap { get; }
        /// <summary>
        /// Print and saved-image rendering have separate decoration calls, and each call receives
        /// the page's affine matrix.
        /// </summary>
        void DrawPrintDecoration(SKCanvas canvas, AffineMatrix pageMatrix);
        void DrawSaveImageDecoration(SKCanvas canvas, AffineMatrix pageMatrix);
    }
}
