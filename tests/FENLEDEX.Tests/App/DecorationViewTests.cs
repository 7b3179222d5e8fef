using System;
using System.Linq;
using Android;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Views.Controls.Decoration;
using Xamarin.Forms;
using Xunit;

namespace FENLEDEX.Tests.AppTests
{
    [Collection("App")]
    public class DecorationViewTests
    {
        /// <summary>The page's decoration views follow their list: a replaced item's view gives way to the new
        /// item's, and clearing the list takes every view off.</summary>
        [Fact]
        public void Views_follow_a_replaced_item_and_a_cleared_list()
        {
            TextItem first = new TextItem(), second = new TextItem(), third = new TextItem();
            var items = new LayerObsevableCollection<ILayerModel> { first, second };
            DecorationView view = null;
            // The ContentView template gives each item a child, and its BindingContext is how the
            // asserts below match children to items.
            StubHost.Invoke(() => view = new DecorationView { ItemTemplate = new DataTemplate(typeof(ContentView)), ItemsSource = items });
            Assert.True(StubHost.WaitForIdle(TimeSpan.FromSeconds(10)));

            // Replacing index 0 should leave the order third, second, with no view left for first.
            StubHost.Invoke(() => items[0] = third);
            Assert.True(StubHost.WaitForIdle(TimeSpan.FromSeconds(10)));
            Assert.Equal(new object[] { third, second }, view.Children.Select(child => child.BindingContext));

            // Clear empties the list in one step; the view must drop every child.
            StubHost.Invoke(items.Clear);
            Assert.True(StubHost.WaitForIdle(TimeSpan.FromSeconds(10)));
            Assert.Empty(view.Children);
        }
    }
}
