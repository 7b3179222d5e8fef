// Stand-in for the AndroidX libraries the code uses: component and AppCompat activities with the back
// dispatcher (callbacks first, then the activity's own back), the toolbar and AppCompat text view,
// FileProvider (content URIs for files in the app's folders and shared storage), permission and
// notification helpers, custom tabs (open the URL in the phone's browser) and RecyclerView (binds every
// item of its adapter into a child view).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner
    {
    }
}

namespace AndroidX.Activity
{
    public abstract class OnBackPressedCallback : Java.Lang.Object
    {
        protected OnBackPressedCallback(bool enabled) => Enabled = enabled;

        public bool Enabled { get; set; }

        /// <summary>What Back does while this callback is enabled (nothing unless overridden).</summary>
        public virtual void HandleOnBackPressed()
        {
        }


    }

    public sealed class OnBackPressedDispatcher : Java.Lang.Object
    {
        private readonly List<OnBackPressedCallback> _callbacks = new List<OnBackPressedCallback>();
        private readonly Action _fallback;

        internal OnBackPressedDispatcher(Action fallback) => _fallback = fallback;

        public void AddCallback(OnBackPressedCallback onBackPressedCallback)
        {
            _callbacks.Add(onBackPressedCallback);
        }

        /// <summary>
        /// The owner is ignored here, so the callback stays registered for good. AndroidX adds it
        /// only once the owner is started and removes it when the owner is destroyed.
        /// </summary>
        public void AddCallback(Lifecycle.ILifecycleOwner owner, OnBackPressedCallback onBackPressedCallback) => AddCallback(onBackPressedCallback);

        /// <summary>The most recently added enabled callback handles Back; with none, the activity does.</summary>
        public void OnBackPressed()
        {
            var callback = _callbacks.LastOrDefault(c => c.Enabled);
            if (callback != null)
            {
                callback.HandleOnBackPressed();
                return;
            }
            _fallback?.Invoke();
        }
    }

    public class ComponentActivity : Android.App.Activity, Lifecycle.ILifecycleOwner
    {
        public ComponentActivity()
        {
            OnBackPressedDispatcher = new OnBackPressedDispatcher(() => base.OnBackPressed());
        }

        public OnBackPressedDispatcher OnBackPressedDispatcher { get; }

        public override void OnBackPressed() => OnBackPressedDispatcher.OnBackPressed();
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Activity.ComponentActivity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : FrameLayout
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Content URIs content://AUTHORITY/ROOT/PATH for files under the app's files
    /// ("files"), cache ("cache") and external files ("external_files") folders or shared storage
    /// ("external").</summary>
    public class FileProvider : Java.Lang.Object
    {
        public FileProvider()
        {
        }

        private static IEnumerable<(string name, string dir)> Roots(Context context)
        {
            yield return ("files", context.FilesDir.AbsolutePath);
            yield return ("cache", context.CacheDir.AbsolutePath);
            yield return ("external_files", context.GetExternalFilesDir(null).AbsolutePath);
            yield return ("external", StubHost.ExternalStorageDir);
        }

        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = Path.GetFullPath(file.AbsolutePath);
            // The root names and folders are fixed in Roots. AndroidX's FileProvider takes them
            // from the paths resource that the app names in its manifest.
            var root = Roots(context)
                .Where(r => path == r.dir || path.StartsWith(r.dir.TrimEnd('/') + "/"))
                .OrderByDescending(r => r.dir.Length)
                .FirstOrDefault();
            if (root.name == null)
            {
                throw new ArgumentException("Failed to find configured root that contains " + path);
            }
            var relative = Path.GetRelativePath(root.dir, path).Replace('\\', '/');
            var encoded = string.Join("/", relative.Split('/').Select(Uri.EscapeDataString));
            return Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(root.name) + "/" + encoded);
        }

