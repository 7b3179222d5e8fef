// Stand-in for Android.Content: the context (folders under StubHost.DataRoot, system services, shared
// preferences kept as a JSON file per name in data/shared_prefs, broadcasts delivered on the main
// thread), intents, content values and URIs, and the dialog interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    /// <summary>
    /// A context's getters hand out shared, process-wide objects: one Resources, one preferences
    /// object per file path and one of each system service. Broadcasts take a snapshot of the
    /// matching receivers and post one delivery for each to the main thread. At delivery they check
    /// again that the receiver is still registered. Preference edits are queued in an editor, then
    /// applied and written through a temporary file only on Commit.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        public virtual Context ApplicationContext => (Context)App.Application.Context ?? this;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Resources Resources => Resources.App;

        public virtual string PackageName => StubHost.PackageName;

        public virtual Java.IO.File FilesDir => Folder(StubHost.FilesDir);

        public virtual Java.IO.File CacheDir => Folder(StubHost.CacheDir);

        /// <summary>The app's folder in shared storage: sdcard/Android/data/PACKAGE/files[/type].</summary>
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(StubHost.ExternalStorageDir, "Android", "data", PackageName, "files");
            return Folder(string.IsNullOrEmpty(type) ? dir : Path.Combine(dir, type));
        }

        private static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name);

        /// <summary>
        /// The mode is ignored here; on Android 7.0 and later, a world-readable or world-writeable
        /// mode throws a SecurityException.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Broadcasts.Register(this, receiver, filter);
            // Always null in this stub, while Android returns the current sticky broadcast that
            // matches the filter, if there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);

        public virtual void StartActivity(Intent intent) => ActivityManager.Start(this, intent, -1);
    }

    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        MultiProcess = 4,
        EnableWriteAheadLogging = 8,
        Append = 32768,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private Bundle _extras;
        private readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            SetComponentType(type);
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Flags = o.Flags;
            Package = o.Package;
            ComponentType = o.ComponentType;
            ComponentClassName = o.ComponentClassName;
            ComponentPackage = o.ComponentPackage;
            _categories.AddRange(o._categories);
            if (o._extras != null)
            {
                _extras = new Bundle();
                foreach (var key in o._extras.KeySet())
                {
                    _extras.Put(key, o._extras.Get(key));
                }
            }
        }

        public string Action { get; set; }

        public Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Scheme => Data?.Scheme;

        /// <summary>The MIME type set with SetType.</summary>
        public string Type { get; private set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; private set; }

        public ICollection<string> Categories => _categories.Count == 0 ? null : _categories.ToList();

        public Bundle Extras => _extras;

        internal Type ComponentType { get; private set; }

        internal string ComponentPackage { get; private set; }

        internal string ComponentClassName { get; private set; }

        internal void SetComponentType(Type type)
        {
            ComponentType = type;
            ComponentClassName = type == null ? null : ActivityManager.JavaName(type);
            ComponentPackage = type == null ? null : StubHost.PackageName;
        }

        private Bundle ExtrasForWrite => _extras ??= new Bundle();

        public Intent PutExtra(string name, string value)
        {
            ExtrasForWrite.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            ExtrasForWrite.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.IO.ISerializable value)
        {
            ExtrasForWrite.Put(name, value);
            return this;
        }

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.Get(name) as Java.Lang.Object;

        /// <summary>The extra when it is of the given class (API 33).</summary>
        public Java.Lang.Object GetParcelableExtra(string name, Java.Lang.Class clazz)
        {
            var value = GetParcelableExtra(name);
            return value != null && clazz.Type.IsInstanceOfType(value) ? value : null;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            _categories.Add(category);
            return this;
        }

        public Intent SetType(string type)
        {
            Data = null;
            Type = type;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Type = null;
            Data = data;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetClassName(string packageName, string className)
        {
            ComponentPackage = packageName;
            ComponentClassName = className;
            ComponentType = null;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            chooser.Flags = target.Flags & (ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            return chooser;
        }

        public override string ToString()
        {
            var b = new StringBuilder("Intent {");
            if (Action != null) b.Append(" act=").Append(Action);
            if (_categories.Count > 0) b.Append(" cat=[").Append(string.Join(",", _categories)).Append(']');
            if (Data != null) b.Append(" dat=").Append(Data);
            if (Type != null) b.Append(" typ=").Append(Type);
            if (Flags != 0) b.Append(" flg=0x").Append(((int)Flags).ToString("x"));
            if (Package != null) b.Append(" pkg=").Append(Package);
            if (ComponentClassName != null) b.Append(" cmp=").Append(ComponentPackage).Append('/').Append(ComponentClassName);
            if (_extras != null) b.Append(" (has extras)");
            return b.Append(" }").ToString();
        }
    }

    public sealed class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter()
        {
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Receivers registered through a context; a broadcast reaches them on the main thread.</summary>
    internal static class Broadcasts
    {
        private static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> _receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public static void Register(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.Add((context, receiver, filter));
            }
        }

        public static void Unregister(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.receiver == receiver) == 0)
                {
                    throw new ArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        public static void Send(Intent intent)
        {
            List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> targets;
            lock (_receivers)
            {
                targets = _receivers.Where(r => r.filter.HasAction(intent.Action)).ToList();
            }
            foreach (var target in targets)
            {
                MainThread.Post(() =>
                {
                    bool stillRegistered;
                    lock (_receivers)
                    {
                        stillRegistered = _receivers.Any(r => r.receiver == target.receiver);
                    }
                    if (stillRegistered)
                    {
                        target.receiver.OnReceive(target.context, intent);
                    }
                }, 0, null);
            }
        }
    }

    public class ActivityNotFoundException : Java.Lang.Throwable
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities) => Authorities = authorities;

        public string[] Authorities { get; }

        public string Name { get; set; }

        public bool GrantUriPermissions { get; set; }

        public bool Exported { get; set; }
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ContentValues()
        {
        }

        public void Put(string key, string value) => _values[key] = value;

        public void Put(string key, bool value) => _values[key] = value;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public string GetAsString(string key) => _values.TryGetValue(key, out var v) ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : null;

        internal object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
    }

    public static class ContentUris
    {
        public static Net.Uri WithAppendedId(Net.Uri contentUri, long id)
        {
            var s = contentUri.ToString();
            return Net.Uri.Parse((s.EndsWith("/") ? s : s + "/") + id.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    /// <summary>One preference file: data/shared_prefs/NAME.json, read once and written on commit.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> _files = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly JsonObject _values;

        private SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
        }

        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(StubHost.SharedPrefsDir, name + ".json");
            lock (_files)
            {
                if (!_files.TryGetValue(path, out var prefs))
                {
                    _files[path] = prefs = new SharedPreferences(path);
                }
                return prefs;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (_values)
            {
                return _values.TryGetPropertyValue(key, out var v) && v != null ? v.GetValue<bool>() : defValue;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
            {
                return _values.TryGetPropertyValue(key, out var v) && v != null ? v.GetValue<string>() : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _prefs;
            private readonly List<Action<JsonObject>> _changes = new List<Action<JsonObject>>();

            public Editor(SharedPreferences prefs) => _prefs = prefs;

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                _changes.Add(o => o[key] = value);
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes.Add(o =>
                {
                    if (value == null)
                    {
                        o.Remove(key);
                    }
                    else
                    {
                        o[key] = value;
                    }
                });
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                _changes.Add(o => o.Remove(key));
                return this;
            }

            public bool Commit()
            {
                lock (_prefs._values)
                {
                    foreach (var change in _changes)
                    {
                        change(_prefs._values);
                    }
                    _changes.Clear();
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(_prefs._path));
                        var temp = _prefs._path + ".tmp";
                        File.WriteAllText(temp, _prefs._values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                        File.Move(temp, _prefs._path, true);
                        return true;
                    }
                    catch (IOException)
                    {
                        return false;
                    }
                }
            }
        }
    }

    public interface IDialogInterface
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnKeyListener
    {
        bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3,
    }

    /// <summary>The system services a context hands out, one of each.</summary>
    internal static class SystemServices
    {
        private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        public static Java.Lang.Object Get(string name)
        {
            lock (_services)
            {
                if (!_services.TryGetValue(name ?? string.Empty, out var service))
                {
                    service = name switch
                    {
                        Context.ConnectivityService => new Net.ConnectivityManager(),
                        Context.WifiService => new Net.Wifi.WifiManager(),
                        Context.NotificationService => new App.NotificationManager(),
                        Context.InputMethodService => new Views.InputMethods.InputMethodManager(),
                        _ => null,
                    };
                    if (service != null)
                    {
                        _services[name] = service;
                    }
                }
                return service;
            }
        }
    }
}
