/*
 * Abstract content page that relays its Xamarin.Forms lifecycle, back-button, size and app
 * sleep/resume callbacks to the assigned ViewModel, and exposes navigation-bar state read from it.
 * Assigning ViewModel sets the binding context and subscribes to the view model's property
 * changes, so the bar-button change event fires when the left or right item is replaced. Each
 * relay casts ViewModel to ILifeCylceViewModel or BaseViewModel, so ViewModel must be set, and
 * must implement both, before the page appears. Progress dialogs are not drawn here: the show and
 * dismiss calls only raise events for a host to handle.
 */
using System;
using Xamarin.Forms;
using FENLEDEX.Library.Log;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.ViewModels.Pages.Base;
using FENLEDEX.ViewModels;
namespace FENLEDEX.Views.Pages.Base
{
	public abstract class BasePage : ContentPage
	{
		public event EventHandler OnOrientationChange;
		public event EventHandler BarButtonItemVisibleChenge;	// Show BarButtonItem 

		/// <summary>
		/// Starts true, so bar buttons count as visible until a caller sets this; the setter raises
		/// BarButtonItemVisibleChenge on every assignment, whether or not the value changes.
		/// </summary>
		bool _barButtonItemVisible = true;
		public event ProgressEventHandler ShowProgressDialogEvent;
		public event EventHandler DismissProgressDialogEvent;

		public event EventHandler BarButtonItemChangedEvent; // BarButtonItem が変更された．

		// 戻るボタンをだすかどうか．モーダル・ポップアップのときは BasePopup に処理が書かれている
		public bool ShowBackButton
		{
			get
			{
				// Starts true only off the root navigation state; a custom left item or the view
				// model's hide flag then forces false, e.g. a non-root state with a left item set
				// gives false.
				var result = NavigationState.Root != this.ViewModel.NavigationState;
				if (((BaseViewModel)this.ViewModel).LeftBarButtonItem != null)
				{
					result = false;
				}
				if (this.ViewModel.IsHideLeftBackButton) {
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
				return ((BaseViewModel)this.ViewModel).LeftBarButtonItem;
			}
		}

		// お作法的に3つ分用意しているので，ViewModel を経由して返している
		public Models.NavigationItem.BarButtonItem RightBarButtonItem
		{
			get
			{
				return ((BaseViewModel)this.ViewModel).RightBarButtonItem;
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

		// ナビゲーションバーの更新を省略するか
		public bool SkipUpdateNavigationBar
		{
			get
			{
				return this.ViewModel.SkipUpdateNavigationBar;
			}
		}

		// 生成
		protected BasePage()
		{
			DebugLog.Verbose(this, "Called Constructor");
			// Keeps iOS content inside the safe area and hides NavigationPage's own back button,
			// leaving ShowBackButton for a custom bar to read.
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
			NavigationPage.SetHasBackButton(this, false);
			// CommonBGColor must exist as a Color in the application resources before any page is
			// built, or this lookup throws.
			this.BackgroundColor = (Color)Application.Current.Resources["CommonBGColor"];
		}

		// 消滅
		~BasePage()
		{
			// The finalizer only logs; it releases nothing.
			DebugLog.Verbose(this, "Called Destructor");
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
				// The field and binding context are set before the subscription below, which
				// throws on a null value or on one that is not a BaseViewModel.
				this._viewModel = value;
				this.BindingContext = this._viewModel;
				((BaseViewModel)this._viewModel).PropertyChanged += OnViewModelPropertyChanged;
			}
		}


		// 画面が表示された
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// On iOS the view model's OnAppearing is not sent from here but from ViewWillAppaer,
			// which platform code must call; other platforms forward it now.
			if (Device.RuntimePlatform != "iOS") {
				this.OnAppearingMessage();
			}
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
			// A null result defers to the Xamarin.Forms default handling; any value is returned as
			// is, where true tells the framework the press was handled.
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
			// Width not greater than height counts as portrait, so 375x667 and a square 400x400
			// give Portrait and 667x375 gives Landscape; only a change notifies, first the view
			// model, then event subscribers.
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
			// Pages get no sleep/resume calls from the framework, so callers must forward them
			// through this method and OnResume.
			this.OnSleepMessage();
		}

		// Resume を通知
		public void OnResume()
		{
			this.OnResumeMessage();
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
			// Only raises the event, passing the cancel delegate along untouched; with no
			// subscriber, no dialog appears.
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

		// 検査　モデル変更
		public void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a replacement of the left or right bar item is relayed; every other property
			// change is ignored.
			if (e.PropertyName == "LeftBarButtonItem" || e.PropertyName == "RightBarButtonItem")
			{
				if (null != this.BarButtonItemChangedEvent)
				{
					this.BarButtonItemChangedEvent(this, new EventArgs());
				}
			}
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

		public void ViewWillAppaer()
		{
			// iOS counterpart of OnAppearing: it does nothing on other platforms, where
			// OnAppearing has already forwarded.
			if (Device.RuntimePlatform == "iOS") {
				this.OnAppearingMessage();
			}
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
			((BaseViewModel)this.ViewModel).OnMenu();
			DebugLog.End(this);
        }



		/// <summary>
		/// Carries the dialog message and cancel action to ShowProgressDialogEvent handlers;
		/// BasePopup nests its own class of the same name, which is a separate type.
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
