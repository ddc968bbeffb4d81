// Stand-in for the phone that runs the app: sets up the Xamarin.Forms platform, answers dialogs as a person would,
// prints the screen (the page tree: nothing is drawn) and lets a script or a test tap and type on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Prism;
using Prism.Ioc;
using RentaVik.ViewModels;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace RentaVik.Host
{
    public static class Phone
    {
        static string lastScreen = "";
        static FormsPlatform forms;

        /// <summary>The phone's platform (Device.RuntimePlatform): "Android" or "iOS"; a test may take the other phone.</summary>
        public static string Platform
        {
            get => forms.RuntimePlatform;
            set => forms.RuntimePlatform = value;
        }

        public static MainLoop Loop { get; private set; }

        /// <summary>Answers for alerts, action sheets and prompts, taken in order; when empty, the person accepts / picks the first choice.</summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>Answers for the app's platform permission messages ("1" granted when empty).</summary>
        public static ConcurrentQueue<string> PlatformAnswers { get; } = new ConcurrentQueue<string>();

        /// <summary>The screen turned to landscape, as the app asks with "SetLandscapeModeOn"/"Off".</summary>
        public static bool Landscape { get; private set; }

        /// <summary>Everything the phone printed (screens, dialogs, platform requests), for tests to read.</summary>
        public static StringBuilder Log { get; } = new StringBuilder();

        public static void Print(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>Standard output, copied into Log: the stand-ins print toasts, shares and notifications there.</summary>
        sealed class LogWriter : System.IO.TextWriter
        {
            readonly System.IO.TextWriter screen;

            public LogWriter(System.IO.TextWriter screen)
            {
                this.screen = screen;
            }

            public override Encoding Encoding => screen.Encoding;

            public override void Write(char value)
            {
                lock (Log) { Log.Append(value); screen.Write(value); }
            }

            public override void Write(string value)
            {
                lock (Log) { Log.Append(value); screen.Write(value); }
            }
        }

        /// <summary>Sets up the platform once per process: main loop, Forms services, device services, dialog answers.</summary>
        public static void Start()
        {
            if (Loop != null)
            {
                return;
            }
            Loop = new MainLoop();
            Console.SetOut(new LogWriter(Console.Out));
            var platform = Environment.GetEnvironmentVariable("RENTAVIK_PLATFORM");
            Device.PlatformServices = forms = new FormsPlatform(Loop, string.IsNullOrEmpty(platform) ? Device.Android : platform);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DeviceServices.Register();
            SubscribeDialogs();
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () => { Refresh(); return true; });
        }

        /// <summary>Creates the app as the phone's launcher does and starts it.</summary>
        public static App StartApp() => Loop.Invoke(() =>
        {
            var app = new App(new Initializer());
            Application.Current = app;
            app.SendStart();
            return app;
        });

        class Initializer : IPlatformInitializer
        {
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
            }
        }

        static string NextAnswer(ConcurrentQueue<string> queue) => queue.TryDequeue(out var answer) ? answer : null;

        static void SubscribeDialogs()
        {
            var owner = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(owner, Page.AlertSignalName, (page, args) =>
            {
                var answer = args.Accept == null ? null : NextAnswer(Answers);
                var accept = args.Accept != null && (answer == null || answer == args.Accept || answer == "accept");
                Print($"[Alert] {args.Title}: {args.Message} [{args.Accept}/{args.Cancel}] -> {(accept ? args.Accept : args.Cancel)}");
                args.SetResult(accept);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(owner, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                var answer = NextAnswer(Answers) ?? buttons.FirstOrDefault() ?? args.Cancel;
                if (answer != null && !buttons.Contains(answer) && answer != args.Destruction && answer != args.Cancel)
                {
                    // A person can only pick a shown choice; anything else leaves the sheet as cancel does.
                    Print($"[ActionSheet] {answer} is not among the choices: cancel");
                    answer = args.Cancel;
                }
                Print($"[ActionSheet] {args.Title}: {string.Join(" | ", buttons)} [{args.Destruction}/{args.Cancel}] -> {answer}");
                args.SetResult(answer);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(owner, Page.PromptSignalName, (page, args) =>
            {
                var answer = NextAnswer(Answers) ?? args.InitialValue ?? "";
                Print($"[Prompt] {args.Title}: {args.Message} -> {answer}");
                args.SetResult(answer);
            });
            MessagingCenter.Subscribe<MainPageViewModel>(owner, "CheckBLEPermission", sender =>
            {
                var answer = int.Parse(NextAnswer(PlatformAnswers) ?? "1");
                Print($"[Platform] CheckBLEPermission -> {answer}");
                MessagingCenter.Send<object, int>(owner, "GetBLEPermission", answer);
            });
            MessagingCenter.Subscribe<Views.ExerciseMapPage>(owner, "SetLandscapeModeOn", sender =>
            {
                Landscape = true;
                Print("[Platform] SetLandscapeModeOn -> landscape");
            });
            MessagingCenter.Subscribe<Views.ExerciseMapPage>(owner, "SetLandscapeModeOff", sender =>
            {
                Landscape = false;
                Print("[Platform] SetLandscapeModeOff -> portrait");
            });
        }

        /// <summary>Marks shown pages as a renderer would, and prints the screen when it changed.</summary>
        static void Refresh()
        {
            foreach (var page in ShownPages())
            {
                page.IsPlatformEnabled = true;
            }
            var screen = Render();
            if (screen != lastScreen)
            {
                lastScreen = screen;
                Print(screen);
            }
        }

        static IEnumerable<Page> ShownPages()
        {
            var page = Application.Current?.MainPage;
            while (page != null)
            {
                yield return page;
                var modal = page.Navigation.ModalStack.LastOrDefault();
                if (modal != null && modal != page)
                {
                    page = modal;
                    continue;
                }
                page = page is NavigationPage nav ? nav.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : page is FlyoutPage flyout ? flyout.Detail
                    : null;
            }
        }

        public static Page TopPage => ShownPages().LastOrDefault();

        /// <summary>The visible elements of the top page in screen order, list rows included.</summary>
        public static IEnumerable<Element> Elements(Element root = null)
        {
            root = root ?? TopPage;
            if (root == null || (root is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }
            yield return root;
            if (root is Page page)
            {
                // The toolbar the navigation bar shows for this page.
                foreach (var item in page.ToolbarItems.ToList())
                {
                    yield return item;
                }
            }
            IEnumerable<Element> children = root is ListView list
                ? Enumerable.Range(0, list.TemplatedItems.Count).Select(i => (Element)list.TemplatedItems[i])
                : ((IElementController)root).LogicalChildren;
            foreach (var child in children.ToList())
            {
                foreach (var element in Elements(child))
                {
                    yield return element;
                }
            }
        }

        static string Clean(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var plain = new string(text.Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Trim();
            return plain.Length > 0 ? plain : "icon " + string.Join(" ", text.Trim().Select(c => ((int)c).ToString("X4")));
        }

        /// <summary>What an image shows: its file, else its address ("" for a photo not set).</summary>
        static string Shown(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() ?? "" : null;

        static string Describe(Element element)
        {
            switch (element)
            {
                case Button button: return Clean(button.Text) is string b ? $"[{b}]" : null;
                case ToolbarItem item: return Clean(item.Text) is string t ? $"[{t}]" : item.IconImageSource is FileImageSource file ? $"[icon {file.File}]" : null;
                case Label label: return Clean(label.Text ?? label.FormattedText?.ToString());
                case Entry entry: return $"<{entry.Placeholder}: {(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "***" : entry.Text)}>";
                case Editor editor: return $"<{editor.Placeholder}: {editor.Text}>";
                case Picker picker: return $"<{picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.SelectedItem)}>";
                case DatePicker date: return $"<date: {date.Date:yyyy-MM-dd}>";
                case TimePicker time: return $"<time: {time.Time:mm\\:ss}>";
                case Switch toggle: return $"(switch {(toggle.IsToggled ? "on" : "off")})";
                case CheckBox check: return $"(check {(check.IsChecked ? "on" : "off")})";
                case Image image: return Shown(image.Source) is string name && (ButtonOver(image) != null || (image.Parent is Frame frame && ButtonOver(frame) != null) || image.GestureRecognizers.Count > 0 || image is FFImageLoading.Svg.Forms.SvgCachedImage)
                    ? (name.Length > 0 ? $"(image {name})" : "(image)") : null;
                case Slider slider: return $"(slider {slider.Value:0.##} of {slider.Minimum:0.##}-{slider.Maximum:0.##})";
                case TextCell cell: return Clean(cell.Text);
                default: return null;
            }
        }

        public static string Render()
        {
            var page = TopPage;
            if (page == null)
            {
                return "";
            }
            var text = new StringBuilder($"=== {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"")}");
            foreach (var line in Elements().Select(Describe).Where(l => l != null))
            {
                text.Append("\n  ").Append(line);
            }
            return text.ToString();
        }

        /// <summary>Current screen text, read on the main loop.</summary>
        public static string Screen => Loop.Invoke(Render);

        /// <summary>Taps the first visible button with this text, else the list row or tappable view that shows it.</summary>
        public static bool Tap(string text) => Loop.Invoke(() =>
        {
            var elements = Elements().ToList();
            if (elements.OfType<Button>().FirstOrDefault(b => Clean(b.Text) == text || $"[{Clean(b.Text)}]" == text) is Button button)
            {
                ((IButtonController)button).SendClicked();
                return true;
            }
            if (elements.OfType<ToolbarItem>().FirstOrDefault(t => Describe(t) == $"[{text}]" || Describe(t) == text) is ToolbarItem item)
            {
                ((IMenuItemController)item).Activate();
                return true;
            }
            foreach (var label in elements.Where(e => Describe(e) == text))
            {
                if (label is View shown && ButtonOver(shown) is Button over)
                {
                    ((IButtonController)over).SendClicked();
                    return true;
                }
                for (Element e = label; e != null; e = e.Parent)
                {
                    // A bare button (no text of its own) laid over the layout that holds the text.
                    if (e != label && e is View layout && ButtonOver(layout, bare: true) is Button cover)
                    {
                        ((IButtonController)cover).SendClicked();
                        return true;
                    }
                    if (e is Cell cell && cell.Parent is ListView list)
                    {
                        list.NotifyRowTapped(list.TemplatedItems.GetGlobalIndexOfItem(cell.BindingContext), cell);
                        return true;
                    }
                    if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    {
                        tap.SendTapped(view);
                        return true;
                    }
                    if (e.Parent is RadListView rad)
                    {
                        rad.RaiseItemTapped(e.BindingContext);
                        return true;
                    }
                }
            }
            return false;
        });

        /// <summary>The Telerik list and the item of the row that shows this text.</summary>
        static bool RowOf(string text, out RadListView list, out object item)
        {
            foreach (var shown in Elements().Where(e => Describe(e) == text))
            {
                for (Element e = shown; e?.Parent != null; e = e.Parent)
                {
                    if (e.Parent is RadListView rad)
                    {
                        list = rad;
                        item = e.BindingContext;
                        return true;
                    }
                }
            }
            list = null;
            item = null;
            return false;
        }

        /// <summary>Swipes the list row that shows this text, opening its swipe buttons.</summary>
        public static bool Swipe(string text) => Loop.Invoke(() =>
        {
            if (!RowOf(text, out var list, out var item))
            {
                return false;
            }
            list.SwipeItem(item);
            return true;
        });

        /// <summary>Drags the list row that shows this text onto the row that shows the other text.</summary>
        public static bool Drag(string text, string onto) => Loop.Invoke(() =>
        {
            if (!RowOf(text, out var list, out var item) || !RowOf(onto, out var other, out var destination) || other != list)
            {
                return false;
            }
            list.RaiseReorderEnded(item, destination);
            return true;
        });

        /// <summary>Taps this day on the calendar on screen.</summary>
        public static bool PickDate(DateTime date) => Loop.Invoke(() =>
        {
            var calendar = Elements().OfType<RadCalendar>().FirstOrDefault();
            calendar?.SelectDate(date);
            return calendar != null;
        });

        /// <summary>Picks this time in the n-th time picker on screen (from 1).</summary>
        public static bool PickTime(int number, TimeSpan time) => Loop.Invoke(() =>
        {
            var picker = Elements().OfType<TimePicker>().Skip(number - 1).FirstOrDefault();
            if (picker != null)
            {
                picker.Time = time;
            }
            return picker != null;
        });

        /// <summary>Moves the n-th slider on screen (from 1) to this value as a finger does: drag started, moved, drag completed.</summary>
        public static bool Slide(int number, double value) => Loop.Invoke(() =>
        {
            var slider = Elements().OfType<Slider>().Skip(number - 1).FirstOrDefault();
            if (slider != null)
            {
                ((ISliderController)slider).SendDragStarted();
                slider.Value = value;
                ((ISliderController)slider).SendDragCompleted();
            }
            return slider != null;
        });

        /// <summary>A button laid over the view in the same grid cells (drawn on top of it), which takes a tap on it; bare: one with no text of its own.</summary>
        static Button ButtonOver(View shown, bool bare = false) => shown.Parent is Grid grid ? grid.Children.Skip(grid.Children.IndexOf(shown) + 1).OfType<Button>()
            .LastOrDefault(b => b.IsVisible && (!bare || Clean(b.Text) == null) && Grid.GetRow(b) == Grid.GetRow(shown) && Grid.GetColumn(b) == Grid.GetColumn(shown)
                && Grid.GetRowSpan(b) == Grid.GetRowSpan(shown) && Grid.GetColumnSpan(b) == Grid.GetColumnSpan(shown)) : null;

        /// <summary>Types into the entry or editor with this placeholder; of several, the front one (an open dialog's, shown last).</summary>
        public static bool Type(string placeholder, string text) => Loop.Invoke(() =>
        {
            var input = Elements().OfType<InputView>().LastOrDefault(i => (i as Entry)?.Placeholder == placeholder || (i as Editor)?.Placeholder == placeholder);
            if (input == null)
            {
                return false;
            }
            input.Text = text;
            return true;
        });

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ListView, Tuple<object, int>> scrolled =
            new System.Runtime.CompilerServices.ConditionalWeakTable<ListView, Tuple<object, int>>();

        /// <summary>Scrolls the lists on screen down to their end: each row not yet seen comes into view (the platform's cell appearing).</summary>
        public static void Scroll() => Loop.Invoke(() =>
        {
            foreach (var list in Elements().OfType<ListView>().ToList())
            {
                // A new items source starts again at the top.
                int seen = scrolled.TryGetValue(list, out var last) && last.Item1 == list.ItemsSource ? last.Item2 : 0;
                int count = list.TemplatedItems.Count;
                scrolled.AddOrUpdate(list, Tuple.Create((object)list.ItemsSource, count));
                for (int i = seen; i < count; i++)
                {
                    list.SendCellAppearing(list.TemplatedItems[i]);
                }
            }
            // A Telerik list scrolled to its end asks for more items.
            foreach (var list in Elements().OfType<RadListView>().ToList())
            {
                list.RaiseLoadOnDemand();
            }
        });

        /// <summary>
        /// The hardware back button, as the platform hands it on: to the top modal page, else to the main page (a navigation
        /// page asks its current page, then pops it); an unhandled back closes the modal page.
        /// </summary>
        public static void Back() => Loop.Invoke(() =>
        {
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            var handled = (modal ?? main)?.SendBackButtonPressed() ?? true;
            if (!handled && modal != null)
            {
                main.Navigation.PopModalAsync();
            }
        });

        /// <summary>Waits until the condition holds on the main loop, or throws after the timeout.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 10, string what = null)
        {
            // Three times the time asked, so a slow or busy machine still gets there.
            var until = DateTime.UtcNow.AddSeconds(seconds * 3);
            while (!Loop.Invoke(condition))
            {
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException($"Timed out waiting for {what ?? "condition"}. Screen:\n{Screen}");
                }
                Thread.Sleep(50);
            }
        }

        public static void WaitForText(string text, int seconds = 10) => WaitFor(() => Render().Contains(text), seconds, $"\"{text}\"");
    }
}
