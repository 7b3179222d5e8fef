/*
 * Four font kinds, named like IUIInfo's four font-name properties, with values 0 to 3.
 */
namespace FENLEDEX.Models.Layout
{
    public enum FontCellId
    {
        Sanserif,
        Cursive,
        Monospace,
        Verdana,
    }
}
