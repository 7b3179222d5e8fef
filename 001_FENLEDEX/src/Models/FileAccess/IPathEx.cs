/*
 * Maps a DirectoryKey value to a directory path string.
 */
using FENLEDEX.Common;

namespace FENLEDEX.Models.FileAccess
{
    public interface IPathEx
    {
        string GetDirectoryPath(DirectoryKey key);
    }
}
