// Stand-in for the Android device: a console program that does the host's part (it creates the app's
// [Application], calls OnCreate and starts the MainLauncher activity, all on its main looper), then
// after each command prints the screen and reads the next command from standard input.
//   dotnet run --project stubs/Device -- [--data DIR] [--cloud http://127.0.0.1:PORT/] [--sac http://127.0.0.1:PORT/path]
// (or the environment: CYRILIA_DATA, CYRILIA_CLOUD, CYRILIA_SAC). Type "help" for the commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;

/// <summary>
/// Drives the app as a tester would, but unlike a real Android host, the main looper runs only
/// inside Settle, between commands, so work posted while a command is being read waits until the
/// next one. Each round settles the looper, stops once the process is killed or no activity is
/// left, and prints the top activity with its tabs, its visible menu and the dialogs that belong to
/// it. It then reads commands until one acts. Views are picked by id name, text or hint from the
/// visible tree, dialogs first, instead of by touch position, so a view that is not Visible, or
/// that sits inside a hidden parent, can never be found.
/// </summary>
static class Program
{
    const string Help = @"commands: type <id> <text> | done <id> | tap <id> | row <list id> <n> | menu <id or title> | menu home
          button <n or text> | item <n> | date yyyy-mm-dd | tab <n or text> | back | network on|off | wait <ms> | show | quit
          (<id> is a view's id name, or its text or hint)";

    static Looper _looper;

    static int Main(string[] args)
    {
        string Option(string name, string env)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);
        }

        // The phone the app is made for runs with an Italian locale (dates in the mail text, for one).
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture =
            new System.Globalization.CultureInfo("it-IT");
        Context.AppDataFolder = System.IO.Path.GetFullPath(Option("--data", "CYRILIA_DATA") ?? Context.AppDataFolder);
        var cloud = Option("--cloud", "CYRILIA_CLOUD");
        if (cloud != null)
        {
            // ApplicationController.Init builds the cloud's address from the HostName setting.
            var uri = new Uri(cloud);
            cyriLia.Certificati.Constants.Master.BaseAddressFormat = uri.Scheme + "://{0}/";
            new cyriLia.Certificati.Droid.AndroidApplicationSettings().Set(cyriLia.Certificati.Constants.Settings.HostName,
                uri.Authority + uri.AbsolutePath.TrimEnd('/'));
        }
        var sac = Option("--sac", "CYRILIA_SAC");
        if (sac != null)
            cyriLia.Certificati.Core.Auth.SogeiClient.Address = sac;

        ActivityThread.ExternalIntent = intent => Console.WriteLine(">> " + Describe(intent));
        _looper = Looper.PrepareMainLooper();
        Console.WriteLine("device: data in " + Context.AppDataFolder);
        ActivityThread.Boot(typeof(cyriLia.Certificati.ApplicationController).Assembly);

        while (true)
        {
            Settle();
            if (ActivityThread.Killed || ActivityThread.Top == null)
            {
                Console.WriteLine(ActivityThread.Killed ? "(the app's process was killed)" : "(no activity left: the app is closed)");
                return 0;
            }
            PrintScreen();
            // Commands that did nothing (a typo, a missing view) leave the screen as it is.
            bool acted;
            do
            {
                var line = ReadCommand();
                if (line == null || line == "quit")
                    return 0;
                try
                {
                    acted = Execute(line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                    acted = true;
                }
            } while (!acted);
        }
    }

    static string ReadCommand()
    {
        string line;
        do
        {
            if (!Console.IsInputRedirected)
                Console.Write("> ");
            line = Console.ReadLine()?.Trim();
            if (line == null)
                return null;
        } while (line.Length == 0 || line.StartsWith("#"));
        if (Console.IsInputRedirected)
            Console.WriteLine("> " + line);
        return line;
    }

