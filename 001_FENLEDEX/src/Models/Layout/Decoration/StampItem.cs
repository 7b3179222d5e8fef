/*
 * Stamp decoration built on BaseDecorationItem and drawn at the DecorationImage layer level.
 * DeleteOldLayer returns false, where the frame, overcoat and paint items return true.
 */
using FENLEDEX.Constants;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Models.Layout.Decoration;
using Xamarin.Forms;
using SkiaSharp;

namespace FENLEDEX.Models.Layout.Decoration
{
    /// <summary>
    /// アイテムアイテム
    /// </summary>
    public class StampItem : BaseDecorationItem
    {
        public override int LayerLevel => (int)DecorationLayerLevel.DecorationImage;
        public override bool DeleteOldLayer
        {
            get { return false; }
        }
    }
}
