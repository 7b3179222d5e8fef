namespace FENLEDEX.Models.Layout.DecorationItem.Base
{
    /// <summary>
    /// Base of the decoration items of this folder: the decoration item of Models.Layout.Decoration
    /// (position, size, rotation, selection, image, drawing into the print), which the items
    /// override.
    /// </summary>
    public abstract class BaseDecorationItem : global::FENLEDEX.Models.Layout.Decoration.DecorationItem
    {
        protected BaseDecorationItem() : base()
        {
        }
    }
}
