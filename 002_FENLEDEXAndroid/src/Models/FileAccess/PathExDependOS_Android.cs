using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Java.IO;
using Environment = System.Environment;
using File = System.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.FileAccess.PathExDependOS_Android))]

namespace FENLEDEX.Android.Models.FileAccess
{
    /// <summary>
    /// OS依存があるパス操作
    /// </summary>
    public class PathExDependOS_Android : IPathExDependOS
    {
        /// <summary>
        /// OS依存があるかどうかのフラグ判定
        /// </summary>
        /// <param name="path">ディレクトリパスまたはファイルパス</param>
        /// <returns>変換するならtrue、変換しないならfalse</returns>
        public bool NeedsOSDependency(string path)
        {
            // Starts false, so any API below Q (29) reports no OS dependency whatever the path; on
            // Q and later the answer depends only on ImagePathUtils.IsExternalPath.
            bool result = false;
            BuildVersionCodes os = Build.VERSION.SdkInt;
            if ((int)os >= (int)BuildVersionCodes.Q)
            {
                // 保存先がExternal領域（External_Primaryも含む）である場合
                if (ImagePathUtils.IsExternalPath(path))
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sub-directory names that GetDirectoryPath joins under DocumentsDirPath or
        /// PicturesDirPath; a name containing a slash adds two levels at once, e.g.
        /// PrintHistoryCPDirName yields &lt;documents&gt;/.Print/History.
        /// </summary>
        private static readonly string PrintHistoryCPDirName = ".Print/History";
        private static readonly string TmpHistoryDirName = ".Print/TmpHistory";
        private static readonly string PrinterDirName = ".PrinterInfo";
        private static readonly string PrinterCPDirName = "PrinterCP";
        private static readonly string PrinterCP1500DirName = "PrinterCP1500";
        private static readonly string PrinterQX10DirName = "PrinterQX10";
        private static readonly string CloudLinkDirName = ".CloudLink";
        private static readonly string CloudLinkServicesDirName = "Services";
        private static readonly string CloudLinkTermsDirName = "Terms";
        private static readonly string CloudLinkDownloadImagesDirName = "Images";
        private static readonly string TmpShareDirName = ".TmpShare";
        private static readonly string OpenFromOtherAppDirName = ".OpenFromOtherApp";
        private static readonly string PrinterLogDirName = ".PrinterLog";
        private static readonly string B2BFrameDirName = "Custom Frame";
        private static readonly string AppDirName = "Fabrikam SELPHY";
        /// <summary>
        /// Evaluated once in the static initializer: the .NET MyDocuments folder is wrapped in a
        /// Java.IO.File and read back as an absolute path, so every documents-based key in
        /// GetDirectoryPath shares this root.
        /// </summary>
        private static readonly string DocumentsDirPath = new Java.IO.File(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)).AbsolutePath;

        /// <summary>
        /// 各パス取得処理
        /// </summary>
        /// <param name="key">取得したいパス</param>
        /// <returns>パス</returns>
        public string GetDirectoryPath(DirectoryKey key)
        {
            // Starts null and is returned unchanged for any key without a case here, so callers
            // must handle a null result as well as the explicit null cases below.
            string path = null;
            switch (key)
            {
                // Documents and ScopedInternalStrage resolve to the same directory, the documents
                // root itself.
                case DirectoryKey.Documents:
                case DirectoryKey.ScopedInternalStrage:
                    path = DocumentsDirPath;
                    break;
                case DirectoryKey.PrintHistoryCP:
                    path = System.IO.Path.Combine(DocumentsDirPath, PrintHistoryCPDirName);
                    break;
                case DirectoryKey.TmpHistory:
                    path = System.IO.Path.Combine(DocumentsDirPath, TmpHistoryDirName);
                    break;
                case DirectoryKey.PrinterCP:
                    // Printer model folders sit one level deeper under a shared parent, e.g.
                    // <documents>/.PrinterInfo/PrinterCP.
                    path = System.IO.Path.Combine(DocumentsDirPath, PrinterDirName, PrinterCPDirName);
                    break;
                case DirectoryKey.PrinterCP1500:
                    path = System.IO.Path.Combine(DocumentsDirPath, PrinterDirName, PrinterCP1500DirName);
                    break;
                case DirectoryKey.PrinterQX10:
                    path = System.IO.Path.Combine(DocumentsDirPath, PrinterDirName, PrinterQX10DirName);
                    break;
                case DirectoryKey.CloudLinkServices:
                    path = System.IO.Path.Combine(DocumentsDirPath, CloudLinkDirName, CloudLinkServicesDirName);
                    break;
                case DirectoryKey.CloudLinkTerms:
                    path = System.IO.Path.Combine(DocumentsDirPath, CloudLinkDirName, CloudLinkTermsDirName);
                    break;
                case DirectoryKey.CloudLinkDownloadImages:
                    path = System.IO.Path.Combine(DocumentsDirPath, CloudLinkDirName, CloudLinkDownloadImagesDirName);
                    break;
                case DirectoryKey.TmpShare:
                    path = System.IO.Path.Combine(DocumentsDirPath, TmpShareDirName);
                    break;
                case DirectoryKey.OpenFromOtherApp:
                    path = System.IO.Path.Combine(DocumentsDirPath, OpenFromOtherAppDirName);
                    break;
                case DirectoryKey.Camera:
                    // Does not use DocumentsDirPath: this is the Camera folder inside the public
                    // DCIM directory, resolved as an absolute path on every API level.
                    path = System.IO.Path.Combine(global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDcim).AbsolutePath, "Camera");
                    break;
                case DirectoryKey.B2BFrame:
                    {
                        var os = Build.VERSION.SdkInt;
                        // 29 is API Q, the same threshold PicturesDirPath uses, so on this branch
                        // PicturesDirPath is a directory name rather than an absolute path.
                        if ((int)os >= 29)
                        {
                            path = ImagePathUtils.PathCombine(PicturesDirPath, AppDirName, B2BFrameDirName);
                            // Marks the relative path as belonging to the primary external volume
                            // and appends a trailing separator; ExternalPrimary and EXPORT below
                            // build the same prefix without that separator.
                            path = "external_primary://" + path + System.IO.Path.DirectorySeparatorChar;
                        }
                        else
                        {
                            // Before API 29 PicturesDirPath is absolute, so this is an ordinary
                            // filesystem path under the public Pictures directory with no volume
                            // prefix.
                            path = System.IO.Path.Combine(System.IO.Path.Combine(PicturesDirPath, AppDirName), B2BFrameDirName);
                        }
                        break;
                    }
                case DirectoryKey.ExternalPrimary:
                // EXPORT shares the ExternalPrimary location: the app folder under Pictures,
                // volume-prefixed on API 29+ and absolute below it.
                case DirectoryKey.EXPORT:
                    {
                        var os = Build.VERSION.SdkInt;
                        if ((int)os >= 29)
                        {
                            path = ImagePathUtils.PathCombine(PicturesDirPath, AppDirName);
                            path = "external_primary://" + path;
                        }
                        else
                        {
                            path = System.IO.Path.Combine(PicturesDirPath, AppDirName);
                        }
                        break;
                    }
                case DirectoryKey.ExternalSecondary:
                    {
                        var os = Build.VERSION.SdkInt;
                        // From API 29 this key has no path and returns null; below it the result
                        // is the external storage root as an absolute path.
                        if ((int)os >= 29)
                        {
                            // getExternalStorageDirectory は取得不可
                            path = null;
                        }
                        else
                        {
                            path = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                        }
                        break;
                    }
                case DirectoryKey.PrinterLog:
                    path = System.IO.Path.Combine(DocumentsDirPath, PrinterLogDirName);
                    break;
                // PlaceOnCommand has no fixed directory and always yields null.
                case DirectoryKey.PlaceOnCommand:
                    path = null;
                    break;
            }

            return path;
        }

