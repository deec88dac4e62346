// Stand-in for the game's WPF host on a machine with no window (the host's part is in
// 007/src/WeatherTypingM/WPF): it starts the game on the headless platform with the headless
// services, hands it the keys and commands of a text line, and tells what the current page shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.plugin;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using IOKeyCode = com.garvilin.Common.IO.KeyCode;

namespace Headless
{
    public static class GameHost
    {
        public static com.garvilin.WeatherTyping.App App { get; private set; }

        private static readonly Keyboard _keyboard = new Keyboard();
        private static readonly List<AlertArguments> _alerts = new List<AlertArguments>();

        /// <summary>
        /// What the WPF host's window does at its start: the platform, the services, the game.
        /// </summary>
        public static void Start(string[] args)
        {
            HeadlessForms.Init();
            DependencyService.RegisterSingleton<IKeyboard>(_keyboard);
            DependencyService.RegisterSingleton<IMouse>(new Mouse());
            DependencyService.RegisterSingleton<IFilePicker>(new FilePicker());
            DependencyService.RegisterSingleton<ILanguage>(new Language());
            DependencyService.RegisterSingleton<IAppVersion>(new AppVersion());
            DependencyService.RegisterSingleton<IWindowOperation>(new WindowOperation());
            DependencyService.RegisterSingleton<IPluginLoader>(new PluginLoader());
            // The page's alerts wait here for an answer (:ok, :cancel), as a window's dialog would;
            // a new start has none yet.
            lock (_alerts)
            {
                _alerts.Clear();
            }
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(GameHost), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(GameHost), Page.AlertSignalName, (page, alert) =>
            {
                lock (_alerts)
                {
                    _alerts.Add(alert);
                }
            });
            com.garvilin.WeatherTyping.App.NativeParameters = args;
            App = HeadlessForms.Invoke(() => new com.garvilin.WeatherTyping.App());
            // The window renders the main page, which shows the game's alerts.
            HeadlessForms.Invoke(() => App.MainPage.IsPlatformEnabled = true);
            HeadlessForms.LoadApplication(App);
        }

        /// <summary>
        /// What the host's window does when it closes.
        /// </summary>
        public static void Stop()
        {
            var done = HeadlessForms.Invoke(() => (App.MainPage as com.garvilin.WeatherTyping.MainPage).Destroy());
            done.Wait(TimeSpan.FromSeconds(10));
        }

        public static Page CurrentPage => HeadlessForms.Invoke(() =>
        {
            Page page = App.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        });