        /// <summary>The file behind a URI made by GetUriForFile, or null.</summary>
        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri?.Scheme != "content" || Application.Context == null)
            {
                return null;
            }
            var segments = uri.PathSegments;
            if (segments.Count < 2)
            {
                return null;
            }
            var root = Roots(Application.Context).FirstOrDefault(r => r.name == segments[0]);
            return root.name == null ? null : Path.Combine(new[] { root.dir }.Concat(segments.Skip(1)).ToArray());
        }
    }

    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permissions.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>True after the user has turned the permission down.</summary>
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => Permissions.ShouldShowRationale(permission);

        /// <summary>Shows the system dialog; the activity gets OnRequestPermissionsResult on the main thread.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => Permissions.Request(activity, permissions, requestCode);
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetSmallIcon(int icon)
            {
                _notification.SmallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            /// <summary>
            /// Each call returns the same Notification, so setter calls made after Build change a
            /// notification already handed out. NotificationCompat.Builder builds a new
            /// Notification on each call.
            /// </summary>
            public Notification Build() => _notification;
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Context _context;

        private NotificationManagerCompat(Context context) => _context = context;

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        /// <summary>Posts the notification; from Android 13 only with the notification permission.</summary>
        public void Notify(int id, Notification notification)
        {
            if (StubHost.SdkInt >= 33 && !Permissions.IsGranted(Manifest.Permission.PostNotifications))
            {
                return;
            }
            ((NotificationManager)_context.GetSystemService(Context.NotificationService)).Notify(id, notification);
        }
    }
}

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent) => Intent = intent;

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public sealed class Builder : Java.Lang.Object
        {
            private bool _showTitle;

            public Builder SetShowTitle(bool showTitle)
            {
                _showTitle = showTitle;
                return this;
            }

            /// <summary>
            /// SetShowTitle is ignored and the intent gets no Custom Tabs extras, so the link opens
            /// in a plain browser view rather than a custom tab.
            /// </summary>
            public CustomTabsIntent Build() => new CustomTabsIntent(new Intent(Intent.ActionView));
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private bool _bindPosted;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The stub never calls this, as nothing here scrolls. AndroidX calls it whenever the
        /// scroll state changes.
        /// </summary>
        public virtual void OnScrollStateChanged(int state)
        {
        }

        public int ItemDecorationCount => _decorations.Count;

        public ItemDecoration GetItemDecorationAt(int index) => _decorations[index];

        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);

        public LayoutManager GetLayoutManager() => _layoutManager;

        /// <summary>
        /// The layout manager is only stored and handed back by GetLayoutManager. AndroidX's
        /// RecyclerView positions and recycles its children through it.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.Detach(this);
            _adapter = adapter;
            _holders.Clear();
            RemoveAllViews();
            adapter?.Attach(this);
            PostBind();
        }

        /// <summary>
        /// The body is empty, so the animator is dropped. AndroidX animates item changes with it.
        /// </summary>
        public void SetItemAnimator(ItemAnimator animator)
        {
        }

        /// <summary>Nothing moves: every item is bound.</summary>
        public void ScrollToPosition(int position)
        {
        }

        internal void PostBind()
        {
            if (_bindPosted)
            {
                return;
            }
            _bindPosted = true;
            Post(() =>
            {
                _bindPosted = false;
                BindAll();
            });
        }

        /// <summary>Binds every item of the adapter, reusing the holders made before.</summary>
        private void BindAll()
        {
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.ItemCount;
            while (_holders.Count > count)
            {
                RemoveView(_holders[_holders.Count - 1].ItemView);
                _holders.RemoveAt(_holders.Count - 1);
            }
            for (var i = 0; i < count; i++)
            {
                if (i == _holders.Count)
                {
                    var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                    if (holder == null)
                    {
                        continue;
                    }
                    _holders.Add(holder);
                    AddView(holder.ItemView);
                }
                Bind(i);
            }
        }

        internal void Bind(int position)
        {
            if (position < 0 || position >= _holders.Count)
            {
                return;
            }
            var holder = _holders[position];
            holder.Position = position;
            var offsets = new Rect();
            foreach (var decoration in _decorations)
            {
                // The offsets are computed and then discarded. AndroidX adds them around each
                // child when laying it out.
                decoration.GetItemOffsets(offsets, holder.ItemView, this, new State());
            }
            _adapter.OnBindViewHolder(holder, position);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> _views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            internal void Attach(RecyclerView view) => _views.Add(view);

            internal void Detach(RecyclerView view) => _views.Remove(view);

            public void NotifyDataSetChanged()
            {
                foreach (var view in _views.ToList())
                {
                    view.PostBind();
                }
            }

            public void NotifyItemChanged(int position)
            {
                foreach (var view in _views.ToList())
                {
                    view.Post(() => view.Bind(position));
                }
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView));

            public View ItemView { get; }

            internal int Position { get; set; } = -1;

            public int BindingAdapterPosition => Position;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
                outRect.Set(0, 0, 0, 0);
            }
        }

        public class State : Java.Lang.Object
        {
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }
    }

    public class GridLayoutManager : RecyclerView.LayoutManager
    {
        public GridLayoutManager(Context context, int spanCount)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }
    }
}
