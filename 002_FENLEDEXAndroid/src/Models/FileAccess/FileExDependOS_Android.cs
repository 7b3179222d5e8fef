/*
 * Sends file operations on Android to MediaStore queries when a path is outside the app's scoped
 * internal storage and the device runs API level 29 or later. Each public method first rejects a
 * null or empty path with InvalidDataException. It then checks the API level and calls
 * ImagePathUtils.IsExternalPath to choose a branch. Reading a single image goes through
 * GetImageStream, which builds its own query and opens a stream on the matching row. Listing frame
 * files reuses ImagePathUtils.EnumImageFilePath and filters its results by file name suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Webkit;
using Java.Util;
using Android.Database;
using Xamarin.Forms;
using Xamarin.Essentials;


using Uri = Android.Net.Uri;
using Environment = Android.OS.Environment;

using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models;
using FENLEDEX.Models.FileAccess;
using FENLEDEX.Models.Photo;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.FileAccess.FileExDependOS_Android))]

namespace FENLEDEX.Android.Models.FileAccess
{
    /// <summary>
    /// The assembly-level Dependency attribute above registers this class with the Xamarin.Forms
    /// DependencyService under the IFileExDependOS interface.
    /// </summary>
    public class FileExDependOS_Android:IFileExDependOS
    {
        /// <summary>
        /// Tells callers whether a path must go through this OS-specific class instead of ordinary
        /// System.IO access. The answer is true only when the API level is above 28 and the path
        /// lies outside the scoped internal directory.
        /// </summary>
        public bool NeedsOSDependency(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }
            // A check of 28 < SdkInt means API level 29 or later. On any earlier level this method
            // returns false whatever the path is.
            if (28 < (int)Build.VERSION.SdkInt)
            {
                // ターゲットストレージがExternalならOS分岐が必要
                if (ImagePathUtils.IsExternalPath(path))
                { 
                    return true;
                }
            }
            return false;
        }
        public bool Exists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(path);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }

        }

        public void CreateFile(string filePath, Stream stream)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(filePath);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        /// <summary>
        /// Returns a readable stream only for a path outside scoped storage, on API level 29 or
        /// later, whose extension maps to a MIME type that PhotoSelectionService accepts. The
        /// caller owns the returned stream and must dispose it. The result can be null when
        /// MediaStore has no matching row.
        /// </summary>
        public Stream ReadFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                if (ImagePathUtils.IsExternalPath(filePath))
                {
                    // The type is derived from the extension alone, so a file whose extension does
                    // not match its content is still judged by the extension.
                    string type = MimeType.GetMimeType(Path.GetExtension(filePath));
                    if (PhotoSelectionService.Instance.IsSupportImageType(type))
                    {
                        // This path is expected in the ImagePathUtils form, with an optional
                        // volume name and "://" before a relative path, so that GetImageStream can
                        // split it.
                        return GetImageStream(filePath);
                    }
                    else
                    {
                        throw new NotImplementedFileExDependOSAPIException();
                    }
                }
                else
                {
                    // Internal strage can not get File info.
                    throw new NotImplementedFileExDependOSAPIException();
                }
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        public void DeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(filePath);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        public void CreateDirectory(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(dirPath);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        public void DeleteDirectory(string dirPath, bool isDeleteItSelf)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(dirPath);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        public IEnumerable<FileInfo> EnumFilesInfo(string dirPath, SearchOption searchOption,
                                                   IEnumerable<string> extensions, OrderBy sort)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                bool isExternalPath = ImagePathUtils.IsExternalPath(dirPath);

                throw new NotImplementedFileExDependOSAPIException();
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }
        }

        public List<string> EnumB2BFrameFilesPath(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort, string fileNameSuffix)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            if (28 < (int)Build.VERSION.SdkInt)
            {
                if( ImagePathUtils.IsExternalPath(dirPath))
                {
                    List<string> ret = new List<string>();

                    // The directory filter, the extension filter and the sort order are all
                    // applied here; the loop below only applies the suffix test.
                    IEnumerable<string> filesPath = ImagePathUtils.EnumImageFilePath(dirPath, searchOption, extensions, sort);
                    foreach( string filePath in filesPath)
                    {
                        string volumeName;
                        string path;
                        // Only fileName is used afterwards. Both split calls still throw on a
                        // malformed path, for example one that ends with a directory separator,
                        // and that exception stops the whole enumeration.
                        ImagePathUtils.SeparateVolumeFromRelativePath(filePath, out volumeName, out path);

                        string dirName;
                        string fileName;
                        ImagePathUtils.SeparateDirAndFileNameFromPath(path, out dirName, out fileName);

                        // The comparison ignores case in the current culture and looks only at the
                        // name without its extension. For example, with suffix "_f", the file
                        // "IMG_001_F.jpg" gives "IMG_001_F" and is kept, while "IMG_001.jpg" is
                        // dropped.
                        if ( Path.GetFileNameWithoutExtension(fileName).EndsWith(fileNameSuffix, true, null) )
                        {
                            ret.Add(filePath);
                        }
                    }

                    return ret;
                }
                else
                { 
                    // Internal strage can not get File info.
                    throw new NotImplementedFileExDependOSAPIException();
                }
            
            }
            else
            {
                throw new NotImplementedFileExDependOSAPIException();
            }

        }

        /// <summary>
        /// Finds one image in MediaStore by its relative directory, its optional volume and its
        /// display name, and opens an input stream on its content URI. The steps run in this order:
        /// split the path, build the where clause and matching arguments, query, scan the rows for
        /// the first name that matches, open that row, and release the cursor and URI in finally.
        /// </summary>
        private Stream GetImageStream(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }

            // 取得対象画像のwhere文とargsの作成
            // imageSelectionのタプル要素に、imageSelectionがstring、imageSelectionArgumentsがList<string>
            // のタプルデータが格納されている
            Tuple<string, List<string>> imageSelection = ImagePathUtils.GetSupportImageSelection();
            // Both parts of the tuple are needed, because the mime_type placeholders in Item1 must
            // line up with the values in Item2.
            if (string.IsNullOrEmpty(imageSelection.Item1) || null == imageSelection.Item2)
            {
                throw new InvalidDataException(nameof(imageSelection));
            }


            Uri contentUri = null;
            ICursor cursor = null;

            try
            {
                string volumeName;
                string pathWithoutVolumeName;
                ImagePathUtils.SeparateVolumeFromRelativePath(path, out volumeName, out pathWithoutVolumeName);

                string dirName;
                string fileName;
                ImagePathUtils.SeparateDirAndFileNameFromPath(pathWithoutVolumeName, out dirName, out fileName);

                // The directory is matched exactly here, unlike the LIKE prefix in GetImageCursor.
                // Because dirName keeps its trailing separator, "DCIM/Camera/" matches only that
                // folder and not its subfolders.
                string selectionDirName = MediaStore.MediaColumns.RelativePath + " = ?";

                // SQL文　whereの後に続ける式
                string selection = "(" + imageSelection.Item1 + ") AND " + selectionDirName;
                // The OR-joined MIME clause is wrapped in parentheses before each AND; without
                // them AND would bind only to the last mime_type term.
                if (!string.IsNullOrEmpty(volumeName))
                {
                    string selectionVolumeName = "volume_name = ?";
                    selection = "(" + selection + ") AND " + selectionVolumeName;
                }


                // The query always targets the "external" volume URI, and the volume_name
                // condition added above is what narrows it to one volume.
                contentUri = MediaStore.Images.Media.GetContentUri("external");                

                // The argument order must follow the "?" placeholders in the selection: the MIME
                // types first, then dirName, then volumeName when present. Copying the list keeps
                // the tuple's list unchanged.
                List<string> args = new List<string>(imageSelection.Item2);
                args.Add(dirName);
                if (!string.IsNullOrEmpty(volumeName))
                {
                    args.Add(volumeName);
                }
                List<string> selectionArgs = args;

                ContentResolver resolver = global::Android.App.Application.Context.ContentResolver;
                cursor = resolver.Query(contentUri, null, selection, selectionArgs.ToArray(), null, null);
                // A null cursor returns null rather than throwing, so callers of ReadFile must be
                // ready for a null stream.
                if (cursor == null)
                {
                    // Index of image was not found. System index is not updated yet?
                    return null;
                }

                Stream image = null;
                // Display names are compared again here, ignoring case, because the query filters
                // only by type, directory and volume. The first matching row wins.
                while (cursor.MoveToNext())
                {
                    // ファイル名バージョン
                    int columnIndex = cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName);
                    if (-1 != columnIndex)
                    {
                        string str = cursor.GetString(columnIndex);
                        if (!string.IsNullOrEmpty(str) && str.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            int columnIndex_id = cursor.GetColumnIndex(MediaStore.MediaColumns.Id);
                            if (-1 != columnIndex_id)
                            {
                                long image_id = cursor.GetLong(columnIndex_id);
                                // The row's content URI is the volume URI with the row's _ID
                                // appended. Only the temporary URI is disposed; the opened stream
                                // is returned to the caller.
                                using (Uri imageUri = ContentUris.WithAppendedId(contentUri, Convert.ToInt64(image_id)))
                                {
                                    image = resolver.OpenInputStream(imageUri);
                                    break;
                                }
                            }
                        }
                    }
                }
                return image;
            }
            catch (Exception ex)
            {
                // Any failure is logged and then rethrown unchanged, so callers still see the
                // original exception.
                DebugLog.Error(this, ex);
                throw;
            }
            finally
            {
                // The finally block runs on every exit, whether it is the null-cursor return, a
                // normal return or a rethrow. The returned stream does not depend on the cursor or
                // the base URI staying open.
                if (contentUri != null)
                {
                    contentUri.Dispose();
                }
                if (cursor != null)
                {
                    cursor.Close();
                    cursor.Dispose(); 
                }
            }
        }
    }
}
