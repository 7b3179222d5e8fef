using Xamarin.Forms;

using FENLEDEX.Views.Controls;

namespace FENLEDEX
{
    public partial class App : Xamarin.Forms.Application
    {
        // ViewCell DataTemplate
        private object LoadViewCellTemplate()
        {
            var cell = new ViewCellEx();

            // NomalCellColor, PressedCellColor
            cell.NomalCellColor = (Color)Resources["ListViewNomalCellColor"];
            // Direct casts throw when either colour key is missing or is not a Color, so the app
            // resources must define both.
            cell.PressedCellColor = (Color)Resources["ListViewPressedCellColor"];

            var layout= new StackLayout {
                Style= Resources["ViewCellStackLayoutStyle"] as Style
            };

            var title = new Label {
                Style= Resources["ViewCellTitleStyle"] as Style,
                Margin = (Thickness)
                    Resources["TextViewCellMargin"]
            };
            // UI tests find rows by this id, which is bound from the item's AutomationId.
            title.SetBinding(Views.Effects.Automation.IdProperty, new Binding("AutomationId"));
            title.SetBinding(Label.TextProperty, new Binding("Title"));

            layout.Children.Add(title);
            cell.View = layout;
            return cell;
        }
    }
}
