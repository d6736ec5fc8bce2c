// Stand-in of the Android Support libraries (v4, v7, Design, RecyclerView): only the members the
// app calls. Fragments follow their activity's lifecycle and put their views into the container
// that the transaction names; view pagers and recycler views ask their adapters for all pages and
// items, as the phone's screen shows them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        private bool resumed;

        public FragmentActivity Activity { get; internal set; }
        public Bundle Arguments { get; set; }
        public Context Context => Activity;
        public View View { get; private set; }
        public bool IsAdded => Activity != null && !IsRemoving;
        public bool IsDetached => false;
        public bool IsRemoving { get; private set; }
        public Android.Content.Res.Resources Resources => Activity.Resources;

        public string GetString(int resId) => Activity.GetString(resId);
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }

        /// <summary>Creates the fragment's view and brings it to its host's state.</summary>
        internal View Attach(FragmentActivity activity, ViewGroup container)
        {
            Activity = activity;
            // OnCreate and OnCreateView always get null for the saved state here, even where
            // Android would pass back a Bundle.
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            Follow(activity.IsStarted ? "start" : null);
            Follow(activity.IsResumedNow ? "resume" : null);
            return View;
        }

        internal void Detach()
        {
            // OnPause runs only for a resumed fragment but OnStop always runs, even for one never
            // started, which Android would not stop.
            Follow("pause");
            Follow("stop");
            IsRemoving = true;
            OnDestroy();
            Activity = null;
        }

        internal void Follow(string stage)
        {
            switch (stage)
            {
                case "start": OnStart(); break;
                case "resume": if (!resumed) { resumed = true; OnResume(); } break;
                case "pause": if (resumed) { resumed = false; OnPause(); } break;
                case "stop": OnStop(); break;
            }
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        private readonly List<Fragment> fragments = new List<Fragment>();
        private string stage;

        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }
        internal bool IsStarted => stage == "start" || stage == "resume" || stage == "pause";
        internal bool IsResumedNow => stage == "resume";

        internal override void DispatchLifecycle(string stage)
        {
            this.stage = stage;
            foreach (var fragment in fragments.ToList())
            {
                fragment.Follow(stage);
            }
        }

        internal void Add(Fragment fragment) => fragments.Add(fragment);
        internal void Remove(Fragment fragment) => fragments.Remove(fragment);
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity activity;
        private readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();

        internal FragmentManager(FragmentActivity activity) { this.activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) => shown.TryGetValue(id, out var fragment) ? fragment : null;

        internal void Replace(int containerViewId, Fragment fragment)
        {
            if (activity.IsFinishing && !Phone.Activities.Contains(activity))
            {
                return;
            }
            var container = activity.FindViewById<ViewGroup>(containerViewId)
                ?? throw new ArgumentException("No view found for id 0x" + containerViewId.ToString("x") + " (" + Phone.IdName(containerViewId) + ") for fragment " + fragment.GetType().Name);
            if (shown.TryGetValue(containerViewId, out var old))
            {
                old.Detach();
                activity.Remove(old);
                if (old.View != null)
                {
                    container.RemoveView(old.View);
                }
            }
            shown[containerViewId] = fragment;
            activity.Add(fragment);
            var view = fragment.Attach(activity, container);
            if (view != null)
            {
                container.AddView(view);
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager manager;
        private readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment));
            return this;
        }

        /// <summary>As on a phone, the transaction runs after the current UI work.</summary>
        public int Commit()
        {
            Phone.Post(() => operations.ForEach(o => o()));
            // Always 0, where Android returns a negative number for a transaction not put on the
            // back stack.
            return 0;
        }
    }

    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) { }

        public abstract Fragment GetItem(int position);
    }

    public class NotificationCompat
    {
        public const int PriorityMax = 2;

        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string cs) => this;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            /// <summary>
            /// Icon, priority, sound and style are dropped; only the title, text, content intent
            /// and auto-cancel reach the notification.
            /// </summary>
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetStyle(Style style) => this;
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>Whether the user lets the app notify; StandIn.Phone keeps the setting.</summary>
        public bool AreNotificationsEnabled() => Phone.NotificationsEnabled;
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;

        internal event EventHandler Changed;

        public abstract int Count { get; }
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Shows the current page's fragment; a swipe is a change of CurrentItem.</summary>
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;

        private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        private PagerAdapter adapter;
        private Android.Support.V4.App.Fragment page;
        private int currentItem;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                // A null adapter throws on the next line here, while Android accepts null to clear
                // the pager.
                adapter = value;
                currentItem = 0;
                adapter.Changed += (s, e) => ShowPage();
                ShowPage();
            }
        }

        public int CurrentItem
        {
            get => currentItem;
            set
            {
                // Out-of-range values are ignored here, while Android clamps them: asking for page
                // 5 of 3 shows page 2 there and changes nothing here.
                if (adapter == null || value < 0 || value >= adapter.Count || value == currentItem)
                {
                    return;
                }
                currentItem = value;
                ShowPage();
                listeners.ToList().ForEach(l => l.OnPageSelected(value));
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        /// <summary>
        /// A finger swipes to the page: the listeners see the drag, the page selected and the
        /// pager settle on it.
        /// </summary>
        public void Swipe(int item)
        {
            if (adapter == null || item < 0 || item >= adapter.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(item), "the pager has no page " + item);
            }
            listeners.ToList().ForEach(l => l.OnPageScrollStateChanged(ScrollStateDragging));
            listeners.ToList().ForEach(l => l.OnPageScrollStateChanged(ScrollStateSettling));
            CurrentItem = item;
            listeners.ToList().ForEach(l => l.OnPageScrolled(item, 0, 0));
            listeners.ToList().ForEach(l => l.OnPageScrollStateChanged(ScrollStateIdle));
        }

        /// <summary>
        /// Only the current page is attached: each change detaches the old fragment and calls
        /// GetItem again, while Android also keeps the neighbouring pages and reuses saved page
        /// state.
        /// </summary>
        private void ShowPage()
        {
            if (page != null)
            {
                page.Detach();
                (Context as Android.Support.V4.App.FragmentActivity)?.Remove(page);
                page = null;
            }
            RemoveAllViews();
            if (adapter is Android.Support.V4.App.FragmentStatePagerAdapter fragments && currentItem < adapter.Count)
            {
                var activity = (Android.Support.V4.App.FragmentActivity)Context;
                page = fragments.GetItem(currentItem);
                activity.Add(page);
                var view = page.Attach(activity, this);
                if (view != null)
                {
                    AddView(view);
                }
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageScrollStateChanged(int state);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
        /// <summary>
        /// The toolbar is ignored, and SupportActionBar stays the same object whatever is set.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    /// <summary>Binds a view holder for every item; the holders' views are its children.</summary>
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public IList<ViewHolder> Holders { get; } = new List<ViewHolder>();

        public void SetLayoutManager(LayoutManager layout) { }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter = adapter;
            adapter.Changed += (s, e) => Bind();
            Bind();
        }

        private void Bind()
        {
            RemoveAllViews();
            Holders.Clear();
            for (int i = 0; i < adapter.ItemCount; i++)
            {
                // Every item gets a fresh holder of type 0, with no item type asked for, while
                // Android creates only the visible rows, reuses holders and passes each item's
                // type.
                var holder = adapter.OnCreateViewHolder(this, 0);
                holder.AdapterPosition = i;
                adapter.OnBindViewHolder(holder, i);
                Holders.Add(holder);
                AddView(holder.ItemView);
            }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event EventHandler Changed;

            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
            /// <summary>
            /// Both rebuild every holder, as NotifyDataSetChanged does, rather than moving or
            /// removing one row; Drag relies on this when it reads the dragged row's new holder at
            /// its next position.
            /// </summary>
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed?.Invoke(this, EventArgs.Empty);
            public void NotifyItemRemoved(int position) => Changed?.Invoke(this, EventArgs.Empty);
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;

        private static readonly Dictionary<RecyclerView, ItemTouchHelper> attached = new Dictionary<RecyclerView, ItemTouchHelper>();
        private readonly Callback callback;

        public ItemTouchHelper(Callback callback) { this.callback = callback; }

        public void AttachToRecyclerView(RecyclerView recyclerView) { attached[recyclerView] = this; }

        /// <summary>A drag does nothing until the finger moves, which Drag stands for.</summary>
        public void StartDrag(RecyclerView.ViewHolder viewHolder) { }

        /// <summary>
        /// A finger holds row from and drags it to row to, where it lets go: if the callback's
        /// movement flags let the row go that way, each row passed on the way is the target of the
        /// callback's OnMove, and the drag stops where OnMove refuses.
        /// </summary>
        public static void Drag(RecyclerView recyclerView, int from, int to)
        {
            if (!attached.TryGetValue(recyclerView, out var helper))
            {
                throw new InvalidOperationException("nothing drags the rows of this list");
            }
            var holders = recyclerView.Holders;
            if (from < 0 || from >= holders.Count || to < 0 || to >= holders.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(to), "the list has " + holders.Count + " rows");
            }
            var dragFlags = helper.callback.GetMovementFlags(recyclerView, holders[from]) >> 16;
            if ((dragFlags & (to < from ? Up : Down)) == 0)
            {
                return;
            }
            while (from != to)
            {
                var next = from + Math.Sign(to - from);
                // An accepted move rebinds the rows, so the dragged one is then at next.
                if (!helper.callback.OnMove(recyclerView, recyclerView.Holders[from], recyclerView.Holders[next]))
                {
                    return;
                }
                from = next;
            }
        }

        public abstract class Callback : Java.Lang.Object
        {
            /// <summary>
            /// Android also puts the swipe and drag flags together in the low byte; this leaves it
            /// empty, keeping drag at bit 16 and swipe at bit 8, so MakeMovementFlags(Up | Down, 0)
            /// gives 0x30000 and Drag reads 3.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags << 8) | (dragFlags << 16);

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The title the app gives it, which the screen shows.</summary>
        public string Title { get; private set; }

        public void SetTitle(string title) { Title = title; }
        public void SetExpandedTitleTextAppearance(int resId) { }
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;

        private static readonly Dictionary<View, BottomSheetBehavior> behaviors = new Dictionary<View, BottomSheetBehavior>();
        private BottomSheetCallback callback;
        private int state = StateCollapsed;
        private View sheet;

        public static BottomSheetBehavior From(View view)
        {
            // Any view gets a behaviour here, collapsed at first, while Android throws for a view
            // that is not a CoordinatorLayout child with a bottom sheet behaviour.
            if (!behaviors.TryGetValue(view, out var behavior))
            {
                behaviors[view] = behavior = new BottomSheetBehavior { sheet = view };
            }
            return behavior;
        }

        public bool Hideable { get; set; }
        public int PeekHeight { get; set; }

        public int State
        {
            get => state;
            set
            {
                if (state != value)
                {
                    state = value;
                    // The callback sees the new state at once here, with no settling state before
                    // it as on Android.
                    callback?.OnStateChanged(sheet, value);
                }
            }
        }

        public void SetBottomSheetCallback(BottomSheetCallback callback) { this.callback = callback; }

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            public abstract void OnSlide(View bottomSheet, float slideOffset);
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    public class TabItem : View
    {
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal string Text { get; private set; }

        internal override void ApplyXml(XElement element)
        {
            base.ApplyXml(element);
            Text = AppResources.Text(XmlAttribute(element, "text"));
        }
    }

    /// <summary>Its tabs come from the TabItem elements of the layout.</summary>
    public class TabLayout : FrameLayout
    {
        private readonly List<Tab> tabs = new List<Tab>();

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public int SelectedTabPosition { get; private set; }

        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public override void AddView(View child)
        {
            if (child is TabItem item)
            {
                tabs.Add(new Tab(this, tabs.Count, item.Text));
                return;
            }
            base.AddView(child);
        }

        public sealed class Tab : Java.Lang.Object
        {
            private readonly TabLayout parent;

            internal Tab(TabLayout parent, int position, string text)
            {
                this.parent = parent;
                Position = position;
                Text = text;
            }

            public int Position { get; }
            public string Text { get; }

            public void Select()
            {
                // Selecting the tab already chosen raises nothing here, where Android reports a
                // reselection.
                if (parent.SelectedTabPosition != Position)
                {
                    parent.SelectedTabPosition = Position;
                    parent.TabSelected?.Invoke(parent, new TabSelectedEventArgs(this));
                }
            }
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
    }
}
