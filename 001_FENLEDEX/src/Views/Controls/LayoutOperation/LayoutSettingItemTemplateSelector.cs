/*
 * Chooses a template for each list item. A null item gets no template, a LayoutOperationItem whose
 * IsTextButton is true gets TextTemplate, and anything else gets NormalTemplate.
 */
using Xamarin.Forms;
using FENLEDEX.Models.Layout.LayoutSettingItem;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    public class LayoutSettingItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
            {
                return null;
            }

            LayoutOperationItem targetItem = item as LayoutOperationItem;
            if (targetItem == null)
            {
                // Items of any other type fall back to NormalTemplate rather than null.
                return NormalTemplate;
            }

            if (targetItem.IsTextButton)
            {
                return TextTemplate;
            }

            return NormalTemplate;
        }
    }
}
