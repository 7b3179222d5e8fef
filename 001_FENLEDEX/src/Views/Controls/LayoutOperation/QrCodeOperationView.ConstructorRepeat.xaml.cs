/*
 * Supplies the parameterless constructor for a compiled-XAML ContentView, building its
 * markup-defined content whenever an instance is created.
 */
using System.Runtime.CompilerServices;
using FFImageLoading;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Common.Binding;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Resource.Lang;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeOperationView : ContentView
    {
        public QrCodeOperationView()
        {
            // Builds the elements declared in XAML; named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
