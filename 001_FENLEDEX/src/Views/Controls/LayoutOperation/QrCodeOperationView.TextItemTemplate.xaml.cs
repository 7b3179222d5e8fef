/*
 * Builds the item template for the QR code operation view's list of layout operations, and looks
 * up the shared text style it uses. Each item is a fixed-width grid whose middle row holds a
 * caption frame, with a check mark overlaid on it. The caption binds to the item's Caption and
 * Highlighted values. The check mark is hidden by a trigger whenever the bound IsSelected is
 * false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FENLEDEX.ViewModels;
using FENLEDEX.Models.Layout;
using FENLEDEX.Models.Layout.LayoutSettingItem;
using FENLEDEX.Models;
using FENLEDEX.Models.Layout.Decoration;
using FENLEDEX.Resources.Localize;
using FENLEDEX.Views.Controls;
using FENLEDEX.Views.Effects;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
	public partial class QrCodeOperationView : ContentView
	{
		#region   "멤버 함수 = Private"

		DataTemplate CreateOperationItemTemplate ()
		{
			// The factory lambda runs once for each item, so every item gets its own grid and
			// controls.
			return new DataTemplate (() =>
			{
				var itemGrid = new Grid
				{
					RowSpacing = 0d,
					ColumnSpacing = 0d,
					Padding = new Thickness (0d),
					Margin = new Thickness (0d),
				};
				// The two star rows share the leftover height equally, which vertically centers
				// the 46-unit caption row.
				itemGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
				itemGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (46d) });
				itemGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
				itemGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (100d) });

				var captionFrame = new Frame
				{
					HasShadow = false,
					BackgroundColor = new Color (0.9333333373069763, 0.9372549057006836, 0.9411764740943909, 1d),
					Margin = new Thickness (0d, 0d, 10d, 0d),
					Padding = new Thickness (0d),
					CornerRadius = 3f,
					VerticalOptions = LayoutOptions.Fill,
					HorizontalOptions = LayoutOptions.Fill,
				};
				Grid.SetRow (captionFrame, 1);

				var captionLabel = new Label ();
				captionLabel.SetBinding (Label.TextProperty, nameof (LayoutOperationItem.Caption));
				// When the key is not found, the style is set to null and the label keeps default
				// styling.
				captionLabel.Style = FindStyle ("StandardLabelTextStyle");
				captionLabel.SetValue (FENLEDEX.Views.Effects.Controls.LabelTextColorProperty, Color.Black);
				captionLabel.SetValue (FENLEDEX.Views.Effects.Controls.LabelHilightedTextColorProperty, Color.Gray);
				captionLabel.SetBinding (FENLEDEX.Views.Effects.Controls.HilightedProperty, nameof (LayoutOperationItem.Highlighted));
				captionLabel.SetValue (FENLEDEX.Views.Effects.Controls.LabelMaxLinesProperty, 2);
				captionFrame.Content = captionLabel;
				itemGrid.Children.Add (captionFrame);

				var checkImage = new Image
				{
					Source = ImageSource.FromFile ("ic_preview_check.png"),
					Margin = new Thickness (0d, 0d, 10d, 0d),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.End,
					Opacity = 100d,
				};
				// The image shares row 1 with the frame and is added after it, so it draws on top
				// at the frame's top-right corner.
				Grid.SetRow (checkImage, 1);

				// While IsSelected is false, the setter forces opacity to 0. Once IsSelected
				// changes, the image's own opacity applies again.
				var unselectedTrigger = new DataTrigger (typeof (Image))
				{
					Binding = new Binding ("IsSelected"),
					Value = false,
				};
				unselectedTrigger.Setters.Add (new Setter { Property = VisualElement.OpacityProperty, Value = 0d });
				checkImage.Triggers.Add (unselectedTrigger);
				itemGrid.Children.Add (checkImage);

				return itemGrid;
			});
		}

		Style FindStyle (string key)
		{
			object style;
			// The view's own resources are searched before the application's, so a local entry
			// overrides an app-wide one.
			if (Resources != null && Resources.TryGetValue (key, out style))
				return style as Style;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out style))
				return style as Style;
			// Reached when neither level has the key; a non-Style entry also yields null through
			// the cast above.
			return null;
		}
		#endregion
	}
}
