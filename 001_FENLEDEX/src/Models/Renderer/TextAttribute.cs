/*
 * Groups the font kind, alignment, style, text color and background color that the text renderer
 * uses when measuring.
 */
using Xamarin.Forms;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Models.Renderer {
	public class TextAttribute {
		public FontKind FontFamily { get; set; }
		public FontAlign Align { get; set; }
		public FontStyle Style { get; set; }
		public Color TextColor { get; set; }
		public Color BackGroundColor { get; set; }
	}
}
