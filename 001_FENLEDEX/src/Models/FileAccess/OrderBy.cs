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

        // Other spellings of the orders above, used by the platform code.
        CreateTimeAsc = CreationTimeAsc,
        CreateTimeDesc = CreationTimeDesc,
        NameAscending = FileNameAsc,
        NameDescending = FileNameDesc,

        AccessTimeAsc = FileNameDesc + 1,
        AccessTimeDesc,
        DateTakenAscending,
        DateTakenDescending,
        BY_DATE_DESC = DateTakenDescending,
    }
}
