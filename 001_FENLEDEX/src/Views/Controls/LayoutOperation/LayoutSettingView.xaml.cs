/*
 * Sizes a settings view's label style and, for a horizontally scrolling value list, sets the
 * opacity of left and right scroll indicators from its scroll position. When that list's layout
 * changes, the indicators are refreshed, then NotifyLayoutCompletedCommand is queued for the main
 * thread if it can run.
 */
using System;
using System.Linq;
using System.Windows.Input;

using FENLEDEX.Common;
using FENLEDEX.Views.Converter;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FENLEDEX.Views.Controls.LayoutOperation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutSettingView : ContentView
	{
		/// <summary>
		/// レイアウトサイズ変更用バインドプロパティ
		/// </summary>
		public static readonly BindableProperty NotifyLayoutCompletedCommandProperty =
			BindableProperty.Create(nameof(NotifyLayoutCompletedCommand), typeof(ICommand), typeof(LayoutSettingView), null, BindingMode.OneWayToSource);

		/// <summary>
		/// レイアウトサイズ変更用コマンド
		/// </summary>
		public ICommand NotifyLayoutCompletedCommand
		{
			get => (ICommand)GetValue(NotifyLayoutCompletedCommandProperty);
			set => SetValue(NotifyLayoutCompletedCommandProperty, value);
		}

		public LayoutSettingView()
		{
			InitializeComponent();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Only positive sizes apply; the width and height setters of LabelExStyle are found by
			// property and given a fixed 56 by 30, whatever size was allocated.
			if (width > 0 && height > 0)
			{
				// LabelExStyleの設定
				var setterWidth = LabelExStyle.Setters.ToList().Find(i => i.Property == WidthRequestProperty);
				var setterHeight = LabelExStyle.Setters.ToList().Find(i => i.Property == HeightRequestProperty);
				var size = new Size(56, 30);
				setterWidth.Value = size.Width;
				setterHeight.Value = size.Height;
			}
		}

		private void ValueItemView_Scrolled(object sender, ScrolledEventArgs e)
		{
			// The grid width, content width, view width and scroll offset give the left and right
			// opacities; any other sender hides both.
			if (sender is HorizontalItemView valueItemView)
			{
				(ScrollLeft.Opacity, ScrollRight.Opacity) = UIUtils.OpacityScrollEffect(SettingGrid.Width, valueItemView.ContentSize.Width, valueItemView.Width, e.ScrollX);
				return;
			}

			ScrollLeft.Opacity = 0;
			ScrollRight.Opacity = 0;
		}

		private void ValueItemView_LayoutChanged(object sender, EventArgs e)
		{
			if (sender is HorizontalItemView valueItemView)
			{
				(ScrollLeft.Opacity, ScrollRight.Opacity) = UIUtils.OpacityScrollEffect(SettingGrid.Width, valueItemView.ContentSize.Width, valueItemView.Width, valueItemView.ScrollX);
			}
			else
			{
				ScrollLeft.Opacity = 0;
				ScrollRight.Opacity = 0;
			}
			// A null command or a false CanExecute skips it; Execute is posted to the main thread,
			// so it runs later rather than inside this layout callback.
			if ( NotifyLayoutCompletedCommand?.CanExecute(null) ?? false )
			{
				Device.BeginInvokeOnMainThread(() => NotifyLayoutCompletedCommand?.Execute(null));
			}
		}
	}
}
