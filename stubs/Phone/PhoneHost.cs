// The phone host (not a stand-in for any product code): it does what Android does to start the app (makes the
// application object, starts the launcher activity through the Android stand-in's activity manager, on its one
// main thread) and is the screen: it lists what the shown page, popups and dialogs hold, and passes on the
// user's taps, typing, Back and the phone's events (a shared picture, the camera, a tapped push notification,
// a link opened from the browser, another app installed). The program (Program.cs) and the tests drive the app through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Provider;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using AButton = Android.Widget.Button;
using AEditText = Android.Widget.EditText;
using ATextView = Android.Widget.TextView;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Application = Android.App.Application;
using FormsApplication = Xamarin.Forms.Application;
using Uri = Android.Net.Uri;

namespace Phone
{
    /// <summary>A command the phone could not carry out (nothing of that name on the screen, ...).</summary>
    public sealed class PhoneException : Exception
    {
        public PhoneException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The phone: Start(dataRoot) starts the app; Screen() is what it shows; Tap, Type, Back, Wait, Share,
    /// Camera, Push and Open are what the user and the phone do. One per process (the Android stand-in and
    /// Xamarin.Forms keep their state in statics).
    /// </summary>
    public sealed class PhoneHost
    {
        /// <summary>Settings (environment variables) the app reads the printer's address from.</summary>
        public static readonly string[] PrinterSettings = { "FENLEDEX_PRINTER_ADDRESS" };

        /// <summary>Settings the app reads the web services' addresses from, with the path each address has.</summary>
        public static readonly (string Name, string Path)[] ServerSettings =
        {
            ("FENLEDEX_FIRMWARE_URL", "/rmds/ic/firmware/selphy_urltable.xml"),
            ("FENLEDEX_FIRMWARE_STAGING_URL", "/rmds/ic/firmware/selphy_urltable.xml"),
            ("FENLEDEX_PRINTERLOG_URL", "/pesp"),
            ("FENLEDEX_PRINTERLOG_PESP_URL", "/pesp"),
            ("FENLEDEX_CLOUDLINK_AUTH_URL", "/auth/"),
            ("FENLEDEX_CLOUDLINK_API_URL", "/api"),
            ("FENLEDEX_PRIVACY_POLICY_URL", "/en/privacy/apps.html"),
            ("FENLEDEX_ACCOUNT_REGISTER_URL", "/#/login?view=register"),
            ("FENLEDEX_MANUAL_CP1500_URL", "/P001/"),
            ("FENLEDEX_STORE_URL", "/store/apps/details"),
        };

        private sealed class Node
        {
            public int Depth;
            public string Kind;
            public string Text;
            public string Id;
            public string Note;
            public Action Tap;
            public Action<string> Type;
            public VisualElement Element;

            public override string ToString()
            {
                var s = new StringBuilder(new string(' ', 2 + Depth * 2)).Append(Kind);
                if (Text != null)
                {
                    var text = Text.Length > 160 ? Text.Substring(0, 160) + "... (" + Text.Length + " chars)" : Text;
                    s.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                }
                if (!string.IsNullOrEmpty(Id))
                {
                    s.Append(" #").Append(Id);
                }
                if (Note != null)
                {
                    s.Append(" (").Append(Note).Append(')');
                }
                return s.ToString();
            }
        }

        private sealed class Layer
        {
            public string Header;
            public Element Root;
            public List<Node> Nodes = new List<Node>();
        }

        private readonly List<Exception> _errors = new List<Exception>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private Type _launcher;
        private int _errorMark;

        /// <summary>The folder the phone keeps everything in (see StubHost.DataRoot).</summary>
        public string DataRoot => StubHost.DataRoot;

        /// <summary>Exceptions that escaped the app (on a phone each would end it), oldest first.</summary>
        public IReadOnlyList<Exception> Errors
        {
            get { lock (_errors) { return _errors.ToList(); } }
        }

        /// <summary>Points the app's address settings at the printer and the web services here (before Start).
        /// Null keeps a setting already in the environment, else 127.0.0.1 / http://127.0.0.1:8080.</summary>
        public static void SetAddresses(string printer, string servers)
        {
            foreach (var name in PrinterSettings)
            {
                if (printer != null || string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(name)))
                {
                    System.Environment.SetEnvironmentVariable(name, printer ?? "127.0.0.1");
                }
            }
            foreach (var (name, path) in ServerSettings)
            {
                if (servers != null || string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(name)))
                {
                    System.Environment.SetEnvironmentVariable(name, (servers ?? "http://127.0.0.1:8080").TrimEnd('/') + path);
                }
            }
        }

