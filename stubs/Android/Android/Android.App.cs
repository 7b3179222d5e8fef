// Stand-in for Android.App: the application object, activities (their lifecycle is driven by the stand-in
// activity manager on the main thread; each step also reaches the application's lifecycle callbacks),
// alert dialogs (listed in StubHost.Dialogs while shown), services, notifications (StubHost.Notifications)
// and pending intents, and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Application : Context
    {
        private static Application _current;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            _current = this;
            _ = StubHost.DataRoot;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The application object (the app's context).</summary>
        public static Context Context => _current;

        public virtual void OnCreate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
            {
                _callbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
            {
                _callbacks.Remove(callback);
            }
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
            {
                callbacks = _callbacks.ToArray();
            }
            foreach (var c in callbacks)
            {
                call(c);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityDestroyed(Activity activity);
        }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public class Activity : Context
    {
        internal enum LifecycleState
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        private Window _window;
        private bool _superCalled;

        public Activity()
        {
        }

        internal LifecycleState State { get; private set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        /// <summary>The intent that started the activity (replace it to hand on a later one).</summary>
        public virtual Intent Intent { get; set; }

        public Application Application => (Application)Application.Context;

        public Window Window => _window ??= new Window(this);

        public View CurrentFocus => Window.FocusedView;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public bool IsFinishing { get; private set; }

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public void SetContentView(View view) => Window.SetContentView(view);

        public override void StartActivity(Intent intent) => ActivityManager.Start(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityManager.Start(this, intent, requestCode);

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityManager.Finish(this);
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
            _superCalled = true;
        }

        protected virtual void OnResume()
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            _superCalled = true;
            Application?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        private void Step(Action call, LifecycleState next, string name)
        {
            _superCalled = false;
            call();
            if (!_superCalled)
            {
                // Android throws SuperNotCalledException when an override skips the base call;
                // this stub throws InvalidOperationException instead, so a catch written for the
                // Android type will not take it.
                throw new InvalidOperationException("Activity " + GetType().FullName + " did not call through to super." + name + "()");
            }
            State = next;
        }

        internal void PerformCreate(Bundle savedInstanceState) => Step(() => OnCreate(savedInstanceState), LifecycleState.Created, "onCreate");

        internal void PerformStart() => Step(OnStart, LifecycleState.Started, "onStart");

        internal void PerformRestart() => Step(OnRestart, State, "onRestart");

        internal void PerformResume()
        {
            Step(OnResume, LifecycleState.Resumed, "onResume");
            Window.Attach();
        }

        internal void PerformPause() => Step(OnPause, LifecycleState.Paused, "onPause");

        internal void PerformStop() => Step(OnStop, LifecycleState.Stopped, "onStop");

        internal void PerformDestroy()
        {
            Step(OnDestroy, LifecycleState.Destroyed, "onDestroy");
            Window.Detach();
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public override string ToString() => GetType().Name + "(" + State + ")";
    }

    /// <summary>
    /// Empty in this stub. Android's Service has lifecycle methods such as OnCreate, OnStartCommand
    /// and OnDestroy, and an abstract OnBind.
    /// </summary>
    public class Service : Context
    {
    }

    /// <summary>A dialog window: title, message or list, custom view and up to three buttons.</summary>
    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        private readonly Builder _builder;
        private readonly Dictionary<int, Button> _buttons = new Dictionary<int, Button>();
        private bool _cancelable;

        protected AlertDialog(Context context)
        {
            Context = context;
        }

        private AlertDialog(Builder builder) : this(builder.Context)
        {
            _builder = builder;
            Title = builder.TitleText;
            Message = builder.MessageText;
            _cancelable = builder.IsCancelable;
            View = builder.CustomView;
        }

        public Context Context { get; }

        /// <summary>Screen side: the title shown.</summary>
        public string Title { get; private set; }

        /// <summary>Screen side: the message shown.</summary>
        public string Message { get; private set; }

        /// <summary>Screen side: the list items shown, or null.</summary>
        public IReadOnlyList<string> Items => _builder?.ItemTexts;

        /// <summary>Screen side: the custom view shown, or null.</summary>
        public View View { get; private set; }

        public bool IsShowing { get; private set; }

        public void SetMessage(string message) => Message = message;

        /// <summary>
        /// This stub ignores the argument. In Android it sets whether a touch outside the dialog
        /// cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>The button of that kind (DialogButtonType), once shown; null when it has none.</summary>
        public Button GetButton(int whichButton) => _buttons.TryGetValue(whichButton, out var b) ? b : null;

        public void Show()
        {
            if (IsShowing)
            {
                return;
            }
            if (_builder != null && _buttons.Count == 0)
            {
                foreach (var (which, text, handler) in _builder.ButtonList)
                {
                    var button = new Button(Context) { Text = text, Id = which };
                    button.SetOnClickListener(new ButtonListener(this, which, handler));
                    _buttons[which] = button;
                }
            }
            IsShowing = true;
            lock (StubHost._dialogs)
            {
                StubHost._dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            IsShowing = false;
            lock (StubHost._dialogs)
            {
                StubHost._dialogs.Remove(this);
            }
        }

        /// <summary>Raised when the dialog is cancelled (Back), not when a button closes it.</summary>
        public event EventHandler CancelEvent;

        public void Cancel()
        {
            if (IsShowing)
            {
                Dismiss();
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Screen side: taps list item <paramref name="which"/>; its handler runs, then the dialog closes.</summary>
        public void ClickItem(int which)
        {
            _builder?.ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        /// <summary>A key press: the key listener sees it first; an unhandled Back released cancels a
        /// cancelable dialog.</summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            if (_builder?.KeyListener != null && _builder.KeyListener.OnKey(this, e.KeyCode, e))
            {
                return true;
            }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up && _cancelable)
            {
                Cancel();
                return true;
            }
            return false;
        }

        private sealed class ButtonListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly AlertDialog _dialog;
            private readonly int _which;
            private readonly EventHandler<DialogClickEventArgs> _handler;

            public ButtonListener(AlertDialog dialog, int which, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog = dialog;
                _which = which;
                _handler = handler;
            }

            public void OnClick(View v)
            {
                _handler?.Invoke(_dialog, new DialogClickEventArgs(_which));
                _dialog.Dismiss();
            }
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) => Context = context;

            public Context Context { get; }

            internal string TitleText { get; private set; }

            internal string MessageText { get; private set; }

            internal bool IsCancelable { get; private set; } = true;

            internal View CustomView { get; private set; }

            internal IReadOnlyList<string> ItemTexts { get; private set; }

            internal EventHandler<DialogClickEventArgs> ItemHandler { get; private set; }

            internal IDialogInterfaceOnKeyListener KeyListener { get; private set; }

            internal List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> ButtonList { get; } = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

            public Builder SetTitle(string title)
            {
                TitleText = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                MessageText = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                IsCancelable = cancelable;
                return this;
            }

            public Builder SetView(View view)
            {
                CustomView = view;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                ItemTexts = items?.ToList();
                ItemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                ButtonList.RemoveAll(b => b.which == (int)DialogButtonType.Positive);
                ButtonList.Add(((int)DialogButtonType.Positive, text, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                ButtonList.RemoveAll(b => b.which == (int)DialogButtonType.Negative);
                ButtonList.Add(((int)DialogButtonType.Negative, text, handler));
                return this;
            }

            public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener)
            {
                KeyListener = onKeyListener;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(this);
        }
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; }

        public bool CanShowBadge { get; private set; } = true;

        public void SetShowBadge(bool showBadge) => CanShowBadge = showBadge;
    }

    /// <summary>A status-bar notification (built with NotificationCompat.Builder).</summary>
    public class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }

        /// <summary>Screen side: its title and text.</summary>
        public string Title { get; internal set; }

        public string Text { get; internal set; }

        public int SmallIcon { get; internal set; }

        public bool AutoCancel { get; internal set; }

        public PendingIntent ContentIntent { get; internal set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager()
        {
        }

        /// <summary>Android keeps the importance of an existing channel and updates only its name.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                if (_channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                }
                else
                {
                    _channels[channel.Id] = channel;
                }
            }
        }

        public void Notify(int id, Notification notification)
        {
            lock (StubHost._notifications)
            {
                StubHost._notifications[id] = notification;
            }
        }

    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x2000000,
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;
        private readonly PendingIntentFlags _flags;
        private bool _sent;

        private PendingIntent(Intent intent, PendingIntentFlags flags)
        {
            _intent = new Intent(intent);
            _flags = flags;
        }

        /// <summary>
        /// The context and requestCode are ignored, and each call returns a new object. Android
        /// returns the existing PendingIntent for a matching request code and intent, and gives
        /// null under NoCreate when none exists.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, flags);

        /// <summary>Starts the activity it holds (as tapping the notification does); a one-shot intent only once.</summary>
        public void Send()
        {
            if (_sent && (_flags & PendingIntentFlags.OneShot) != 0)
            {
                // Android throws PendingIntent.CanceledException on a second send of a one-shot
                // intent; this stub throws InvalidOperationException with that name only in its
                // message.
                throw new InvalidOperationException("CanceledException: the one-shot pending intent was already sent");
            }
            _sent = true;
            var intent = new Intent(_intent);
            intent.AddFlags(ActivityFlags.NewTask);
            ActivityManager.Start(null, intent, -1);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool Exported { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }

        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }

        public string Label { get; set; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string[] DataSchemes { get; set; }

        public string DataMimeType { get; set; }

        public string[] DataMimeTypes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) => Name = name;

        public string Name { get; }

        public string Resource { get; set; }

        public string Value { get; set; }
    }
}
