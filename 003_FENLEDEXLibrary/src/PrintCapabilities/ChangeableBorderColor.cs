/*
 * Two values in declared order: False is 0 and True is 1.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 縁の色を変えられるかどうか
    /// </summary>
    public enum ChangeableBorderColor
    {
        False,
        True,
    }
}
