/*
 * Abstract base for overcoat layers. It holds the overcoat type, color type, print image name and
 * size, and related attributes, and it starts with both types at None. It cannot be selected, and
 * it reports not printable unless a subclass overrides IsPrintable.
 */
using FENLEDEX.Library.PrintCapabilities;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using System.Collections.Generic;
using System.Drawing;

namespace FENLEDEX.Models.Layout.DecorationItem
{
    public abstract class OvercoatItem : BaseDecorationItem
    {
        public IReadOnlyDictionary<AttributeKey, string> RelatedAttributes { get; set; }

        public OvercoatType OvercoatType { get; set; }

        public OvercoatColorType OvercoatColorType { get; set; }

        public virtual string PrintImageName { get; set; }

        public Size PrintImageSizeCP { get; set; }

        /// <summary>
        /// Assignments are ignored; the getter reports false here.
        /// </summary>
        public virtual bool IsPrintable { get => false; set { } }

        public OvercoatItem() : base()
        {
            this.OvercoatType = OvercoatType.None;
            this.OvercoatColorType = OvercoatColorType.None;
        }

        public override bool CanSelect { get => false; set { } }
        public override int LayerLevel => 0;

        public override bool DeleteOldLayer => true;
    }
}
