/*
 * Five sizes numbered by order, from None at 0 to Largest at 4.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 角丸の大きさ
    /// </summary>
    public enum CornerRadius
    {
        None,
        Small,
        Medium,
        Large,
        Largest,
    }
}
