/*
 * Android implementation of IAppInfo, registered with the Xamarin.Forms dependency service by the
 * assembly attribute below. It reports a padded device ID, toggles keep-screen-on on the current
 * activity's window, hides the soft keyboard and reports keyboard height changes. Every method
 * reaches the foreground activity by casting the application context to FENLEDEXApplication and
 * reading CurrentActivity, and does nothing when that chain yields null. Keyboard observation
 * shares one delegate slot: AddKeyboardChangeObserver fills it and hooks the decor view's
 * GlobalLayout event, and each layout pass then runs ChangeKeybordHeight, which computes the
 * height and invokes the delegate.
 */
using FENLEDEX.Library.AppInfo;
using System;

using static Android.Provider.Settings;
using Android.Views.InputMethods;
using Android.Graphics;
using Java.Interop;

[assembly: Xamarin.Forms.Dependency(typeof(FENLEDEX.Android.Models.AppInfo.AppInfo))]

namespace FENLEDEX.Android.Models.AppInfo {
    /// <summary>
    /// アプリケーション情報
    /// </summary>
    public class AppInfo : IAppInfo {
        /// <summary>
        /// Heights below this many pixels are reported as 0, so small gaps such as system bars are
        /// not taken for a keyboard.
        /// </summary>
        private const int SOFTKEYBOARD_THRESHOLD = 200;

        /// <summary>
        /// キーボードの状態を監視するためのデリゲートを保持します。
        /// </summary>
        private Action<float> _observeAction;

        #region パブリック メソッド


        /// <summary>
        /// デバイスのID(AndroidのみdeviceTokenに使用)
        /// </summary>
        /// <returns>デバイスのID(AndroidのみdeviceTokenに使用)</returns>
        public string GetDeviceID() {
            // Shorter IDs get leading zeros up to 32 characters, and the result is upper-cased; a
            // 16-character ID gains 16 leading '0's, and IDs of 32 or more characters are only
            // upper-cased.
            return Secure.GetString(global::Android.App.Application.Context.ContentResolver, Secure.AndroidId).PadLeft(32, '0').ToUpper();
        }

        /// <summary>
        /// 物理メモリサイズ
        /// </summary>
        /// <returns>物理メモリサイズ</returns>
        public UInt64 GetPhysicalMemorySize() {
            // 現状未使用の為実装なし
            return 0;
        }

        /// <summary>
        /// 画面じ続行の有無を設定する
        /// </summary>
        /// <param name="isKeep">true:キープ false:キープ解除</param>
        public void SetKeepScreen(bool isKeep) {
            // If the context is not a FENLEDEXApplication or no activity is current, window is
            // null and neither branch changes anything.
            var window = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity?.Window;
            if (isKeep) {
                window?.AddFlags(global::Android.Views.WindowManagerFlags.KeepScreenOn);
            } else {
                window?.ClearFlags(global::Android.Views.WindowManagerFlags.KeepScreenOn);
            }
        }

        /// <summary>
        /// バックグラウンドタスクを開始する
        /// </summary>
        /// <param name="OnExpiration">期限切れ時に実行するコールバック</param>
        /// <returns>タスク識別子</returns>
        public long BeginBackgroundTask(Action OnExpiration) {
            // 現状未使用の為実装なし
            return 0;
        }

        /// <summary>
        /// バックグラウンドタスクを終了する
        /// </summary>
        /// <param name="taskId">タスク識別子</param>
        public void EndBackgroundTask(long taskId) {
            // 現状未使用の為実装なし
        }

        /// <summary>
        /// キーボードの状態を監視するためのデリゲートの登録を行います。
        /// </summary>
        public void AddKeyboardChangeObserver(Action<float> delegateAction) {
            // Only one delegate is kept, so a second call replaces the first. The handler is
            // attached to the observer of whichever activity is current now, so Remove should be
            // called while the same activity is current.
            _observeAction = delegateAction;
            var window = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity?.Window;
            var observer = window?.DecorView.ViewTreeObserver;
            if (observer != null) {
                observer.GlobalLayout += ChangeKeybordHeight;
            }
        }

        /// <summary>
        /// キーボードの状態を監視するためのデリゲートの削除を行います。
        /// </summary>
        public void RemoveKeyboardChangeObserver() {
            // The slot is cleared before detaching, so a layout event that still fires finds a
            // null delegate and passes nothing on.
            _observeAction = null;
            var window = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity?.Window;
            var observer = window?.DecorView.ViewTreeObserver;
            if (observer != null) {
                observer.GlobalLayout -= ChangeKeybordHeight;
            }
        }

        /// <summary>
        /// 全てのキーボードを非表示にする
        /// </summary>
        public void HideKeyboard() {
            var activity = global::Android.App.Application.Context as FENLEDEXApplication;
            // The token comes from the focused view; with no focused view, nothing is hidden.
            var token = activity?.CurrentActivity?.CurrentFocus?.WindowToken;
            if (token != null) {
                // Flags 0 request a plain hide with no conditions.
                var imm = activity?.GetSystemService(global::Android.App.Application.InputMethodService) as InputMethodManager;
                imm?.HideSoftInputFromWindow(token, 0);
            }
        }

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// ソフトキーボードの高さが、SOFTKEYBOARD_THRESHOLD以上の変化が現れたら、表示/非表示を判断する
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="args">イベント引数</param>
        private void ChangeKeybordHeight(Object sender, EventArgs args) {
            // The integer pixel height from GetKeyBoardHeight is widened to float for the
            // delegate.
            float keyBoardHeight = GetKeyBoardHeight();

            _observeAction?.Invoke(keyBoardHeight);
        }

        /// <summary>
        /// キーボードの高さを取得します。
        /// </summary>
        private int GetKeyBoardHeight() {
            // キーボードの表示状態を取得する。           
            var activity = (global::Android.App.Application.Context as FENLEDEXApplication)?.CurrentActivity;
            var rect = new Rect();
            var view = activity.Window.DecorView;
            
            // ウィンドウ上とキーボード上のサイズの差を意味する。
            view.GetWindowVisibleDisplayFrame(rect);
            // ビューとウィンドウのサイズの差を意味する、ただしキーボードだけのサイズではなくアクションバー等のサイズも入る。
            var obscuredHeight = view.Height - rect.Height();
            // アクションバーの高さを取得してリアルなキーボードの高さを取得する。
            var actionBarHeight = activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).Height;
            // Worked example: decor view height 2000 and visible frame height 1100 give 900
            // obscured, and a 150-pixel toolbar leaves 750 reported. With the keyboard closed,
            // only bars remain and the difference normally falls under the threshold.
            var height = obscuredHeight-actionBarHeight;
            // Any difference under 200, including a negative one, is reported as 0, which the
            // delegate receives as "keyboard hidden".
            if(height < SOFTKEYBOARD_THRESHOLD) {
                height = 0;
            }
            return height;
        }

        #endregion
    }
}
