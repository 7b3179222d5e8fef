/*
 * Keys for directories that the platform path code resolves, with alias names that share the
 * values of earlier members.
 */
namespace FENLEDEX.Models.FileAccess
{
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

        // Other spellings of the directories above, used by the platform code.
        Documents = MyDocuments,
        Print = PrintHistory,
        PrintHistoryCP = PrintHistory,
        TmpPrintHistory = TmpHistory,
        PrinterCp = PrinterCP,
        CloudLinkService = CloudLinkServices,
        CloudLinkDownloadImage = CloudLinkDownloadImages,
        ExternalPrimary = ExternalPrimaryStorage,

        /// <summary>
        /// The explicit +1 is needed: without it DownloadImage would follow ExternalPrimary (12)
        /// and take 13, colliding with PrinterLog; with it the new keys run from 15 to 22.
        /// </summary>
        DownloadImage = TmpVoiceInteraction + 1,
        MediaStorageRoot,
        ExternalSecondary,
        PlaceOnCommand,
        ScopedInternalStrage,
        OpenFromOtherApp,
        Camera,
        EXPORT,
    }
}
