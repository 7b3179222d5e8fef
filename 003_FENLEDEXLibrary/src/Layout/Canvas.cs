/*
 * Keeps an off-screen SkiaSharp bitmap that layout code fills with solid colour, rectangles,
 * colour-adjusted images and decoration images, then encodes to a caller-supplied stream as JPEG.
 * Each drawing method opens a short-lived SKCanvas over the same _bitmap, so everything drawn
 * builds up in that one bitmap across calls. Per-item CanvasState values supply an optional clip
 * rectangle and an absolute affine matrix, and Save/Restore around each item keeps one item's clip
 * and transform from affecting the next. Public methods throw once disposed, and drawing loops
 * check the optional cancellation token before each item. Dispose calls Save before freeing the
 * bitmap, so the stream receives the image at most once, on whichever of Save or Dispose comes
 * first.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.ColorAdjust;
using FENLEDEX.Library.Layout.Layouter;

namespace FENLEDEX.Library.Layout
{
    /// <summary>
    /// キャンバス
    /// </summary>
    internal class Canvas : IDisposable
    {
        /// <summary>カラー種類</summary>
        public enum ColorType
        {
            /// <summary>
            /// None is not mapped to its own pixel format; the constructor treats it like
            /// FullColor.
            /// </summary>
            None = 0,
            FullColor,
            Grayscale,
        }

        /// <summary>この画像サイズ未満の場合は画像を拡大する</summary>
        private const int DrawImageMinRectSize = 90;

        /// <summary>Dispose処理が呼ばれていたらtrue</summary>
        protected bool _disposed                      = false;

        // 書き込み先
        protected Stream                 _stream      = null;

        /// <summary>SKBitmap</summary>
        protected SKBitmap               _bitmap      = null;

        /// <summary>CancellationToken</summary>
        protected CancellationToken?     _cancelToken = null;


        /// <summary>
        /// Width and height are truncated to whole pixels, so 100.9 by 50.2 gives a 100 by 50
        /// bitmap; Grayscale gives one byte per pixel (Gray8), every other value gives Rgba8888,
        /// and the bitmap is marked opaque in both cases.
        /// </summary>
        public Canvas(Stream stream, SizeF size, CancellationToken? cancelToken = null, ColorType colorType = ColorType.FullColor)
        {
            _stream      = stream;
            var skColorType = colorType == ColorType.Grayscale ? SKColorType.Gray8 : SKColorType.Rgba8888;
            _bitmap      = new SKBitmap((int)size.Width, (int)size.Height, skColorType, SKAlphaType.Opaque);
            _cancelToken = cancelToken;
        }

        /// <summary>「Canvas」で使用しているサイズ(幅)</summary>
        public int Width
        {
            get
            {
                // Falls back to 0 once Dispose has set _bitmap to null.
                return _bitmap?.Width ?? 0;
            }
        }

        /// <summary>「Canvas」で使用しているサイズ(高さ)</summary>
        public int Height
        {
            get
            {
                return _bitmap?.Height ?? 0;
            }
        }

        /// <summary>
        /// 指定した色で「Canvas」をクリアする。
        /// </summary>
        /// <param name="color">クリア色</param>
        public void Clear(System.Drawing.Color color)
        {
            ThrowIfDisposed();

            // The SKCanvas only wraps _bitmap, so disposing it here keeps the cleared pixels in
            // the bitmap.
            using (SKCanvas skCanvas = new SKCanvas(_bitmap))
            {
                skCanvas.Clear(new SKColor(color.R, color.G, color.B, color.A));
            }
        }

        /// <summary>
        /// 四角形を指定した色で塗りつぶす
        /// </summary>
        /// <param name="rectangles">領域</param>
        /// <param name="color">描画色</param>
        public void FillRect(IEnumerable<System.Drawing.RectangleF> rectangles, System.Drawing.Color color)
        {
            ThrowIfDisposed();

            using (SKCanvas skCanvas = new SKCanvas(_bitmap))
            {
                using (var skPaint = new SKPaint { Color = new SKColor(color.R, color.G, color.B, color.A) })
                {
                    foreach (var rect in rectangles)
                    {
                        ThrowIfCancel();

                        // Rectangles are drawn in canvas pixels with no transform applied.
                        skCanvas.DrawRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom), skPaint);
                    }
                }
            }
        }

        /// <summary>
        /// 四角形を指定した色で塗りつぶす
        /// </summary>
        /// <param name="states">描画状態の一覧</param>
        /// <param name="size">塗りつぶす領域サイズ</param>
        /// <param name="color">描画色</param>
        public void FillRect(IEnumerable<CanvasState> states, System.Drawing.SizeF size, System.Drawing.Color color)
        {
            ThrowIfDisposed();

            using (SKCanvas skCanvas = new SKCanvas(_bitmap))
            {
                using (var skPaint = new SKPaint { Color = new SKColor(color.R, color.G, color.B, color.A) })
                {
                    foreach (var state in states)
                    {
                        ThrowIfCancel();

                        skCanvas.Save();
                        try
                        {
                            // 描画領域を設定
                            if (state.ClipRect.IsEmpty == false)
                            {
                                // Intersect narrows the clip set up inside this Save, and the
                                // false argument turns off anti-aliasing on the clip edge.
                                skCanvas.ClipRect(new SKRect(state.ClipRect.Left, state.ClipRect.Top,
                                                             state.ClipRect.Right, state.ClipRect.Bottom),
                                                             SKClipOperation.Intersect, false);
                            }

                            // 移動→回転→移動→拡大縮小
                            skCanvas.SetMatrix(ToSKMatrix(state.Matrix));
                            // SetMatrix replaces the canvas transform rather than combining with
                            // it, so each state's matrix must map the rectangle's origin straight
                            // into canvas pixels.
                            skCanvas.DrawRect(new SKRect(0, 0, size.Width, size.Height), skPaint);
                        }
                        finally
                        {
                            // Restore runs even when drawing throws, so the clip and matrix never
                            // carry over to the next state.
                            skCanvas.Restore();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 画像を描画する
        /// </summary>
        /// <param name="states">描画状態の一覧</param>
        /// <param name="baseImage">描画する画像</param>
        /// <param name="isReflectScreenScale">画面の拡大率を画像に乗算する場合は true、しない場合は false</param>
        /// <param name="colorSettings">画像に適用する色補正の設定</param>
        public void DrawImage(IEnumerable<CanvasState> states, IBaseImage baseImage, bool isReflectScreenScale, ColorAdjustSettings colorSettings)
        {
            ThrowIfDisposed();

            using (SKCanvas skCanvas = new SKCanvas(_bitmap))
            {
                // The first pass finds the largest on-canvas size over all states, so the image is
                // loaded once at a size big enough for every placement.
                int maxVerticalWidth   = 0;
                int maxVerticalHeight  = 0;
                bool isSourcePortrait = baseImage.Width < baseImage.Height;
                foreach (var state in states)
                {
                    var drawRect = state.Matrix.MapRect(new RectangleF(0, 0, baseImage.Width, baseImage.Height));
                    int displayWidth = (int)Math.Ceiling(drawRect.Size.Width);
                    int displayHeight = (int)Math.Ceiling(drawRect.Size.Height);

                    var isDrawnPortrait = displayWidth < displayHeight;
                    // When rotation flips the orientation (e.g. a 1000x2000 portrait source shown
                    // at 300x150), width and height are swapped back to 150x300 so they compare
                    // against the source's own axes.
                    if (isSourcePortrait != isDrawnPortrait)
                    {
                        int swapTmp = displayWidth;
                        displayWidth  = displayHeight;
                        displayHeight = swapTmp;
                    }
                    if (Math.Min(displayWidth, displayHeight) < DrawImageMinRectSize)
                    {
                        // If the displayed short side is under 90 pixels, one running maximum is
                        // raised to 90 and the other to 90 times the displayed aspect ratio; which
                        // side gets 90 depends on whether the running width is below the running
                        // height.
                        if (maxVerticalWidth < maxVerticalHeight)
                        {
                            var scale = (double)displayHeight / displayWidth;
                            maxVerticalWidth  = Math.Max(maxVerticalWidth, DrawImageMinRectSize);
                            maxVerticalHeight = Math.Max(maxVerticalHeight, (int)(DrawImageMinRectSize * scale));
                        }
                        else
                        {
                            var scale = (double)displayWidth / displayHeight;
                            maxVerticalWidth  = Math.Max(maxVerticalWidth, (int)(DrawImageMinRectSize * scale));
                            maxVerticalHeight = Math.Max(maxVerticalHeight, DrawImageMinRectSize);
                        }
                    }
                    maxVerticalWidth  = Math.Max(maxVerticalWidth, displayWidth);
                    maxVerticalHeight = Math.Max(maxVerticalHeight, displayHeight);
                }

                var loadSize = System.Drawing.Size.Empty;
                // A reduced size is asked for only when both maxima are positive and both are
                // strictly smaller than the source; otherwise Size.Empty is passed.
                if (0 < maxVerticalWidth && 0 < maxVerticalHeight &&
                    maxVerticalWidth  < baseImage.Width && maxVerticalHeight < baseImage.Height )
                {
                    loadSize.Width  = maxVerticalWidth;
                    loadSize.Height = maxVerticalHeight;
                }

                using (var srcStream = baseImage.LoadImage(loadSize, isReflectScreenScale))
                {
                    if (srcStream != null)
                    {
                        // The whole returned stream is copied into an SKData buffer before
                        // decoding.
                        using (SKData data = SKData.Create(srcStream))
                        {
                            // 解像度(96dpi)を使用して描画する場合は、バッファサイズを短辺解像度に合わせてRGBにする
                            using (SKBitmap bitmap = DecodeBitmap(data, baseImage.Width, baseImage.Height, loadSize.IsEmpty))
                            {
                                // Colour adjustment changes the decoded bitmap's pixels in place
                                // once, before it is drawn for every state.
                                ImagePointer imagePointer = new ImagePointer(bitmap);
                                CancellationToken cancelToken = new CancellationTokenSource().Token;
                                ColorAdjuster.ColorAdjust(imagePointer, colorSettings, cancelToken);

                                foreach (var state in states)
                                {
                                    ThrowIfCancel();

                                    skCanvas.Save();
                                    try
                                    {
                                        // 描画領域を設定
                                        if (state.ClipRect.IsEmpty == false)
                                        {
                                            skCanvas.ClipRect(new SKRect(state.ClipRect.Left, state.ClipRect.Top,
                                                                         state.ClipRect.Right, state.ClipRect.Bottom),
                                                                         SKClipOperation.Intersect, false);
                                        }

                                        // 移動→回転→移動→拡大縮小
                                        var skMatrix = ToSKMatrix(state.Matrix);
                                        // The bitmap may be smaller than the source, so it is
                                        // scaled back to source units first; e.g. a 2000x1000
                                        // source decoded at 500x250 gives w = h = 4, letting
                                        // state.Matrix treat it as 2000x1000.
                                        var w = (float)baseImage.Width / bitmap.Width;
                                        var h = (float)baseImage.Height / bitmap.Height;
                                        // PreConcat applies the size correction before the state's
                                        // own transform.
                                        skMatrix = skMatrix.PreConcat(SKMatrix.CreateScale(w, h));
                                        skCanvas.SetMatrix(skMatrix);

                                        // 次のような理由から90度毎の場合でもアンチエイリアスを適用する
                                        // ・プレビュー表示と画像保存で差分が発生する
                                        // ・印刷プレビュー描画と印刷描画で差分が発生する
                                        // ・印刷した時に画像にジャギーが発生して絵が荒くなる
                                        var angle = state.Matrix.GetMatrixAngle();
                                        // The remainder keeps its sign, so the absolute value is
                                        // taken: 45 and -30 degrees give true, while 0, 90 or 180
                                        // give 0 and a paint without anti-aliasing or dithering.
                                        bool isAntialias = 0 < Math.Abs(angle % 90);
                                        // The bitmap is drawn at the origin; placement comes
                                        // entirely from the matrix set above.
                                        skCanvas.DrawBitmap(bitmap, new SKPoint(), GetSmoothlyPaint(isAntialias));
                                    }
                                    finally
                                    {
                                        skCanvas.Restore();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Raised when the image source returns no stream.
                        throw new FileNotFoundException();
                    }
                }
            }
        }

        /// <summary>
        /// With isRGBDecode the data is decoded into an Rgba8888 bitmap of the given width and
        /// height; otherwise it keeps the size and pixel format the decoder picks.
        /// </summary>
        private SKBitmap DecodeBitmap(SKData data, int width, int height, bool isRGBDecode)
        {
            if (isRGBDecode)
            {
                return SKBitmap.Decode(data, new SKImageInfo(width, height, SKColorType.Rgba8888));
            }

            return SKBitmap.Decode(data);
        }

        /// <summary>
        /// 装飾画像を印刷用に描画します。
        /// </summary>
        /// <param name="clipRect">描画領域</param>
        /// <param name="addImage">描画する画像。</param>
        public void DrawDecorationImage(RectangleF clipRect, IAdditionalImage addImage)
        {
            ThrowIfDisposed();

            using (var canvas = new SKCanvas(_bitmap))
            {
                Stream stream      = null;
                // A ready bitmap on the image is used first; the stream is loaded and decoded only
                // when it is null.
                SKBitmap skBitmap = addImage.SkiaBitmap;
                if (skBitmap is null)
                {
                    // 画像を取得
                    stream = addImage.LoadImage();
                    if (stream is null)
                    {
                        // No stream means nothing is drawn and no error is raised.
                        return;
                    }
                    skBitmap = SKBitmap.Decode(stream);
                }
                ThrowIfCancel();

                canvas.Save();
                try
                {
                    // 描画領域を設定
                    if (clipRect.IsEmpty == false)
                    {
                        canvas.ClipRect(new SKRect(clipRect.Left, clipRect.Top,
                                                    clipRect.Right, clipRect.Bottom),
                                                    SKClipOperation.Intersect, false);
                    }

                    // 領域の位置からキャンバス幅を引き、それに対するキャンバスの横幅
                    var point  = addImage.TranslatedPoint;

                    // The translated point is an offset from the canvas centre; e.g. canvas
                    // 1000x800, point (100,-50), size 200x100 gives left 100+500-100 = 500 and top
                    // -50+400-50 = 300. Width/2 is integer division, so odd widths drop half a
                    // pixel.
                    float marginLeft = point.X + (Width  / 2) - (addImage.TranslatedSize.Width  / 2f);
                    float marginTop  = point.Y + (Height / 2) - (addImage.TranslatedSize.Height / 2f);

                    // 原点を左上として回転させる。
                    canvas.RotateDegrees((float)addImage.Rotation, addImage.TranslatedPoint.X + (Width / 2), addImage.TranslatedPoint.Y + (Height / 2));

                    SKRect rect = SKRect.Create(marginLeft, marginTop, addImage.TranslatedSize.Width, addImage.TranslatedSize.Height);

                    // The bitmap is stretched into rect regardless of its pixel size, with
                    // anti-aliasing on.
                    canvas.DrawBitmap(skBitmap, rect, GetSmoothlyPaint());
                }
                finally
                {
                    canvas.Restore();
                }
                // The bitmap and the loaded stream are released only after a successful draw.
                skBitmap?.Dispose();
                stream?.Dispose();
            }
        }

        /// <summary>
        /// 装飾画像を描画
        /// </summary>
        /// <param name="pageMatrix">このページの変換行列</param>
        /// <param name="addImage">装飾画像データ</param>
        /// <param name="renderPageType">Print用の描画モード</param>
        public void DrawDecoration(AffineMatrix pageMatrix, IAdditionalImage addImage, RenderPageType renderPageType)
        {
            ThrowIfDisposed();

            using (var canvas = new SKCanvas(_bitmap))
            {
                try
                {
                    // PaperImage and any unlisted value draw nothing; the other two hand the
                    // canvas and page matrix to the image object, which does its own drawing.
                    switch (renderPageType)
                    {
                        default:
                        case RenderPageType.PaperImage:
                            break;
                        case RenderPageType.PrintImage:
                            addImage.DrawPrintDecoration(canvas, pageMatrix);
                            return;
                        case RenderPageType.SaveImage:
                            addImage.DrawSaveImageDecoration(canvas, pageMatrix);
                            return;
                    }
                }
                finally
                {
                    // The finally block also runs on the early returns inside the switch.
                    canvas.Restore();
                }
            }
        }

        /// <summary>
        /// 「Canvas」からストリームに直接対象データを書き込みます。
        /// </summary>
        public void Save()
        {
            ThrowIfDisposed();
            ThrowIfCancel();

            if (_stream != null)
            {
                // Writes JPEG at quality 100 through a wrapper over the managed stream.
                using (SKManagedWStream skStream = new SKManagedWStream(_stream))
                {
                    _bitmap.Encode(skStream, SKEncodedImageFormat.Jpeg, 100);
                    // Clearing _stream makes later Save calls, including the one from Dispose, do
                    // nothing, so the image is encoded only once.
                    _stream = null;
                }
            }
        }

        /// <summary>
        /// ピクセルデータを取得
        /// </summary>
        /// <returns>ビットマップの先頭アドレス</returns>
        public IntPtr GetPixels()
        {
            ThrowIfDisposed();
            ThrowIfCancel();

            // The pointer refers to _bitmap's pixel memory and is valid only until Dispose frees
            // that bitmap.
            return _bitmap.GetPixels();
        }

        /// <summary>
        /// オブジェクトが持つすべてのアンマネージド リソースを解放して、通常は、マネージド リソースも解放します。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// オブジェクトが持つすべてのアンマネージド リソースを解放して、オプションで、すべてのマネージド リソースを解放します。
        /// </summary>
        /// <param name="disposing">アンマネージド リソースに加え、保持しているマネージド リソースも解放する場合は true。保持しているマネージド リソースを解放しない場合は false。</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed == true)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    // Saving before the bitmap is released means disposing also writes any image
                    // not yet saved.
                    Save();

                    // Bitmapを解放
                    if (_bitmap != null)
                    {
                        _bitmap.Dispose();
                        _bitmap = null;
                    }
                }
            }
            finally
            {
                // The flag is set even when Save throws, so a second Dispose returns at once.
                _disposed = true;
            }
        }

        /// <summary>
        /// Dispose処理が呼ばれていたら例外
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Canvas");
            }
        }

        /// <summary>
        /// CancellationTokenがキャンセルされていたら例外
        /// </summary>
        protected void ThrowIfCancel()
        {
            // Without a token this never throws.
            if (_cancelToken.HasValue)
            {
                _cancelToken.Value.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// [AffineMatrix]から[SKMatrix]に変換する
        /// </summary>
        protected static SKMatrix ToSKMatrix(AffineMatrix affineMatrix)
        {
            var skMatrix = SKMatrix.CreateIdentity();
            // The Values setter expects nine numbers in SkiaSharp's row-major order (ScaleX,
            // SkewX, TransX, SkewY, ScaleY, TransY, Persp0, Persp1, Persp2), so GetArray has to
            // return them in that order.
            skMatrix.Values = affineMatrix.GetArray();
            return skMatrix;
        }

        /// <summary>
        /// 画像(平滑化あり)
        /// </summary>
        private SKPaint GetSmoothlyPaint(bool isAntialias = true)
        {
            // Filter quality is always High; the flag switches anti-aliasing and dithering
            // together, and a new SKPaint is made on every call.
            return new SKPaint()
            {
                IsAntialias  = isAntialias,
                IsDither     = isAntialias,
                FilterQuality = SKFilterQuality.High,
            };
        }
    }
}
