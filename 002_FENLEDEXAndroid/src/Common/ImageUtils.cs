/*
 * Decodes, transforms and compresses Android bitmaps, and works out how far a source image can be
 * downsampled for a set of target sizes. Every decode and bitmap-creation helper runs its work
 * through RetryOutOfMemory, which retries after garbage collection when a Java OutOfMemoryError
 * occurs and returns the default value once the cancellation token is set. CalcNecessarySampleSize
 * combines CalcInnerScale or CalcBoundingScale over several target sizes or matrices. It then
 * adjusts the result for output resolution and for the printer type read from the shared app data
 * model. CreateJpegStream and CreatePNGStream compress a bitmap, optionally transformed by a
 * matrix, into a rewound MemoryStream or return null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Widget;
using Java.IO;
using Java.Lang;
using static Android.Graphics.BitmapFactory;
using DebugLog = FENLEDEX.Library.Log.DebugLog;
using FileNotFoundException = Java.IO.FileNotFoundException;
using FileOutputStream = System.IO.FileStream;
using OutOfMemoryError = Java.Lang.OutOfMemoryError;
using Path = System.IO.Path;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Android.Common
{
    public static class ImageUtils
    {
        public static readonly List<string> ExifSupportList = new List<string>(){
            "image/jpeg",
            "image/png",
            "image/heif",
            "image/heic"};

        /// <summary>
        /// RetryOutOfMemory starts its counter here and throws only when the counter is already
        /// below zero, so the delegate runs up to four times (2, 1, 0, -1) before
        /// OutOfMemoryException is thrown.
        /// </summary>
        private const int RetryCount = 2;
        /// <summary>
        /// If both sides of the downsampled image would fall below this many pixels, the sample
        /// size is reduced by one.
        /// </summary>
        private const int ThresholdPixel = 500;

        /// <summary>
        /// Each entry's target size comes from Item1 when it is non-empty, otherwise from the
        /// source bounds mapped through the Item2 matrix; entries that give no positive size are
        /// skipped. The largest scale is kept so the most demanding target decides, and the sample
        /// size is floor(1/n) but at least 1, or 1 when no entry counted. For example, a 4000x3000
        /// source with an inner 1000x1000 target gives min(0.25, 0.333) = 0.25, so the sample size
        /// is 4.
        /// </summary>
        public static int CalcNecessarySampleSize(int sourceWidth, int sourceHeight, IEnumerable<Tuple<System.Drawing.Size, Matrix>> sizeInfos, bool isInner)
        {
            var n = 0.0;
            var len = sizeInfos?.Count() ?? 0;
            for (var i = 0; i < len; i++)
            {
                var sizeInfo = sizeInfos.ElementAt(i);
                var width = -1;
                var height = -1;
                if (!sizeInfo.Item1.IsEmpty)
                {
                    width = sizeInfo.Item1.Width;
                    height = sizeInfo.Item1.Height;
                }
                else if (sizeInfo.Item2 != null)
                {
					// Mapping the full source rectangle through the matrix yields its transformed
					// bounding box, so a scaling or rotating matrix gives the target size
					// directly.
					var matrixedRect = new RectF();
					sizeInfo.Item2.MapRect(matrixedRect, new RectF(0, 0, sourceWidth, sourceHeight));
					width = (int)matrixedRect.Width();
					height = (int)matrixedRect.Height();
                }
                if (width <= 0 || height <= 0) continue;
                // When the matrix turns the image sideways, the scale helpers swap the source
                // width and height before comparing.
                var isSwapSizeDirection = IsSwapSizeDirection(sizeInfo.Item2);
                if (isInner)
                {
                    n = System.Math.Max(n, CalcInnerScale(width, height, sourceWidth, sourceHeight, isSwapSizeDirection));
                }
                else
                {
                    n = System.Math.Max(n, CalcBoundingScale(width, height, sourceWidth, sourceHeight, isSwapSizeDirection));
                }
            }
            var sampleSize = n > 0.0 ? (int)System.Math.Max(System.Math.Floor(1.0 / n), 1.0) : 1;
            // ListPrinter等プリントすると汚くなるので補正
            if (sampleSize > 1 && sourceWidth / sampleSize < ThresholdPixel && sourceHeight / sampleSize < ThresholdPixel)
            {
                // For example, a 1800x1500 source at sampleSize = 4 would give 450x375, which is under 500
                // on both sides, so 3 is used instead.
                --sampleSize;
            }
            // 注意：QuickLabは圧縮に２の乗数が必要だった
            if (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP1200
                && App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP1500
                && App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType != FENLEDEX.Library.Constants.PrinterTypeConstans.PrinterType.CP1300
                && sampleSize > 1)
            {
                // (s & (s - 1)) is non-zero while s is not a power of two, so the loop steps down
                // to the highest power of two not above s, e.g. 6 -> 5 -> 4; only the three listed
                // printer types skip this.
                while ((sampleSize & (sampleSize - 1)) != 0)
                {
                    --sampleSize;
                }
            }
            return sampleSize;
        }

        /// <summary>
        /// Maps the unit x vector through the matrix, which ignores translation; a non-zero y
        /// component means the x axis has turned, e.g. a 90° rotation maps (1,0) to (0,1) and gives
        /// true. Null or identity gives false.
        /// </summary>
        public static bool IsSwapSizeDirection(Matrix matrix)
        {
            if (matrix != null && !matrix.IsIdentity)
            {
                var matrixArray = new[] { 1f, 0 };
                matrix.MapVectors(matrixArray);
                return matrixArray[1] != 0;
            }
            return false;
        }

        /// <summary>
        /// Takes the larger ratio, so the scaled source covers the whole target, e.g. target
        /// 600x400 over source 1200x1200 gives max(0.5, 0.333) = 0.5. Any non-positive dimension
        /// throws ArgumentException.
        /// </summary>
        public static float CalcBoundingScale(int targetWidth, int targetHeight, int sourceWidth, int sourceHeight, bool isSwapSizeDirenction)
        {
            if (targetWidth <= 0 || targetHeight <= 0 || sourceWidth <= 0 || sourceHeight <= 0)
            {
                throw new ArgumentException("ImageUtils.CalcBoundingScale");
            }

            var createdSourceWidth = isSwapSizeDirenction ? sourceHeight : sourceWidth;
            var createdSourceHeight = isSwapSizeDirenction ? sourceWidth : sourceHeight;
            return System.Math.Max((float)targetWidth / (float)createdSourceWidth, (float)targetHeight / (float)createdSourceHeight);
        }

        /// <summary>
        /// Takes the smaller ratio, so the scaled source fits inside the target, e.g. target
        /// 600x400 over source 1200x1200 gives 0.333; with swapping on, the source width and height
        /// are exchanged first.
        /// </summary>
        public static float CalcInnerScale(int targetWidth, int targetHeight, int sourceWidth, int sourceHeight, bool isSwapSizeDirenction)
        {
            if (targetWidth <= 0 || targetHeight <= 0 || sourceWidth <= 0 || sourceHeight <= 0)
            {
                throw new ArgumentException("ImageUtils.CalcBoundingScale");
            }

            var createdSourceWidth = isSwapSizeDirenction ? sourceHeight : sourceWidth;
            var createdSourceHeight = isSwapSizeDirenction ? sourceWidth : sourceHeight;
            return System.Math.Min((float)targetWidth / (float)createdSourceWidth, (float)targetHeight / (float)createdSourceHeight);
        }

        public static MemoryStream CreateJpegStream(Bitmap source, Matrix matrix, bool filter, CancellationToken cancelToken)
        {
            return CreateImageStream(source, matrix, filter, cancelToken, Bitmap.CompressFormat.Jpeg);
        }

        public static MemoryStream CreatePNGStream(Bitmap source, Matrix matrix, bool filter, CancellationToken cancelToken)
        {
            return CreateImageStream(source, matrix, filter, cancelToken, Bitmap.CompressFormat.Png);
        }

        /// <summary>
        /// Compresses the bitmap as it is, with no transform and no cancellation.
        /// </summary>
        public static MemoryStream CreatePNGStream(Bitmap source)
        {
            return CreatePNGStream(source, null, false, CancellationToken.None);
        }

        /// <summary>
        /// Returns null when cancellation is requested before an attempt; a null path or an
        /// undecodable file gives BitmapFactory's own result.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options options, CancellationToken cancelToken)
        {
            return RetryOutOfMemory(() =>
            {
                return BitmapFactory.DecodeFile(pathName, options);
            }, cancelToken);
        }


        /// <summary>
        /// Id is a MediaStore image row id parsed with Convert.ToInt64. On Android Q and later the
        /// external-volume content URI is used, and on earlier versions the legacy
        /// ExternalContentUri. The descriptor is closed in finally after every attempt, including
        /// one that fails and is retried.
        /// </summary>
        public static Bitmap DecodeFileDescriptor(string Id, Options options, CancellationToken cancelToken)
        {
            return RetryOutOfMemory(() =>
            {
                ParcelFileDescriptor parcelFileDescriptor = null;
                try
                {
                    using (var media = BuildVersionCodes.Q <= Build.VERSION.SdkInt ? MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal)
                            : MediaStore.Images.Media.ExternalContentUri)
                    using (var tempUri = ContentUris.WithAppendedId(media, System.Convert.ToInt64(Id)))
                    {
                        parcelFileDescriptor = Application.Context.ContentResolver.OpenFileDescriptor(tempUri, "r");
                        return BitmapFactory.DecodeFileDescriptor(parcelFileDescriptor.FileDescriptor, null, options);
                    }
                }
                finally
                {
                    if (parcelFileDescriptor != null)
                    {
                        parcelFileDescriptor.Close();
                    }
                    parcelFileDescriptor?.Dispose();
                }

            }, cancelToken);
        }

        public static Bitmap DecodeResourceIdString(string idString, Options options, CancellationToken cancelToken)
        {
            return RetryOutOfMemory(() =>
            {
                // An unknown drawable name yields null and no decode is attempted.
                var resId = GetImageResourceId(idString);
                return resId != null ? BitmapFactory.DecodeResource(Application.Context.Resources, (int)resId) : null;
            }, cancelToken);
        }

        public static Bitmap CreateAffineBitmap(Bitmap source, Matrix matrix, bool filter, CancellationToken cancelToken)
        {
            return RetryOutOfMemory(() =>
            {
                // Creates a copy of the whole source drawn through the matrix, so the result's
                // size follows the transformed bounds.
                return Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, filter);
            }, cancelToken);
        }

        public static Bitmap CreateBitmap(int width, int height, CancellationToken cancelToken)
        {
            return RetryOutOfMemory(() =>
            {
                // ARGB_8888 takes four bytes per pixel, so a 1000x1000 bitmap needs about 4 MB.
                return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            }, cancelToken);
        }

        /// <summary>
        /// The MIME type derived from the extension must be accepted by PhotoSelectionService. A
        /// bounds-only decode then reads the dimensions without allocating pixels. The shorter side
        /// must be at least 64 and the longer side at most 35000, so 100x40 is rejected because 40
        /// &lt; 64. Any exception reaches the caller unchanged.
        /// </summary>
        public static bool IsLayoutSupportImage(string targetPath)
        {
            if (string.IsNullOrEmpty(targetPath))
            {
                return false;
            }
            try
            {
                var fenledexMimeType = MimeType.GetMimeType(Path.GetExtension(targetPath));
                if (!FENLEDEX.Models.Photo.PhotoSelectionService.Instance.IsSupportImageType(fenledexMimeType))
                {
                    return false;
                }
                using (var option = new Options()
                {
                    InJustDecodeBounds = true,
                })
                {
                    BitmapFactory.DecodeFile(targetPath, option);
                    var width = option.OutWidth;
                    var height = option.OutHeight;
                    var min = 64;
                    var max = 35000;
                    if (width > height)
                    {
                        if (height < min || width > max)
                        {
                            return false;
                        }
                    }
                    else if (width < min || height > max)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                throw;
            }
            return true;
        }


        /// <summary>
        /// Cancellation is checked before every attempt, including retries. Only Java
        /// OutOfMemoryError triggers a retry, and other exceptions pass straight through.
        /// </summary>
        private static T RetryOutOfMemory<T>(Func<T> retryDelegate, CancellationToken cancelToken)
        {
            var retryCount = RetryCount;
            T result;
            while (true)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    DebugLog.Info(null, "Cancellation Requested");
                    return default(T);
                }
                try
                {
                    result = retryDelegate();
                }
                catch (OutOfMemoryError e)
                {
                    DebugLog.Error(null, e, "Java.Lang.OutOfMemoryError");
                    if (retryCount < 0)
                    {
                        throw new System.OutOfMemoryException(e.Message);
                    }
                    // retry
                    JavaSystem.Gc();
                    // Both collectors run, because bitmap memory belongs to Java objects that
                    // managed wrappers may still reference.
                    GC.Collect();
                    retryCount--;
                    continue;
                }
                break;
            }
            return result;
        }

        private static int? GetImageResourceId(string idString)
        {
            // Reads the constant value of the named field on Resource.Drawable by reflection; a
            // missing field makes the null-conditional give null.
            int? id = (int?)typeof(Resource.Drawable).GetField(idString)?.GetRawConstantValue();

            return id;
        }

        /// <summary>
        /// Quality 100 is passed to both formats. A null or identity matrix compresses the source
        /// directly. Otherwise a transformed copy is always built with filtering on and disposed
        /// after compression; a null copy from cancellation counts as failure.
        /// </summary>
        private static MemoryStream CreateImageStream(Bitmap source, Matrix matrix, bool filter, CancellationToken cancelToken, Bitmap.CompressFormat format)
        {
            if (source == null)
            {
                return null;
            }
            var memoryStream = new MemoryStream();

            var returnOfCompress = false;
            try
            {
                if (matrix == null || (matrix.IsIdentity))
                {
                    returnOfCompress = source.Compress(format, 100, memoryStream);
                }
                else
                {
                    using (var affineBitmap = CreateAffineBitmap(source, matrix, true, cancelToken))
                    {
                        returnOfCompress = affineBitmap != null && affineBitmap.Compress(format, 100, memoryStream);
                    }
                }
            }
            finally
            {
                // When compression fails or throws, the stream is disposed and null is returned;
                // on success it is rewound so callers read from the start.
                if (!returnOfCompress)
                {
                    memoryStream.Dispose();
                    memoryStream = null;
                }
                if (memoryStream != null)
                {
                    memoryStream.Seek(0, SeekOrigin.Begin);
                }
            }
            return memoryStream;
        }
    }

}