    /// <summary>Runs the main looper until the app is quiet: nothing ran for a while, no progress dialog, no message due soon.</summary>
    static void Settle(int atLeastMillis = 0)
    {
        var start = Environment.TickCount64;
        var idleSince = start;
        // Gives up after 120 seconds even if the app is still busy, so a repeating timer or a
        // progress dialog that never closes cannot block the console for good.
        while (!ActivityThread.Killed && Environment.TickCount64 - start < 120000)
        {
            if (_looper.RunNext(50))
            {
                idleSince = Environment.TickCount64;
                continue;
            }
            var now = Environment.TickCount64;
            var next = _looper.NextDueIn();
            // A message due within 3 seconds counts as busy, so a short delayed post still runs
            // before the screen is printed. A message due later waits for a later command, or for
            // "wait". On a device, the looper would run it on time while the user does nothing.
            var busy = Dialogs().Any(d => d is ProgressDialog) || (next != null && next < 3000);
            if (!busy && now - idleSince >= 500 && now - start >= atLeastMillis)
                return;
        }
    }

    static bool Execute(string line)
    {
        var parts = line.Split(' ', 2);
        var command = parts[0].ToLowerInvariant();
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        var dialog = Dialogs().LastOrDefault();
        switch (command)
        {
            case "help":
                Console.WriteLine(Help);
                return false;
            case "show":
                break;
            case "type":
            {
                var (target, text) = SplitTarget(rest);
                var field = Find(target, v => v is EditText) as TextView;
                if (field == null) return Fail("no field " + target);
                field.RequestFocus();
                field.Text = text;
                break;
            }
            case "done":
            {
                if (!(Find(rest, v => v is EditText) is TextView field)) return Fail("no field " + rest);
                field.OnEditorAction(ImeAction.Done);
                break;
            }
            case "tap":
            {
                var view = Find(rest, v => v.HasClickHandler || v is CompoundButton);
                if (view == null || !view.Enabled) return Fail("nothing to tap: " + rest);
                view.PerformClick();
                break;
            }
            case "row":
            {
                var (target, number) = SplitTarget(rest);
                if (!(Find(target, v => v is ListView) is ListView list) || list.Adapter == null || !int.TryParse(number, out var n)
                    || n < 1 || n > list.Adapter.Count) return Fail("no row " + rest);
                list.PerformItemClick(list.Adapter.GetView(n - 1, null, list), n - 1, list.Adapter.GetItemId(n - 1));
                break;
            }
            case "menu":
            {
                var top = ActivityThread.Top;
                IMenuItem item = rest == "home" && top.ActionBar.HomeEnabled
                    ? new Android.Views.MenuItem(Android.Resource.Id.Home, "home")
                    : VisibleMenu(top).FirstOrDefault(i => Matches(i.Title, rest) || Matches(ResourceTable.NameOf("id", i.ItemId), rest));
                if (item == null) return Fail("no menu item " + rest);
                top.OnOptionsItemSelected(item);
                break;
            }
            case "button":
            {
                var alert = dialog as AlertDialog;
                var buttons = alert?.Buttons ?? new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();
                var index = int.TryParse(rest, out var n) ? n - 1 : buttons.FindIndex(b => Matches(b.text, rest));
                if (index < 0 || index >= buttons.Count) return Fail("no button " + rest);
                alert.Click(buttons[index].type);
                break;
            }
            case "item":
            {
                var alert = dialog as AlertDialog;
                if (alert?.Items == null || !int.TryParse(rest, out var n) || n < 1 || n > alert.Items.Length) return Fail("no item " + rest);
                alert.ChooseItem(n - 1);
                break;
            }
            case "date":
            {
                if (!(dialog is DatePickerDialog picker) || !DateTime.TryParse(rest, System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var date)) return Fail("no date picker, or not a date: " + rest);
                picker.SetDate(date);
                break;
            }
            case "tab":
            {
                var tabs = ActivityThread.Top.ActionBar.Tabs;
                var index = int.TryParse(rest, out var n) ? n - 1 : tabs.FindIndex(t => Matches(t.Text, rest));
                if (index < 0 || index >= tabs.Count) return Fail("no tab " + rest);
                tabs[index].Select();
                break;
            }
            case "back":
                if (dialog == null)
                    ActivityThread.Top.OnBackPressed();
                else if (dialog.Cancelable)
                    dialog.Cancel();
                break;
            case "network":
                Android.Net.ConnectivityManager.IsNetworkOn = rest == "on";
                break;
            case "wait":
                Settle(int.TryParse(rest, out var ms) ? ms : 1000);
                break;
            default:
                return Fail("unknown command; " + Help);
        }
        return true;
    }

