/*
 * Offers three positions for laying out date glyphs: Start (0), Center and End.
 */
namespace FENLEDEX.Library.DateGlyphs
{
    public enum DateLayoutPosition
    {
        Start,
        Center,
        End
    }
}
