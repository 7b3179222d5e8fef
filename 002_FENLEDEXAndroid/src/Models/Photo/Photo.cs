/*
 * Represents one image, which is either a MediaStore entry addressed by a numeric Id or a file at
 * Path, and turns it into streams for display. Width, Height, Orientation and DateTimeOriginal are
 * read lazily from the image on first access and cached in backing fields. UpdateProperty
 * overwrites fields only with non-empty inputs. Every public load method takes one lock and ends
 * in LoadImageStream. That method either hands back the original bytes or decodes with a sample
 * size, scales and applies an orientation matrix before encoding. On Android Q and later, external
 * paths are reached through the ContentResolver by Id rather than by path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;

using Java.IO;

using FENLEDEX.Android.Common;
using FENLEDEX.Android.Models.FileAccess;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Photo;

using AndroidApp = Android.App.Application;
using AndroidURI = Android.Net.Uri;
using AndroidSize = Android.Util.Size;
using Size = System.Drawing.Size;
using FileEx = FENLEDEX.Models.FileAccess.FileEx;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Photo.Photo))]

namespace FENLEDEX.Android.Models.Photo
{
    public class Photo : IPhoto, IBaseImage, ICloudPhoto, IEquatable<IPhoto>
    {
        #region Variable

        /// <summary>
        /// Every public load method takes this lock, so one instance never builds two image streams
        /// at once. The lazy property getters do not take it.
        /// </summary>
        private readonly object _thisLock = new object();
        /// <summary>
        /// Set by the DateTimeOriginal getter after the first lookup, whether or not a date was
        /// found, so a missing tag is not read again.
        /// </summary>
        private bool _getDateTimeOriginal = false;
        private DateTime? _dateTimeOriginal = null;

        #endregion

        #region Constant

        /// <summary>
        /// Pixel bounds for thumbnails. Only the mini size is ever requested, both from the
        /// platform on Q and later and in the full-decode fallback.
        /// </summary>
        private const int MaxSizeMicro = 96;
        private const int MaxSizeMini = 512;

        #endregion

        #region Properties

        public string Id { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// A value of 0 means unknown. Reading it then calls UpdateImageSize, which fills both
        /// dimensions from the decoded bounds. If that fails, the value stays 0 and each later read
        /// tries again.
        /// </summary>
        public int Width
        {
            set => _width = value;
            get
            {
                if (_width == 0)
                {
                    UpdateImageSize();
                }
                return _width;
            }
        }

        private int _width = 0;

        public int Height
        {
            set => _height = value;
            get
            {
                if (_height == 0)
                {
                    UpdateImageSize();
                }
                return _height;
            }
        }

        private int _height = 0;

        /// <summary>
        /// UnDetermined is the "not read yet" sentinel. Assigning UnDetermined makes the next read
        /// look up the EXIF value again.
        /// </summary>
        public ExifOrientation Orientation
        {
            set => _orientation = value;
            get
            {
                if (_orientation == ExifOrientation.UnDetermined)
                {
                    UpdateOrientation();
                }
                return _orientation;
            }
        }

        private ExifOrientation _orientation = ExifOrientation.UnDetermined;

        public string LocationId { get; set; }

        public string AlbumId { get; set; }

        public string Name { get; set; }

        public string MimeType { get; set; }

        public DateTime? DateTime { get; set; }

        /// <summary>
        /// The setter does not mark the value as looked up. A value assigned before the first read
        /// can therefore be overwritten by the EXIF date when the getter runs
        /// UpdateDateTimeOriginal.
        /// </summary>
        public DateTime? DateTimeOriginal
        {
            set => _dateTimeOriginal = value;
            get
            {
                if (!_getDateTimeOriginal)
                {
                    UpdateDateTimeOriginal();
                    _getDateTimeOriginal = true;
                }
                return _dateTimeOriginal;
            }
        }

        #endregion

        #region Cloud photo Properties

        /// <summary>
        /// サムネイルのURL
        /// </summary>
        public string ThumbnailURL { get; set; }

        /// <summary>
        /// ダウンロード中の進捗
        /// </summary>
        public double DownloadProgress { get; set; }

        /// <summary>
        /// ダウンロード開始時に実行する内容
        /// </summary>
        public Action<IPhoto> DownloadStartAction { get; set; }

        /// <summary>
        /// ダウンロード完了時に実行する内容
        /// </summary>
        public Action<IPhoto> DownloadCompleteAction { get; set; }

        #endregion

        // Object.ReferencesEquals はオーバーライド不要
        public override int GetHashCode() => Id.GetHashCode();

        // System.IEquatable.Equals 汎用interface
        public bool Equals(IPhoto photo)
        {
            // Identity is the Id alone, so two photos with the same Id but different paths compare
            // equal, matching GetHashCode.
            if (photo is null) return false;
            return Id == photo.Id;
        }

        /// <summary>
        /// Merges values from a source, where null or empty arguments and an UnDetermined
        /// orientation leave the current value in place. Width and height go through int.Parse, so
        /// non-numeric text throws. A value of "0" resets the dimension to unknown and re-enables
        /// the lazy lookup.
        /// </summary>
        public void UpdateProperty(string id, string path, string width, string height, ExifOrientation orientation,
                                   string locationId, string albumId, string name, string mimeType,
                                   DateTime? dateTime, string thumbnailURL)
        {
            if (!string.IsNullOrEmpty(id))
            {
                Id = id;
            }

            if (!string.IsNullOrEmpty(path))
            {
                Path = path;
            }

            if (!string.IsNullOrEmpty(width))
            {
                Width = int.Parse(width);
            }

            if (!string.IsNullOrEmpty(height))
            {
                Height = int.Parse(height);
            }

            if (orientation != ExifOrientation.UnDetermined)
            {
                Orientation = orientation;
            }

            if (!string.IsNullOrEmpty(locationId))
            {
                LocationId = locationId;
            }

            if (!string.IsNullOrEmpty(albumId))
            {
                AlbumId = albumId;
            }

            if (!string.IsNullOrEmpty(name))
            {
                Name = name;
            }

            if (!string.IsNullOrEmpty(mimeType))
            {
                MimeType = mimeType;
            }

            if (dateTime.HasValue)
            {
                DateTime = dateTime;
            }

            if (!string.IsNullOrEmpty(thumbnailURL))
            {
                ThumbnailURL = thumbnailURL;
            }
        }

        /// <summary>
        /// On Q and later, an empty or external Path is checked by opening the MediaStore entry
        /// read-only by Id. Any failure, including a non-numeric Id, is logged and reported as
        /// false. All other cases ask FileEx about Path.
        /// </summary>
        public bool Exists()
        {           
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                if (string.IsNullOrEmpty(Path) || ImagePathUtils.IsExternalPath(Path))
                {
                    var result = false;
                    ParcelFileDescriptor pfd = null;
                    try
                    {
                        using var collection = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal);
                        // Id must hold a MediaStore row number; Convert.ToInt64 throws on anything
                        // else, and that exception is caught below.
                        using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));
                        pfd = AndroidApp.Context.ContentResolver.OpenFileDescriptor(media, "r");
                        result = (pfd != null);
                    }
                    catch (System.Exception e)
                    {
                        DebugLog.Error(this, e);
                    }
                    finally
                    {
                        // Released in finally so the descriptor is closed on both success and
                        // failure.
                        pfd?.Close();
                        pfd?.Dispose();
                    }
                    return result;
                }
            }
            return FileEx.Exists(Path);
        }

        //nullが返却される場合、代わりにloadimageを呼ぶ
        public Stream LoadThumbnail(CancellationToken cancelToken)
        {
            lock (_thisLock)
            {
                // Always MiniKind, so the MicroKind branch of the fallback below is never taken
                // and the fallback target is 512×512.
                var thumbnailKind = ThumbnailKind.MiniKind;

                // The orientation matrix is built only when the SDK level is 28 or below. Above
                // that, thumbnails are encoded with a null matrix. Reading Orientation here may
                // trigger an EXIF read inside the lock.
                var invalidMatrixFlag = true;
                if ((int)Build.VERSION.SdkInt > 28) { invalidMatrixFlag = false; }

                Stream stream = null;
                Matrix exifMatrix = null;

                // There is no catch: errors from thumbnail loading or encoding leave this method
                // after the matrix is disposed.
                try
                {
                    if (invalidMatrixFlag)
                    {
                        exifMatrix = GetCorrectExifMatrix(Orientation);
                    }

                    var resolver = AndroidApp.Context.ContentResolver;

                    var size = new AndroidSize(MaxSizeMini, MaxSizeMini);
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {

                        using var collection = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal);
                        using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));
                        using var thumbnail = resolver.LoadThumbnail(media, size, null);
                        stream = ImageUtils.CreateJpegStream(thumbnail, exifMatrix, true, cancelToken);
                    }
                    else
                    {
                        using Bitmap thumbnail = MediaStore.Images.Thumbnails.GetThumbnail(resolver, System.Convert.ToInt64(Id), thumbnailKind, null);
                        stream = ImageUtils.CreateJpegStream(thumbnail, exifMatrix, true, cancelToken);
                    }

                    // The fallback decodes the full image to fit inside the thumbnail size with
                    // the same matrix. It still returns null when Path is empty or decoding fails.
                    if (stream == null)
                    {
                        var targetSize = Size.Empty;
                        if (thumbnailKind == ThumbnailKind.MicroKind) targetSize = new Size(MaxSizeMicro, MaxSizeMicro);
                        else if (thumbnailKind == ThumbnailKind.MiniKind) targetSize = new Size(MaxSizeMini, MaxSizeMini);
                        stream = LoadImageStream(targetSize, true, exifMatrix, cancelToken);
                    }
                }
                finally
                {
                    // Disposed only after the stream has been built, since CreateJpegStream takes
                    // the matrix as input.
                    exifMatrix?.Dispose();
                }
                return stream;
            }
        }

        /// <summary>
        /// Fits the image inside targetSize and always applies the EXIF orientation matrix.
        /// </summary>
        public Stream LoadThumbnailPreview(Size targetSize)
        {
            lock (_thisLock)
            {
                var exifMatrix = GetCorrectExifMatrix(Orientation);
                return LoadImageStream(targetSize, true, exifMatrix, CancellationToken.None);
            }
        }

        /// <summary>
        /// With no target size and no matrix, the image stays full size with no orientation
        /// correction. Supported types at sample size 1 come back as the original bytes.
        /// </summary>
        public Stream LoadImage()
        {
            lock (_thisLock)
            {
                return LoadImageStream(Size.Empty, true, null, CancellationToken.None);
            }
        }

        /// <summary>
        /// Scales to fit targetSize but applies no orientation matrix.
        /// </summary>
        public Stream LoadImage(Size targetSize, bool isReflectScreenScale = true)
        {
            lock (_thisLock)
            {
                return LoadImageStream(targetSize, true, null, CancellationToken.None);
            }
        }

        /// <summary>
        /// Chooses between returning the stored bytes and decoding and re-encoding the image.
        /// isInner picks fit-inside scaling; otherwise bounding scaling is used. Returns null when
        /// Path is empty or decoding yields no bitmap.
        /// </summary>
        private Stream LoadImageStream(Size targetSize, bool isInner, Matrix matrix, CancellationToken cancelToken)
        {
            if (string.IsNullOrEmpty(Path))
            {
                return null;
            }

            Stream stream = null;

            List<Tuple<Size, Matrix>> exifParams = new List<Tuple<Size, Matrix>> { Tuple.Create(targetSize, matrix) };

            // Reading Width and Height here may trigger UpdateImageSize. The sample size comes
            // from the original dimensions against the requested size and matrix.
            var sampleSize = ImageUtils.CalcNecessarySampleSize(Width, Height, exifParams, isInner);

            var copyFlag = false;
            // Original bytes are used only when all of these hold: the MIME type is in
            // ExifSupportList, no target size is given, there is no rotation or an identity
            // matrix, the sample size is 1, and the type is not HEIC or HEIF. For example,
            // LoadImage() on such a JPEG returns the file unchanged, EXIF included.
            if (ImageUtils.ExifSupportList.Contains(MimeType) && targetSize.IsEmpty)
            {
                if (matrix == null || matrix.IsIdentity)
                {
                    if (sampleSize == 1 && MimeType != "image/heic" && MimeType != "image/heif")
                    {
                        copyFlag = true;
                    }
                }
            }

            if (copyFlag)
            {
                // External images are opened through the content URI built from Id. The
                // volume-specific collection is used on Q and later, and the legacy
                // ExternalContentUri before that.
                if (ImagePathUtils.IsExternalPath(Path))
                {
                    using var collection = Build.VERSION.SdkInt >= BuildVersionCodes.Q ? MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal) : MediaStore.Images.Media.ExternalContentUri;
                    using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));
                    stream = AndroidApp.Context.ContentResolver.OpenInputStream(media);
                }
                else
                {
                    // Images outside external storage are read directly from the file at Path.
                    stream = new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read);
                }

                //PNGの場合、サイズの大きい画像は重いので、縮小サイズ出力する時の手間をケチって出力してる
                if (MimeType == "image/png")
                {
                    // The PNG is decoded once just to test for alpha. Without alpha, the raw
                    // stream opened above is returned as is.
                    using (BitmapFactory.Options options = new BitmapFactory.Options { InSampleSize = sampleSize })
                    {
                        using (var bitmap = Build.VERSION.SdkInt >= BuildVersionCodes.Q && ImagePathUtils.IsExternalPath(Path) ? ImageUtils.DecodeFileDescriptor(Id, options, cancelToken) : ImageUtils.DecodeFile(Path, options, cancelToken))
                        {
                            if (bitmap.HasAlpha)
                            {
                                // With alpha, the raw stream is discarded and replaced by a PNG of
                                // the image drawn over black, so transparent areas come out black.
                                stream.Dispose();
                                using (var black = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, bitmap.GetConfig()))
                                {
                                    using (Canvas canvas = new Canvas(black))
                                    {
                                        using (Paint paint = new Paint())
                                        {
                                            canvas.DrawColor(Color.Black);
                                            canvas.DrawBitmap(bitmap, 0, 0, paint);
                                            stream = ImageUtils.CreatePNGStream(black, null, false, cancelToken);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Decode path: the image is read at the computed sample size and then resized by a
                // matrix.
                using (BitmapFactory.Options options = new BitmapFactory.Options { InSampleSize = sampleSize })
                {
                    using (Matrix rm = new Matrix())
                    {
                        using (var bitmap = Build.VERSION.SdkInt >= BuildVersionCodes.Q && ImagePathUtils.IsExternalPath(Path) ? ImageUtils.DecodeFileDescriptor(Id, options, cancelToken) : ImageUtils.DecodeFile(Path, options, cancelToken))
                        {
                            // A failed decode returns null.
                            if (bitmap == null) { return stream; }

                            var scale = 1.0f;
                            // With a target size, the decoded bitmap is fitted to it, swapping
                            // width and height when the matrix turns the image by 90° or 270°.
                            // Without one, the bitmap is measured against the original Width and
                            // Height with no swap, which undoes any shrink from sampling.
                            if (!targetSize.IsEmpty)
                            {
                                var isSwapSizeDirection = ImageUtils.IsSwapSizeDirection(matrix);
                                if (isInner)
                                {
                                    scale = ImageUtils.CalcInnerScale(targetSize.Width, targetSize.Height, bitmap.Width, bitmap.Height, isSwapSizeDirection);
                                }
                                else
                                {
                                    scale = ImageUtils.CalcBoundingScale(targetSize.Width, targetSize.Height, bitmap.Width, bitmap.Height, isSwapSizeDirection);
                                }
                            }
                            else
                            {
                                if (isInner)
                                {
                                    scale = ImageUtils.CalcInnerScale(Width, Height, bitmap.Width, bitmap.Height, false);
                                }
                                else
                                {
                                    scale = ImageUtils.CalcBoundingScale(Width, Height, bitmap.Width, bitmap.Height, false);
                                }
                            }

                            // Scaling comes first and the orientation matrix is concatenated
                            // after, so rotation and flips act on the already scaled image.
                            rm.PostScale(scale, scale);

                            if (matrix != null)
                            {
                                rm.PostConcat(matrix);
                            }

                            // This path always produces JPEG, including for PNG sources.
                            stream = ImageUtils.CreateJpegStream(bitmap, rm, true, cancelToken);
                        }
                    }
                }
            }

            return stream;
        }

        #region Static Method

        /// <summary>
        /// Maps EXIF orientation tag values 1 to 8 to the enum. Any other value, including the 0
        /// used when the tag is absent, yields UnDetermined, which the callers then turn into
        /// Normal.
        /// </summary>
        private static ExifOrientation ConvertToExifOrientaion(int orientation)
        {
            var exifOrientation = ExifOrientation.UnDetermined;
            switch (orientation)
            {
                case 1:
                    exifOrientation = ExifOrientation.Normal;
                    break;
                case 2:
                    exifOrientation = ExifOrientation.FlipHorizontal;
                    break;
                case 3:
                    exifOrientation = ExifOrientation.Rotate180;
                    break;
                case 4:
                    exifOrientation = ExifOrientation.FlipVertical;
                    break;
                case 5:
                    exifOrientation = ExifOrientation.Transpose;
                    break;
                case 6:
                    exifOrientation = ExifOrientation.Rotate90;
                    break;
                case 7:
                    exifOrientation = ExifOrientation.Transverse;
                    break;
                case 8:
                    exifOrientation = ExifOrientation.Rotate270;
                    break;
            }

            return exifOrientation;
        }

        /// <summary>
        /// Builds the matrix that undoes the stored orientation. Normal and UnDetermined give
        /// identity. Post operations apply in the order written; for Transpose, that means rotate
        /// 270° and then flip vertically. The caller owns the returned matrix and must dispose it.
        /// </summary>
        private Matrix GetCorrectExifMatrix(ExifOrientation orientation)
        {
            var matrix = new Matrix();
            switch (orientation)
            {
                case ExifOrientation.FlipHorizontal:
                    matrix.PostScale(-1, 1);
                    break;
                case ExifOrientation.Rotate180:
                    matrix.PostRotate(180);
                    break;
                case ExifOrientation.FlipVertical:
                    matrix.PostScale(1, -1);
                    break;
                case ExifOrientation.Transpose:
                    matrix.PostRotate(270);
                    matrix.PostScale(1, -1);
                    break;
                case ExifOrientation.Rotate90:
                    matrix.PostRotate(90);
                    break;
                case ExifOrientation.Transverse:
                    matrix.PostRotate(90);
                    matrix.PostScale(1, -1);
                    break;
                case ExifOrientation.Rotate270:
                    matrix.PostRotate(270);
                    break;
            }
            return matrix;
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// On Q and later, EXIF for external paths is read through a MediaStore file descriptor;
        /// otherwise it is read from Path. A successful pass always ends with a determined value,
        /// Normal if nothing usable was found. An early return on an empty Id or Path, or an
        /// exception before that point, leaves UnDetermined, so the next read retries.
        /// </summary>
        private void UpdateOrientation()
        {
            if (_orientation != ExifOrientation.UnDetermined)
            {
                return;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q && ImagePathUtils.IsExternalPath(Path))
            {
                if (string.IsNullOrEmpty(Id)) { return; }

                ParcelFileDescriptor pfd = null;
                try
                {
                    using var collection = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal);

                    using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));
                    pfd = AndroidApp.Context.ContentResolver.OpenFileDescriptor(media, "r");

                    // Only MIME types in ExifSupportList are opened for EXIF; other types fall
                    // through to Normal.
                    if (pfd != null && ImageUtils.ExifSupportList.Contains(MimeType))
                    { 
                        using var ex = new ExifInterface(pfd.FileDescriptor);
                        var exifValue = ex.GetAttributeInt("Orientation", 0);
                        _orientation = ConvertToExifOrientaion(exifValue);
                    }

                    if (_orientation == ExifOrientation.UnDetermined)
                    {
                        _orientation = ExifOrientation.Normal;
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
                finally
                {
                    pfd?.Close();
                    pfd?.Dispose();
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Path)) { return; }

                try
                {
                    if (ImageUtils.ExifSupportList.Contains(MimeType))
                    {
                        using var ex = new ExifInterface(Path);
                        var exifValue = ex.GetAttributeInt("Orientation", 0);
                        _orientation = ConvertToExifOrientaion(exifValue);
                    }

                    if (_orientation == ExifOrientation.UnDetermined)
                    {
                        _orientation = ExifOrientation.Normal;
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
            }
        }

        /// <summary>
        /// Reads the EXIF capture date and parses it with the invariant "yyyy:MM:dd HH:mm:ss"
        /// pattern. A missing tag leaves the value unchanged. A text that does not match throws
        /// FormatException, which is logged, and the value is left as it was. Unlike orientation,
        /// no MIME check is made.
        /// </summary>
        private void UpdateDateTimeOriginal()
        {
            if (_getDateTimeOriginal) { return; }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q && ImagePathUtils.IsExternalPath(Path))
            {
                if (string.IsNullOrEmpty(Id)) { return; }

                Stream stream = null;
                try
                {
                    using var collection = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal);
                    using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));

                    stream = AndroidApp.Context.ContentResolver.OpenInputStream(media);
                    // The Q-and-later branch reads DateTimeOriginal unconditionally, since these
                    // SDK levels are all above the level that needs the DateTime fallback below.
                    using var exif = new ExifInterface(stream);
                    var tag = "DateTimeOriginal";
                    var dto = exif.GetAttribute(tag);
                    if (dto != null)
                    {
                        _dateTimeOriginal = System.DateTime.ParseExact(dto, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
                finally
                {
                    // The content stream is closed in finally; the ExifInterface has already been
                    // disposed by its using.
                    stream?.Close();
                    stream?.Dispose();
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Path)) { return; }

                try
                {
                    using var exif = new ExifInterface(Path);
                    var tag = "DateTimeOriginal";
                    //Android 6(SDK 23)までは利用できないためDateTimeで代替える            
                    if ((int)Build.VERSION.SdkInt < 24) { tag = "DateTime"; }
                    var dto = exif.GetAttribute(tag);
                    if (dto != null)
                    {
                        _dateTimeOriginal = System.DateTime.ParseExact(dto, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
            }
        }


        /// <summary>
        /// Decodes bounds only, so no pixels are allocated, and fills each dimension that is still
        /// 0. A width set through the property is therefore kept while the missing height is filled
        /// in. Errors, such as a null descriptor, are logged and leave the fields at 0.
        /// </summary>
        private void UpdateImageSize()
        {
            if (_width != 0 && _height != 0) { return; }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q && ImagePathUtils.IsExternalPath(Path))
            {
                if (string.IsNullOrEmpty(Id)) { return; }

                ParcelFileDescriptor pfd = null;
                try
                {
                    using var collection = MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal);

                    using var media = ContentUris.WithAppendedId(collection, System.Convert.ToInt64(Id));
                    pfd = AndroidApp.Context.ContentResolver.OpenFileDescriptor(media, "r");

                    var options = new BitmapFactory.Options { InJustDecodeBounds = true };

                    using (options)
                    { 
                        using var bitmap = BitmapFactory.DecodeFileDescriptor(pfd.FileDescriptor, null, options);
                        if (_width == 0) { _width = options.OutWidth; }
                        if (_height == 0) { _height = options.OutHeight; }
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
                finally
                {
                    pfd?.Close();
                    pfd?.Dispose();
                }
            }
            else
            {
                // Non-external paths, or any path before Q, decode bounds straight from the file
                // at Path.
                if (string.IsNullOrEmpty(Path)) { return; }

                try
                {
                    var options = new BitmapFactory.Options { InJustDecodeBounds = true };

                    using (options)
                    {
                        using var bitmap = BitmapFactory.DecodeFile(Path, options);
                        if (_width == 0) { _width = options.OutWidth; }
                        if (_height == 0) { _height = options.OutHeight; }
                    }
                }
                catch (System.Exception e)
                {
                    DebugLog.Error(this, e);
                }
            }
        }

        #endregion
    }
}
