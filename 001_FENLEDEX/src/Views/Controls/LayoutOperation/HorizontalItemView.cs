/*
 * Builds a horizontal row without a scroll bar by wrapping a private StackLayout in the
 * ScrollView. ItemsSource, ItemTemplate and Spacing are forwarded to that layout through
 * BindableLayout. Each child view the layout gains gets a tap recognizer that writes its
 * BindingContext into SelectedItem. Nothing here marks the selected view, so any highlighting has
 * to come from bindings in the templates.
 */
using System.Collections;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    /// <summary>
    /// Horizontally scrolling row with one view per ItemsSource element, made from ItemTemplate
    /// (a DataTemplateSelector works too). A tap on an item's view makes it the SelectedItem (two-way).
    /// </summary>
    public class HorizontalItemView : ScrollView
    {
        /// <summary>
        /// ItemsSource reaches the layout only through this change callback, so the layout picks up
        /// the collection each time the property is set.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalItemView), null,
                propertyChanged: (bindable, oldValue, newValue) => BindableLayout.SetItemsSource(((HorizontalItemView)bindable)._itemsLayout, (IEnumerable)newValue));

        /// <summary>
        /// A DataTemplateSelector is itself a DataTemplate, so one property carries both, and
        /// UpdateItemTemplate routes it to the matching BindableLayout setter.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalItemView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalItemView)bindable).UpdateItemTemplate((DataTemplate)newValue));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalItemView), null, BindingMode.TwoWay);

        /// <summary>
        /// Spacing defaults to 0 both here and in the layout's initializer, so the two agree before
        /// any value is set.
        /// </summary>
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(HorizontalItemView), 0d,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalItemView)bindable)._itemsLayout.Spacing = (double)newValue);

        private readonly StackLayout _itemsLayout;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public HorizontalItemView()
        {
            Orientation = ScrollOrientation.Horizontal;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            _itemsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            Content = _itemsLayout;
            // ChildAdded fires for every view added to the layout, including after ItemsSource is
            // replaced, so each new view gets its own recognizer. The lambda captures the view and
            // reads BindingContext at tap time, giving the item that view shows.
            _itemsLayout.ChildAdded += (sender, e) =>
            {
                var view = (View)e.Element;
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => SelectedItem = view.BindingContext) });
            };
        }

        private void UpdateItemTemplate(DataTemplate template)
        {
            if (template is DataTemplateSelector selector)
            {
                BindableLayout.SetItemTemplateSelector(_itemsLayout, selector);
            }
            else
            {
                BindableLayout.SetItemTemplate(_itemsLayout, template);
            }
        }
    }
}
