/*
 * Chooses the template for each settings row from its CellItem.Type, returning whichever
 * DataTemplate was assigned to the matching property. A value with no matching case falls back to
 * the plain text template.
 */
using System;
using Xamarin.Forms;

namespace FENLEDEX.Models.CellItem
{
    /// <summary>
    /// A class that decides which TemplateView to display on the ListView surface depending on the data and displays it.
    /// </summary>
    public class CellItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextCellTemplate { get; set; }
        public DataTemplate TextDisclosureNextCellTemplate { get; set; }
        public DataTemplate TextDisclosureExternalLinkCellTemplate { get; set; }
        public DataTemplate SwitchCellTemplate { get; set; }
        public DataTemplate CheckCellTemplate { get; set; }

        public DataTemplate FontListCheckCellTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every bound item must be a CellItem; any other type makes this cast throw
            // InvalidCastException. A template property left unassigned returns null.
            switch (((CellItem)item).Type)
            {
                case CellItem.CellType.TextCell:
                    return TextCellTemplate;
                case CellItem.CellType.TextDisclosureNextCell:
                    return TextDisclosureNextCellTemplate;
                case CellItem.CellType.TextDisclosureExternalLinkCell:
                    return TextDisclosureExternalLinkCellTemplate;
                case CellItem.CellType.SwitchCell:
                    return SwitchCellTemplate;
                case CellItem.CellType.CheckCell:
                    return CheckCellTemplate;
                case CellItem.CellType.FontListCheckCell:
                    return FontListCheckCellTemplate;
                default:
                    return TextCellTemplate;
            }
        }
    }
}
