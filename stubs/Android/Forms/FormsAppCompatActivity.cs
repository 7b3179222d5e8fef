// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms
// application. It makes the application current, puts the toolbar layout (ToolbarResource) in its
// window, tells the application it starts, sleeps and resumes as the activity does (Android's order),
// puts the shown page on the platform (its views measure through the platform services) laid out to the
// screen, makes the renderers of the main page and the modal pages (their elements' renderers follow)
// in its content before they appear and disposes them when they go, shows Forms alerts as dialogs,
// sends Appearing/Disappearing to the pages as they come into and leave view (main page,
// navigation stacks, modal pages), and takes Back to the shown page (a popup first, then the top modal
// page or the main page) before the activity's own Back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using XApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private enum AndroidApplicationLifecycleState
        {
            Uninitialized,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy,
        }

        private XApplication _application;
        private PageVisibility _visibility;
        private AndroidApplicationLifecycleState _previousState;
        private AndroidApplicationLifecycleState _currentState;

        protected FormsAppCompatActivity()
        {
        }

        /// <summary>Layout inflated as the navigation bar.</summary>
        public static int ToolbarResource { get; set; }

        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(XApplication application)
        {
            if (!Forms.IsInitialized)
            {
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication.");
            }
            _application = application ?? throw new ArgumentNullException(nameof(application));
            XApplication.SetCurrentApplication(application);
            var content = new FrameLayout(this);
            if (ToolbarResource != 0)
            {
                content.AddView(LayoutInflater.Inflate(ToolbarResource, null));
            }
            SetContentView(content);
            PopupManager.Unsubscribe(this);
            PopupManager.Subscribe(this);
            _visibility?.Dispose();
            _visibility = new PageVisibility(application, content);
            // The first page appears once the window shows, after the activity has started.
            MainThread.Post(_visibility.Refresh, 0, null);
        }

        public override void OnBackPressed()
        {
            if (Rg.Plugins.Popup.Popup.SendBackPressed())
            {
                return;
            }
            var shown = _application?.NavigationProxy.ModalStack.LastOrDefault() ?? _application?.MainPage;
            if (shown != null && shown.SendBackButtonPressed())
            {
                return;
            }
            base.OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetState(AndroidApplicationLifecycleState.OnCreate);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(AndroidApplicationLifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(AndroidApplicationLifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(AndroidApplicationLifecycleState.OnResume);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SetState(AndroidApplicationLifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(AndroidApplicationLifecycleState.OnStop);
        }

        protected override void OnDestroy()
        {
            PopupManager.Unsubscribe(this);
            _visibility?.Dispose();
            _visibility = null;
            base.OnDestroy();
            SetState(AndroidApplicationLifecycleState.OnDestroy);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        private void SetState(AndroidApplicationLifecycleState state)
        {
            _previousState = _currentState;
            _currentState = state;
            if (_application == null)
            {
                return;
            }
            if (_previousState == AndroidApplicationLifecycleState.OnCreate && _currentState == AndroidApplicationLifecycleState.OnStart)
            {
                _application.SendStart();
            }
            else if (_previousState == AndroidApplicationLifecycleState.OnStop && _currentState == AndroidApplicationLifecycleState.OnRestart)
            {
                _application.SendResume();
            }
            else if (_previousState == AndroidApplicationLifecycleState.OnPause && _currentState == AndroidApplicationLifecycleState.OnStop)
            {
                _application.SendSleep();
            }
        }
    }

    /// <summary>Keeps track of the pages in view: the top modal page (or the main page) and, through
    /// navigation pages, tabbed pages and flyouts, the page each shows. The outermost one is on the
    /// platform with all its elements and is laid out to the screen (below the status bar). Pages that
    /// leave view get Disappearing (innermost first), pages that come into view get Appearing
    /// (outermost first). The main page and the modal pages have their renderers in the content view
    /// while they are the application's.</summary>
    internal sealed class PageVisibility : IDisposable
    {
        private readonly XApplication _application;
        private readonly ViewGroup _content;
        private readonly Dictionary<Page, IVisualElementRenderer> _hosted = new Dictionary<Page, IVisualElementRenderer>();
        private List<Page> _visible = new List<Page>();
        private readonly List<Page> _watched = new List<Page>();
        private Page _root;

        public PageVisibility(XApplication application, ViewGroup content)
        {
            _application = application;
            _content = content;
            _application.PropertyChanged += OnApplicationPropertyChanged;
            _application.ModalPushed += OnChanged;
            _application.ModalPopped += OnChanged;
        }

        public void Dispose()
        {
            _application.PropertyChanged -= OnApplicationPropertyChanged;
            _application.ModalPushed -= OnChanged;
            _application.ModalPopped -= OnChanged;
            Watch(new List<Page>());
            SetRoot(null);
            Host(new List<Page>());
        }

        /// <summary>Disposes the renderers of pages no longer hosted and makes those of new ones.</summary>
        private void Host(List<Page> pages)
        {
            foreach (var page in _hosted.Keys.Where(p => !pages.Contains(p)).ToList())
            {
                var renderer = _hosted[page];
                _hosted.Remove(page);
                _content.RemoveView(renderer.View);
                renderer.Dispose();
            }
            foreach (var page in pages.Where(p => !_hosted.ContainsKey(p)))
            {
                var renderer = Platform.CreateRendererWithContext(page, _content.Context);
                _hosted[page] = renderer;
                _content.AddView(renderer.View);
            }
        }

        private const double StatusBarHeight = 24;

        private void SetRoot(Page root)
        {
            if (_root == root)
            {
                return;
            }
            if (_root != null)
            {
                _root.DescendantAdded -= OnDescendantAdded;
            }
            _root = root;
            if (root != null)
            {
                root.DescendantAdded += OnDescendantAdded;
                EnablePlatform(root);
                var d = (double)StubHost.Density;
                root.Layout(new Rectangle(0, StatusBarHeight, StubHost.ScreenWidthPixels / d, StubHost.ScreenHeightPixels / d - StatusBarHeight));
            }
        }

        private void OnDescendantAdded(object sender, ElementEventArgs e) => EnablePlatform(e.Element);

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnablePlatform(child);
            }
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(XApplication.MainPage))
            {
                Refresh();
            }
        }

        private void OnChanged(object sender, EventArgs e) => Refresh();

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentPage" || e.PropertyName == nameof(FlyoutPage.Detail))
            {
                Refresh();
            }
        }

        private List<Page> Chain()
        {
            var chain = new List<Page>();
            var page = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage;
            while (page != null && !chain.Contains(page))
            {
                chain.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        public void Refresh()
        {
            var chain = Chain();
            Host(new[] { _application.MainPage }.Concat(_application.NavigationProxy.ModalStack).Where(p => p != null).Distinct().ToList());
            var leaving = _visible.Where(p => !chain.Contains(p)).Reverse().ToList();
            var coming = chain.Where(p => !_visible.Contains(p)).ToList();
            _visible = chain;
            Watch(chain);
            SetRoot(chain.FirstOrDefault());
            foreach (var page in leaving)
            {
                page.SendDisappearing();
            }
            foreach (var page in coming)
            {
                page.SendAppearing();
            }
        }

        private void Watch(List<Page> chain)
        {
            foreach (var page in _watched.Where(p => !chain.Contains(p)).ToList())
            {
                page.PropertyChanged -= OnPagePropertyChanged;
                if (page is NavigationPage nav)
                {
                    nav.Pushed -= OnChanged;
                    nav.Popped -= OnChanged;
                    nav.PoppedToRoot -= OnChanged;
                }
                _watched.Remove(page);
            }
            foreach (var page in chain.Where(p => !_watched.Contains(p)))
            {
                page.PropertyChanged += OnPagePropertyChanged;
                if (page is NavigationPage nav)
                {
                    nav.Pushed += OnChanged;
                    nav.Popped += OnChanged;
                    nav.PoppedToRoot += OnChanged;
                }
                _watched.Add(page);
            }
        }
    }
}
