/*
 * Overcoat layer at level 2 that is printable only when neither its overcoat type nor its overcoat
 * color type is None.
 */
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class OvercoatImageItem : OvercoatItem
    {
        public override bool IsPrintable
        {
            get => this.OvercoatType != OvercoatType.None && this.OvercoatColorType != OvercoatColorType.None;
        }

        public override int LayerLevel => 2;

        public OvercoatImageItem() : base()
        {
        }
    }
}
