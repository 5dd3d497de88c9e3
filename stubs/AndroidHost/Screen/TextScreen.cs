// Stand-in for the Xamarin.Forms Android renderers: a text screen. It prints the page on top (the
// open popup, else the flyout's detail page, or the flyout menu while it is open) with its title,
// toolbar items, labels, entries, switches, buttons and list, table and tab items, numbering what
// can be tapped or typed into, and runs the typed commands on it. Like the renderers, it sends
// Appearing and Disappearing when the page in front changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost.Headless;
using EvbeVo.v2.Client.Controls.Canvas;
using EvbeVo.v2.Client.Controls.LayoutAnnotation;
using EvbeVo.v2.Client.Extensions.Icons;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace AndroidHost.Screen
{
    /// <summary>
    /// Prints the page in front as text lines and turns typed lines into the taps, text and
    /// selections that would come from touch. Show goes down from the popup stack or the main page,
    /// through modal, flyout, navigation and tab pages, to one page. Render and Walk then fill
    /// mLines and mNewTargets, and mTargets is replaced only after that, so a typed number always
    /// refers to the last screen printed. Queued dialogs take typed lines before any command.
    /// Settle and Pump run the main-thread queue and send Disappearing and Appearing whenever the
    /// page in front changes.
    /// </summary>
    public class TextScreen
    {
        public const string cHelp = "commands: tap <number or text>, type <number> <text>, back, menu, scan <code>, show, quit";

        // The app's icons are font glyphs; the screen names them.
        static readonly Dictionary<char, string> sIconNames = FontAwesomeCollection.SolidIcons
            .Concat(FontAwesomeCollection.RegularIcons).Concat(FontAwesomeCollection.BrandIcons).Concat(MaterialCollection.Icons)
            .GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);

        static readonly MethodInfo sCellTapped = typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic);

        readonly TextWriter mOut;
        readonly object mLock = new object();
        readonly List<TextDialog> mDialogs = new List<TextDialog>();
        List<Target> mTargets = new List<Target>();
        List<string> mLines;
        List<Target> mNewTargets;
        int mBusy;
        InputView mFocused;
        Page mAppeared;
        Page mModal;

        public TextScreen(TextWriter output)
        {
            mOut = output;
            Current = this;
        }

        public static TextScreen Current { get; private set; }

        /// <summary>The head's back key (MainActivity.OnBackPressed).</summary>
        public Func<Task> BackPressed { get; set; }

        /// <summary>The head's scanner input when no camera scanner is on the page.</summary>
        public Action<string> KeyWedgeScan { get; set; }

        /// <summary>Errors that reach the main loop, which on Android the runtime hands to the app's handler.</summary>
        public Action<Exception> UnhandledException { get; set; }

        public bool IsClosed { get; private set; }

        public bool IsBusy => Volatile.Read(ref mBusy) > 0;

        public bool HasDialog
        {
            get { lock (mLock) return mDialogs.Count > 0; }
        }

        public void Print(string line)
        {
            lock (mLock) mOut.WriteLine(line);
        }

        public void Close() => IsClosed = true;

        public void BusyChanged(int delta) => Interlocked.Add(ref mBusy, delta);

        public InputView FocusedInput() => mFocused;

        // ---- Dialogs: the first one waiting takes the next line.

        public void ShowDialog(TextDialog dialog)
        {
            lock (mLock)
            {
                mDialogs.Add(dialog);
                if (mDialogs.Count == 1)
                    PrintDialog(dialog);
            }
        }

        public void DismissDialog(TextDialog dialog)
        {
            lock (mLock)
            {
                var first = mDialogs.FirstOrDefault() == dialog;
                if (mDialogs.Remove(dialog) && first && mDialogs.Count > 0)
                    PrintDialog(mDialogs[0]);
            }
        }

        void PrintDialog(TextDialog dialog)
        {
            mOut.WriteLine("--- dialog ---");
            mOut.WriteLine(dialog.Text);
        }

        // ---- The main loop.

        /// <summary>
        /// Runs the work queued on the main thread; an error in it is reported and the loop goes on.
        /// </summary>
        public int Pump()
        {
            var count = 0;
            while (true)
            {
                try
                {
                    count += MainThreadLoop.RunPending();
                    return count;
                }
                catch (Exception ex)
                {
                    count++;
                    Print($"(error) {ex.GetBaseException().Message}");
                    UnhandledException?.Invoke(ex);
                }
            }
        }

        /// <summary>
        /// Pumps until the app is quiet (nothing ran on the main thread for a second, time for the work
        /// it awaits on other threads, and nothing shows as busy), a dialog waits for an answer, or the
        /// limit has passed.
        /// </summary>
        public void Settle(int quietMilliseconds = 1000, int limitSeconds = 120)
        {
            var end = DateTime.UtcNow.AddSeconds(limitSeconds);
            var start = DateTime.UtcNow;
            var busy = new Queue<DateTime>();
            while (DateTime.UtcNow < end && !IsClosed)
            {
                var now = DateTime.UtcNow;
                if (Pump() > 0 || SendAppearing() || IsBusy)
                    busy.Enqueue(now);
                while (busy.Count > 0 && (now - busy.Peek()).TotalMilliseconds > quietMilliseconds)
                    busy.Dequeue();
                // A clock on the screen (a timer ticking each second) leaves a few busy moments in
                // every window: that still counts as quiet.
                if (HasDialog || ((now - start).TotalMilliseconds > quietMilliseconds && busy.Count <= 3))
                    return;
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The page in front got covered or uncovered: Disappearing and Appearing, as the renderers send.
        /// </summary>
        bool SendAppearing()
        {
            var page = Leaf(Application.Current?.MainPage, false, null);
            if (page == mAppeared)
                return false;
            var old = mAppeared;
            mAppeared = page;
            old?.SendDisappearing();
            page?.SendAppearing();
            return true;
        }

        /// <summary>
        /// A line typed: the answer to the waiting dialog, else a command.
        /// </summary>
        public void Execute(string line)
        {
            TextDialog dialog;
            lock (mLock) dialog = mDialogs.FirstOrDefault();
            if (dialog != null)
            {
                if (dialog.Answer(line))
                    DismissDialog(dialog);
                else
                    Print("(no answer to the dialog; try again)");
                return;
            }

            var text = line.Trim();
            var space = text.IndexOf(' ');
            var command = (space < 0 ? text : text.Substring(0, space)).ToLowerInvariant();
            var argument = space < 0 ? string.Empty : text.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "":
                    case "show":
                        break;
                    case "tap":
                        Tap(argument);
                        break;
                    case "type":
                        Type(argument);
                        break;
                    case "back":
                        Back();
                        break;
                    case "menu":
                        Menu();
                        break;
                    case "scan":
                        Scan(argument);
                        break;
                    case "quit":
                        Close();
                        break;
                    default:
                        Print("(" + cHelp + ")");
                        break;
                }
            }
            catch (Exception ex)
            {
                Print($"(error) {ex.GetBaseException().Message}");
                UnhandledException?.Invoke(ex);
            }
        }

        Target Find(string argument)
        {
            if (int.TryParse(argument, out var number))
                return number >= 1 && number <= mTargets.Count ? mTargets[number - 1] : null;
            var text = argument.Trim();
            return mTargets.FirstOrDefault(t => string.Equals(t.Text.Trim('<', '>', ' '), text, StringComparison.OrdinalIgnoreCase))
                ?? mTargets.FirstOrDefault(t => t.Text.Trim('<', '>', ' ').StartsWith(text, StringComparison.OrdinalIgnoreCase))
                ?? mTargets.FirstOrDefault(t => t.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        void Tap(string argument)
        {
            var target = Find(argument);
            if (target == null)
                Print($"(nothing to tap: {argument})");
            else if (!target.Enabled)
                Print($"([{target.Number}] is disabled)");
            else if (target.Tap == null)
                Print($"(can't tap [{target.Number}]; type into it)");
            else
                target.Tap();
        }

        void Type(string argument)
        {
            var space = argument.IndexOf(' ');
            var which = space < 0 ? argument : argument.Substring(0, space);
            var text = space < 0 ? string.Empty : argument.Substring(space + 1);
            var target = int.TryParse(which, out var number) && number >= 1 && number <= mTargets.Count ? mTargets[number - 1] : null;
            if (target == null)
                Print($"(no field {which})");
            else if (!target.Enabled)
                Print($"([{target.Number}] is disabled)");
            else if (target.Type == null)
                Print($"(can't type into [{target.Number}])");
            else
                target.Type(text);
        }

        void Back()
        {
            if (Application.Current?.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return;
            }
            Observe(BackPressed?.Invoke());
        }

        void Menu()
        {
            if (!(Application.Current?.MainPage is FlyoutPage flyout))
                Print("(no menu)");
            else if (!flyout.IsGestureEnabled)
                Print("(the menu is closed on this page)");
            else
                flyout.IsPresented = true;
        }

        void Scan(string code)
        {
            var scanner = Descendants(Top()).OfType<ZXingScannerView>().FirstOrDefault(v => v.IsVisible);
            if (scanner != null && scanner.DeliverScan(code))
                return;
            KeyWedgeScan?.Invoke(code);
        }

        void Observe(Task task)
        {
            task?.ContinueWith(t =>
            {
                Print($"(error) {t.Exception.GetBaseException().Message}");
                UnhandledException?.Invoke(t.Exception.GetBaseException());
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var descendant in Descendants(child))
                    yield return descendant;
        }

        // ---- The page in front.

        /// <summary>
        /// The page the user sees: the open popup, else the leaf of the main page.
        /// </summary>
        public Page Top()
        {
            return PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Leaf(Application.Current?.MainPage, true, null);
        }

        /// <summary>
        /// Down through the containers to the page shown: a modal page, the flyout menu while it is
        /// open (when asked), the detail, a navigation page's current page, the selected tab.
        /// </summary>
        static Page Leaf(Page page, bool withFlyout, List<Page> containers)
        {
            var seen = new HashSet<Page>();
            while (page != null && seen.Add(page))
            {
                // A modal page covers the page whose navigation pushed it (no platform keeps one
                // modal stack for the app).
                var modal = page.Navigation.ModalStack.LastOrDefault();
                if (modal != null && !seen.Contains(modal))
                {
                    containers?.Clear();
                    page = modal;
                    continue;
                }
                switch (page)
                {
                    case FlyoutPage flyout:
                        containers?.Add(flyout);
                        page = withFlyout && flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage navigation:
                        containers?.Add(navigation);
                        page = navigation.CurrentPage;
                        break;
                    case MultiPage<Page> tabs:
                        containers?.Add(tabs);
                        page = tabs.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
            return page;
        }

        /// <summary>
        /// Prints the waiting dialog, else the page in front, and numbers what can be tapped or typed.
        /// </summary>
        public void Show()
        {
            if (HasDialog)
            {
                lock (mLock) PrintDialog(mDialogs[0]);
                return;
            }

            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var containers = new List<Page>();
            var page = popup ?? Leaf(Application.Current?.MainPage, true, containers);
            if (page == null)
            {
                Print("(no page yet)");
                return;
            }

            // Shown, the page has its renderer: Forms now sends the platform what it held back (its alerts).
            page.IsPlatformEnabled = true;
            Render(page, popup != null ? "(popup) " : string.Empty, containers);
            // A view inside a cell has no way up to the page's navigation, so a modal page it pushes
            // stays on its own stack; it covers the page all the same.
            if (mModal != null && mModal != page)
                Render(mModal, "(modal) ", new List<Page>());

            mTargets = mNewTargets;
            lock (mLock)
            {
                foreach (var line in mLines)
                    mOut.WriteLine(line);
            }
        }

        void Render(Page page, string kind, List<Page> containers)
        {
            mLines = new List<string>();
            mNewTargets = new List<Target>();
            mModal = null;
            mLines.Add($"=== {kind}{(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} ===");
            var navigation = containers.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null && NavigationPage.GetHasNavigationBar(page))
            {
                if (NavigationPage.GetTitleView(page) is View titleView)
                    Walk(titleView, string.Empty, true);
                foreach (var item in containers.Concat(new[] { page }).SelectMany(p => p.ToolbarItems))
                {
                    var toolbarItem = item;
                    Add(string.Empty, $"(toolbar) {toolbarItem.Text ?? ImageName(toolbarItem.IconImageSource)}",
                        () => ((IMenuItemController)toolbarItem).Activate(), null, toolbarItem.IsEnabled);
                }
            }
            foreach (var tabs in containers.OfType<MultiPage<Page>>())
            {
                foreach (var child in tabs.Children)
                {
                    var tab = child;
                    Add(string.Empty, $"(tab) {tab.Title}{(tab == tabs.CurrentPage ? " *" : string.Empty)}", () => tabs.CurrentPage = tab, null);
                }
            }
            if (page is ContentPage content)
                Walk(content.Content, string.Empty, true);
        }

        static string Readable(string text)
            => string.Concat((text ?? string.Empty).Replace(Environment.NewLine, " ").Replace("\n", " ")
                .Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"({(sIconNames.TryGetValue(c, out var name) ? name : "icon")})" : c.ToString()));

        void Text(string indent, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
                mLines.Add(indent + Readable(text));
        }

        void Add(string indent, string text, Action tap, Action<string> type, bool enabled = true)
        {
            var target = new Target { Number = mNewTargets.Count + 1, Text = Readable(text), Tap = tap, Type = type, Enabled = enabled };
            mNewTargets.Add(target);
            mLines.Add($"{indent}[{target.Number}] {target.Text}{(enabled ? string.Empty : " (disabled)")}");
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case FontImageSource font: return font.Glyph;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return "image";
            }
        }

        /// <summary>
        /// Enabled, and so is each layout above it: on Android a disabled layout passes no touch to
        /// its children.
        /// </summary>
        static bool Enabled(Element element)
            => element == null || (!(element is VisualElement visual) || visual.IsEnabled) && Enabled(element.Parent);

        static string Label(string label) => string.IsNullOrEmpty(label) ? string.Empty : label + ": ";

        static string LabelText(Label label)
            => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        /// <summary>
        /// The texts shown inside an element (labels, buttons, entries), joined, for a row or a
        /// tappable area.
        /// </summary>
        static string Texts(Element element)
        {
            var texts = new List<string>();
            Collect(element, texts);
            return string.Join(" | ", texts.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => t.Trim()));
        }

        static void Collect(Element element, List<string> texts)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    texts.Add(LabelText(label));
                    return;
                case Button button:
                    texts.Add(button.Text);
                    return;
                case Entry entry:
                    texts.Add(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text);
                    return;
                case ListView _:
                case ItemsView _:
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Collect(child, texts);
        }

        void Walk(Element element, string indent, bool texts)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View shown && shown.Navigation.ModalStack.LastOrDefault() is Page modal)
                mModal = modal;

            if (element is View view && !(view is Button) && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                var text = Texts(view);
                // Without a text, the images it shows name it.
                if (text.Length == 0)
                    text = string.Join(" | ", Descendants(view).OfType<Image>().Where(i => i.IsVisible && i.Source != null).Select(i => $"({ImageName(i.Source)})"));
                Add(indent, text.Length > 0 ? text : "(tap)", () => recognizers.ForEach(r => r.SendTapped(view)), null, Enabled(view));
                WalkChildren(element, indent, false);
                return;
            }

            switch (element)
            {
                case Label label:
                    if (texts)
                        Text(indent, LabelText(label));
                    return;
                case Button button:
                    // A click also runs the LongPressedEffect's click command, as the Android head's platform effect does.
                    Add(indent, $"<{button.Text ?? ImageName(button.ImageSource)}>", () => { button.SendClicked(); if (button.Effects.OfType<EvbeVo.v2.Client.Controls.LongPressedEffect>().Any()) EvbeVo.v2.Client.Controls.LongPressedEffect.GetClickCommand(button)?.Execute(EvbeVo.v2.Client.Controls.LongPressedEffect.GetClickCommandParameter(button)); }, null, Enabled(button));
                    return;
                case ImageButton imageButton:
                    Add(indent, $"<{ImageName(imageButton.Source)}>", imageButton.SendClicked, null, Enabled(imageButton));
                    return;
                case Entry entry:
                    // Typing replaces the whole Text at once and sends Completed straight away,
                    // while the Android renderer changes Text one keystroke at a time and sends
                    // Completed only on the keyboard's action key.
                    Add(indent, $"{Label(entry.Placeholder)}[{(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}]", null,
                        t => { mFocused = entry; entry.Text = t; entry.SendCompleted(); }, Enabled(entry) && !entry.IsReadOnly);
                    return;
                case Editor editor:
                    Add(indent, $"{Label(editor.Placeholder)}[{editor.Text}]", null,
                        t => { mFocused = editor; editor.Text = t; editor.SendCompleted(); }, Enabled(editor) && !editor.IsReadOnly);
                    return;
                case SearchBar searchBar:
                    // The text is set and the search is run in one step, while the Android
                    // renderer runs it only when the keyboard's search key is pressed.
                    Add(indent, $"{searchBar.Placeholder} (search): [{searchBar.Text}]", null,
                        t => { mFocused = searchBar; searchBar.Text = t; searchBar.OnSearchButtonPressed(); }, Enabled(searchBar));
                    return;
                case Switch toggle:
                    Add(indent, $"switch {(toggle.IsToggled ? "on" : "off")}", () => toggle.IsToggled = !toggle.IsToggled, null, Enabled(toggle));
                    return;
                case CheckBox checkBox:
                    Add(indent, $"[{(checkBox.IsChecked ? "x" : " ")}]", () => checkBox.IsChecked = !checkBox.IsChecked, null, Enabled(checkBox));
                    return;
                case Picker picker:
                    // A tap opens a numbered dialog, much like the platform's picker dialog.
                    // Typing a number or an item's text selects the item directly, which the
                    // Android picker has no way to do; for example, "type 3 2" picks the second
                    // item of target 3.
                    Add(indent, $"{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")} (choose)",
                        () => Choose(picker), t => Select(picker, t), Enabled(picker));
                    return;
                case DatePicker datePicker:
                    // The date is typed as text and parsed with the invariant culture, so a
                    // yyyy-MM-dd value reads the same whatever the device language; the Android
                    // renderer picks the date in a calendar dialog instead.
                    Add(indent, $"date {datePicker.Date:yyyy-MM-dd}", null,
                        t => datePicker.Date = DateTime.Parse(t, CultureInfo.InvariantCulture), Enabled(datePicker));
                    return;
                case TimePicker timePicker:
                    Add(indent, $"time {timePicker.Time:hh\\:mm}", null,
                        t => timePicker.Time = TimeSpan.Parse(t, CultureInfo.InvariantCulture), Enabled(timePicker));
                    return;
                case Stepper stepper:
                    // The typed value is set directly rather than moved in Increment steps, which
                    // is all the renderer's two buttons can do.
                    Add(indent, $"number {stepper.Value.ToString(CultureInfo.InvariantCulture)}", null,
                        t => stepper.Value = double.Parse(t, CultureInfo.InvariantCulture), Enabled(stepper));
                    return;
                case Slider slider:
                    // The value is typed rather than dragged, so any number can be set in one
                    // step.
                    Add(indent, $"slider {slider.Value.ToString(CultureInfo.InvariantCulture)}", null,
                        t => slider.Value = double.Parse(t, CultureInfo.InvariantCulture), Enabled(slider));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Text(indent, "(busy)");
                    return;
                case ZXingScannerView _:
                    Text(indent, "(camera scanner: scan <code>)");
                    return;
                case Mapsui.UI.Forms.MapView map:
                    // A pin is tapped as the map's renderer does: it becomes the selected pin.
                    foreach (var pin in map.Pins.ToList())
                        Add(indent, $"(pin) {pin.Label}", () => map.SelectedPin = pin, null, Enabled(map));
                    return;
                case TornevelCanvas canvas:
                    // The floor plan has no renderer here: its image size and markers are named, and
                    // typing "x,y" touches it there (OnTouch, as the platform's touch handler would).
                    Add(indent, $"canvas {(canvas.LayoutImage == null ? "(no image)" : $"{canvas.LayoutImage.Width}x{canvas.LayoutImage.Height}")}"
                        + string.Concat((canvas.Annotations ?? Enumerable.Empty<AnnotationViewModel>()).Select(a => $" | {a.AnnotationIconViewModel?.AnnotationIcon?.Name} at {a.Annotation?.X},{a.Annotation?.Y}")) + " (type x,y)",
                        null, t => canvas.OnTouch(new Point(double.Parse(t.Split(',')[0], CultureInfo.InvariantCulture), double.Parse(t.Split(',')[1], CultureInfo.InvariantCulture))), Enabled(canvas));
                    return;
                case ListView listView:
                    WalkList(listView, indent);
                    return;
                case ItemsView itemsView:
                    WalkItems(itemsView, indent);
                    return;
                case TableView tableView:
                    WalkTable(tableView, indent);
                    return;
            }
            WalkChildren(element, indent, texts);
        }

        void WalkChildren(Element element, string indent, bool texts)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, indent, texts);
        }

        void Choose(Picker picker)
        {
            var items = picker.Items.ToList();
            // Cancel leaves the choice as it was, as the platform's picker dialog does (also one with no items).
            ShowDialog(new TextDialog(this,
                string.Join(Environment.NewLine, new[] { picker.Title ?? string.Empty }.Concat(items.Select((t, i) => $"  {i + 1}) {t}")).Concat(new[] { "(number or text, or cancel)" })),
                line => Select(picker, line) || string.Equals(line.Trim(), "cancel", StringComparison.OrdinalIgnoreCase)));
        }

        static bool Select(Picker picker, string text)
        {
            var items = picker.Items.ToList();
            var index = int.TryParse(text.Trim(), out var number) && number >= 1 && number <= items.Count
                ? number - 1
                : items.FindIndex(t => string.Equals(t, text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return false;
            picker.SelectedIndex = index;
            return true;
        }

        // ---- Lists: rows from the item template, bound to their item.

        void WalkList(ListView listView, string indent)
        {
            var items = listView.TemplatedItems;
            if (listView.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = ((ITemplatedItemsList<Cell>)items).GetGroup(g);
                    Text(indent, $"-- {CellText(group.HeaderContent) ?? group.BindingContext?.ToString()} --");
                    for (var i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, index = i;
                        var cell = group[i];
                        AddCell(cell, indent + "  ", () => listView.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                {
                    var index = i;
                    var cell = items[i];
                    AddCell(cell, indent + "  ", () => listView.NotifyRowTapped(index, cell));
                }
            }
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : $"{textCell.Text} - {textCell.Detail}";
                case ViewCell viewCell:
                    return Texts(viewCell.View);
                default:
                    return null;
            }
        }

        void AddCell(Cell cell, string indent, Action rowTapped)
        {
            switch (cell)
            {
                case SwitchCell switchCell:
                    Add(indent, $"{switchCell.Text}: switch {(switchCell.On ? "on" : "off")}", () => switchCell.On = !switchCell.On, null, switchCell.IsEnabled && Enabled(switchCell));
                    return;
                case EntryCell entryCell:
                    Add(indent, $"{Label(entryCell.Label)}[{entryCell.Text}]", null, t => { entryCell.Text = t; entryCell.SendCompleted(); }, entryCell.IsEnabled && Enabled(entryCell));
                    return;
                case ViewCell viewCell when rowTapped == null:
                    // A table's view cell: its view as it stands.
                    Walk(viewCell.View, indent, true);
                    return;
            }
            // A finger on the row also lands on the tap recognizers of the row's own view.
            var rowView = (cell as ViewCell)?.View;
            var recognizers = rowView?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            var tapped = rowTapped ?? (() => sCellTapped.Invoke(cell, null));
            Add(indent, CellText(cell), () => { tapped(); recognizers.ForEach(r => r.SendTapped(rowView)); }, null, cell.IsEnabled && Enabled(cell));
            if (cell is ViewCell row && row.View != null)
                WalkChildren(row.View, indent + "  ", false);
        }

        void WalkTable(TableView tableView, string indent)
        {
            foreach (var section in tableView.Root)
            {
                Text(indent, string.IsNullOrEmpty(section.Title) ? null : $"-- {section.Title} --");
                foreach (var cell in section)
                    AddCell(cell, indent + "  ", null);
            }
        }

        void WalkItems(ItemsView itemsView, string indent)
        {
            var source = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (itemsView.EmptyView is View emptyView)
                    Walk(emptyView, indent, true);
                else
                    Text(indent, itemsView.EmptyView?.ToString());
                return;
            }
            var grouped = itemsView as GroupableItemsView;
            foreach (var item in source)
            {
                if (grouped?.IsGrouped == true && item is IEnumerable group)
                {
                    var header = CreateItemView(grouped.GroupHeaderTemplate, item, itemsView);
                    Text(indent, $"-- {(header != null ? Texts(header) : item.ToString())} --");
                    foreach (var member in group)
                        AddItem(itemsView, member, indent + "  ");
                }
                else
                {
                    AddItem(itemsView, item, indent + "  ");
                }
            }
        }

        void AddItem(ItemsView itemsView, object item, string indent)
        {
            var view = CreateItemView(itemsView.ItemTemplate, item, itemsView);
            var recognizers = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            Add(indent, view != null ? Texts(view) : item?.ToString(), () =>
            {
                if (itemsView is SelectableItemsView selectable)
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = item;
                    else if (selectable.SelectionMode == SelectionMode.Multiple)
                    {
                        var selected = selectable.SelectedItems.ToList();
                        if (!selected.Remove(item))
                            selected.Add(item);
                        selectable.SelectedItems = selected;
                    }
                }
                recognizers.ForEach(r => r.SendTapped(view));
            }, null, Enabled(itemsView));
            if (view != null)
                WalkChildren(view, indent + "  ", false);
        }

        /// <summary>
        /// Each Show builds a new view from the template for every item and binds it to that item,
        /// unlike the Android renderers, which create views only for the visible rows and reuse
        /// them.
        /// </summary>
        static View CreateItemView(DataTemplate template, object item, Element parent)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, parent);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = item;
                view.Parent = parent;
            }
            return view;
        }

        class Target
        {
            public int Number;
            public string Text;
            public Action Tap;
            public Action<string> Type;
            public bool Enabled;
        }
    }
}
