/*
 * Chooses which XAML data template draws each decoration item, and gives layout photo items an
 * image cache key. Both selectors test the item's runtime type in a fixed order and return the
 * template that XAML assigned for that type, falling back to StaticItemTemplate. One selector has
 * eight template slots and the other has five. The cache key factory maps a layout photo item to
 * the image form at its one-based index on its layout page, and uses that form's text as the key.
 */
using FFImageLoading.Forms;
using FENLEDEX.Common.Binding;
using FENLEDEX.Library.Layout;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.DecorationItem;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.Decoration
{
    public partial class DecorationItemTemplate : ResourceDictionary
    {
    }

    /// <summary>
    /// The key comes from the image form the bound item points to, not from the image source
    /// itself; any binding context other than a LayoutPhotoItem gets null.
    /// </summary>
    public class BaseLayoutCacheKeyFactory : ICacheKeyFactory
    {
        public string GetKey(ImageSource imageSource, object bindingContext)
        {
            // A null image source gets no key, whatever the binding context is.
            if (imageSource == null)
            {
                return null;
            }

            if (bindingContext is LayoutPhotoItem decorationItem)
            {
                try
                {
                    // Index is one-based: Index 3 on a page with three image forms passes this
                    // check and reads ImageForms[2], while Index 4 fails it and falls through to
                    // null.
                    if (!(decorationItem.LayoutPage is null) &&
                        decorationItem.Index <= decorationItem.LayoutPage.ImageForms.Count)
                    {
                        // An Index of zero or less passes the upper-bound check but makes this
                        // read throw; the catch below logs it and the method returns null.
                        ImageForm targetLayoutImage =
                            decorationItem.LayoutPage.ImageForms[decorationItem.Index - 1];
                        DebugLog.Verbose(this, "[BaseLayoutItem KEY]" + targetLayoutImage);
                        return targetLayoutImage.ToString();
                    }
                }
                catch (System.Exception e)
                {
                    // The exception is logged and not rethrown, so the caller gets null rather
                    // than an exception.
                    DebugLog.Error(this, e, "");
                }
            }

            return null;
        }
    }

    public class DecorationItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StampItemTemplate { get; set; }

        public DataTemplate TextItemTemplate { get; set; }

        public DataTemplate DateItemTemplate { get; set; }

        public DataTemplate StaticItemTemplate { get; set; }

        public DataTemplate LayoutPhotoItemTemplate { get; set; }

        public DataTemplate PaintItemTemplate { get; set; }

        public DataTemplate QrCodeItemTemplate { get; set; }

        public DataTemplate CornerItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is null)
            {
                return null;
            }

            // StaticItemTemplate is the default for any non-null item that matches none of the
            // tests below; the tests run in order and the first match wins.
            DataTemplate template = StaticItemTemplate;
            if (item is StampItem)
            {
                template = StampItemTemplate;
            }
            else if (item is TextItem)
            {
                template = TextItemTemplate;
            }
            else if (item is PaintItem)
            {
                template = PaintItemTemplate;
            }
            else if (item is LayoutPhotoItem)
            {
                template = LayoutPhotoItemTemplate;
            }
            else if (item is DateItem)
            {
                template = DateItemTemplate;
            }
            else if (item is QrCodeItem)
            {
                template = QrCodeItemTemplate;
            }
            else if (item is CornerItem)
            {
                template = CornerItemTemplate;
            }

            return template;
        }
    }

    /// <summary>
    /// Uses the same type-to-template scheme as DecorationItemTemplateSelector, but with five
    /// template slots and four type tests.
    /// </summary>
    public class DecorationOperationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StampItemTemplate { get; set; }

        public DataTemplate TextItemTemplate { get; set; }

        public DataTemplate StaticItemTemplate { get; set; }

        public DataTemplate LayoutPhotoItemTemplate { get; set; }

        public DataTemplate PaintItemTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item gets no template, not the static default.
            if (item is null)
            {
                return null;
            }

            // There are no date, QR code or corner cases here, so those items get
            // StaticItemTemplate unless they derive from a checked type.
            DataTemplate template = StaticItemTemplate;
            if (item is StampItem)
            {
                template = StampItemTemplate;
            }
            else if (item is TextItem)
            {
                template = TextItemTemplate;
            }
            else if (item is PaintItem)
            {
                template = PaintItemTemplate;
            }
            else if (item is LayoutPhotoItem)
            {
                template = LayoutPhotoItemTemplate;
            }

            return template;
        }
    }
}
