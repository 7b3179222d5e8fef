/*
 * A FlexLayout that fills itself from ItemsSource. Each item gets a view built from ItemTemplate
 * with the item as its BindingContext, plus a tap recognizer that writes the item to the two-way
 * SelectedItem. Children are rebuilt only when the ItemsSource property itself is set; the layout
 * does not watch changes inside the collection. Item widths come from ItemWidthRequest and are
 * applied both when children are created and again in OnSizeAllocated, because the layout may have
 * no width yet when they are created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls
{
    public class ExtendedFlexLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(ExtendedFlexLayout),
            null,
            BindingMode.OneWay,
            propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            "SelectedItem",
            typeof(object),
            typeof(ExtendedFlexLayout),
            null,
            BindingMode.TwoWay);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(ExtendedFlexLayout),
            null,
            BindingMode.OneWay);

        /// <summary>
        /// With the default of 0, ItemWidthRequest returns -1 and no child width is set, leaving
        /// sizing to FlexLayout.
        /// </summary>
        public static readonly BindableProperty ItemsPerRowProperty = BindableProperty.Create(
            "ItemsPerRow",
            typeof(int),
            typeof(ExtendedFlexLayout),
            0,
            BindingMode.OneWay);

        /// <summary>
        /// When true, a tap sets SelectedItem and then clears it to null at once, so tapping the
        /// same item again still produces a change.
        /// </summary>
        public static readonly BindableProperty CanReSelectProperty = BindableProperty.Create(
            "CanReSelect",
            typeof(bool),
            typeof(ExtendedFlexLayout),
            false,
            BindingMode.OneWay);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int ItemsPerRow
        {
            get => (int)GetValue(ItemsPerRowProperty);
            set => SetValue(ItemsPerRowProperty, value);
        }

        public bool CanReSelect
        {
            get => (bool)GetValue(CanReSelectProperty);
            set => SetValue(CanReSelectProperty, value);
        }

        /// <summary>
        /// Applies widths again once a real size is known, which covers children created while
        /// Bounds.Width was still 0.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // 描画可能
            if (0 < width && 0 < height)
            {
                foreach (View item in Children)
                {
                    double request = ItemWidthRequest(Bounds.Width, ItemsPerRow, item);
                    if (0 < request)
                    {
                        item.WidthRequest = request;
                    }
                }
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var enumerable = newVal as IEnumerable;
            var layout = (ExtendedFlexLayout)bindable;
            // Old children, and their tap handlers with them, are removed before the new ones are
            // built; a null or non-enumerable value leaves the layout empty.
            layout.Children.Clear();

            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    // Cellの取得
                    var view = layout.CreateChildView(item);

                    // 一行に表示する数から一つ分の幅を計算してセット
                    double wRequest = ItemWidthRequest(layout.Bounds.Width, layout.ItemsPerRow, view);
                    // If Bounds.Width is still 0 here, the request is -1 and setting the width is
                    // left to OnSizeAllocated.
                    if (0 < wRequest)
                    {
                        view.WidthRequest = wRequest;
                    }

                    var recognizer = new TapGestureRecognizer();
                    recognizer.Tapped += (s, e) =>
                    {
                        // Each handler captures its own item, because a C# foreach variable is
                        // fresh on each iteration.
                        layout.SelectedItem = item;

                        if (layout.CanReSelect)
                        {
                            layout.SelectedItem = null;
                        }
                    };
                    view.GestureRecognizers.Add(recognizer);

                    layout.Children.Add(view);
                }
            }
        }

        private View CreateChildView(object item)
        {
            // Values set on a DataTemplate are applied to the content it creates, so the new view
            // gets item as its BindingContext.
            ItemTemplate.SetValue(BindingContextProperty, item);
            return (View)ItemTemplate.CreateContent();
        }

        /// <summary>
        /// Divides the parent width by ItemsPerRow, truncates, then subtracts the horizontal
        /// margins: a width of 400, 3 per row and margins of 5 on each side give 133 - 10 = 123. A
        /// non-positive width or count returns -1, and callers ignore any result that is not above
        /// 0.
        /// </summary>
        private static double ItemWidthRequest(double parentwWidth, int itemsPerRow, View item)
        {
            double wRequest = -1;
            if (0 < parentwWidth && 0 < itemsPerRow)
            {
                // 幅をItem数で割る。小数点のゴミがあるので切り捨て
                double w = (int)Math.Truncate(parentwWidth / itemsPerRow);
                // Marginを引く
                w -= item.Margin.Left + item.Margin.Right;
                wRequest = w;
            }
            return wRequest;
        }
    }
}
