/*
 * Shows a bound list of decoration items as children of an absolute layout, one view per item in
 * list order, built from ItemTemplate or from the template its selector picks. Setting ItemsSource
 * rebuilds every child on the main thread. While the list is a LayerObsevableCollection of
 * ILayerModel, its change events, registered under ViewIdentifier, are replayed onto the children
 * as moves, resets, removals and insertions. A generation counter shared by both paths drops
 * change events queued before a rebuild. Each new child gets bounds derived from its own layout
 * options and, when touch selection is on, a tap that writes its item into SelectedItem.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Library.Layout;
using FENLEDEX.Models.Layout.DecorationItem.Base;
using FENLEDEX.Library.Log;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationView : ContentView
    {
        /// <summary>
        /// Setting a list runs ItemsSourceChanged, which hooks the collection's change events and
        /// builds one child view per item in place of the former list's.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IList), typeof(DecorationView),
            propertyChanged: (bindableObject, oldValue, newValue) =>
            {
                ((DecorationView) bindableObject).ItemsSourceChanged(bindableObject, oldValue as IList, newValue as IList);
            });

        /// <summary>
        /// The binding is two-way by default, so an item picked by tapping flows back to whatever
        /// SelectedItem is bound to.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(DecorationView), null, BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) =>
            {
                var decoView = bindable as DecorationView;
                decoView.SelectedItem = newValue;
            });

        /// <summary>
        /// This is read only when a child view is built, so a change affects views created
        /// afterwards, not existing ones.
        /// </summary>
        public static readonly BindableProperty TouchSelectEnableProperty = BindableProperty.Create(
            nameof(TouchSelectEnable),
            typeof(bool), typeof(DecorationView), true,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var itemView = bindable as DecorationView;
                itemView.TouchSelectEnable = (bool) newValue;
            });

        /// <summary>
        /// This is the key for this view's change handler on the collection; both registration and
        /// removal read it when ItemsSource changes, so set it before ItemsSource and leave it
        /// unchanged so that removal finds the same entry.
        /// </summary>
        public static readonly BindableProperty ViewIdentifierProperty = BindableProperty.Create(
            nameof(ViewIdentifier), typeof(string), typeof(DecorationView), "",
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var itemView = bindable as DecorationView;
                itemView.ViewIdentifier = (string) newValue;
            });

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool TouchSelectEnable
        {
            get => (bool) GetValue(TouchSelectEnableProperty);
            set => SetValue(TouchSelectEnableProperty, value);
        }

        public string ViewIdentifier
        {
            get => (string) GetValue(ViewIdentifierProperty);
            set => SetValue(ViewIdentifierProperty, value);
        }

        /// <summary>
        /// Child order matches list order: the view at index i is for item i, and the change
        /// handler relies on this when it uses event indexes as child indexes.
        /// </summary>
        public AbsoluteLayout.IAbsoluteList<View> Children => RootLayout.Children;

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Counts rebuilds; each change event compares the value seen when it was raised with the
        /// current value.
        /// </summary>
        private int _generation;

        public DecorationView()
        {
            DebugLog.Verbose(this, "️Called Constructor");
            InitializeComponent();
        }

        ~DecorationView()
        {
            DebugLog.Verbose(this, "Called Destructor");
            if (ItemsSource is INotifyCollectionChanged notifyCollection)
            {
                notifyCollection.CollectionChanged -= NotifyCollection_CollectionChanged;
            }
        }

        private void ItemsSourceChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            // Drop the handler registered under this view's identifier on the former list
            if (oldValue is LayerObsevableCollection<ILayerModel> registeredCollection)
            {
                registeredCollection.RemoveCollectionChangeWithId(ViewIdentifier);
            }

            // Update new collection
            if (newValue is LayerObsevableCollection<ILayerModel> newNotifyCollection)
            {
                // Only this collection type gets live updates; any other IList is built once and
                // then not tracked.
                newNotifyCollection.AddCollectionChangeWithId(ViewIdentifier, NotifyCollection_CollectionChanged);
            }

            // The views are made again on the main thread from the list as it is then, so the
            // changes queued before that are left out (_generation).
            Device.BeginInvokeOnMainThread(() =>
            {
                // Example: the list is swapped, which queues this rebuild with _generation at 0,
                // and an Add event then queues with 0 too; the rebuild sets 1 and already includes
                // the added item, so the Add sees 0 != 1 and is skipped rather than adding a
                // second view.
                _generation++;
                Children.Clear();
                // A null list leaves the view empty.
                foreach (object item in newValue ?? new object[0])
                {
                    // Appending at Children.Count keeps child order equal to list order.
                    InsertNewItemView(item, Children.Count);
                }
            });
        }

        private void NotifyCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // This is read on the raising thread before the hop to the main thread, so the check
            // below catches any rebuild that runs in between.
            var generation = _generation;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                if (args.Action == NotifyCollectionChangedAction.Move)
                {
                    // Example: a move from index 0 to 2 among four children takes child 0 out,
                    // leaving three, then inserts it at 2; a target index at or past the count
                    // after removal appends instead.
                    View item = Children[args.OldStartingIndex];
                    Children.RemoveAt(args.OldStartingIndex);
                    if (Children.Count > args.NewStartingIndex)
                    {
                        Children.Insert(args.NewStartingIndex, item);
                    }
                    else
                    {
                        Children.Add(item);
                    }

                    // The moved item, taken from NewItems[0], is told to refresh its data after
                    // its view is repositioned.
                    if (args.NewItems[0] is BaseDecorationItem layerModel)
                    {
                        layerModel.UpdateDataSource();
                    }
                }
                else if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    // All children are dropped, and no views are built here for items still in the
                    // list.
                    Children.Clear();
                }
                else
                {
                    // A removal (skipped when its index is past the last child) comes before the
                    // additions, which go in at the event's start index, so a replaced item's view
                    // is the one taken out.
                    if (args.OldItems != null && args.OldStartingIndex < Children.Count)
                    {
                        Children.RemoveAt(args.OldStartingIndex);
                    }

                    if (args.NewItems != null)
                    {
                        foreach (var item in args.NewItems)
                        {
                            // Children.Insert needs this index to fall within 0 to Children.Count.
                            InsertNewItemView(item, args.NewStartingIndex);
                        }
                    }
                }
            });
        }

        private void InsertNewItemView(object context, int index)
        {
            var view = CreateNewItemView(context);
            SetLayoutOptions(view);
            Children.Insert(index, view);
        }

        private View CreateNewItemView(object context)
        {
            View view = null;
            var selector = ItemTemplate as DataTemplateSelector;

            // Without a selector every item uses the same ItemTemplate; with one, the template is
            // chosen per item, and no container is passed.
            if (selector is null)
            {
                view = (View) ItemTemplate.CreateContent();
            }
            else
            {
                view = (View) selector.SelectTemplate(context, null).CreateContent();
            }

            if (view != null)
            {
                // The item becomes the view's binding context, which the tap handler reads back.
                view.BindingContext = context;
            }

            if (TouchSelectEnable)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The handler reads the tapped view's binding context at tap time, so it selects
                // whichever item that view is bound to at that moment.
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    var item = ((View) s).BindingContext;
                    SelectedItem = item;
                };
                view.GestureRecognizers.Add(tapGestureRecognizer);
            }

            return view;
        }

        /// <summary>
        /// Turns a view's LayoutOptions into proportional AbsoluteLayout bounds, so the alignment a
        /// template sets still applies inside the absolute layout.
        /// </summary>
        private void SetLayoutOptions(View view)
        {
            AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None;
            var bounds = new Rectangle();

            // Horizontal Configure
            if (view.HorizontalOptions.Expands)
            {
                // Any Expand option fills the whole width whatever its alignment: X 0 and width 1
                // of the parent.
                flags |= AbsoluteLayoutFlags.XProportional;
                flags |= AbsoluteLayoutFlags.WidthProportional;
                bounds.X = 0;
                bounds.Width = 1;
            }
            else if (!view.HorizontalOptions.Expands)
            {
                flags |= AbsoluteLayoutFlags.XProportional;
                switch (view.HorizontalOptions.Alignment)
                {
                    case LayoutAlignment.Start:
                        bounds.X = 0;
                        bounds.Width = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.Center:
                        // With auto width, a proportional X of 0.5 centres the view, 0 puts it at
                        // the left edge and 1 at the right edge.
                        bounds.X = 0.5;
                        bounds.Width = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.End:
                        bounds.X = 1;
                        bounds.Width = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.Fill:
                        // Fill without expand also spans the full width, the same as the expand
                        // case.
                        flags |= AbsoluteLayoutFlags.WidthProportional;
                        bounds.X = 0;
                        bounds.Width = 1;
                        break;
                }
            }

            // Vertical Configure
            if (view.VerticalOptions.Expands)
            {
                // The vertical axis follows the same rules as the horizontal one.
                flags |= AbsoluteLayoutFlags.YProportional;
                flags |= AbsoluteLayoutFlags.HeightProportional;
                bounds.Y = 0;
                bounds.Height = 1;
            }
            else if (!view.VerticalOptions.Expands)
            {
                flags |= AbsoluteLayoutFlags.YProportional;
                switch (view.VerticalOptions.Alignment)
                {
                    case LayoutAlignment.Start:
                        bounds.Y = 0;
                        bounds.Height = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.Center:
                        bounds.Y = 0.5;
                        bounds.Height = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.End:
                        bounds.Y = 1;
                        bounds.Height = AbsoluteLayout.AutoSize;
                        break;
                    case LayoutAlignment.Fill:
                        flags |= AbsoluteLayoutFlags.HeightProportional;
                        bounds.Y = 0;
                        bounds.Height = 1;
                        break;
                }
            }

            // Example: End horizontally and FillAndExpand vertically give X, Y and height
            // proportional flags with bounds (1, 0, auto, 1), which means flush right, full height
            // and the view's own width.
            AbsoluteLayout.SetLayoutFlags(view, flags);
            AbsoluteLayout.SetLayoutBounds(view, bounds);
        }
    }
}
