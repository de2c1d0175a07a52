// Stand-in for the phone: starts the app's launcher activity, takes the user's commands and shows the screen as text.
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidStub;

namespace Device
{
    /// <summary>One phone running one app. Commands: tap, type, item, back, wait, screen, open, scan, photo, signin, cancel (see Run).</summary>
    public sealed partial class Phone : IDisposable
    {
        readonly Assembly app;
        readonly UiThread ui = new UiThread();

        public Phone(Assembly app, string dataDir = "device-data", bool online = true)
        {
            this.app = app;
            DataDir = Path.GetFullPath(dataDir);
            // A device used before keeps the alarms and notifications its system holds; a new one has none.
            if (!Directory.Exists(Path.Combine(DataDir, "Documents")))
            {
                Host.ClearAlarmsAndNotifications();
            }
            // HOME is the data folder; Documents is made so that SpecialFolder.Personal/MyDocuments points into it too.
            Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
            // The app's files (preferences, databases, secure storage) live in the device's data folder.
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(DataDir, ".local", "share"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(DataDir, ".config"));
            var resources = Path.Combine(Path.GetDirectoryName(app.Location) ?? AppContext.BaseDirectory, "Resources");
            Host.ResourcesDir = Directory.Exists(resources) ? resources : Path.Combine(AppContext.BaseDirectory, "Resources");
            Host.AppAssembly = app;
            Host.Online = online;
            Host.Device = ui;
            Host.Activities.Clear();
            Host.Dialogs.Clear();
            Host.Notices.Clear();
            Host.Pending = null;
            // A new start of the app: no picture-in-picture window and no receiver registered at run time.
            Host.PictureInPicture = null;
            Host.Receivers.Clear();
            lock (Host.Errors)
            {
                Host.Errors.Clear();
            }
            ui.Crash += e =>
            {
                Console.Error.WriteLine("E/AndroidRuntime: " + e);
                Host.Error(e.GetType().Name + ": " + e.Message);
            };
        }

        public string DataDir { get; }

        /// <summary>Starts the activity marked MainLauncher = true and returns the first screen.</summary>
        public string Start()
        {
            var launcher = Host.MainLauncher(app) ?? throw new InvalidOperationException("No activity has [Activity(MainLauncher = true)] in " + app.GetName().Name);
            Host.StartActivity(new Intent { ComponentType = launcher, Action = Intent.ActionMain }.AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask));
            GivePushToken();
            Settle();
            return Screen();
        }

