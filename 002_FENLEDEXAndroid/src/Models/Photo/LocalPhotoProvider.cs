/*
 * Lists the device's photo albums and the images in one album by querying the Android media store,
 * and reads single values for a media URI. EnumAlbums takes the per-image folder entries built by
 * EnumImagePath, keeps one entry per folder and turns each folder into a PhotoLocation whose Id is
 * the folder key from GetImageFolderPath. EnumImageFiles, reached through Query, takes such an Id
 * as targetSource and keeps only the cursor rows whose folder matches it. From Android Q on,
 * folders are identified by volume name and relative path; on older versions they are identified
 * by the directory of the file path in the Data column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Media;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using FENLEDEX.Android.Models.FileAccess;
using FENLEDEX.iOS.Models.Photo;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.AppInfo;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Photo;
using FENLEDEX.Models.VoiceInteraction;
using FENLEDEX.Resources.Localize;
using Uri = Android.Net.Uri;


[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.Photo.LocalPhotoProvider))]

namespace FENLEDEX.Android.Models.Photo
{
    /// <summary>
    /// Registered through the Xamarin.Forms dependency attribute above, so shared code reaches it
    /// as ILocalPhotoProvider.
    /// </summary>
    public class LocalPhotoProvider : ILocalPhotoProvider
    {
        /// <summary>
        /// æ²è¼å
        /// </summary>
        /// <returns></returns>
        public IEnumerable<PhotoLocation> EnumLocalLocations()
        {
            // The list holds a single location for local storage. Its Id and AlbumId are empty, so
            // it does not name any particular folder.
            var retList = new ObservableCollection<PhotoLocation>();
            retList.Add(new PhotoLocation
            {
                Id = string.Empty,
                AlbumId = string.Empty,
                DisplayTitle = LocalizeStrings.gl_PhotoLocation_Local,
                IconSource = "ic_albumselect_album",
                IsLocal = true,
            });
            return retList;
        }

        /// <summary>
        /// æ²è¼ãã³ãã¼å
        /// </summary>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public IEnumerable<PhotoLocation> EnumAlbums(CancellationToken? cancelToken = null)
        {
            // Any exception, including the OperationCanceledException thrown when the token is
            // cancelled, is logged and leaves this list empty. A cancelled or failed scan
            // therefore returns no albums rather than a partial list.
            var retList = new ObservableCollection<PhotoLocation>();
            try
            {
                // Holds the folder keys already added, so every image after the first in a folder
                // is skipped. Because the cursor is sorted newest first, albums come out in order
                // of their newest image.
                HashSet<string> albumPathCheck = new HashSet<string>();
                string directoryPath = string.Empty;
                using (CancellationSignal cancelSignal = new CancellationSignal())
                {
                    cancelToken?.Register(() => { cancelSignal?.Cancel(); });
                    var _DirectoryOfCamera = new PathExDependOS_Android()
                        .GetDirectoryPath(FENLEDEX.Models.FileAccess.DirectoryKey.Camera);

                    foreach (var dirPath in EnumImagePath(cancelToken))
                    {
                        cancelToken?.ThrowIfCancellationRequested();
                        directoryPath = dirPath.GetImageFolderPath();
                        // An empty key can only come from an entry with neither a volume nor a
                        // directory, and such an entry cannot be matched later.
                        if (string.IsNullOrEmpty(directoryPath) || albumPathCheck.Contains(directoryPath))
                        {
                            continue;
                        }

                        string displayName = null;
                        // On Android Q and later DirectoryPath is a relative path such as
                        // "DCIM/Camera/", which trims to "DCIM/Camera". Before Q it is an absolute
                        // directory that ends in a separator.
                        string directoryPathWithoutLastSlash = dirPath.DirectoryPath.TrimEnd(Path.DirectorySeparatorChar);
                        // A relative path that trims to empty (for example "/") lies at the root
                        // of a volume and has no folder name, so the volume supplies the title.
                        if (string.IsNullOrEmpty(directoryPathWithoutLastSlash) &&
                           Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                        {
                            // The primary external volume is shown under the device model name.
                            // Other volumes, such as removable storage, show their raw volume
                            // name.
                            if (string.Equals(dirPath.VolumeName, "external_primary"))
                            {
                                displayName = global::FENLEDEX.Models.AppInfo.AppInfo.ModelName;
                            }
                            else
                            {
                                displayName = dirPath.VolumeName;
                            }
                        }
                        else if (!string.IsNullOrEmpty(_DirectoryOfCamera) &&
                           string.Equals(directoryPathWithoutLastSlash, _DirectoryOfCamera, StringComparison.OrdinalIgnoreCase))
                        {
                            displayName = global::FENLEDEX.Models.AppInfo.AppInfo.ModelName;
                        }
                        else
                        {
                            // Takes the last path segment as the title. For example,
                            // "DCIM/Screenshots" gives "Screenshots". When there is no separator,
                            // LastIndexOf returns -1, so the whole string is kept.
                            displayName = directoryPathWithoutLastSlash.Substring(directoryPathWithoutLastSlash.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                        }
                        
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            var photoLocation = new PhotoLocation
                            {
                                Id = directoryPath,
                                AlbumId = string.Empty,
                                DisplayTitle = displayName,
                                IconSource = "ic_albumselect_album",
                                IsLocal = true
                            };
                            retList.Add(photoLocation);
                            // The key is recorded only when an album was added. A folder whose
                            // title came out empty is evaluated again for its next image.
                            albumPathCheck.Add(directoryPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
                retList.Clear();
            }
            return retList;
        }
        /// <summary>
        /// æ éã®ç»åãä¸è¦§ã§è¿å´ãã
        /// ãã ãæ¢å­ã®ç»åæä½æ¡ä»¶ã¯ãåæä½æ éãã®ãã¹ãç´æ¥ä¸è´ç»åãæ¤ç´¢ãã¦ãã
        /// </summary>
        /// <param name="targetSource"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public IEnumerable<IPhoto> Query(string targetSource, CancellationToken? cancelToken = null)
        {
            // Matches only images whose own folder equals targetSource. Subfolders are not
            // included.
            bool isRecursive = false;
            return EnumImageFiles(targetSource, cancelToken, isRecursive);
        }

        /// <summary>
        /// Reads the MIME type from the first row the content resolver returns for the URI. It
        /// falls back to "unknown/unknown" when the URI is null, when no row comes back or when the
        /// column is absent.
        /// </summary>
        public static string GetMimeTypeFromMediaStore(Uri uri)
        {
            if (uri == null)
            {
                return "unknown/unknown";
            }

            ICursor cursor = null;
            try
            {
                cursor = Application.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int mimeColumnIndex = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.MimeType);
                    if (mimeColumnIndex >= 0)
                    {
                        return cursor.GetString(mimeColumnIndex); // ä¾å¦: "image/jpeg", "image/png"
                    }
                }
            }
            finally
            {
                // The cursor is closed in finally so it is released both on the early return
                // inside try and on an exception.
                if (cursor != null)
                {
                    cursor.Close();
                    cursor.Dispose();
                }
            }

            return "unknown/unknown";
        }


        /// <summary>
        /// Works like GetMimeTypeFromMediaStore but reads the display-name column. It returns an
        /// empty string in every fallback case.
        /// </summary>
        public static string GetDisplayNameFromMediaStore(Uri uri)
        {
            if (uri == null)
            {
                return string.Empty;
            }

            ICursor cursor = null;
            try
            {
                cursor = Application.Context.ContentResolver.Query(uri, null, null, null, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    // Despite the variable name, this index is for the display-name column.
                    int mimeColumnIndex = cursor.GetColumnIndex(MediaStore.Images.ImageColumns.DisplayName);
                    if (mimeColumnIndex >= 0)
                    {
                        return cursor.GetString(mimeColumnIndex);
                    }
                }
            }
            finally
            {
                if (cursor != null)
                {
                    cursor.Close();
                    cursor.Dispose();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds one entry per image row, not per folder, so the same folder appears many times.
        /// EnumAlbums removes the repeats. Rows that lack the needed columns or values are skipped
        /// rather than causing a failure.
        /// </summary>
        private IEnumerable<ImageDirectoryPath> EnumImagePath(CancellationToken? cancelToken = null)
        {
            var retList = new ObservableCollection<ImageDirectoryPath>();
            using (var cancelSignal = new CancellationSignal())
            {
                // Cancelling the token cancels the signal handed to GetImageCursor. The token is
                // also checked on each row, so a cancel while rows are being read throws
                // OperationCanceledException to the caller.
                cancelToken?.Register(() => { cancelSignal?.Cancel(); });
                ICursor imgCursor = null;
                try
                {
                    // A null first argument is passed here, while EnumImageFiles passes an album
                    // key. The rows are asked for newest first, which sets the album order in
                    // EnumAlbums.
                    imgCursor = ImagePathUtils.GetImageCursor(null, Application.Context, cancelSignal, OrderBy.BY_DATE_DESC);
                    if (imgCursor == null)
                    {
                        return retList;
                    }

                    while (imgCursor.MoveToNext())
                    {
                        cancelToken?.ThrowIfCancellationRequested();
                        ImageDirectoryPath imagePath;
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                        {
                            // Volume name and relative path are columns only from Android Q on, so
                            // this branch is limited to Q and later.
                            int colVolumeName = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.VolumeName);
                            int colRelativePath = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.RelativePath);
                            if (colVolumeName == -1 || colRelativePath == -1)
                            {
                                continue;
                            }
                            string volumeName = imgCursor.GetString(colVolumeName);
                            string relativePath = imgCursor.GetString(colRelativePath);
                            if (string.IsNullOrEmpty(relativePath) || string.IsNullOrEmpty(volumeName))
                            {
                                continue;
                            }
                            imagePath = new ImageDirectoryPath
                            {
                                VolumeName = volumeName,
                                DirectoryPath = relativePath
                            };
                        }
                        else
                        {
                            int colData = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
                            if (colData == -1)
                            {
                                continue;
                            }
                            string filePath = imgCursor.GetString(colData);
                            if (string.IsNullOrEmpty(filePath))
                            {
                                continue;
                            }
                            // Before Q only the absolute file path is available. Its parent
                            // directory plus a trailing separator becomes the folder. For example,
                            // "/storage/emulated/0/DCIM/Camera/a.jpg" becomes
                            // "/storage/emulated/0/DCIM/Camera/". VolumeName stays null, so
                            // GetImageFolderPath returns this path unchanged.
                            var fileInfo = new FileInfo(filePath);
                            imagePath = new ImageDirectoryPath
                            {
                                VolumeName = null,
                                DirectoryPath = fileInfo.Directory.FullName + Path.DirectorySeparatorChar
                            };
                        }
                        retList.Add(imagePath);
                    }
                }
                finally
                {
                    if (imgCursor != null)
                    {
                        imgCursor.Close();
                        imgCursor.Dispose();
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Returns one Photo for each matching cursor row, or every row when isRecursive is true.
        /// An empty cursor gives an empty collection. A null or empty targetSource throws
        /// InvalidDataException before any query is made.
        /// </summary>
        public IEnumerable<IPhoto> EnumImageFiles(
            string targetSource,
            CancellationToken? cancelToken,
            bool isRecursive
            )
        {
            if (string.IsNullOrEmpty(targetSource))
            {
                throw new InvalidDataException("targetSource");
            }

            var retVal = new ObservableCollection<Photo>();
            bool isTargetDir = false;
            using (var cancelSignal = new CancellationSignal())
            {
                cancelToken?.Register(new Action(() => { cancelSignal?.Cancel(); }));
                ICursor imgCursor = null;
                try
                {
                    imgCursor = ImagePathUtils.GetImageCursor(targetSource, Application.Context, cancelSignal, OrderBy.BY_DATE_DESC);
                    // MoveToFirst is needed because the loop below is a do/while that reads the
                    // current row before it advances.
                    if (imgCursor == null || !imgCursor.MoveToFirst())
                    {
                        return retVal;
                    }


                    // On Android Q and later this is overwritten with the relative folder taken
                    // from targetSource. Before Q, targetSource itself is compared, which matches
                    // the absolute folder keys that EnumAlbums produces on those versions.
                    String TargetSourceDirName = targetSource;
                    do
                    {
                        cancelToken?.ThrowIfCancellationRequested();
                        String DirName;
                        String Path;
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                        {
                            // The split depends only on targetSource, so it gives the same result
                            // on every row.
                            ImagePathUtils.SeparateVolumeFromRelativePath(targetSource, out String VolumeName, out TargetSourceDirName);
                            int colRelativePath = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.RelativePath);
                            if (colRelativePath == -1)
                            {
                                // In a do/while, continue jumps to the MoveToNext condition, so a
                                // skipped row still advances the cursor.
                                continue;
                            }
                            DirName = imgCursor.GetString(colRelativePath);
                            if (string.IsNullOrEmpty(DirName))
                            {
                                continue;
                            }
                            // On Android Q and later, Path receives the row's relative folder.
                            // Before Q it receives the full file path from the Data column.
                            Path = DirName;
                        }
                        else
                        {
                            int colData = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.Data);
                            if (colData == -1)
                            {
                                continue;
                            }
                            DirName = imgCursor.GetString(colData);
                            if (string.IsNullOrEmpty(DirName))
                            {
                                continue;
                            }
                            Path = DirName;
                            DirName = new FileInfo(DirName).DirectoryName +
                                System.IO.Path.DirectorySeparatorChar;


                        }
                        // Starts at isRecursive, so a recursive call accepts every row the cursor
                        // returns. A non-recursive call accepts only rows whose folder equals the
                        // target, compared without regard to case.
                        isTargetDir = isRecursive;
                        if (string.Equals(DirName, TargetSourceDirName,
                            StringComparison.OrdinalIgnoreCase))
                        {
                            isTargetDir = true;
                        }
                        if (isTargetDir)
                        {
                            int colID = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.Id);
                            int colWidth = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.Width);
                            int colHeight = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.Height);
                            int colMimeType = imgCursor.GetColumnIndex(MediaStore.Images.ImageColumns.MimeType);
                            // Rows missing any of the id, width, height or MIME type columns, or
                            // with an empty MIME type, are dropped without error.
                            if (colID != -1 && colWidth != -1 && colHeight != -1 && colMimeType != -1)
                            {
                                string X1_MimeType = imgCursor.GetString(colMimeType);
                                if (!string.IsNullOrEmpty(X1_MimeType))
                                {
                                    // Orientation is always Normal here and no name or thumbnail
                                    // is filled in. AlbumId records the key the caller asked for,
                                    // not the folder read from the row.
                                    var photo = new Photo
                                    {
                                        Id = imgCursor.GetLong(colID).ToString(),
                                        Path = Path,
                                        Width = imgCursor.GetInt(colWidth),
                                        Height = imgCursor.GetInt(colHeight),
                                        Orientation = ExifOrientation.Normal,
                                        LocationId = "Local",
                                        AlbumId = targetSource,
                                        Name = string.Empty,
                                        MimeType = X1_MimeType,
                                        ThumbnailURL = null
                                    };
                                    retVal.Add(photo);
                                }
                            }
                        }
                    } while (imgCursor.MoveToNext());
                }
                finally
                {
                    if (imgCursor != null)
                    {
                        imgCursor.Close();
                        imgCursor.Dispose();
                    }
                }
            }


            return retVal;
        }

        /// <summary>
        /// Paths of the pictures the media store lists in a folder (Android Q and later).
        /// </summary>
        public IEnumerable<string> QueryOfFilePath(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort)
        {
            // Delegates the search, the extension filter and the sort entirely to ImagePathUtils.
            return ImagePathUtils.EnumImageFilePath(dirPath, searchOption, extensions, sort);
        }

        public IEnumerable<IPhoto> QueryOfVoiceInteraction(IVoiceInteractionParameters viParameters, CancellationToken cancelToken)
        {
            // Returns null, not an empty sequence, so callers must check for null before
            // enumerating.
            return null;
        }

        #region ImageDirectoryPath

        /// <summary>
        /// Queryã§æ¢ãããç»åã¢ã¤ãã ãæã¤volume_nameã¨relative_pathã®ä¿æ¨©ä½
        /// </summary>
        public class ImageDirectoryPath
        {
            public string VolumeName { get; set; }

            public string DirectoryPath { get; set; }
            /// <summary>
            /// ç»åãããä¿å­ãããã¼ã¿ãã¼ã¯éå¦ç»åååãã¡å¤å°åºãå¤é©¬ãã¼
            /// </summary>
            /// <returns></returns>
            public string GetImageFolderPath()
            {
                // With neither part set there is nothing to identify the folder, and EnumAlbums
                // skips the empty result.
                if (string.IsNullOrEmpty(VolumeName) && string.IsNullOrEmpty(DirectoryPath))
                {
                    return string.Empty;
                }
                string retVal;
                if (string.IsNullOrEmpty(VolumeName))
                {
                    retVal = DirectoryPath;
                }
                else
                {
                    retVal = $"{VolumeName}://{DirectoryPath}";
                }

                return retVal;
            }
        }
        #endregion
    }
}
