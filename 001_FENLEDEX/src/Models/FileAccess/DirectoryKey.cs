namespace FENLEDEX.Models.FileAccess
{
    /// <summary>
    /// Each key is turned into a platform directory path by IPathExDependOS.GetDirectoryPath.
    /// </summary>
    public enum DirectoryKey
    {
        MyDocuments,
        PrintHistory,
        TmpHistory,
        PrinterCP,
        PrinterCP1500,
        PrinterQX10,
        CloudLinkServices,
        CloudLinkTerms,
        CloudLinkDownloadImages,
        TmpShare,
        B2BFrame,
        ExternalPrimaryStorageFENLEDEX,
        ExternalPrimaryStorage,
        PrinterLog,
        TmpVoiceInteraction,
    }
}
