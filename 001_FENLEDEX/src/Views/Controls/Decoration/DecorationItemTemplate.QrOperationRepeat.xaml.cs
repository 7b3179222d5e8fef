/*
 * Builds the view for a QR code decoration item in code: a centred grid whose position, size,
 * rotation and visibility follow the bound item, holding a selection frame plus delete and rotate
 * handles. CreateQrCodeItemTemplate wraps the view factory in a DataTemplate. The handles get
 * their styles from FindStyle, which looks in this dictionary first and then in the application's
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Security.Cryptography;
using Newtonsoft.Json;

using FENLEDEX.ViewModels;
using FENLEDEX.Models;
using FENLEDEX.Views.Controls;
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Contracts;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.Common;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Essentials = Xamarin.Essentials;

namespace FENLEDEX.Views.Controls.Decoration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecorationItemTemplate : Xamarin.Forms.ResourceDictionary
    {
        public DecorationItemTemplate()
        {
            // Loads the resources declared in XAML, so FindStyle can find the local handle styles
            // once views are built.
            InitializeComponent();
        }

        private DataTemplate CreateQrCodeItemTemplate()
        {
            // Passing the factory method rather than a built view makes the template create a
            // fresh grid for each item, so no two items share controls.
            return new DataTemplate(CreateQrCodeItemView);
        }

        private object CreateQrCodeItemView()
        {
            // InputTransparent with CascadeInputTransparent false lets touches on empty grid area
            // pass beneath while the child handles still take taps.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true,
                CascadeInputTransparent = false
            };
            // ShiftX and ShiftY move the grid by translation away from its centred layout
            // position.
            grid.SetBinding(VisualElement.TranslationXProperty, new Binding("ShiftX"));
            grid.SetBinding(VisualElement.TranslationYProperty, new Binding("ShiftY"));
            grid.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width"));
            grid.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height"));
            // Two-way, so a rotation set on the view is written back to the item's Rotation.
            grid.SetBinding(VisualElement.RotationProperty, new Binding("Rotation", BindingMode.TwoWay));
            // The whole item shows only when IsEnabledQrCode is true; the frame and both handles
            // also need IsSelect.
            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabledQrCode"));

            var frame = new FrameBoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            frame.SetBinding(View.MarginProperty, new Binding("OperationItemMargin"));
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelect"));
            frame.SetValue(FrameBoxView.FrameColorProperty, Color.FromRgb(242, 147, 60));
            frame.SetValue(FrameBoxView.FrameThicknessProperty, 2f);
            frame.SetValue(FrameBoxView.BorderColorProperty, Color.FromRgb(255, 255, 255));
            frame.SetValue(FrameBoxView.BorderThicknessProperty, 1f);
            // Added first so it draws beneath the handles added after it.
            grid.Children.Add(frame);

            var deleteButton = new CustomVisualButton();
            deleteButton.SetBinding(CustomVisualButton.CommandProperty, new Binding("DeleteCommand"));
            // Where the handle sits in the grid comes only from this style; a missing key gives a
            // null Style.
            deleteButton.Style = FindStyle("DecorationDeleteHandleStyle");
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelect"));
            var deleteImage = new Image
            {
                Style = FindStyle("DecorationDeleteHandleImageStyle")
            };
            // The image becomes the button's visual content rather than a separate grid child.
            deleteButton.SetValue(CustomVisualButton.ButtonVisualProperty, deleteImage);
            grid.Children.Add(deleteButton);

            var rotateButton = new CustomVisualButton();
            rotateButton.SetBinding(CustomVisualButton.CommandProperty, new Binding("TapOnlyRotateCommand"));
            rotateButton.Style = FindStyle("DecorationRotateHandleStyle");
            rotateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelect"));
            var rotateImage = new Image
            {
                Style = FindStyle("DecorationRotateHandleImageStyle")
            };
            rotateButton.SetValue(CustomVisualButton.ButtonVisualProperty, rotateImage);
            grid.Children.Add(rotateButton);

            return grid;
        }

        private Style FindStyle(string key)
        {
            // A local entry wins over an application entry with the same key.
            if (TryGetValue(key, out var value))
            {
                // The cast throws if the key holds a resource that is not a Style.
                return (Style)value;
            }
            // Checks that Application.Current is set before reading its resources.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (Style)value;
            }
            return null;
        }
    }
}
