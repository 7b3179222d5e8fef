/*
 * Builds the QR code operation panel entirely in code: shared styles and item templates are
 * registered as resources, then a root grid bound to QrCodeSettingDataSource stacks three areas.
 * The setting list has no visibility trigger of its own. The size list is shown only while
 * SettingMode is QrCodeSize, and the URL input only while it is UrlInput. Both lists use one
 * template selector, and the URL area's buttons bind to view-model commands. Key controls such as
 * the lists, scroll-arrow images (starting at opacity 0) and the URL entry are exposed as
 * properties so callers can drive them.
 */
using System;
using FENLEDEX.Models.Layout;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
    /// <summary>
    /// QRコード設定画面
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeOperationView : ContentView
    {
        #region　プロパティ
        /// <summary>
        /// QRコード設定画面を取得する。
        /// </summary>
        public Grid SettingGrid { get; private set; }

        /// <summary>
        /// QRコード設定リストを取得する。
        /// </summary>
        public HorizontalItemView QRSettingItemView { get; private set; }

        /// <summary>
        /// 設定左矢印を取得する。
        /// </summary>
        public Image SettingScrollLeft { get; private set; }

        /// <summary>
        /// 設定右矢印を取得する。
        /// </summary>
        public Image SettingScrollRight { get; private set; }

        /// <summary>
        /// QRコードのサイズ設定エリアを取得する。
        /// </summary>
        public Grid SizeSettingGrid { get; private set; }

        /// <summary>
        /// QRコードのサイズ設定リストを取得する。
        /// </summary>
        public HorizontalItemView QRSizeItemView { get; private set; }

        /// <summary>
        /// サイズ設定左矢印を取得する。
        /// </summary>
        public Image SizeSettingScrollLeft { get; private set; }

        /// <summary>
        /// サイズ設定右矢印を取得する。
        /// </summary>
        public Image SizeSettingScrollRight { get; private set; }

        /// <summary>
        /// URL入力欄を取得する。
        /// </summary>
        public StackLayout UrlEntryLayout { get; private set; }

        /// <summary>
        /// URL入力テキストボックスを取得する。
        /// </summary>
        public EntryEx InputTextEntry { get; private set; }
        #endregion


        /// <summary>
        /// QRCodeOperationView
        /// </summary>
        public QrCodeOperationView()
        {
            // Calls the private builder below, which assigns every exposed property, so they stay
            // null until it returns.
            InitializeComponent();
        }

        #region ========== 非公開関数 ==========
        /// <summary>
        /// 画面を構築する。
        /// </summary>
        private void InitializeComponent()
        {
            // 共通リソース
            var resources = new ResourceDictionary();

            var qrCodeItemButtonStyle = new Style(typeof(ButtonEx))
            {
                BasedOn = (Style)this.FindStaticResource("CommonButtonStyleLight"),
            };
            qrCodeItemButtonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 60d });
            qrCodeItemButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 32d });
            resources.Add("QrCodeItemButtonStyle", qrCodeItemButtonStyle);

            resources.Add("imageSourceConverter", new FENLEDEX.Views.Converter.ImageSourceConverter());

            var textTemplate = new DataTemplate(this.CreateTextTemplateContent);
            resources.Add("TextTemplate", textTemplate);

            var normalTemplate = new DataTemplate(this.CreateNormalTemplateContent);
            resources.Add("NormalTemplate", normalTemplate);

            var settingItemTemplateSelector = new LayoutSettingItemTemplateSelector
            {
                NormalTemplate = normalTemplate,
                TextTemplate = textTemplate,
            };
            resources.Add("settingItemTemplateSelector", settingItemTemplateSelector);

            this.Resources.Add(resources);

            var labelFontSize = new OnPlatform<double> { iOS = 10d, Android = 9d };
            this.Resources.Add("LabelFontSize", labelFontSize);

            var textStyleLabel = new Style(typeof(Label));
            textStyleLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = labelFontSize });
            textStyleLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            textStyleLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            this.Resources.Add("TextStyleLabel", textStyleLabel);

            var iconStyle = new Style(typeof(Image));
            iconStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 50d });
            iconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            iconStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            this.Resources.Add("IconStyle", iconStyle);

            this.Resources.Add("IconRowDefinitionSize", 46);
            this.Resources.Add("LabelRowDefinitionSize", 30);
            this.Resources.Add("ColumnRowDefinitionSize", 62);

            var settingHeightStyle = new Style(typeof(StackLayout));
            settingHeightStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this.FindStaticResource("LayoutPreview_SettingHeight") });
            this.Resources.Add("SettingHeightStyle", settingHeightStyle);

            // ルート
            var rootGrid = new Grid
            {
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.End,
            };
            rootGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("QrCodeSettingDataSource"));

            // QRコード設定エリア
            var settingAreaGrid = new Grid
            {
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.End,
            };
            settingAreaGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)this.FindStaticResource("LayoutPreview_SettingHeight") });
            settingAreaGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56d) });

            var settingLayout = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
            };
            Grid.SetRow(settingLayout, 0);
            settingLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            });

            var settingRowLayout = new StackLayout
            {
                Spacing = 0d,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            settingRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15d,
                HorizontalOptions = LayoutOptions.Start,
            });

            this.SettingGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            this.QRSettingItemView = new HorizontalItemView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            this.QRSettingItemView.SetValue(HorizontalItemView.SpacingProperty, 0d);
            this.QRSettingItemView.SetBinding(HorizontalItemView.ItemsSourceProperty, new Binding("LayoutQrCodeSettingItems"));
            this.QRSettingItemView.ItemTemplate = settingItemTemplateSelector;
            this.QRSettingItemView.SetBinding(HorizontalItemView.SelectedItemProperty, new Binding("SelectQrCodeSettingItem"));
            this.SettingGrid.Children.Add(this.QRSettingItemView);

            var settingScrollGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
            };
            settingScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            settingScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            settingScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            this.SettingScrollLeft = new Image
            {
                Source = "ic_preview_setting_scroll_effect_left.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 0d,
                InputTransparent = true,
                Aspect = Aspect.Fill,
            };
            Grid.SetColumn(this.SettingScrollLeft, 0);
            settingScrollGrid.Children.Add(this.SettingScrollLeft);

            this.SettingScrollRight = new Image
            {
                Source = "ic_preview_setting_scroll_effect_right.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Opacity = 0d,
                InputTransparent = true,
                Aspect = Aspect.Fill,
            };
            Grid.SetColumn(this.SettingScrollRight, 2);
            settingScrollGrid.Children.Add(this.SettingScrollRight);

            this.SettingGrid.Children.Add(settingScrollGrid);
            settingRowLayout.Children.Add(this.SettingGrid);

            settingRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15d,
                HorizontalOptions = LayoutOptions.End,
            });
            settingLayout.Children.Add(settingRowLayout);

            settingLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            });
            settingAreaGrid.Children.Add(settingLayout);
            rootGrid.Children.Add(settingAreaGrid);

            // QRコードサイズ設定エリア
            var sizeAreaGrid = new Grid
            {
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false,
            };
            sizeAreaGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(41d) });
            sizeAreaGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)this.FindStaticResource("LayoutPreview_SettingHeight") });
            sizeAreaGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(56d) });

            var sizeAreaTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SettingMode"),
                Value = QrCodeSettingMode.QrCodeSize,
            };
            sizeAreaTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            sizeAreaGrid.Triggers.Add(sizeAreaTrigger);

            var sizeHeaderLayout = new StackLayout
            {
                Spacing = 0d,
                HeightRequest = 41d,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d),
            };
            Grid.SetRow(sizeHeaderLayout, 0);
            sizeHeaderLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
            });

            var sizeOkButton = new ButtonEx
            {
                Style = qrCodeItemButtonStyle,
                Text = LocalizeStrings.gl_OK,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(4d, 4d, 4d, 4d),
                CommandParameter = QrCodeSettingMode.QrCodeSetting,
            };
            sizeOkButton.SetBinding(Button.CommandProperty, new Binding("ChangeSettingModeCommand"));
            sizeHeaderLayout.Children.Add(sizeOkButton);

            sizeHeaderLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
            });
            sizeAreaGrid.Children.Add(sizeHeaderLayout);

            var sizeSettingLayout = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Style = settingHeightStyle,
                Margin = new Thickness(0d),
            };
            Grid.SetRow(sizeSettingLayout, 1);
            sizeSettingLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            });

            var sizeRowLayout = new StackLayout
            {
                Spacing = 0d,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            sizeRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15d,
                HorizontalOptions = LayoutOptions.Start,
            });

            this.SizeSettingGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            this.QRSizeItemView = new HorizontalItemView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };
            this.QRSizeItemView.SetValue(HorizontalItemView.SpacingProperty, 0d);
            this.QRSizeItemView.SetBinding(HorizontalItemView.ItemsSourceProperty, new Binding("LayoutQrCodeSizeItems"));
            this.QRSizeItemView.ItemTemplate = settingItemTemplateSelector;
            this.QRSizeItemView.SetBinding(HorizontalItemView.SelectedItemProperty, new Binding("SelectQrCodeSizeItem"));
            this.SizeSettingGrid.Children.Add(this.QRSizeItemView);

            var sizeScrollGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputTransparent = true,
            };
            sizeScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            sizeScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sizeScrollGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            this.SizeSettingScrollLeft = new Image
            {
                Source = "ic_preview_setting_scroll_effect_left.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 0d,
                InputTransparent = true,
                Aspect = Aspect.Fill,
            };
            Grid.SetColumn(this.SizeSettingScrollLeft, 0);
            sizeScrollGrid.Children.Add(this.SizeSettingScrollLeft);

            this.SizeSettingScrollRight = new Image
            {
                Source = "ic_preview_setting_scroll_effect_right.png",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                Opacity = 0d,
                InputTransparent = true,
                Aspect = Aspect.Fill,
            };
            Grid.SetColumn(this.SizeSettingScrollRight, 2);
            sizeScrollGrid.Children.Add(this.SizeSettingScrollRight);

            this.SizeSettingGrid.Children.Add(sizeScrollGrid);
            sizeRowLayout.Children.Add(this.SizeSettingGrid);

            sizeRowLayout.Children.Add(new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 15d,
                HorizontalOptions = LayoutOptions.End,
            });
            sizeSettingLayout.Children.Add(sizeRowLayout);

            sizeSettingLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            });
            sizeAreaGrid.Children.Add(sizeSettingLayout);
            rootGrid.Children.Add(sizeAreaGrid);

            // URL入力エリア
            var urlAreaGrid = new Grid
            {
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false,
            };
            urlAreaGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)this.FindStaticResource("QrCode_UrlInputHeight") });
            urlAreaGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)this.FindStaticResource("LayoutPreview_SettingHeight") });
            var footerRow = new RowDefinition();
            footerRow.SetBinding(RowDefinition.HeightProperty, new Binding("SettingAreaHeight"));
            urlAreaGrid.RowDefinitions.Add(footerRow);
            urlAreaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44d) });
            urlAreaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            urlAreaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            urlAreaGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44d) });

            var urlAreaTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("SettingMode"),
                Value = QrCodeSettingMode.UrlInput,
            };
            urlAreaTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            urlAreaGrid.Triggers.Add(urlAreaTrigger);

            this.UrlEntryLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                IsVisible = false,
            };
            Grid.SetRow(this.UrlEntryLayout, 0);
            Grid.SetRowSpan(this.UrlEntryLayout, 2);
            Grid.SetColumn(this.UrlEntryLayout, 0);
            Grid.SetColumnSpan(this.UrlEntryLayout, 4);

            var urlEntryTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("SettingMode"),
                Value = QrCodeSettingMode.UrlInput,
            };
            urlEntryTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            this.UrlEntryLayout.Triggers.Add(urlEntryTrigger);

            this.UrlEntryLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            });

            this.InputTextEntry = new EntryEx
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40d,
                Placeholder = LocalizeStrings.gl_Setting_QRCode_Edit_URL_Enter_Here,
                FontSize = 14d,
                Keyboard = Keyboard.Url,
                Margin = new Thickness(12d, 24d, 12d, 0d),
            };
            Grid.SetRow(this.InputTextEntry, 0);
            Grid.SetRowSpan(this.InputTextEntry, 2);
            Grid.SetColumn(this.InputTextEntry, 0);
            Grid.SetColumnSpan(this.InputTextEntry, 4);
            this.InputTextEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: this.UrlEntryLayout));
            this.InputTextEntry.SetBinding(Entry.TextProperty, new Binding("UrlText"));
            this.UrlEntryLayout.Children.Add(this.InputTextEntry);

            var openBrowserButton = new ButtonEx
            {
                Style = (Style)this.FindStaticResource("CommonButtonStyleLight"),
                Text = LocalizeStrings.gl_Setting_QRCode_Edit_URL_Open_Web_Browser,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(12d, 12d, 12d, 24d),
            };
            openBrowserButton.SetBinding(Button.CommandProperty, new Binding("OnViewLinkInBrowserCommand"));
            this.UrlEntryLayout.Children.Add(openBrowserButton);

            this.UrlEntryLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            });
            urlAreaGrid.Children.Add(this.UrlEntryLayout);

            var footerBackground = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
            };
            Grid.SetRow(footerBackground, 2);
            Grid.SetColumn(footerBackground, 0);
            Grid.SetColumnSpan(footerBackground, 4);
            urlAreaGrid.Children.Add(footerBackground);

            var cancelLayout = new StackLayout
            {
                Margin = (Thickness)this.FindStaticResource("FooterButtonMargin"),
            };
            Grid.SetRow(cancelLayout, 2);
            Grid.SetColumn(cancelLayout, 0);
            Grid.SetColumnSpan(cancelLayout, 2);

            var cancelButton = new ButtonEx
            {
                Style = (Style)this.FindStaticResource("CommonButtonStyleLight"),
                Text = LocalizeStrings.gl_Cancel,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true,
            };
            cancelButton.SetBinding(Button.CommandProperty, new Binding("OnUrlEditCancelCommand"));
            cancelLayout.Children.Add(cancelButton);
            urlAreaGrid.Children.Add(cancelLayout);

            var okLayout = new StackLayout
            {
                Margin = (Thickness)this.FindStaticResource("FooterButtonMargin"),
            };
            Grid.SetRow(okLayout, 2);
            Grid.SetColumn(okLayout, 2);
            Grid.SetColumnSpan(okLayout, 2);

            var okButton = new ButtonEx
            {
                Style = (Style)this.FindStaticResource("CommonButtonStyleDark"),
                Text = LocalizeStrings.gl_OK,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = true,
            };
            okButton.SetBinding(Button.CommandProperty, new Binding("OnUrlEditOkCommand"));
            okLayout.Children.Add(okButton);
            urlAreaGrid.Children.Add(okLayout);

            rootGrid.Children.Add(urlAreaGrid);

            this.Content = rootGrid;
        }

        /// <summary>
        /// 静的リソースを検索する。
        /// </summary>
        /// <param name="key">リソースキー</param>
        /// <returns>リソース</returns>
        private object FindStaticResource(string key)
        {
            object value;
            // The view's own dictionary is checked first, so a key added locally overrides the
            // application-level one.
            if (this.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // When neither dictionary has the key, the result is null; a (GridLength) or
            // (Thickness) cast on it then throws, while a (Style) cast yields null.
            return null;
        }

        /// <summary>
        /// 文字だけの設定項目 (QrCodeOperationView.TextItemTemplate の枠付き見出し) を作る。
        /// </summary>
        private object CreateTextTemplateContent()
        {
            // Used as the DataTemplate factory for "TextTemplate", so it runs once for each item
            // the selector assigns to that template.
            return CreateOperationItemTemplate().CreateContent();
        }

        /// <summary>
        /// アイコン付きの設定項目 (QrCodeOperationView.IconItemTemplate の ItemTemplateLoader) を作る。
        /// </summary>
        private object CreateNormalTemplateContent()
        {
            return new ItemTemplateLoader().LoadDataTemplate();
        }
        #endregion
    }
}
