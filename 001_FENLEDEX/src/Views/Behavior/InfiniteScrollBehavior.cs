/*
 * Watches item appearance on a ListView, and on a GridView also its grid item event. It runs
 * LoadMoreCommand when the item coming into view is the last element of ItemsSource. The command's
 * CanExecute decides whether another load may start.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace FENLEDEX.Views.Behavior
{
    /// <summary>
    /// Runs LoadMoreCommand when the last item of the list (or photo grid) appears, so the next
    /// page of items can be fetched.
    /// </summary>
    public class InfiniteScrollBehavior : BaseBindingBehavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScrollBehavior), null);

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.ItemAppearing += OnItemAppearing;
            // A GridView raises GridItemAppearing for its cells, so both events feed the same
            // handler, and detaching removes both subscriptions.
            if (bindable is Controls.GridView.GridView gridView)
            {
                gridView.GridItemAppearing += OnItemAppearing;
            }
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.ItemAppearing -= OnItemAppearing;
            if (bindable is Controls.GridView.GridView gridView)
            {
                gridView.GridItemAppearing -= OnItemAppearing;
            }
            base.OnDetachingFrom(bindable);
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = AssociatedObject?.ItemsSource as IEnumerable;
            if (items == null || e.Item == null)
            {
                return;
            }
            // This enumerates the whole source to find its last element. With items A, B and C, C
            // appearing matches by reference and triggers the load, while A or B does nothing. An
            // empty source gives null and never triggers.
            var last = items.Cast<object>().LastOrDefault();
            if (last != null && ReferenceEquals(last, e.Item) && LoadMoreCommand?.CanExecute(null) == true)
            {
                LoadMoreCommand.Execute(null);
            }
        }
    }
}
