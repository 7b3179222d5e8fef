namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// Sort order applied by the IFileExDependOS enumeration methods.
    /// </summary>
    public enum OrderBy
    {
        CreationTimeAsc,
        CreationTimeDesc,
        FileNameAsc,
        FileNameDesc,
    }
}