        /// <summary>Runs one command line and returns the screen after it (with a first line when the command failed).</summary>
        public string Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return Screen();
            }
            string error = null, info = null;
            int horizon = 300, timeout = 20000;
            try
            {
                switch (parts[0])
                {
                    case "tap" when parts.Length >= 2:
                        error = ui.Invoke(() => Tap(string.Join(' ', parts.Skip(1))));
                        break;
                    case "type" when parts.Length >= 2:
                        error = ui.Invoke(() => Type(parts[1], parts.Length > 2 ? parts[2] : ""));
                        break;
                    case "item" when parts.Length == 3 && int.TryParse(parts[2], out int row):
                        error = ui.Invoke(() => Item(parts[1], row));
                        break;
                    case "slide" when parts.Length == 3 && int.TryParse(parts[2], out int value):
                        error = ui.Invoke(() => Find(parts[1]) is SeekBar bar ? (bar.Enabled ? Slide(bar, value) : $"'{parts[1]}' is disabled") : $"no slider '{parts[1]}' on the screen");
                        break;
                    case "rate" when parts.Length == 3 && float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float stars):
                        error = ui.Invoke(() => Find(parts[1]) is RatingBar stars2 ? (stars2.Enabled ? Rate(stars2, stars) : $"'{parts[1]}' is disabled") : $"no rating bar '{parts[1]}' on the screen");
                        break;
                    case "drag" when parts.Length == 3 && parts[2].Split(' ') is [var f, var t] && int.TryParse(f, out int from) && int.TryParse(t, out int to):
                        error = ui.Invoke(() => Find(parts[1]) is AndroidX.RecyclerView.Widget.RecyclerView list
                            ? (list.DragRow(from, to) ? null : $"rows {from} and {to} of '{parts[1]}' can't be dragged")
                            : $"no list '{parts[1]}' on the screen");
                        break;
                    case "scroll" when parts.Length == 2:
                        // A finger drags the list up until its last row shows.
                        error = ui.Invoke(() => Find(parts[1]) is AndroidX.RecyclerView.Widget.RecyclerView list
                            ? (list.ScrollToEnd() ? null : $"every row of '{parts[1]}' shows already")
                            : $"no list '{parts[1]}' on the screen");
                        break;
                    case "refresh" when parts.Length == 2:
                        error = ui.Invoke(() => Find(parts[1]) is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout pulled ? Pull(pulled) : $"no pull-to-refresh '{parts[1]}' on the screen");
                        break;
                    case "swipe" when parts.Length == 3 && parts[2] is "left" or "right":
                        error = ui.Invoke(() => Swipe(parts[1], parts[2] == "left"));
                        break;
                    case "back":
                        ui.Invoke(() =>
                        {
                            // A dialog that asked, closed unanswered: what awaits its answer waits for good.
                            var asked = Host.ShownDialogs.LastOrDefault() as AlertDialog;
                            Host.Back();
                            if (asked?.IsShowing == false)
                            {
                                ui.Abandon();
                            }
                        });
                        break;
                    case "wait" when parts.Length > 1 && int.TryParse(parts[1], out int seconds):
                        // Let the time pass (alarms, timers), then settle.
                        Thread.Sleep(seconds * 1000);
                        break;
                    case "wait":
                        horizon = 5000;
                        timeout = 30000;
                        break;
                    case "screen":
                        break;
                    case "open" when parts.Length == 2:
                        Open(parts[1]);
                        break;
                    case "photo":
                        error = ui.Invoke(() => Photo(string.Join(' ', parts.Skip(1))));
                        break;
                    case "cancel":
                        error = ui.Invoke(Cancel);
                        break;
                    case "signin" when parts.Length == 2:
                        error = SignIn(parts[1]);
                        break;
                    case "page" when parts.Length >= 2:
                        // The hosted web page's script calls the app's method (the chat's web front end).
                        error = Page(string.Join(' ', parts.Skip(1)));
                        break;
                    case "alarms":
                        // The alarms set on the device, by time.
                        info = ui.Invoke(() => string.Join("\n", Host.DescribeAlarms().DefaultIfEmpty("no alarm is set")));
                        break;
                    case "alarm" when parts.Length == 2 && int.TryParse(parts[1], out int alarm):
                        // The n-th alarm goes off now, as if its time had come.
                        error = ui.Invoke(() => Host.FireAlarm(alarm));
                        break;
                    case "timeset":
                        // The clock was set (the broadcast the system sends when the time or zone changes).
                        error = ui.Invoke(() => Host.Broadcast(new Intent(Intent.ActionTimeSet)));
                        break;
                    case "notification" when parts.Length == 2 && int.TryParse(parts[1], out int shown):
                        error = ui.Invoke(() => Host.TapNotification(shown));
                        break;
                    case "push":
                        // A push message for the app, as the push service delivers it.
                        error = ui.Invoke(() => Push(line.Trim().Substring(4)));
                        break;
                    case "scan" when parts.Length >= 2:
                        // The code held in front of the camera (a QR code's text).
                        error = ui.Invoke(() => Camera.Show(string.Join(' ', parts.Skip(1))) ? null : "the camera is not on");
                        break;
                    case "pip":
                        // The small picture-in-picture window: tapped open (full screen again), or its close button.
                        error = ui.Invoke(() =>
                        {
                            if (Host.PictureInPicture == null)
                            {
                                return "no picture-in-picture window";
                            }
                            if (parts.Length > 1 && parts[1] == "close")
                            {
                                Host.ClosePictureInPicture();
                            }
                            else
                            {
                                Host.ExpandPictureInPicture();
                            }
                            return null;
                        });
                        break;
                    default:
                        error = "commands: tap <id|button> [link n], type <id> <text>, item <listId> <n>, swipe <pagerId> left|right, scroll <listId>, refresh <id>, slide <id> <value>, rate <id> <stars>, drag <listId> <from> <to>, back, wait [seconds], screen, open <uri>, scan <code>, photo [name], signin <account>, cancel, alarms, alarm <n>, timeset, notification <n>, page <method> [json args], pip [close], push key=value ..., quit (<id>#n: the n-th view with that id)";
                        break;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Settle(horizon, timeout);
            return (error != null ? "? " + error + "\n" : "") + (info != null ? info + "\n" : "") + Screen();
        }

        /// <summary>A VIEW intent for a link (deep link), sent to the activity that filters for it, else to the launcher activity.</summary>
        public void Open(string uri)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)).AddFlags(ActivityFlags.NewTask);
            intent.AddCategory(Intent.CategoryBrowsable);
            intent.ComponentType = Host.FindActivity(intent) ?? Host.MainLauncher(app);
            Host.StartActivity(intent);
        }

        /// <summary>
        /// Lets the app's work settle: the UI thread idle for a short quiet time, no async void callback pending and
        /// no posted work due within horizonMillis (e.g. a splash's delayed step); at most timeoutMillis. While a dialog
        /// asks, the browser or another app is open, the app waits for the user: what awaits them is not busy.
        /// </summary>
        public bool Settle(int horizonMillis = 300, int timeoutMillis = 20000)
        {
            bool settled = ui.Settle(horizonMillis > 300 ? 500 : 300, horizonMillis, timeoutMillis,
                () => Host.SignIn != null || Host.Pending != null || Host.ShownDialogs.Any(d => d is AlertDialog));
            ui.Invoke(Host.LayoutPass);
            return settled;
        }

        string Tap(string target)
        {
            var dialog = Host.ShownDialogs.LastOrDefault();
            if (dialog is AlertDialog alert)
            {
                var button = alert.Buttons.Where(b => b.Value.IsShown).FirstOrDefault(b =>
                    target.Equals(((DialogButtonType)b.Key).ToString(), StringComparison.OrdinalIgnoreCase)
                    || target.Equals(b.Value.Text, StringComparison.OrdinalIgnoreCase)).Value;
                if (button != null)
                {
                    button.PerformClick();
                    return null;
                }
            }
            // "tap <id> <n>": the n-th link (clickable span) in a text.
            var words = target.Split(' ');
            if (words.Length == 2 && int.TryParse(words[1], out int page) && Find(words[0]) is WebView web)
            {
                return web.TapLink(page);
            }
            if (words.Length == 2 && int.TryParse(words[1], out int n) && Find(words[0]) is TextView text)
            {
                var links = Links(text);
                if (n < 0 || n >= links.Count)
                {
                    return $"'{words[0]}' has {links.Count} links";
                }
                ((Android.Text.Style.ClickableSpan)links[n].What).OnClick(text);
                return null;
            }
            // A check box or radio button made in code has no id (or a number of its own): "tap <its text>" (the top dialog's first).
            var view = Find(target) ?? Roots().Reverse().SelectMany(All).OfType<CompoundButton>().FirstOrDefault(c => c.IsShown && ResourceTable.Name(c.Id) == null && c.Text == target);
            if (view == null)
            {
                return $"no view '{target}' on the screen";
            }
            if (!view.Enabled)
            {
                return $"'{target}' is disabled";
            }
            view.PerformClick();
            return null;
        }

        static string Rate(RatingBar bar, float stars)
        {
            bar.Rate(stars);
            return null;
        }

        static string Pull(AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout pulled)
        {
            pulled.Pull();
            return null;
        }

        static string Slide(SeekBar bar, int value)
        {
            bar.Slide(value);
            return null;
        }

        /// <summary>A swipe across a pager: to the left shows the next page, to the right the previous one; at either end it stays.</summary>
        string Swipe(string target, bool toNext)
        {
            if (Find(target) is not AndroidX.ViewPager.Widget.ViewPager pager)
            {
                return $"no pager '{target}' on the screen";
            }
            pager.Swipe(toNext ? 1 : -1);
            return null;
        }

        string Type(string target, string text)
        {
            if (Find(target) is not TextView view)
            {
                return $"no text field '{target}' on the screen";
            }
            if (!view.Enabled)
            {
                return $"'{target}' is disabled";
            }
            view.Text = text;
            return null;
        }

        string Item(string target, int row)
        {
            if (target == "dialog" && Host.ShownDialogs.LastOrDefault() is AlertDialog { Items: not null } alert)
            {
                if (row < 0 || row >= alert.Items.Length)
                {
                    return $"the dialog has {alert.Items.Length} rows";
                }
                alert.ClickItem(row);
                return null;
            }
            if (Find(target) is AndroidX.RecyclerView.Widget.RecyclerView recycler)
            {
                // A tap on a recycler's row goes to the row's first view that takes taps.
                if (row < 0 || row >= ((ViewGroup)recycler).ChildCount)
                {
                    return $"'{target}' has {((ViewGroup)recycler).ChildCount} rows";
                }
                var tappable = All(recycler.GetChildAt(row)).FirstOrDefault(v => v.IsShown && v.HasOnClickListeners);
                if (tappable == null)
                {
                    return $"row {row} of '{target}' takes no taps";
                }
                tappable.PerformClick();
                return null;
            }
            if (Find(target) is not AdapterView list)
            {
                return $"no list '{target}' on the screen";
            }
            if (row < 0 || row >= list.Count)
            {
                return $"'{target}' has {list.Count} rows";
            }
            list.PerformItemClick(list.Rows()[row], row, list.RawAdapter.GetItemId(row));
            return null;
        }

        /// <summary>A shown view by id name, in the top dialog first, then in the activity.</summary>
        View Find(string idName)
        {
            // "id#n": the n-th (from 0) shown view with that id, e.g. the same field in the rows of a list.
            int skip = 0, hash = idName.LastIndexOf('#');
            if (hash > 0 && int.TryParse(idName.Substring(hash + 1), out skip))
            {
                idName = idName.Substring(0, hash);
            }
            foreach (var root in Roots().Reverse())
            {
                // A view made in code has no id: its class name stands for it (e.g. "EditText#1").
                var found = All(root).Where(v => v.IsShown && (v.Id != 0 ? ResourceTable.Name(v.Id) == idName : v.GetType().Name == idName)).Skip(skip).FirstOrDefault();
                if (found != null)
                {
                    return found;
                }
                if (Host.ShownDialogs.Any())
                {
                    break;
                }
            }
            return null;
        }

        IEnumerable<View> Roots()
        {
            if (Host.Top != null)
            {
                yield return Host.Top.Window.DecorView;
            }
            foreach (var popup in Host.ShownPopups)
            {
                yield return popup.ContentView;
            }
            foreach (var dialog in Host.ShownDialogs)
            {
                yield return dialog.Window.DecorView;
            }
        }

        static IEnumerable<View> All(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (var child in Uncovered(group))
                {
                    foreach (var v in All(child))
                    {
                        yield return v;
                    }
                }
            }
        }

        /// <summary>
        /// A group's children that can be seen: in a frame, a shown child filling the whole frame (a fragment's page added
        /// on top) covers the children before it.
        /// </summary>
        static IEnumerable<View> Uncovered(ViewGroup group)
        {
            int first = 0;
            if (group is FrameLayout)
            {
                for (int i = group.ChildCount - 1; i > 0; i--)
                {
                    var c = group.GetChildAt(i);
                    if (c.Visibility == ViewStates.Visible && c.LayoutParameters is { Width: ViewGroup.LayoutParams.MatchParent, Height: ViewGroup.LayoutParams.MatchParent })
                    {
                        first = i;
                        break;
                    }
                }
            }
            for (int i = first; i < group.ChildCount; i++)
            {
                yield return group.GetChildAt(i);
            }
        }

        /// <summary>The screen as text: activity, its shown views, dialogs, toasts and crashes since the last screen.</summary>
        public string Screen() => ui.Invoke(() =>
        {
            var sb = new StringBuilder();
            var top = Host.Top;
            sb.AppendLine(top == null ? "== (no screen: the app is closed) ==" : "== " + top.GetType().Name + (top.RequestedOrientation == Android.Content.PM.ScreenOrientation.Landscape ? " (landscape)" : "") + " ==");
            if (top != null)
            {
                Describe(top.Window.DecorView, sb, "  ");
            }
            foreach (var popup in Host.ShownPopups)
            {
                sb.AppendLine("  [popup]");
                Describe(popup.ContentView, sb, "    ");
            }
            foreach (var dialog in Host.ShownDialogs)
            {
                sb.AppendLine("  [dialog]" + (dialog.Title != null ? " " + dialog.Title : ""));
                if ((dialog as AlertDialog)?.Message is string message)
                {
                    sb.AppendLine("    " + message);
                }
                Describe(dialog.Window.DecorView, sb, "    ");
                if (dialog is AlertDialog alert)
                {
                    for (int i = 0; i < (alert.Items?.Length ?? 0); i++)
                    {
                        sb.AppendLine($"    [{i}] {alert.Items[i]}");
                    }
                    var buttons = alert.Buttons.Where(b => b.Value.IsShown).OrderByDescending(b => b.Key).Select(b => $"{((DialogButtonType)b.Key).ToString().ToLowerInvariant()} \"{b.Value.Text}\"");
                    if (buttons.Any())
                    {
                        sb.AppendLine("    buttons: " + string.Join(" | ", buttons));
                    }
                }
            }
            if (Host.PictureInPicture is Activity pip)
            {
                // The small window of a player that went to picture-in-picture: what it plays.
                var player = All(pip.Window.DecorView).FirstOrDefault(v => v.IsShown && v is WebView or VideoView);
                sb.AppendLine("  [picture-in-picture] " + pip.GetType().Name + (player != null ? ": " + Line(player) : "") + "  (pip: open it, pip close: close it)");
            }
            foreach (var notification in Host.DescribeNotifications())
            {
                sb.AppendLine("  " + notification);
            }
            foreach (var notice in Host.Notices)
            {
                sb.AppendLine("  " + notice);
            }
            if (Host.Pending != null)
            {
                sb.AppendLine("  [another app is open: " + Host.Pending.Intent.Action + "] answer with: photo [name] | cancel");
            }
            if (Host.SignIn != null)
            {
                sb.AppendLine("  [the browser is open: " + Host.SignIn.Url + "] answer with: signin <account> | cancel");
            }
            Host.Notices.Clear();
            lock (Host.Errors)
            {
                foreach (var error in Host.Errors)
                {
                    sb.AppendLine("  ! crash: " + error);
                }
                Host.Errors.Clear();
            }
            return sb.ToString().TrimEnd();
        });

        static void Describe(View view, StringBuilder sb, string indent)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = Line(view);
            if (line != null)
            {
                sb.AppendLine(indent + line);
            }
            if (view is AdapterView list)
            {
                var rows = list.Rows();
                for (int i = 0; i < rows.Count; i++)
                {
                    sb.AppendLine($"{indent}  [{i}] {string.Join(" | ", ViewText.Texts(rows[i]))}");
                }
            }
            else if (view is AndroidX.RecyclerView.Widget.RecyclerView recycler)
            {
                // A recycler's rows are its children, all of them (not only those on the phone's screen): shown like a
                // list's rows, with the inputs they hold.
                for (int i = 0; i < ((ViewGroup)recycler).ChildCount; i++)
                {
                    var row = recycler.GetChildAt(i);
                    sb.AppendLine($"{indent}  [{i}] {string.Join(" | ", ViewText.Texts(row))}");
                    foreach (var input in All(row).Where(v => v.IsShown && v is EditText or CompoundButton or AdapterView or SeekBar))
                    {
                        Describe(input, sb, indent + "      ");
                    }
                }
            }
            else if (view is ViewGroup group && view is not WebView)
            {
                foreach (var child in Uncovered(group))
                {
                    Describe(child, sb, indent);
                }
            }
        }

        static string Line(View view)
        {
            var name = view.Id != 0 ? ResourceTable.Name(view.Id) : null;
            string detail = view switch
            {
                CompoundButton c => (c.Checked ? "[x] " : "[ ] ") + Quote(c.Text),
                EditText e => Quote(e.Text) + (e.Text.Length == 0 && (e.Hint ?? (e.Parent as Google.Android.Material.TextField.TextInputLayout)?.Hint) is string hint ? " (hint: " + hint + ")" : "") + (e.Error != null ? " (error: " + e.Error + ")" : ""),
                TextView t when t.Text.Length == 0 && t.Hint != null => Quote(t.Text) + " (hint: " + t.Hint + ")",
                TextView t when name != null || t.Text.Length > 0 => Quote(t.Text),
                ImageView i when name != null || (i.Parent as View)?.Id == Android.Resource.Id.Content => i.ImageSource ?? "(no image)",
                VideoView v => v.ScreenText,
                SeekBar b => $"{b.Progress} (of {b.Min}..{b.Max})",
                RatingBar r => $"{r.Rating:0.#} of {r.NumStars} stars",
                ProgressBar => "(busy)",
                WebView w => w.ScreenText,
                Spinner s => Quote(s.SelectedItem?.ToString() ?? "") + $" (of {s.Count} rows)",
                AdapterView a => a.Count + " rows",
                AndroidX.RecyclerView.Widget.RecyclerView r => ((ViewGroup)r).ChildCount + " rows",
                _ when view.HasOnClickListeners => "(tappable)",
                _ => null,
            };
            if (detail == null)
            {
                return null;
            }
            if (view is TextView linked && Links(linked) is { Count: > 0 } links)
            {
                detail += " links: " + string.Join(" ", links.Select((l, i) => $"[{i}] \"{linked.Text.Substring(l.Start, l.End - l.Start)}\""));
            }
            bool interactive = view is Button || view is EditText || view.HasOnClickListeners;
            return $"{name ?? "-"} ({view.GetType().Name}): {detail}" + (interactive && !view.Enabled ? " [disabled]" : "");
        }

        static List<(Java.Lang.Object What, int Start, int End)> Links(TextView view) =>
            (view.TextFormatted as Android.Text.SpannableString)?.Spans.Where(s => s.What is Android.Text.Style.ClickableSpan).OrderBy(s => s.Start).ToList()
            ?? new List<(Java.Lang.Object, int, int)>();

        static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";

        public void Dispose()
        {
            ui.Dispose();
            if (Host.Device == ui)
            {
                Host.Device = null;
            }
        }
    }
}
