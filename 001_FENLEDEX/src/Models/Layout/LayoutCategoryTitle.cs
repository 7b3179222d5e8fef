/*
 * Maps each layout category to its localized title from the resource strings. Nine categories are
 * handled explicitly.
 */
using System;

namespace FENLEDEX.Models.Layout
{
    using Resources = FENLEDEX.Resources;
    using Library = FENLEDEX.Library;

    public static class LayoutCategoryTitle
    {
        public static string Get(Library.PrintCapabilities.LayoutCategory category)
        {
            // A category with no case below keeps this empty string, so an unlisted category
            // yields an empty title rather than an exception.
            var title = "";

            // A new category added to the enumeration without a matching case here returns the
            // empty title.
            switch (category)
            {
                case Library.PrintCapabilities.LayoutCategory.Single:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Single;
                    break;
                case Library.PrintCapabilities.LayoutCategory.Nup:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Nup;
                    break;
                case Library.PrintCapabilities.LayoutCategory.Bookmark:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Bookmark;
                    break;
                case Library.PrintCapabilities.LayoutCategory.Shuffle:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Shuffle;
                    break;
                case Library.PrintCapabilities.LayoutCategory.Combination:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Combination;
                    break;
                case Library.PrintCapabilities.LayoutCategory.IdPhoto:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_IdPhoto;
                    break;
                case Library.PrintCapabilities.LayoutCategory.Seal:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_Seal;
                    break;
                case Library.PrintCapabilities.LayoutCategory.SquareSingle:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_SquareSingle;
                    break;
                case Library.PrintCapabilities.LayoutCategory.SquareNup:
                    title = Resources.Localize.LocalizeStrings.gl_Layout_SquareNup;
                    break;
            }

            return title;
        }
    }
}
