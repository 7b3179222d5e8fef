/*
 * Builds list-row cells from the app's resource dictionary: each creates a ViewCellEx with normal
 * and pressed colors, a styled StackLayout and a title Label bound to the row item's AutomationId
 * and Title. LoadViewCellTemplate returns one such cell directly, while CreateSwitchCellTemplate
 * wraps the construction in a DataTemplate and adds a Switch bound to IsOn.
 */
using Xamarin.Forms;

using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;

namespace FENLEDEX
{
    public partial class App : Xamarin.Forms.Application
    {
        // ViewCell DataTemplate
        private object LoadViewCellTemplate()
        {
            // Each call builds a new cell; the Color casts throw if the entry is not a Color.
            var cell = new ViewCellEx();

            // NomalCellColor, PressedCellColor
            cell.NomalCellColor = (Color)Resources["ListViewNomalCellColor"];
            cell.PressedCellColor = (Color)Resources["ListViewPressedCellColor"];

            var layout= new StackLayout {
                Style= Resources["ViewCellStackLayoutStyle"] as Style
            };

            var title = new Label {
                Style= Resources["ViewCellTitleStyle"] as Style,
                Margin = (Thickness)
                    Resources["TextViewCellMargin"]
            };
            title.SetBinding(Views.Effects.Automation.IdProperty, new Binding("AutomationId"));
            title.SetBinding(Label.TextProperty, new Binding("Title"));

            layout.Children.Add(title);
            cell.View = layout;
            return cell;
        }

        private DataTemplate CreateSwitchCellTemplate()
        {
            // The lambda runs once per cell created, so each row gets its own controls and
            // resources are read then.
            return new DataTemplate(() =>
            {
                var cell = new ViewCellEx
                {
                    NomalCellColor = (Color)Resources["ListViewNomalCellColor"],
                    PressedCellColor = (Color)Resources["ListViewPressedCellColor"]
                };

                var layout = new StackLayout
                {
                    Style = (Style)Resources["ViewCellStackLayoutStyle"]
                };

                var title = new Label
                {
                    Style = (Style)Resources["ViewCellTitleStyle"]
                };
                title.SetBinding(Automation.IdProperty, "AutomationId");
                title.SetBinding(Label.TextProperty, "Title");
                title.Margin = (Thickness)Resources["TextViewCellMargin"];
                layout.Children.Add(title);

                var toggle = new Switch
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = (Thickness)Resources["ContentsEndMargin"]
                };
                // Binds against each row's item, like Title above.
                toggle.SetBinding(Switch.IsToggledProperty, "IsOn");
                layout.Children.Add(toggle);

                cell.View = layout;
                return cell;
            });
        }
    }
}
