/*
 * Builds a photo-slot view for a decoration layout in code. A centered grid follows the bound
 * item's shift, rotation and content size. Inside it, a dashed frame and an add-photo icon show
 * only while the item is blank, and a cached drag image fades in while ShowDragImage holds. The
 * icon takes its size from the frame's laid-out width and height, and its converter is looked up
 * in this dictionary first, then in the application resources. Drag images are cached under keys
 * built from the kind of image source.
 */
using FFImageLoading.Forms;

using SkiaSharp;

using FENLEDEX.Models.Layout.DecorationItem;

using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Command = FENLEDEX.Models.Command;

namespace FENLEDEX.Views.Controls.Decoration
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/Controls/Decoration/DecorationItemTemplate.xaml")]
    public partial class DecorationItemTemplate : Xamarin.Forms.ResourceDictionary
    {
        public DecorationItemTemplate()
        {
        }

        /// <summary>
        /// A new view tree is returned on each call, and every binding is by path name, so each
        /// copy resolves against whatever binding context it is given.
        /// </summary>
        private object LoadLayoutPhotoItemTemplate()
        {
            var layoutGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0d,
                ColumnSpacing = 0d,
            };
            layoutGrid.SetBinding(VisualElement.TranslationXProperty, "ShiftX");
            layoutGrid.SetBinding(VisualElement.TranslationYProperty, "ShiftY");
            layoutGrid.SetBinding(VisualElement.RotationProperty, "Rotation");
            layoutGrid.SetBinding(VisualElement.WidthRequestProperty, "ContentsWidth");
            layoutGrid.SetBinding(VisualElement.HeightRequestProperty, "ContentsHeight");

            var blankFrame = new FrameBoxView
            {
                StyleId = "BlankFrame",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            // The frame and the icon share the IsBlank binding, so they appear and disappear
            // together.
            blankFrame.SetBinding(VisualElement.IsVisibleProperty, "IsBlank");
            blankFrame.SetValue(FrameBoxView.BorderDashOnProperty, 5f);
            blankFrame.SetValue(FrameBoxView.BorderDashOffProperty, 6f);
            blankFrame.SetValue(FrameBoxView.FrameColorProperty, Color.FromRgb(196, 196, 198));
            blankFrame.SetValue(FrameBoxView.FrameThicknessProperty, 2f);
            blankFrame.SetValue(FrameBoxView.BorderColorProperty, Color.Transparent);
            blankFrame.SetValue(FrameBoxView.BorderThicknessProperty, 0f);
            blankFrame.SetBinding(VisualElement.WidthRequestProperty, "BlankFrameWidth");
            blankFrame.SetBinding(VisualElement.HeightRequestProperty, "BlankFrameHeight");
            blankFrame.SetValue(FrameBoxView.BorderResizeProperty, false);
            layoutGrid.Children.Add(blankFrame);

            var blankImage = new Image
            {
                Source = "ic_preview_blank_photoadd_nml",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            blankImage.SetBinding(VisualElement.IsVisibleProperty, "IsBlank");
            // The width comes from the frame's laid-out Width, passed through the
            // "doubleMultiplier" converter with parameter "0.33". If that key is missing,
            // FindStaticResource throws and no view is built.
            blankImage.SetBinding(VisualElement.WidthRequestProperty,
                new Binding("Width",
                    converter: (IValueConverter)FindStaticResource("doubleMultiplier"),
                    converterParameter: "0.33",
                    source: blankFrame));
            // The height is bound to the frame's Height with no converter.
            blankImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: blankFrame));

            // While IsSelect matches "true", the icon's Source is cleared, leaving only the dashed
            // frame. When the condition ends, the trigger restores the source.
            var selectTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsSelect"),
                Value = "true",
            };
            selectTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = null });
            blankImage.Triggers.Add(selectTrigger);
            layoutGrid.Children.Add(blankImage);

            // The drag image starts at opacity 0 rather than hidden, so it still fills the grid.
            // The trigger below raises its opacity to 0.7 only while ShowDragImage matches "true".
            var dragImage = new CachedImage
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Opacity = 0d,
            };
            dragImage.SetBinding(CachedImage.SourceProperty, "DragImageSource");
            dragImage.CacheKeyFactory = new BaseLayoutCacheKeyFactory();

            var dragTrigger = new DataTrigger(typeof(CachedImage))
            {
                Binding = new Binding("ShowDragImage"),
                Value = "true",
            };
            dragTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.7 });
            dragImage.Triggers.Add(dragTrigger);
            layoutGrid.Children.Add(dragImage);

            return layoutGrid;
        }

        /// <summary>
        /// Keys in this dictionary win over application resources with the same key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (TryGetValue(key, out var value))
            {
                return value;
            }
            // If Application.Current or its Resources is null, the null-conditional result is not
            // true, so the lookup falls through to the exception.
            if (Application.Current?.Resources?.TryGetValue(key, out value) == true)
            {
                return value;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        public class BaseLayoutCacheKeyFactory : ICacheKeyFactory
        {
            /// <summary>
            /// A Uri source is keyed by its full URI and a file source by its file name, so equal
            /// sources share one cache entry.
            /// </summary>
            public string GetKey(ImageSource imageSource, object bindingContext)
            {
                // image source 별로 다르게 조정
                if (imageSource is UriImageSource uriImageSource)
                {
                    return $"image_uri_{uriImageSource.Uri.ToString()}";
                }
                else if (imageSource is FileImageSource fileImageSource)
                {
                    return $"image_file_{fileImageSource.File}";
                }
                else if (imageSource is StreamImageSource streamImageSource)
                {
                    // A stream source has no path to key on, so the bound item's PhotoItemKey
                    // stands in for it.
                    var dragImage = bindingContext as LayoutPhotoItem;

                    return $"image_stream_{dragImage.PhotoItemKey}";
                }
                // Every other kind of image source shares the single key "default".
                return "default";
            }
        }
    }
}
