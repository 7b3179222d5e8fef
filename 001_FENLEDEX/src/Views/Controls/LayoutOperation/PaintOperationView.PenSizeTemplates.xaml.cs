/*
 * Builds, in code, the pen-size settings row for PaintOperationView. The row is a white grid
 * holding a horizontal, non-wrapping flex list of pen-size swatches and an OK button, with silver
 * rules along its top and bottom edges. The list, the selection and the command are read through
 * template bindings to the templated parent's BindingContext, so they resolve only when the grid
 * is applied as a control template. A separate selector picks a group-header or grid-item template
 * for paper setting items.
 */
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Resources.Localize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
	public partial class PaintOperationView : ContentView
	{
		/// <summary>
		/// Looks in the view's own resource dictionary first, then the application's, so a local
		/// entry wins when both define the key; returns null when neither has it.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var localValue))
			{
				return localValue;
			}
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			{
				return appValue;
			}
			return null;
		}

		/// <summary>
		/// The "PenWidthGrid" control template: the pen size row with its OK button.
		/// </summary>
		private object LoadPenWidthGridTemplate()
		{
			return LoadPenSizeSettingLayout();
		}

		private View LoadPenSizeSettingLayout()
		{
			var grid = new Grid
			{
				BackgroundColor = Color.White
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)FindStaticResource("PaintOperation_PenSizeHeight") });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// The OK button gets a fixed 68-unit column, and the star column gives the flex list
			// all remaining width.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(68) });

			var okButton = new ButtonEx
			{
				Style = (Style)FindStaticResource("CommonButtonStyleLight"),
				Text = LocalizeStrings.gl_OK,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(4, 4, 4, 4)
			};
			okButton.SetBinding(Button.CommandProperty, new TemplateBinding("BindingContext.ChangeSettingModeCommand"));
			// Pressing OK hands PaintSettingMode.SelectItem to the bound ChangeSettingModeCommand.
			okButton.CommandParameter = PaintSettingMode.SelectItem;
			grid.Children.Add(okButton, 1, 0);

			var penSizeLayout = new FlexLayoutEx
			{
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(4, 4, 4, 4)
			};
			penSizeLayout.SetValue(FlexLayout.DirectionProperty, FlexDirection.Row);
			penSizeLayout.SetValue(FlexLayout.WrapProperty, FlexWrap.NoWrap);
			penSizeLayout.SetValue(FlexLayout.JustifyContentProperty, FlexJustify.Start);
			penSizeLayout.SetValue(FlexLayout.AlignItemsProperty, FlexAlignItems.Center);
			penSizeLayout.SetValue(FlexLayout.AlignContentProperty, FlexAlignContent.Start);
			penSizeLayout.SetBinding(FlexLayoutEx.ItemsSourceProperty, new TemplateBinding("BindingContext.PenSizeList"));
			// Items come from PenSizeList, and the highlighted entry is bound to PenSize; each
			// entry is built by LoadPenSizeItem.
			penSizeLayout.SetBinding(FlexLayoutEx.SelectedItemProperty, new TemplateBinding("BindingContext.PenSize"));
			penSizeLayout.SetValue(FlexLayoutEx.ItemTemplateProperty, new DataTemplate(LoadPenSizeItem));
			grid.Children.Add(penSizeLayout, 0, 0);

			var topLine = new BoxView
			{
				BackgroundColor = Color.Silver,
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			// The arguments are left 0, right 2, top 0 and bottom 1, so the line spans both
			// columns of row 0 on top of the content. StartAndExpand pins this line to the top
			// edge, and EndAndExpand pins the next one to the bottom.
			grid.Children.Add(topLine, 0, 2, 0, 1);

			var bottomLine = new BoxView
			{
				BackgroundColor = Color.Silver,
				HeightRequest = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.EndAndExpand
			};
			grid.Children.Add(bottomLine, 0, 2, 0, 1);

			return grid;
		}

		/// <summary>
		/// Each entry is a 48x32 PenSizeView bound to the item's LineWidth, IsSelected and
		/// IsBlurred, wrapped in a StackLayout.
		/// </summary>
		private static object LoadPenSizeItem()
		{
			var penSizeView = new PenSizeView();
			penSizeView.SetBinding(PenSizeView.PenSizeProperty, new Binding("LineWidth"));
			penSizeView.SetBinding(PenSizeView.IsSelectedProperty, new Binding("IsSelected"));
			penSizeView.SetBinding(PenSizeView.IsBlurredProperty, new Binding("IsBlurred"));
			penSizeView.WidthRequest = 48;
			penSizeView.HeightRequest = 32;

			var layout = new StackLayout();
			layout.Children.Add(penSizeView);
			return layout;
		}
	}

	public class PaperSettingItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate GroupHeader { get; set; }
		public DataTemplate GridItem { get; set; }

		/// <summary>
		/// A null item yields no template, and a non-PaperSettingItem gets GroupHeader. A
		/// PaperSettingItem gets GridItem only when GroupHeaderText is null or empty; for example,
		/// "" gives GridItem and "A4" gives GroupHeader.
		/// </summary>
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item == null)
			{
				return null;
			}
			var paperSettingItem = item as PaperSettingItem;
			if (paperSettingItem == null)
			{
				return GroupHeader;
			}
			if (string.IsNullOrEmpty(paperSettingItem.GroupHeaderText))
			{
				return GridItem;
			}
			return GroupHeader;
		}
	}
}
