/*
 * Frame decoration layer at layer level 6 that cannot be selected, because CanSelect assignments
 * are discarded. It turns CeilingContentSize on and IsReflectViewRectToOriginalRect off.
 */
namespace FENLEDEX.Models.Layout.DecorationItem
{
    /// <summary>
    /// 枠指定用フレーム
    /// </summary>
    public class FrameItem : Base.BaseDecorationItem
    {
        protected override bool CeilingContentSize => true;

        public override bool CanSelect
        {
            get => false;
            set { }
        }

        public override int LayerLevel => 6;

        protected override bool IsReflectViewRectToOriginalRect => false;

        public override bool DeleteOldLayer => true;

        public FrameItem() : base()
        {
        }
    }
}
