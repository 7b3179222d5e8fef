/*
 * Declares platform file operations alongside a per-path NeedsOSDependency test. They cover
 * existence checks, writing a file from a Stream, reading one as a Stream, deletion, directory
 * creation and removal, and extension-filtered listings in an OrderBy order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// The two listing methods differ in their result: one yields FileInfo objects, while the other
    /// returns a List of path strings and also takes a file-name suffix.
    /// </summary>
    public interface IFileExDependOS
    {
        bool NeedsOSDependency(string path);

        // Exists
        Boolean Exists(String path);

        // CreateFile
        void CreateFile(String filePath, System.IO.Stream stream);

        // Open
        Stream ReadFile(String filePath);

        // DeleteFile
        void DeleteFile(String filePath);

        // CreateDirectory
        void CreateDirectory(String dirPath);

        // DeleteDirectory
        void DeleteDirectory(String dirPath, Boolean isDeleteItSelf);

        // EnumerateFiles
        IEnumerable<FileInfo> EnumFilesInfo(string dirPath,
                                            SearchOption searchOption,
                                            IEnumerable<string> extensions,
                                            OrderBy sort);

        // EnumerateB2BFrames
        List<string> EnumB2BFrameFilesPath(string dirPath,
                                            SearchOption searchOption,
                                            IEnumerable<string> extensions,
                                            OrderBy sort,
                                            String fileNameSuffix);
    }
}
