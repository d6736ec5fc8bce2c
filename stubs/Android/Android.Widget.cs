// Stand-in of Android.Widget: only the members the app calls. Widgets keep their state (text,
// checked, progress, image, adapter) and raise their events when it changes, as on a phone; list
// views ask their adapter for the item views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

        public void Show() => Phone.Toasts.Add(text);
        public void Cancel() => Phone.Toasts.Remove(text);
    }

    public class TextView : View
    {
        private string text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Text
        {
            get => text;
            set
            {
                var before = text;
                text = value ?? "";
                if (before != text)
                {
                    TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, text.Length));
                    AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
                }
            }
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(text);
            set => Text = value?.ToString();
        }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; }
        public Typeface Typeface { get; set; }
        public int SelectionStart => text.Length;
        public int Length() => text.Length;

        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(string text, BufferType type) => Text = text;
        public void SetAllCaps(bool allCaps) { }
        public void SetTextColor(Color color) { }
        public void SetHintTextColor(Color color) { }
        public void SetHighlightColor(Color color) { }
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        internal override void ApplyXml(XElement element)
        {
            base.ApplyXml(element);
            var value = XmlAttribute(element, "text");
            if (value != null)
            {
                Text = AppResources.Text(value);
            }
            Hint = AppResources.Text(XmlAttribute(element, "hint"));
        }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                    OnCheckedChanged(value);
                }
            }
        }

        /// <summary>A tap flips the state before the click handlers run.</summary>
        public virtual void Toggle() => Checked = !Checked;

        internal virtual void OnCheckedChanged(bool isChecked) { }

        internal override void ApplyXml(XElement element)
        {
            base.ApplyXml(element);
            isChecked = XmlAttribute(element, "checked") == "true";
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A tap checks it; touching a checked one leaves it checked.</summary>
        public override void Toggle()
        {
            Checked = true;
        }

        /// <summary>In a RadioGroup, checking one unchecks the others.</summary>
        internal override void OnCheckedChanged(bool isChecked)
        {
            if (isChecked && Parent is RadioGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    if (group.GetChildAt(i) is RadioButton other && other != this)
                    {
                        other.Checked = false;
                    }
                }
            }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The drawable shown, as its resource id; 0 for a bitmap or nothing.</summary>
        public int ImageResource { get; private set; }
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
            ImageBitmap = null;
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            ImageBitmap = bm;
            ImageResource = 0;
        }

        public void SetColorFilter(Color color) { }

        internal override void ApplyXml(XElement element)
        {
            base.ApplyXml(element);
            var src = XmlAttribute(element, "src");
            if (src != null && src.StartsWith("@drawable/"))
            {
                ImageResource = AppResources.Id("Drawable", src.Substring(10));
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        private int progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual int Progress
        {
            get => progress;
            set => progress = value;
        }

        public int Max { get; set; } = 100;

        internal override void ApplyXml(XElement element)
        {
            base.ApplyXml(element);
            if (int.TryParse(XmlAttribute(element, "max"), out var max))
            {
                Max = max;
            }
        }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public override int Progress
        {
            get => base.Progress;
            set => Move(value, false);
        }

        /// <summary>Moves the thumb, within 0 to Max; fromUser tells a finger from the app's own setting.</summary>
        public void Move(int value, bool fromUser)
        {
            value = Math.Max(0, Math.Min(Max, value));
            var changed = base.Progress != value;
            base.Progress = value;
            if (changed)
            {
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, value, fromUser));
            }
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SmoothScrollTo(int x, int y) { }
    }

    /// <summary>Plays nothing: there is no video here.</summary>
    public class VideoView : SurfaceView
    {
        public VideoView(Context context) : base(context) { }
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public interface IAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event EventHandler Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>Shows each item's text in a plain text view.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context context;
        private readonly IList objects;

        public ArrayAdapter(Context context, int textViewResourceId, IList objects)
        {
            this.context = context;
            this.objects = objects;
        }

        public override int Count => objects.Count;
        public override Java.Lang.Object GetItem(int position) => objects[position]?.ToString();
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return new TextView(context) { Text = objects[position]?.ToString() };
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects.ToList()) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal abstract IAdapter RawAdapter { get; }

        public int Count => RawAdapter?.Count ?? 0;

        public Java.Lang.Object GetItemAtPosition(int position) => (RawAdapter as BaseAdapter)?.GetItem(position);

        /// <summary>The item views the adapter gives, as the list shows them.</summary>
        public IList<View> ItemViews()
        {
            return Enumerable.Range(0, Count).Select(i => RawAdapter.GetView(i, null, this)).ToList();
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public abstract T Adapter { get; set; }

        internal override IAdapter RawAdapter => Adapter;
    }

    public class ListView : AdapterView<IListAdapter>
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override IListAdapter Adapter { get; set; }
        public int DividerHeight { get; set; }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public class ExpandableListView : ListView
    {
        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        public IExpandableListAdapter ExpandableListAdapter { get; private set; }

        public void SetAdapter(IExpandableListAdapter adapter) => ExpandableListAdapter = adapter;

        /// <summary>Nothing expands a group here (no job needs it), so there is none to collapse.</summary>
        public bool CollapseGroup(int groupPosition) => false;

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Parent = parent;
                ClickedView = clickedView;
                GroupPosition = groupPosition;
                ChildPosition = childPosition;
                Id = id;
            }

            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
            public bool Handled { get; set; }
        }
    }
}
