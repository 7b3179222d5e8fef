/*
 * Code-behind ContentView whose constructor just runs InitializeComponent, loading its paired XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Resources.Layout
{
    public partial class LayoutResource_Tablet : ContentView
    {
        public LayoutResource_Tablet()
        {
            InitializeComponent();
        }
    }
}
