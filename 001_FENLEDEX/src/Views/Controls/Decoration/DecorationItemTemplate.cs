/*
 * Fills a resource dictionary with item templates, handle styles and three selectors mapping each
 * item kind to content, drag handles or operation handles.
 */
namespace FENLEDEX.Views.Controls.Decoration {
	using System;
	using Xamarin.Forms;
	using FFImageLoading.Forms;
	using ZXing.Net.Mobile;
	using CarouselView.FormsPlugin.Abstractions;
	using SkiaSharp.Views.Forms;
	using Rg.Plugins.Popup.Animations;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System.Linq.Expressions;
	using Rg.Plugins.Popup.Popups;
	using Rg.Plugins.Popup.Animations.Base;
	using System.Runtime.CompilerServices;
	using System.CodeDom.Compiler;
	using Xamarin.Forms.Xaml;

	public partial class DecorationItemTemplate : global::Xamarin.Forms.ResourceDictionary {
		/// <summary>
		/// Templates look up handle styles only when built, so styles added later here still
		/// resolve.
		/// </summary>
		private void InitializeComponent() {
			FENLEDEX.Views.Converter.ImageSourceConverter imageSourceConverter = new global::FENLEDEX.Views.Converter.ImageSourceConverter();
			FENLEDEX.Views.Converter.IsGteaterThanConverter isGteaterThan = new global::FENLEDEX.Views.Converter.IsGteaterThanConverter();
			FENLEDEX.Views.Converter.MultiplierConverter doubleMultiplier = new global::FENLEDEX.Views.Converter.MultiplierConverter();
			Add("imageSourceConverter", imageSourceConverter);
			Add("isGteaterThan", isGteaterThan);
			Add("doubleMultiplier", doubleMultiplier);
			global::Xamarin.Forms.DataTemplate StampItemTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
				image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
				image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
				return image;
			});
			Add("StampItemTemplate", StampItemTemplate);
			global::Xamarin.Forms.DataTemplate TextItemTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();
				label.SetAppThemeColor(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black, global::Xamarin.Forms.Color.White);
				label.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Text"));
				label.SetBinding(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.Binding("HorizontalTextAlignment"));
				return label;
			});
			Add("TextItemTemplate", TextItemTemplate);
			// The photo slot lies over its section of the page (DecorationItemTemplate.PhotoSlot), so a tap on the photo selects it.
			global::Xamarin.Forms.DataTemplate LayoutPhotoItemTemplate = new global::Xamarin.Forms.DataTemplate(LoadPhotoItemTemplate);
			Add("LayoutPhotoItemTemplate", LayoutPhotoItemTemplate);
			// The paint layer takes the pen's strokes while a pen is chosen (the XAML's "Painting" template).
			global::Xamarin.Forms.DataTemplate PaintItemTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::FENLEDEX.Views.Controls.SkiaPaintView paintView = new global::FENLEDEX.Views.Controls.SkiaPaintView {IsTouchEnabled = true, BackgroundColor = global::Xamarin.Forms.Color.Transparent, HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand, VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand};
				paintView.SetBinding(global::Xamarin.Forms.VisualElement.WidthRequestProperty, new global::Xamarin.Forms.Binding("ContentsWidth", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::Xamarin.Forms.VisualElement.HeightRequestProperty, new global::Xamarin.Forms.Binding("ContentsHeight", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.LineWidthProperty, new global::Xamarin.Forms.Binding("PenSize", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.LineColorProperty, new global::Xamarin.Forms.Binding("CurrentColor", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.CompletedPolylinesProperty, new global::Xamarin.Forms.Binding("Polylines", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.ScaleFactorProperty, new global::Xamarin.Forms.Binding("Scale", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.MaxCanvasWidthProperty, new global::Xamarin.Forms.Binding("MaxCanvasWidth", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.MaxCanvasHeightProperty, new global::Xamarin.Forms.Binding("MaxCanvasHeight", global::Xamarin.Forms.BindingMode.OneWay));
				paintView.SetBinding(global::FENLEDEX.Views.Controls.SkiaPaintView.PaintModeProperty, new global::Xamarin.Forms.Binding("PaintMode", global::Xamarin.Forms.BindingMode.OneWay));
				// Each pen sets blur and eraser; with no pen the layer lets touches through.
				foreach (var (mode, blur, eraser) in new[] {
					(global::FENLEDEX.Models.Layout.DecorationItem.PaintMode.NomalPen, false, false),
					(global::FENLEDEX.Models.Layout.DecorationItem.PaintMode.BurredPen, true, false),
					(global::FENLEDEX.Models.Layout.DecorationItem.PaintMode.EraserPen, false, true) }) {
					global::Xamarin.Forms.DataTrigger trigger = new global::Xamarin.Forms.DataTrigger(typeof(global::FENLEDEX.Views.Controls.SkiaPaintView)) {Binding = new global::Xamarin.Forms.Binding("PaintMode", global::Xamarin.Forms.BindingMode.OneWay), Value = mode};
					trigger.Setters.Add(new global::Xamarin.Forms.Setter {Property = global::FENLEDEX.Views.Controls.SkiaPaintView.IsBlurEnabledProperty, Value = blur});
					trigger.Setters.Add(new global::Xamarin.Forms.Setter {Property = global::FENLEDEX.Views.Controls.SkiaPaintView.IsEraserEnabledProperty, Value = eraser});
					paintView.Triggers.Add(trigger);
				}
				global::Xamarin.Forms.DataTrigger noPen = new global::Xamarin.Forms.DataTrigger(typeof(global::FENLEDEX.Views.Controls.SkiaPaintView)) {Binding = new global::Xamarin.Forms.Binding("PaintMode", global::Xamarin.Forms.BindingMode.OneWay), Value = global::FENLEDEX.Models.Layout.DecorationItem.PaintMode.None};
				noPen.Setters.Add(new global::Xamarin.Forms.Setter {Property = global::FENLEDEX.Views.Controls.SkiaPaintView.IsTouchEnabledProperty, Value = false});
				paintView.Triggers.Add(noPen);
				return paintView;
			});
			Add("PaintItemTemplate", PaintItemTemplate);
			// Fixed items drawn from their picture (a frame over the page): the picture of ImageName in the item's size (DecorationItemTemplate.ImageDateItems).
			global::Xamarin.Forms.DataTemplate StaticItemTemplate = new global::Xamarin.Forms.DataTemplate(LoadImageItemTemplate);
			Add("StaticItemTemplate", StaticItemTemplate);
			// The date drawn in the page's corner from the item's text and bounds (DecorationItemTemplate.ImageDateItems).
			global::Xamarin.Forms.DataTemplate DateItemTemplate = new global::Xamarin.Forms.DataTemplate(LoadDateItemTemplate);
			Add("DateItemTemplate", DateItemTemplate);
			global::Xamarin.Forms.DataTemplate QrCodeItemTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
				image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
				image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
				return image;
			});
			Add("QrCodeItemTemplate", QrCodeItemTemplate);
			global::Xamarin.Forms.DataTemplate CornerItemTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
				image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
				image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
				// An item that can't be selected lets touches through to the photo under it (as the XAML templates do).
				global::Xamarin.Forms.DataTrigger trigger = new global::Xamarin.Forms.DataTrigger(typeof(global::FFImageLoading.Forms.CachedImage)) {Binding = new global::Xamarin.Forms.Binding("CanSelect"), Value = false};
				trigger.Setters.Add(new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.InputTransparentProperty, Value = true});
				image.Triggers.Add(trigger);
				return image;
			});
			Add("CornerItemTemplate", CornerItemTemplate);
			global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector DecorationItemTemplateSelector = new global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector {StampItemTemplate = StampItemTemplate, TextItemTemplate = TextItemTemplate, LayoutPhotoItemTemplate = LayoutPhotoItemTemplate, PaintItemTemplate = PaintItemTemplate, StaticItemTemplate = StaticItemTemplate, DateItemTemplate = DateItemTemplate, QrCodeItemTemplate = QrCodeItemTemplate, CornerItemTemplate = CornerItemTemplate};
			Add("DecorationItemTemplateSelector", DecorationItemTemplateSelector);
			global::Xamarin.Forms.DataTemplate DragViewTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				layout.SetDynamicResource(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, "VisibleRevIsVisible");
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 0, 0.25, 0.25));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();
					label.SetAppThemeColor(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black, global::Xamarin.Forms.Color.White);
					label.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
					label.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					label.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					label.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Text"));
					label.SetBinding(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.Binding("HorizontalTextAlignment"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						label.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(label);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 0.25, 0.25));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 0.25, 0.25));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("DragViewTemplate", DragViewTemplate);
			global::Xamarin.Forms.DataTemplate LongDragViewTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				layout.SetDynamicResource(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, "VisibleRevIsVisible");
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
					image.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Fill);
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 0, 0.25, 0.25));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 0.25, 0.25));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 2);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("LongDragViewTemplate", LongDragViewTemplate);
			global::Xamarin.Forms.DataTemplate NotTouchItemOperationTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				layout.SetDynamicResource(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, "VisibleRevIsVisible");
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationDeleteHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 0, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 1, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("NotTouchItemOperationTemplate", NotTouchItemOperationTemplate);
			global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector DragViewTemplateSelector = new global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector {StampItemTemplate = DragViewTemplate, TextItemTemplate = DragViewTemplate, LayoutPhotoItemTemplate = LongDragViewTemplate, PaintItemTemplate = NotTouchItemOperationTemplate, StaticItemTemplate = NotTouchItemOperationTemplate, DateItemTemplate = NotTouchItemOperationTemplate, QrCodeItemTemplate = DragViewTemplate, CornerItemTemplate = NotTouchItemOperationTemplate};
			Add("DragViewTemplateSelector", DragViewTemplateSelector);
			global::Xamarin.Forms.Style DecorationHandleImageStyle = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Image)) {Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.HorizontalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Center}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.VerticalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Center}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.WidthRequestProperty, Value = 32.0}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 32.0}}};
			Add("DecorationHandleImageStyle", DecorationHandleImageStyle);
			global::Xamarin.Forms.Style DecorationDeleteHandleImageStyle = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Image)) {BasedOn = DecorationHandleImageStyle, Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.Image.SourceProperty, Value = (global::Xamarin.Forms.ImageSource)(new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_preview_operation_del.png"))}}};
			Add("DecorationDeleteHandleImageStyle", DecorationDeleteHandleImageStyle);
			global::Xamarin.Forms.Style DecorationRotateHandleImageStyle = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Image)) {BasedOn = DecorationHandleImageStyle, Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.Image.SourceProperty, Value = (global::Xamarin.Forms.ImageSource)(new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_preview_operation_rotate.png"))}}};
			Add("DecorationRotateHandleImageStyle", DecorationRotateHandleImageStyle);
			global::Xamarin.Forms.Style DecorationDeleteHandleStyle = new global::Xamarin.Forms.Style(typeof(CustomVisualButton)) {Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty, Value = new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("False")}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.HorizontalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.End}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.VerticalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Start}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = global::Xamarin.Forms.Color.Transparent}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.WidthRequestProperty, Value = 32.0}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 32.0}}};
			Add("DecorationDeleteHandleStyle", DecorationDeleteHandleStyle);
			global::Xamarin.Forms.Style DecorationRotateHandleStyle = new global::Xamarin.Forms.Style(typeof(CustomVisualButton)) {Setters = {new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.IsVisibleProperty, Value = new global::Xamarin.Forms.VisualElement.VisibilityConverter().ConvertFromInvariantString("False")}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.HorizontalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Start}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.View.VerticalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.End}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = global::Xamarin.Forms.Color.Transparent}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.WidthRequestProperty, Value = 32.0}, new global::Xamarin.Forms.Setter {Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 32.0}}};
			Add("DecorationRotateHandleStyle", DecorationRotateHandleStyle);
			global::Xamarin.Forms.DataTemplate DecorationItemOperationTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				layout.SetDynamicResource(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, "VisibleRevIsVisible");
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationDeleteHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 0, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("OperationItemVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationDeleteHandleImageStyle"]);
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 1, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("OperationItemVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("DecorationItemOperationTemplate", DecorationItemOperationTemplate);
			global::Xamarin.Forms.DataTemplate QrCodeItemOperationTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				layout.SetDynamicResource(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, "VisibleRevIsVisible");
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationDeleteHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 0, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("QrCodeItemOperationTemplate", QrCodeItemOperationTemplate);
			global::Xamarin.Forms.DataTemplate LayoutPhotoItemOperationTemplate = new global::Xamarin.Forms.DataTemplate(() => {
				global::Xamarin.Forms.AbsoluteLayout layout = new global::Xamarin.Forms.AbsoluteLayout();
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
				layout.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 1, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				{
					global::FFImageLoading.Forms.CachedImage image = new global::FFImageLoading.Forms.CachedImage();
					image.SetValue(global::Xamarin.Forms.VisualElement.StyleProperty, this["DecorationRotateHandleImageStyle"]);
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 40, 40));
					image.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.HeightProportional);
					image.SetValue(global::Xamarin.Forms.Layout.CascadeInputTransparentProperty, false);
					image.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("NotTouchItemOperationTemplateIsVisible", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
					image.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::Xamarin.Forms.Binding("RotateHandlerIconPath"));
					{
						global::Xamarin.Forms.TapGestureRecognizer tap = new global::Xamarin.Forms.TapGestureRecognizer();
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding("OperationCommand", source: global::Xamarin.Forms.RelativeBindingSource.TemplatedParent));
						tap.SetValue(global::Xamarin.Forms.TapGestureRecognizer.NumberOfTapsRequiredProperty, 1);
						tap.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding("."));
						image.GestureRecognizers.Add(tap);
					}
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)(layout)).Children.Add(image);
				}
				return layout;
			});
			Add("LayoutPhotoItemOperationTemplate", LayoutPhotoItemOperationTemplate);
			global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector DecorationItemOperationTemplateSelector = new global::FENLEDEX.Views.Controls.Decoration.DecorationItemTemplateSelector {StampItemTemplate = DecorationItemOperationTemplate, TextItemTemplate = DecorationItemOperationTemplate, LayoutPhotoItemTemplate = LayoutPhotoItemOperationTemplate, PaintItemTemplate = NotTouchItemOperationTemplate, StaticItemTemplate = NotTouchItemOperationTemplate, DateItemTemplate = NotTouchItemOperationTemplate, QrCodeItemTemplate = QrCodeItemOperationTemplate, CornerItemTemplate = NotTouchItemOperationTemplate};
			Add("DecorationItemOperationTemplateSelector", DecorationItemOperationTemplateSelector);
		}
	}
}
