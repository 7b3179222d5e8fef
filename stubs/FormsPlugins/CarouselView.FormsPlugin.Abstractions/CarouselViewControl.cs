// Stand-in for CarouselView.FormsPlugin.Abstractions.CarouselViewControl (CarouselView.FormsPlugin
// package): pages through ItemsSource, showing the page at Position made from ItemTemplate with the
// item as its binding context. Swiping is setting Position.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        /// <summary>
        /// Orientation, InterPageSpacing, ShowIndicators and AnimateTransition are only stored in
        /// this stub and nothing here reads them. The real control lays its pages out along the
        /// orientation, puts the spacing between them, draws page indicators and animates moves to
        /// a new Position.
        /// </summary>
        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);

        public static readonly BindableProperty InterPageSpacingProperty =
            BindableProperty.Create(nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);

        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty AnimateTransitionProperty =
            BindableProperty.Create(nameof(AnimateTransition), typeof(bool), typeof(CarouselViewControl), true);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowCurrentPage());

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null,
                propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).ShowCurrentPage());

        public CarouselViewOrientation Orientation
        {
            get => (CarouselViewOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public int InterPageSpacing
        {
            get => (int)GetValue(InterPageSpacingProperty);
            set => SetValue(InterPageSpacingProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)GetValue(ShowIndicatorsProperty);
            set => SetValue(ShowIndicatorsProperty, value);
        }

        public bool AnimateTransition
        {
            get => (bool)GetValue(AnimateTransitionProperty);
            set => SetValue(AnimateTransitionProperty, value);
        }

        /// <summary>Index of the page shown.</summary>
        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnItemsChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnItemsChanged;
            }
            ShowCurrentPage();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCurrentPage();
        }

        private void ShowCurrentPage()
        {
            var template = ItemTemplate;
            if (template == null || !TryGetItem(Position, out var item))
            {
                Content = null;
                return;
            }
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            var content = template.CreateContent();
            var page = content as View ?? (content as ViewCell)?.View;
            if (page != null)
            {
                page.BindingContext = item;
            }
            Content = page;
        }

        private bool TryGetItem(int position, out object item)
        {
            item = null;
            if (ItemsSource == null || position < 0)
            {
                return false;
            }
            if (ItemsSource is IList list)
            {
                if (position >= list.Count)
                {
                    return false;
                }
                item = list[position];
                return true;
            }
            var index = 0;
            foreach (var each in ItemsSource)
            {
                if (index++ == position)
                {
                    item = each;
                    return true;
                }
            }
            return false;
        }
    }
}
