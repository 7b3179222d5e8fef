using FENLEDEX.Library.Log;
using System;
using System.IO;
using Xamarin.Forms;
using System.Resources;
using FENLEDEX.Resources.Localize;

namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// Implements an OS-specific path providing accessor library used by FENLEDEX
    /// </summary>
    public static class PathEx
    {
        /// <summary>
        /// Get the system path for FENLEDEX app directory.
        /// </summary>
        /// <param name="key">Directory key for whose file path is gotten</param>
        /// <returns>空文字列ではない有効なファイルパス</returns>
        public static string GetDirectoryPath(DirectoryKey key)
        {
            // The path comes from the platform service alone, so there is no shared fallback as
            // there is in FileEx.
            return DependencyService.Get<IPathExDependOS>().GetDirectoryPath(key);
        }
        /// <summary>
        /// Returns an unused file path. When a possible candidate is found, a sequential number appended to the specified file name is returned.
        /// </summary>
        /// <param name="path">File path indicating the subject of the survey</param>
        /// <returns>If the argument file path is not available, return that path. If already in use, return the path with the serial number added at the end of the file name. Return null if no unused path could be found.</returns>
        public static string UniquePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidDataException(nameof(path));
            }

            try
            {
                IPathExDependOS pathExDependOS = DependencyService.Get<IPathExDependOS>();
                if (pathExDependOS.NeedsOSDependency(path))
                {
                    return pathExDependOS.UniquePath(path);
                }

                string uniquePath = path;
                // If the path is unused it is returned as is, with no number added.
                if (FileEx.Exists(path))
                {
                    /* the path is already used. */
                    const int MAX = int.MaxValue;
                    // Numbering starts at 2, because id is incremented before the first candidate.
                    // For example, "a.jpg" becomes "a_2.jpg", then "a_3.jpg".
                    int id = 1;
                    uniquePath = path;
                    string fileDir = Path.GetDirectoryName(path);
                    // A bare file name with no folder part is rejected, but only once it is found
                    // to exist.
                    if (string.IsNullOrEmpty(fileDir))
                    {
                        throw new InvalidDataException(nameof(path));
                    }
                    // Each candidate is built from the original name, not the previous candidate,
                    // so suffixes never stack up as "a_2_3".
                    while (FileEx.Exists(uniquePath))
                    {
                        id++;
                        // If every number below int.MaxValue is taken, the loop gives up and
                        // returns null.
                        if (id >= MAX)
                        {
                            uniquePath = null;
                            break;
                        }
                        string fileNameBase = Path.GetFileNameWithoutExtension(path);
                        string extension = Path.GetExtension(path);
                        string fileName;
                        if (!string.IsNullOrEmpty(extension))
                        {
                            fileName = $"{fileNameBase}_{id:D}{extension}";
                        }
                        else
                        {
                            fileName = $"{fileNameBase}_{id:D}"; /* The file extension is empty. */
                        }
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            uniquePath = Path.Combine(fileDir, fileName);
                        }
                    }
                }

                if (false == string.IsNullOrEmpty(uniquePath))
                {
                    return uniquePath;
                }
                // Callers must handle null, which means no free name could be found.
                return null;
            }
            catch (Exception ex)
            {
                DebugLog.Error(null, ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Exception thrown when an OS-dependent path API is not implemented.
    /// </summary>
    public class NotImplementedPathExDependOSAPIException : Exception
    {
        public NotImplementedPathExDependOSAPIException() : base(string.Format("❌ FENLEDEX-DependentOS-API is not implemented."))
        {
        }
    }
}
