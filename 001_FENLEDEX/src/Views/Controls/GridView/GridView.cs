/*
 * Extends ListView with grid layout settings and command hooks that a platform renderer drives.
 * For taps, long presses and zoom-button taps, the Invoke methods pass only the index to the bound
 * command after CanExecute. An appearing cell is raised as GridItemAppearing with both the item
 * and the index. Spacing, Padding, MinimumItemSize, IsScrollToBottom and Aspect are only stored
 * here.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Controls.GridView
{
    /// <summary>
    /// Grid of photo (or print history) thumbnails over ItemsSource. The platform renderer lays
    /// the cells out and reports taps, long presses, zoom-button taps and appearing cells through
    /// the Invoke... methods, which run the bound commands with the item's index in ItemsSource.
    /// </summary>
    public class GridView : ListView
    {
        /// <summary>
        /// Display order of the items. Normal/Ascending keeps the source order; Reverse/Descending
        /// shows the last item first.
        /// </summary>
        public enum GridViewSortOrder
        {
            /// <summary>
            /// Ascending and Descending are aliases with the same numeric values, so Normal equals
            /// Ascending and Reverse equals Descending. A switch therefore cannot list both names
            /// of a pair as separate cases.
            /// </summary>
            Normal = 0,
            Reverse = 1,
            Ascending = Normal,
            Descending = Reverse,
        }

        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create(nameof(Spacing), typeof(double), typeof(GridView), 0d);

        public static readonly BindableProperty PaddingProperty =
            BindableProperty.Create(nameof(Padding), typeof(double), typeof(GridView), 0d);

        public static readonly BindableProperty MinimumItemSizeProperty =
            BindableProperty.Create(nameof(MinimumItemSize), typeof(double), typeof(GridView), 100d);

        public static readonly BindableProperty IsScrollToBottomProperty =
            BindableProperty.Create(nameof(IsScrollToBottom), typeof(bool), typeof(GridView), false);

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(GridView), Aspect.AspectFill);

        public static readonly BindableProperty SingleTappedProperty =
            BindableProperty.Create(nameof(SingleTapped), typeof(ICommand), typeof(GridView), null);

        public static readonly BindableProperty LongPressedProperty =
            BindableProperty.Create(nameof(LongPressed), typeof(ICommand), typeof(GridView), null);

        public static readonly BindableProperty ZoomBtnTappedProperty =
            BindableProperty.Create(nameof(ZoomBtnTapped), typeof(ICommand), typeof(GridView), null);

        /// <summary>
        /// The callback runs only when the stored value really changes. Setting Ascending while
        /// Normal is current raises nothing, because they are the same value.
        /// </summary>
        public static readonly BindableProperty SortOrderProperty =
            BindableProperty.Create(nameof(SortOrder), typeof(GridViewSortOrder), typeof(GridView), GridViewSortOrder.Normal,
                propertyChanged: (bindable, oldValue, newValue) => ((GridView)bindable).SortOrderChanged?.Invoke(bindable, EventArgs.Empty));

        /// <summary>Raised after SortOrder changes, so the renderer can redraw in the new order.</summary>
        public event EventHandler SortOrderChanged;

        /// <summary>Raised when the renderer shows a cell (item and its source index).</summary>
        public event EventHandler<ItemVisibilityEventArgs> GridItemAppearing;

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public double Padding
        {
            get { return (double)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public double MinimumItemSize
        {
            get { return (double)GetValue(MinimumItemSizeProperty); }
            set { SetValue(MinimumItemSizeProperty, value); }
        }

        public bool IsScrollToBottom
        {
            get { return (bool)GetValue(IsScrollToBottomProperty); }
            set { SetValue(IsScrollToBottomProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public ICommand SingleTapped
        {
            get { return (ICommand)GetValue(SingleTappedProperty); }
            set { SetValue(SingleTappedProperty, value); }
        }

        public ICommand LongPressed
        {
            get { return (ICommand)GetValue(LongPressedProperty); }
            set { SetValue(LongPressedProperty, value); }
        }

        public ICommand ZoomBtnTapped
        {
            get { return (ICommand)GetValue(ZoomBtnTappedProperty); }
            set { SetValue(ZoomBtnTappedProperty, value); }
        }

        public GridViewSortOrder SortOrder
        {
            get { return (GridViewSortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        /// <summary>
        /// The sender and item arguments are ignored. The command gets the boxed int index, so its
        /// CanExecute and Execute must accept an int parameter.
        /// </summary>
        public void InvokeItemSelectedEvent(object sender, object item, int index)
        {
            ExecuteCommand(SingleTapped, index);
        }

        public void InvokeItemLongPressedEvent(object sender, object item, int index)
        {
            ExecuteCommand(LongPressed, index);
        }

        public void InvokeItemButtonTappedEvent(object sender, object item, int index)
        {
            ExecuteCommand(ZoomBtnTapped, index);
        }

        /// <summary>
        /// Unlike the other Invoke methods, this raises an event instead of running a command, and
        /// it passes this view as sender, not the caller's sender.
        /// </summary>
        public void InvokeItemAppearingEvent(object sender, object item, int index)
        {
            GridItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item, index));
        }

        /// <summary>
        /// A null command or a false CanExecute drops the gesture without any signal.
        /// </summary>
        private static void ExecuteCommand(ICommand command, int index)
        {
            if (command?.CanExecute(index) == true)
            {
                command.Execute(index);
            }
        }
    }
}