        /// <summary>
        /// Waits until the condition holds, up to the timeout; true when it did.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            for (int i = 0; i < milliseconds / 50; i++)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// A line of text is typed key by key; a line starting with ':' is a command:
        /// :key [ctrl+]NAME|CODE, :click TEXT, :set N VALUE, :file PATH, :ok, :cancel (an alert's answer),
        /// :wait MS, :show, :quit.
        /// </summary>
        public static void Execute(string line)
        {
            if (!line.StartsWith(":"))
            {
                foreach (char c in line)
                {
                    Type(c);
                }
                return;
            }
            string[] words = line.Substring(1).Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "key":
                    // ctrl+NAME|CODE holds Ctrl through the key, as Ctrl+; (zoom) or Ctrl+Z (undo).
                    bool ctrl = arg.StartsWith("ctrl+");
                    arg = ctrl ? arg.Substring(5) : arg;
                    if (!Keys.TryGetValue(arg, out int code) && !int.TryParse(arg, out code))
                    {
                        Console.WriteLine("no key " + arg);
                        break;
                    }
                    Press(code, false, ctrl);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "set":
                    string[] pair = arg.Split(new[] { ' ' }, 2);
                    if (!int.TryParse(pair[0], out int index))
                    {
                        Console.WriteLine("no input " + pair[0]);
                        break;
                    }
                    Set(index, pair.Length > 1 ? pair[1] : "");
                    break;
                case "file":
                    FilePicker.Hand(arg);
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(arg));
                    break;
                case "ok":
                case "cancel":
                    AlertArguments alert;
                    lock (_alerts)
                    {
                        alert = _alerts.FirstOrDefault();
                        _alerts.Remove(alert);
                    }
                    alert?.SetResult(words[0] == "ok");
                    break;
                case "quit":
                    Stop();
                    break;
            }
        }

        private static readonly Dictionary<string, int> Keys = new Dictionary<string, int>
        {
            { "enter", IOKeyCode.Enter }, { "esc", IOKeyCode.Escape }, { "space", IOKeyCode.Space },
            { "backspace", IOKeyCode.Backspace }, { "tab", IOKeyCode.Tab }, { "up", IOKeyCode.Up },
            { "down", IOKeyCode.Down }, { "left", IOKeyCode.Left }, { "right", IOKeyCode.Right },
            { "pageup", IOKeyCode.PageUp }, { "pagedown", IOKeyCode.PageDown },
        };

        private static readonly string Punctuation = "-^\\@[;:],./";

        private static void Type(char c)
        {
            if (c >= 'a' && c <= 'z') Press(IOKeyCode.A + (c - 'a'));
            else if (c >= 'A' && c <= 'Z') Press(IOKeyCode.A + (c - 'A'), true);
            else if (c >= '0' && c <= '9') Press(IOKeyCode.Num0 + (c - '0'));
            else if (c == ' ') Press(IOKeyCode.Space);
            else if (Punctuation.IndexOf(c) >= 0) Press(new[] { IOKeyCode.Minus, IOKeyCode.Circumflex, IOKeyCode.Yen, IOKeyCode.At, IOKeyCode.LeftBracket, IOKeyCode.Semicolon, IOKeyCode.Colon, IOKeyCode.RightBracket, IOKeyCode.Comma, IOKeyCode.Period, IOKeyCode.Slash }[Punctuation.IndexOf(c)]);
        }

        /// <summary>
        /// As the host does with a key: the current page hears the press, and the press and the
        /// release go where the game reads keys.
        /// </summary>
        private static void Press(int code, bool shift = false, bool ctrl = false)
        {
            if (shift) Key(IOKeyCode.Shift, true);
            if (ctrl) Key(IOKeyCode.Ctrl, true);
            var page = CurrentPage;
            if (page is IKeyboardListener listener)
            {
                HeadlessForms.Invoke(() => listener.OnKey(code | (shift ? IOKeyCode.Shift : 0) | (ctrl ? IOKeyCode.Ctrl : 0)));
            }
            Key(code, true);
            Key(code, false);
            if (ctrl) Key(IOKeyCode.Ctrl, false);
            if (shift) Key(IOKeyCode.Shift, false);
        }

        private static void Key(int code, bool pressed)
        {
            _keyboard.AddKeys(new com.garvilin.Common.CommonNative.KeyData { VirtualKey = (com.garvilin.Common.Util.KeyCode)code, Pressed = pressed });
        }

        private static void Click(string text)
        {
            HeadlessForms.Invoke(() =>
            {
                var buttons = Visible(CurrentPageOnMain()).OfType<Button>().ToList();
                var button = buttons.FirstOrDefault(x => x.Text == text) ?? buttons.FirstOrDefault(x => x.Text != null && x.Text.Contains(text));
                if (button == null)
                {
                    Console.WriteLine("no button " + text);
                    return;
                }
                ((IButtonController)button).SendClicked();
            });
        }

        private static void Set(int index, string value)
        {
            HeadlessForms.Invoke(() =>
            {
                var input = Visible(CurrentPageOnMain()).Where(IsInput).ElementAtOrDefault(index - 1);
                switch (input)
                {
                    case InputView field:
                        // As a user does: the field takes the focus, gets the text, and leaves it.
                        ((IVisualElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                        field.Text = value;
                        ((IVisualElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                        break;
                    case Switch toggle: toggle.IsToggled = value == "on"; break;
                    case Picker picker: picker.SelectedIndex = picker.Items.IndexOf(value); break;
                    case Slider slider: slider.Value = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                    default: Console.WriteLine("no input " + index); break;
                }
            });
        }

        private static bool IsInput(Element e) => e is Entry || e is Editor || e is Switch || e is Picker || e is Slider;

        private static Page CurrentPageOnMain()
        {
            Page page = App.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                page = container.CurrentPage;
            }
            return page;
        }

        /// <summary>
        /// The page's name and, in order, what it shows: texts, [buttons] ((off) when disabled),
        /// #N inputs, list rows.
        /// </summary>
        public static string Describe()
        {
            return HeadlessForms.Invoke(() =>
            {
                var page = CurrentPageOnMain();
                var lines = new List<string> { "== " + page?.GetType().Name };
                lock (_alerts)
                {
                    lines.AddRange(_alerts.Select(x => "!! " + x.Message + (x.Accept != null ? " [" + x.Accept + "]" : "") + (x.Cancel != null ? " [" + x.Cancel + "]" : "")));
                }
                int inputs = 0;
                foreach (var e in Visible(page))
                {
                    switch (e)
                    {
                        case Button b: lines.Add("[" + b.Text + "]" + (b.IsEnabled ? "" : " (off)")); break;
                        case Label l when !string.IsNullOrEmpty(l.Text): lines.Add(l.Text); break;
                        case Label l when l.FormattedText != null && l.FormattedText.Spans.Count > 0: lines.Add(string.Concat(l.FormattedText.Spans.Select(x => x.Text))); break;
                        case Entry en: lines.Add("#" + ++inputs + " <" + en.Text + ">"); break;
                        case Editor ed: lines.Add("#" + ++inputs + " <" + ed.Text + ">"); break;
                        case Switch s: lines.Add("#" + ++inputs + " (" + (s.IsToggled ? "on" : "off") + ")"); break;
                        case Slider sl: lines.Add("#" + ++inputs + " [" + sl.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]"); break;
                        case Picker p: lines.Add("#" + ++inputs + " {" + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "") + "} of " + string.Join(", ", p.Items)); break;
                    }
                }
                return string.Join(Environment.NewLine, lines);
            });
        }

        /// <summary>
        /// The visible elements under root, depth first; a list view's rows are made from its
        /// template as its renderer would.
        /// </summary>
        private static IEnumerable<Element> Visible(Element root)
        {
            if (root == null || (root is VisualElement v && !v.IsVisible))
            {
                yield break;
            }
            yield return root;
            IEnumerable<Element> children = ((IElementController)root).LogicalChildren;
            if (root is ListView list && list.ItemsSource != null)
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                children = Enumerable.Range(0, cells.Count).Select(i => cells[i] as ViewCell).Where(x => x != null).Select(x => (Element)x.View);
            }
            foreach (var child in children.ToList())
            {
                foreach (var e in Visible(child))
                {
                    yield return e;
                }
            }
        }
    }
}
