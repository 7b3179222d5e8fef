/*
 * Builds the view tree for a tablet layout-preview screen and returns it from LoadDataTemplate.
 * The tree is a seven-row, three-column grid holding a full-size touch catcher, a preview area
 * with a cached image and its decoration layers, two more decoration layers for dragging and item
 * operations, and a loading spinner. Almost every visual property is bound by path, so values come
 * from whatever binding context the returned grid inherits. Row heights, converters and template
 * selectors are resolved through FindStaticResource, which throws when a key cannot be found. The
 * previewImage's IsLoading state drives the shadow, the spinner and the spinner's container
 * through direct source bindings.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FENLEDEX.Views.Pages
{
    public partial class LayoutPreviewPage_Tablet : FENLEDEX.Views.Pages.Base.BasePage, FENLEDEX.Common.NavigationService.INavigationView<FENLEDEX.ViewModels.Pages.LayoutPreviewViewModel>, FENLEDEX.Common.NavigationService.INavigationView
    {
        private sealed partial class af
        {
            /// <summary>
            /// Children are added to rootGrid in a fixed order, and later children draw above
            /// earlier ones. From bottom to top the order is: touch catcher, preview area, drag
            /// layer, operation layer, spinner. Reordering the Add calls changes what is drawn on
            /// top.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // previewArea and previewImage are created before anything else because they are
                // registered by name below, and previewImage is the source of later IsLoading
                // bindings.
                var rootGrid = new Grid();
                var previewArea = new Grid();
                var previewImage = new CachedImage();

                // The name scope is attached to rootGrid, so name lookups on the returned tree
                // find both elements. StyleId is filled only when it is still null, so an existing
                // value is kept.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(rootGrid, nameScope);
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("previewArea", previewArea);
                if (previewArea.StyleId == null)
                    previewArea.StyleId = "previewArea";
                ((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("previewImage", previewImage);
                if (previewImage.StyleId == null)
                    previewImage.StyleId = "previewImage";

                // Rows are fixed 40, star, fixed 51, fixed 56, a zero-height row, then two heights
                // taken from resources. Columns are 68, star, 68; for a grid 1024 wide the middle
                // column gets 1024 - 68 - 68 = 888.
                rootGrid.RowSpacing = 0d;
                rootGrid.ColumnSpacing = 0d;
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(51) });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56) });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
                // The cast to GridLength fails if the resource holds another type, and a missing
                // key makes FindStaticResource throw, so the template cannot be built without both
                // resources.
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindStaticResource("LayoutPreview_SettingHeight") });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindStaticResource("FooterBarHeightRequest") });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(68) });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(68) });

                // Spans all 7 rows and all 3 columns and is added first, so it lies beneath every
                // other child. Its TouchUpInsideCommand is bound to DeselectAllItemCommand.
                var touchDetectionView = new FENLEDEX.Views.Controls.TouchDetectionView();
                Grid.SetRow(touchDetectionView, 0);
                Grid.SetRowSpan(touchDetectionView, 7);
                Grid.SetColumn(touchDetectionView, 0);
                Grid.SetColumnSpan(touchDetectionView, 3);
                touchDetectionView.SetBinding(FENLEDEX.Views.Controls.TouchDetectionView.TouchUpInsideCommandProperty, "DeselectAllItemCommand");
                rootGrid.Children.Add(touchDetectionView);

                Grid.SetRow(previewArea, 0);
                Grid.SetRowSpan(previewArea, 2);
                Grid.SetColumn(previewArea, 1);
                Grid.SetColumnSpan(previewArea, 1);
                previewArea.RowSpacing = 0d;
                previewArea.ColumnSpacing = 0d;
                // The same 25 top margin is set on the drag and operation layers, so all three
                // start at the same vertical offset.
                previewArea.Margin = new Thickness(0d, 25d, 0d, 0d);
                // In normal mode the preview covers rows 0-1 of the middle column. When
                // IsZoom is set, the row span grows from 2 to 4 and the column span from 1
                // to 3, so it covers rows 0-3 across the full width. The overlays and the spinner
                // below carry matching row-span triggers so they stay over the same area.
                previewArea.Triggers.Add(new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("IsZoom"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = Grid.RowSpanProperty, Value = 4 },
                        new Setter { Property = Grid.ColumnProperty, Value = 0 },
                        new Setter { Property = Grid.ColumnSpanProperty, Value = 3 },
                    }
                });
                // Taps on the preview area run the same deselect command as the touch catcher.
                var previewAreaTap = new TapGestureRecognizer();
                previewAreaTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeselectAllItemCommand");
                previewArea.GestureRecognizers.Add(previewAreaTap);

                // The shadow is sized by ShadowWidth and ShadowHeight and starts visible only on
                // Android. While previewImage reports IsLoading the trigger forces it hidden. When
                // loading ends the trigger's setter is undone, and the platform-based value
                // applies again.
                var shadowImage = new Image();
                shadowImage.Aspect = Aspect.Fill;
                shadowImage.VerticalOptions = LayoutOptions.Center;
                shadowImage.HorizontalOptions = LayoutOptions.Center;
                shadowImage.SetValue(FENLEDEX.Views.Effects.Controls.BackGroundImageNameProperty, "bg_preview_imageshadow");
                shadowImage.SetBinding(VisualElement.WidthRequestProperty, "ShadowWidth");
                shadowImage.SetBinding(VisualElement.HeightRequestProperty, "ShadowHeight");
                shadowImage.IsVisible = Device.RuntimePlatform == Device.Android;
                shadowImage.Triggers.Add(new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsLoading", source: previewImage),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = VisualElement.IsVisibleProperty, Value = false },
                    }
                });
                previewArea.Children.Add(shadowImage);

                // The decoration area sits inside previewArea with a 15 margin on every side. Each
                // size change is reported to root.OnPreviewSizeChanged. The handler is attached
                // before any child is added.
                var decorationArea = new Grid();
                decorationArea.RowSpacing = 0d;
                decorationArea.ColumnSpacing = 0d;
                decorationArea.VerticalOptions = LayoutOptions.FillAndExpand;
                decorationArea.HorizontalOptions = LayoutOptions.FillAndExpand;
                decorationArea.SizeChanged += root.OnPreviewSizeChanged;
                decorationArea.Margin = new Thickness(15d);

                // The image fills the decoration area, takes its source from PreviewSource and
                // runs LoadSuccess as its success command. A new LayoutPreviewImageCacheKeyFactory
                // instance is created each time the template loads.
                previewImage.SetValue(FENLEDEX.Views.Effects.Automation.IdProperty, FENLEDEX.Resources.Automation.AutomationID.ctl_preview_image);
                previewImage.VerticalOptions = LayoutOptions.FillAndExpand;
                previewImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                previewImage.SetBinding(CachedImage.SourceProperty, "PreviewSource");
                previewImage.SetBinding(CachedImage.SuccessCommandProperty, "LoadSuccess");
                previewImage.SetValue(FENLEDEX.Views.Effects.Controls.ShowImageShadowProperty, true);
                previewImage.CacheKeyFactory = new LayoutPreviewImageCacheKeyFactory();
                // Taps on the image itself also run DeselectAllItemCommand.
                var previewImageTap = new TapGestureRecognizer();
                previewImageTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeselectAllItemCommand");
                previewImage.GestureRecognizers.Add(previewImageTap);
                decorationArea.Children.Add(previewImage);

                // The corner view ignores input and is centered. Its size and offset come from the
                // same DecorationArea values that decorationView uses. Here each value goes
                // through the cvsconverter resource, with a parameter naming the dimension:
                // "width", "height", "x" or "y". That resource is looked up once per binding, four
                // times in all.
                var cornerDrawView = new FENLEDEX.Views.Controls.Decoration.CornerDrawView();
                cornerDrawView.SetBinding(FENLEDEX.Views.Controls.Decoration.CornerDrawView.ItemProperty, "CornerItem");
                cornerDrawView.SetValue(FENLEDEX.Views.Controls.Decoration.CornerDrawView.CornerMarginProperty, FENLEDEX.Views.Converter.CornerViewSizeConverter.Margin);
                cornerDrawView.InputTransparent = true;
                cornerDrawView.VerticalOptions = LayoutOptions.Center;
                cornerDrawView.HorizontalOptions = LayoutOptions.Center;
                cornerDrawView.BackgroundColor = Color.Transparent;
                cornerDrawView.Opacity = 1d;
                cornerDrawView.SetBinding(VisualElement.WidthRequestProperty, new Binding("DecorationAreaWidth", converter: (IValueConverter)FindStaticResource("cvsconverter"), converterParameter: "width"));
                cornerDrawView.SetBinding(VisualElement.HeightRequestProperty, new Binding("DecorationAreaHeight", converter: (IValueConverter)FindStaticResource("cvsconverter"), converterParameter: "height"));
                cornerDrawView.SetBinding(VisualElement.TranslationXProperty, new Binding("DecorationAreaTranslationX", converter: (IValueConverter)FindStaticResource("cvsconverter"), converterParameter: "x"));
                cornerDrawView.SetBinding(VisualElement.TranslationYProperty, new Binding("DecorationAreaTranslationY", converter: (IValueConverter)FindStaticResource("cvsconverter"), converterParameter: "y"));
                // Scale follows DisplayScale, like every decoration layer, so they stay the same
                // size relative to each other.
                cornerDrawView.SetBinding(VisualElement.ScaleProperty, "DisplayScale");
                decorationArea.Children.Add(cornerDrawView);

                // Added after cornerDrawView, so it draws above it. It uses the raw DecorationArea
                // values without a converter, and it clips to its bounds, unlike the two layers
                // that follow.
                var decorationView = new FENLEDEX.Views.Controls.Decoration.DecorationView();
                decorationView.SetBinding(VisualElement.WidthRequestProperty, "DecorationAreaWidth");
                decorationView.SetBinding(VisualElement.HeightRequestProperty, "DecorationAreaHeight");
                decorationView.VerticalOptions = LayoutOptions.Center;
                decorationView.HorizontalOptions = LayoutOptions.Center;
                decorationView.SetBinding(VisualElement.TranslationXProperty, "DecorationAreaTranslationX");
                decorationView.SetBinding(VisualElement.TranslationYProperty, "DecorationAreaTranslationY");
                decorationView.SetBinding(FENLEDEX.Views.Controls.Decoration.DecorationView.ItemsSourceProperty, "DecorationItems");
                decorationView.SetBinding(FENLEDEX.Views.Controls.Decoration.DecorationView.SelectedItemProperty, "SelectedDecorationItem");
                decorationView.SetBinding(VisualElement.ScaleProperty, "DisplayScale");
                // Items come from DecorationItems and are rendered through the
                // DecorationItemTemplateSelector resource. The selected item is bound to
                // SelectedDecorationItem, which the drag layer shares.
                decorationView.ItemTemplate = (DataTemplate)FindStaticResource("DecorationItemTemplateSelector");
                decorationView.IsClippedToBounds = true;
                decorationView.SetValue(FENLEDEX.Views.Controls.Decoration.DecorationView.ViewIdentifierProperty, "DecorationContentsView");
                decorationArea.Children.Add(decorationView);
                // decorationArea is added after the shadow image, so the shadow lies beneath the
                // image and decorations.
                previewArea.Children.Add(decorationArea);
                rootGrid.Children.Add(previewArea);

                // A second view over the same DecorationItems and SelectedDecorationItem. It uses
                // the drag template, does not clip, and spans the full width of rows 0-1. It is
                // shown only when IsSelectDraggableItem is true.
                var decorationTapView = new FENLEDEX.Views.Controls.Decoration.DecorationView();
                Grid.SetRow(decorationTapView, 0);
                Grid.SetRowSpan(decorationTapView, 2);
                Grid.SetColumn(decorationTapView, 0);
                Grid.SetColumnSpan(decorationTapView, 3);
                decorationTapView.Margin = new Thickness(0d, 25d, 0d, 0d);
                decorationTapView.VerticalOptions = LayoutOptions.FillAndExpand;
                decorationTapView.HorizontalOptions = LayoutOptions.FillAndExpand;
                decorationTapView.SetBinding(VisualElement.IsVisibleProperty, "IsSelectDraggableItem");
                decorationTapView.SetBinding(VisualElement.TranslationXProperty, "DecorationAreaTranslationX");
                decorationTapView.SetBinding(VisualElement.TranslationYProperty, "DecorationAreaTranslationY");
                decorationTapView.SetBinding(FENLEDEX.Views.Controls.Decoration.DecorationView.ItemsSourceProperty, "DecorationItems");
                decorationTapView.SetBinding(FENLEDEX.Views.Controls.Decoration.DecorationView.SelectedItemProperty, "SelectedDecorationItem");
                decorationTapView.SetBinding(VisualElement.ScaleProperty, "DisplayScale");
                decorationTapView.ItemTemplate = (DataTemplate)FindStaticResource("DragViewTemplateSelector");
                decorationTapView.IsClippedToBounds = false;
                decorationTapView.SetValue(FENLEDEX.Views.Controls.Decoration.DecorationView.ViewIdentifierProperty, "DecorationTapArea");
                // Taps on this layer run the same deselect command.
                var decorationTap = new TapGestureRecognizer();
                decorationTap.SetBinding(TapGestureRecognizer.CommandProperty, "DeselectAllItemCommand");
                decorationTapView.GestureRecognizers.Add(decorationTap);
                // It already spans columns 0-2, so in zoom only its row span needs to grow, from 2
                // to 4.
                decorationTapView.Triggers.Add(new DataTrigger(typeof(FENLEDEX.Views.Controls.Decoration.DecorationView))
                {
                    Binding = new Binding("IsZoom"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = Grid.RowSpanProperty, Value = 4 },
                    }
                });
                rootGrid.Children.Add(decorationTapView);

                // A third view over DecorationItems, using the operation template. It has no
                // SelectedItem binding, and TouchSelectEnable is set to false. It is added after
                // the drag layer, so it draws above it, and it shares the drag layer's visibility
                // binding.
                var decorationSelectView = new FENLEDEX.Views.Controls.Decoration.DecorationView();
                Grid.SetRow(decorationSelectView, 0);
                Grid.SetRowSpan(decorationSelectView, 2);
                Grid.SetColumn(decorationSelectView, 0);
                Grid.SetColumnSpan(decorationSelectView, 3);
                decorationSelectView.Margin = new Thickness(0d, 25d, 0d, 0d);
                decorationSelectView.VerticalOptions = LayoutOptions.FillAndExpand;
                decorationSelectView.HorizontalOptions = LayoutOptions.FillAndExpand;
                decorationSelectView.SetValue(FENLEDEX.Views.Controls.Decoration.DecorationView.TouchSelectEnableProperty, false);
                decorationSelectView.SetBinding(VisualElement.TranslationXProperty, "DecorationAreaTranslationX");
                decorationSelectView.SetBinding(VisualElement.TranslationYProperty, "DecorationAreaTranslationY");
                decorationSelectView.SetBinding(FENLEDEX.Views.Controls.Decoration.DecorationView.ItemsSourceProperty, "DecorationItems");
                decorationSelectView.SetBinding(VisualElement.ScaleProperty, "DisplayScale");
                decorationSelectView.ItemTemplate = (DataTemplate)FindStaticResource("DecorationItemOperationTemplateSelector");
                decorationSelectView.SetBinding(VisualElement.IsVisibleProperty, "IsSelectDraggableItem");
                // InputTransparent makes the layer itself let touches pass through. Setting
                // CascadeInputTransparent to false keeps its child views able to receive input.
                decorationSelectView.InputTransparent = true;
                decorationSelectView.CascadeInputTransparent = false;
                decorationSelectView.IsClippedToBounds = false;
                decorationSelectView.SetValue(FENLEDEX.Views.Controls.Decoration.DecorationView.ViewIdentifierProperty, "DecorationSelectView");
                decorationSelectView.Triggers.Add(new DataTrigger(typeof(FENLEDEX.Views.Controls.Decoration.DecorationView))
                {
                    Binding = new Binding("IsZoom"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = Grid.RowSpanProperty, Value = 4 },
                    }
                });
                rootGrid.Children.Add(decorationSelectView);

                // The spinner's container starts on the same cells as previewArea in normal mode,
                // rows 0-1 of the middle column. It is centered horizontally and shown only while
                // previewImage.IsLoading is true.
                var loadingLayout = new StackLayout();
                Grid.SetRow(loadingLayout, 0);
                Grid.SetRowSpan(loadingLayout, 2);
                Grid.SetColumn(loadingLayout, 1);
                Grid.SetColumnSpan(loadingLayout, 1);
                loadingLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                loadingLayout.HorizontalOptions = LayoutOptions.Center;
                loadingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", source: previewImage));
                // In zoom only the row span changes here. The container keeps column 1 with a span
                // of 1.
                loadingLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding("IsZoom"),
                    Value = "true",
                    Setters =
                    {
                        new Setter { Property = Grid.RowSpanProperty, Value = 4 },
                    }
                });

                // Bound to the same IsLoading source as its container, so it runs exactly while it
                // is shown.
                var loadingIndicator = new ActivityIndicator();
                loadingIndicator.VerticalOptions = LayoutOptions.FillAndExpand;
                loadingIndicator.HorizontalOptions = LayoutOptions.Center;
                loadingIndicator.Color = Color.Gray;
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading", source: previewImage));
                loadingLayout.Children.Add(loadingIndicator);
                // Added last, so the spinner draws above every decoration layer.
                rootGrid.Children.Add(loadingLayout);

                // The grid is returned as object. Its binding context and name scope travel with
                // it.
                return rootGrid;
            }

            /// <summary>
            /// Checks parentValues in their stored order and returns the first match. If none
            /// matches, it tries the application resources, and otherwise throws
            /// KeyNotFoundException. Because earlier parents win, a key defined at several levels
            /// resolves to the first one in parentValues.
            /// </summary>
            private object FindStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // A resources provider counts only when its resources have been created.
                    // Otherwise the parent is tried as a ResourceDictionary. A parent that is
                    // neither gives null and is skipped.
                    var resources = parent is Xamarin.Forms.Internals.IResourcesProvider provider && provider.IsResourcesCreated
                        ? provider.Resources
                        : parent as ResourceDictionary;
                    if (resources != null && resources.TryGetValue(key, out var value))
                        return value;
                }
                // When Application.Current is null, the lookup goes straight to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                // The message names the missing key, which helps trace which resource lookup
                // failed.
                throw new System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
