using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.ViewModels;
using FENLEDEX.Views.Converter;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Models.Layout.DecorationItem;

namespace FENLEDEX.Views.Controls.Decoration
{
    public partial class DecorationItemTemplate : ResourceDictionary
    {
    }
}
