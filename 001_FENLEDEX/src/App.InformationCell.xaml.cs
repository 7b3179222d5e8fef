/*
 * Registers a list-cell template in the application's resources, whose factory builds a pressable
 * cell holding a stack of a bound title label and a disclosure image, all styled from resources in
 * the same dictionary.
 */
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

using Newtonsoft.Json;

using FENLEDEX.Models;
using FENLEDEX.Views;
using System.Net.Http;
using System.Net.Http.Headers;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Forms;

namespace FENLEDEX
{
    public partial class App : Xamarin.Forms.Application
    {
        public async static Task LoadDataTemplate(Application root)
        {
            // The factory runs once per cell, not at registration, so the resource keys it reads
            // only need to exist when cells are created; a missing key fails then.
            root.Resources.Add("CustomTemplateInformationCell", new DataTemplate(() =>
            {
                var nomalCellColor = (Color)root.Resources["ListViewNomalCellColor"];
                var pressedCellColor = (Color)root.Resources["ListViewPressedCellColor"];

                var viewCell = new Views.Controls.ViewCellEx()
                {
                    NomalCellColor = nomalCellColor,
                    PressedCellColor = pressedCellColor,
                };

                var stackLayout = new StackLayout();
                stackLayout.Style = (Style)root.Resources["ViewCellStackLayoutStyle"];

                var title = new Label();
                title.Style = (Style)root.Resources["ViewCellTitleStyle"];
                // Both bindings resolve against each row's item, which supplies AutomationId and
                // Title.
                title.SetBinding(Views.Effects.Automation.IdProperty, "AutomationId");
                title.SetBinding(Label.TextProperty, "Title");
                title.Margin = (Thickness)root.Resources["TextViewCellMargin"];

                var image_next = new Image();
                image_next.Style = (Style)root.Resources["ViewCellDisclosureIndicatorNext"];

                // The title is added first, so the indicator image follows it in the stack.
                stackLayout.Children.Add(title);
                stackLayout.Children.Add(image_next);
                viewCell.View = stackLayout;

                return viewCell;
            }));
        }
    }
}
