// Stand-in of Android.Views: only the members the app calls. Views keep their state (id, text,
// visibility, enabled, tag...) in plain fields; LayoutInflater builds the view tree from the app's
// layout XML. Drawing, measuring and animation do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { ActionBar = 8 }

    [Flags]
    public enum SoftInput { AdjustPan = 0x20 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = -0x80000000 }

    public class View : Java.Lang.Object
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        private IOnTouchListener touchListener;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public string ContentDescription { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public int Width => 0;
        public int Height => 0;
        public int MeasuredHeight => 0;

        public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown);

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public View FindViewById(int id) => FindView(id);
        public T FindViewById<T>(int id) where T : View => (T)FindView(id);

        internal virtual View FindView(int id) => Id == id && id != 0 ? this : null;

        public bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool RequestFocus()
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }
        public void SetBackgroundColor(Android.Graphics.Color color) { }
        public void SetBackgroundResource(int resid) { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void Invalidate() { }
        public void RequestLayout() { }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { }
        public void BringToFront() { }
        public void StartAnimation(Android.Views.Animations.Animation animation) { }
        public void ClearAnimation() { }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator();

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>A touch on the view: its touch listener sees it first, OnTouchEvent unless the listener took it.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && Enabled && touchListener.OnTouch(this, e))
            {
                return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>Reads the layout XML attributes that the stand-in keeps.</summary>
        internal virtual void ApplyXml(XElement element)
        {
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                Id = AppResources.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            switch ((string)element.Attribute(android + "visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            if ((string)element.Attribute(android + "enabled") == "false")
            {
                Enabled = false;
            }
        }

        internal static string XmlAttribute(XElement element, string name) => (string)element.Attribute(android + name);

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            children.Add(child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child);
        }

        public void RemoveView(View child)
        {
            if (children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        internal override View FindView(int id)
        {
            return base.FindView(id) ?? children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        public ViewPropertyAnimator TranslationY(float value) => this;
    }

    /// <summary>Builds views from the app's layout XML.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] widgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        private readonly Context context;

        private LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = AppResources.Layout(resource).Root;
            if (element.Name.LocalName == "merge")
            {
                foreach (var child in element.Elements())
                {
                    root.AddView(Build(child));
                }
                return root;
            }
            var view = Build(element);
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View Build(XElement element)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = (string)element.Attribute("layout");
                var included = Inflate(AppResources.Id("Layout", layout.Substring(layout.IndexOf('/') + 1)), null, false);
                var id = View.XmlAttribute(element, "id");
                if (id != null)
                {
                    included.Id = AppResources.Id("Id", id.Substring(id.IndexOf('/') + 1));
                }
                return included;
            }
            var type = ViewType(element.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = ctor != null
                ? (View)ctor.Invoke(new object[] { context, new AttributeSet(element) })
                : (View)Activator.CreateInstance(type, context);
            view.ApplyXml(element);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Build(child));
                }
            }
            return view;
        }

        private static Type ViewType(string name)
        {
            var assemblies = new[] { typeof(View).Assembly, Phone.App };
            var type = name.Contains('.')
                ? assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                : widgetNamespaces.Select(ns => typeof(View).Assembly.GetType(ns + name)).FirstOrDefault(t => t != null);
            return type ?? throw new InvalidOperationException("Binary XML: Error inflating class " + name);
        }

        private sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            public AttributeSet(XElement element) { Element = element; }
            public XElement Element { get; }
        }
    }

    /// <summary>Fills a menu with the items of Resources/menu/NAME.xml.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            var name = StandIn.AppResources.Name("Menu", menuRes);
            var xml = StandIn.AppResources.Xml("menu/" + name + ".xml") ?? throw new Android.Content.Res.Resources.NotFoundException("Menu resource ID #0x" + menuRes.ToString("x"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            foreach (var item in xml.Root.Elements("item"))
            {
                var id = ((string)item.Attribute(android + "id") ?? "").Replace("@+id/", "").Replace("@id/", "");
                ((Menu)menu).Items.Add(new MenuItem(StandIn.AppResources.Id("Id", id), StandIn.AppResources.Text((string)item.Attribute(android + "title"))));
            }
        }
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>An activity's options menu, as the action bar shows it.</summary>
    public class Menu : Java.Lang.Object, IMenu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }
        public string Title { get; }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
        }
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        PointerUp = 6,
        Mask = 0xff,
        PointerIndexMask = 0xff00,
        PointerIndexShift = 8,
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float x, y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
        public int GetPointerId(int pointerIndex) => 0;
        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
    }

    public class ScaleGestureDetector : Java.Lang.Object
    {
        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { }

        public float FocusX => 0;
        public float FocusY => 0;
        public float ScaleFactor => 1;
        public bool IsInProgress => false;
        public bool OnTouchEvent(MotionEvent e) => false;

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
        }
    }

    public enum SurfaceType { Gpu = 2, PushBuffers = 3 }

    public interface ISurfaceHolder
    {
        void AddCallback(ISurfaceHolderCallback callback);
        void SetType(SurfaceType type);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, [Android.Runtime.GeneratedEnum] Android.Graphics.Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    /// <summary>
    /// A surface that is never drawn: its callbacks hear when it is made (its activity shows it)
    /// and when it goes (its activity stops).
    /// </summary>
    public class SurfaceView : View
    {
        private readonly SurfaceHolder holder = new SurfaceHolder();

        public SurfaceView(Context context) : base(context) { }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ISurfaceHolder Holder => holder;

        /// <summary>Makes the surfaces of the shown surface views in the tree, or lets all go.</summary>
        internal static void Show(View view, bool shown)
        {
            if (view is SurfaceView surface)
            {
                surface.holder.Set(shown && surface.IsShown);
            }
            for (int i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                Show(group.GetChildAt(i), shown);
            }
        }

        private sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            private readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();
            private bool created;

            public void AddCallback(ISurfaceHolderCallback callback) => callbacks.Add(callback);
            public void SetType(SurfaceType type) { }

            internal void Set(bool shown)
            {
                if (shown == created)
                {
                    return;
                }
                created = shown;
                foreach (var callback in callbacks.ToList())
                {
                    if (shown)
                    {
                        callback.SurfaceCreated(this);
                    }
                    else
                    {
                        callback.SurfaceDestroyed(this);
                    }
                }
            }
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }

    public interface IInterpolator
    {
        float GetInterpolation(float input);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    [Flags]
    public enum HideSoftInputFlags { ImplicitOnly = 1 }

    /// <summary>There is no soft keyboard; typed text arrives through the phone's input.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}
