using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.ViewModels;
using FENLEDEX.Models.Setting;
using FENLEDEX.Views.Converter;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Controls.Note;
using FENLEDEX.Models.Layout.DecorationItem;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationItemTemplate : ResourceDictionary
    {
    }
}
