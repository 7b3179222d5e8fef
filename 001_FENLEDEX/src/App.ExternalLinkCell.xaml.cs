/*
 * Builds a list cell for an external link: a ViewCellEx with normal and pressed colours, holding a
 * stack of a bound title label followed by a disclosure image, all styled from the app's
 * resources.
 */
using Xamarin.Forms;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;

namespace FENLEDEX
{
    public partial class App : Application
    {
        #region Private Methods

        private object LoadDataTemplate()
        {
            #region var root = new ViewCellEx ()

            // Each resource key must exist and hold the cast type, or the lookup or the cast
            // throws.
            var root = new ViewCellEx()
            {
                NomalCellColor = (Color)Resources["ListViewNomalCellColor"],
                PressedCellColor = (Color)Resources["ListViewPressedCellColor"]
            };

            #endregion

            #region var ViewCell_Item_StackLayout = new StackLayout ()

            var ViewCell_Item_StackLayout = new StackLayout()
            {
                Style = (Style)Resources["ViewCellStackLayoutStyle"]
            };

            #region var title = new Label ()

            var title = new Label()
            {
                Style = (Style)Resources["ViewCellTitleStyle"]
            };
            // Neither binding has a Source, so both read from the cell's binding context, which
            // needs AutomationId and Title properties.
            title.SetBinding(Automation.IdProperty, new Binding() { Path = "AutomationId" });
            title.SetBinding(Label.TextProperty, new Binding() { Path = "Title" });

            // This local margin overrides any Margin set by the style.
            title.Margin = (Thickness)Resources["TextViewCellMargin"];

            ViewCell_Item_StackLayout.Children.Add(title);

            #endregion

            #region var disclosure = new Image ()

            var disclosure = new Image()
            {
                Style = (Style)Resources["ViewCellDisclosureIndicatorExternalLink"]
            };

            ViewCell_Item_StackLayout.Children.Add(disclosure);

            #endregion

            root.View = ViewCell_Item_StackLayout;

            #endregion

            // Each call builds a new cell, matching a Func<object> factory.
            return (object)root;
        }

        #endregion
    }
}
