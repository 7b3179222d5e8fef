/*
 * Builds, in code, the visual tree for one icon cell of the QR code operation view: a fixed
 * six-row, three-column grid holding two overlapping icon images, a check mark, a caption label
 * and a transparent touch layer. Every element takes its content and state from bindings to the
 * cell's binding context (Caption, ImageName, ImageStream, Highlighted, IsSelected and the touch
 * commands), so the item model drives the whole cell. Children are added in drawing order, so
 * later ones sit above earlier ones and the touch layer, added last, covers everything.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Common.Binding;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    public partial class QrCodeOperationView : ContentView
    {
        private sealed partial class ItemTemplateLoader
        {
            /// <summary>
            /// Each call builds a fresh, independent tree, so no element is shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Fixed sizes make the cell 91 points tall (15+15+7+24+15+15) and 66 points wide
                // (28+28+10).
                var grid = new Grid()
                {
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0,0,0,0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(15) },
                        new RowDefinition { Height = new GridLength(15) },
                        new RowDefinition { Height = new GridLength(7) },
                        new RowDefinition { Height = new GridLength(24) },
                        new RowDefinition { Height = new GridLength(15) },
                        new RowDefinition { Height = new GridLength(15) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(28) },
                        new ColumnDefinition { Width = new GridLength(28) },
                        new ColumnDefinition { Width = new GridLength(10) },
                    },
                };
                // Gives each cell tree its own name scope, separate from the page's and from other
                // cells'.
                NameScope.SetNameScope(grid, new NameScope());

                var nameImage = new Image
                {
                    WidthRequest = 50,
                    HeightRequest = 46,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Triggers =
                    {
                        new DataTrigger(typeof(Image))
                        {
                            Binding = new Binding { Path = "Caption" },
                            Value = "",
                            Setters =
                            {
                                new Setter { Property = Grid.RowProperty, Value = 1 },
                            }
                        },
                    },
                };
                // Rows 1 to 3 add up to 15+7+24 = 46 points, matching HeightRequest, and columns 0
                // to 1 give 56 points of width for the 50-point request.
                Grid.SetRow(nameImage, 1);
                Grid.SetRowSpan(nameImage, 3);
                Grid.SetColumn(nameImage, 0);
                Grid.SetColumnSpan(nameImage, 2);
                // The picture comes through these attached properties rather than Source: a normal
                // name, a highlight name, and the Highlighted flag.
                nameImage.SetBinding(Views.Effects.Controls.BackGroundImageNameProperty, new Binding { Path = "ImageName" });
                nameImage.SetBinding(Views.Effects.Controls.HilightBackGroundImageNameProperty, new Binding { Path = "HighlightImageName" });
                nameImage.SetBinding(Views.Effects.Controls.HilightedProperty, new Binding { Path = "Highlighted" });
                grid.Children.Add(nameImage);

                // Occupies exactly the same cells as nameImage but is fed by streams instead of
                // names; being added later, it draws above nameImage.
                var streamImage = new Image
                {
                    WidthRequest = 50,
                    HeightRequest = 46,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Triggers =
                    {
                        new DataTrigger(typeof(Image))
                        {
                            Binding = new Binding { Path = "Caption" },
                            Value = "",
                            Setters =
                            {
                                new Setter { Property = Grid.RowProperty, Value = 1 },
                            }
                        },
                    }
                };
                Grid.SetRow(streamImage, 1);
                Grid.SetRowSpan(streamImage, 3);
                Grid.SetColumn(streamImage, 0);
                Grid.SetColumnSpan(streamImage, 2);
                streamImage.SetBinding(Views.Effects.Controls.BackGroundImageStreamProperty, new Binding { Path = "ImageStream" });
                streamImage.SetBinding(Views.Effects.Controls.HighlightBackGroundImageStreamProperty, new Binding { Path = "HighlightImageStream" });
                streamImage.SetBinding(Views.Effects.Controls.HilightedProperty, new Binding { Path = "Highlighted" });
                grid.Children.Add(streamImage);

                // Check mark placed over the icon's upper right; its visibility follows IsSelected
                // through the trigger below.
                var checkImage = new Image
                {
                    Source = ImageSource.FromFile("ic_preview_check.png"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Opacity = 100,
                    Triggers =
                    {
                        new DataTrigger(typeof(Image))
                        {
                            // When IsSelected is false, opacity drops to 0, so the mark is hidden
                            // but still keeps its cells.
                            Binding = new Binding { Path = "IsSelected" },
                            Value = "false",
                            Setters =
                            {
                                new Setter { Property = VisualElement.OpacityProperty, Value = 0d },
                            }
                        },
                    }
                };
                // Rows 1 to 2 give 15+7 = 22 points of height in the 28-point column 1.
                Grid.SetRow(checkImage, 1);
                Grid.SetRowSpan(checkImage, 2);
                Grid.SetColumn(checkImage, 1);
                grid.Children.Add(checkImage);

                var captionLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Xamarin.Forms.Color.Black,
                };
                // The automation id also comes from the model, so each cell's label can be told
                // apart.
                captionLabel.SetBinding(Views.Effects.Automation.IdProperty, new Binding { Path = "AutomationId" });
                // Rows 4 to 5 give 30 points for the caption, below the icon area.
                Grid.SetRow(captionLabel, 4);
                Grid.SetRowSpan(captionLabel, 2);
                Grid.SetColumn(captionLabel, 0);
                Grid.SetColumnSpan(captionLabel, 2);
                captionLabel.SetBinding(Label.TextProperty, new Binding("Caption"));
                // Black is the normal text color and Gray the highlighted one; the Highlighted
                // binding below picks between them.
                captionLabel.SetValue(Views.Effects.Controls.LabelTextColorProperty, Xamarin.Forms.Color.Black);
                captionLabel.SetValue(Views.Effects.Controls.LabelHilightedTextColorProperty, Xamarin.Forms.Color.Gray);
                captionLabel.SetBinding(Views.Effects.Controls.HilightedProperty, new Binding("Highlighted"));
                // Caps the caption at two lines to fit the 30 points of rows 4 to 5.
                captionLabel.SetValue(Views.Effects.Controls.LabelMaxLinesProperty, 2);
                captionLabel.FontSize = new Xamarin.Forms.OnPlatform<double>() {iOS=10, Android=9 };
                grid.Children.Add(captionLabel);

                var touchView = new TouchDetectionView
                {
                    Margin = new Thickness( 0, 0 ,0  ,0),
                    BackgroundColor = Color.Transparent,
                };
                // Spans all 6 rows and 3 columns, 91 by 66 points, including the 10-point right
                // column that nothing else uses, so a touch anywhere in the cell reaches it.
                Grid.SetRow(touchView, 0);
                Grid.SetRowSpan(touchView, 6);
                Grid.SetColumn(touchView, 0);
                Grid.SetColumnSpan(touchView, 3);
                // Press and release go to the model's TouchDown, TouchUpOutside and TouchUpInside
                // commands, so the cell itself holds no touch logic.
                touchView.SetBinding(TouchDetectionView.TouchDownCommandProperty, new Binding() { Path = "TouchDown" });
                touchView.SetBinding(TouchDetectionView.TouchUpOutsideCommandProperty, new Binding { Path = "TouchUpOutside" });
                touchView.SetBinding(TouchDetectionView.TouchUpInsideCommandProperty, new Binding { Path = "TouchUpInside" });
                grid.Children.Add(touchView);

                // The caller gets the finished grid with all five children in place.
                return grid;
            }
        }
    }
}
