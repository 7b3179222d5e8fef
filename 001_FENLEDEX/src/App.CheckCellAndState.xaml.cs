/*
 * Builds, in code, a list row that shows a check mark beside a title, and declares the states the
 * app can report at startup. The row is a white cell whose pressed colour comes from the
 * application resources. Inside it, a two-column grid puts a check image next to a styled title
 * label. Both take their values from bindings on the row's item.
 */
using FENLEDEX.Models;
using FENLEDEX.ViewModels;
using FENLEDEX.ViewModels.Pages;
using FENLEDEX.Views.Pages;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Label = Xamarin.Forms.Label;
using View = Xamarin.Forms.View;

namespace FENLEDEX
{
    public partial class App : Application
    {
        private sealed class CheckItemCellTemplate
        {
            /// <summary>
            /// Each call builds a new cell. Application.Current must already exist with these
            /// resource keys loaded, because each value is read by key and cast to its expected
            /// type.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ResourceDictionary resources = Application.Current.Resources;

                var cell = new ViewCellEx();
                cell.SetValue(ViewCellEx.NomalCellColorProperty, Color.White);
                cell.PressedCellColor = (Color)resources["ListViewPressedCellColor"];

                var grid = new Grid();
                grid.Margin = (Thickness)resources["TextViewCellMargin"];
                // The fixed 22-unit first column matches the check image's size, and the star
                // column gives the title all remaining width.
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
                // The check mark is visible only while the bound item's IsOn is true.
                checkImage.SetBinding(VisualElement.IsVisibleProperty, "IsOn");
                grid.Children.Add(checkImage);

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                titleLabel.Style = (Style)resources["ViewCellTitleStyle"];
                titleLabel.SetBinding(Automation.IdProperty, "AutomationId");
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.SetBinding(Label.FontFamilyProperty, "FontFamily");
                titleLabel.FontAttributes = FontAttributes.None;
                // This margin adds to the grid's own margin from the same resource, so the title
                // sits further inset than the check image.
                titleLabel.Margin = (Thickness)resources["TextViewCellMargin"];
                grid.Children.Add(titleLabel);

                cell.View = grid;
                return cell;
            }
        }

        /// <summary>
        /// The members have no explicit values, so Normal is 0 and each later member counts up by
        /// one; reordering them changes their numeric values.
        /// </summary>
        public enum AppStartupState
            {
            Normal,
            NewInstall,
            UnknownRecentLaunch,
            AppHibernation,
            FirstLaunch,
            AppUpdated,
            Error,
            NeedCallPermissionNetworkStatus
        }
    }
}
