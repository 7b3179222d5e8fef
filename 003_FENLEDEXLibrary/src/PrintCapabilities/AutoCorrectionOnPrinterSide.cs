/*
 * Two values in declared order: Off is 0 and On is 1.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// プリンター側の自動補正
    /// </summary>
    public enum AutoCorrectionOnPrinterSide
    {
        Off,
        On,
    }
}
