/*
 * Builds a paint-settings panel entirely in code. The panel has a horizontally scrolling row of
 * tool items, and tapping an item sends its PaintSettingMode to a bound command. Two overlays, one
 * with a width template and color palette and one with a width template above a footer spacer, are
 * shown or hidden by DataTriggers on SettingMode. The root grid binds to PaintSettingDataSource,
 * so every binding below resolves against that object. Both scroll handlers share the ScrollLeft
 * and ScrollRight fields and set their opacity to hint that more items lie off-screen on that
 * side.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Models;
using FENLEDEX.Models.Layout;
using System;
using System.Threading.Tasks;
using FENLEDEX.Views.Behavior;
using FENLEDEX.Resources.Localize;
using CarouselView.FormsPlugin.Abstractions;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaintOperationView : ContentView
    {
        /// <summary>
        /// Holds the scroll view and the indicator overlay stacked in one cell; the scroll handlers
        /// return early while this or either indicator field is null.
        /// </summary>
        Grid PaintSettingItemGrid;
        Image ScrollLeft;
        Image ScrollRight;

        public PaintOperationView()
        {
            // This is the local InitializeComponent below; it adds Resources before creating any
            // item, because the factory methods read those keys and cast them.
            InitializeComponent();
        }

        // 画面のレイアウトを構築します
        void InitializeComponent()
        {
            // リソース
            var buttonResources = new ResourceDictionary();
            var paintItemButtonStyle = new Style(typeof(ButtonEx));
            paintItemButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 48d });
            buttonResources.Add("PaintItemButtonStyle", paintItemButtonStyle);
            Resources.Add(buttonResources);

            var labelFontSize = new OnPlatform<double>();
            labelFontSize.Platforms.Add(new On { Platform = new[] { Device.iOS }, Value = 10d });
            labelFontSize.Platforms.Add(new On { Platform = new[] { Device.Android }, Value = 9d });
            Resources.Add("LabelFontSize", labelFontSize);

            var textStyleLabel = new Style(typeof(Label));
            textStyleLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = (double)labelFontSize });
            textStyleLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            textStyleLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("TextStyleLabel", textStyleLabel);

            var iconStyle = new Style(typeof(Image));
            iconStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            iconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            iconStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            Resources.Add("IconStyle", iconStyle);

            Resources.Add("IconRowDefinitionSize", 46);
            Resources.Add("LabelRowDefinitionSize", 30);
            Resources.Add("ColumnRowDefinitionSize", 62);

            var penWidthGrid = new ControlTemplate(LoadPenWidthGridTemplate);
            Resources.Add("PenWidthGrid", penWidthGrid);

            // ルート
            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.SetBinding(BindingContextProperty, "PaintSettingDataSource");
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GetApplicationGridLength("LayoutPreview_SettingHeight") });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // 塗り設定項目
            var settingItemLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
            Grid.SetRow(settingItemLayout, 0);
            settingItemLayout.Triggers.Add(CreateSettingModeTrigger(typeof(StackLayout), PaintSettingMode.EraserPen, false));

            settingItemLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            });

            var itemRowLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
            itemRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromHex("#80FFFFFF")
            });

            PaintSettingItemGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var itemScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            itemScrollView.Scrolled += ScrollView_Scrolled;
            itemScrollView.LayoutChanged += ScrollView_LayoutChanged;

            var itemStack = new StackLayout
            {
                Spacing = 10,
                Margin = new Thickness(0, 15, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(itemStack, 0);
            Grid.SetColumn(itemStack, 0);

            itemStack.Children.Add(CreatePaintSettingItem(
                CreateIcon("ic_preview_setting_detail_paint_kind_pen_nml.png"),
                CreateItemLabel(LocalizeStrings.gl_Setting_Paint_Pen),
                PaintSettingMode.NomalPen));
            itemStack.Children.Add(CreatePaintSettingItem(
                CreateIcon("ic_preview_setting_detail_paint_kind_blurpen_nml.png"),
                CreateItemLabel(LocalizeStrings.gl_Setting_Paint_BluaPen),
                PaintSettingMode.BurredPen));
            itemStack.Children.Add(CreatePaintSettingItem(
                CreateIcon("ic_preview_setting_detail_paint_kind_eraserpen_nml.png"),
                CreateItemLabel(LocalizeStrings.gl_Setting_Paint_Eraser),
                PaintSettingMode.EraserPen));
            itemStack.Children.Add(CreatePaintSettingItem(
                CreateIcon("ic_preview_setting_forefront_nml.png"),
                CreateItemLabel(LocalizeStrings.gl_Setting_Paint_Bring_To_Front),
                PaintSettingMode.MoveTopMost));

            var backMostIcon = CreateIcon("ic_preview_setting_mostback_nml.png");
            backMostIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
            itemStack.Children.Add(CreatePaintSettingItem(
                backMostIcon,
                CreateItemLabel(LocalizeStrings.gl_Setting_Paint_Bring_To_Back),
                PaintSettingMode.MoveBackMost));

            var clearLabel = CreateItemLabel(LocalizeStrings.gl_Setting_Paint_Clear);
            clearLabel.VerticalOptions = LayoutOptions.Start;
            clearLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            itemStack.Children.Add(CreatePaintSettingItem(
                CreateIcon("ic_preview_delete_item_nml.png"),
                clearLabel,
                PaintSettingMode.Clear));

            itemScrollView.Content = itemStack;
            PaintSettingItemGrid.Children.Add(itemScrollView);

            // スクロール可能を示す表示
            var scrollIndicatorGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true
            };
            scrollIndicatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            scrollIndicatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            scrollIndicatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            ScrollLeft = new Image
            {
                Source = "ic_preview_setting_scroll_effect_left.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 0,
                InputTransparent = true,
                Aspect = Aspect.Fill
            };
            Grid.SetColumn(ScrollLeft, 0);
            scrollIndicatorGrid.Children.Add(ScrollLeft);

            ScrollRight = new Image
            {
                Source = "ic_preview_setting_scroll_effect_right.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Opacity = 0,
                InputTransparent = true,
                Aspect = Aspect.Fill
            };
            Grid.SetColumn(ScrollRight, 2);
            scrollIndicatorGrid.Children.Add(ScrollRight);

            PaintSettingItemGrid.Children.Add(scrollIndicatorGrid);
            itemRowLayout.Children.Add(PaintSettingItemGrid);

            itemRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromHex("#80FFFFFF")
            });
            settingItemLayout.Children.Add(itemRowLayout);

            settingItemLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            });
            rootGrid.Children.Add(settingItemLayout);

            // ペン選択時の太さと色の設定
            var penColorGrid = new Grid { IsVisible = false };
            Grid.SetRow(penColorGrid, 0);
            Grid.SetRowSpan(penColorGrid, 2);
            Grid.SetColumn(penColorGrid, 0);
            penColorGrid.Triggers.Add(CreateSettingModeTrigger(typeof(Grid), PaintSettingMode.NomalPen, true));
            penColorGrid.Triggers.Add(CreateSettingModeTrigger(typeof(Grid), PaintSettingMode.BurredPen, true));

            var penColorLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
            penColorLayout.Children.Add(new TemplatedView { ControlTemplate = penWidthGrid });

            var colorPalette = new ColorPaletteView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Fill
            };
            colorPalette.SetBinding(ColorPaletteView.ItemsSourceProperty, "PaintColorList");
            colorPalette.SetBinding(ColorPaletteView.SelectedItemProperty, "SelectdColor");
            penColorLayout.Children.Add(colorPalette);

            penColorGrid.Children.Add(penColorLayout);
            rootGrid.Children.Add(penColorGrid);

            // 消しゴム選択時の太さの設定
            var eraserGrid = new Grid { IsVisible = false, VerticalOptions = LayoutOptions.End };
            Grid.SetRow(eraserGrid, 0);
            Grid.SetRowSpan(eraserGrid, 2);
            Grid.SetColumn(eraserGrid, 0);
            eraserGrid.Triggers.Add(CreateSettingModeTrigger(typeof(Grid), PaintSettingMode.EraserPen, true));

            var eraserLayout = new StackLayout { Spacing = 0, BackgroundColor = Color.Transparent };
            eraserLayout.Children.Add(new TemplatedView { ControlTemplate = penWidthGrid });

            var footerGrid = new Grid();
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GetApplicationGridLength("FooterBarHeightRequest") });
            footerGrid.Children.Add(new BoxView());
            eraserLayout.Children.Add(footerGrid);

            eraserGrid.Children.Add(eraserLayout);
            rootGrid.Children.Add(eraserGrid);

            Content = rootGrid;
        }

        // 塗り設定項目を生成します
        Grid CreatePaintSettingItem(Image icon, Label label, PaintSettingMode mode)
        {
            // Each item has a fixed cell size: a 46 icon row, a 30 label row and a 62-wide column.
            // The int casts match the int literals added to Resources.
            var itemGrid = new Grid { RowSpacing = 0 };
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength((int)Resources["IconRowDefinitionSize"]) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength((int)Resources["LabelRowDefinitionSize"]) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength((int)Resources["ColumnRowDefinitionSize"]) });

            Grid.SetRow(icon, 0);
            Grid.SetColumn(icon, 0);
            itemGrid.Children.Add(icon);

            Grid.SetRow(label, 1);
            Grid.SetColumn(label, 0);
            itemGrid.Children.Add(label);

            // Spans both rows and is added last, so it lies over the icon and label; a tap
            // anywhere on the item runs ChangeSettingModeCommand.
            var touchView = new TouchDetectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(touchView, 0);
            Grid.SetRowSpan(touchView, 2);
            Grid.SetColumn(touchView, 0);
            touchView.SetBinding(TouchDetectionView.TouchUpInsideCommandProperty, "ChangeSettingModeCommand");
            // Set as a plain value rather than bound, so each item always passes its own fixed
            // mode.
            touchView.SetValue(TouchDetectionView.TouchUpInsideCommandParameterProperty, mode);
            itemGrid.Children.Add(touchView);

            return itemGrid;
        }

        Image CreateIcon(string source)
        {
            return new Image
            {
                Style = (Style)Resources["IconStyle"],
                Source = source
            };
        }

        Label CreateItemLabel(string text)
        {
            return new Label
            {
                Style = (Style)Resources["TextStyleLabel"],
                Text = text
            };
        }

        // 設定モードによって表示を切り替えるトリガーを生成します
        static DataTrigger CreateSettingModeTrigger(Type targetType, PaintSettingMode mode, bool isVisible)
        {
            // When SettingMode equals mode, IsVisible becomes isVisible; otherwise the element
            // keeps its own IsVisible, which is false for the overlays and true for the setting
            // row.
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("SettingMode"),
                Value = mode
            };
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = isVisible });
            return trigger;
        }

        static GridLength GetApplicationGridLength(string key)
        {
            var value = Application.Current.Resources[key];
            if (value is GridLength gridLength)
            {
                return gridLength;
            }
            if (value is OnPlatform<double> platformValue)
            {
                return new GridLength((double)platformValue);
            }
            return new GridLength(Convert.ToDouble(value));
        }

        // スクロールビューのスクロールが変わった際に呼ばれます
        async void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (PaintSettingItemGrid == null)
            {
                return;
            }
            if (ScrollLeft == null || ScrollRight == null)
            {
                return;
            }

            // スクロールが左端にあるときか右端にあるかどうか
            var isScrollLeft = e.ScrollX == 0.0 ? true : false;
            // At the right end the visible edge, ScrollX plus the scroll view's width, meets the
            // content width; both sides are rounded so sub-pixel layout values still match, e.g.
            // content 620.4 and 300 + 320.2 both round to 620.
            var scrollView = (ScrollView)sender;
            var isScrollRight = Math.Round(scrollView.ContentSize.Width) == Math.Round(e.ScrollX + scrollView.Width) ? true : false;

            // スクロールの値によってメモリを表示するか制御する
            if (ScrollLeft.Opacity == 0.0 && ScrollRight.Opacity == 0.0)
            {
                // スクロールの値が異なる場合スクロール可能と解釈し表示
                ScrollLeft.FadeTo(isScrollLeft ? 0 : 1);
                // When both indicators are hidden, as at start, fades are started without
                // awaiting; for example, at ScrollX 0 with content wider than the view, only the
                // right indicator fades in.
                ScrollRight.FadeTo(isScrollRight ? 0 : 1);
            }
            else
            {
                // Targets are exactly 0 or 1, so an opacity left mid-fade counts as a mismatch and
                // starts a new pair of fades.
                if (ScrollLeft.Opacity != (isScrollLeft ? 0 : 1) ||
                    ScrollRight.Opacity != (isScrollRight ? 0 : 1))
                {
                    // Each indicator is faded to the state matching its side, and its opacity is
                    // forced to that exact value after the fade so the next check sees it.
                    await Task.WhenAll(ScrollLeft.FadeTo(isScrollLeft ? 0 : 1), ScrollRight.FadeTo(isScrollRight ? 0 : 1));
                    ScrollLeft.Opacity = isScrollLeft ? 0 : 1;
                    ScrollRight.Opacity = isScrollRight ? 0 : 1;
                }
            }
        }

        // スクロールビューのレイアウトが更新された際に呼ばれます
        void ScrollView_LayoutChanged(object sender, EventArgs e)
        {
            if (PaintSettingItemGrid == null)
            {
                return;
            }
            if (ScrollLeft == null || ScrollRight == null)
            {
                return;
            }

            // 現在のスクロール位置
            var scrollX = (sender as ScrollView).ScrollX;

            // A negative offset, for example -12, is treated as 0 so that it counts as the left
            // edge.
            scrollX = scrollX < 0.0 ? 0.0 : scrollX;

            // スクロールが左端にあるときか右端にあるかどうか
            var isScrollLeft = scrollX == 0.0 ? true : false;
            var scrollView = (ScrollView)sender;
            var isScrollRight = Math.Round(scrollView.ContentSize.Width) == Math.Round(scrollX + scrollView.Width) ? true : false;

            // スクロールの値によってメモリを表示するか制御する
            if (ScrollLeft.Opacity == 0.0 && ScrollRight.Opacity == 0.0)
            {
                // スクロールの値が異なる場合スクロール可能と解釈し表示
                ScrollLeft.FadeTo(isScrollLeft ? 0 : 1);
                ScrollRight.FadeTo(isScrollRight ? 0 : 1);
            }
            else
            {
                // On a mismatch this handler does not fade; it hides one indicator at once, the
                // left one when at the left edge and the right one otherwise.
                if (ScrollLeft.Opacity != (isScrollLeft ? 0 : 1) ||
                    ScrollRight.Opacity != (isScrollRight ? 0 : 1))
                {
                    (isScrollLeft ? ScrollLeft : ScrollRight).Opacity = 0;
                }
            }
        }
    }

}
