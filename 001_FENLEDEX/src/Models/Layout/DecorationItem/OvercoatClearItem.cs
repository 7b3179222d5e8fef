/*
 * Overcoat layer at level 0 whose PrintImageName setter discards assignments, so the inherited
 * value is never changed through the property.
 */
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public class OvercoatClearItem : OvercoatItem
    {
        public override string PrintImageName { get => base.PrintImageName; set { } }


        public override int LayerLevel => 0;


        public OvercoatClearItem() : base()
        {
        }
    }
}
