/*
 * Code-behind for a ContentView; the constructor builds its XAML-declared child elements.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Resources.Layout
{
    public partial class LayoutResource_Phone : ContentView
    {
        public LayoutResource_Phone()
        {
            InitializeComponent();
        }
    }
}
