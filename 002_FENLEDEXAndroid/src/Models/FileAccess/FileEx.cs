using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using FENLEDEX.Android.Models.Photo;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENLEDEX.Android.Models.FileAccess
{
    /// <summary>
    /// Android向けファイル操作クラス
    /// </summary>
    public class FileEx : IFileEx
    {
        /// <summary>
        /// 指定したパスが存在しているかを取得する
        /// </summary>
        /// <returns>true: ある、false:ない。</returns>
        public bool Exists(string path)
        {
            // Starts false, so a path that is neither an existing file nor an existing directory
            // reports as absent; only the file system is consulted, not MediaStore.
            bool retVal = false;
            try
            {
                // 外部ストレージのファイル
                if (System.IO.File.Exists(path))
                {
                    retVal = true;
                }
                // 外部ストレージのフォルダ
                else if (System.IO.Directory.Exists(path))
                {
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                // Any exception from the checks is logged and reported as not existing, so callers
                // cannot tell a failed check from absence.
                DebugLog.Error(this, e);
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// ユニークな外部ストレージ上のファイルパスを取得する
        /// 既に、同じファイルが存在する場合、ファイル名の最後に"_XXXX(連番)”とする
        /// Ex. *.jpgがある場合、*_0001.jpgというファイル名にして返す
        /// </summary>
        public string UniquePath(string path)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(path)) { throw new InvalidDataException("path"); }

            string uniquePath = null;

            // PathEx is created here only to call IsExternalPath for the route choice.
            PathEx pathEx = new PathEx();
            if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }
            // AndroidQ以上かつ、外部PATHの場合(保存してからでは遅く、取りうる連番が多くて使えない)
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                pathEx.IsExternalPath(path))
            {
                // ExternalStorageのURIから、同じファイルパスがあるか
                // 探して連番を付けたファイル名を生成する。

                // 必要な情報を分解
                SeparateVolumeFromRelativePath(path, out string volumeName,
                                                     out string inputFilePath);

                SeparateDirAndFileNameFromPath(inputFilePath, out string dirName,
                                                              out string inputFileName);
                // Suffixed names are always built from the original base name and extension, so
                // repeated collisions give a_1.jpg, a_2.jpg rather than a_1_1.jpg.
                string div_filename = Path.GetFileNameWithoutExtension(inputFileName);
                string ext = Path.GetExtension(inputFileName);

                // 外部ストレージのURIから、同じファイル名が無いか探す
                // MediaStoreのパスは、relative_path = eg. .print/history/ というパスの中に、
                // そのパスから見たファイル名がdisplay_name eg.nm123.jpgというファイル名が格納されている。
                using (global::Android.Net.Uri queryUri = MediaStore.Images.Media.ExternalContentUri)
                {
                    ICursor cursor = null;
                    try
                    {
                        try
                        {
                            // 検索条件はボリューム名とDocuments以下のパスのみ
                            string selectionQuery = "relative_path LIKE ?";
                            // The LIKE prefix pattern also returns rows in subfolders of dirName,
                            // so the loop below still compares relative_path exactly.
                            List<string> selectionArgs = new List<string> { dirName + "%" };
                            // The volume condition is added only when the path named a volume,
                            // giving (relative_path LIKE ?) AND volume_name = ? with the arguments
                            // in the same order as the placeholders.
                            if (!string.IsNullOrEmpty(volumeName))
                            {
                                string volumeQuery = "volume_name = ?";
                                selectionQuery = "(" + selectionQuery + ") AND " + volumeQuery;
                                selectionArgs.Add(volumeName);
                            }
                            cursor = Application.Context.ContentResolver.Query(
                                queryUri,
                                null,
                                selectionQuery,
                                selectionArgs.ToArray(),
                                null,
                                null
                            );

                        }
                        catch (global::Android.OS.OperationCanceledException operationCanceledException)
                        {
                            // A cancelled query is only logged; the cursor stays null and the
                            // check below returns the input path.
                            DebugLog.Error(this, operationCanceledException, "Android.OS.OperationCanceledException");
                        }

                        // If the query produced no cursor, the original path is returned
                        // unchanged, without any collision check.
                        if (cursor == null)
                        {
                            // エラー時は同名のファイルがあっても知りません的な感じで戻す
                            return path;
                        }

                        // Counter for the numeric suffix; {1:D} has no width, so i = 1 gives
                        // a_1.jpg, not a_0001.jpg.
                        int i = 1;

                        // 同じフォルダに、同じファイル名があるかをイテレートで比較して調べる
                        while (cursor.MoveToNext())
                        {
                            string relativePath = cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.RelativePath));
                            string displayName = cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName));
                            // Both comparisons ignore case, so A.JPG in the same folder counts as
                            // a collision with a.jpg.
                            if (string.Equals(dirName, relativePath, StringComparison.OrdinalIgnoreCase) &&
                                string.Equals(inputFileName, displayName, StringComparison.OrdinalIgnoreCase))
                            {
                                // Trace with rows a.jpg and a_1.jpg in the folder: the scan hits
                                // a.jpg and switches to a_1.jpg, the rescan hits a_1.jpg and
                                // switches to a_2.jpg, and the next rescan finds no match, so
                                // a_2.jpg is kept.
                                inputFileName = string.Format("{0}_{1:D}{2}", div_filename, i, ext);
                                // After each rename the cursor is rewound to before the first row,
                                // because the new name may match a row already passed; each
                                // collision therefore costs a full rescan of the result set.
                                i++;
                                if (i > int.MaxValue)
                                {
                                    inputFileName = null;
                                    // iが被る確率は、API制限かかるんじゃないか？的な感じ
                                    break;
                                }
                                // 移動しておく
                                cursor.MoveToPosition(-1);
                            }
                        }
                    }
                    finally
                    {
                        // The cursor is closed and disposed on every exit from the try block.
                        if (cursor != null)
                        {
                            cursor.Close();
                        }
                        cursor?.Dispose();
                    }
                    // The result keeps the volume prefix when one was given; without one it is
                    // rebuilt from dirName, which has no leading separator, so /Pictures/a.jpg
                    // comes back as Pictures/a.jpg.
                    if (!string.IsNullOrEmpty(inputFileName))
                    {
                        // ボリューム名（外部ストレージ名）が存在する場合（Android.OS.Build.VERSION.SDK_INT >= 29(Q?)以上）は、外部ストレージ名 + "://"をファイルパスの先頭に付与する。
                        uniquePath = (string.IsNullOrEmpty(volumeName)) ? 
                                                dirName + inputFileName :
                                                volumeName + "://" + dirName + inputFileName;
                    }
                    
                }
            }
            else
            {
                //SDcardの場合（必ず上限が来るが、単体では問題が無い)

                if (!Exists(path))
                {
                    // On the file-system route, a path that does not exist yet is returned as
                    // given.
                    return path;
                }

                int i = 1;
                string testPath = path;

                while (Exists(testPath))
                {
                    // i is incremented before the first candidate is built, so the first suffix
                    // tried is _2: for /sd/a.jpg with /sd/a_2.jpg also taken, the result is
                    // /sd/a_3.jpg.
                    i++;
                    if (i > int.MaxValue)
                    {
                        testPath = null;
                        // iが被る確率は、API制限かかるんじゃないか？的な感じ
                        break;
                    }
                    string dirName;
                    // Directory, base name and extension are taken from the original path each
                    // time, so candidates never pile up suffixes.
                    dirName = Path.GetDirectoryName(path);
                    string div_filename = Path.GetFileNameWithoutExtension(path);
                    string ext = Path.GetExtension(path);
                    string testFileName = string.Format("{0}_{1:D}{2}", div_filename, i, ext);
                    if (!string.IsNullOrEmpty(testFileName))
                    {
                        testPath = Path.Combine(dirName, testFileName);
                    }
                }
                // testPath is the first candidate for which Exists returned false; because Exists
                // also returns false when its check throws, a candidate can be chosen after a
                // failed check.
                if (!string.IsNullOrEmpty(testPath))
                {
                    uniquePath = testPath;
                }
            }

            return uniquePath;
        }

        /// <summary>
        /// 指定したフォルダ内のファイル情報を列挙する
        /// </summary>
        public IEnumerable<FileInfo> EnumFilesInfo(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(dirPath)) { throw new InvalidDataException("dirPath"); }

            // This method reads only the file system; MediaStore-bound directories on Android Q
            // and later are refused.
            try
            {
                PathEx pathEx = new PathEx();
                if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }

                IEnumerable<FileInfo> fileInfos = null;
                // AndroidQ以上かつ、外部PATHの場合
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(dirPath))
                {
                    // Thrown inside the try, so the rejection is logged by the handler below
                    // before it reaches the caller.
                    throw new InvalidDataException("dirPath");
                }
                else
                {
                    // *.* lists every file, and the filter keeps those whose Extension (which
                    // includes the dot) ends with one of the given strings, ignoring case, so both
                    // jpg and .jpg match photo.JPG; an empty extensions list keeps nothing.
                    fileInfos = (new DirectoryInfo(dirPath)).EnumerateFiles("*.*", searchOption).Where(info =>
                    {
                        return extensions.Any(x => info.Extension.EndsWith(x, StringComparison.OrdinalIgnoreCase));
                    });
                }
                // 要素0はnull
                if (!fileInfos.Any())
                {
                    // An empty result is returned as null, not as an empty sequence; Any walks the
                    // directory once here, and the returned query walks it again when the caller
                    // enumerates it.
                    return null;
                }

                // The sorted query is returned unevaluated, so scanning and sorting happen when
                // the caller iterates, and errors raised then are outside this method's handler.
                // Time orders read each file's creation or last access time during sorting, and
                // any other value falls back to creation time ascending.
                switch (sort)
                {
                    case OrderBy.CreateTimeDesc:
                        return fileInfos.OrderByDescending(info => File.GetCreationTime(info.FullName));
                    case OrderBy.AccessTimeAsc:
                        return fileInfos.OrderBy(info => File.GetLastAccessTime(info.FullName));
                    case OrderBy.AccessTimeDesc:
                        return fileInfos.OrderByDescending(info => File.GetLastAccessTime(info.FullName));
                    case OrderBy.FileNameAsc:
                        return fileInfos.OrderBy(info => info.Name);
                    case OrderBy.FileNameDesc:
                        return fileInfos.OrderByDescending(info => info.Name);
                    case OrderBy.CreateTimeAsc:
                    default:
                        return fileInfos.OrderBy(info => File.GetCreationTime(info.FullName));
                }
            }
            catch (Exception e)
            {
                // Logged without a source object and rethrown unchanged.
                DebugLog.Error(null, e);
                throw;
            }
        }

        /// <summary>
        /// 指定したフォルダ内のファイル情報を列挙する(パスのみ）
        /// </summary>
        public List<string> EnumFilesPath(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort, string fileNameSuffix)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(dirPath)) { throw new InvalidDataException("dirPath"); }

            List<string> filePathList = new List<string>();

            // AndroidQ未満かつ、フォルダが無ければ探索不要。
            if ((Build.VERSION.SdkInt < BuildVersionCodes.Q) && (!Exists(dirPath)))
            {
                // Before Q a missing folder yields an empty list. On Q and later this shortcut is
                // skipped, so a missing non-external folder reaches DirectoryInfo.EnumerateFiles,
                // which throws DirectoryNotFoundException; the handler logs and rethrows it.
                return filePathList;
            }

            try
            {
                PathEx pathEx = new PathEx();
                if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }

                // AndroidQ以上かつ、external管理下の場合
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(dirPath))
                {
                    string fileName;
                    int index;
                    int length;
                    // QueryOfFilePath receives dirPath, searchOption, extensions and sort, so this
                    // loop applies only the suffix filter and keeps the order of the returned
                    // paths.
                    LocalPhotoProvider provider = new LocalPhotoProvider();
                    if (provider == null) { throw new Exception("LocalPhotoProvider Allocation Failed."); }
                    foreach (string filePath in provider.QueryOfFilePath(dirPath, searchOption, extensions, sort))
                    {
                        fileName = filePath;
                        length = filePath.Length;
                        // The name is the text after the last separator; with no separator
                        // LastIndexOf gives -1, index becomes 0 and the whole string is the name,
                        // e.g. Pictures/App/a_s.jpg gives a_s.jpg.
                        index = filePath.LastIndexOf(Path.DirectorySeparatorChar) + 1;
                        length = length - index;
                        fileName = fileName.Substring(index, length);
                        // With fileNameSuffix _s, a_s.jpg is kept and a.jpg dropped, because the
                        // test uses the name without its extension and ignores case; a null or
                        // empty suffix keeps every path.
                        if (string.IsNullOrEmpty(fileNameSuffix) || Path.GetFileNameWithoutExtension(fileName).EndsWith(fileNameSuffix, StringComparison.OrdinalIgnoreCase))
                        {
                            filePathList.Add(filePath);
                        }
                    }
                }
                else
                {
                    //画像のファイルパスを持ってくる
                    IEnumerable<FileInfo> enumerateNormalFiles = null;
                    IEnumerable<FileInfo> enumerateSortFiles = null;
                    enumerateNormalFiles = (new DirectoryInfo(dirPath)).EnumerateFiles("*.*", searchOption).Where(info =>
                    {
                        return extensions.Any(x => info.Extension.EndsWith(x, StringComparison.OrdinalIgnoreCase));
                    });

                    // 要素0はnull
                    if (!enumerateNormalFiles.Any())
                    {
                        // On this route an empty match returns null, unlike the empty list
                        // returned by the early exit above.
                        return null;
                    }

                    // Unlike EnumFilesInfo, the sorted sequence is consumed inside this method, so
                    // scanning and sorting errors fall within this try and are logged.
                    switch (sort)
                    {
                        case OrderBy.CreateTimeDesc:
                            enumerateSortFiles = enumerateNormalFiles.OrderByDescending(info => File.GetCreationTime(info.FullName));
                            break;
                        case OrderBy.AccessTimeAsc:
                            enumerateSortFiles = enumerateNormalFiles.OrderBy(info => File.GetLastAccessTime(info.FullName));
                            break;
                        case OrderBy.AccessTimeDesc:
                            enumerateSortFiles = enumerateNormalFiles.OrderByDescending(info => File.GetLastAccessTime(info.FullName));
                            break;
                        case OrderBy.FileNameAsc:
                            enumerateSortFiles = enumerateNormalFiles.OrderBy(info => info.Name);
                            break;
                        case OrderBy.FileNameDesc:
                            enumerateSortFiles = enumerateNormalFiles.OrderByDescending(info => info.Name);
                            break;
                        case OrderBy.CreateTimeAsc:
                        default:
                            enumerateSortFiles = enumerateNormalFiles.OrderBy(info => File.GetCreationTime(info.FullName));
                            break;
                    }

                    // ソート終了したファイルリストのイテレートで
                    // ファイルパスを取得する。
                    foreach (FileInfo info in enumerateSortFiles)
                    {
                        // Same suffix rule as the MediaStore route, applied while walking the
                        // sorted sequence, so the list keeps the chosen order.
                        if (string.IsNullOrEmpty(fileNameSuffix) || Path.GetFileNameWithoutExtension(info.Name).EndsWith(fileNameSuffix, StringComparison.OrdinalIgnoreCase))
                        {
                            filePathList.Add(info.FullName);
                        }
                    }
                }
                return filePathList;
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                throw;
            }
        }

        /// <summary>
        /// 指定したパスにファイルを作成する
        /// </summary>
        public void CreateFile(string filePath, Stream stream)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(filePath)) { throw new InvalidDataException("filePath"); }
            // Reading Length needs a seekable stream, and a zero-length stream is rejected;
            // copying starts at the stream's current position, so a stream already read to its end
            // writes nothing.
            if (stream.Length <= 0) { throw new InvalidDataException("stream"); }

            try
            {
                PathEx pathEx = new PathEx();
                if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }
                // AndroidQ以上かつ、外部PATHの場合
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(filePath))
                {
                    // 相対フォルダ、ファイル名、外部ストレージ名を分解
                    SeparateVolumeFromRelativePath(filePath, out string volumeName,
                                                        out string inputFilePath);
                    // dirName becomes the row's relative_path and fileName its display_name.
                    SeparateDirAndFileNameFromPath(inputFilePath, out string dirName,
                                                                    out string fileName);

                    // JPEG形式のファイル用のmimeType追加
                    string mimeType = "image/jpeg";

                    // Every file written this way is registered as image/jpeg whatever its
                    // extension.
                    using (var values = new ContentValues())
                    {
                        values.Put(MediaStore.MediaColumns.RelativePath, dirName);
                        values.Put(MediaStore.MediaColumns.DisplayName, fileName);
                        values.Put(MediaStore.MediaColumns.MimeType, mimeType);
                        // The row is inserted as pending, so other apps do not see it until its
                        // bytes are written; the same ContentValues are reused afterwards with
                        // IsPending cleared for the Update.
                        values.Put(MediaStore.MediaColumns.IsPending, true);

                        // Rows created here always go to the external_primary volume.
                        using (global::Android.Net.Uri valuesUri = MediaStore.Images.Media.GetContentUri("external_primary"))
                        {
                            using (global::Android.Net.Uri uri = Application.Context.ContentResolver.Insert(valuesUri, values))
                            {
                                using (System.IO.Stream dstStream = Application.Context.ContentResolver.OpenOutputStream(uri))
                                {
                                    // If CopyTo throws, the Update is skipped and the row stays
                                    // pending; the exception is logged and rethrown below.
                                    stream.CopyTo(dstStream);
                                    values.Put(MediaStore.MediaColumns.IsPending, false);
                                    Application.Context.ContentResolver.Update(uri, values, null, null);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // FileMode.Create truncates and overwrites any existing file at filePath.
                    using (FileStream fs = new FileStream(filePath, FileMode.Create, System.IO.FileAccess.Write))
                    {
                        stream.CopyTo(fs);
                    }
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                throw;
            }
        }

        /// <summary>
        /// 指定したパスのファイルを読み込みStreamとして返す
        /// </summary>
        public Stream ReadFile(string filePath)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(filePath)) { throw new InvalidDataException("filePath"); }

            try
            {
                PathEx pathEx = new PathEx();
                if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }
                // AndroidQ以上かつ、外部PATHの場合
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(filePath))
                {
                    // GetImageStream returns null when no MediaStore row matches, so this route
                    // can return null.
                    return GetImageStream(filePath);
                }
                else
                {
                    // The caller owns the returned stream and must dispose it.
                    return System.IO.File.OpenRead(filePath);
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                throw;
            }
        }

        /// <summary>
        /// 指定したパスのファイルを削除する
        /// </summary>
        public void DeleteFile(string filePath)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(filePath)) { return; }

            // Only System.IO is used, whatever form the path has; failures are logged and
            // swallowed, so callers get no signal that the file remains.
            try
            {
                System.IO.File.Delete(filePath);
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
            }
        }

        /// <summary>
        /// 指定したパスにフォルダを作成する
        /// </summary>
        public void CreateDirectory(string dirPath)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(dirPath)) { throw new InvalidDataException("dirPath"); }
            try
            {
                // Creates any missing parent folders and does nothing if the folder already
                // exists; errors are logged and rethrown.
                System.IO.Directory.CreateDirectory(dirPath);
            }
            catch (Exception e)
            {
                DebugLog.Error(null, e);
                throw;
            }
        }

        /// <summary>
        /// 指定したパスのフォルダ自体またはフォルダ内のファイルを削除する
        /// </summary>
        public void DeleteDirectory(string dirPath, bool isDeleteItSelf)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(dirPath)) { return; }
            try
            {
                // Files directly inside dirPath are deleted first, then each subfolder with its
                // contents, which leaves dirPath empty.
                foreach (string itemFilePath in System.IO.Directory.EnumerateFiles(dirPath))
                {
                    System.IO.File.Delete(itemFilePath);
                }
                foreach (string itemDirPath in System.IO.Directory.EnumerateDirectories(dirPath))
                {
                    System.IO.Directory.Delete(itemDirPath, true);
                }

                if (isDeleteItSelf)
                {
                    // Directory.Delete without the recursive flag succeeds only on an empty
                    // folder, which the two loops above produce.
                    System.IO.Directory.Delete(dirPath);
                }
            }
            catch (Exception e)
            {
                // Any failure stops the remaining deletions and is only logged, so the folder can
                // be left partly emptied.
                DebugLog.Error(null, e);
            }
        }

        /// <summary>
        /// 指定したパスのファイルをコピーを作成する
        /// </summary>
        public void Copy(string srcPath, string destPath)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(srcPath)) { throw new InvalidDataException("srcPath"); }
            if (string.IsNullOrEmpty(destPath)) { throw new InvalidDataException("destPath"); }

            PathEx pathEx = new PathEx();
            if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }

            // The source comes from MediaStore through GetImageStream for an external path on Q or
            // later; otherwise it is a file opened with FileShare.ReadWrite so others may keep it
            // open for writing. The using disposes the source on both routes, and with no catch
            // here, errors reach the caller without logging.
            using (Stream srcStream = Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                                        pathEx.IsExternalPath(srcPath) ? GetImageStream(srcPath) : System.IO.File.Open(srcPath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
            {
                // AndroidQ以上かつ、外部PATHの場合
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(destPath))
                {
                    // 相対フォルダ、ファイル名、外部ストレージ名を分解
                    SeparateVolumeFromRelativePath(destPath, out string volumeName,
                                                        out string inputFilePath);
                    // As in CreateFile, the destination becomes a pending image/jpeg row on
                    // external_primary, which is released once the bytes are copied.
                    SeparateDirAndFileNameFromPath(inputFilePath, out string dirName,
                                                                    out string fileName);

                    // JPEG形式のファイル用のmimeType追加
                    string mimeType = "image/jpeg";

                    using (var values = new ContentValues())
                    {
                        values.Put(MediaStore.MediaColumns.RelativePath, dirName);
                        values.Put(MediaStore.MediaColumns.DisplayName, fileName);
                        values.Put(MediaStore.MediaColumns.MimeType, mimeType);
                        values.Put(MediaStore.MediaColumns.IsPending, true);

                        using (global::Android.Net.Uri valuesUri = MediaStore.Images.Media.GetContentUri("external_primary"))
                        {
                            using (global::Android.Net.Uri uri = Application.Context.ContentResolver.Insert(valuesUri, values))
                            {
                                using (System.IO.Stream dstStream = Application.Context.ContentResolver.OpenOutputStream(uri))
                                {
                                    srcStream.CopyTo(dstStream);
                                    values.Put(MediaStore.MediaColumns.IsPending, false);
                                    Application.Context.ContentResolver.Update(uri, values, null, null);
                                    // Returning from inside the using blocks means the file-system
                                    // copy below runs only for non-external destinations.
                                    return;
                                }
                            }
                        }
                    }
                }
                // 以下外部PATHでない場合
                using (FileStream dstStream = System.IO.File.Create(destPath))
                {
                    // File.Create overwrites any existing destination file.
                    srcStream.CopyTo(dstStream);
                }
            }
        }

        /// <summary>
        /// 指定したパスのファイルをStreamで返す
        /// </summary>
        public Stream GetImageStream(string path)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(path)) { throw new InvalidDataException("path"); }

            string selection;
            List<string> selectionArgs = new List<string>();
            // queryUri is disposed in finally, so it is only assigned from the URI properties
            // below and never returned.
            global::Android.Net.Uri queryUri = null;
            ICursor cursor = null;
            try
            {
                // 必要な情報を分解
                SeparateVolumeFromRelativePath(path, out string volumeName,
                                                     out string inputFilePath);
                SeparateDirAndFileNameFromPath(inputFilePath, out string dirName,
                                                              out string inputFileName);
                PathEx pathEx = new PathEx();
                if (pathEx == null) { throw new Exception("PathEx Allocation Failed."); }

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q &&
                    pathEx.IsExternalPath(path))
                {
                    selection = "relative_path LIKE ?";
                    // The LIKE prefix also matches subfolders, so the loop below compares folder
                    // and name exactly.
                    selectionArgs.Add(dirName + "%");
                    queryUri = MediaStore.Images.Media.GetContentUri("external");
                    if (!string.IsNullOrEmpty(volumeName))
                    {
                        string volumeQuery = "volume_name = ?";
                        selection = "(" + selection + ") AND " + volumeQuery;
                        selectionArgs.Add(volumeName);
                    }
                }
                else
                {
                    // Outside the external route, rows are filtered on the _data column with the
                    // same dirName prefix.
                    selection = "_data LIKE ?";
                    selectionArgs.Add(dirName + "%");
                    queryUri = MediaStore.Images.Media.ExternalContentUri;
                }

                cursor = Application.Context.ContentResolver.Query(
                            queryUri,
                            null,
                            selection,
                            selectionArgs.ToArray(),
                            null,
                            null
                         );

                Stream retStream = null;
                // The first row whose display name and folder both match, ignoring case, is
                // opened; if none match, null is returned.
                while (cursor.MoveToNext())
                {
                    string displayName = cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.DisplayName));
                    String relativePath;
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        relativePath = cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.RelativePath));
                        // A trailing separator is added when missing so relative_path can equal
                        // dirName, which always ends in one: Pictures/App becomes Pictures/App/.
                        if (!relativePath.EndsWith(Path.DirectorySeparatorChar))
                        {
                            relativePath += Path.DirectorySeparatorChar;
                        }
                    }
                    else
                    {
                        // Before Q the folder is taken from the row's _data path through
                        // GetDirectoryName.
                        relativePath = Path.GetDirectoryName(cursor.GetString(cursor.GetColumnIndex(MediaStore.MediaColumns.Data)));
                    }
                    if (string.Equals(inputFileName, displayName, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(dirName, relativePath, StringComparison.OrdinalIgnoreCase))
                    {
                        var id = cursor.GetLong(cursor.GetColumnIndex(BaseColumns.Id));
                        // The content URI is the query URI with the row's _id appended; the stream
                        // opened from it belongs to the caller.
                        using (global::Android.Net.Uri uri = ContentUris.WithAppendedId(queryUri, Convert.ToInt64(id)))
                        {
                            retStream = Application.Context.ContentResolver.OpenInputStream(uri);
                        }
                        break;
                    }
                }

                return retStream;
            }
            finally
            {
                // Cleanup runs on every exit, including when no row matched.
                queryUri?.Dispose();
                if (cursor != null)
                {
                    cursor.Close();
                }
                cursor?.Dispose();
            }
        }

        /// <summary>
        /// 相対パスから外部ストレージ名とそれ以下のパスに分解する
        /// </summary>
        private static void SeparateVolumeFromRelativePath(string path,
                                                           out string volumeName,
                                                           out string pathWithoutVolumeName)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(path)) { throw new ArgumentException("path"); }

            // The defaults describe a path without a volume prefix.
            volumeName = null;
            pathWithoutVolumeName = path;

            // 外部ストレージ名は、"external" + "://" = "external://" を探す
            string splitChar = "://";
            int index = path.IndexOf(splitChar);
            if (0 < index)
            {
                volumeName = path.Substring(0, index);
                int length = path.Length;
                index += splitChar.Length;
                length = length - index;
                pathWithoutVolumeName = path.Substring(index, length);
            }
            else
            {
                // external:// が無いと想定
                pathWithoutVolumeName = path;
            }

            // [戻り値と想定の返信]
            if (string.IsNullOrEmpty(pathWithoutVolumeName)) { throw new InvalidDataException("pathWithoutVolumeName"); }
        }

        /// <summary>
        /// パスからフォルダ名とファイル名に分解する
        /// </summary>
        private static void SeparateDirAndFileNameFromPath(string path,
                                                           out string dirName,
                                                           out string fileName)
        {
            // [引数チェック]
            if (string.IsNullOrEmpty(path)) { throw new ArgumentException("path"); }

            int index = path.LastIndexOf(Path.DirectorySeparatorChar);
            // A path whose last character is a separator has no file name and is rejected.
            if (path.Length - 1 <= index)
            {
                throw new InvalidDataException("path");
            }
            // ルートディレクトリにファイル存在
            if (index == -1 || index == 0)
            {
                // With no separator or only a leading one, the folder is the root separator: a.jpg
                // and /a.jpg both give / and a.jpg.
                dirName = Path.DirectorySeparatorChar.ToString();
                fileName = path.TrimStart(Path.DirectorySeparatorChar);
            }
            else
            {
                // フォルダとファイル名に分解する
                dirName = path.Substring(0, index);
                // Leading separators are removed and one trailing separator is added, the form
                // compared against relative_path elsewhere: Pictures/App/a.jpg and
                // /Pictures/App/a.jpg both give Pictures/App/ and a.jpg.
                dirName = dirName.TrimStart(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

                string tmp = path;
                int length = path.Length;
                length = length - index;
                // The substring starts at the separator itself, which the next trim removes.
                fileName = tmp.Substring(index, length);

                fileName = fileName.TrimStart(Path.DirectorySeparatorChar);
            }

            // [戻り値と想定の返信]
            if (string.IsNullOrEmpty(dirName)) { throw new InvalidDataException("dirName"); }
            if (string.IsNullOrEmpty(fileName)) { throw new InvalidDataException("fileName"); }
        }
    }
}
