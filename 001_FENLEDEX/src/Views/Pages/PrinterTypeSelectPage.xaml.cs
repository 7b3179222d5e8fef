/*
 * Shows one tile per printer type. Setting the two-way bindable list to a non-null value rebuilds
 * PrinterTypeGrid from the PrinterTypeTemplate resource, and each tile is bound to its item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.ViewModels.Shared;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Views.Pages.Base;

namespace FENLEDEX.Views.Pages
{
    /// <summary>
    /// 프린터 타입 선택
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrinterTypeSelectPage : BasePage, INavigationView<PrinterTypeSelectViewModel>
    {
        #region Properties
        public static BindableProperty PrinterTypeItemsSourceProperty = BindableProperty.Create(
            "PrinterTypeItemsSource", typeof(IList), typeof(PrinterTypeSelectPage), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Bindings assign through SetValue and skip the CLR setter, so passing the new
                // value back through it is what triggers the grid rebuild. A null value leaves the
                // existing tiles in place.
                var view = (PrinterTypeSelectPage)bindable;
                view.PrinterTypeItemsSource = (IList)newValue;
            });

        /// <summary>
        /// 프린터 타입 목록
        /// </summary>
        public IList PrinterTypeItemsSource
        {
            get { return (IList)GetValue(PrinterTypeItemsSourceProperty); }
            set
            {
                SetValue(PrinterTypeItemsSourceProperty, value);
                if (value != null) InitPrinterTypeGridChildren();
            }
        }
        #endregion

        #region Constructor
        public PrinterTypeSelectPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// This handler exists only to absorb taps on the background.
        /// </summary>
        void OnDisableTapped(object sender, EventArgs e)
        {
            // Nothing to do. just disable background
        }

        void InitPrinterTypeGridChildren()
        {
            // Clearing first stops repeated assignments from stacking up tiles.
            PrinterTypeGrid.Children.Clear();
            PrinterTypeGrid.RowDefinitions.Clear();

            for (int i = 0; i < PrinterTypeItemsSource.Count; i++)
                PrinterTypeGrid.RowDefinitions.Add(new RowDefinition());

            var rowIdx = 0;
            var colIdx = 0;

            // Every item must be a PrinterTypeItemViewModel, or the cast throws.
            foreach (PrinterTypeItemViewModel item in PrinterTypeItemsSource)
            {
                var align = (StackLayout)((DataTemplate)Resources["PrinterTypeTemplate"]).CreateContent();
                ((BindableObject)align).BindingContext = item;

                // Add takes the column before the row. With rowIdx fixed at 0 and colIdx counting
                // up, three items go to column 0, rows 0 to 2, one per row definition.
                PrinterTypeGrid.Children.Add(align, rowIdx, colIdx);

                colIdx += 1;
            }
        }
        #endregion
    }
}
