/*
 * Lays out one view per item of a bound list in a grid inside a scroll view, filling each row left
 * to right with ColomnNum equal-width columns before starting the next row. Setting ItemsSource
 * tears down and rebuilds the grid from ItemTemplate, binding each created view to its item and
 * attaching a tap handler. A tap sets SelectedItem and then runs Command with the item.
 * SelectedItem and SelectedIndex keep each other in step by searching the grid's children for a
 * matching binding context, and spacing and margin values are copied onto the inner grid when they
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
namespace FENLEDEX.Views.Controls
{
    public class GridTemplateView : ScrollView
    {
        /// <summary>
        /// The change callback sends values set through bindings, styles or XAML back into the CLR
        /// setter; for ColomnNum that setter does nothing more, so a new count only takes effect at
        /// the next ItemsSource rebuild.
        /// </summary>
        public static readonly BindableProperty ColomnNumProperty = BindableProperty.Create("ColomnNum", typeof(int), typeof(GridTemplateView), 1, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((GridTemplateView)bindable).ColomnNum = (int)newValue;
        });
        /// <summary>
        /// Calling the CLR setter from the callback is what pushes a bound margin onto the inner
        /// grid; the second SetValue carries an equal value, so it raises no further change.
        /// </summary>
        public static readonly BindableProperty InnerMarginProperty = BindableProperty.Create("InnerMargin", typeof(Thickness), typeof(GridTemplateView), new Thickness(0, 0, 0, 0), BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((GridTemplateView)bindable).InnerMargin = (Thickness)newValue;
        });
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create("RowSpacing", typeof(double), typeof(GridTemplateView), 0.0, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((GridTemplateView)bindable).RowSpacing = (double)newValue;
        });
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create("ColumnSpacing", typeof(double), typeof(GridTemplateView), 0.0, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue)
        {
            ((GridTemplateView)bindable).ColumnSpacing = (double)newValue;
        });

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(GridTemplateView), null, BindingMode.TwoWay);
        /// <summary>
        /// The grid is rebuilt in the changed callback; the changing callback runs before the new
        /// list is stored.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create<GridTemplateView, IList>(
                view => view.ItemsSource,
                null,
                BindingMode.OneWay,
                null,
                (bindableObject, oldValue, newValue) =>
                {
                    ((GridTemplateView)bindableObject).ItemsSourceChanged(bindableObject, oldValue, newValue);
                },
                (bindableObject, oldValue, newValue) =>
                {
                    ((GridTemplateView)bindableObject).ItemsSourceChanging();
                });
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create<GridTemplateView, object>(
                view => view.SelectedItem,
                default(object),
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => ((GridTemplateView)bindable).UpdateSelectedIndex());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create<GridTemplateView, int>(
                carousel => carousel.SelectedIndex,
                0,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) => ((GridTemplateView)bindable).UpdateSelectedItem());

        /// <summary>
        /// The grid is the scroll view's content and the only store of item views; Children exposes
        /// its collection, so selection lookups index the same views that the rebuild creates.
        /// </summary>
        private readonly Grid _grid;
        /// <summary>
        /// Position within the current grid row, passed to the grid as the column.
        /// </summary>
        private int _rowCount;
        /// <summary>
        /// Index of the grid row currently being filled.
        /// </summary>
        private int _columnCount;
        public IList<View> Children => _grid.Children;
        public int ColomnNum 
        {
            get
            {
                return (int)GetValue(ColomnNumProperty);
            }
            set
            {
                SetValue(ColomnNumProperty, value);
            }
        }
        public Thickness InnerMargin
        {
            get
            {
                return (Thickness)GetValue(InnerMarginProperty);
            }
            set
            {
                SetValue(InnerMarginProperty, value);
                _grid.Margin = value;
            }
        }
        public ICommand Command 
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
        public double RowSpacing
        {
            get
            {
                return (double)GetValue(RowSpacingProperty);
            }
            set
            {
                SetValue(RowSpacingProperty, value);
                _grid.RowSpacing = value;
            }
        }
        public double ColumnSpacing
        {
            get
            {
                return (double)GetValue(ColumnSpacingProperty);
            }
            set
            {
                SetValue(ColumnSpacingProperty, value);
                _grid.ColumnSpacing = value;
            }
        }
        public IList ItemsSource
        {
            get
            {
                return (IList)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }
        /// <summary>
        /// Must be set before ItemsSource, because the rebuild calls CreateContent on it for every
        /// item and casts the result to View.
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }
        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }
        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }
        public GridTemplateView()
        {
            _grid = new Grid();
            Content = _grid;
        }
        void ItemsSourceChanging()
        {
            IList oldValue = ItemsSource;
        }
        /// <summary>
        /// Clears children, rows and columns, then walks newValue once; an empty list leaves an
        /// empty grid.
        /// </summary>
        void ItemsSourceChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            // A null source returns before the clear, so the views from the previous list stay in
            // place.
            if (ItemsSource == null)
                return;
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
            _grid.ColumnDefinitions.Clear();
            _rowCount = 0;
            _columnCount = 0;

            foreach (var item in newValue)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The handler reads the item from the tapped view's BindingContext, and setting
                // SelectedItem first also updates SelectedIndex before Command runs.
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    var tappedItem = ((View)s).BindingContext;
                    SelectedItem = tappedItem;
                    // Command receives the tapped item as its parameter and runs only when
                    // CanExecute returns true for it.
                    if (Command != null && Command.CanExecute(tappedItem))
                        Command.Execute(tappedItem);
                };
                // A new row starts on the first item and whenever the current row already holds
                // ColomnNum views, so ColomnNum must be at least 1 because it is used as a
                // divisor. With ColomnNum 3 and seven items, items 0 to 2 fill row 0, items 3 to 5
                // fill row 1, and item 6 starts row 2, giving three Auto-height rows.
                if (_rowCount == 0 || _rowCount % ColomnNum == 0)
                {
                    _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    if (_rowCount == 0)
                    {
                        // Columns are created only on the first item, so every row shares the same
                        // ColomnNum star-width columns.
                        for (var i = 0; i < ColomnNum; i++)
                        {
                            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        }
                    }
                    else
                    {
                        _columnCount++;
                        _rowCount = 0;
                    }
                }
                var count = newValue.Count;
                var row = count / ColomnNum;
                view.GestureRecognizers.Add(tapGestureRecognizer);
                // Grid.Children.Add takes left and then top, so _rowCount is the column and
                // _columnCount is the row.
                _grid.Children.Add(view, _rowCount, _columnCount);
                _rowCount++;
            }
        }
        /// <summary>
        /// Uses IndexOf to find SelectedItem among the children's binding contexts, giving -1 when
        /// it is absent. Storing the result in SelectedIndex triggers UpdateSelectedItem, which
        /// writes back an equal item or null, and the loop ends once the values stop changing.
        /// </summary>
        void UpdateSelectedIndex()
        {
            // Skips the lookup when the selected item is the control's own BindingContext.
            if (SelectedItem == BindingContext)
                return;
            var index = SelectedIndex = Children.Select(c => c.BindingContext).ToList().IndexOf(SelectedItem);
            SelectedIndex = index;
        }
        void UpdateSelectedItem()
        {
            // An index of -1 or lower clears SelectedItem; an index at or above the child count is
            // outside Children.
            var view = SelectedIndex > -1 ? Children[SelectedIndex] : null;
            SelectedItem = view?.BindingContext;
        }
    }
}
