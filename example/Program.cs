// The phone: starts the app's launcher activity through the Android stand-in and turns typed lines
// into touches. After each line it prints what the screen shows.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using StandIn;

public static class Program
{
    private const string Help = "screen | click ID | type ID TEXT | check ID | item ID N | menu ID|home | back | dialog N | quit";

    public static void Main(string[] args)
    {
        var data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "telsario-phone");
        // The app's own log goes where a phone's log goes, away from the screen.
        var screen = Console.Out;
        Console.SetOut(Console.Error);
        Phone.Start(typeof(TelsaRio.Droid.StartActivity).Assembly, data);
        Phone.WaitQuiet();
        screen.WriteLine(Phone.Run(Screen));
        screen.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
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
        switch (words[0])
        {
            case "screen":
                return;
            case "back":
                Phone.Back();
                return;
            case "click":
            case "check":
                Phone.Run(() => Touch(Find(words[1])));
                return;
            case "type":
                Phone.Run(() => ((TextView)Find(words[1])).Text = words.Length > 2 ? words[2] : "");
                return;
            case "item":
                Phone.Run(() => Item(Find(words[1]), int.Parse(words[2])));
                return;
            case "menu":
                Phone.Run(() => Menu(words[1]));
                return;
            case "dialog":
                Phone.Run(() => ((AlertDialog)Phone.Dialogs.Last()).Press(int.Parse(words[1])));
                return;
        }
        throw new ArgumentException("unknown command " + words[0]);
    }

    /// <summary>An item of the action bar's options menu, or its up arrow ("home").</summary>
    private static void Menu(string name)
    {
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
        if (view is CompoundButton button)
        {
            button.Toggle();
        }
        view.PerformClick();
    }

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
        var dialogView = (Phone.Dialogs.LastOrDefault() as AlertDialog)?.View;
        var view = dialogView?.FindViewById(id) ?? Phone.Top?.FindViewById(id);
        return view ?? throw new ArgumentException("no view " + name + " on the screen");
    }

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
            Describe(dialog.View, text, "  ");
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
        if (view.Id != 0 && Phone.IdName(view.Id) != null)
        {
            text.AppendLine(indent + Phone.IdName(view.Id) + "  " + State(view));
        }
        else if (view is TextView unnamed && unnamed.IsShown && unnamed.Text != "" && view.Parent != null)
        {
            text.AppendLine(indent + "(" + Phone.IdName(view.Parent.Id) + " item " + IndexIn(view.Parent, view) + ")  " + State(view));
        }
        if (view.Visibility != ViewStates.Visible)
        {
            return;
        }
        if (view is AdapterView list && !(view is ExpandableListView))
        {
            var items = list.ItemViews();
            for (int i = 0; i < items.Count; i++)
            {
                text.AppendLine(indent + "  [" + i + "] " + Texts(items[i]));
            }
            return;
        }
        if (view is RecyclerView recycler)
        {
            for (int i = 0; i < recycler.Holders.Count; i++)
            {
                text.AppendLine(indent + "  [" + i + "] " + Texts(recycler.Holders[i].ItemView));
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
        return Enumerable.Range(0, parent.ChildCount).First(i => parent.GetChildAt(i) == child);
    }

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

    private static string Texts(View view)
    {
        if (view is TextView textView)
        {
            return textView.Text;
        }
        if (view is ViewGroup group)
        {
            return string.Join(" | ", Enumerable.Range(0, group.ChildCount).Select(i => Texts(group.GetChildAt(i))).Where(t => !string.IsNullOrEmpty(t)));
        }
        return "";
    }
}
