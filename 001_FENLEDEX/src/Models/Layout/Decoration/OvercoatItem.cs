/*
 * Overcoat decoration at the Overcoat layer level, the lowest one. It cannot be selected and
 * ignores assignments to CanSelect; otherwise it keeps the base item's sizing, with preview
 * changes reflected into original-size values.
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
    /// オーバーコート
    /// </summary>
    public class OvercoatItem : DecorationItem
    {
        public override bool CanSelect
        {
            get { return false; }
            set { }
        }

        public override int LayerLevel => (int) DecorationLayerLevel.Overcoat;

        public override bool DeleteOldLayer
        {
            get { return true; }
        }
    }
}
