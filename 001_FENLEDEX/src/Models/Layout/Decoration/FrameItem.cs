/*
 * Frame decoration drawn at the Frame layer level. It cannot be selected and ignores assignments
 * to CanSelect. It rounds contents sizes up to whole units and does not write preview size or
 * offset changes back into the original-size values.
 */
using SkiaSharp;
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// フレームアイテム
    /// </summary>
    public class FrameItem : DecorationItem
    {
        protected override bool CeilingContentSize
        {
            get { return true; }
        }

        public override bool CanSelect
        {
            get { return false; }
            set { }
        }

        public override int LayerLevel => (int)DecorationLayerLevel.Frame;

        protected override bool IsReflectViewRectToOriginalRect => false;

        public override bool DeleteOldLayer
        {
            get { return true; }
        }
    }
}
