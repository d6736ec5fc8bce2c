// The phone: starts the app's launcher activity through the Android stand-in and turns typed lines
// into touches. After each line it prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using StandIn;

public static class Program
{
    /// <summary>
    /// Printed at start and after every failed command. IDs are Resource.Id names, N counts from 0,
    /// and everything after a command's first two words is taken as one piece of text.
    /// </summary>
    private const string Help = "screen | click ID [N] | type ID TEXT | check ID [N] | item ID N | menu ID|home | back | dialog N | quit\n"
        + "wifi SSID|none | scan TEXT | token TEXT | push TITLE|BODY | notification N\n"
        + "tab ID N | page ID N | seek ID N | time HH:MM | drag ID FROM TO | touch ID down|move|up X Y";

    public static void Main(string[] args)
    {
        // The first argument, if given, is the data folder handed to Phone.Start; otherwise a
        // folder under the system temp directory is used.
        var data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "telsario-phone");
        // The app's own log goes where a phone's log goes, away from the screen.
        var screen = Console.Out;
        // screen was captured before this redirect, so from here on only screen dumps and help
        // text reach standard output.
        Console.SetOut(Console.Error);
        Phone.Start(typeof(TelsaRio.Droid.StartActivity).Assembly, data);
        // Each description of the screen waits until the phone is quiet, both at start and after
        // every command.
        Phone.WaitQuiet();
        screen.WriteLine(Phone.Run(Screen));
        screen.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line is split into at most three parts and empty entries are dropped: "type name
            // hello world" gives "type", "name" and "hello world".
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // Any exception, from a bad number to a missing view, prints its message and the help
            // instead of the screen, and the loop goes on with the next line.
            try
            {
                Act(words);
                Phone.WaitQuiet();
                screen.WriteLine(Phone.Run(Screen));
            }
            catch (Exception e)
            {
                screen.WriteLine("! " + e.Message);
                screen.WriteLine(Help);
            }
        }
    }

    private static void Act(string[] words)
    {
        // Every case either returns or throws; an unknown first word falls through to the throw at
        // the end.
        switch (words[0])
        {
            // Does nothing, so the loop simply prints the screen again.
            case "screen":
                return;
            case "back":
                Phone.Back();
                return;
            // click and check behave the same. With a number, the Nth view with that id found by
            // FindNth is touched; otherwise the view found by Find is touched.
            case "click":
            case "check":
                Phone.Run(() => Touch(words.Length > 2 ? FindNth(words[1], int.Parse(words[2])) : Find(words[1])));
                return;
            case "type":
                // Sets the text directly, without the shown-and-enabled check that Touch makes;
                // with no text given, the field is emptied.
                Phone.Run(() => ((TextView)Find(words[1])).Text = words.Length > 2 ? words[2] : "");
                return;
            case "item":
                Phone.Run(() => Item(Find(words[1]), int.Parse(words[2])));
                return;
            case "menu":
                Phone.Run(() => Menu(words[1]));
                return;
            case "dialog":
                // Presses a button of the last open dialog, by the index listed after "buttons:".
                // The cast throws if that dialog is not an AlertDialog.
                Phone.Run(() => ((AlertDialog)Phone.Dialogs.Last()).Press(int.Parse(words[1])));
                return;
            case "wifi":
                // "none" clears the network name; any other text after the command becomes the
                // name.
                Phone.WifiSsid = words[1] == "none" ? null : string.Join(" ", words.Skip(1));
                return;
            case "scan":
                Phone.ScannedCode = string.Join(" ", words.Skip(1));
                return;
            case "token":
                Phone.RefreshPushToken(string.Join(" ", words.Skip(1)));
                return;
            case "push":
                // The text is cut at the first bar: "Hi|Robot done" gives title "Hi" and body
                // "Robot done". Without a bar, only a title is sent.
                var push = string.Join(" ", words.Skip(1)).Split('|', 2);
                var data = new Dictionary<string, string> { ["title"] = push[0] };
                if (push.Length > 1)
                {
                    data["body"] = push[1];
                }
                Phone.ReceivePush(data);
                return;
            case "notification":
                Phone.TapNotification(int.Parse(words[1]));
                return;
            case "tab":
                // A null tab for the index becomes an ArgumentException instead of a null
                // dereference.
                Phone.Run(() => (((TabLayout)Reachable(Find(words[1]))).GetTabAt(int.Parse(words[2]))
                    ?? throw new ArgumentException("no tab " + words[2])).Select());
                return;
            case "page":
                Phone.Run(() => ((ViewPager)Reachable(Find(words[1]))).Swipe(int.Parse(words[2])));
                return;
            case "seek":
                Phone.Run(() => ((SeekBar)Reachable(Find(words[1]))).Move(int.Parse(words[2]), true));
                return;
            case "time":
                var time = words[1].Split(':');
                // Works on the most recently opened time picker: "time 7:30" picks hour 7 and
                // minute 30.
                Phone.Run(() => (Phone.Dialogs.OfType<TimePickerDialog>().LastOrDefault()
                    ?? throw new InvalidOperationException("no time picker is open")).Pick(int.Parse(time[0]), int.Parse(time[1])));
                return;
            case "drag":
                // words[2] holds both row numbers: "drag list 0 3" drags row 0 to row 3.
                var rows = words[2].Split(' ');
                Phone.Run(() => ItemTouchHelper.Drag((RecyclerView)Reachable(Find(words[1])), int.Parse(rows[0]), int.Parse(rows[1])));
                return;
            case "touch":
                // The action name is matched ignoring case. The coordinates use the invariant
                // culture, so "1.5" is read with a dot in any locale. The view is named through
                // FindNamed, so PARENT/N works here too.
                var motion = words[2].Split(' ');
                var touch = new MotionEvent(Enum.Parse<MotionEventActions>(motion[0], true),
                    float.Parse(motion[1], CultureInfo.InvariantCulture), float.Parse(motion[2], CultureInfo.InvariantCulture));
                Phone.Run(() => Reachable(FindNamed(words[1])).DispatchTouchEvent(touch));
                return;
        }
        throw new ArgumentException("unknown command " + words[0]);
    }

    /// <summary>An item of the action bar's options menu, or its up arrow ("home").</summary>
    private static void Menu(string name)
    {
        // "home" builds an item with the platform Home id, as the up arrow would. Any other name
        // must match an item in the top activity's options menu; a missing menu or item throws.
        var item = name == "home" ? new MenuItem(Android.Resource.Id.Home, "")
            : Phone.Top.OptionsMenu?.Items.FirstOrDefault(i => i.ItemId == Phone.Id(name)) ?? throw new ArgumentException("no menu item " + name);
        Phone.Top.OnOptionsItemSelected(item);
    }

    /// <summary>A finger on the view: only what is shown and enabled can be touched.</summary>
    private static void Touch(View view)
    {
        if (!view.IsShown || !view.Enabled)
        {
            throw new InvalidOperationException(Phone.IdName(view.Id) + " is not shown or not enabled");
        }
        // A compound button is toggled before the click, so its handlers see the new checked
        // state.
        if (view is CompoundButton button)
        {
            button.Toggle();
        }
        view.PerformClick();
    }

    /// <summary>The view if a finger can reach it: shown and enabled.</summary>
    private static View Reachable(View view)
    {
        if (!view.IsShown || !view.Enabled)
        {
            throw new InvalidOperationException(Phone.IdName(view.Id) + " is not shown or not enabled");
        }
        return view;
    }

    /// <summary>
    /// RecyclerView rows are touched through their holder's item view. An AdapterView row is
    /// clicked, and if no click listener took the click, it is reported as an item click with the
    /// position as both position and id. Any other ViewGroup has its Nth child touched.
    /// </summary>
    private static void Item(View list, int position)
    {
        switch (list)
        {
            case RecyclerView recycler:
                Touch(recycler.Holders[position].ItemView);
                return;
            case AdapterView adapterView:
                var item = adapterView.ItemViews()[position];
                if (!item.PerformClick())
                {
                    adapterView.PerformItemClick(item, position, position);
                }
                return;
            case ViewGroup group:
                Touch(group.GetChildAt(position));
                return;
        }
        throw new InvalidOperationException(Phone.IdName(list.Id) + " is not a list");
    }

    /// <summary>The view with that Resource.Id name in the top dialog or else the top activity.</summary>
    private static View Find(string name)
    {
        var id = Phone.Id(name);
        // Only the last dialog is searched, and only if it is an AlertDialog. Its view comes
        // first, so an id present in both the dialog and the activity resolves to the dialog's
        // view.
        var dialogView = (Phone.Dialogs.LastOrDefault() as AlertDialog)?.View;
        var view = dialogView?.FindViewById(id) ?? Phone.Top?.FindViewById(id);
        return view ?? throw new ArgumentException("no view " + name + " on the screen");
    }

    /// <summary>The view with that Resource.Id name that comes Nth (from 0) on the screen, as rows of a list repeat their ids.</summary>
    private static View FindNth(string name, int n)
    {
        var id = Phone.Id(name);
        // The activity side searches from Phone.Content rather than the whole window.
        var roots = new[] { (Phone.Dialogs.LastOrDefault() as AlertDialog)?.View, Phone.Top == null ? null : Phone.Content(Phone.Top) };
        // Only the first root with any match is used. If the dialog holds one view with that id, N
        // counts within the dialog alone.
        var views = roots.Select(root => Tree(root).Where(v => v.Id == id).ToList()).FirstOrDefault(found => found.Count > 0);
        return views?.ElementAtOrDefault(n) ?? throw new ArgumentException("no view " + name + " " + n + " on the screen");
    }

    /// <summary>
    /// Yields the view and then each child's subtree in child order, parent before children. A null
    /// view yields nothing.
    /// </summary>
    private static IEnumerable<View> Tree(View view)
    {
        if (view == null)
        {
            yield break;
        }
        yield return view;
        if (view is ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                foreach (var child in Tree(group.GetChildAt(i)))
                {
                    yield return child;
                }
            }
        }
    }

    /// <summary>A view by its Resource.Id name, or one with no id by its parent's and its child number: PARENT/N.</summary>
    private static View FindNamed(string name)
    {
        // "list/2" names the third child of the view whose id is list; a name without a slash is
        // looked up as an id.
        var slash = name.IndexOf('/');
        if (slash < 0)
        {
            return Find(name);
        }
        var parent = Find(name.Substring(0, slash)) as ViewGroup;
        // A parent that is not a ViewGroup and a missing child both end in this ArgumentException.
        return parent?.GetChildAt(int.Parse(name.Substring(slash + 1))) ?? throw new ArgumentException("no view " + name + " on the screen");
    }

    /// <summary>
    /// Lists the top activity's class and view tree and its options menu. Then come every open
    /// AlertDialog with its view and buttons, followed by toasts, intents that left the app,
    /// notifications and the wifi network.
    /// </summary>
    private static string Screen()
    {
        var text = new System.Text.StringBuilder();
        var top = Phone.Top;
        text.AppendLine("== " + (top == null ? "(no activity)" : top.GetType().Name));
        if (top != null)
        {
            Describe(Phone.Content(top), text, "  ");
            if (top.OptionsMenu?.Items.Count > 0)
            {
                text.AppendLine("  menu: " + string.Join("  ", top.OptionsMenu.Items.Select(i => Phone.IdName(i.ItemId) + " \"" + i.Title + "\"")));
            }
        }
        foreach (var dialog in Phone.Dialogs.OfType<AlertDialog>())
        {
            text.AppendLine("-- dialog: " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " / " + dialog.Message));
            if (dialog is TimePickerDialog picker)
            {
                text.AppendLine("  time " + picker.Hour.ToString("00") + ":" + picker.Minute.ToString("00"));
            }
            Describe(dialog.View, text, "  ");
            // Buttons are numbered with the index that the dialog command takes.
            text.AppendLine("  buttons: " + string.Join("  ", dialog.Buttons.Select((b, i) => "[" + i + "] " + b.Text + (b.View.Enabled ? "" : " (disabled)"))));
        }
        foreach (var toast in Phone.Toasts)
        {
            text.AppendLine("-- toast: " + toast);
        }
        foreach (var intent in Phone.OutsideIntents)
        {
            text.AppendLine("-- left the app: " + intent);
        }
        for (int i = 0; i < Phone.Notifications.Count; i++)
        {
            text.AppendLine("-- notification [" + i + "]: " + Phone.Notifications[i].Title + (string.IsNullOrEmpty(Phone.Notifications[i].Text) ? "" : " / " + Phone.Notifications[i].Text));
        }
        text.AppendLine("-- wifi: " + (Phone.WifiSsid ?? "none"));
        // Toasts and outside intents are cleared once shown, so each appears in one dump only;
        // notifications are not cleared here.
        Phone.Toasts.Clear();
        Phone.OutsideIntents.Clear();
        return text.ToString().TrimEnd();
    }

    private static void Describe(View view, System.Text.StringBuilder text, string indent)
    {
        if (view == null)
        {
            return;
        }
        // A view with an id name is listed under that name. A shown, unnamed text view with text
        // is listed as an item of its parent. An unnamed view of the app's own assembly is listed
        // as PARENT/N. Any other view prints nothing, but its children are still walked.
        if (view.Id != 0 && Phone.IdName(view.Id) != null)
        {
            text.AppendLine(indent + Phone.IdName(view.Id) + "  " + State(view));
        }
        else if (view is TextView unnamed && unnamed.IsShown && unnamed.Text != "" && view.Parent != null)
        {
            text.AppendLine(indent + "(" + Phone.IdName(view.Parent.Id) + " item " + IndexIn(view.Parent, view) + ")  " + State(view));
        }
        else if (view.GetType().Assembly == Phone.App && view.Parent != null && Phone.IdName(view.Parent.Id) != null)
        {
            // The app's own views take touches: touch names them PARENT/N.
            text.AppendLine(indent + Phone.IdName(view.Parent.Id) + "/" + IndexIn(view.Parent, view) + "  " + State(view));
        }
        // A view that is not visible may still be listed above, but its children are skipped.
        if (view.Visibility != ViewStates.Visible)
        {
            return;
        }
        // List rows are printed by index, with their texts joined and line breaks escaped; their
        // children are not described one by one.
        if (view is AdapterView list)
        {
            var items = list.ItemViews();
            for (int i = 0; i < items.Count; i++)
            {
                text.AppendLine(indent + "  [" + i + "] " + Texts(items[i]).Replace("\n", "\\n"));
            }
            return;
        }
        if (view is RecyclerView recycler)
        {
            for (int i = 0; i < recycler.Holders.Count; i++)
            {
                // Recycler rows also get Marks, the check states and images of the row's named
                // views.
                text.AppendLine(indent + "  [" + i + "] " + Texts(recycler.Holders[i].ItemView) + Marks(recycler.Holders[i].ItemView));
            }
            return;
        }
        if (view is ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                Describe(group.GetChildAt(i), text, indent);
            }
        }
    }

    private static int IndexIn(ViewGroup parent, View child)
    {
        // First throws if the child is not found; callers always pass a view together with its own
        // parent.
        return Enumerable.Range(0, parent.ChildCount).First(i => parent.GetChildAt(i) == child);
    }

    /// <summary>
    /// Gives the type name, then whichever of text, image name, bitmap size, toolbar title, check
    /// state and progress apply, then hidden and disabled flags. For example, a disabled, ticked
    /// box labelled Auto reads: CheckBox "Auto" checked disabled.
    /// </summary>
    private static string State(View view)
    {
        var state = view.GetType().Name;
        if (view is TextView textView)
        {
            state += " \"" + textView.Text.Replace("\n", "\\n") + "\"";
        }
        if (view is ImageView image && image.ImageResource != 0)
        {
            state += " image=" + StandIn.AppResources.Name("Drawable", image.ImageResource);
        }
        // An ImageView can show both a resource name and a bitmap size, because the two checks are
        // independent.
        if (view is ImageView bitmapView && bitmapView.ImageBitmap != null)
        {
            state += " bitmap=" + bitmapView.ImageBitmap.Width + "x" + bitmapView.ImageBitmap.Height;
        }
        if (view is Android.Support.Design.Widget.CollapsingToolbarLayout toolbar)
        {
            state += " \"" + toolbar.Title + "\"";
        }
        if (view is CompoundButton button)
        {
            state += button.Checked ? " checked" : " unchecked";
        }
        if (view is ProgressBar bar)
        {
            state += " progress=" + bar.Progress;
        }
        state += view.IsShown ? "" : " hidden";
        state += view.Enabled ? "" : " disabled";
        return state;
    }

    /// <summary>The ticks and images of a row's shown views, after its texts.</summary>
    private static string Marks(View row)
    {
        // Views without an id are skipped. Views that are neither compound buttons nor images with
        // a resource add nothing. Each mark is prefixed with " | ".
        return string.Concat(Tree(row).Where(v => v.IsShown && v.Id != 0).Select(v =>
            v is CompoundButton button ? " | " + Phone.IdName(v.Id) + (button.Checked ? " checked" : " unchecked")
            : v is ImageView image && image.ImageResource != 0 ? " | " + Phone.IdName(v.Id) + " image=" + StandIn.AppResources.Name("Drawable", image.ImageResource)
            : ""));
    }

    /// <summary>
    /// Collects a row's text depth-first. A text view gives its text, an image with a bitmap gives
    /// its size, and a group joins its children's non-empty texts with " | ". Visibility is not
    /// checked here.
    /// </summary>
    private static string Texts(View view)
    {
        if (view is TextView textView)
        {
            return textView.Text;
        }
        if (view is ImageView image && image.ImageBitmap != null)
        {
            return "bitmap " + image.ImageBitmap.Width + "x" + image.ImageBitmap.Height;
        }
        if (view is ViewGroup group)
        {
            return string.Join(" | ", Enumerable.Range(0, group.ChildCount).Select(i => Texts(group.GetChildAt(i))).Where(t => !string.IsNullOrEmpty(t)));
        }
        return "";
    }
}
