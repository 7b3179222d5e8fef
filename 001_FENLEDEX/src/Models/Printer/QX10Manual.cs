/*
 * Lists the manual's menu sections, indexed from zero as Paper, Ink, Print, Charge.
 */
namespace FENLEDEX.Models.Printer
{
    public static class QX10Manual
    {
        public enum MenuIndex
        {
            Paper,
            Ink,
            Print,
            Charge
        };
    }
}
