/*
 * Builds the app-wide resources from XAML, registers the DataStore service for DependencyService
 * lookups, and supplies a reusable list cell template. The template's cells show a check image in
 * a narrow left column and a title beside it, both bound to properties of each item. Their
 * colours, margins and style are read from application resources each time a cell is made.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Services;
using FENLEDEX.Views;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;
using FENLEDEX.Views.Reponsive;

namespace FENLEDEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Registered right after the resources load, so later DependencyService lookups of
            // DataStore resolve from the first page onward.
            DependencyService.Register<Services.DataStore>();
        }
        
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        internal static DataTemplate CreateCheckItemCellTemplate()
        {
            // This lambda runs for every cell the list creates, so Current must already hold these
            // resource keys.
            return new DataTemplate(() =>
            {
                var cell = new ViewCellEx();
                cell.SetValue(ViewCellEx.NomalCellColorProperty, Color.White);
                cell.PressedCellColor = (Color)Current.Resources["ListViewPressedCellColor"];

                var grid = new Grid
                {
                    Margin = (Thickness)Current.Resources["TextViewCellMargin"]
                };
                // The fixed 22-unit column matches the image size; the star column gives the title
                // the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(22) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var checkImage = new Image
                {
                    WidthRequest = 22d,
                    HeightRequest = 22d,
                    VerticalOptions = LayoutOptions.Center,
                    Source = ImageSource.FromFile("ic_preview_check.png")
                };
                Grid.SetRow(checkImage, 0);
                Grid.SetColumn(checkImage, 0);
                // Hiding the image when IsOn is false leaves the fixed column in place, so titles
                // stay aligned whether checked or not.
                checkImage.SetBinding(VisualElement.IsVisibleProperty, "IsOn");
                grid.Children.Add(checkImage);

                var titleLabel = new Label
                {
                    Style = (Style)Current.Resources["ViewCellTitleStyle"]
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Automation.IdProperty, "AutomationId");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // The same margin is also on the grid, so the title's inset is the two margins
                // combined.
                titleLabel.Margin = (Thickness)Current.Resources["TextViewCellMargin"];
                grid.Children.Add(titleLabel);

                cell.View = grid;
                return cell;
            });
        }

	}
}
