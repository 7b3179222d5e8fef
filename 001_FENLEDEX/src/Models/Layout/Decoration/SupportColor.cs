/*
 * Supplies the colour choices for text, text background and painting. All of them come from one
 * list of 13 colours built in the static constructor.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout.Decoration
{
    public static class SupportColor
    {
        private static List<Color> _commonColorList;

        /// <summary>
        /// Returns the shared list itself. PaintColorList returns the same instance, so a change
        /// made through either shows in both.
        /// </summary>
        public static List<Color> TextColorList()
        {
            return _commonColorList;
        }

        /// <summary>
        /// Copies the shared list and puts Transparent first, giving 14 entries while leaving the
        /// shared list as it was.
        /// </summary>
        public static List<Color> TextBackgroundColorList()
        {
            var colors = new List<Color>(_commonColorList);
            colors.Insert(0, Color.Transparent);
            return colors;
        }

        public static List<Color> PaintColorList()
        {
            return _commonColorList;
        }

        static SupportColor()
        {
            _commonColorList = new List<Color>()
            {
                Color.FromRgb(237, 200, 207),
                Color.FromRgb(198, 30, 49),
                Color.FromRgb(237, 139, 74),
                Color.FromRgb(250, 235, 106),
                Color.FromRgb(213, 229, 164),
                Color.FromRgb(101, 172, 104),
                Color.FromRgb(202, 233, 236),
                Color.FromRgb(15, 35, 96),
                Color.FromRgb(199, 174, 213),
                Color.FromRgb(116, 48, 49),
                Color.FromRgb(0, 0, 0),
                Color.FromRgb(175, 175, 175),
                Color.FromRgb(255, 255, 255)
            };
        }
    }
}
