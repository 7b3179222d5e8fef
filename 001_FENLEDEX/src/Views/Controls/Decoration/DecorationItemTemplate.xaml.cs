/*
 * Code-behind for a XAML-defined resource dictionary, compiled when the app is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationItemTemplate : ResourceDictionary
    {
        public DecorationItemTemplate()
        {
            // Loads the XAML-defined resources into this dictionary; skipping it leaves the
            // dictionary empty.
            InitializeComponent();
        }
    }
}
