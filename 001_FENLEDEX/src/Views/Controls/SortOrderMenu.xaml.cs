/*
 * Shows a two-item menu for picking a normal or reverse sort order, marking the chosen item with a
 * check image. The bindable SortOrder property is the single source of state: clicks write it, and
 * its change callback refreshes the check images. After each recognised click, the bound command
 * receives the resulting order.
 */
using FENLEDEX.Views.Controls.GridView;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortOrderMenu : ContentView
    {
        /// <summary>
        /// The default is Normal, and every change to the value runs OnSortOrderPropertyChanged so
        /// the check images follow bindings as well as clicks.
        /// </summary>
        public static readonly BindableProperty SortOrderProperty = BindableProperty.Create(nameof(SortOrder), typeof(GridView.GridView.GridViewSortOrder), typeof(SortOrderMenu), GridView.GridView.GridViewSortOrder.Normal, propertyChanged: OnSortOrderPropertyChanged);
        public GridView.GridView.GridViewSortOrder SortOrder
        {
            get { return (GridView.GridView.GridViewSortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        // コマンドバインディング用のプロパティ
        public static readonly BindableProperty MenuItemClickedCommandProperty = BindableProperty.CreateAttached(nameof(MenuItemClickedCommand), typeof(System.Windows.Input.ICommand), typeof(SortOrderMenu), null);
        public System.Windows.Input.ICommand MenuItemClickedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MenuItemClickedCommandProperty); }
            set { SetValue(MenuItemClickedCommandProperty, value); }
        }


        public SortOrderMenu()
        {
            InitializeComponent();

            // Needed because the change callback does not fire for the default value, so without
            // this call neither check image would reflect Normal at start.
            SetCheckIcons(SortOrder);
        }

        private static void OnSortOrderPropertyChanged(BindableObject sender, object oldValue, object newValue)
        {
            if (sender as SortOrderMenu is SortOrderMenu _sortOrderMenu)
            {
                _sortOrderMenu.SetCheckIcons(_sortOrderMenu.SortOrder);
            }
        }

        private void SetCheckIcons(GridView.GridView.GridViewSortOrder _sortOrder)
        {
            // Only the image matching the order is shown; a value that is neither Normal nor
            // Reverse hides both.
            NormalOrderCheckImage.IsVisible = (_sortOrder == GridView.GridView.GridViewSortOrder.Normal);

            ReverseOrderCheckImage.IsVisible = (_sortOrder == GridView.GridView.GridViewSortOrder.Reverse);
        }

        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            // Items are told apart by reference to the named XAML elements; any other sender
            // returns early and runs no command.
            if (sender == NormalOrderItem)
            {
                SortOrder = GridView.GridView.GridViewSortOrder.Normal;
            }
            else if (sender == ReverseOrderItem)
            {
                SortOrder = GridView.GridView.GridViewSortOrder.Reverse;
            }
            else return;

            // ItemClickedCommand
            MenuItemClickedCommand?.Execute(SortOrder);
        }
    }
}
