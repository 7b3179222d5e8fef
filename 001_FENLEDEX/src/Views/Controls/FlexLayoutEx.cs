namespace FENLEDEX.Views.Controls
{
    /// <summary>
    /// The name the XAML and the pen-size layout use for ExtendedFlexLayout (item source,
    /// template, selection, items per row).
    /// </summary>
    public class FlexLayoutEx : ExtendedFlexLayout
    {
    }
}