        /// <summary>
        /// パスを元に、存在しない「追記文字を加えた」パスを取得する
        /// </summary>
        /// <param name="path">重複しないように判定するパス</param>
        /// <returns>ファイルが存在しない場合は、指定されたパス
        ///          ファイルが存在する場合は、すでに存在しないパス</returns>
        public string UniquePath(string path)
        {
            // A null or empty path is rejected before any API-level check, so it throws
            // InvalidDataException even on devices where the rest of the method is unsupported.
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }

            var os = Build.VERSION.SdkInt;
            // Only API 29+ with a path accepted by IsExternalPath is handled; every other
            // combination falls through to NotImplementedPathExDependOSAPIException at the end.
            if ((int)os >= 29)
            {
                if (ImagePathUtils.IsExternalPath(path))
                {
                    // 対象ボリューム内で使用できる可能性がある写真のパス指定条件
                    var imageSelection = ImagePathUtils.GetSupportImageSelection();
                    // Item1 is the selection clause and Item2 its arguments; both are spliced into
                    // the query below, so a missing clause or a null argument list is treated as
                    // invalid data.
                    if (string.IsNullOrEmpty(imageSelection.Item1) || imageSelection.Item2 == null)
                    {
                        throw new InvalidDataException(nameof(imageSelection));
                    }

                    string volumeName;
                    string relativePath;
                    // Splits off the volume name, which may be empty, from the path relative to
                    // it; the volume is used only as an extra query filter and to rebuild the
                    // returned path.
                    ImagePathUtils.SeparateVolumeFromRelativePath(path, out volumeName, out relativePath);

                    // 検索対象はディレクトリまでなので、辞書更新すべきファイル名を分離する
                    string parentDir;
                    string fileName;
                    ImagePathUtils.SeparateDirAndFileNameFromPath(relativePath, out parentDir, out fileName);

                    // ファイル名を拡張子とその他に分離する
                    var fileNameWithoutSuffix = System.IO.Path.GetFileNameWithoutExtension(fileName);
                    // Base name and extension are taken once from the original name, so every
                    // renamed candidate grows from the same base, e.g. photo.jpg becomes
                    // photo_1.jpg, then photo_2.jpg, never photo_1_1.jpg.
                    var fileExtension = System.IO.Path.GetExtension(fileName);

                    using (var imageUri = MediaStore.Images.Media.ExternalContentUri)
                    {
                        ICursor cursor = null;
                        try
                        {
                            try
                            {
                                string relativePathSelection = "relative_path = ?";
                                // The supported-image clause is parenthesised before AND so that
                                // OR terms inside it cannot bind to the relative_path condition.
                                string findDbSelection = $"({imageSelection.Item1}) AND {relativePathSelection}";

                                // 同じファイル名・RelativePathで候補取得不可チェック
                                var findDbSelectionArgs = new List<string>(imageSelection.Item2) { parentDir };
                                if (!string.IsNullOrEmpty(volumeName))
                                {
                                    string volumeNameSelection = "volume_name = ?";
                                    findDbSelection = $"({findDbSelection}) AND {volumeNameSelection}";
                                    findDbSelectionArgs.Add(volumeName);
                                }

                                // Fetches the image rows in the same folder; no sort order is
                                // passed, so rows come in whatever order the provider returns.
                                cursor = Application.Context.ContentResolver.Query
                                    (imageUri, null, findDbSelection, findDbSelectionArgs.ToArray(), null, null);
                            }
                            catch (global::Android.OS.OperationCanceledException e)
                            {
                                // A cancelled query is only logged; cursor stays null and the
                                // check below then returns the caller's path unchanged.
                                DebugLog.Error(this, e, "Android.OS.OperationCanceledException");
                            }

                            // Without a cursor, duplicates cannot be checked, so the original path
                            // is returned as-is instead of failing.
                            if (cursor == null)
                            {
                                //  対象候補ファイルが取得できないとき
                                return path;
                            }

                            // _{連番}について、対象ボリューム内の該当ファイル出現順で決定する
                            int num = 1;
                            // Each time the current candidate matches a row's display name, a new
                            // candidate is built and the scan restarts at the first row, so the
                            // loop ends only after a full pass with no match. Example: with rows
                            // photo.jpg and photo_1.jpg and input photo.jpg, pass one gives
                            // photo_1.jpg (num 2), pass two gives photo_2.jpg (num 3), and pass
                            // three finds nothing.
                            while (cursor.MoveToNext())
                            {
                                // 取得した対象ファイル名一覧を比較して、ファイル名が重ならない「連番_numバージョン」を探す
                                var columnIndex = cursor.GetColumnIndex(MediaStore.Images.Media.InterfaceConsts.DisplayName);
                                // Rows are skipped when the display-name column cannot be found.
                                if (columnIndex != -1) // 当該列のインデックスが取得できた場合のみ比較する
                                {
                                    var cursorFileName = cursor.GetString(columnIndex);
                                    if (!string.IsNullOrEmpty(cursorFileName) &&
                                        string.Equals(fileName, cursorFileName, StringComparison.OrdinalIgnoreCase)) // OSとDBで大文字小文字が違っても、ファイル名が重なるなら候補とする
                                    {
                                        if (!string.IsNullOrEmpty(fileExtension))
                                        {
                                            // The {1:D} format writes num as a plain decimal with
                                            // no padding, e.g. photo_12.jpg.
                                            fileName = string.Format("{0}_{1:D}{2}", fileNameWithoutSuffix, num, fileExtension);
                                        }
                                        else
                                        {
                                            // Names without an extension just get the suffix, e.g.
                                            // README becomes README_1.
                                            fileName = string.Format("{0}_{1:D}", fileNameWithoutSuffix, num);
                                        }

                                        // Keeps the counter from overflowing; reaching
                                        // int.MaxValue gives up with a null name, which makes the
                                        // method return null.
                                        if (++num >= int.MaxValue) // ファイル連番付けが int.MaxValue に到達したらNG
                                        {
                                            fileName = null;
                                            break;
                                        }

                                        // Rewinds to before the first row so MoveToNext begins a
                                        // fresh pass with the new candidate, since an earlier row
                                        // may already hold that name.
                                        cursor.MoveToPosition(-1);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Runs on every exit from the try, including the early return above,
                            // so the cursor is closed and released before any result is returned.
                            cursor?.Close();
                            cursor?.Dispose();
                        }

                        string exportPath = null;
                        // 見つかったファイル名があったら、volumeNameキーの直下にあるべきRelativePath・DisplayNameを作る
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            if (string.IsNullOrEmpty(volumeName))
                            {
                                exportPath = parentDir + fileName;
                            }
                            else
                            {
                                exportPath = volumeName + "://" + parentDir + fileName;
                            }
                        }
                        // Null when numbering gave up or when the path had no file name part.
                        return exportPath;
                    }
                }
            }

            throw new NotImplementedPathExDependOSAPIException();
        }

        /// <summary>
        /// Below API Q this is the absolute public Pictures path; from Q it is only the standard
        /// directory name, which GetDirectoryPath prefixes with the external volume.
        /// </summary>
        private string PicturesDirPath
        {
            get {
                string picturesDirPath = null;
                var os = Build.VERSION.SdkInt;
                if ((int)os >= (int)BuildVersionCodes.Q)
                {
                    picturesDirPath = global::Android.OS.Environment.DirectoryPictures;
                }
                else
                {
                    picturesDirPath = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
                }
                return picturesDirPath;
            }
        }
    }
}
