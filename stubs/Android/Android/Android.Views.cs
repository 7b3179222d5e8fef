// Stand-in for Android.Views: the view tree of a window (ids, visibility, click and touch dispatch,
// measuring, posting to the main thread, global-layout notifications), the window, the layout inflater
// (reads the app's layout XML from its resources) and input events. Nothing is drawn: the phone host
// reads the tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Models a window's view tree in memory. A window owns a frame-layout decor view sized to the
    /// host screen, and views join and leave it through attach and detach dispatch. Touch events
    /// travel from a group to the topmost child under them, with coordinates shifted into each
    /// child. Measuring and layout run only when called, and nothing is drawn.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648,
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        Mask = 255,
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80,
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private float _x;
        private float _y;

        private MotionEvent()
        {
        }

        /// <summary>A touch event at (x, y) in window coordinates.</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // metaState is ignored, and RawX and RawY take the same values as x and y, so screen
            // and window coordinates coincide here.
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, _x = x, _y = y, RawX = x, RawY = y };
        }

        public long DownTime { get; private set; }

        public long EventTime { get; private set; }

        public MotionEventActions Action { get; set; }

        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;

        /// <summary>Position on the screen.</summary>
        public float RawX { get; private set; }

        public float RawY { get; private set; }

        /// <summary>Position in the view the event is being delivered to.</summary>
        public float GetX() => _x;

        public float GetY() => _y;

        public void OffsetLocation(float deltaX, float deltaY)
        {
            _x += deltaX;
            _y += deltaY;
        }

        /// <summary>
        /// Does nothing here, while Android returns the event to a pool for reuse.
        /// </summary>
        public void Recycle()
        {
        }
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }

        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);

        void RequestLayout();
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        internal ViewTreeObserver()
        {
        }

        /// <summary>
        /// Always true in this stub, while on Android an observer can stop being alive, after which
        /// using it throws.
        /// </summary>
        public bool IsAlive => true;

        public event EventHandler GlobalLayout;

        /// <summary>Tells the listeners the tree was laid out (the phone host calls this after a change).</summary>
        public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    public sealed class ViewConfiguration : Java.Lang.Object
    {
        private ViewConfiguration()
        {
        }

        public static ViewConfiguration Get(Context context) => new ViewConfiguration();
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private IOnClickListener _clickListener;
        private IOnLongClickListener _longClickListener;
        private ClickDispatcher _clickDispatcher;
        private EventHandler<TouchEventArgs> _touch;
        private Drawable _background;
        private bool _attached;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Selected { get; set; }

        public bool Pressed { get; set; }

        public bool Clickable { get; set; }

        public bool LongClickable { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public Drawable Background
        {
            get => _background;
            set => _background = value;
        }

        public float Elevation { get; set; }

        public StateListAnimator StateListAnimator { get; set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public bool IsAttachedToWindow => _attached;

        internal Window AttachedWindow { get; private set; }

        /// <summary>The observer of the window the view is in (or of its own tree while detached).</summary>
        public ViewTreeObserver ViewTreeObserver => AttachedWindow?.Observer ?? (RootView == this ? _ownObserver ??= new ViewTreeObserver() : RootView.ViewTreeObserver);
        private ViewTreeObserver _ownObserver;

        public View RootView
        {
            get
            {
                var v = this;
                while (v.Parent is View p)
                {
                    v = p;
                }
                return v;
            }
        }

        public IBinder WindowToken => AttachedWindow?.Token;

        public void SetBackground(Drawable background) => Background = background;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        // ---- clicks and touches ----

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        private sealed class ClickDispatcher : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handlers;

            public void OnClick(View v) => Handlers?.Invoke(v, EventArgs.Empty);
        }

        /// <summary>Adding a handler makes the view clickable and replaces a listener set before.</summary>
        public event EventHandler Click
        {
            add
            {
                if (_clickListener != _clickDispatcher || _clickDispatcher == null)
                {
                    _clickDispatcher = new ClickDispatcher();
                    SetOnClickListener(_clickDispatcher);
                }
                _clickDispatcher.Handlers += value;
            }
            remove
            {
                if (_clickDispatcher != null)
                {
                    _clickDispatcher.Handlers -= value;
                }
            }
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add => _touch += value;
            remove => _touch -= value;
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            Clickable = true;
            _clickListener = l;
        }

        public void SetOnLongClickListener(IOnLongClickListener l)
        {
            LongClickable = true;
            _longClickListener = l;
        }

        /// <summary>Calls the click listener (what a tap does).</summary>
        public virtual bool PerformClick()
        {
            if (_clickListener == null)
            {
                return false;
            }
            _clickListener.OnClick(this);
            return true;
        }

        public virtual bool PerformLongClick() => _longClickListener?.OnLongClick(this) ?? false;

        /// <summary>A touch listener (the Touch event) sees the event first; unless it handles it,
        /// OnTouchEvent does.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && _touch != null)
            {
                var args = new TouchEventArgs(true, e);
                _touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view is pressed on Down and clicked on Up.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable && !LongClickable)
            {
                return false;
            }
            if (!Enabled)
            {
                return true;
            }
            // No long-press timer runs, and Move is not checked against the view's bounds. So
            // touches never trigger PerformLongClick, and leaving the view does not cancel the
            // press, unlike Android.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    break;
                case MotionEventActions.Up:
                    if (Pressed)
                    {
                        Pressed = false;
                        PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    Pressed = false;
                    break;
            }
            return true;
        }

        // ---- measure and layout ----

        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xC0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        /// <summary>
        /// Unlike Android, there is no measure cache and no check that OnMeasure called
        /// SetMeasuredDimension.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
        }

        protected virtual int SuggestedMinimumWidth => Math.Max(_background?.IntrinsicWidth ?? 0, 0);

        protected virtual int SuggestedMinimumHeight => Math.Max(_background?.IntrinsicHeight ?? 0, 0);

        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        /// <summary>Places the view in its parent; a new size reaches OnSizeChanged.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var oldW = Width;
            var oldH = Height;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (oldW != Width || oldH != Height)
            {
                OnSizeChanged(Width, Height, oldW, oldH);
            }
            // changed is always true here, while Android passes whether the bounds moved.
            OnLayout(true, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        public virtual void RequestLayout() => Parent?.RequestLayout();

        /// <summary>
        /// Empty: nothing is drawn, so there is nothing to redraw.
        /// </summary>
        public void Invalidate()
        {
        }

        public void GetLocationInWindow(int[] outLocation)
        {
            int x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.Left;
                y += v.Top;
            }
            outLocation[0] = x;
            outLocation[1] = y;
        }

        public bool GetGlobalVisibleRect(Rect r)
        {
            var location = new int[2];
            GetLocationInWindow(location);
            // Unlike Android, the rectangle is not clipped to ancestors, so it can reach past a
            // parent's bounds.
            r.Set(location[0], location[1], location[0] + Width, location[1] + Height);
            return _attached && Visibility == ViewStates.Visible && Width > 0 && Height > 0;
        }

        /// <summary>The part of the screen the window can use (the whole screen: no keyboard is shown).</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect) => outRect.Set(0, 0, StubHost.ScreenWidthPixels, StubHost.ScreenHeightPixels);

        // ---- main thread ----

        public bool Post(Action action)
        {
            MainThread.Post(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            MainThread.Post(action, delayMillis, this);
            return true;
        }

        public bool RemoveCallbacks(Action action)
        {
            MainThread.Remove(action, this);
            return true;
        }

        // ---- focus, attachment, lookup ----

        public bool RequestFocus()
        {
            // Focusability is not checked here, unlike Android, which refuses views that cannot
            // take focus.
            if (AttachedWindow == null || Visibility != ViewStates.Visible)
            {
                return false;
            }
            AttachedWindow.FocusedView = this;
            return true;
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        internal virtual void DispatchAttached(Window window)
        {
            AttachedWindow = window;
            if (!_attached)
            {
                _attached = true;
                OnAttachedToWindow();
            }
        }

        internal virtual void DispatchDetached()
        {
            if (_attached)
            {
                _attached = false;
                OnDetachedFromWindow();
            }
            if (AttachedWindow?.FocusedView == this)
            {
                AttachedWindow.FocusedView = null;
            }
            AttachedWindow = null;
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();
        private bool _disallowIntercept;

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        IViewParent IViewParent.Parent => Parent;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                // Android throws IllegalStateException here, while this stub throws
                // InvalidOperationException.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            // An index past the end appends, where Android throws IndexOutOfBoundsException.
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
            child.Parent = this;
            child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            if (IsAttachedToWindow)
            {
                child.DispatchAttached(AttachedWindow);
            }
        }

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.DispatchDetached();
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
            {
                RemoveView(child);
            }
        }

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
        {
            _disallowIntercept = disallowIntercept;
            Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>Unless this group intercepts the event, the topmost child under it gets it first.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down)
            {
                _disallowIntercept = false;
            }
            // Each event is hit-tested again. Android instead keeps the child that took Down as
            // the target for the rest of the gesture, and sends it Cancel when the group starts
            // intercepting.
            if (_disallowIntercept || !OnInterceptTouchEvent(e))
            {
                for (var i = _children.Count - 1; i >= 0; i--)
                {
                    var child = _children[i];
                    if (child.Visibility != ViewStates.Visible)
                    {
                        continue;
                    }
                    var x = e.GetX();
                    var y = e.GetY();
                    if (x < child.Left || x >= child.Right || y < child.Top || y >= child.Bottom)
                    {
                        continue;
                    }
                    e.OffsetLocation(-child.Left, -child.Top);
                    var handled = child.DispatchTouchEvent(e);
                    e.OffsetLocation(child.Left, child.Top);
                    if (handled)
                    {
                        return true;
                    }
                }
            }
            return base.DispatchTouchEvent(e);
        }

        protected void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            var lp = child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                          GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
        }

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            var mode = MeasureSpec.GetMode(spec);
            var size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0)
            {
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            }
            if (childDimension == LayoutParams.MatchParent)
            {
                return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, mode);
            }
            return mode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.AtMost);
        }

        internal override void DispatchAttached(Window window)
        {
            base.DispatchAttached(window);
            foreach (var child in _children.ToList())
            {
                child.DispatchAttached(window);
            }
        }

        internal override void DispatchDetached()
        {
            foreach (var child in _children.ToList())
            {
                child.DispatchDetached();
            }
            base.DispatchDetached();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        private sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }

        internal Window(Context context)
        {
            Context = context;
            DecorView = new Widget.FrameLayout(context);
            DecorView.Layout(0, 0, StubHost.ScreenWidthPixels, StubHost.ScreenHeightPixels);
        }

        public Context Context { get; }

        /// <summary>The window's root view.</summary>
        public View DecorView { get; }

        internal ViewTreeObserver Observer { get; } = new ViewTreeObserver();

        internal IBinder Token { get; } = new WindowToken();

        internal View FocusedView { get; set; }

        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        public void SetContentView(View view)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            view.LayoutParameters ??= new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            decor.AddView(view);
            // Content is laid out to the full screen at once without being measured, while Android
            // measures and lays out on a later pass.
            view.Layout(0, 0, StubHost.ScreenWidthPixels, StubHost.ScreenHeightPixels);
        }

        internal void Attach()
        {
            if (!DecorView.IsAttachedToWindow)
            {
                DecorView.DispatchAttached(this);
            }
        }

        internal void Detach() => DecorView.DispatchDetached();
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly Context _context;

        private LayoutInflater(Context context) => _context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the views of a layout of the app's resources: its widgets with their ids, text
        /// and visibility.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var path = ResourceTable.FindFile(resource);
            if (path == null)
            {
                throw new Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            }
            var view = Create(XDocument.Load(path).Root);
            // When attachToRoot is false, root is not used at all, while Android still uses it to
            // build the view's layout parameters.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Create(XElement element)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView": view = new Widget.TextView(_context); break;
                case "Button": view = new Widget.Button(_context); break;
                case "EditText": view = new Widget.EditText(_context); break;
                case "ImageView": view = new Widget.ImageView(_context); break;
                case "ImageButton": view = new Widget.ImageButton(_context); break;
                case "androidx.appcompat.widget.Toolbar":
                case "android.support.v7.widget.Toolbar":
                case "Toolbar": view = new AndroidX.AppCompat.Widget.Toolbar(_context); break;
                case "androidx.appcompat.widget.AppCompatTextView": view = new AndroidX.AppCompat.Widget.AppCompatTextView(_context); break;
                // Tags not listed become a FrameLayout or a plain View, where Android would load
                // the named class or throw InflateException.
                default: view = element.HasElements ? new Widget.FrameLayout(_context) : new View(_context); break;
            }
            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
            {
                var name = id.Substring(id.IndexOf('/') + 1);
                var value = ResourceTable.GetId("id", name);
                view.Id = value != 0 ? value : View.NoId;
            }
            var text = (string)element.Attribute(AndroidNs + "text");
            // Only literal text is applied, and a reference such as a string resource is skipped.
            // Layout width, height and the other attributes are not read.
            if (text != null && view is Widget.TextView textView && !text.StartsWith("@"))
            {
                textView.Text = text;
            }
            switch ((string)element.Attribute(AndroidNs + "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Create(child));
                }
            }
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        ImeFlagNoFullscreen = 0x2000000,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>The phone shows no on-screen keyboard, so there is never one to hide.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
