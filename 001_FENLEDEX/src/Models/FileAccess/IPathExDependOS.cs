/*
 * Platform path hooks keyed by DirectoryKey, plus unique-path and per-path dependency checks.
 */
namespace FENLEDEX.Models.FileAccess
{
    public interface IPathExDependOS
    {
        bool NeedsOSDependency(string path);

        string GetDirectoryPath(DirectoryKey key);

        string UniquePath(string path);
    }
}
