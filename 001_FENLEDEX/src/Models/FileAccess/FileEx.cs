using FENLEDEX.Library.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// Implements file path / folder path accessor library that resolves branching of OS abstraction demands used by FENLEDEX
    /// </summary>
    public static class FileEx
    {
        /// <summary>
        /// Determines whether the specified path (file / folder) exists.
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>true if the path contains an existing file or directory; otherwise, false.</returns>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the given file / folder.</exception>
        public static bool Exists(string path)
        {
            // Null or empty paths report false rather than throwing, so callers can probe optional
            // paths without a guard.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            IFileExDependOS fileExDependOS;
            bool isExists = false;
            try
            {
                // The platform service decides per path whether the standard System.IO calls can
                // handle it; paths it claims never reach File or Directory below.
                fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(path))
                {
                    return fileExDependOS.Exists(path);
                }

                // A path counts as existing if it is either a file or a directory, so callers
                // cannot tell the two apart from this result.
                if ((File.Exists(path)))
                {
                    isExists = true;
                }
                else if ((Directory.Exists(path)))
                {
                    isExists = true;
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                isExists = false;
            }
            return isExists;
        }

        /// <summary>
        /// Create a new file.
        /// If the file already exists, the existing file will be deleted and recreated.
        /// </summary>
        /// <param name="filePath">Name of the file to create</param>
        /// <param name="stream">Stream data to write to file</param>
        /// <exception cref="FileNotFoundException">Thrown when the file does not exist on the specified path.</exception>
        /// <exception cref="IOException">Thrown when there are network problems or other I/O failures</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory corresponding to the specified file path does not exist.</exception>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the file.</exception>
        public static void CreateFile(string filePath, Stream stream)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            // Empty streams are rejected, so this method never creates a zero-length file. Length
            // must be supported by the stream, or this line throws outside the try block and
            // nothing is logged.
            if (stream.Length <= 0)
            {
                throw new InvalidDataException(nameof(stream));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(filePath))
                {
                    fileExDependOS.CreateFile(filePath, stream);
                    return;
                }

                // FileMode.Create truncates an existing file, so a failure partway through the
                // copy leaves a partial file where the old one was.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, System.IO.FileAccess.Write))
                {
                    // The copy starts from the stream's current position, so a stream that has
                    // already been read must be rewound by the caller first.
                    stream.CopyTo(fileStream);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Open the file of the specified path with read-only permissions and return the FileStream object.
        /// </summary>
        /// <param name="filePath">Name of the file to read</param>
        /// <returns>A read-only new file stream.</returns>
        /// <exception cref="FileNotFoundException">Thrown when the file does not exist on the specified path.</exception>
        /// <exception cref="IOException">Thrown when there are network problems or other I/O failures</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory corresponding to the specified file path does not exist.</exception>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the file.</exception>
        public static Stream ReadFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(filePath))
                {
                    return fileExDependOS.ReadFile(filePath);
                }
                // The caller owns the returned stream and must dispose it.
                return File.OpenRead(filePath); /* When File.Exists(fullPath) becomes False, an Exception may occur internally.*/
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the specified file. Note that no exception is thrown if the specified file does not exist.
        /// </summary>
        /// <param name="filePath">Name of the file to delete</param>
        /// <exception cref="IOException">Thrown when there are network problems or other I/O failures</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory corresponding to the specified file path does not exist.</exception>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the given file.</exception>
        public static void DeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new InvalidDataException(nameof(filePath));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(filePath))
                {
                    fileExDependOS.DeleteFile(filePath);
                    return;
                }
                // File.Delete does nothing when the file is missing, but it throws if the parent
                // directory is missing.
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Create a directory (create the directory recursively if it does not exist)
        /// </summary>
        /// <param name="dirPath">Path of directory to create</param>
        /// <exception cref="IOException">Thrown when there are network problems or other I/O failures</exception>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the given file.</exception>
        public static void CreateDirectory(string dirPath)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(dirPath))
                {
                    fileExDependOS.CreateDirectory(dirPath);
                    return;
                }
                // Directory.CreateDirectory creates every missing parent folder and does nothing
                // if the folder already exists.
                Directory.CreateDirectory(dirPath);
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Delete the specified directory
        /// </summary>
        /// <param name="dirPath">Paths of directories to delete</param>
        /// <param name="isDeleteItSelf">Whether or not to delete the directory itself specified in the argument</param>
        /// <exception cref="FileNotFoundException">Thrown when the file does not exist on the specified path.</exception>
        /// <exception cref="IOException">Thrown when there are network problems or other I/O failures</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown when the directory corresponding to the specified file path does not exist.</exception>
        /// <exception cref="PermissionException">Thrown when the app does not have permission to access the file / folder.</exception>
        public static void DeleteDirectory(string dirPath, bool isDeleteItSelf)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(dirPath))
                {
                    fileExDependOS.DeleteDirectory(dirPath, isDeleteItSelf);
                    return;
                }

                /* delete all file */
                foreach (string filename in Directory.EnumerateFiles(dirPath))
                {
                    File.Delete(filename);
                }

                /* Delete subdirectories and their contents recursively. */
                foreach (string subDir in Directory.EnumerateDirectories(dirPath))
                {
                    Directory.Delete(subDir, true);
                }

                if (isDeleteItSelf)
                {
                    // This is a non-recursive delete, which only succeeds because the two loops
                    // above have already emptied the folder.
                    Directory.Delete(dirPath);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Get a list of files in the directory.
        /// </summary>
        /// <param name="dirPath">Directory to search. This string is not case sensitive.</param>
        /// <param name="searchOption">One of the SearchOption values that specifies whether the search operation should include only the current directory or all subdirectories.</param>
        /// <param name="extensions">An IEnumerable object containing the search pattern.</param>
        /// <param name="sort">Sorting criteria of returned FileInfo list</param>
        /// <returns>An IEnumerable object of the FileInfo that represents the files in the specified directory and subdirectory that match the specified search pattern. Return null when no result is found.</returns>
        /// <exception cref="IOException">I/O exceptions such as network errors.</exception>
        public static IEnumerable<FileInfo> EnumFilesInfo(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }
            if (null == extensions)
            {
                throw new InvalidDataException(nameof(extensions));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(dirPath))
                {
                    return fileExDependOS.EnumFilesInfo(dirPath, searchOption, extensions, sort);
                }

                // A missing folder returns null, not an empty sequence, so callers must null-check
                // the result.
                if (false == Exists(dirPath))
                {
                    return null;
                }
                // Extensions are matched by suffix with case ignored, so both ".jpg" and "jpg"
                // match "a.JPG". An empty extensions list matches no files.
                IEnumerable<FileInfo> enume = new DirectoryInfo(dirPath).EnumerateFiles("*.*", searchOption).Where(info => extensions.Any(x => info.Extension.EndsWith(x, StringComparison.OrdinalIgnoreCase)));
                // Any() runs the lazy query once, and the ordering below enumerates the folder
                // again. A file added or removed in between can change the result.
                if (false == enume.Any())
                {
                    return null;
                }

                switch (sort)
                {
                    case OrderBy.CreationTimeDesc:
                        // Sorting by creation time reads the time once per file per comparison, so
                        // it touches the disk many times on large folders.
                        return enume.OrderByDescending(info => File.GetCreationTime(info.FullName));
                    case OrderBy.FileNameAsc:
                        return enume.OrderBy(info => info.Name);
                    case OrderBy.FileNameDesc:
                        return enume.OrderByDescending(info => info.Name);
                    case OrderBy.CreationTimeAsc:
                    // Unknown sort values fall back to oldest-first by creation time.
                    default:
                        return enume.OrderBy(info => File.GetCreationTime(info.FullName));
                }
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }

        /// <summary>
        /// Get the list of file paths of the B2 frame in the directory.
        /// （Size 13 x 9 / W9H13）
        /// </summary>
        /// <param name="dirPath">Directory to search. This string is not case sensitive.</param>
        /// <param name="searchOption">One of the SearchOption values that specifies whether the search operation should include only the current directory or all subdirectories.</param>
        /// <param name="extensions">An IEnumerable object containing the search pattern.</param>
        /// <param name="sort">Sorting criteria of return values</param>
        /// <param name="fileNameSuffix">When using the B2 size size WxH, specify "WxH like"W9H13".</param>
        /// <returns>File list with full path. Returns an empty list if there are no files in the specified directory.</returns>
        /// <exception cref="IOException">I/O exceptions such as network errors.</exception>
        public static List<string> EnumB2BFrameFilesPath(string dirPath, SearchOption searchOption, IEnumerable<string> extensions, OrderBy sort, string fileNameSuffix)
        {
            if (string.IsNullOrEmpty(dirPath))
            {
                throw new InvalidDataException(nameof(dirPath));
            }
            if (string.IsNullOrEmpty(fileNameSuffix))
            {
                throw new InvalidDataException(nameof(fileNameSuffix));
            }

            try
            {
                IFileExDependOS fileExDependOS = DependencyService.Get<IFileExDependOS>();
                if (fileExDependOS.NeedsOSDependency(dirPath))
                {
                    return fileExDependOS.EnumB2BFrameFilesPath(dirPath, searchOption, extensions, sort, fileNameSuffix);
                }

                var list = new List<string>();
                if (false == Exists(dirPath))
                {
                    return list;
                }

                // EnumFilesInfo returns null when nothing matches, so the null is turned into an
                // empty sequence here. This keeps the promise to return an empty list rather than
                // null.
                foreach (var info in EnumFilesInfo(dirPath, searchOption, extensions, sort) ?? Enumerable.Empty<FileInfo>())
                {
                    // The suffix is compared against the name without its extension, with case
                    // ignored. For example, "card_w9h13.png" matches the suffix "W9H13".
                    if (Path.GetFileNameWithoutExtension(info.Name).EndsWith(fileNameSuffix, true, null))
                    {
                        /* find B2 frame file */
                        list.Add(info.FullName);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Exception thrown when an OS-dependent file API is not implemented.
    /// </summary>
    public class NotImplementedFileExDependOSAPIException : Exception
    {
        public NotImplementedFileExDependOSAPIException() : base(string.Format("❌ FENLEDEX-DependentOS-API is not implemented."))
        {
        }
    }
}
