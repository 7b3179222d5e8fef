/*
 * Abstract popup page on the Rg.Plugins.Popup PopupPage that mirrors BasePage: it relays
 * lifecycle, back-button, size and app sleep/resume callbacks to the assigned ViewModel and reads
 * navigation-bar state from it. Unlike BasePage, assigning ViewModel only sets the field and
 * binding context, with no property-change subscription, and OnAppearing forwards on every
 * platform. Each relay casts ViewModel to ILifeCylceViewModel or
 * ViewModels.Pages.Base.BaseViewModel, so a matching view model must be set before the popup
 * appears. Showing and dismissing the progress dialog only raise events for a host to act on.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Library.Log;
using FENLEDEX.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace FENLEDEX.Views.Pages.Base
{
	public abstract class BasePopup : PopupPage
	{
		public event EventHandler OnOrientationChange;
		public event EventHandler BarButtonItemVisibleChenge;	// Show BarButtonItem

		public event ProgressEventHandler ShowProgressDialogEvent;
		public event EventHandler DismissProgressDialogEvent;

		/// <summary>
		/// Starts true; the setter below raises the visibility event on each assignment, changed or
		/// not.
		/// </summary>
		bool _barButtonItemVisible = true;

		// 戻るボタンをだすかどうか．モーダル・ポップアップのときは BasePopup に処理が書かれている
		public bool ShowBackButton
		{
			get
			{
				// True only off the root navigation state, and only when neither a custom left
				// item nor the view model's hide flag is set.
				var result = NavigationState.Root != this.ViewModel.NavigationState;
				if (((ViewModels.Pages.Base.BaseViewModel)this.ViewModel).LeftBarButtonItem != null)
				{
					result = false;
				}
				if (this.ViewModel.IsHideLeftBackButton)
				{
					result = false;
				}
				return result;
			}
		}

		// お作法的に3つ分用意しているので，ViewModel を経由して返している
		public Models.NavigationItem.BarButtonItem LeftBarButtonItem
		{
			get
			{
				return ((ViewModels.Pages.Base.BaseViewModel)this.ViewModel).LeftBarButtonItem;
			}
		}

		// お作法的に3つ分用意しているので，ViewModel を経由して返している
		public Models.NavigationItem.BarButtonItem RightBarButtonItem
		{
			get
			{
				return ((ViewModels.Pages.Base.BaseViewModel)this.ViewModel).RightBarButtonItem;
			}
		}

		// 現在画面にないから見えなくする
		public bool BarButtonItemVisible
		{
			get
			{
				return this._barButtonItemVisible;
			}
			set
			{
				this._barButtonItemVisible = value;
				this.BarButtonItemVisibleChenge?.Invoke(this, new EventArgs());
			}
		}

		// 標準アプリみたいにロゴにする
		public string TitleImageName
		{
			get
			{
				return this.ViewModel.TitleImageName;
			}
		}

		// 生成
		protected BasePopup()
		{
			// Turns the iOS safe area on and hides the navigation back button, as in BasePage;
			// CommonBGColor must exist in the application resources or the lookup throws.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			NavigationPage.SetHasBackButton(this, false);
			this.BackgroundColor = (Color)Application.Current.Resources["CommonBGColor"];
		}

		// ViewModel の登録
		private Common.NavigationService.INavigationViewModel _viewModel;
		public Common.NavigationService.INavigationViewModel ViewModel
		{
			get
			{
				return this._viewModel;
			}
			set
			{
				this._viewModel = value;
				// The binding context is the view model itself, so XAML bindings resolve against
				// it.
				this.BindingContext = this._viewModel;
			}
		}


		// 画面が表示された
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Forwards on all platforms, unlike BasePage, which leaves iOS to ViewWillAppaer.
			this.OnAppearingMessage();
		}

		// 画面が未表示になった
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.OnDisappearingMessage();
		}

		// 戻るボタン
		protected override bool OnBackButtonPressed()
		{
			// A null result from the view model falls back to the PopupPage default; any value is
			// returned to the framework as the handled flag.
			var result = this.OnBackButtonPressedMessage();
			if (!result.HasValue)
			{
				return base.OnBackButtonPressed();
			}
			return result.Value;
		}

		// 現在の向き
		private DeviceOrientation Orientation { get; set; }

		// 回転を検知
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// A square or taller size counts as portrait (400x400 gives Portrait); on a change
			// only, the view model is notified first and event subscribers second.
			var newOrientation = (width <= height) ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
			if (this.Orientation != newOrientation)
			{
				this.Orientation = newOrientation;
				this.OnOrientationChangeMessage(newOrientation);
				this.OnOrientationChange?.Invoke(this, new EventArgs());
			}
		}

		// Sleep を通知
		public void OnSleep()
		{
			// Popups get no sleep/resume calls from the framework, so callers must forward them
			// here.
			this.OnSleepMessage();
		}

		// Resume を通知
		public void OnResume()
		{
			this.OnResumeMessage();
		}

		public void ViewWillAppaer()
		{
			// On iOS this calls the view model's OnAppearing in addition to OnAppearing above; on
			// other platforms it does nothing.
			if (Device.RuntimePlatform == "iOS") {
				this.OnAppearingMessage();
			}
		}

		// 向きを端末に通知
		public bool ShouldAutorotate()
		{
			return this.OnShouldAutorotateMessage();
		}

		// 処理中画面表示
		public void ShowProgressDialog(string message, Action cancelDelegate)
		{
			DebugLog.Start(this);
			// Nothing is drawn here; with no subscriber, the call has no effect beyond the log.
			ShowProgressDialogEvent?.Invoke(this, new ProgressEventArgs(message, cancelDelegate));
		}

		// 処理中画面解除
		public void DissmissProgressDialog()
		{
			DebugLog.Start(this);
			DismissProgressDialogEvent?.Invoke(this, new EventArgs());
		}


		// 剣般　戻る
		public void OnBack()
		{
			this.OnBackMessage();
		}

		// 検査　メニュー
		public void OnMenu()
		{
			this.OnMenuMessage();
		}


		// 画面がアクティブ状態になりました(内部処理用)
		private void OnAppearingMessage()
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnAppearing();
			DebugLog.End(this);
		}

		// 画面が消滅しました(内部処理用)
		private void OnDisappearingMessage()
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnDisappearing();
			DebugLog.End(this);
		}

		// 画面が戻るボタンが押されました(内部処理)
		private bool? OnBackButtonPressedMessage()
		{
			DebugLog.Start(this);
			var lifeCycleViewModel = (ILifeCylceViewModel)this.ViewModel;
			DebugLog.End(this);
			return lifeCycleViewModel.OnBackButtonPressed();
		}

		// 画面の向き変更
		private void OnOrientationChangeMessage(DeviceOrientation newOrientation)
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnOrientationChange(newOrientation);
			DebugLog.End(this);
		}

		// 端末の自動回転を許可
		private bool OnShouldAutorotateMessage()
		{
			DebugLog.Start(this);
			var lifeCycleViewModel = (ILifeCylceViewModel)this.ViewModel;
			DebugLog.End(this);
			return lifeCycleViewModel.OnShouldAutorotate();
		}

		// アプリが非アクティブ状態に遷移
		private void OnSleepMessage()
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnSleep();
			DebugLog.End(this);
		}

		// アプリが復帰
		private void OnResumeMessage()
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnResume();
			DebugLog.End(this);
		}

		// 内部通知_戻る ビューモデルの OnBack を呼び出してください
		private void OnBackMessage()
		{
			DebugLog.Start(this);
			((ILifeCylceViewModel)this.ViewModel).OnBack(null, true);
			DebugLog.End(this);
		}

        // 内部通知_メニュー ビューモデルの OnMenu を呼び出してください
        private void OnMenuMessage()
        {
			DebugLog.Start(this);
			((ViewModels.Pages.Base.BaseViewModel)this.ViewModel).OnMenu();
			DebugLog.End(this);
        }



		/// <summary>
		/// A separate type from BasePage.ProgressEventArgs despite the same shape, so a handler
		/// written for one does not fit the other's event.
		/// </summary>
		public class ProgressEventArgs : EventArgs
		{
			public ProgressEventArgs(string message, Action cancelDelegate)
			{
				this.Message = message;
				this.CancelDelegate = cancelDelegate;
			}

			public string Message { get; }

			public Action CancelDelegate { get; }
		}

		public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);


	}
}