    static bool Fail(string message)
    {
        Console.WriteLine(message);
        return false;
    }

    static (string target, string text) SplitTarget(string rest)
    {
        var parts = rest.Split(' ', 2);
        return (parts[0], parts.Length > 1 ? parts[1] : "");
    }

    static bool Matches(string text, string wanted) => text != null && string.Equals(text.Trim(), wanted, StringComparison.OrdinalIgnoreCase);

    /// <summary>The open dialogs on screen: those of the top activity (the others are behind it).</summary>
    static List<Dialog> Dialogs() =>
        Dialog.Showing.Where(d => d.Context == ActivityThread.Top || !(d.Context is Activity)).ToList();

    // ---- finding views: the open dialogs first (top one first), then the activity's content

    static IEnumerable<View> Roots()
    {
        foreach (var dialog in Enumerable.Reverse(Dialogs()))
        {
            if (dialog.ContentView != null) yield return dialog.ContentView;
            if (dialog is AlertDialog alert && alert.CustomTitle != null) yield return alert.CustomTitle;
        }
        if (ActivityThread.Top?.ContentView != null)
            yield return ActivityThread.Top.ContentView;
    }

    static IEnumerable<View> Visible(View view)
    {
        if (view.Visibility != ViewStates.Visible)
            yield break;
        yield return view;
        if (view is ViewGroup group)
            for (var i = 0; i < group.ChildCount; i++)
                foreach (var child in Visible(group.GetChildAt(i)))
                    yield return child;
    }

    /// <summary>The view named by its id (or else its text or hint); in a composite view, its first descendant that fits.</summary>
    static View Find(string name, Func<View, bool> fits)
    {
        var all = Roots().SelectMany(Visible).ToList();
        var view = all.FirstOrDefault(v => Matches(ResourceTable.NameOf("id", v.Id), name))
            ?? all.FirstOrDefault(v => v is TextView t && (Matches(t.Text, name) || Matches(t.Hint, name)));
        if (view == null || fits(view))
            return view;
        return Visible(view).FirstOrDefault(fits);
    }

    // ---- printing the screen

    static void PrintScreen()
    {
        var top = ActivityThread.Top;
        var tabs = string.Join(" ", top.ActionBar.Tabs.Select(t => t == top.ActionBar.SelectedTab ? "[" + t.Text + "]" : t.Text));
        Console.WriteLine("=== " + top.Title + " (" + top.GetType().Name + ")" + (tabs.Length > 0 ? "   tabs: " + tabs : ""));
        if (top.ContentView != null)
            PrintTree(top.ContentView);
        var menu = VisibleMenu(top).Select(i => ResourceTable.NameOf("id", i.ItemId) + " \"" + i.Title + "\"").ToList();
        if (top.ActionBar.HomeEnabled)
            menu.Insert(0, "home");
        if (menu.Count > 0)
            Console.WriteLine("  menu: " + string.Join(" | ", menu));
        foreach (var dialog in Dialogs())
            PrintDialog(dialog);
    }

    static IEnumerable<Android.Views.MenuItem> VisibleMenu(Activity activity) =>
        (activity.OptionsMenu as Android.Views.Menu)?.Items.Where(i => i.IsVisible) ?? Enumerable.Empty<Android.Views.MenuItem>();

