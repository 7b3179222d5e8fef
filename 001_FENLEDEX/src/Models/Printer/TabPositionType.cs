/*
 * Names the four sides where a tab can sit; Bottom is 0, the default.
 */
namespace FENLEDEX.Models.Printer
{
    public enum TabPositionType {
        Bottom,
        Top,
        Left,
        Right,
    }
}
