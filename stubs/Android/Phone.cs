// The phone's side of the Android stand-in: the UI thread, the app's resources and manifest, the
// activity stack, what the screen shows outside the app's views (dialogs, toasts, started outside
// intents, notifications) and what reaches the phone from outside (its Wi-Fi, the camera's code, a
// push token or message, a tap on a notification). The example and the tests drive the app through
// this class.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace StandIn
{
    public static class Phone
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread uiThread;
        private static long executed;

        public static Assembly App { get; private set; }
        public static string DataFolder { get; private set; }
        public static SynchronizationContext UiContext { get; private set; }
        public static Application Application { get; private set; }

        /// <summary>The activity stack, bottom first.</summary>
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<Intent> OutsideIntents = new List<Intent>();
        public static readonly List<Notification> Notifications = new List<Notification>();
        /// <summary>Exceptions that reached the UI thread's loop; on a phone each would crash the app.</summary>
        public static readonly List<Exception> Crashes = new List<Exception>();
        /// <summary>The Wi-Fi network the phone is on, unquoted; null when on none.</summary>
        public static string WifiSsid { get; set; }
        /// <summary>The code the camera sees when the app scans; null when it sees none.</summary>
        public static string ScannedCode { get; set; }
        /// <summary>The push token Firebase gives the app.</summary>
        public static string PushToken { get; set; }
        /// <summary>Whether the user lets the app notify.</summary>
        public static bool NotificationsEnabled { get; set; } = true;

        public static Activity Top => Activities.LastOrDefault(a => !a.IsFinishing) ?? Activities.LastOrDefault();
        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        /// <summary>
        /// Starts the UI thread, creates the app's [Application] class and starts its
        /// MainLauncher activity. Preferences are kept under dataFolder.
        /// </summary>
        public static void Start(Assembly app, string dataFolder)
        {
            App = app;
            DataFolder = dataFolder;
            NetworkWatch.Start();
            Directory.CreateDirectory(dataFolder);
            AppResources.Load(app);
            UiContext = new UiSynchronizationContext();
            uiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            uiThread.Start();
            Run(() =>
            {
                var applicationType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
                var ctor = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
                Application = ctor != null
                    ? (Application)ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer })
                    : (Application)Activator.CreateInstance(applicationType);
                Application.OnCreate();
                var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                Application.StartActivity(new Intent(Application, launcher));
            });
            WaitIdle();
        }

        /// <summary>The app's icon tapped again: every activity closes and the launcher activity starts.</summary>
        public static void Launch()
        {
            Run(() =>
            {
                var launcher = App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                var intent = new Intent(Application, launcher);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                Application.StartActivity(intent);
            });
            WaitIdle();
        }

        /// <summary>
        /// Firebase gives the app a new push token: the app's instance id service (found by its
        /// intent filter) hears of it in OnTokenRefresh, on the caller's thread as on Firebase's.
        /// </summary>
        public static void RefreshPushToken(string token)
        {
            PushToken = token;
            ((Firebase.Iid.FirebaseInstanceIdService)Service("com.google.firebase.INSTANCE_ID_EVENT")).OnTokenRefresh();
        }

        /// <summary>
        /// A push message arrives with these data keys: the app's messaging service (found by its
        /// intent filter) gets it in OnMessageReceived, on the caller's thread as on Firebase's.
        /// There is no sender here, so From is null.
        /// </summary>
        public static void ReceivePush(IDictionary<string, string> data)
        {
            ((Firebase.Messaging.FirebaseMessagingService)Service("com.google.firebase.MESSAGING_EVENT")).OnMessageReceived(new Firebase.Messaging.RemoteMessage(null, data));
        }

        /// <summary>The user taps the posted notification: it goes if it cancels itself, and its content intent starts.</summary>
        public static void TapNotification(int index)
        {
            Run(() =>
            {
                var notification = Notifications[index];
                if (notification.AutoCancel)
                {
                    Notifications.Remove(notification);
                }
                notification.ContentIntent?.Send();
            });
            WaitIdle();
        }

        /// <summary>A new instance of the app's [Service] whose intent filter names the action.</summary>
        private static Service Service(string action)
        {
            var type = App.GetTypes().Single(t => t.GetCustomAttribute<ServiceAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
            return (Service)Activator.CreateInstance(type);
        }

        public static void Post(Action action)
        {
            queue.Add(action);
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public static T Run<T>(Func<T> function)
        {
            if (IsUiThread)
            {
                return function();
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        /// <summary>Waits until the UI thread has run everything queued so far.</summary>
        public static void WaitIdle()
        {
            for (int i = 0; i < 3; i++)
            {
                Run(() => { });
            }
        }

        /// <summary>
        /// Waits until the UI thread has had nothing to do for a while, no progress dialog shows
        /// and the app has no network call going, as a user waits for the screen to settle (at
        /// most maxMilliseconds).
        /// </summary>
        public static void WaitQuiet(int quietMilliseconds = 400, int maxMilliseconds = 15000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(maxMilliseconds);
            var seen = executed;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < until)
            {
                Thread.Sleep(50);
                var busy = Run(() => Dialogs.OfType<ProgressDialog>().Any()) || NetworkWatch.Pending > 0;
                // The look at the dialogs is itself one piece of UI work.
                if (executed != seen + 1 || busy)
                {
                    quietSince = DateTime.UtcNow;
                }
                else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMilliseconds)
                {
                    return;
                }
                seen = executed;
            }
        }

        /// <summary>What the activity's window shows: the view tree SetContentView put there.</summary>
        public static Android.Views.View Content(Activity activity) => activity.Content;

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 30000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.UtcNow < until)
            {
                if (Run(condition))
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return Run(condition);
        }

        /// <summary>The Resource.Id name of a view id, or null.</summary>
        public static string IdName(int id)
        {
            return AppResources.Name("Id", id) ?? AppResources.AnyName(id);
        }

        /// <summary>The id of a Resource.Id name, or of another resource's name that the app gave a view as id.</summary>
        public static int Id(string name)
        {
            var id = AppResources.Id("Id", name);
            return id != 0 ? id : AppResources.AnyId(name);
        }

        /// <summary>The back key: the top dialog is cancelled if it may be, else the top activity's OnBackPressed.</summary>
        public static void Back()
        {
            Run(() =>
            {
                var dialog = Dialogs.LastOrDefault();
                if (dialog != null)
                {
                    if (dialog.Cancelable)
                    {
                        dialog.Dismiss();
                    }
                    return;
                }
                Top?.OnBackPressed();
            });
            WaitIdle();
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(UiContext);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    Interlocked.Increment(ref executed);
                }
                catch (Exception e)
                {
                    Crashes.Add(e);
                    Console.Error.WriteLine("Uncaught exception on the UI thread: " + e);
                }
            }
        }

        /// <summary>
        /// Counts the app's network calls under way (HTTP requests, connects, TLS handshakes) from
        /// the runtime's own network events.
        /// </summary>
        private sealed class NetworkWatch : EventListener
        {
            private static NetworkWatch instance;
            private static int pending;

            public static int Pending => Volatile.Read(ref pending);

            public static void Start() => instance = instance ?? new NetworkWatch();

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http" || source.Name == "System.Net.Sockets" || source.Name == "System.Net.Security")
                {
                    EnableEvents(source, EventLevel.Informational);
                }
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                switch (e.EventName)
                {
                    case "RequestStart":
                    case "ConnectStart":
                    case "HandshakeStart":
                        Interlocked.Increment(ref pending);
                        break;
                    case "RequestStop":
                    case "ConnectStop":
                    case "HandshakeStop":
                    case "HandshakeFailed":
                        Interlocked.Decrement(ref pending);
                        break;
                }
            }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Phone.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>
    /// The app's resources: ids from its generated Resource class, values from
    /// Resources/values/*.xml, layouts from Resources/layout/*.xml and the manifest, all embedded
    /// in the app assembly.
    /// </summary>
    public static class AppResources
    {
        private static readonly Dictionary<(string Kind, int Id), string> names = new Dictionary<(string, int), string>();
        private static readonly Dictionary<(string Kind, string Name), int> ids = new Dictionary<(string, string), int>();
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> colors = new Dictionary<string, string>();
        private static Assembly app;

        public static string PackageName { get; private set; } = "";
        public static string VersionName { get; private set; } = "";
        public static int VersionCode { get; private set; }

        public static void Load(Assembly assembly)
        {
            app = assembly;
            var resource = assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("String") != null);
            foreach (var kind in resource.GetNestedTypes())
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    names[(kind.Name, id)] = field.Name;
                    ids[(kind.Name, field.Name)] = id;
                }
            }
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.Replace('\\', '/').Contains("values/")))
            {
                var xml = XDocument.Load(assembly.GetManifestResourceStream(name));
                foreach (var element in xml.Root.Elements("string"))
                {
                    strings[(string)element.Attribute("name")] = Unescape(element.Value);
                }
                foreach (var element in xml.Root.Elements("color"))
                {
                    colors[(string)element.Attribute("name")] = element.Value.Trim();
                }
            }
            var manifest = Xml("AndroidManifest.xml");
            if (manifest != null)
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                PackageName = (string)manifest.Root.Attribute("package") ?? "";
                VersionName = (string)manifest.Root.Attribute(android + "versionName") ?? "";
                VersionCode = int.TryParse((string)manifest.Root.Attribute(android + "versionCode"), out var code) ? code : 0;
            }
        }

        public static string Name(string kind, int id)
        {
            return names.TryGetValue((kind, id), out var name) ? name : null;
        }

        public static int Id(string kind, string name)
        {
            return ids.TryGetValue((kind, name), out var id) ? id : 0;
        }

        public static string AnyName(int id) => names.Where(n => n.Key.Id == id).Select(n => n.Value).FirstOrDefault();

        public static int AnyId(string name) => ids.Where(i => i.Key.Name == name).Select(i => i.Value).FirstOrDefault();

        public static string String(int id)
        {
            var name = Name("String", id);
            if (name == null || !strings.TryGetValue(name, out var value))
            {
                throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        public static Android.Graphics.Color Color(int id)
        {
            var name = Name("Color", id);
            if (name == null || !colors.TryGetValue(name, out var value))
            {
                throw new Android.Content.Res.Resources.NotFoundException("Color resource ID #0x" + id.ToString("x"));
            }
            return Android.Graphics.Color.ParseColor(value);
        }

        /// <summary>A "@string/x" or "@color/x" reference or a plain value.</summary>
        public static string Text(string value)
        {
            if (value != null && value.StartsWith("@string/"))
            {
                return String(Id("String", value.Substring(8)));
            }
            return value;
        }

        public static XDocument Layout(int id)
        {
            var name = Name("Layout", id) ?? throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + id.ToString("x"));
            return Xml("layout/" + name + ".xml") ?? throw new Android.Content.Res.Resources.NotFoundException("Layout resource ID #0x" + id.ToString("x") + " (" + name + ")");
        }

        public static XDocument Xml(string path)
        {
            var name = app.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/').EndsWith(path));
            return name == null ? null : XDocument.Load(app.GetManifestResourceStream(name));
        }

        private static string Unescape(string value)
        {
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }
    }
}
