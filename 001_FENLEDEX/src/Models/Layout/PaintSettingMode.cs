/*
 * Paint editing modes, with None as the zero default among eight members.
 */
namespace FENLEDEX.Models.Layout
{
    public enum PaintSettingMode
    {
        None,
        SelectItem,
        NomalPen,
        BurredPen,
        EraserPen,
        MoveTopMost,
        MoveBackMost,
        Clear,
    }
}