        /// <summary>Starts the app as the launcher does: the application object (the [Application] class of
        /// the app's assembly) and its OnCreate, then the [Activity(MainLauncher = true)] activity. locale is
        /// the phone's language setting.</summary>
        public void Start(string dataRoot, string locale = "en-US", string appAssembly = "FENLEDEXAndroid")
        {
            // The phone's language and region (Locale.getDefault), for every thread of the app.
            var culture = System.Globalization.CultureInfo.GetCultureInfo(locale);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Globalization.CultureInfo.CurrentCulture = culture;
            System.Globalization.CultureInfo.CurrentUICulture = culture;
            StubHost.DataRoot = dataRoot;
            // The device log (logcat): what the app writes through Trace/Debug, in <data>/logcat.txt.
            System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(new StreamWriter(Path.Combine(DataRoot, "logcat.txt"), true) { AutoFlush = true }));
            StubHost.UnhandledException += (s, e) => AddError(e.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                AddError(e.Exception);
                e.SetObserved();
            };

            var types = Assembly.Load(new AssemblyName(appAssembly)).GetTypes().Where(t => !t.IsAbstract).ToList();
            var applicationType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null)
                ?? types.First(t => typeof(Application).IsAssignableFrom(t));
            _launcher = types.First(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            OnMain(() =>
            {
                var application = applicationType.GetConstructor(System.Type.EmptyTypes) != null
                    ? (Application)Activator.CreateInstance(applicationType)
                    : (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
            });
            StubHost.Launch(_launcher);
            Settle();
        }

        /// <summary>Carries out one command line (see Program.cs) and returns what the screen shows after it,
        /// led by any line the command itself reports.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(' ', 2);
            var arg = words.Length > 1 ? words[1].Trim() : string.Empty;
            _errorMark = Errors.Count;
            string note = null;
            switch (words[0])
            {
                case "tap": Tap(arg); break;
                case "type":
                    // The target may be quoted where it holds spaces: type "Printer ID" ABC123
                    var quoted = arg.StartsWith("\"") ? arg.IndexOf('"', 1) : -1;
                    var parts = quoted > 0 ? new[] { arg.Substring(1, quoted - 1), arg.Substring(quoted + 1).Trim() } : arg.Split(' ', 2);
                    Type(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
                    break;
                case "drag":
                    // drag <target> x,y x,y ...: the points are fractions of the element's width and height
                    var points = arg.Split(' ').Reverse().TakeWhile(w => w.Contains(',')).Reverse().ToList();
                    Drag(arg.Substring(0, arg.Length - string.Join(" ", points).Length).Trim().Trim('"'), points.Select(w => w.Split(','))
                        .Select(xy => new Point(double.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture))).ToArray());
                    break;
                case "back": Back(); break;
                case "wait":
                    if (!double.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                    {
                        throw new PhoneException("wait <seconds>");
                    }
                    Wait(seconds);
                    break;
                case "share": Share(arg); break;
                case "camera": note = "camera: " + (Camera(arg) ?? "no code found"); break;
                case "push": Push(arg); break;
                case "launch": Launch(); break;
                case "open": Open(arg); break;
                case "install": Install(arg); break;
                case "screen": break;
                default: throw new PhoneException("unknown command: " + words[0]);
            }
            return (note == null ? string.Empty : note + "\n") + Screen();
        }

        // ---- the user ----

        /// <summary>Taps the element of the top layer with that AutomationId, else the one showing that text.</summary>
        public void Tap(string target)
        {
            var tap = OnScreen(target, n => n.Tap, "can't be tapped");
            OnMain(() => AsTheApp(tap));
            Settle();
        }

        /// <summary>Types text into the entry, editor or search bar with that AutomationId (or placeholder); a
        /// number into a slider moves it there.</summary>
        public void Type(string target, string text)
        {
            var type = OnScreen(target, n => n.Type, "takes no text");
            OnMain(() => AsTheApp(() => type(text)));
            Settle();
        }

        /// <summary>A finger is put down on the element at the first point (fractions of its width and height), moved
        /// through the others and lifted there: the element's touch-tracking effect (an effect with OnTouchAction(Element,
        /// TouchActionEventArgs), which the app's platform code would call) gets Pressed, Moved and Released.</summary>
        public void Drag(string target, params Point[] points)
        {
            var drag = OnScreen<Action<Point[]>>(target, n =>
            {
                var effect = n.Element?.Effects.FirstOrDefault(e => e.GetType().GetMethod("OnTouchAction") != null);
                return effect == null || !Touchable(n.Element) ? null : (Action<Point[]>)(at =>
                {
                    var touch = effect.GetType().GetMethod("OnTouchAction");
                    var args = touch.GetParameters()[1].ParameterType;
                    var types = Enum.GetValues(args.GetConstructors()[0].GetParameters()[1].ParameterType).Cast<object>().ToDictionary(t => t.ToString());
                    // Pressed at the first point, Moved to each of the others, Released at the last.
                    for (var i = 0; i <= at.Length; i++)
                    {
                        var point = at[Math.Min(i, at.Length - 1)];
                        var type = types[i == 0 ? "Pressed" : i == at.Length ? "Released" : "Moved"];
                        var location = new Point(point.X * n.Element.Width, point.Y * n.Element.Height);
                        touch.Invoke(effect, new object[] { n.Element, Activator.CreateInstance(args, 1L, type, location, i < at.Length) });
                    }
                });
            }, "takes no drag");
            OnMain(() => AsTheApp(() => drag(points)));
            Settle();
        }

        /// <summary>The Back key: an app of the phone on top (browser ...) closes, else the app's dialog, popup
        /// or page gets it.</summary>
        public void Back()
        {
            var external = StubHost.ExternalActivities.LastOrDefault();
            if (external != null)
            {
                external.Finish();
            }
            else
            {
                StubHost.PressBack();
            }
            Settle();
        }

        /// <summary>Lets the app run on for a while.</summary>
        public void Wait(double seconds)
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Settle();
        }

        // ---- the phone ----

        /// <summary>Another app (the gallery) shares a picture: the picture is in the phone's shared storage
        /// (copied to Pictures/ when it is elsewhere) and the app gets ACTION_SEND with its media URI.</summary>
        public void Share(string file)
        {
            var path = Path.GetFullPath(file);
            if (!File.Exists(path))
            {
                throw new PhoneException(file + ": no such file");
            }
            if (!path.StartsWith(StubHost.ExternalStorageDir + Path.DirectorySeparatorChar))
            {
                var copy = Path.Combine(StubHost.ExternalStorageDir, "Pictures", Path.GetFileName(path));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(path, copy, true);
                path = copy;
            }
            Uri uri = null;
            var type = "application/octet-stream";
            using (var cursor = Application.Context.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, new[] { "_id", "mime_type" }, "_data=?", new[] { path }, null))
            {
                if (cursor != null && cursor.MoveToFirst())
                {
                    uri = ContentUris.WithAppendedId(MediaStore.Images.Media.ExternalContentUri, cursor.GetLong(0));
                    type = cursor.GetString(1) ?? type;
                }
            }
            var intent = new Intent(Intent.ActionSend).SetType(type);
            intent.PutExtra(Intent.ExtraStream, uri ?? Uri.Parse("file://" + path));
            StartFromPhone(intent);
        }

        /// <summary>Shows the camera the picture: the barcode scanner view of the top layer decodes it.
        /// Returns the code found, or null.</summary>
        public string Camera(string file)
        {
            if (!File.Exists(file))
            {
                throw new PhoneException(file + ": no such file");
            }
            string text = null;
            OnMain(() =>
            {
                var top = Layers().LastOrDefault()?.Root ?? throw new PhoneException("no page shown");
                var scanner = Descendants(top).OfType<ZXingScannerView>().FirstOrDefault() ?? throw new PhoneException("no camera view on the screen");
                AsTheApp(() => text = scanner.ScanFile(Path.GetFullPath(file))?.Text);
            });
            Settle();
            return text;
        }

        /// <summary>The app's icon on the launcher is tapped (the app comes back, or starts again once closed).</summary>
        public void Launch()
        {
            StubHost.Launch(_launcher);
            Settle();
        }

        /// <summary>A push message with data OpenExternalBrowserURL arrives through Firebase (the app's messaging
        /// service, or Firebase itself when the app is in the background, posts its notification) and the
        /// notification is tapped.</summary>
        public void Push(string address)
        {
            var before = StubHost.Notifications.Values.ToList();
            var message = new Android.OS.Bundle();
            message.PutString("gcm.notification.android_channel_id", "General_Push_Importance_High");
            message.PutString("gcm.notification.title", "News");
            message.PutString("gcm.notification.body", address);
            message.PutString("OpenExternalBrowserURL", address);
            AsTheApp(() => Firebase.Messaging.FirebaseMessaging.Deliver(message));
            var notification = StubHost.Notifications.Values.FirstOrDefault(n => !before.Contains(n)) ?? throw new PhoneException("no notification was posted");
            notification.ContentIntent.Send();
            Settle();
        }

        /// <summary>The browser opens a link of the app (the cloud sign-in callback): the phone's apps on top
        /// close and the app gets ACTION_VIEW with the link.</summary>
        public void Open(string url)
        {
            foreach (var external in StubHost.ExternalActivities.Reverse())
            {
                external.Finish();
            }
            StartFromPhone(new Intent(Intent.ActionView, Uri.Parse(url)).AddCategory(Intent.CategoryBrowsable));
        }

        /// <summary>Apps the phone can have installed (install): what each declares in its manifest, the activity that
        /// takes the actions (with data of the schemes).</summary>
        public static readonly IReadOnlyDictionary<string, (string Activity, string[] Actions, string[] Schemes)> Installable =
            new Dictionary<string, (string, string[], string[])>
            {
                // the companion printing app the "CP" printer type prints through (it takes the pictures shared to it)
                ["jp.co.selnevel.bsd.ad.pixmaprint"] = ("jp.co.selnevel.bsd.ad.pixmaprint.EulaActivity", new[] { Intent.ActionSendMultiple }, new[] { "canonij1photos" }),
            };

        /// <summary>Another app is installed on the phone (for this run): the app's package queries find it and its
        /// intents reach it (it shows as an app on top).</summary>
        public void Install(string package)
        {
            if (!Installable.TryGetValue(package, out var app))
            {
                throw new PhoneException("no app " + package + " to install (known: " + string.Join(", ", Installable.Keys) + ")");
            }
            OnMain(() =>
            {
                if (!StubHost.InstalledApps.Any(a => a.Package == package))
                {
                    StubHost.InstalledApps.Add(new InstalledApp(package, app.Activity, app.Actions, app.Schemes));
                }
            });
            Settle();
        }

        private void StartFromPhone(Intent intent)
        {
            intent.AddFlags(ActivityFlags.NewTask);
            try
            {
                Application.Context.StartActivity(intent);
            }
            catch (ActivityNotFoundException e)
            {
                throw new PhoneException(e.Message);
            }
            Settle();
        }

        // ---- the screen ----

        /// <summary>Waits until the app is quiet: the main thread idle and the screen unchanged for a moment
        /// (animations, work on other threads), at most maxSeconds.</summary>
        public void Settle(double maxSeconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(maxSeconds);
            string last = null;
            while (DateTime.UtcNow < end)
            {
                StubHost.WaitForIdle(TimeSpan.FromSeconds(Math.Max(0.1, (end - DateTime.UtcNow).TotalSeconds)));
                var now = Screen();
                if (now == last)
                {
                    return;
                }
                last = now;
                Thread.Sleep(250);
            }
        }

        /// <summary>What the phone shows: the top activity, the shown page (with its navigation stack), popups
        /// and dialogs above it (the last one is on top and takes the taps), the addresses the app opened in
        /// the browser, other apps it opened, and exceptions since the last command.</summary>
        public string Screen()
        {
            var s = new StringBuilder();
            OnMain(() =>
            {
                s.Append("== ").Append(StubHost.TopActivity?.ToString() ?? "no activity (the app is closed)").Append('\n');
                foreach (var layer in Layers())
                {
                    s.Append(layer.Header).Append('\n');
                    foreach (var node in layer.Nodes)
                    {
                        s.Append(node).Append('\n');
                    }
                }
            });
            var opened = Xamarin.Essentials.Browser.OpenedUris;
            if (opened.Count > 0)
            {
                s.Append("browser opened: ").Append(string.Join(" ", opened)).Append('\n');
            }
            foreach (var notification in StubHost.Notifications)
            {
                s.Append("notification ").Append(notification.Key).Append(": ").Append(notification.Value.Title).Append(" / ").Append(notification.Value.Text).Append('\n');
            }
            foreach (var error in Errors.Skip(_errorMark))
            {
                var frames = (error.StackTrace ?? string.Empty).Split('\n');
                var frame = frames.FirstOrDefault(l => l.Contains(" in ") && !l.Contains("/stubs/")) ?? frames.FirstOrDefault(l => l.Contains(" in ")) ?? frames[0];
                s.Append("error: ").Append(error.GetType().FullName).Append(": ").Append(error.Message).Append(" | ").Append(frame?.Trim()).Append('\n');
            }
            return s.ToString();
        }

        /// <summary>The action of the top layer's element named by target (AutomationId, else its text or
        /// placeholder), taken from it by pick.</summary>
        private T OnScreen<T>(string target, Func<Node, T> pick, string missing) where T : Delegate
        {
            T action = null;
            OnMain(() =>
            {
                var top = Layers().LastOrDefault() ?? throw new PhoneException("nothing on the screen");
                var nodes = top.Nodes;
                var tests = new Func<Node, bool>[]
                {
                    n => n.Id == target,
                    n => n.Text == target,
                    n => n.Note == "placeholder " + target,
                    n => string.Equals(n.Text?.Trim(), target, StringComparison.OrdinalIgnoreCase),
                    n => n.Kind == target,
                };
                var node = tests.Select(t => nodes.FirstOrDefault(n => t(n) && pick(n) != null) ?? nodes.FirstOrDefault(t)).FirstOrDefault(n => n != null);
                if (node == null)
                {
                    throw new PhoneException(target + ": not on the top layer (" + top.Header + ")");
                }
                if (typeof(T) == typeof(Action))
                {
                    node = HitTest(nodes, node) ?? node;
                }
                action = pick(node) ?? throw new PhoneException(target + ": " + missing);
            });
            return action;
        }

        /// <summary>What a finger put on the middle of the node's element touches: the topmost element there
        /// that takes a tap (the last one listed: later children are drawn above earlier ones and their
        /// parents), leaving out elements that let touches through (InputTransparent). Null when the element
        /// has no place on the screen.</summary>
        private static Node HitTest(List<Node> nodes, Node node)
        {
            var at = ScreenBounds(node.Element);
            if (at == null)
            {
                return null;
            }
            var point = at.Value.Center;
            return nodes.LastOrDefault(n => n.Tap != null && ScreenBounds(n.Element)?.Contains(point) == true && Touchable(n.Element));
        }

        private static Rectangle? ScreenBounds(VisualElement element)
        {
            if (element == null || element.Width <= 0 || element.Height <= 0)
            {
                return null;
            }
            var x = element.X;
            var y = element.Y;
            for (var parent = element.Parent; !(parent is Page); parent = parent.Parent)
            {
                if (!(parent is VisualElement visual))
                {
                    return null;
                }
                x += visual.X - ((visual as ScrollView)?.ScrollX ?? 0);
                y += visual.Y - ((visual as ScrollView)?.ScrollY ?? 0);
            }
            return new Rectangle(x, y, element.Width, element.Height);
        }

        private static bool Touchable(VisualElement element)
        {
            for (Element e = element; e != null && !(e is Page); e = e.Parent)
            {
                // A layout around the element lets touches through to its children only where it cascades.
                if (e is VisualElement visual && visual.InputTransparent && (e == element || !(e is Layout layout) || layout.CascadeInputTransparent))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Runs an action on the phone's main thread and waits for it; a main thread that does not
        /// get to it in time is stuck in the app (a PhoneException says so).</summary>
        private static void OnMain(Action action)
        {
            if (StubHost.IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            var done = new ManualResetEventSlim();
            StubHost.Post(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new PhoneException("the main thread has not answered for 30 s: the app is stuck on it");
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Runs the app's handling of a user action; an exception it lets out is the app's (on a
        /// phone it would end the app), not the host's.</summary>
        private void AsTheApp(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }

        private void AddError(Exception e)
        {
            if (e == null)
            {
                return;
            }
            lock (_errors)
            {
                _errors.Add(e);
            }
            Console.Error.WriteLine("[phone] exception in the app: " + e);
        }

        private List<Layer> Layers()
        {
            var layers = new List<Layer>();
            var application = FormsApplication.Current;
            if (application?.MainPage != null && StubHost.TopActivity is Xamarin.Forms.Platform.Android.FormsAppCompatActivity)
            {
                var page = application.MainPage.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
                var chain = new List<Page>();
                while (page != null && !chain.Contains(page))
                {
                    chain.Add(page);
                    page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
                }
                var shown = chain.Last();
                var stack = chain.OfType<NavigationPage>().LastOrDefault()?.Navigation.NavigationStack.Select(p => p.GetType().Name);
                layers.Add(PageLayer(shown, (application.MainPage.Navigation.ModalStack.Count > 0 ? "modal page " : "page ")
                    + Describe(shown) + (stack == null ? string.Empty : "  [stack: " + string.Join(" > ", stack) + "]")
                    + (application.MainPage.Navigation.ModalStack.Count > 0 ? "  [over " + Describe(application.MainPage) + "]" : string.Empty)));
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                layers.Add(PageLayer(popup, "popup " + Describe(popup)));
            }
            foreach (var dialog in StubHost.Dialogs)
            {
                layers.Add(DialogLayer(dialog));
            }
            foreach (var external in StubHost.ExternalActivities)
            {
                layers.Add(new Layer { Header = "other app on top: " + external + "  (back closes it)" });
            }
            return layers;
        }

        private static string Describe(Page page) => page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : " \"" + page.Title + "\"");

        private Layer PageLayer(Page page, string header)
        {
            var layer = new Layer { Header = header, Root = page };
            if (!(page is Rg.Plugins.Popup.Pages.PopupPage) && StubHost.TopActivity is Activity activity)
            {
                AndroidViews(activity.Window.DecorView, 0, layer.Nodes);
            }
            foreach (var item in page.ToolbarItems)
            {
                layer.Nodes.Add(new Node { Kind = "ToolbarItem", Text = item.Text, Id = AutomationId(item), Tap = item.IsEnabled ? ((IMenuItemController)item).Activate : (Action)null });
            }
            foreach (var child in ((IElementController)page).LogicalChildren.ToList())
            {
                Walk(child, 0, null, layer.Nodes);
            }
            return layer;
        }

        /// <summary>Lists an element and what it holds. tap is what a tap on it does when it has no tap of
        /// its own (a tap gesture of an element around it, or the list item it is in).</summary>
        private void Walk(Element element, int depth, Action tap, List<Node> nodes)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var enabled = !(element is VisualElement v) || v.IsEnabled;
            var gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (gesture != null)
            {
                var view = (View)element;
                // A tap fires every tap gesture of the view, as Android does.
                tap = enabled ? () => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(g => g.SendTapped(view)) : (Action)null;
            }
            var node = new Node { Depth = depth, Kind = element.GetType().Name, Id = AutomationId(element), Tap = tap, Note = enabled ? null : "disabled", Element = element as VisualElement };
            switch (element)
            {
                case Button button:
                    node.Text = button.Text;
                    node.Tap = enabled ? () => Click(button) : (Action)null;
                    break;
                case ImageButton imageButton:
                    node.Text = SourceName(imageButton.Source);
                    node.Tap = enabled ? () => Click(imageButton) : (Action)null;
                    break;
                case Label label:
                    node.Text = label.FormattedText?.ToString() ?? label.Text;
                    break;
                case Entry entry:
                    node.Text = entry.Text ?? string.Empty;
                    node.Note = "placeholder " + entry.Placeholder;
                    node.Type = enabled ? t => entry.Text = t : (Action<string>)null;
                    break;
                case Editor editor:
                    node.Text = editor.Text ?? string.Empty;
                    node.Note = "placeholder " + editor.Placeholder;
                    node.Type = enabled ? t => editor.Text = t : (Action<string>)null;
                    break;
                case SearchBar search:
                    node.Text = search.Text ?? string.Empty;
                    node.Note = "placeholder " + search.Placeholder;
                    node.Type = enabled ? t =>
                    {
                        search.Text = t;
                        search.OnSearchButtonPressed();
                    } : (Action<string>)null;
                    break;
                case Switch toggle:
                    node.Text = toggle.IsToggled ? "on" : "off";
                    node.Tap = enabled ? () => toggle.IsToggled = !toggle.IsToggled : (Action)null;
                    break;
                case CheckBox check:
                    node.Text = check.IsChecked ? "checked" : "unchecked";
                    node.Tap = enabled ? () => check.IsChecked = !check.IsChecked : (Action)null;
                    break;
                case Slider slider:
                    // Typing a number moves the thumb there (a drag: started, the value, completed).
                    node.Text = slider.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    node.Type = enabled ? t =>
                    {
                        ((ISliderController)slider).SendDragStarted();
                        slider.Value = double.Parse(t, System.Globalization.CultureInfo.InvariantCulture);
                        ((ISliderController)slider).SendDragCompleted();
                    } : (Action<string>)null;
                    break;
                case Picker picker:
                    node.Text = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null;
                    node.Note = "choices: " + string.Join(" | ", picker.Items);
                    node.Type = enabled ? t => picker.SelectedIndex = picker.Items.IndexOf(t) : (Action<string>)null;
                    break;
                case Image image:
                    node.Text = SourceName(image.Source);
                    break;
                case ZXingScannerView scanner:
                    node.Text = scanner.IsScanning ? "camera on (camera <picture file>)" : "camera off";
                    break;
                case WebView web:
                    node.Text = web.Source is UrlWebViewSource url ? url.Url
                        : web.Source is HtmlWebViewSource html ? "html: " + System.Text.RegularExpressions.Regex.Replace(html.Html ?? string.Empty, "<[^>]*>|\\s+", " ").Trim() : null;
                    break;
                default:
                    if (gesture == null && string.IsNullOrEmpty(node.Id))
                    {
                        node = null;
                    }
                    break;
            }
            if (node != null && element is Label && string.IsNullOrEmpty(node.Text) && gesture == null && string.IsNullOrEmpty(node.Id))
            {
                node = null;
            }
            if (node != null && element is Image && gesture == null && string.IsNullOrEmpty(node.Id))
            {
                node = null;
            }
            if (node != null)
            {
                nodes.Add(node);
                depth++;
            }
            switch (element)
            {
                case ListView list:
                    ListItems(list, depth, nodes);
                    return;
                case ItemsView items:
                    CollectionItems(items, depth, nodes);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, depth, tap, nodes);
            }
        }

        private BindableProperty _automationIdProperty;
        private bool _automationIdLooked;

        /// <summary>The element's AutomationId, else the app's own automation id: an attached property Id of a
        /// class Automation that the app's automation effect puts on the native view as its id.</summary>
        private string AutomationId(Element element)
        {
            if (!_automationIdLooked && FormsApplication.Current != null)
            {
                _automationIdLooked = true;
                var owner = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.GetName().Name.StartsWith("Xamarin."))
                    .SelectMany(a =>
                    {
                        try { return a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                    })
                    .FirstOrDefault(t => t.Name == "Automation" && t.GetField("IdProperty")?.FieldType == typeof(BindableProperty));
                _automationIdProperty = owner?.GetField("IdProperty").GetValue(null) as BindableProperty;
            }
            var id = element.AutomationId;
            return string.IsNullOrEmpty(id) && _automationIdProperty != null ? element.GetValue(_automationIdProperty) as string : id;
        }

        private static void Click(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        private static string SourceName(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source?.GetType().Name;

        private const int MaxItems = 40;

        private void ListItems(ListView list, int depth, List<Node> nodes)
        {
            ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // A list whose platform renderer reports item taps itself (InvokeItemSelectedEvent) gets them there.
            var selected = list.GetType().GetMethod("InvokeItemSelectedEvent", new[] { typeof(object), typeof(object), typeof(int) });
            var count = 0;
            for (var g = 0; g < (list.IsGroupingEnabled ? items.Count : 1); g++)
            {
                var group = list.IsGroupingEnabled ? items.GetGroup(g) : items;
                if (list.IsGroupingEnabled)
                {
                    nodes.Add(new Node { Depth = depth, Kind = "Group", Text = (group.HeaderContent as TextCell)?.Text });
                    if (group.HeaderContent is ViewCell header && header.View != null)
                    {
                        Walk(header.View, depth + 1, null, nodes);
                    }
                }
                for (var i = 0; i < group.Count; i++, count++)
                {
                    if (count == MaxItems)
                    {
                        nodes.Add(new Node { Depth = depth, Kind = "...", Text = "more items" });
                        return;
                    }
                    var cell = group[i];
                    var (gi, ii) = (g, i);
                    Action tap = !list.IsEnabled ? null
                        : selected != null ? () => selected.Invoke(list, new[] { list, cell.BindingContext, ii })
                        : list.IsGroupingEnabled ? () => list.NotifyRowTapped(gi, ii, cell) : (Action)(() => list.NotifyRowTapped(ii, cell));
                    CellItem(cell, i, depth, tap, nodes);
                }
            }
        }

        private void CellItem(Cell cell, int index, int depth, Action tap, List<Node> nodes)
        {
            var node = new Node { Depth = depth, Kind = "Item " + index, Id = AutomationId(cell), Tap = cell.IsEnabled ? tap : null };
            nodes.Add(node);
            switch (cell)
            {
                case TextCell text:
                    node.Text = text.Text + (string.IsNullOrEmpty(text.Detail) ? string.Empty : " / " + text.Detail);
                    break;
                case SwitchCell toggle:
                    node.Text = toggle.Text;
                    node.Note = toggle.On ? "on" : "off";
                    node.Tap = cell.IsEnabled ? () => toggle.On = !toggle.On : (Action)null;
                    break;
                case EntryCell entry:
                    node.Text = entry.Label + ": " + entry.Text;
                    node.Type = t => entry.Text = t;
                    break;
                case ViewCell view when view.View != null:
                    Walk(view.View, depth + 1, node.Tap, nodes);
                    break;
            }
        }

        private void CollectionItems(ItemsView items, int depth, List<Node> nodes)
        {
            var views = _itemViews.GetOrCreateValue(items);
            var list = (items.ItemsSource ?? new object[0]).Cast<object>().ToList();
            if (items is GroupableItemsView groupable && groupable.IsGrouped)
            {
                list = list.SelectMany(g => new[] { g }.Concat(((g as IEnumerable) ?? new object[0]).Cast<object>())).ToList();
            }
            for (var i = 0; i < list.Count && i < MaxItems; i++)
            {
                var item = list[i];
                Action tap = null;
                if (items is SelectableItemsView selectable && selectable.IsEnabled)
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                    {
                        tap = () => selectable.SelectedItem = item;
                    }
                    else if (selectable.SelectionMode == SelectionMode.Multiple)
                    {
                        tap = () => selectable.SelectedItems = selectable.SelectedItems.Contains(item) ? selectable.SelectedItems.Where(o => o != item).ToList() : selectable.SelectedItems.Append(item).ToList();
                    }
                }
                var node = new Node { Depth = depth, Kind = "Item " + i, Tap = tap };
                nodes.Add(node);
                if (!views.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    var content = template?.CreateContent();
                    view = content as View ?? (content as ViewCell)?.View;
                    if (view != null)
                    {
                        view.BindingContext = item;
                        view.Parent = items;
                    }
                    views[item] = view;
                }
                if (view == null)
                {
                    node.Text = item?.ToString();
                    continue;
                }
                Walk(view, depth + 1, tap, nodes);
            }
            if (list.Count > MaxItems)
            {
                nodes.Add(new Node { Depth = depth, Kind = "...", Text = (list.Count - MaxItems) + " more items" });
            }
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var d in Descendants(child))
                {
                    yield return d;
                }
            }
        }

        // ---- dialogs ----

        private Layer DialogLayer(AlertDialog dialog)
        {
            var layer = new Layer { Header = "dialog" + (dialog.Title == null ? string.Empty : " \"" + dialog.Title + "\"") };
            if (!string.IsNullOrEmpty(dialog.Message))
            {
                layer.Nodes.Add(new Node { Kind = "Message", Text = dialog.Message });
            }
            for (var i = 0; i < (dialog.Items?.Count ?? 0); i++)
            {
                var which = i;
                layer.Nodes.Add(new Node { Kind = "Item " + i, Text = dialog.Items[i], Tap = () => dialog.ClickItem(which) });
            }
            if (dialog.View != null)
            {
                AndroidViews(dialog.View, 0, layer.Nodes);
            }
            foreach (var which in new[] { DialogButtonType.Negative, DialogButtonType.Neutral, DialogButtonType.Positive })
            {
                var button = dialog.GetButton((int)which);
                if (button != null)
                {
                    layer.Nodes.Add(new Node { Kind = "Button", Text = button.Text, Tap = () => button.PerformClick() });
                }
            }
            return layer;
        }

        /// <summary>Android views on the screen (the activity's own views such as its toolbar, a dialog's
        /// view, but not the views of Forms elements): texts, buttons, text fields and the views that take a click, named by their resource id.</summary>
        private void AndroidViews(AView view, int depth, List<Node> nodes)
        {
            // A Forms element's own views (its renderer) are listed from the element.
            if (view == null || view.Visibility != Android.Views.ViewStates.Visible || view is Xamarin.Forms.Platform.Android.IVisualElementRenderer)
            {
                return;
            }
            var node = new Node { Depth = depth, Kind = view.GetType().Name, Id = IdName(view.Id), Tap = view.Clickable && view.Enabled ? () => view.PerformClick() : (Action)null };
            switch (view)
            {
                case AEditText edit:
                    node.Text = edit.Text ?? string.Empty;
                    node.Type = t => edit.Text = t;
                    break;
                case ATextView text:
                    node.Text = text.Text;
                    break;
            }
            if (node.Tap != null || node.Type != null || !string.IsNullOrEmpty(node.Text))
            {
                nodes.Add(node);
            }
            if (view is AViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    AndroidViews(group.GetChildAt(i), depth, nodes);
                }
            }
        }

        private Dictionary<int, string> _idNames;

        /// <summary>The name of a view id from the app's Resource.Id constants.</summary>
        private string IdName(int id)
        {
            if (_idNames == null)
            {
                _idNames = new Dictionary<int, string>();
                var ids = _launcher?.Assembly.GetTypes().FirstOrDefault(t => t.Name == "Id" && t.DeclaringType?.Name == "Resource");
                foreach (var field in ids?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)) ?? new FieldInfo[0])
                {
                    _idNames.TryAdd((int)field.GetRawConstantValue(), field.Name);
                }
            }
            return _idNames.TryGetValue(id, out var name) ? name : null;
        }
    }
}