    static void PrintDialog(Dialog dialog)
    {
        if (dialog is ProgressDialog progress)
        {
            Console.WriteLine("  [progress] " + progress.Message);
            return;
        }
        if (dialog is DatePickerDialog picker)
        {
            Console.WriteLine("  [date picker] " + picker.Date.ToString("yyyy-MM-dd") + "   (date yyyy-mm-dd to set it)");
            return;
        }
        var alert = dialog as AlertDialog;
        var title = dialog.TitleText ?? (alert?.CustomTitle == null ? null : string.Join(" ", Visible(alert.CustomTitle).Select(Describe).Where(d => d != null)));
        var message = alert?.Message?.Trim().Replace("\n", " / ");
        Console.WriteLine("  [dialog] " + string.Join(": ", new[] { title, message }.Where(t => !string.IsNullOrEmpty(t))));
        if (dialog.ContentView != null)
            PrintTree(dialog.ContentView, "    ");
        if (alert?.Items != null)
            Console.WriteLine("    items: " + string.Join("  ", alert.Items.Select((text, i) => (i + 1) + ") " + text + (i == alert.CheckedItem ? " (*)" : ""))));
        if (alert != null && alert.Buttons.Count > 0)
            Console.WriteLine("    buttons: " + string.Join("  ", alert.Buttons.Select((b, i) => (i + 1) + ") " + b.text)));
    }

    static void PrintTree(View view, string indent = "  ")
    {
        if (view.Visibility != ViewStates.Visible)
            return;
        var name = ResourceTable.NameOf("id", view.Id);
        var label = name == null ? "" : name + ": ";
        var appComposite = view is ViewGroup && view.GetType().Assembly != typeof(View).Assembly && !(view is SearchView);
        if (view is ListView list)
        {
            var count = list.Adapter?.Count ?? 0;
            Console.WriteLine(indent + label + "list, " + count + " rows");
            for (var i = 0; i < count; i++)
            {
                var row = list.Adapter.GetView(i, null, list);
                Console.WriteLine(indent + "  " + (i + 1) + ". " + (i == list.CheckedItemPosition ? "(*) " : "")
                    + string.Join(" | ", Visible(row).Select(Describe).Where(d => d != null)));
            }
        }
        else if (view is SearchView search)
            Console.WriteLine(indent + label + "search [" + search.Query + "]");
        else if (view is WebView web)
        {
            var text = Regex.Replace(Regex.Replace(web.Data ?? "", "<[^>]*>", " "), @"\s+", " ").Trim();
            Console.WriteLine(indent + label + "web \"" + (text.Length > 160 ? text.Substring(0, 160) + "…" : text) + "\"");
        }
        else if (appComposite)
        {
            var tappable = Visible(view).Any(v => v.HasClickHandler);
            Console.WriteLine(indent + label + string.Join(" ", Visible(view).Skip(1).Select(Describe).Where(d => d != null)) + (tappable ? " (tap)" : ""));
        }
        else if (view is ViewGroup group)
        {
            if (name != null && view.HasClickHandler)
                Console.WriteLine(indent + label + "(tap)");
            for (var i = 0; i < group.ChildCount; i++)
                PrintTree(group.GetChildAt(i), indent);
        }
        else
        {
            var description = Describe(view);
            if (description != null)
                Console.WriteLine(indent + label + description);
        }
    }

    /// <summary>One widget as a short text: "label", [field], [x] toggle, (button); null for a blank one.</summary>
    static string Describe(View view)
    {
        string text = null;
        switch (view)
        {
            case CompoundButton toggle:
                text = (toggle.Checked ? "[x]" : "[ ]") + (toggle.Text.Length > 0 ? " " + toggle.Text : "");
                break;
            case EditText field:
                var value = field.TransformationMethod is Android.Text.Method.PasswordTransformationMethod ? new string('*', field.Text.Length) : field.Text;
                text = "[" + value + "]" + (value.Length == 0 && !string.IsNullOrEmpty(field.Hint) ? " (" + field.Hint + ")" : "");
                break;
            case Button button:
                text = "(button) " + button.Text;
                break;
            case TextView label:
                if (label.Text.Length > 0)
                    text = "\"" + label.Text.Replace("\n", " / ") + "\"" + (label.HasClickHandler ? " (tap)" : "");
                break;
        }
        if (text != null && !view.Enabled)
            text += " (disabled)";
        return text;
    }

    static string Describe(Intent intent)
    {
        var extras = string.Join(", ", intent.ExtrasMap.Select(e => e.Key + "=" + e.Value));
        return "intent " + intent.Action + " " + intent.Data + (extras.Length > 0 ? " {" + extras + "}" : "");
    }
}
