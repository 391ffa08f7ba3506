// Stand-in for the phone: the Android head that starts the app, and the renderers that show its pages and pass
// a person's touches and typing to the controls. Here the screen is text, each element a person can act on has
// a number, and commands are typed: Start() starts the app, Do(command) acts, waits until the app is idle and
// returns the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIn
{
    public class Phone
    {
        static Phone s_current;

        readonly List<AlertArguments> _alerts = new List<AlertArguments>();
        readonly List<(string verbs, Action<string> act)> _targets = new List<(string, Action<string>)>();
        UiLoop _loop;
        string _crash;
        string _error;

        // How long one command may keep the app busy (a server call that hangs) before the screen is shown.
        public TimeSpan Wait { get; set; } = TimeSpan.FromSeconds(30);

        public string Screen { get; private set; }

        // The page the person sees (the current tab of a tabbed page included).
        public Page Page => Visible(Application.Current?.MainPage);

        // Creates the app on a fresh UI loop, as the phone does when the app is launched.
        public string Start()
        {
            if (s_current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(s_current, Page.AlertSignalName);
            }
            s_current = this;
            _loop = new UiLoop();
            Device.PlatformServices = new PlatformServices(_loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            // Only the alert signal is handled, so an action sheet from DisplayActionSheet is
            // neither shown nor answerable here, unlike on a phone.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => _alerts.Add(args));
            return Do(() => new DalsaNor.App());
        }

        // Runs code on the UI thread, then until the app is idle; returns the screen.
        public string Do(Action action)
        {
            _loop.Post(_ => action(), null);
            _loop.RunUntilIdle(() => _alerts.Count, Realise, e => _crash = e.GetType().Name + ": " + e.Message, Wait);
            return Screen = Show();
        }

        public string Do(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Screen;
            }
            var rest = command.Trim().Substring(words[0].Length).Trim();
            return Do(() =>
            {
                try
                {
                    Run(words[0].ToLowerInvariant(), words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "", rest);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IOException || e is InvalidOperationException)
                {
                    _error = e.Message;
                }
            });
        }

        void Run(string verb, string a, string b, string rest)
        {
            if (_alerts.Count > 0 && !"show yes no ok gps photo".Split(' ').Contains(verb))
            {
                throw new InvalidOperationException("an alert is open: answer it with yes, no or ok");
            }
            switch (verb)
            {
                case "show":
                    break;
                case "tap":
                case "check":
                case "type":
                case "date":
                case "time":
                    var target = _targets[Index(a, _targets.Count)];
                    if (!target.verbs.Split(' ').Contains(verb))
                    {
                        throw new ArgumentException(a + " takes " + target.verbs.Replace(" ", " or "));
                    }
                    target.act(b);
                    break;
                case "tab":
                    var tabs = Tabs(Page) ?? throw new InvalidOperationException("this page has no tabs");
                    var shown = tabs.CurrentPage;
                    tabs.CurrentPage = tabs.Children[Index(a, tabs.Children.Count)];
                    if (shown != tabs.CurrentPage)
                    {
                        shown.SendDisappearing();
                        tabs.CurrentPage.SendAppearing();
                    }
                    break;
                case "go":
                    var item = Flyout(Menu() ? rest : throw new InvalidOperationException("this page has no menu"));
                    if (item != null)
                    {
                        ((IShellController)Shell.Current).OnFlyoutItemSelected(item);
                    }
                    else
                    {
                        GoTo(rest);
                    }
                    break;
                case "menu":
                    ((IShellController)Shell.Current).OnFlyoutItemSelected((Menu() ? Flyout(rest) : null) ?? throw new ArgumentException("no menu item " + rest));
                    break;
                case "tool":
                    var tools = Tools(Page);
                    ((IMenuItemController)tools[Index(a, tools.Count)]).Activate();
                    break;
                case "yes":
                case "ok":
                case "no":
                    var alert = _alerts.LastOrDefault() ?? throw new InvalidOperationException("no alert is open");
                    _alerts.Remove(alert);
                    alert.SetResult(verb != "no" && alert.Accept != null);
                    break;
                case "gps":
                    DeviceState.SetFix(double.Parse(a, CultureInfo.InvariantCulture), double.Parse(b, CultureInfo.InvariantCulture));
                    break;
                case "photo":
                    DeviceState.Photo = File.ReadAllBytes(rest);
                    break;
                case "back":
                    // The phone's back button: the app's main page handles it (the Shell pops the page on top).
                    Application.Current.MainPage.SendBackButtonPressed();
                    break;
                default:
                    throw new ArgumentException("commands: show, tap N, type N TEXT, date N yyyy-MM-dd, time N HH:mm, check N, tab N, go ROUTE, menu TEXT, tool N, back, yes, no, ok, gps LAT LON, photo FILE, quit");
            }
        }

        // A route no flyout item shows (a registered page), as a link from outside the app would open it.
        async void GoTo(string route)
        {
            try
            {
                await Shell.Current.GoToAsync(route);
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
        }

        static int Index(string number, int count)
        {
            if (!int.TryParse(number, out var n) || n < 1 || n > count)
            {
                throw new ArgumentException("no number " + number);
            }
            return n - 1;
        }

        // What the renderers do after every change: the Shell shows its current content, whose page is made only
        // when shown; the platform is attached to every page shown.
        void Realise()
        {
            for (var i = 0; i < 10; i++)
            {
                var content = (Application.Current?.MainPage as Shell)?.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController;
                if (content == null || content.Page != null)
                {
                    break;
                }
                content.GetOrCreateContent();
            }
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return;
            }
            main.IsPlatformEnabled = true;
            foreach (var page in new[] { main, Visible(main) }.Concat(main.Navigation.ModalStack).Concat(main.Navigation.NavigationStack))
            {
                Enable(page);
            }
        }

        static void Enable(Page page)
        {
            if (page == null)
            {
                return;
            }
            page.IsPlatformEnabled = true;
            if (page is Shell shell)
            {
                Enable(shell.CurrentPage);
            }
            foreach (var child in (page as IPageContainer<Page>) is MultiPage<Page> multi ? multi.Children : Enumerable.Empty<Page>())
            {
                Enable(child);
            }
            if (page is NavigationPage nav)
            {
                Enable(nav.CurrentPage);
            }
        }

        static Page Visible(Page page)
        {
            if (page == null)
            {
                return null;
            }
            if (page.Navigation.ModalStack.Count > 0)
            {
                page = page.Navigation.ModalStack.Last();
            }
            while (true)
            {
                var next = page is Shell shell ? shell.CurrentPage
                    : page is NavigationPage nav ? nav.CurrentPage
                    : page is MultiPage<Page> multi ? multi.CurrentPage
                    : null;
                if (next == null)
                {
                    return page;
                }
                page = next;
            }
        }

        // The Shell's flyout menu, unless the Shell or what it shows turns it off.
        bool Menu()
        {
            var section = Shell.Current?.CurrentItem?.CurrentItem;
            return Shell.Current != null && new BindableObject[] { Page, section?.CurrentItem, section, Shell.Current.CurrentItem, Shell.Current }
                .All(o => o == null || Shell.GetFlyoutBehavior(o) != FlyoutBehavior.Disabled);
        }

        static MultiPage<Page> Tabs(Page page) => page?.Parent as MultiPage<Page>;

        static List<ToolbarItem> Tools(Page page) =>
            (Tabs(page)?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>()).Concat(page?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>()).ToList();

        static IEnumerable<Element> FlyoutItems() =>
            Shell.Current == null ? Enumerable.Empty<Element>() : ((IShellController)Shell.Current).GenerateFlyoutGrouping().SelectMany(g => g);

        static string FlyoutName(Element e) =>
            e is MenuItem menu ? menu.Text : (e as BaseShellItem)?.Title;

        // A flyout item by its title or by its route (or a route of the content it holds).
        static Element Flyout(string name) =>
            FlyoutItems().FirstOrDefault(e => string.Equals(FlyoutName(e), name, StringComparison.OrdinalIgnoreCase)
                || Routes(e).Any(r => string.Equals(r, name, StringComparison.OrdinalIgnoreCase)));

        static IEnumerable<string> Routes(Element e) =>
            e is ShellItem item ? new[] { item.Route }.Concat(item.Items.SelectMany(Routes))
            : e is ShellSection section ? new[] { section.Route }.Concat(section.Items.Select(c => c.Route))
            : e is ShellContent content ? new[] { content.Route }
            : new string[0];

        // ---- the text screen ----

        string Show()
        {
            _targets.Clear();
            var text = new StringBuilder();
            var shell = Application.Current?.MainPage as Shell;
            var page = Page;
            if (page == null)
            {
                return "(the app shows nothing)\n";
            }
            var tabs = Tabs(page);
            text.Append("== ").Append((shell?.CurrentState?.Location + "  " + (tabs?.Title ?? page.Title)).Trim()).Append('\n');
            if (Menu())
            {
                text.Append("Menu: ").Append(string.Join(" | ", FlyoutItems().Where(e => !(e is BaseShellItem b) || b.FlyoutItemIsVisible).Select(FlyoutName))).Append('\n');
            }
            if (tabs != null)
            {
                text.Append("Tabs: ").Append(string.Join(" | ", tabs.Children.Select((c, i) => (i + 1) + " " + c.Title + (c == page ? "*" : "")))).Append('\n');
            }
            var tools = Tools(page);
            if (tools.Count > 0)
            {
                text.Append("Tools: ").Append(string.Join(" | ", tools.Select((t, i) => (i + 1) + " " + (string.IsNullOrEmpty(t.Text) ? Source(t.IconImageSource) : t.Text)))).Append('\n');
            }
            foreach (var line in Lines(page))
            {
                text.Append(line).Append('\n');
            }
            var alert = _alerts.LastOrDefault();
            if (alert != null)
            {
                var buttons = alert.Accept == null ? "ok: " + alert.Cancel : "yes: " + alert.Accept + ", no: " + alert.Cancel;
                text.Append("!! ALERT ").Append(alert.Title).Append(": ").Append(alert.Message).Append("  [").Append(buttons).Append("]\n");
            }
            if (_crash != null)
            {
                text.Append("!! The app failed: ").Append(_crash).Append('\n');
                _crash = null;
            }
            if (_error != null)
            {
                text.Append("?? ").Append(_error).Append('\n');
                _error = null;
            }
            return text.ToString();
        }

        // The lines one element shows, in order; elements a person can act on get the next number.
        IEnumerable<string> Lines(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        // SendTapped fires the recognizer once, whatever its NumberOfTapsRequired;
                        // a phone waits for that many taps.
                        yield return Number("tap", _ => tap.SendTapped(label)) + text;
                    }
                    else if (!string.IsNullOrWhiteSpace(text))
                    {
                        yield return text.Trim();
                    }
                    yield break;
                case Entry entry:
                    yield return Number("type", t => Set(entry, Entry.TextProperty, t)) + "Entry: "
                        + (string.IsNullOrEmpty(entry.Text) ? "(" + entry.Placeholder + ")" : entry.IsPassword ? new string('•', entry.Text.Length) : entry.Text);
                    yield break;
                case Editor editor:
                    yield return Number("type", t => Set(editor, Editor.TextProperty, t)) + "Editor: "
                        + (string.IsNullOrEmpty(editor.Text) ? "(" + editor.Placeholder + ")" : editor.Text);
                    yield break;
                case Button button:
                    yield return Number("tap", _ => ((IButtonController)button).SendClicked()) + "Button: " + button.Text + Colour(button.BackgroundColor);
                    yield break;
                case ImageButton imageButton:
                    yield return Number("tap", _ => ((IButtonController)imageButton).SendClicked()) + "Button: " + Source(imageButton.Source);
                    yield break;
                case Picker picker:
                    yield return Number("type", t => Set(picker, Picker.SelectedIndexProperty, Find(picker.Items, t))) + "Picker " + picker.Title + ": "
                        + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")
                        + "  (" + string.Join(" | ", picker.Items) + ")";
                    yield break;
                case DatePicker date:
                    yield return Number("date", t => Set(date, DatePicker.DateProperty, DateTime.ParseExact(t, "yyyy-MM-dd", CultureInfo.InvariantCulture)))
                        + "Date: " + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format);
                    yield break;
                case TimePicker time:
                    yield return Number("time", t => Set(time, TimePicker.TimeProperty, TimeSpan.ParseExact(t, @"hh\:mm", CultureInfo.InvariantCulture)))
                        + "Time: " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format);
                    yield break;
                case CheckBox box:
                    yield return Number("check tap", _ => Set(box, CheckBox.IsCheckedProperty, !box.IsChecked)) + (box.IsChecked ? "[x]" : "[ ]");
                    yield break;
                case RadioButton radio:
                    yield return Number("check tap", _ => Set(radio, RadioButton.IsCheckedProperty, true)) + (radio.IsChecked ? "(o) " : "( ) ") + radio.ContentAsString();
                    yield break;
                case Switch toggle:
                    yield return Number("check tap", _ => Set(toggle, Switch.IsToggledProperty, !toggle.IsToggled)) + (toggle.IsToggled ? "[on]" : "[off]");
                    yield break;
                case Image image:
                    if (image.Source != null)
                    {
                        yield return "Image: " + Source(image.Source);
                    }
                    yield break;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        yield return "(loading...)";
                    }
                    yield break;
                case ListView list:
                    // Only the header is shown; the list's footer, which a phone draws below the
                    // rows, is left out.
                    foreach (var line in Lines(list.HeaderElement))
                    {
                        yield return line;
                    }
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        var row = i;
                        yield return Number("tap", _ => list.NotifyRowTapped(row, cell)) + string.Join(" | ", Lines(cell));
                    }
                    yield break;
                case CollectionView collection:
                    if (collection.Header is Element header)
                    {
                        foreach (var line in Lines(header))
                        {
                            yield return line;
                        }
                    }
                    // Every item is listed, each with a view made afresh from its template; the
                    // Footer, and the EmptyView a phone shows when there are no items, are left
                    // out here.
                    foreach (var item in collection.ItemsSource ?? new object[0])
                    {
                        var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
                        var view = template?.CreateContent() as View;
                        if (view == null)
                        {
                            yield return item?.ToString();
                            continue;
                        }
                        view.BindingContext = item;
                        var lines = string.Join(" | ", Lines(view));
                        yield return collection.SelectionMode == SelectionMode.None ? "- " + lines : Number("tap", _ => collection.SelectedItem = item) + lines;
                    }
                    yield break;
                case ViewCell viewCell:
                    foreach (var line in Lines(viewCell.View))
                    {
                        yield return line;
                    }
                    yield break;
                case TextCell textCell:
                    yield return textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " | " + textCell.Detail);
                    yield break;
            }
            // A tap recognizer on a layout directly inside a ViewCell gets no number, so only the
            // row tap reaches that cell, while on a phone that recognizer fires too.
            if (element is View tappable && !(element is Layout && element.Parent is ViewCell)
                && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tapped)
            {
                yield return Number("tap", _ => tapped.SendTapped(tappable)) + "(tap here)";
            }
            var children = element is ContentPage page ? new Element[] { page.Content }
                : element is ScrollView scroll ? new Element[] { scroll.Content }
                : element is ContentView content ? new Element[] { content.Content }
                : element is Layout layout ? ((ILayoutController)layout).Children.ToArray()
                : new Element[0];
            foreach (var child in children)
            {
                foreach (var line in Lines(child))
                {
                    yield return line;
                }
            }
        }

        string Number(string verbs, Action<string> act)
        {
            _targets.Add((verbs, act));
            return "[" + _targets.Count + "] ";
        }

        /// <summary>
        /// Nothing checks IsEnabled, so a disabled entry, picker, date, time or check control still
        /// takes a value here, which a phone would refuse.
        /// </summary>
        static void Set(BindableObject control, BindableProperty property, object value) =>
            ((IElementController)control).SetValueFromRenderer(property, value);

        static int Find(IList<string> items, string text)
        {
            var index = items.ToList().FindIndex(s => string.Equals(s, text, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : throw new ArgumentException("no choice " + text);
        }

        static string Source(ImageSource source) =>
            source is FileImageSource file ? file.File
            : source is UriImageSource uri ? uri.Uri?.ToString()
            : source is StreamImageSource ? "(picture)"
            : "(none)";

        static readonly Dictionary<Color, string> s_colourNames = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Color)).GroupBy(f => (Color)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        static string Colour(Color colour) =>
            colour.IsDefault || colour.A == 0 ? ""
            : "  [" + (s_colourNames.TryGetValue(colour, out var name) ? name : "#" + colour.ToHex().Substring(3)) + "]";
    }
}
