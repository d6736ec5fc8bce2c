// Stand-in of Android.App: only the members the app calls. Activities live on the stand-in's
// stack (StandIn.Phone.Activities) and go through their lifecycle on the one UI thread; dialogs,
// toasts and notifications are recorded so the screen can show them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public string Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Application : Android.Content.Context
    {
        private readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public static Android.Content.Context Context => Phone.Application;

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Add(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToList())
            {
                call(callback);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Service : Android.Content.Context
    {
    }

    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        /// <summary>
        /// Does nothing in this stub, unlike Android, which shows or hides the up arrow in the
        /// action bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        /// <summary>
        /// Ignores the drawable here, unlike Android, which paints the action bar's background with
        /// it.
        /// </summary>
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) { }
    }

    public class Activity : Android.Content.Context
    {
        private readonly List<(int RequestCode, Result ResultCode, Intent Data)> pendingResults = new List<(int, Result, Intent)>();
        private Activity caller;
        private int requestCode = -1;
        private Result resultCode = Result.Canceled;
        private Intent resultData;
        private bool created, started;

        /// <summary>The window's content: what SetContentView put there.</summary>
        internal FrameLayout Content { get; private set; }

        public Activity()
        {
            Content = new FrameLayout(this);
        }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        internal bool IsResumed { get; private set; }
        public Application Application => Phone.Application;
        public ActionBar ActionBar { get; } = new ActionBar();
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public MenuInflater MenuInflater => new MenuInflater();
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public string Title { get; set; }
        /// <summary>The options menu the action bar shows, made once the activity first resumed.</summary>
        public Menu OptionsMenu { get; private set; }

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public virtual void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public View FindViewById(int id) => Content.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>
        /// Always gives true and changes nothing here, unlike Android, which turns on the window
        /// feature and reports whether it could.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        /// <summary>
        /// Ignores both animations here, unlike Android, which plays them on the next activity
        /// transition.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public void RunOnUiThread(Action action)
        {
            if (Phone.IsUiThread)
            {
                action();
            }
            else
            {
                Phone.Post(action);
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Start(intent, this, requestCode);
        }

        public void SetResult(Result resultCode, Intent data = null)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Phone.Post(Destroy);
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        /// <summary>Lets fragment hosts follow their activity's lifecycle.</summary>
        internal virtual void DispatchLifecycle(string stage) { }

        /// <summary>Starts an activity of the app on top of the stack, or records an outside one.</summary>
        internal static void Start(Intent intent, Activity from, int? requestCode)
        {
            // An intent with no component is only recorded here, unlike Android, which resolves
            // its action and data to a matching app and throws ActivityNotFoundException when none
            // is found.
            if (intent.Component == null)
            {
                Phone.OutsideIntents.Add(intent);
                return;
            }
            Phone.Post(() => Launch(intent, from, requestCode ?? -1));
        }

        /// <summary>
        /// As on a phone, the new activity is resumed before the ones it covers or clears are
        /// stopped, and the cleared ones are destroyed last.
        /// </summary>
        private static void Launch(Intent intent, Activity from, int requestCode)
        {
            var flags = intent.Flags;
            var cleared = new List<Activity>();
            // Of all the flags, only ClearTask with NewTask and ClearTop change the stack here;
            // SingleTop, ReorderToFront and the rest are ignored, unlike Android, where SingleTop
            // reuses the top instance through OnNewIntent instead of creating a new one.
            if (flags.HasFlag(ActivityFlags.ClearTask) && flags.HasFlag(ActivityFlags.NewTask))
            {
                cleared.AddRange(Phone.Activities);
            }
            else if (flags.HasFlag(ActivityFlags.ClearTop))
            {
                var existing = Phone.Activities.FindIndex(a => a.GetType() == intent.Component && !a.IsFinishing);
                if (existing >= 0)
                {
                    cleared.AddRange(Phone.Activities.Skip(existing));
                }
            }
            cleared.ForEach(a => a.IsFinishing = true);

            var below = Phone.Activities.LastOrDefault();
            var started = (Activity)Activator.CreateInstance(intent.Component);
            started.Intent = intent;
            started.caller = from;
            started.requestCode = requestCode;
            Phone.Activities.Add(started);
            if (below != null && below.IsResumed)
            {
                below.Pause();
            }
            started.created = true;
            started.OnCreate(null);
            Phone.Application?.Dispatch(c => c.OnActivityCreated(started, null));
            if (!started.IsFinishing)
            {
                started.Resume();
                started.OptionsMenu = new Menu();
                started.OnCreateOptionsMenu(started.OptionsMenu);
            }
            if (below != null && below.started)
            {
                below.Stop();
                if (below.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    below.Finish();
                }
            }
            foreach (var activity in Enumerable.Reverse(cleared))
            {
                activity.Destroy();
            }
        }

        private void Resume()
        {
            if (!started)
            {
                started = true;
                OnStart();
                DispatchLifecycle("start");
                Phone.Application?.Dispatch(c => c.OnActivityStarted(this));
            }
            foreach (var result in pendingResults.ToList())
            {
                pendingResults.Remove(result);
                OnActivityResult(result.RequestCode, result.ResultCode, result.Data);
            }
            IsResumed = true;
            OnResume();
            SurfaceView.Show(Content, true);
            DispatchLifecycle("resume");
            Phone.Application?.Dispatch(c => c.OnActivityResumed(this));
        }

        private void Pause()
        {
            IsResumed = false;
            DispatchLifecycle("pause");
            OnPause();
            Phone.Application?.Dispatch(c => c.OnActivityPaused(this));
        }

        private void Stop()
        {
            started = false;
            SurfaceView.Show(Content, false);
            DispatchLifecycle("stop");
            OnStop();
            Phone.Application?.Dispatch(c => c.OnActivityStopped(this));
        }

        /// <summary>
        /// As on a phone: the finishing activity pauses, its result goes to its caller, the one
        /// below starts and resumes, and only then is the finishing one stopped and destroyed.
        /// </summary>
        private void Destroy()
        {
            if (!Phone.Activities.Contains(this))
            {
                return;
            }
            var wasTop = Phone.Activities.Last() == this;
            if (IsResumed)
            {
                Pause();
            }
            if (caller != null && requestCode >= 0)
            {
                caller.pendingResults.Add((requestCode, resultCode, resultData));
            }
            var below = Phone.Activities.Where(a => a != this).LastOrDefault();
            if (wasTop && below != null && !below.IsFinishing)
            {
                if (!below.started)
                {
                    below.OnRestart();
                }
                below.Resume();
            }
            if (started)
            {
                Stop();
            }
            if (created)
            {
                OnDestroy();
                Phone.Application?.Dispatch(c => c.OnActivityDestroyed(this));
            }
            Phone.Activities.Remove(this);
            foreach (var dialog in Phone.Dialogs.Where(d => d.Owner == this).ToList())
            {
                Phone.Dialogs.Remove(dialog);
            }
        }

        private sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Android.Content.Context context) { Owner = context as Activity ?? Phone.Top; }

        internal Activity Owner { get; }
        public bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag) { Cancelable = flag; }

        public virtual void Show()
        {
            if (!Phone.Dialogs.Contains(this))
            {
                Phone.Dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            Phone.Dialogs.Remove(this);
        }
    }

    public class AlertDialog : Dialog
    {
        public readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler, Button View)> Buttons = new List<(int, string, EventHandler<DialogClickEventArgs>, Button)>();

        protected AlertDialog(Android.Content.Context context) : base(context) { }

        public string Title { get; internal set; }
        public string Message { get; internal set; }
        public View View { get; internal set; }

        public Button GetButton(int whichButton) => Buttons.FirstOrDefault(b => b.Which == whichButton).View;

        /// <summary>Presses the dialog's button as a finger would: its handler runs and the dialog closes.</summary>
        public void Press(int index)
        {
            var button = Buttons[index];
            if (!button.View.Enabled)
            {
                return;
            }
            Dismiss();
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
        }

        internal void AddButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.RemoveAll(b => b.Which == which);
            Buttons.Add((which, text, handler, new Button(Owner ?? (Android.Content.Context)Phone.Application) { Text = text }));
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Android.Content.Context context;
            private readonly AlertDialog dialog;

            public Builder(Android.Content.Context context)
            {
                this.context = context;
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton((int)DialogButtonType.Negative, text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.AddButton((int)DialogButtonType.Neutral, text, handler); return this; }

            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        private ProgressDialog(Android.Content.Context context) : base(context) { }

        /// <summary>
        /// The indeterminate argument is ignored in this stub, unlike Android, which uses it to
        /// choose between a spinning and a bar progress display.
        /// </summary>
        public static ProgressDialog Show(Android.Content.Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context) { Title = title, Message = message };
            dialog.Show();
            return dialog;
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public TimePickerDialog(Android.Content.Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            Hour = hourOfDay;
            Minute = minute;
            AddButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new TimeSetEventArgs(Hour, Minute)));
            AddButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        /// <summary>The time on the dial.</summary>
        public int Hour { get; private set; }
        public int Minute { get; private set; }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            Hour = hourOfDay;
            Minute = minuteOfHour;
        }

        /// <summary>A finger turns the dial to the time (24-hour) and presses OK.</summary>
        public void Pick(int hourOfDay, int minute)
        {
            if (hourOfDay < 0 || hourOfDay > 23 || minute < 0 || minute > 59)
            {
                throw new ArgumentOutOfRangeException(nameof(hourOfDay), "the dial has no " + hourOfDay + ":" + minute.ToString("00"));
            }
            UpdateTime(hourOfDay, minute);
            Press(Buttons.FindIndex(b => b.Which == (int)DialogButtonType.Positive));
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public bool AutoCancel { get; internal set; }
        internal int Id { get; set; }
    }

    public enum NotificationImportance { Default = 3, High = 4 }

    public enum NotificationVisibility { Public = 1 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// Ignores its id, name and importance in this stub, unlike Android, where they define the
        /// channel the user sees and controls in settings.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public NotificationVisibility LockscreenVisibility { get; set; }
        /// <summary>
        /// Does nothing here, unlike Android, which lets notifications of the channel light the
        /// device's indicator.
        /// </summary>
        public void EnableLights(bool lights) { }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }

        /// <summary>As on a phone, a notification replaces the app's one of the same id; none shows while the user forbids them.</summary>
        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            Phone.Run(() =>
            {
                if (Phone.NotificationsEnabled)
                {
                    Phone.Notifications.RemoveAll(n => n.Id == id);
                    Phone.Notifications.Add(notification);
                }
            });
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, UpdateCurrent = 0x08000000 }

    public class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Android.Content.Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Ignores the request code and flags, unlike Android, where they decide whether a
            // matching pending intent is reused, updated or made one-shot; here each call makes a
            // new one.
            return new PendingIntent { Intent = intent };
        }

        /// <summary>Starts the activity from outside the app's activities, as a tapped notification does.</summary>
        public void Send()
        {
            Phone.Application.StartActivity(Intent);
        }
    }
}
