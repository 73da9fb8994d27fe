// Stand-in for the phone's screen and touch: a text screen on the console. It prints the page on
// screen (tabs, navigation title, toolbar items, labels, buttons, entries, switches, images with
// their source and rotation, plots, list and table rows through their templates and cells) and, on
// top, what Stubs.Phone shows (dialogs, the overlay, toasts, the snackbar), whenever it changes.
// The lines it reads touch the screen as a finger would, through the controls' own events,
// commands and renderers; "unit ...", "bluetooth ..." and "gps ..." lines go to those stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
    public static class Screen
    {
        public const string Help =
            "tap N | type N TEXT | toggle N | tab NAME | back | press BUTTON | choose N | input N TEXT | cancel | overlay | snackbar\n" +
            "unit engine RPM | unit engine off | unit vacuum 0-200 | bluetooth on|off | gps KM/H | show | help | quit";

        private static readonly List<Touchable> Targets = new List<Touchable>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TabbedPage, global::Android.Views.ViewGroup> TabRenderers = new System.Runtime.CompilerServices.ConditionalWeakTable<TabbedPage, global::Android.Views.ViewGroup>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ListView, ListCells> Cells = new System.Runtime.CompilerServices.ConditionalWeakTable<ListView, ListCells>();
        private static string _shown;
        private static bool _untouchable;

        // Reads lines until "quit" or the end of input; prints the screen whenever it changes.
        public static void Run(TextReader input, TextWriter output)
        {
            output.WriteLine(Help);
            using (new Timer(_ => Refresh(output, false), null, 500, 500))
            {
                string line;
                while ((line = input.ReadLine()) != null && line.Trim() != "quit")
                {
                    try
                    {
                        output.WriteLine(Do(line.Trim()));
                    }
                    catch (Exception e)
                    {
                        output.WriteLine("! " + e.Message);
                    }
                    Refresh(output, line.Trim() == "show");
                }
            }
        }

        private static void Refresh(TextWriter output, bool always)
        {
            string text = MainLooper.Send(Draw);
            lock (Targets)
            {
                if (always || text != _shown)
                {
                    _shown = text;
                    output.WriteLine(text);
                }
            }
        }

        // One command line; returns what it did.
        public static string Do(string line)
        {
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : string.Empty;
            string rest = line.Length > command.Length ? line.Substring(command.Length).Trim() : string.Empty;
            PhoneDialog dialog = Phone.Dialogs.LastOrDefault();
            switch (command)
            {
                case "":
                case "show":
                    return string.Empty;
                case "help":
                    return Help;
                case "tap":
                    MainLooper.Send(() => Target(words).Tap());
                    return "tapped " + words[1];
                case "type":
                    MainLooper.Send(() => Target(words).Type(words.Length > 2 ? words[2] : string.Empty));
                    return "typed into " + words[1];
                case "toggle":
                    MainLooper.Send(() => Target(words).Toggle());
                    return "toggled " + words[1];
                case "tab":
                    MainLooper.Send(() => ShowTab(rest));
                    return "tab " + rest;
                case "back":
                    MainLooper.Send(() =>
                    {
                        if (dialog != null)
                        {
                            dialog.Cancel();
                        }
                        else
                        {
                            // If no page handles the back button, nothing further happens here,
                            // whereas on Android the activity would then get the press and by
                            // default close.
                            Application.Current.MainPage.SendBackButtonPressed();
                        }
                    });
                    return "back";
                case "press":
                    NeedDialog(dialog).Press(rest);
                    return "pressed " + rest;
                case "choose":
                    NeedDialog(dialog).Choose(int.Parse(words[1]));
                    return "chose " + words[1];
                case "input":
                    NeedDialog(dialog).Type(int.Parse(words[1]), words.Length > 2 ? words[2] : string.Empty);
                    return "input " + words[1];
                case "cancel":
                    NeedDialog(dialog).Cancel();
                    return "cancelled";
                case "overlay":
                    Phone.Overlay?.Tap();
                    return "tapped the overlay";
                case "snackbar":
                    Phone.Snackbar?.TapAction();
                    return "tapped the snackbar";
                case "unit":
                    return UnitCommand(words);
                case "bluetooth":
                    Radio.SetBluetooth(rest == "on");
                    return "bluetooth " + rest;
                case "gps":
                    Gps.Speed = double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) / 3.6;
                    return "gps " + rest + " km/h";
            }
            return "? " + Help;
        }

        private static string UnitCommand(string[] words)
        {
            Unit unit = UnitPeripheral.InRange.Unit;
            string value = words.Length > 2 ? words[2] : string.Empty;
            if (words.Length > 1 && words[1] == "engine")
            {
                unit.SetEngine(value == "off" ? 0 : int.Parse(value));
                return unit.IsRunning ? "engine at " + unit.EngineRPM + " rpm" : "engine off";
            }
            if (words.Length > 1 && words[1] == "vacuum")
            {
                unit.ManifoldPressure = Math.Max(0, Math.Min(200, int.Parse(value)));
                return "vacuum " + unit.ManifoldPressure;
            }
            return "? unit engine RPM | unit engine off | unit vacuum 0-200";
        }

        private static PhoneDialog NeedDialog(PhoneDialog dialog)
        {
            if (dialog == null)
            {
                throw new InvalidOperationException("no dialog is open");
            }
            return dialog;
        }

        private static Touchable Target(string[] words)
        {
            lock (Targets)
            {
                int number = words.Length > 1 ? int.Parse(words[1]) : 0;
                if (number < 1 || number > Targets.Count)
                {
                    throw new InvalidOperationException("no [" + number + "] on the screen");
                }
                return Targets[number - 1];
            }
        }

        private static void ShowTab(string name)
        {
            for (Page page = Application.Current.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                if (page is TabbedPage tabs)
                {
                    tabs.CurrentPage = tabs.Children.First(p => string.Equals(p.Title, name, StringComparison.OrdinalIgnoreCase));
                    return;
                }
            }
            throw new InvalidOperationException("no tabs on the screen");
        }

        // Draws the screen as text and numbers what can be touched.
        private static string Draw()
        {
            var text = new StringBuilder("=====\n");
            lock (Targets)
            {
                Targets.Clear();
                var toolbar = new List<ToolbarItem>();
                Page page = Application.Current?.MainPage;
                for (; page is IPageContainer<Page> container; page = container.CurrentPage)
                {
                    toolbar.AddRange(page.ToolbarItems);
                    if (page is TabbedPage tabs && TabBarShown(tabs))
                    {
                        text.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? "[" + p.Title + "]" : p.Title)));
                    }
                    if (page is NavigationPage navigation && navigation.StackDepth > 1)
                    {
                        text.AppendLine("< back");
                    }
                }
                if (page != null)
                {
                    toolbar.AddRange(page.ToolbarItems);
                    text.AppendLine("# " + page.Title);
                    foreach (ToolbarItem item in toolbar)
                    {
                        Add(text, 0, "(" + item.Text + ")", new Touchable { Tap = () => ((IMenuItemController)item).Activate() });
                    }
                    if (page is ContentPage content)
                    {
                        DrawView(text, content.Content, 0);
                    }
                }
                foreach (PhoneDialog dialog in Phone.Dialogs)
                {
                    text.AppendLine("+ dialog: " + dialog);
                }
                if (Phone.Overlay != null)
                {
                    text.AppendLine("+ overlay: " + Phone.Overlay + (Phone.Overlay.CanTap ? " (tap: overlay)" : string.Empty));
                }
                foreach (PhoneToast toast in Phone.Toasts)
                {
                    text.AppendLine("+ toast: " + toast);
                }
                if (Phone.Snackbar != null)
                {
                    text.AppendLine("+ snackbar: " + Phone.Snackbar);
                }
            }
            return text.ToString().TrimEnd();
        }

        // The tab bar as the tabbed page's renderer shows it (a renderer may hide it).
        private static bool TabBarShown(TabbedPage tabs)
        {
            var renderer = TabRenderers.GetValue(tabs, page =>
            {
                var made = Registrar.Registered.GetHandlerForObject<IRegisterable>(page, Phone.Activity) as IElementRenderer;
                made?.SetElement(page);
                return made as global::Android.Views.ViewGroup;
            });
            var bar = renderer?.Descendants().OfType<global::Android.Support.Design.Widget.TabLayout>().FirstOrDefault();
            return bar == null || bar.Visibility == global::Android.Views.ViewStates.Visible;
        }

        private static void Add(StringBuilder text, int depth, string line, Touchable target)
        {
            if (target != null && !_untouchable)
            {
                Targets.Add(target);
                line = "[" + Targets.Count + "] " + line;
            }
            text.Append(' ', 2 * depth).AppendLine(line);
        }

        private static Touchable Tapping(View view)
        {
            TapGestureRecognizer tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            // Only the first tap recognizer is used, and it fires on a single tap whatever its
            // NumberOfTapsRequired, whereas on a device a recognizer that needs two taps waits for
            // a double tap.
            return tap == null ? null : new Touchable { Tap = () => tap.SendTapped(view) };
        }

        private static void DrawView(StringBuilder text, View view, int depth)
        {
            if (view == null || !view.IsVisible)
            {
                return;
            }
            switch (view)
            {
                case Label label:
                    string labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                    {
                        Add(text, depth, labelText.Trim(), Tapping(label));
                    }
                    return;
                case Button button:
                    Add(text, depth, "(" + (string.IsNullOrEmpty(button.Text) && button.ImageSource != null ? Source(button.ImageSource) : button.Text) + (button.IsEnabled ? string.Empty : ", disabled") + ")",
                        button.IsEnabled ? new Touchable { Tap = button.SendClicked } : null);
                    return;
                case ImageButton imageButton:
                    Add(text, depth, "(" + Source(imageButton.Source) + ")", new Touchable { Tap = imageButton.SendClicked });
                    return;
                case Entry entry:
                    // The whole text is set at once and Completed is raised right after, while a
                    // real keyboard changes Text key by key and raises Completed only on the
                    // return key.
                    Add(text, depth, "{" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? string.Empty).Length) : entry.Text) + "}",
                        entry.IsEnabled ? new Touchable { Type = value => { entry.Text = value; entry.SendCompleted(); } } : null);
                    return;
                case Switch toggle:
                    Add(text, depth, "<" + (toggle.IsToggled ? "on" : "off") + ">",
                        toggle.IsEnabled ? new Touchable { Toggle = () => toggle.IsToggled = !toggle.IsToggled } : null);
                    return;
                case Image image:
                    Add(text, depth, "image " + Source(image.Source) + (Math.Abs(image.Rotation) > 0.5 ? " rotated " + image.Rotation.ToString("0") : string.Empty), Tapping(image));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Add(text, depth, "(busy)", null);
                    }
                    return;
                case PlotView plot:
                    DrawPlot(text, plot, depth);
                    return;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                    {
                        // A rough reading of the HTML rather than a browser: the head is dropped,
                        // rows break at row ends and line breaks, cells are separated by bars and
                        // all other tags vanish, and a URL source shows nothing.
                        string body = Regex.Replace(html.Html ?? string.Empty, "<head>.*</head>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        foreach (string row in Regex.Split(body, "</tr>|</thead>|<br */?>", RegexOptions.IgnoreCase))
                        {
                            string cells = Regex.Replace(Regex.Replace(row, "</t[dh]>", " | ", RegexOptions.IgnoreCase), "<[^>]*>|&nbsp;", " ");
                            cells = Regex.Replace(cells, "\\s+", " ").Trim(' ', '|');
                            if (cells.Length > 0)
                            {
                                Add(text, depth, cells, null);
                            }
                        }
                    }
                    return;
                case ListView list:
                    DrawList(text, list, depth);
                    return;
                case TableView table:
                    DrawTable(text, table, depth);
                    return;
                case ScrollView scroll:
                    DrawView(text, scroll.Content, depth);
                    return;
                case ContentView contentView:
                    DrawChildren(text, contentView, contentView.Content == null ? new View[0] : new[] { contentView.Content }, depth);
                    return;
                case Layout<View> layout:
                    DrawChildren(text, layout, layout.Children, depth);
                    return;
                case Layout other:
                    DrawChildren(text, other, other.Children.OfType<View>(), depth);
                    return;
            }
        }

        private static void DrawChildren(StringBuilder text, View parent, IEnumerable<View> children, int depth)
        {
            Touchable tap = Tapping(parent);
            if (tap != null)
            {
                Add(text, depth, "(tap)", tap);
                depth++;
            }
            foreach (View child in children.ToList())
            {
                DrawView(text, child, depth);
            }
        }

        private static void DrawPlot(StringBuilder text, PlotView plot, int depth)
        {
            if (plot.Model == null)
            {
                return;
            }
            Add(text, depth, "plot " + plot.Model.Title, null);
            // Only DataPointSeries points are printed, so bar and pie series and the axes, which a
            // real PlotView draws, do not appear.
            foreach (DataPointSeries series in plot.Model.Series.OfType<DataPointSeries>())
            {
                Add(text, depth + 1, (series.Title ?? "series") + ": " + string.Join(" ", series.Points.Select(p => "(" + p.X.ToString("0.#") + ", " + p.Y.ToString("0.#") + ")")), null);
            }
        }

        // A row's cell is made from the list's template once per item, as a list keeps the cells
        // on screen, and made anew after a reset of its items (a Clear), as Android's adapter does.
        private static void DrawList(StringBuilder text, ListView list, int depth)
        {
            ListCells kept = Cells.GetOrCreateValue(list);
            if (kept.Source != list.ItemsSource)
            {
                kept.Source = list.ItemsSource;
                kept.Reset = true;
                if (list.ItemsSource is System.Collections.Specialized.INotifyCollectionChanged changing)
                {
                    changing.CollectionChanged += (sender, e) => kept.Reset |= sender == kept.Source && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset;
                }
            }
            Dictionary<object, Cell> cells = kept.ByItem;
            if (kept.Reset)
            {
                kept.Reset = false;
                cells.Clear();
            }
            // Items are drawn flat: with IsGroupingEnabled each group becomes one row made from
            // the item template, and the list's header and footer are not drawn, unlike a real
            // ListView.
            List<object> items = (list.ItemsSource ?? new object[0]).Cast<object>().ToList();
            foreach (object gone in cells.Keys.Except(items).ToList())
            {
                cells.Remove(gone);
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (!cells.TryGetValue(items[i], out Cell cell))
                {
                    DataTemplate template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(items[i], list) : list.ItemTemplate;
                    cell = template == null ? new TextCell { Text = items[i]?.ToString() } : (Cell)template.CreateContent();
                    cell.BindingContext = items[i];
                    cell.Parent = list;
                    cells[items[i]] = cell;
                }
                int index = i;
                DrawCell(text, cell, depth, () => list.NotifyRowTapped(index, cell));
            }
        }

        private static void DrawTable(StringBuilder text, TableView table, int depth)
        {
            var model = ((ITableViewController)table).Model;
            for (int section = 0; section < model.GetSectionCount(); section++)
            {
                string title = model.GetSectionTitle(section);
                if (!string.IsNullOrEmpty(title))
                {
                    Add(text, depth, "-- " + title, null);
                }
                for (int row = 0; row < model.GetRowCount(section); row++)
                {
                    var cell = (Cell)model.GetItem(section, row);
                    int s = section, r = row;
                    DrawCell(text, cell, depth + 1, () => model.RowSelected(s, r));
                }
            }
        }

        // A row: a renderer's native view takes the touch when it handles clicks, else the list. A
        // disabled row takes none, nor does anything in its view (Android's cell container
        // intercepts the touch).
        private static void DrawCell(StringBuilder text, Cell cell, int depth, Action rowTapped)
        {
            if (!cell.IsEnabled)
            {
                rowTapped = null;
            }
            Action tap = rowTapped == null ? (Action)null : () =>
            {
                var renderer = Registrar.Registered.GetHandlerForObject<IRegisterable>(cell) as ICellRenderer;
                global::Android.Views.View native = renderer?.GetCell(cell, null, null, Phone.Activity);
                if (native != null && native.HasClickHandlers)
                {
                    native.PerformClick();
                }
                else
                {
                    rowTapped();
                }
            };
            switch (cell)
            {
                case SwitchCell switchCell:
                    Add(text, depth, switchCell.Text + " <" + (switchCell.On ? "on" : "off") + ">", new Touchable { Toggle = () => switchCell.On = !switchCell.On });
                    return;
                case EntryCell entryCell:
                    // As with an Entry, the text arrives whole and Completed follows at once.
                    Add(text, depth, entryCell.Label + " {" + entryCell.Text + "}", new Touchable { Type = value => { entryCell.Text = value; entryCell.SendCompleted(); } });
                    return;
                case TextCell textCell:
                    Add(text, depth, textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? string.Empty : " - " + textCell.Detail), tap == null ? null : new Touchable { Tap = tap });
                    return;
                case ViewCell viewCell:
                    Add(text, depth, cell.IsEnabled ? "row" : "row, disabled", tap == null ? null : new Touchable { Tap = tap });
                    bool untouchable = _untouchable;
                    _untouchable |= !cell.IsEnabled;
                    DrawView(text, viewCell.View, depth + 1);
                    _untouchable = untouchable;
                    return;
            }
        }

        private static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case null:
                    return "(none)";
            }
            return source.ToString();
        }

        // The cells a list keeps, by item, and whether its items were reset since the last draw.
        private sealed class ListCells
        {
            public object Source;
            public bool Reset;
            public readonly Dictionary<object, Cell> ByItem = new Dictionary<object, Cell>();
        }

        private sealed class Touchable
        {
            public Action Tap = () => throw new InvalidOperationException("this cannot be tapped");
            public Action<string> Type = _ => throw new InvalidOperationException("this takes no text");
            public Action Toggle = () => throw new InvalidOperationException("this cannot be toggled");
        }
    }
}
