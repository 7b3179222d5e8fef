/*
 * Renders BasePage and drives a navigation bar whose views belong to the current activity, looked
 * up by id through the application's CurrentActivity rather than through the page. Page events
 * call SetupNavigationBar on appearing, TeardownNavigationBar on disappearing, and setup again on
 * rotation or bar item changes when the page is current. View fields cache the bar views this page
 * is using, with null meaning hidden or released. Fixed handler methods invoke the stored click
 * actions. The renderer also shows and dismisses a modal progress dialog on request.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FENLEDEX.Views.Pages.Base;
using Android.Views;
using FENLEDEX.Android;
using Android.Widget;
using FENLEDEX.Models.NavigationItem;
using System.ComponentModel;
using FENLEDEX.Common.NavigationService;
using FENLEDEX.Common;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.App;
using View = Android.Views.View;
using Button = Android.Widget.Button;

[assembly: Xamarin.Forms.Platform.Android.ExportRenderer(typeof(FENLEDEX.Views.Pages.Base.BasePage), typeof(FENLEDEX.Android.Views.Pages.BasePageRenderer))]

namespace FENLEDEX.Android.Views.Pages
{
    public class BasePageRenderer : PageRenderer, IDialogInterfaceOnKeyListener
    {
        /// <summary>
        /// Each view field is set during setup and nulled by its Hide method or by teardown;
        /// SetBarButtonItemVisible and TeardownNavigationBar skip null fields.
        /// </summary>
        private View _backButton;
        private View _iconRightButton;
        private View _iconLeftButton;
        private Button _textRightButton;
        private Button _textLeftButton;
        private View _closeButton;
        private View _infoButton;
        private View _homeButton;
        /// <summary>
        /// Click callbacks taken from the page's bar items. The handlers read them at click time,
        /// and they are overwritten by the next Show call rather than cleared on hide.
        /// </summary>
        private Action _iconRightClick;
        private Action _textRightClick;
        private Action _iconLeftClick;
        private Action _textLeftClick;
        private Action _closeClick;
        private Action _infoClick;
        private Action _homeClick;
        /// <summary>
        /// The progress dialog currently shown, or null when none is shown.
        /// </summary>
        private AlertDialog _progressAlert;

        public BasePageRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// These methods are called when the Xaml page is set.
        /// This method is called only once per page.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Returns when there is no new element; any non-null element is cast directly to
            // BasePage.
            BasePage basePage = (BasePage)e.NewElement;
            if (basePage == null)
            {
                return;
            }

            /// <summary>
            /// 表示時にNavigationBarを設定する
            /// </summary>
            basePage.Appearing += delegate
            {
                SetupNavigationBar();
            };

            basePage.Disappearing += delegate
            {
                TeardownNavigationBar();
            };

            /// <summary>
            /// 画面回転でNavigationBarを設定する
            /// </summary>
            basePage.OnOrientationChange += delegate
            {
                // The bar views belong to the activity and are shared by all pages, so only the
                // page on screen rebinds them. The follow-up call applies BarButtonItemVisible to
                // the text left button, which setup always makes Visible.
                if (IsCurrentPage())
                {
                    SetupNavigationBar();
                    SetBarButtonItemVisible();
                }
            };

            basePage.BarButtonItemVisibleChenge += delegate
            {
                // Unlike the other events, this one has no current-page check; it acts on whatever
                // view fields remain cached.
                SetBarButtonItemVisible();
            };

            basePage.ShowProgressDialogEvent += delegate (object sender, BasePage.ProgressEventArgs args)
            {
                ShowIndicatorView(args.Message, args.CancelDelegate);
            };

            basePage.DismissProgressDialogEvent += delegate
            {
                DissmissIndicatorView();
            };

            basePage.BarButtonItemChangedEvent += delegate
            {
                if (IsCurrentPage())
                {
                    SetupNavigationBar();
                }
            };
        }

        /// <summary>
        /// Titleの変更をNavigationBarに反映する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The title view lives in the activity, so a title change is written straight into it
            // without a full navigation bar setup.
            var app = global::Android.App.Application.Context as FENLEDEXApplication;
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Page.TitleProperty.PropertyName)
            {
                /// <summary>
                /// Titleを表示するためのレイアウトを取得し、Titileをセットする
                /// BasePage.Title(Xaml)→BasePageRenderer.Title→R.Layout.Titileの流れ
                /// </summary>
                var pageContainerView = app.CurrentActivity?.FindViewById<TextView>(Resource.Id.textTitle);
                pageContainerView.Text = ((BasePage)sender).Title;
            }
        }

        private void OnBackButtonClicked(object sender, EventArgs e)
        {
            // A back button that setup has hidden has its field nulled, so a click still routed
            // here from an earlier subscription no longer matches and is ignored.
            if (sender.Equals(_backButton))
            {
                ((BasePage)Element).OnBack();
            }
        }

        private void OnLeftIconButtonClicked(object sender, EventArgs e)
        {
            _iconLeftClick?.Invoke();
        }

        private void OnLeftTextButtonClicked(object sender, EventArgs e)
        {
            _textLeftClick?.Invoke();
        }

        private void OnRightIconButtonClicked(object sender, EventArgs e)
        {
            _iconRightClick?.Invoke();
        }

        private void OnRightTextButtonClicked(object sender, EventArgs e)
        {
            _textRightClick?.Invoke();
        }

        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            _closeClick?.Invoke();
        }

        private void OnInfoButtonClicked(object sender, EventArgs e)
        {
            _infoClick?.Invoke();
        }

        private void OnHomeButtonClicked(object sender, EventArgs e)
        {
            _homeClick?.Invoke();
        }


        /// <summary>
        /// 画面要素取得して、各要素に対するクリックイベントをセットする 
        /// </summary>
        private void SetupNavigationBar()
        {   
            // All three early returns leave the activity's views and this renderer's fields as
            // they were.
            var app = global::Android.App.Application.Context as FENLEDEXApplication;

            var basePage = (BasePage)Element;
            if (basePage == null)
            {
                return;
            }
            // Invisible rather than Gone keeps each button's space in the bar layout when the page
            // hides its items.
            var visibility = basePage.BarButtonItemVisible ? ViewStates.Visible : ViewStates.Invisible;

            if (basePage.SkipUpdateNavigationBar)
            {
                return;
            }


            if (!NavigationPage.GetHasNavigationBar(basePage))
            {
	            return;
            }

            /// <summary>
            /// 基本的にFindViewByIdはleafの順番になる
            /// </summary>


            /// <summary>
            /// Title表示の設定
            /// </summary>

            var imageViewTitle = app.CurrentActivity.FindViewById<ImageView>(Resource.Id.imageViewTitle);
            var textViewTitle = app.CurrentActivity.FindViewById<TextView>(Resource.Id.textTitle);

            // A title image takes priority: its drawable id is looked up by name, and the text
            // title is blanked. Otherwise the image is hidden and the page title is shown.
            if (basePage.TitleImageName != null)
            {
                /// <summary>
                /// Resource IDを取得して、画像を表示する
                /// </summary>
                string identifier = basePage.TitleImageName;
                var image = Common.UIUtils.GetResouceId<Resource.Drawable>(identifier);                

                imageViewTitle.SetImageResource(image);          
                imageViewTitle.Visibility = ViewStates.Visible;
                textViewTitle.Text = string.Empty;
            }
            else
            {                   
                /// <summary>
                /// Titleを表示(Page → rederer → Native)
                /// </summary>                
                imageViewTitle.Visibility = ViewStates.Invisible;
                textViewTitle.Text = basePage.Title;
            }

            /// <summary>
            /// 戻るボタン」の表示と未表示の処理
            /// 戻るボタンはタイトル下部に存在する
            /// </summary>

            _backButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewBack);

            if (basePage.ShowBackButton)
            {

                /// <summary>
                /// ひとつの要素に対する処理の流れ
                /// 1: 特定の要素(Object)を取得。仮にAとする。
                /// 2: Visibilityをセットする。
                /// 3: 押下時にイベント取るから、一旦そのイベントを外しておく。理由は後述。
                /// 4: イベント処理を設定する。
                /// </summary>
          
                _backButton.Click -= OnBackButtonClicked;
                // Removing the handler before adding it means repeated setups (rotation or item
                // changes) still leave exactly one subscription.
                _backButton.Click += OnBackButtonClicked;
                _backButton.Visibility = visibility;
            }
            else
            {
                _backButton.Visibility = ViewStates.Invisible;
                // The handler is not removed here; the sender check in OnBackButtonClicked makes
                // clicks inert once this field is null.
                _backButton = null;
            }

            /// <summary>
            /// NavigationBarは左上にあるので、LeftButtonを設定する
            /// </summary> 
            _iconLeftButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewLeftIcon);
            _textLeftButton = app.CurrentActivity.FindViewById<Button>(Resource.Id.textLeft);
            _homeButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewHome);

            // SelectPrinter takes priority over Home, and Home over text. An item with another icon and no
            // text leaves all three left views as they were.
            var leftItem = basePage.LeftBarButtonItem;
            if (leftItem != null)
            {
                if (leftItem.Icon == BarButtonItem.IconType.SelectPrinter)
                {
                    ShowIconLeftButton(visibility, leftItem.Click);
                    HideTextLeftButton();
                    HideHomeButton();
                }
                else if (leftItem.Icon == BarButtonItem.IconType.Home)
                {
                    HideIconLeftButton();
                    HideTextLeftButton();
                    ShowHomeButton(visibility, leftItem.Click);
                }
                else if (leftItem.TitleText != null)
                {
                    HideIconLeftButton();
                    // Unlike the other Show methods, this one forces Visible whatever
                    // BarButtonItemVisible says.
                    ShowTextLeftButton(leftItem.TitleText, leftItem.Click);
                    HideHomeButton();
                }
            }
            else
            {
                HideIconLeftButton();
                HideTextLeftButton();
                HideHomeButton();
            }


            /// <summary>
            /// NavigationBarは右上にあるので、RightButtonを設定する
            /// </summary> 
            _iconRightButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewRightIcon);
            _textRightButton = app.CurrentActivity.FindViewById<Button>(Resource.Id.textRight);
            _closeButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewClose);
            _infoButton = app.CurrentActivity.FindViewById<View>(Resource.Id.imageViewHelp);            

            var rightItem = basePage.RightBarButtonItem;
            if (rightItem != null)
            {
                // Menu takes priority over Close, then Info, then text. Every branch hides the
                // other three views so that only one right control is active at a time.
                if (rightItem.Icon == BarButtonItem.IconType.Menu)
                {
                    ShowIconRightButton(visibility, rightItem.Click);
                    HideTextRightButton();
                    HideCloseButton();
                    HideInfoButton();
                }
                else if (rightItem.Icon == BarButtonItem.IconType.Close)
                {
                    HideIconRightButton();
                    HideTextRightButton();
                    HideInfoButton();
                    ShowCloseButton(visibility, rightItem.Click);
                }
                else if (rightItem.Icon == BarButtonItem.IconType.Info)
                {
                    HideIconRightButton();
                    HideTextRightButton();
                    HideCloseButton();
                    ShowInfoButton(visibility, rightItem.Click);
                }
                else if (rightItem.TitleText != null)
                {
                    HideIconRightButton();
                    ShowTextRightButton(visibility, rightItem.TitleText, rightItem.Click);
                    // The same shared Button serves every page, so both branches set the enabled
                    // state and text color explicitly. Otherwise a disabled state left by one page
                    // would carry over to the next.
                    if (rightItem.IsDisabled)
                    {
                        _textRightButton.Enabled = false;
                        _textRightButton.SetTextColor(global::Android.Graphics.Color.ParseColor("#b3b3b3"));     
                    }
                    else
                    {
                        _textRightButton.Enabled = true;
                        _textRightButton.SetTextColor(global::Android.Graphics.Color.ParseColor("#000000"));  
                    }
                    HideCloseButton();
                    HideInfoButton();
                }
            }
            else
            {
                HideIconRightButton();
                HideTextRightButton();
                HideCloseButton();
                HideInfoButton();
            }
        }

        /// <summary>
        /// Storing the action before resubscribing means a new setup redirects clicks to the new
        /// callback while keeping a single handler subscription.
        /// </summary>
        private void ShowIconRightButton(ViewStates state, Action action)
        {
            _iconRightButton.Visibility = state;
            _iconRightClick = action;
            _iconRightButton.Click -= OnRightIconButtonClicked;
            _iconRightButton.Click += OnRightIconButtonClicked;
        }
        
        /// <summary>
        /// The field was just refreshed by FindViewById in setup. Nulling it after hiding makes
        /// later visibility updates and teardown skip this view.
        /// </summary>
        private void HideIconRightButton()
        {
            _iconRightButton.Visibility = ViewStates.Invisible;
            _iconRightButton.Click -= OnRightIconButtonClicked;
            _iconRightButton = null;
        }

        private void ShowTextRightButton(ViewStates state, string titleText, Action action)
        {
            _textRightButton.Visibility = state;
            _textRightButton.Text = titleText;
            _textRightClick = action;
            _textRightButton.Click -= OnRightTextButtonClicked;
            _textRightButton.Click += OnRightTextButtonClicked;

        }

        private void HideTextRightButton()
        {
            _textRightButton.Visibility = ViewStates.Invisible; 
            _textRightButton.Click -= OnRightTextButtonClicked; 
            _textRightButton = null;
        }

        /// <summary>
        /// Shares the Show pattern: apply visibility, store the action, then resubscribe once.
        /// </summary>
        private void ShowCloseButton(ViewStates state,Action action)
        {
            _closeButton.Visibility = state;
            _closeClick = action;
            _closeButton.Click -= OnCloseButtonClicked;
            _closeButton.Click += OnCloseButtonClicked;
        }

        private void HideCloseButton()
        {
            _closeButton.Visibility = ViewStates.Invisible;
            _closeButton.Click -= OnCloseButtonClicked;
            _closeButton = null;
        }

        private void ShowInfoButton(ViewStates state, Action action)
        {
            _infoButton.Visibility = state;
            _infoClick = action;
            _infoButton.Click -= OnInfoButtonClicked;
            _infoButton.Click += OnInfoButtonClicked;
        }

        private void HideInfoButton()
        {
            _infoButton.Visibility = ViewStates.Invisible;
            _infoButton.Click -= OnInfoButtonClicked;
            _infoButton = null;
        }


        private void ShowIconLeftButton(ViewStates states, Action action)
        {
            _iconLeftButton.Visibility = states;
            _iconLeftClick = action;
            _iconLeftButton.Click -= OnLeftIconButtonClicked;
            _iconLeftButton.Click += OnLeftIconButtonClicked;
        }

        private void HideIconLeftButton()
        {
            _iconLeftButton.Visibility = ViewStates.Invisible;
            _iconLeftButton.Click -= OnLeftIconButtonClicked;
            _iconLeftButton = null;
        }

        /// <summary>
        /// Takes no visibility argument and always shows the button.
        /// </summary>
        private void ShowTextLeftButton(string titleText, Action action)
        {
            _textLeftButton.Visibility = ViewStates.Visible;
            _textLeftButton.Text = titleText;
            _textLeftClick = action;
            _textLeftButton.Click -= OnLeftTextButtonClicked;
            _textLeftButton.Click += OnLeftTextButtonClicked;
        }

        private void HideTextLeftButton()
        {
            _textLeftButton.Visibility = ViewStates.Invisible;
            _textLeftButton.Click -= OnLeftTextButtonClicked;
            _textLeftButton = null;
        }

        private void ShowHomeButton(ViewStates state, Action action)
        {
            _homeButton.Visibility = state;
            _homeClick = action;
            _homeButton.Click -= OnHomeButtonClicked;
            _homeButton.Click += OnHomeButtonClicked;
        }

        private void HideHomeButton()
        {
            _homeButton.Visibility = ViewStates.Invisible;
            _homeButton.Click -= OnHomeButtonClicked;
            _homeButton = null;
        }


        /// <summary>
        /// 各要素に対して、クリックイベントの後処理を行う
        /// </summary>
        private void TeardownNavigationBar()
        {
            // Unsubscribes the handlers and drops the references to the shared views. Visibility
            // and stored actions are left in place for the next page's setup to overwrite.
            if (_backButton != null)
            {
                _backButton.Click -= OnBackButtonClicked; 
            }

            if (_textLeftButton != null)
            {
                _textLeftButton.Click -= OnLeftTextButtonClicked;
            }

            if (_iconLeftButton != null)
            {
                _iconLeftButton.Click -= OnLeftIconButtonClicked;
            }

            if (_textRightButton != null)
            {
                _textRightButton.Click -= OnRightTextButtonClicked;
            }

            if (_iconRightButton != null)
            {
                _iconRightButton.Click -= OnRightIconButtonClicked;
            }

            if (_closeButton != null)
            {
                _closeButton.Click -= OnCloseButtonClicked;
            }

            if (_infoButton != null)
            {
                _infoButton.Click -= OnInfoButtonClicked;
            }

            if (_homeButton != null)
            {
                _homeButton.Click -= OnHomeButtonClicked;
            }

            // With every field nulled after unsubscribing, a visibility update while this page is
            // hidden touches none of the shared views.
            _backButton = null;
            _textLeftButton = null;
            _iconLeftButton = null;
            _textRightButton = null;
            _iconRightButton = null;
            _closeButton = null;
            _infoButton = null;
            _homeButton = null;
        }

        /// <summary>
        /// 現在表示しているページか判断する
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentPage()
        {
            // Reference comparison with the navigation service's current page. It guards handlers
            // that would otherwise rebind views another page is showing.
            return NavigationService.Instance.CurrentPage == this.Element;
        }

        /// <summary>
        /// ボタンの表示と非表示制御
        /// </summary>
        private void SetBarButtonItemVisible()
        {
            var basePage = (BasePage)Element;


            // Applies the page's flag only to cached views; the left icon and home views are not
            // in this list and keep the state set during setup.
            var visibility = ViewStates.Visible;
            if (!basePage.BarButtonItemVisible)
            {
                visibility = ViewStates.Invisible;
            }

            if (_backButton != null)
            {
                _backButton.Visibility = visibility;
            }
            if (_textLeftButton != null)
            {
                _textLeftButton.Visibility = visibility;
            }
            if (_iconRightButton != null)
            {
                _iconRightButton.Visibility = visibility;
            }
            if (_textRightButton != null)
            {
                _textRightButton.Visibility = visibility;
            }
            if (_closeButton != null)
            {
                _closeButton.Visibility = visibility;
            }
            if (_infoButton != null)
            {
                _infoButton.Visibility = visibility;
            }
        }

        /// <summary>
        /// インジケータ表示
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancelDelegate"></param>
        private void ShowIndicatorView(string message, Action cancelDelegate)
        {
            // Builds a dialog with the message and the progress layout. This renderer is the key
            // listener, so OnKey decides what Back does while the dialog is open.
            var activity = this.Context as Activity;
            var builder = new AlertDialog.Builder(activity);
            builder.SetMessage(message);
            var inflater = activity.LayoutInflater;           
            builder.SetView(inflater.Inflate(Resource.Layout.item_progress_bar_dialog, null));
            builder.SetOnKeyListener(this);         

            if (cancelDelegate != null)
            {
                // The handler is empty; the call only creates the negative button so it can be
                // fetched after Show.
                builder.SetNegativeButton(FENLEDEX.Resources.Localize.LocalizeStrings.gl_Cancel, delegate {

                });
            }

            // A new dialog replaces the field after dismissing any dialog already shown, so only
            // one is on screen and it can be dismissed through DissmissIndicatorView.
            _progressAlert?.Dismiss();
            _progressAlert = builder.Create();
            _progressAlert.SetCanceledOnTouchOutside(false);
            // The dialog cannot be closed by a touch outside it or by Back, so it stays until
            // DissmissIndicatorView is called or Cancel is pressed.
            _progressAlert.Show();

            if (cancelDelegate != null)
            {
                // Buttons are only reachable once the dialog is shown. This Click handler disables
                // Cancel against repeated presses, switches the message to the canceling text and
                // runs the page's cancel delegate.
                _progressAlert.GetButton((int)DialogButtonType.Negative).Click += delegate
                {
                    _progressAlert.GetButton((int)DialogButtonType.Negative).Enabled = false;
                    _progressAlert.SetMessage(FENLEDEX.Resources.Localize.LocalizeStrings.ms_Canceling);
                    cancelDelegate?.Invoke();
                };
            }
        }

        /// <summary>
        /// Returning true consumes Back so the progress dialog stays open; returning false leaves
        /// other keys to default handling.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                return true; 
            }
            else
            {
                return false; 
            }
        }

        /// <summary>
        /// インジケータ消去
        /// </summary>
        private void DissmissIndicatorView()
        {
            if (_progressAlert != null)
            { 
                _progressAlert.Dismiss();
            }
            // Clearing the field means the next ShowIndicatorView has nothing to dismiss, and a
            // repeated dismiss request does nothing.
            _progressAlert = null;
        }
    }
}
