/*
 * Supplies the palettes for text, text background and paint colors, chosen by the current printer
 * type in the app's data model. Each palette is one of two fixed 24-entry lists; the background
 * palette also puts Transparent first. The choice is made on every call, so changing the printer
 * type changes what later callers receive.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FENLEDEX.Models.Layout
{
    public static class SupportColor
    {
        /// <summary>色一覧（共通、CP、QX） ※SPLを切り替えても同じ色</summary>
        private static readonly List<Color> _commonColorListQX = new List<Color>
        {
            Color.FromRgb(250, 235, 106),
            Color.FromRgb(185, 207, 60),
            Color.FromRgb(101, 172, 104),
            Color.FromRgb(146, 221, 247),
            Color.FromRgb(31, 69, 134),
            Color.FromRgb(130, 78, 152),
            Color.FromRgb(200, 59, 138),
            Color.FromRgb(198, 30, 49),
            Color.FromRgb(237, 139, 74),
            Color.FromRgb(112, 86, 73),
            Color.FromRgb(0, 0, 0),
            Color.FromRgb(119, 119, 119),
            Color.FromRgb(175, 175, 175),
            Color.FromRgb(255, 255, 255),
            Color.FromRgb(213, 229, 164),
            Color.FromRgb(202, 233, 236),
            Color.FromRgb(199, 174, 213),
            Color.FromRgb(237, 200, 207),
            Color.FromRgb(185, 124, 35),
            Color.FromRgb(2, 102, 5),
            Color.FromRgb(15, 35, 96),
            Color.FromRgb(69, 53, 118),
            Color.FromRgb(80, 50, 41),
            Color.FromRgb(116, 48, 49)
        };

        /// <summary>
        /// Same as the QX list except the 20th entry.
        /// </summary>
        private static readonly List<Color> _commonColorListCP = new List<Color>
        {
            Color.FromRgb(250, 235, 106),
            Color.FromRgb(185, 207, 60),
            Color.FromRgb(101, 172, 104),
            Color.FromRgb(146, 221, 247),
            Color.FromRgb(31, 69, 134),
            Color.FromRgb(130, 78, 152),
            Color.FromRgb(200, 59, 138),
            Color.FromRgb(198, 30, 49),
            Color.FromRgb(237, 139, 74),
            Color.FromRgb(112, 86, 73),
            Color.FromRgb(0, 0, 0),
            Color.FromRgb(119, 119, 119),
            Color.FromRgb(175, 175, 175),
            Color.FromRgb(255, 255, 255),
            Color.FromRgb(213, 229, 164),
            Color.FromRgb(202, 233, 236),
            Color.FromRgb(199, 174, 213),
            Color.FromRgb(237, 200, 207),
            Color.FromRgb(185, 124, 35),
            Color.FromRgb(46, 91, 41),
            Color.FromRgb(15, 35, 96),
            Color.FromRgb(69, 53, 118),
            Color.FromRgb(80, 50, 41),
            Color.FromRgb(116, 48, 49)
        };

        /// <summary>対応している色一覧</summary>
        public static List<Color> TextColorList()
        {
            // Returns the shared static list itself, not a copy, so callers must not modify it.
            return CurrentColorList();
        }
        /// <summary>対応している反転色一覧</summary>
        public static List<Color> TextBackgroundColorList()
        {
            // Copies the list before inserting, so the shared palette is untouched. Transparent
            // goes in at index 0, which shifts every color up one place: 24 colors become 25
            // entries.
            var backgroundColorList = new List<Color>(CurrentColorList());
            backgroundColorList.Insert(0, Color.Transparent);
            return backgroundColorList;
        }

        /// <summary>対応している色一覧</summary>
        public static List<Color> PaintColorList()
        {
            return CurrentColorList();
        }

        /// <summary>対応している色一覧</summary>
        private static List<Color> CurrentColorList()
        {
            // QX uses its own list. CP, Unknown and any other value fall back to the CP list.
            switch (App.ApplicationCurrentDataModel.PrinterDataModel.CurrentPrinterType)
            {
                case Library.Constants.PrinterTypeConstans.PrinterType.QX:
                    return _commonColorListQX;

                case Library.Constants.PrinterTypeConstans.PrinterType.CP:
                case Library.Constants.PrinterTypeConstans.PrinterType.Unknown:
                default:
                    return _commonColorListCP;
            }
        }
    }
}
