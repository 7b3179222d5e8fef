/*
 * Shows a color palette in which Transparent gets its own tappable view instead of a cell in the
 * flex layout. Setting ItemsSource splits Transparent entries out of the list handed to the
 * layout. Selection is kept in step both ways: SelectedItem pushes into the layout and toggles the
 * transparent check mark, and layout selection changes flow back through the PropertyChanged
 * handler.
 */
using FENLEDEX.Models.Layout;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPaletteView : ContentView
    {

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource),
                typeof(List<SelectableItem<Color>>),
                typeof(ColorPaletteView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((ColorPaletteView)bindable).ItemsSource = (List<SelectableItem<Color>>)newValue;
                });

        public List<SelectableItem<Color>> ItemsSource
        {
            get { return (List<SelectableItem<Color>>)GetValue(ItemsSourceProperty); }
            set
            {
                SetValue(ItemsSourceProperty, value);
                if (value != null)
                {
                    // Removes from a copy while iterating the original, which leaves the caller's
                    // list unchanged and avoids altering the collection being enumerated. Example:
                    // [Red, Transparent, Blue] gives the layout [Red, Blue] and shows
                    // TransparentView.
                    var copyCollection = new List<SelectableItem<Color>>(value);
                    bool exist = false;
                    foreach (var item in value)
                    {
                        if (item.Item.Equals(Color.Transparent))  
                        {
                            exist = true;
                            copyCollection.Remove(item);
                        }
                    }
                    PaletteFlexLayout.ItemsSource = copyCollection;
                    TransparentView.IsVisible = exist;
                }
            }
        }

        public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(nameof(SelectedItem),
            typeof(SelectableItem<Color>),
            typeof(ColorPaletteView),
            defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bindable, oldValue, newValue) =>
             {
                 ((ColorPaletteView)bindable).SelectedItem = (SelectableItem<Color>)newValue;
             });

        public SelectableItem<Color> SelectedItem
        {
            get { return (SelectableItem<Color>)GetValue(SelectedItemProperty); }
            set
            {
                // The layout receives the item even when it is Transparent, which the layout's own
                // list never contains.
                SetValue(SelectedItemProperty, value);
                PaletteFlexLayout.SelectedItem = value;
                // A null selection also hides the check mark.
                if (value != null && value.Item.Equals(Color.Transparent))
                {
                    TransparentCheckMark.IsVisible = true;
                    return;
                }
                TransparentCheckMark.IsVisible = false;
            }
        }
        public ColorPaletteView()
        {
            InitializeComponent();
            PaletteFlexLayout.PropertyChanged += PaletteFlexLayout_PropertyChanged;
        }

        private void PaletteFlexLayout_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var selectedLayout = (sender as FlexLayoutEx);
            if (selectedLayout == null)
            {
                return;
            }

            // Only selection changes on the layout are mirrored; other layout property changes are
            // ignored.
            if (e.PropertyName == "SelectedItem")
            {
                // The as-cast yields null for any item that is not a SelectableItem of Color,
                // which clears the selection and the check mark.
                SelectedItem = selectedLayout.SelectedItem as SelectableItem<Color>;
            }
        }

        private void OnTappedTransparentView(object sender, EventArgs e)
        {
            // A fresh instance is created on each tap, since Transparent entries were filtered out
            // of the layout's list.
            SelectedItem = new SelectableItem<Color>(Color.Transparent, true);
        }

    }
}
