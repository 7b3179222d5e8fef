/*
 * None (0) means unset and differs from False; the other names are aliases of True or False.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    /// <summary>
    /// 縁付き/縁無しかどうかを明示する情報
    /// </summary>
    public enum Borderless
    {
        None,
        False,
        True,
        On = True,
        ON = True,
        OFF = False,
        YES = True,
        NO = False,
    }
}
