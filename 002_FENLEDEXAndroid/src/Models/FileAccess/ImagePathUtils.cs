/*
 * Helpers that query MediaStore for images and convert between path strings and MediaStore
 * columns. Paths are written as an optional volume name, then "://", then a relative path such as
 * "DCIM/Camera/a.jpg". SeparateVolumeFromRelativePath and SeparateDirAndFileNameFromPath take that
 * form apart, and PathCombine puts it back together. GetSupportImageSelection supplies the MIME
 * filter shared by GetImageCursor here and by FileExDependOS_Android. EnumImageFilePath builds on
 * GetImageCursor to list matching paths, and IsExternalPath decides which paths take the
 * MediaStore route at all.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Provider;
using Android.Database;
using Uri = Android.Net.Uri;

using FENLEDEX.Models.FileAccess;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Android.Models.FileAccess
{
    public static class ImagePathUtils
    {
        /// <summary>
        /// Separates the volume name from the relative path in every path string these helpers
        /// build or parse.
        /// </summary>
        public const string VolumeSeparator = "://";
        public static IEnumerable<string> EnumImageFilePath(string path, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }
            if (null == extensions) 
            {
                throw new InvalidDataException(nameof(extensions)); 
            }
            // SdkInt below 29 means API level 28 or earlier, where the relative_path and
            // volume_name columns used below cannot be relied on.
            if (29 > (int)Build.VERSION.SdkInt)
            {
                throw new InvalidOperationException("This method does not supported before Android 9.");
            }
            if (!IsExternalPath(path))
            {
                throw new InvalidOperationException("This method does not supported the internal storage.");
            }


            ObservableCollection<string> ret = new ObservableCollection<string>();

            ICursor cursor = null;

            try
            {
                // No cancellation signal is passed, so the query runs to completion. A null
                // cursor, which also results from a cancelled query, yields an empty list.
                cursor = GetImageCursor(path, global::Android.App.Application.Context, null, sort);
                if (null == cursor)
                {
                    // 画像が見つからなかった＝システムインデックスがまだ出来ていない？
                    return ret;
                }

                string volumeName;
                string pathWithoutVolumeName;
                // pathWithoutVolumeName is compared against each row's relative path for the
                // top-directory-only case. volumeName is put back in front of each result so that
                // the output keeps the same form as the input.
                SeparateVolumeFromRelativePath(path, out volumeName, out pathWithoutVolumeName);

                while (cursor.MoveToNext())
                {

                    int columnIndex_relativepath = cursor.GetColumnIndex(MediaStore.MediaColumns.RelativePath);
                    if (-1 != columnIndex_relativepath)
                    {
                        string str = cursor.GetString(columnIndex_relativepath);
                        if (!string.IsNullOrEmpty(str))
                        {
                            // The cursor's LIKE "prefix%" filter also returns subfolders.
                            // AllDirectories accepts them all, while any other option keeps only
                            // rows whose relative path equals the requested folder, ignoring case.
                            if (SearchOption.AllDirectories == searchOption ||
                                pathWithoutVolumeName.Equals(str, StringComparison.OrdinalIgnoreCase)
                            )
                            {
                                int columnIndex_name = cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName);
                                if (-1 != columnIndex_name)
                                {
                                    string filename = cursor.GetString(columnIndex_name);
                                    if (!string.IsNullOrEmpty(filename))
                                    {
                                        // Extensions are compared without the dot and ignoring
                                        // case. For example, "a.JPG" gives "JPG", which matches an
                                        // entry "jpg"; an entry written as ".jpg" would never
                                        // match.
                                        string ext = Path.GetExtension(filename).TrimStart('.');

                                        foreach (string supportedExt in extensions)
                                        {
                                            if (supportedExt.Equals(ext, StringComparison.OrdinalIgnoreCase))
                                            {
                                                string filepath = PathCombine(str, filename);
                                                if (!string.IsNullOrEmpty(volumeName))
                                                {
                                                    filepath = volumeName + VolumeSeparator + filepath;
                                                }
                                                ret.Add(filepath);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (null != cursor)
                {
                    cursor.Close();
                    cursor.Dispose();
                }
            }
            return ret;
        }

        // 取得対象画像のwhere文とargsの作成
        // Tupleの要素に、selectionがstring、selectionArgumentsがList<string>
        public static Tuple<string, List<string>> GetSupportImageSelection()
        {
            // 対応しているextensionで画像検索用のフィルタを做成。
            string templateExt = "mime_type = ?";

            // execute時に、クエリの中にセットする引数を、検索が実装されている順に配列に格納する。
            if (28 <= (int)Build.VERSION.SdkInt)
            {
                // Four mime_type placeholders are joined with OR, in the same order as the four
                // arguments below. Callers wrap this clause in parentheses before they add any AND
                // condition.
                string selection = templateExt + " OR " +
                                   templateExt + " OR " +
                                   templateExt + " OR " +

                                   templateExt;
                List<string> selectionArguments = new List<string>();

                selectionArguments.Add("image/jpeg");
                selectionArguments.Add("image/png");
                selectionArguments.Add("image/heif");
                selectionArguments.Add("image/heic");

                return Tuple.Create(selection, selectionArguments);
            }
            else
            {
                // Below API level 28 only JPEG and PNG are queried, so the clause has two
                // placeholders to match the two arguments.
                string selection = templateExt + " OR " +
                                   templateExt;
                List<string> selectionArguments = new List<string>();

                selectionArguments.Add("image/jpeg");
                selectionArguments.Add("image/png");

                return Tuple.Create(selection, selectionArguments);
            }
        }

        // ターゲットフォルダ（洗い出し先）指定で画像のCursorを取得する。
        public static ICursor GetImageCursor(string targetSource, Context context, CancellationSignal cancelSignal, OrderBy sort= OrderBy.DateTakenDescending)
        {
            // Builds a MediaStore image query filtered by supported MIME type and, when
            // targetSource is non-empty, by folder. The caller owns the returned cursor and must
            // close it. The result is null if the query returns none or is cancelled.
            if ( null== context )
            {
                throw new InvalidDataException(nameof(context));
            }

            ICursor cursor = null;

            // Above API level 28 the URI for the external volume group is used, so several volumes
            // can be searched; earlier levels use the single external content URI. The URI is
            // disposed when this method returns, while the cursor stays open.
            using (Uri imagesUri = (int)Build.VERSION.SdkInt > 28 ?  MediaStore.Images.Media.GetContentUri(MediaStore.VolumeExternal) : MediaStore.Images.Media.ExternalContentUri)
            {
                // 取得対象画像のwhere文とargsの作成
                // imageSelectionのタプル要素に、imageSelectionがstring、imageSelectionArgumentsがList<string>
                // のタプルデータが格納されている
                Tuple<string, List<string>> imageSelection = ImagePathUtils.GetSupportImageSelection();
                if (string.IsNullOrEmpty(imageSelection.Item1) || null == imageSelection.Item2)
                {
                    throw new InvalidDataException(nameof(imageSelection));
                }
                string selection = imageSelection.Item1;
                List<string> selectionArgs = new List<string>(imageSelection.Item2);

                // 対象フォルダの条件を追加
                if (!string.IsNullOrEmpty(targetSource))
                {
                    if ( (int)Build.VERSION.SdkInt > 28 )
                    {
                        string srcVolumeName;
                        string pathWithoutVolumeName;

                        ImagePathUtils.SeparateVolumeFromRelativePath(targetSource, out srcVolumeName, out pathWithoutVolumeName);

                        string selectionRelativePath = MediaStore.MediaColumns.RelativePath + " LIKE ?";
                        selection = "(" + selection + ") AND " + selectionRelativePath;
                        selectionArgs.Add(pathWithoutVolumeName + "%");

                        if (!string.IsNullOrEmpty(srcVolumeName))
                        {
                            string selectionVolumeName = "volume_name = ?";
                            selection = "(" + selection + ") AND " + selectionVolumeName;
                            selectionArgs.Add(srcVolumeName);
                        }

                    }
                    else
                    {
                        // Below API level 29, the full targetSource is matched as a prefix of the
                        // _data column, so it is expected to be a file-system path without a
                        // volume prefix.
                        string selectionRelativePath = MediaStore.Images.Media.InterfaceConsts.Data + " LIKE ?";
                        selection = "(" + selection + ") AND " + selectionRelativePath;
                        selectionArgs.Add(targetSource + "%");
                    }
                }

                // Both date options sort on the DateAdded column, and any unlisted value falls
                // back to DateAdded descending.
                string sortOrder;
                switch (sort)
                {
                    case OrderBy.DateTakenAscending:
                        sortOrder = MediaStore.Images.ImageColumns.DateAdded + " ASC";
                        break;
                    case OrderBy.NameAscending:
                        sortOrder = MediaStore.Images.ImageColumns.DisplayName + " ASC";
                        break;
                    case OrderBy.NameDescending:
                        sortOrder = MediaStore.Images.ImageColumns.DisplayName + " DESC";

                        break;
                    case OrderBy.DateTakenDescending:
                    default:
                        sortOrder = MediaStore.Images.ImageColumns.DateAdded + " DESC";
                        break;
                }
                try
                {
                    cursor = context?.ContentResolver?.Query(
                        imagesUri,
                        null,
                        selection,
                        selectionArgs.ToArray(),
                        sortOrder,
                        cancelSignal
                    );
                }
                catch(global::Android.OS.OperationCanceledException ex)
                {
                    // A cancelled query is logged and swallowed, leaving cursor null. Any other
                    // exception from Query propagates to the caller.
                    DebugLog.Error(null, ex, "Android.OS.OperationCanceledException");
                }
                return cursor;
            }
        }

        public static void SeparateVolumeFromRelativePath(string path, out string volumeName, out string pathWithoutVolumeName)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException(nameof(path));
            }


            volumeName = null;
            string separator = VolumeSeparator;

            int index = path.IndexOf(separator);
            // A separator at index 0, as in "://DCIM/", is not treated as a volume prefix, so the
            // whole string including "://" becomes the path.
            if (0 < index)
            {
                volumeName = path.Substring(0, index);
                pathWithoutVolumeName = path.Substring(index + separator.Length);
            }
            else
            { 
                pathWithoutVolumeName = path;
            }

            if (string.IsNullOrEmpty(pathWithoutVolumeName))
            {
                throw new InvalidDataException(nameof(pathWithoutVolumeName));
            }
        }

        /// <summary>
        /// Splits at the last separator and keeps a trailing separator on dirName, which is the
        /// form compared with relative_path values. For example, "DCIM/Camera/a.jpg" gives n=11,
        /// dirName "DCIM/Camera/" and fileName "a.jpg".
        /// </summary>
        public static void SeparateDirAndFileNameFromPath(string path, out string dirName, out string fileName)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException(nameof(path));
            }

            int n = path.LastIndexOf(Path.DirectorySeparatorChar);
            // A path that ends with the separator, such as "DCIM/", has no file name and is
            // rejected.
            if (path.Length - 1 <= n)
            {
                throw new InvalidDataException(nameof(path));
            }


            // With no separator ("a.jpg") or only a leading one ("/a.jpg"), dirName becomes "/"
            // and fileName becomes "a.jpg".
            if (-1 == n || 0 == n )
            {
                dirName = Path.DirectorySeparatorChar.ToString();
                fileName = path.TrimStart(Path.DirectorySeparatorChar);
            }
            else
            { 
                dirName = path.Substring(0,n);
                dirName += Path.DirectorySeparatorChar.ToString();
                
                fileName = path.Substring(n).TrimStart(Path.DirectorySeparatorChar);
            }


            if (string.IsNullOrEmpty(dirName))
            {
                throw new InvalidDataException(nameof(dirName));
            }
            if ( string.IsNullOrEmpty(fileName) )
            {
                throw new InvalidDataException(nameof(fileName));
            }
        }

        /// <summary>
        /// An empty path counts as internal. Any other path counts as external when it does not
        /// start with the scoped internal storage directory.
        /// </summary>
        public static bool IsExternalPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            // The scoped directory is looked up again on every call; PathExDependOS_Android is
            // created each time and not cached.
            var pathExDependOS = new PathExDependOS_Android();
            string scopedDirPath = pathExDependOS.GetDirectoryPath(DirectoryKey.ScopedInternalStrage);
            // Adding the separator stops a sibling folder whose name merely starts with the scoped
            // directory's name from being treated as internal.
            if (!scopedDirPath.EndsWith(Path.DirectorySeparatorChar))
            {
                scopedDirPath += Path.DirectorySeparatorChar;
            }

            return ((object)path).Equals(Path.DirectorySeparatorChar) || !path.StartsWith(scopedDirPath);
        }
        /// <summary>
        /// Joins two parts with exactly one separator between them. For example, "DCIM/Camera/" and
        /// "/a.jpg" give "DCIM/Camera/a.jpg". If either part is null or empty, path1 is returned
        /// unchanged.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return path1;
            }
            string path1_removeDirectorySeparatorChar;
            if (path1.EndsWith(Path.DirectorySeparatorChar))
            {
                path1_removeDirectorySeparatorChar = path1.Remove(path1.Length - 1);
            }
            else
            {
                path1_removeDirectorySeparatorChar = path1;
            }

            return path1_removeDirectorySeparatorChar + Path.DirectorySeparatorChar + path2.TrimStart(Path.DirectorySeparatorChar);
        }
        /// <summary>
        /// The parts are joined from the right. An empty path3 therefore leaves path2 as it is,
        /// while an empty path2 drops both path2 and path3.
        /// </summary>
        public static string PathCombine(string path1, string path2, string path3)
        {
            return PathCombine(path1, PathCombine(path2, path3));
        }
        public static string PathCombine(string path1, string path2, string path3, string path4)
        {
            return PathCombine(path1, PathCombine(path2, path3, path4));
        }
    }
}
