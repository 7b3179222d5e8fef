/*
 * Date order choice: None (0), then the Ymd, Mdy and Dmy orders.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum DateType
    {
        None,
        Ymd,
        Mdy,
        Dmy,
    }
}
