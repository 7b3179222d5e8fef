/*
 * Landscape setting for paper; On is another name for True.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 用紙を横向きに使うかどうか
    /// </summary>
    public enum PaperTypeLandscape
    {
        False,
        True,
        Calendar,

        On = True,
    }
}
