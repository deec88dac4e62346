/*
 * Runs the settings page shown before a game starts, where the player sets name, color, input
 * method, keyboard, word list and match rules, plus replay or CPU options depending on the game
 * mode. Instance() hands out one cached page per game mode. OnAppearing builds menu rows into
 * _menus through InitMenu; each row is a view bound to a menu model tagged with a string ID, and
 * GetMenu finds models by that ID. Row callbacks go through OnChanged, which refreshes the help
 * text and re-evaluates OkCommand, whose CanOk runs Check to validate rows and rebuild the battle
 * info text. Start saves row values into the configuration before starting the game, while shut-up
 * callbacks lock the host's rule rows or reveal the host's rules to a guest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.plugin.input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageEditRule : ContentPage, INotifyPropertyChanged, IKeyboardListener, IAuth
    {
        /// <summary>
        /// Backing field for Client; assigning through the property also refreshes both player
        /// panels.
        /// </summary>
        private P2PClient _client;
        /// <summary>
        /// Cached page returned by Instance(); cleared by Reconstruct so the next Instance() call
        /// builds a fresh page.
        /// </summary>
        private static PageEditRule _instance;
        /// <summary>
        /// Game mode that was current when Instance() last ran; a different mode on the next call
        /// discards the cached page.
        /// </summary>
        private static game.WeatherTypingApplication.GameMode _lastmode;
        /// <summary>
        /// Keyboard row created by InitMenuPlayer, kept so OnKey can offer keys to it before the
        /// page's own Enter/Escape handling; reset to null when OnDisappearing destroys the menu.
        /// </summary>
        private IKeyboardListener _kbUI;
        /// <summary>
        /// True only between a completed OnAppearing and the next OnDisappearing; Start and Back do
        /// nothing while it is false, and OnDisappearing returns early so teardown never runs
        /// twice.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// While true, CanOk answers true without checking anything; OnAppearing raises the command
        /// events once in this state and then again with real validation.
        /// </summary>
        private bool _initbutton;
        /// <summary>
        /// Backing field for Info, which the info label is bound to in the constructor.
        /// </summary>
        private FormattedString _info;
        /// <summary>
        /// Set by the word row through OnRef; while true, OnAppearing skips InitMenu and
        /// OnDisappearing keeps the existing menu rows instead of clearing them, so the rows
        /// survive leaving and re-entering the page.
        /// </summary>
        private bool _ref;
        /// <summary>
        /// Name of the row whose help is shown, written by OnRuleSelected.
        /// </summary>
        private string _item = "";

        public P2PClient Client
        {
            get
            {
                return _client;
            }

            set
            {
                _client = value;
                // Assigning a client refreshes the narrow and wide player panels together.
                UpdateList();
            }
        }

        public string Item
        {
            get
            {
                return _item;
            }

            set
            {
                _item = value;
                OnPropertyChanged();
            }
        }

        private string _description = "";

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both panel variants are updated together so whichever one the layout shows is current.
        /// </summary>
        private void UpdateList()
        {
            _playerPanelNarrow.Update();
            _playerPanelWide.Update();
        }

        public string TitleName
        {
            get
            {
                // Picks a resource key per mode; both battle modes share the lobby title. For a
                // mode outside these five cases titleName stays null and that null is what is
                // passed to GetString.
                string titleName = null;
                switch (game.WeatherTypingApplication.Instance.GetGameMode())
                {
                    case game.WeatherTypingApplication.GameMode.Single:
                        titleName = "TitleSingleName";
                        break;
                    case game.WeatherTypingApplication.GameMode.BattleHost:
                        titleName = "TitleLobbyName";
                        break;
                    case game.WeatherTypingApplication.GameMode.BattleClient:
                        titleName = "TitleLobbyName";
                        break;
                    case game.WeatherTypingApplication.GameMode.CPU:
                        titleName = "TitleCPUName";
                        break;
                    case game.WeatherTypingApplication.GameMode.Replay:
                        titleName = "TitleReplayName";
                        break;
                }

                return ResourceManager.Instance.GetString(titleName);

            }
        }

        public string AutomationID
        {
            get
            {
                // Returns the mode's name as a plain string for automation, or null for any mode
                // not listed.
                switch (game.WeatherTypingApplication.Instance.GetGameMode())
                {
                    case game.WeatherTypingApplication.GameMode.Single:
                        return "Single";
                    case game.WeatherTypingApplication.GameMode.BattleHost:
                        return "BattleHost";
                    case game.WeatherTypingApplication.GameMode.BattleClient:
                        return "BattleClient";
                    case game.WeatherTypingApplication.GameMode.CPU:
                        return "CPU";
                    case game.WeatherTypingApplication.GameMode.Replay:
                        return "Replay";
                    default:
                        return null;
                }

            }
        }

        public string StartLabel
        {
            get
            {
                // The shut-up label replaces OK in two cases, both only while shut-up is not yet
                // active: hosting through a lobby Host connection, or being BattleHost over a
                // Direct lobby connection. OnAppearing, OnPostChangePlayer and OnShutUp raise a
                // change notification for this property so the button text follows.
                if (Lobby.LobbyCS.Instance != null && Lobby.LobbyCS.Instance.Connection == Lobby.LobbyCS.ConnectionType.Host && !game.WeatherTypingApplication.Instance.IsShutUp)
                {
                    return ResourceManager.Instance.GetString("ButtonShutUp");
                }
                else if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost
                    && Lobby.LobbyCS.Instance != null && Lobby.LobbyCS.Instance.Connection == Lobby.LobbyCS.ConnectionType.Direct
                    && !game.WeatherTypingApplication.Instance.IsShutUp)
                {
                    return ResourceManager.Instance.GetString("ButtonShutUp");
                }
                return ResourceManager.Instance.GetString("ButtonOK");
            }
        }

        private DelegateCommand _okCommand;

        public DelegateCommand OkCommand
        {
            get
            {
                // Created on first access and then reused, so every RaiseCanExecuteChanged call
                // reaches the same command the button is bound to; CanOk decides whether it is
                // enabled.
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand(new DelegateCommand.ExecuteCommand(OnOk), new DelegateCommand.CanExecuteCommand(CanOk));
                }
                return _okCommand;
            }
        }

        private DelegateCommand _cancelCommand;

        public DelegateCommand CancelCommand
        {
            get
            {
                // Created once like OkCommand; CanCancel disables it when the app was launched
                // with a replay parameter.
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(new DelegateCommand.ExecuteCommand(OnCancel), new DelegateCommand.CanExecuteCommand(CanCancel));
                }
                return _cancelCommand;
            }
        }

        public static void Reconstruct()
        {
            // Only drops the cached reference; the next Instance() call constructs a new page and
            // builds its menus again.
            _instance = null;
        }

        /// <summary>
        /// Shared layout manager: OnAppearing registers the panels, label, menu and buttons with
        /// it, every menu row receives it as LayoutManager, size changes are forwarded to it, and
        /// OnDisappearing clears it.
        /// </summary>
        private LayoutConditionManager _layoutCondition = new LayoutConditionManager();

        private void OnSizeChanged(Object sender, System.EventArgs e)
        {
            // Passes false as the third argument; InitMenu makes the same call with true once the
            // rows are in place.
            _layoutCondition.SizeChanged(Width, Height, false);
        }

        /// <summary>
        /// Result of the last SetReplay; Check returns false while it is false, which keeps Start
        /// disabled.
        /// </summary>
        private bool _replayOK = true;

        /// <summary>
        /// Reads the replay through the application, and when check is non-null compares the
        /// returned string to it ignoring case under the current culture. A mismatch logs and
        /// throws into the catch, so both a read failure and a mismatch set _replayOK to false and
        /// report the message through OnError without rethrowing. Being async void, callers cannot
        /// await it; _replayOK changes only after the read finishes.
        /// </summary>
        public async void SetReplay(string replay, string check)
        {
            try
            {
                string rep = await game.WeatherTypingApplication.Instance.ReadReplay(replay);
                if (check != null && !rep.Equals(check, StringComparison.CurrentCultureIgnoreCase))
                {
                    LogWriter.Instance.Out("PageRankingItem: OnReplay: Wrong Replay Data", LogWriter.LogLevel.Error);
                    throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                }
                _replayOK = true;
            }
            catch (Exception e)
            {
                _replayOK = false;
                game.WeatherTypingApplication.Instance.OnError(e.Message, false);
                return;
            }
        }

        public static PageEditRule Instance()
        {
            // A mode switch invalidates the cached page, because the rows built by InitMenu depend
            // on the mode. Example: a page built in Single mode is discarded the first time
            // Instance() runs in CPU mode, and later calls in CPU mode reuse the new page.
            if (game.WeatherTypingApplication.Instance.GetGameMode() != _lastmode)
            {
                Reconstruct();
                _lastmode = game.WeatherTypingApplication.Instance.GetGameMode();
            }
            if (_instance == null)
            {
                _instance = new PageEditRule();
            }
            // Runs on every call, including when the cached page is reused.
            game.WeatherTypingConfig.Instance.ChangeBackground();
            return _instance;
        }

        public ProxyAuth GetProxyAuth()
        {
            // Returns the page's proxy authentication control; OnKey also routes all keys to it
            // while it is open.
            return _proxyAuth;
        }

        private PageEditRule()
        {
            // Only Instance() constructs the page, which keeps a single page per mode.
            InitializeComponent();

            // The page is its own binding context, so XAML bindings read properties such as
            // TitleName, StartLabel, OkCommand and IsShowChat directly from it.
            BindingContext = this;
            // Binds the label to Info so each Info assignment made by Check appears without
            // further calls.
            _infoLabel.SetBinding(Label.FormattedTextProperty, "Info");
        }
        /// <summary>
        /// Components are fractions in the 0..1 range; Check uses this color for the bold spans
        /// that show the host name and free slot count.
        /// </summary>
        private Color HighlightFontColor = new Color(1, 0.79, 0.24);

        /// <summary>
        /// Builds all menu rows for the current mode. History is awaited first, then the
        /// HeaderStyle resource is looked up; if it is missing, headerStyle stays null and the
        /// as-casts pass null as the group style. Sections are then added in a fixed order: replay,
        /// player, rules, CPU. The final calls apply the replay enable state and lay out the new
        /// rows.
        /// </summary>
        private async Task InitMenu()
        {

            await game.WeatherTypingApplication.Instance.ReadHistory();
            object headerStyle;
            (Resources).TryGetValue("HeaderStyle", out headerStyle);
            List<InputMethod> allIM = InputMethodFactory.InputMethods.ToList();
            // Orders by name, and for equal names puts the higher version first: for versions 2
            // and 3 the result is negative when x is version 3, so 3 comes before 2.
            // SelectInputMethod keeps the first loaded entry per Author and Name, so this order
            // makes the newest loaded version win.
            allIM.Sort((InputMethod x, InputMethod y) =>
            {
                int result = string.Compare(x.Name, y.Name);
                if (result == 0)
                {
                    result = y.Version - x.Version;
                }
                return result;
            });
            List<InputKeyboardImpl> allIK = InputKeyboardFactory.InputKeyboards.ToList();
            // Same ordering for keyboards, so SelectInputKeyboard keeps the newest loaded version
            // of each Author and Name.
            allIK.Sort((InputKeyboardImpl x, InputKeyboardImpl y) =>
            {
                int result = string.Compare(x.Name, y.Name);
                if (result == 0)
                {
                    result = y.Version - x.Version;
                }
                return result;
            });

            // Only the first group header added receives First = true; each section clears the
            // flag after adding its group.
            bool first = true;
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Replay)
            {
                InitMenuReplay(headerStyle as Style, first);
                first = false;
            }

            // Every mode listed here gets the player section; Replay gets it after its replay
            // section.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Single
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleClient
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.CPU
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Replay)
            {
                InitMenuPlayer(headerStyle as Style, first, allIM, allIK);
                first = false;
            }

            // Single, BattleHost and CPU modes get editable rule rows.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Single
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.CPU)
            {
                await InitMenuRuleHost(headerStyle as Style, first);
                first = false;
            }

            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleClient)
            {
                // With rule version 4 enabled a battle guest gets read-only labels filled from the
                // host's rules; without it the guest gets the same editable rule rows as a host.
                if (game.VersionWeatherTyping.InstanceApp.EnableRuleV4())
                {
                    InitMenuRuleGuest(headerStyle as Style, first);
                }
                else
                {
                    await InitMenuRuleHost(headerStyle as Style, first);
                }
                first = false;
            }
            // CPU mode adds the computer opponent section after the rule rows.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.CPU)
            {
                InitMenuCPU(headerStyle as Style, first, allIM);
                first = false;
            }
            // Called with null arguments to apply the replay row's enable state to the player
            // rows; outside Replay mode only its OnChanged step runs, which with a null sender
            // just re-evaluates OkCommand.
            OnReplayLocalChanged(null, null);
            // Passes true now that all rows exist, so the new rows get laid out for the current
            // size.
            _layoutCondition.SizeChanged(Width, Height, true);
        }

        /// <summary>
        /// Adds a two-entry picker, Yes first and No second, preselected from the stored
        /// ReplayLocal flag. Check, Save and OnReplayLocalChanged tell the choices apart by
        /// comparing the localized Name strings, so the two resource strings must differ.
        /// </summary>
        private void InitMenuReplay(Style headerStyle, bool first)
        {
            ObservableCollection<MenuItemPicker.Item> itemsLocal = new ObservableCollection<MenuItemPicker.Item>();
            itemsLocal.Add(new MenuItemPicker.Item()
            {
                Name = ResourceManager.Instance.GetString("RuleReplayLocalYes")
            });
            itemsLocal.Add(new MenuItemPicker.Item()
            {
                Name = ResourceManager.Instance.GetString("RuleReplayLocalNo")
            });
            MenuItemPicker.Item selectedLocal = null;
            if (game.WeatherTypingConfig.Instance.ReplayLocal)
            {
                selectedLocal = itemsLocal[0];
            }
            else
            {
                selectedLocal = itemsLocal[1];
            }
            _menus.Children.Add(new MenuGroupUI()
            {
                BindingContext = new MenuGroup()
                {
                    GroupStyle = headerStyle,
                    Size = Common.UI.FontSize.Instance.HeaderSize,
                    Name = ResourceManager.Instance.GetString("RuleMenuReplay"),
                    First = first
                }
            });
            _menus.Children.Add(new MenuItemPickerUI()
            {
                BindingContext = new MenuItemPicker()
                {
                    ID = "ReplayLocal",
                    Name = ResourceManager.Instance.GetString("RuleReplayLocal"),
                    Description = ResourceManager.Instance.GetString("RuleReplayLocalDescription"),
                    Items = itemsLocal,
                    Selected = selectedLocal,
                    ComboChanged = OnReplayLocalChanged,
                    HelpClicked = OnHelp,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });

        }

        /// <summary>
        /// Adds the player rows with IDs PlayerName, PlayerColor, InputMethod and InputKeyboard,
        /// preselecting values from the stored configuration.
        /// </summary>
        private void InitMenuPlayer(Style headerStyle, bool first, List<InputMethod> allIM, List<InputKeyboardImpl> allIK)
        {
            com.garvilin.Common.Primitive.Color color = game.WeatherTypingConfig.Instance.PlayerColor;
            ObservableCollection<MenuItemInputMethod.InputMethodDisplay> inputmethods = new ObservableCollection<MenuItemInputMethod.InputMethodDisplay>();
            // Fills inputmethods with the usable methods and returns the entry for the stored
            // method, or a fallback when it is not usable.
            MenuItemInputMethod.InputMethodDisplay inputmethod = SelectInputMethod(allIM, ref inputmethods, game.WeatherTypingConfig.Instance.UserInputMethod);
            ObservableCollection<InputKeyboard> inputkeyboards = new ObservableCollection<InputKeyboard>();
            // The stored keyboard is looked up by the stored input method; the null-conditional
            // yields null when the keyboard dictionary itself is null, which makes
            // SelectInputKeyboard fall back to a default.
            InputKeyboard inputkeyboard = SelectInputKeyboard(allIK, ref inputkeyboards, game.WeatherTypingConfig.Instance.UserKeyboard?[game.WeatherTypingConfig.Instance.UserInputMethod]);
            _menus.Children.Add(new MenuGroupUI()
            {
                BindingContext = new MenuGroup()
                {
                    GroupStyle = headerStyle,
                    Size = Common.UI.FontSize.Instance.HeaderSize,
                    Name = ResourceManager.Instance.GetString("RuleMenuPlayer"),
                    First = first
                }
            });
            first = false;
            _menus.Children.Add(new MenuItemTextBoxUI()
            {
                BindingContext = new MenuItemTextBox()
                {
                    ID = "PlayerName",
                    Name = ResourceManager.Instance.GetString("RulePlayerName"),
                    Description = ResourceManager.Instance.GetString("RulePlayerDescription"),
                    Text = game.WeatherTypingConfig.Instance.PlayerName,
                    TextChanged = OnTextChanged,
                    HelpClicked = OnHelp,
                    MaxLength = game.WeatherTypingConfig.Instance.PlayerNameMax,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });
            _menus.Children.Add(new MenuItemColorUI()
            {
                BindingContext = new MenuItemColor()
                {
                    ID = "PlayerColor",
                    Name = ResourceManager.Instance.GetString("RulePlayerColor"),
                    Description = ResourceManager.Instance.GetString("RuleColorDescription"),
                    SelectedColor = color,
                    ColorChanged = OnChanged,
                    HelpClicked = OnHelp,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });
            _menus.Children.Add(new MenuItemInputMethodUI()
            {
                BindingContext = new MenuItemInputMethod()
                {
                    ID = "InputMethod",
                    Name = ResourceManager.Instance.GetString("RuleInputMethod"),
                    Description = ResourceManager.Instance.GetString("RuleInputMethodDescription"),
                    InputMethods = inputmethods,
                    SelectedInputMethod = inputmethod,
                    InputMethodChanged = OnInputMethodChanged,
                    HelpClicked = OnHelp,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });
            // Kept in _kbUI as well as added to the menu, so OnKey can forward keys to it.
            // CurrentInputMethod starts as the preselected method, or null when no method is
            // usable; OnInputMethodChanged updates it later.
            _kbUI = new MenuItemInputKeyboardUI()
            {
                BindingContext = new MenuItemInputKeyboard()
                {
                    ID = "InputKeyboard",
                    Name = ResourceManager.Instance.GetString("RuleInputKeyboard"),
                    Description = ResourceManager.Instance.GetString("RuleInputKeyboardDescription"),
                    InputKeyboards = inputkeyboards,
                    SelectedInputKeyboard = inputkeyboard,
                    InputKeyboardChanged = OnInputKeyboardChanged,
                    InputKeyCodeChanged = OnInputKeyCodeChanged,
                    CurrentInputMethod = inputmethod?.InputMethod,
                    HelpClicked = OnHelp,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            // The row is stored under its interface type, so it is cast back to View for the
            // layout.
            _menus.Children.Add((View)_kbUI);
        }

        /// <summary>
        /// Builds the editable rule rows from the stored Rule: word count, word list, win
        /// condition, total accuracy limit, per-word accuracy limit and wait time. Option lists are
        /// prepared first, then rows are added in display order.
        /// </summary>
        private async Task InitMenuRuleHost(Style headerStyle, bool first)
        {
            ObservableCollection<MenuItemComboBox.Item> items = new ObservableCollection<MenuItemComboBox.Item>();
            MenuItemComboBox.Item selectedWord = null;
            // Preset word counts offered in the combo box. When the stored count is not one of
            // them, selectedWord stays null while the row's Text still shows the stored number,
            // and the user may type any value up to five characters.
            foreach (int size in new int[] { 1, 2, 3, 5, 7, 10, 20, 30, 50, 70, 100 })
            {
                MenuItemComboBox.Item item = new MenuItemComboBox.Item()
                {
                    Name = size.ToString()
                };
                if (size == game.WeatherTypingConfig.Instance.Rule.Words)
                {
                    selectedWord = item;
                }
                items.Add(item);
            }

            ObservableCollection<MenuItemPicker.Item> itemsWinAll = new ObservableCollection<MenuItemPicker.Item>();
            MenuItemPicker.Item selectedWinAll = null;

            MenuItemPicker.Item winAll1 = new MenuItemPicker.Item()
            {
                Name = ResourceManager.Instance.GetString("RuleWinAllTotalPoint"),
                Description = ResourceManager.Instance.GetString("RuleWinAllTotalPointDescription")
            };
            if (game.WeatherTypingConfig.Instance.Rule.WinAll == model.Rule.WinAllType.TotalPoint)
            {
                selectedWinAll = winAll1;
            }
            itemsWinAll.Add(winAll1);

            MenuItemPicker.Item winAll2 = new MenuItemPicker.Item()
            {
                Name = ResourceManager.Instance.GetString("RuleWinAllWords"),
                Description = ResourceManager.Instance.GetString("RuleWinAllWordsDescription")
            };
            if (game.WeatherTypingConfig.Instance.Rule.WinAll == model.Rule.WinAllType.Word)
            {
                selectedWinAll = winAll2;
            }
            itemsWinAll.Add(winAll2);

            // A stored value matching neither option falls back to the total-point option.
            if (selectedWinAll == null)
            {
                selectedWinAll = winAll1;
            }

            ObservableCollection<MenuItemPicker.Item> accuracyLimitTotalItems = new ObservableCollection<MenuItemPicker.Item>();
            MenuItemPicker.Item accuracyLimitTotalSelected = null;
            // First entry means no limit and carries Tag 0; the loop then adds 80, 85, 90, 95 and
            // 100, six entries in all. Save reads the limit back from Tag, so the display text
            // never needs parsing. A stored value not in this set leaves the selection null.
            MenuItemPicker.Item temp = new MenuItemPicker.Item()
            {
                Name = ResourceManager.Instance.GetString("AccuracyLimitNo"),
                Tag = 0
            };
            if (game.WeatherTypingConfig.Instance.Rule.AccuracyLimitTotal == 0)
            {
                accuracyLimitTotalSelected = temp;
            }
            accuracyLimitTotalItems.Add(temp);
            for (int index = 80; index <= 100; index += 5)
            {
                temp = new MenuItemPicker.Item()
                {
                    Name = string.Format(ResourceManager.Instance.GetString("AccuracyLimitTotalUnit"), index.ToString()),
                    Tag = index
                };
                if (game.WeatherTypingConfig.Instance.Rule.AccuracyLimitTotal == index)
                {
                    accuracyLimitTotalSelected = temp;
                }
                accuracyLimitTotalItems.Add(temp);
            }

            ObservableCollection<MenuItemPicker.Item> itemsWaitTime = new ObservableCollection<MenuItemPicker.Item>();
            MenuItemPicker.Item selectedWaitTime = null;
            // Eleven entries from 0 to 1000 in steps of 100; 0 is shown with the "no wait" text
            // and the others with the formatted value. A stored value that is not a multiple of
            // 100 in that range leaves the selection null.
            for (int index = 0; index <= 1000; index += 100)
            {
                MenuItemPicker.Item itemTemp = new MenuItemPicker.Item()
                {
                    Name = index == 0 ? ResourceManager.Instance.GetString("WaitTimeNo") : string.Format(ResourceManager.Instance.GetString("WaitTimeValue"), index),
                    Tag = index
                };
                if (index == game.WeatherTypingConfig.Instance.Rule.WaitTime)
                {
                    selectedWaitTime = itemTemp;
                }
                itemsWaitTime.Add(itemTemp);
            }

            _menus.Children.Add(new MenuGroupUI()
            {
                BindingContext = new MenuGroup()
                {
                    GroupStyle = headerStyle,
                    Size = Common.UI.FontSize.Instance.HeaderSize,
                    Name = ResourceManager.Instance.GetString("RuleMenuRule"),
                    First = first
                }
            });

            _menus.Children.Add(new MenuItemComboBoxUI()
            {
                BindingContext = new MenuItemComboBox()
                {
                    ID = "WordCount",
                    Name = ResourceManager.Instance.GetString("RuleWordCount"),
                    Description = ResourceManager.Instance.GetString("RuleWordCountDescription"),
                    Items = items,
                    Selected = selectedWord,
                    Text = game.WeatherTypingConfig.Instance.Rule.Words.ToString(),
                    ComboChanged = OnWordCountSelectionChanged,
                    HelpClicked = OnHelp,
                    MaxLength = 5,
                    TextChanged = OnWordCountTextChanged,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });

            // The word row is built as a model first so InitWord can be awaited before the view is
            // added, letting the list be filled when the row appears. Its Ref callback drives _ref
            // through OnRef.
            MenuItemWord menuWord = new MenuItemWord()
            {
                ID = "Word",
                Name = ResourceManager.Instance.GetString("RuleWord"),
                Description = ResourceManager.Instance.GetString("RuleWordDescription"),
                Selected = null,
                IsEnabled = true,
                Ref = OnRef,
                SelectionChanged = OnWordChanged,
                HelpClicked = OnHelp,
                LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                LabelSize = Common.UI.FontSize.Instance.LabelSize,
                InputGrid = Common.UI.FontSize.Instance.InputGrid,
                InputSize = Common.UI.FontSize.Instance.InputSize
            };
            await menuWord.InitWord();
            _menus.Children.Add(new MenuItemWordUI()
            {
                BindingContext = menuWord,
                LayoutManager = _layoutCondition
            });


            // Win condition and total accuracy rows exist only outside Single mode;
            // UpdateRuleHost, Save and Check treat their absence as nothing to do because GetMenu
            // returns null for them.
            if (game.WeatherTypingApplication.Instance.GetGameMode() != game.WeatherTypingApplication.GameMode.Single)
            {
                _menus.Children.Add(new MenuItemPickerUI()
                {
                    BindingContext = new MenuItemPicker()
                    {
                        ID = "WinAll",
                        Name = ResourceManager.Instance.GetString("RuleWinAll"),
                        Description = ResourceManager.Instance.GetString("RuleWinAllDescription"),
                        Items = itemsWinAll,
                        Selected = selectedWinAll,
                        IsEnabled = true,
                        ComboChanged = OnWinAllChanged,
                        HelpClicked = OnHelp,
                        LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                        LabelSize = Common.UI.FontSize.Instance.LabelSize,
                        InputGrid = Common.UI.FontSize.Instance.InputGrid,
                        InputSize = Common.UI.FontSize.Instance.InputSize
                    },
                    LayoutManager = _layoutCondition
                });
                _menus.Children.Add(new MenuItemPickerUI()
                {
                    BindingContext = new MenuItemPicker()
                    {
                        ID = "AccuracyLimitTotal",
                        Name = ResourceManager.Instance.GetString("AccuracyLimitTotal"),
                        Description = ResourceManager.Instance.GetString("AccuracyLimitTotalDescription"),
                        Items = accuracyLimitTotalItems,
                        Selected = accuracyLimitTotalSelected,
                        IsEnabled = true,
                        ComboChanged = OnChanged,
                        HelpClicked = OnHelp,
                        LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                        LabelSize = Common.UI.FontSize.Instance.LabelSize,
                        InputGrid = Common.UI.FontSize.Instance.InputGrid,
                        InputSize = Common.UI.FontSize.Instance.InputSize
                    },
                    LayoutManager = _layoutCondition
                });
            }
            _menus.Children.Add(new MenuItemSwitchUI()
            {
                BindingContext = new MenuItemSwitch()
                {
                    ID = "AccuracyLimitWord",
                    Name = ResourceManager.Instance.GetString("AccuracyLimitWord"),
                    Description = ResourceManager.Instance.GetString("AccuracyLimitWordDescription"),
                    Checked = game.WeatherTypingConfig.Instance.Rule.AccuracyLimitWord == 100,
                    Changed = OnChanged,
                    HelpClicked = OnHelp,
                    IsEnabled = true,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                }
                ,
                LayoutManager = _layoutCondition
            });
            _menus.Children.Add(new MenuItemPickerUI()
            {
                BindingContext = new MenuItemPicker()
                {
                    ID = "WaitTime",
                    Name = ResourceManager.Instance.GetString("WaitTime"),
                    Description = ResourceManager.Instance.GetString("WaitTimeDescription"),
                    Items = itemsWaitTime,
                    Selected = selectedWaitTime,
                    IsEnabled = true,
                    ComboChanged = OnChanged,
                    HelpClicked = OnHelp,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            });

        }

        /// <summary>
        /// Enables or disables all six host rule rows at once; rows that were never added return
        /// null from GetMenu and are skipped. OnShutUp calls it in BattleHost mode with false while
        /// shut-up is active and with true once it is lifted.
        /// </summary>
        private void UpdateRuleHost(bool enable)
        {
            MenuItemComboBox wordCount = GetMenu("WordCount") as MenuItemComboBox;
            if (wordCount != null)
            {
                wordCount.IsEnabled = enable;
            }
            MenuItemWord word = GetMenu("Word") as MenuItemWord;
            if (word != null)
            {
                word.IsEnabled = enable;
            }
            MenuItemPicker winAll = GetMenu("WinAll") as MenuItemPicker;
            if (winAll != null)
            {
                winAll.IsEnabled = enable;
            }
            MenuItemPicker accuracyLimitTotal = GetMenu("AccuracyLimitTotal") as MenuItemPicker;
            if (accuracyLimitTotal != null)
            {
                accuracyLimitTotal.IsEnabled = enable;
            }
            MenuItemSwitch accuracyLimitWord = GetMenu("AccuracyLimitWord") as MenuItemSwitch;
            if (accuracyLimitWord != null)
            {
                accuracyLimitWord.IsEnabled = enable;
            }
            MenuItemPicker waittime = GetMenu("WaitTime") as MenuItemPicker;
            if (waittime != null)
            {
                waittime.IsEnabled = enable;
            }

        }

        /// <summary>
        /// Builds the guest's read-only rule view: a header, a waiting message with ID SettingGuest
        /// shown at first, and six labels hidden at first. Each view's IsVisible is bound to its
        /// model's IsShow, so UpdateRuleGuest only has to flip the models. While the message is
        /// visible Check returns false, so Start stays disabled until the host's rules are shown.
        /// </summary>
        public void InitMenuRuleGuest(Style headerStyle, bool first)
        {
            _menus.Children.Add(new MenuGroupUI()
            {
                BindingContext = new MenuGroup()
                {
                    GroupStyle = headerStyle,
                    Size = Common.UI.FontSize.Instance.HeaderSize,
                    Name = ResourceManager.Instance.GetString("RuleMenuRule"),
                    First = first
                }
            });

            MenuItemMessageUI message = new MenuItemMessageUI()
            {
                BindingContext = new MenuItemMessage()
                {
                    ID = "SettingGuest",
                    IsShow = true,
                    Size = Common.UI.FontSize.Instance.HeaderSize,
                    Text = ResourceManager.Instance.GetString("RuleMenuRuleSetting")
                }
            };
            // Without this binding, changing IsShow on the model would not hide or show the view.
            message.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(message);

            MenuItemLabelUI wordCount = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "WordCountGuest",
                    Name = ResourceManager.Instance.GetString("RuleWordCount"),
                    Description = ResourceManager.Instance.GetString("RuleWordCountDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            wordCount.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(wordCount);

            MenuItemLabelUI word = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "WordGuest",
                    Name = ResourceManager.Instance.GetString("RuleWord"),
                    Description = ResourceManager.Instance.GetString("RuleWordDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            word.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(word);

            MenuItemLabelUI winAll = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "WinAllGuest",
                    Name = ResourceManager.Instance.GetString("RuleWinAll"),
                    Description = ResourceManager.Instance.GetString("RuleWinAllDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            winAll.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(winAll);

            MenuItemLabelUI accuracyLimitTotal = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "AccuracyLimitTotalGuest",
                    Name = ResourceManager.Instance.GetString("AccuracyLimitTotal"),
                    Description = ResourceManager.Instance.GetString("AccuracyLimitTotalDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            accuracyLimitTotal.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(accuracyLimitTotal);

            MenuItemLabelUI accuracyLimitWord = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "AccuracyLimitWordGuest",
                    Name = ResourceManager.Instance.GetString("AccuracyLimitWord"),
                    Description = ResourceManager.Instance.GetString("AccuracyLimitWordDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            accuracyLimitWord.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(accuracyLimitWord);

            MenuItemLabelUI waitTime = new MenuItemLabelUI()
            {
                BindingContext = new MenuItemLabel()
                {
                    ID = "WaitTimeGuest",
                    Name = ResourceManager.Instance.GetString("WaitTime"),
                    Description = ResourceManager.Instance.GetString("WaitTimeDescription"),
                    HelpClicked = OnHelp,
                    IsShow = false,
                    LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                    LabelSize = Common.UI.FontSize.Instance.LabelSize,
                    InputGrid = Common.UI.FontSize.Instance.InputGrid,
                    InputSize = Common.UI.FontSize.Instance.InputSize
                },
                LayoutManager = _layoutCondition
            };
            waitTime.SetBinding(VisualElement.IsVisibleProperty, "IsShow");
            _menus.Children.Add(waitTime);

        }
        /// <summary>
        /// With show true, fills each label from RuleHost and hides the waiting message; with
        /// false, clears the texts, hides the labels and shows the message again. Example: a host
        /// total accuracy of 90 is displayed through the AccuracyLimitTotalUnit format with 90,
        /// while 0 shows the no-limit text; a per-word limit of 100 shows On and anything else Off.
        /// Missing rows are skipped, and both commands are re-evaluated because Check depends on
        /// the message visibility.
        /// </summary>
        private void UpdateRuleGuest(bool show)
        {
            MenuItemMessage message = GetMenu("SettingGuest") as MenuItemMessage;
            if (message != null)
            {
                message.IsShow = !show;
            }
            MenuItemLabel wordCount = GetMenu("WordCountGuest") as MenuItemLabel;
            if (wordCount != null)
            {
                wordCount.Text = (show ? game.WeatherTypingConfig.Instance.RuleHost.Words.ToString() : null);
                wordCount.IsShow = show;
            }
            MenuItemLabel word = GetMenu("WordGuest") as MenuItemLabel;
            if (word != null)
            {
                word.Text = (show ? game.WeatherTypingConfig.Instance.RuleHost.WordName : null);
                word.IsShow = show;
            }
            MenuItemLabel winAll = GetMenu("WinAllGuest") as MenuItemLabel;
            if (winAll != null)
            {
                winAll.Text = (show ? (game.WeatherTypingConfig.Instance.RuleHost.WinAll == model.Rule.WinAllType.TotalPoint
                    ? ResourceManager.Instance.GetString("RuleWinAllTotalPoint")
                    : ResourceManager.Instance.GetString("RuleWinAllWords"))
                    : null);
                winAll.IsShow = show;
            }
            MenuItemLabel accuracyLimitTotal = GetMenu("AccuracyLimitTotalGuest") as MenuItemLabel;
            if (accuracyLimitTotal != null)
            {
                accuracyLimitTotal.Text = (show ?
                    (game.WeatherTypingConfig.Instance.RuleHost.AccuracyLimitTotal == 0
                    ? ResourceManager.Instance.GetString("AccuracyLimitNo")
                    : string.Format(ResourceManager.Instance.GetString("AccuracyLimitTotalUnit"), game.WeatherTypingConfig.Instance.RuleHost.AccuracyLimitTotal))
                    : null);
                accuracyLimitTotal.IsShow = show;
            }
            MenuItemLabel accuracyLimitWord = GetMenu("AccuracyLimitWordGuest") as MenuItemLabel;
            if (accuracyLimitWord != null)
            {
                accuracyLimitWord.Text = (show ? (game.WeatherTypingConfig.Instance.RuleHost.AccuracyLimitWord == 100 ? ResourceManager.Instance.GetString("On") : ResourceManager.Instance.GetString("Off")) : null);
                accuracyLimitWord.IsShow = show;
            }
            MenuItemLabel waitTime = GetMenu("WaitTimeGuest") as MenuItemLabel;
            if (waitTime != null)
            {
                waitTime.Text = (show ?
                    (game.WeatherTypingConfig.Instance.RuleHost.WaitTime == 0
                    ? ResourceManager.Instance.GetString("WaitTimeNo")
                    : string.Format(ResourceManager.Instance.GetString("WaitTimeValue"), game.WeatherTypingConfig.Instance.RuleHost.WaitTime))
                    : null);
                waitTime.IsShow = show;
            }
            OkCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
            return;
        }

        /// <summary>
        /// Builds the computer opponent row. The selected opponent is the stored one when exactly
        /// one entry matches it by reference, otherwise the first entry. Levels and input method
        /// choices are prepared per opponent so switching opponents in the row keeps each one's
        /// settings.
        /// </summary>
        public void InitMenuCPU(Style headerStyle, bool first, List<InputMethod> allIM)
        {
            ObservableCollection<IAutoPlayer> autoPlayers = new ObservableCollection<IAutoPlayer>();
            foreach (IAutoPlayer ap in model.player.AutoPlayerFactory.AutoPlayers)
            {
                autoPlayers.Add(ap);
            }
            IAutoPlayer autoPlayer = null;
            IEnumerable<IAutoPlayer> apEnumerable = autoPlayers.Where(x => x == game.WeatherTypingConfig.Instance.AutoPlayer);
            if(apEnumerable.Count()==1)
            {
                autoPlayer = apEnumerable.First();
            }
            else
            {
                autoPlayer = autoPlayers.First();
            }
            Dictionary<IAutoPlayer, int> autoPlayerLevels = new Dictionary<IAutoPlayer, int>();
            foreach (IAutoPlayer ap in model.player.AutoPlayerFactory.AutoPlayers)
            {
                // Each opponent's level is copied from the stored level table, which is indexed by
                // the opponent object.
                autoPlayerLevels[ap] = game.WeatherTypingConfig.Instance.AutoPlayerLevel[ap];
            }

            Dictionary<IAutoPlayer, List<MenuItemInputMethod.InputMethodDisplay>> autoPlayerMethods = new Dictionary<IAutoPlayer, List<MenuItemInputMethod.InputMethodDisplay>>();
            Dictionary<IAutoPlayer, MenuItemInputMethod.InputMethodDisplay> autoPlayerSelectInputMehods = new Dictionary<IAutoPlayer, MenuItemInputMethod.InputMethodDisplay>();
            foreach (IAutoPlayer ap in model.player.AutoPlayerFactory.AutoPlayers)
            {
                ObservableCollection<MenuItemInputMethod.InputMethodDisplay> inputmethods = new ObservableCollection<MenuItemInputMethod.InputMethodDisplay>();
                // Each opponent gets its own fresh collection; the stored method is passed only
                // when the table has an entry for the opponent, otherwise null makes
                // SelectInputMethod fall back to a default.
                autoPlayerSelectInputMehods[ap] = SelectInputMethod(allIM, ref inputmethods,
                    game.WeatherTypingConfig.Instance.AutoPlayerInputMethod.ContainsKey(ap) ? game.WeatherTypingConfig.Instance.AutoPlayerInputMethod[ap] : null);
                // The list offered for an opponent keeps only the methods that opponent reports
                // support for.
                autoPlayerMethods[ap] = new List<MenuItemInputMethod.InputMethodDisplay>(
                    from x in inputmethods where ap.IsSupport(x.InputMethod) select x);
                // An opponent that accepts a null method also gets an extra entry named by the
                // RuleCPUInputMethodAuto resource; it is preselected when the stored same-method
                // flag is set, and Save recognizes it by that name.
                if (ap.IsSupport(null))
                {
                    MenuItemInputMethod.InputMethodDisplay same = new MenuItemInputMethod.InputMethodDisplay(
                        new InputMethodLocal() { Name = ResourceManager.Instance.GetString("RuleCPUInputMethodAuto") }
                        );
                    autoPlayerMethods[ap].Add(same);
                    if(game.WeatherTypingConfig.Instance.AutoPlayerSameInputMethod[ap])
                    {
                        autoPlayerSelectInputMehods[ap] = same;
                    }
                }
            }
            // InitMenu calls this method only in CPU mode, so the rows are added whenever it runs
            // from there.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.CPU)
            {
                _menus.Children.Add(new MenuGroupUI()
                {
                    BindingContext = new MenuGroup()
                    {
                        GroupStyle = headerStyle,
                        Size = Common.UI.FontSize.Instance.HeaderSize,
                        Name = ResourceManager.Instance.GetString("RuleMenuCPU"),
                        First = first
                    }
                });
                first = false;
                _menus.Children.Add(new MenuItemAutoPlayerUI()
                {
                    BindingContext = new MenuItemAutoPlayer()
                    {
                        ID = "AutoPlayer",
                        Name = ResourceManager.Instance.GetString("RuleCPU"),
                        Description = ResourceManager.Instance.GetString("RuleCPUDescription"),
                        AutoPlayers = autoPlayers,
                        SelectedAutoPlayer = autoPlayer,
                        SelectedLevels = autoPlayerLevels,
                        InputMethods = autoPlayerMethods,
                        SelectedInputMethods = autoPlayerSelectInputMehods,
                        AutoPlayerChanged = OnAutoPlayerChanged,
                        InputMethodChanged = OnAutoPlayerInputMethodChanged,
                        HelpClicked = OnHelp,
                        LabelGrid = Common.UI.FontSize.Instance.LabelGrid,
                        LabelSize = Common.UI.FontSize.Instance.LabelSize,
                        InputGrid = Common.UI.FontSize.Instance.InputGrid,
                        InputSize = Common.UI.FontSize.Instance.InputSize
                    },
                    LayoutManager = _layoutCondition
                });
            }

        }

        /// <summary>
        /// Walks the sorted method list and fills inputmethods with usable, loaded methods, then
        /// picks the one to preselect. The chosen entry is the one whose method is the same object
        /// as inputMethod; failing that the first default method, then the first entry, and null
        /// when the list ends up empty.
        /// </summary>
        private MenuItemInputMethod.InputMethodDisplay SelectInputMethod(List<InputMethod> allIM, ref ObservableCollection<MenuItemInputMethod.InputMethodDisplay> inputmethods, InputMethod inputMethod)
        {
            MenuItemInputMethod.InputMethodDisplay inputmethod = null;
            foreach (InputMethod im in allIM)
            {
                // Skips a method when an entry with the same Author and Name is already in the
                // list; with the version-descending sort this keeps the newest loaded version.
                if ((from x in inputmethods where x.InputMethod.Author == im.Author && x.InputMethod.Name == im.Name select x).Count() > 0)
                {
                    continue;
                }
                // Device filter: with a physical keyboard enabled, software-keyboard methods are
                // dropped; on mobile without one, only software-keyboard methods remain; off
                // mobile, software-keyboard methods are always dropped. Example: on a desktop with
                // the physical keyboard setting off, only the third rule applies and every
                // non-software method is kept.
                if (game.WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && im.IsSoftwareKeybaord())
                {
                    continue;
                }
                if (!game.WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && DeviceHelper.IsMobile() && !im.IsSoftwareKeybaord())
                {
                    continue;
                }
                if (!DeviceHelper.IsMobile() && im.IsSoftwareKeybaord())
                {
                    continue;
                }
                // Methods that are not loaded are never listed, so a later, older version with the
                // same Author and Name can still take the slot.
                if (im.IsLoaded)
                {
                    MenuItemInputMethod.InputMethodDisplay imd = new MenuItemInputMethod.InputMethodDisplay(im);
                    inputmethods.Add(imd);
                    if (im == inputMethod)
                    {
                        inputmethod = imd;
                    }
                }
            }
            if (inputmethod == null)
            {
                IEnumerable<MenuItemInputMethod.InputMethodDisplay> defaults = inputmethods.Where(x => x.InputMethod.IsDefault());
                if (defaults.Count() > 0)
                {
                    inputmethod = defaults.First();
                }
                else if (inputmethods.Count() > 0)
                {
                    inputmethod = inputmethods.First();
                }
            }

            return inputmethod;
        }

        /// <summary>
        /// Same selection rules as SelectInputMethod, applied to keyboards: duplicate Author and
        /// Name skipped, device filter, loaded only, then exact match, first default, first entry,
        /// or null when empty.
        /// </summary>
        private InputKeyboard SelectInputKeyboard(List<InputKeyboardImpl> allIK, ref ObservableCollection<InputKeyboard> inputkeyboards, InputKeyboard inputKeyboard)
        {
            InputKeyboard inputkeyboard = null;
            foreach (InputKeyboardImpl ik in allIK)
            {
                if ((from x in inputkeyboards where x.Author == ik.Author && x.Name == ik.Name select x).Count() > 0)
                {
                    continue;
                }
                if (game.WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && ik.IsSoftwareKeybaord())
                {
                    continue;
                }
                if (!game.WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard && DeviceHelper.IsMobile() && !ik.IsSoftwareKeybaord())
                {
                    continue;
                }
                if (!DeviceHelper.IsMobile() && ik.IsSoftwareKeybaord())
                {
                    continue;
                }
                if (ik.IsLoaded)
                {
                    inputkeyboards.Add(ik);
                    if (ik == inputKeyboard)
                    {
                        inputkeyboard = ik;
                    }
                }
            }
            if (inputkeyboard == null)
            {
                // The cast holds because the list is filled only with entries taken from allIK.
                IEnumerable<InputKeyboard> defaults = inputkeyboards.Where(x => ((InputKeyboardImpl)x).IsDefault());
                if (defaults.Count() > 0)
                {
                    inputkeyboard = defaults.First();
                }
                else if (inputkeyboards.Count() > 0)
                {
                    inputkeyboard = inputkeyboards.First();
                }
            }

            return inputkeyboard;
        }

        /// <summary>
        /// Removes every row view; afterwards GetMenu returns null for every ID until InitMenu runs
        /// again.
        /// </summary>
        public void DestroyMenu()
        {
            _menus.Children.Clear();
        }

        /// <summary>
        /// Prepares the page each time it appears. If the page is still marked initialized,
        /// teardown runs first and all players are removed. It then registers elements with the
        /// layout manager, builds menus unless _ref is set, applies an already active shut-up,
        /// subscribes to application events, starts chat and evaluates the commands. Any exception
        /// is logged at Verbose level and swallowed; _initialized then stays false, so Start and
        /// Back do nothing.
        /// </summary>
        async void OnAppearing(object sender, EventArgs e)
        {

            try
            { 
                LogWriter.Instance.Out("EditRule.OnAppearing", LogWriter.LogLevel.Verbose);

                if (_initialized)
                {
                    OnDisappearing(null, null);
                    game.WeatherTypingApplication.Instance.RemoveAllPlayers();
                }

                _layoutCondition.AddElement(_playerPanelWide);
                _layoutCondition.AddElement(_playerPanelNarrow);
                _layoutCondition.AddElement(_infoLabel);
                _layoutCondition.AddElement(_menus);
                _start.InitLayout(_layoutCondition);
                _cancel.InitLayout(_layoutCondition);
                _chat.InitLayout(_layoutCondition);

                // Lays out the registered elements for the current size before the menus are
                // built.
                _layoutCondition.SizeChanged(Width, Height, false);

                // The root stays hidden for 100 ms before becoming visible again, before any menu
                // rows are added.
                _root.IsVisible = false;
                await Task.Delay(100);
                _root.IsVisible = true;

                // When the word row has set _ref, the rows kept by OnDisappearing are reused
                // instead of being built again.
                if (!_ref)
                {
                    await InitMenu();
                }

                // The subscription below only reports later changes, so a shut-up that is already
                // active is applied here.
                if (game.WeatherTypingApplication.Instance.IsShutUp)
                {
                    OnShutUp();
                }
                // Each of these subscriptions is removed in OnDisappearing; the _initialized guard
                // keeps each subscribe paired with one unsubscribe.
                game.WeatherTypingApplication.Instance.PreChangePlayer += OnPreChangePlayer;
                game.WeatherTypingApplication.Instance.PostChangePlayer += OnPostChangePlayer;
                game.WeatherTypingApplication.Instance.ShutUpCallback += OnShutUp;

                // Lobby color components are 0..255 bytes while Xamarin colors use 0..1, so each
                // is divided by 255: 255 becomes 1.0 and 128 about 0.502.
                _chat.PlayerColor = new Color(
                    ((double)Lobby.game.LobbyConfig.Instance.PlayerColor.R) / 255,
                    ((double)Lobby.game.LobbyConfig.Instance.PlayerColor.G) / 255,
                    ((double)Lobby.game.LobbyConfig.Instance.PlayerColor.B) / 255);

                _chat.Init();

                // First evaluation with CanOk forced true, then the flag is cleared and the
                // commands are evaluated again below with real checks.
                _initbutton = true;
                OkCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
                _initbutton = false;

                UpdateList();
                OnPropertyChanged("StartLabel");
                OkCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("IsShowChat");
                _initialized = true;

            }
            catch (Exception ee)
            {
                LogWriter.Instance.Out("EditRule.OnDisappearing:" + ee.Message + ":" + ee.StackTrace, LogWriter.LogLevel.Verbose);
                return;
            }
        }

        /// <summary>
        /// Undoes OnAppearing: unsubscribes the application events, destroys chat, clears the menu
        /// unless _ref is set, and clears the layout manager so the next OnAppearing can register
        /// its elements again. It returns at once when the page was never initialized.
        /// </summary>
        void OnDisappearing(object sender, EventArgs e)
        {
            LogWriter.Instance.Out("EditRule.OnDisappearing", LogWriter.LogLevel.Verbose);

            if (!_initialized)
            {
                return;
            }
            _initialized = false;
            game.WeatherTypingApplication.Instance.PreChangePlayer -= OnPreChangePlayer;
            game.WeatherTypingApplication.Instance.PostChangePlayer -= OnPostChangePlayer;
            game.WeatherTypingApplication.Instance.ShutUpCallback -= OnShutUp;
            _chat.Destroy();
            if (!_ref)
            {
                DestroyMenu();
                _kbUI = null;
            }
            _layoutCondition.Clear();
        }

        private void OnPreChangePlayer()
        {
        }

        /// <summary>
        /// After the player list changes, the start label, player panels and info text are
        /// refreshed; Check rebuilds Info, which includes the free slot count.
        /// </summary>
        private void OnPostChangePlayer()
        {
            OnPropertyChanged("StartLabel");
            UpdateList();
            Check();
            OkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Applies the shut-up state. While shut-up is active, a host's rule rows are locked and
        /// any other mode shows the host's rules. When it is lifted, a started game is first sent
        /// back, and then the rows are unlocked or hidden again. Rows absent in the current mode
        /// are skipped by the update methods. In gallery mode an active shut-up starts the game at
        /// once.
        /// </summary>
        private void OnShutUp()
        {
            if (game.WeatherTypingApplication.Instance.IsShutUp)
            {
                if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost)
                {
                    UpdateRuleHost(false);
                }
                else
                {
                    UpdateRuleGuest(true);
                }
            }
            else
            {
                if (game.WeatherTypingApplication.Instance.Started)
                {
                    OnCommand(Command.Back);
                }
                if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost)
                {
                    UpdateRuleHost(true);
                }
                else
                {
                    UpdateRuleGuest(false);
                }
            }
            Check();
            OnPropertyChanged("StartLabel");
            OkCommand.RaiseCanExecuteChanged();
            if (game.WeatherTypingApplication.Instance.IsGallery && game.WeatherTypingApplication.Instance.IsShutUp)
            {
                OnCommand(Command.Start);
            }
        }

        /// <summary>
        /// Replaced as a whole by Check; the setter's notification updates the bound info label.
        /// </summary>
        public virtual FormattedString Info
        {
            get
            {
                return _info;
            }
            set
            {
                _info = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Scans every child of the menu layout and returns the model of the single row carrying
        /// this ID. No match, or more than one match, yields null, so IDs must stay unique within
        /// the page for lookups to work.
        /// </summary>
        private MenuItemBase GetMenu(string ID)
        {
            IEnumerable<ContentView> matches = from ContentView x in _menus.Children where (x.BindingContext as MenuItemBase).ID == ID select x;
            if (matches.Count() == 1)
            {
                return matches.First().BindingContext as MenuItemBase;
            }
            return null;
        }

        /// <summary>
        /// Validates the rows, writes each row's error text and, in battle modes, rebuilds Info;
        /// returns whether Start may proceed. A failed replay read returns false at once, and
        /// choosing not to play locally in a replay returns true without validating or touching
        /// errors and Info. Error strings start empty and are assigned to every present row at the
        /// end, so a row that is now valid gets its old error cleared.
        /// </summary>
        public bool Check()
        {
            if (!_replayOK)
            {
                return false;
            }
            MenuItemPicker localReplay = GetMenu("ReplayLocal") as MenuItemPicker;
            MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
            MenuItemWord word = GetMenu("Word") as MenuItemWord;
            MenuItemInputKeyboard keyboard = GetMenu("InputKeyboard") as MenuItemInputKeyboard;
            MenuItemTextBox player = GetMenu("PlayerName") as MenuItemTextBox;
            MenuItemComboBox wordCount = GetMenu("WordCount") as MenuItemComboBox;
            MenuItemAutoPlayer autoPlayer = GetMenu("AutoPlayer") as MenuItemAutoPlayer;
            string errorMethod = "";
            string errorWord = "";
            string errorKeyboard = "";
            string errorPlayer = "";
            string errorWordCount = "";
            string errorAutoPlayer = "";
            string errorLanguageAutoPlayer = "";
            bool result = true;
            if (localReplay != null && (localReplay.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalNo")))
            {
                return true;
            }
            // Only an empty name is rejected; a null text is not equal to the empty string and
            // passes.
            if (player != null && (player.Text == ""))
            {
                result = false;
                errorPlayer = ResourceManager.Instance.GetString("ErrorPlayerName");
            }
            if (GetMenu("InputMethod") != null && (method.SelectedInputMethod == null))
            {
                result = false;
                errorMethod = ResourceManager.Instance.GetString("ErrorInputMethod");
            }
            if (GetMenu("InputKeyboard") != null && (keyboard.SelectedInputKeyboard == null))
            {
                result = false;
                errorKeyboard = ResourceManager.Instance.GetString("ErrorInputKeyboard");
            }
            if (GetMenu("WordCount") != null)
            {
                int wordCountVal;
                // The text must parse as an integer within WordsMin..WordsMax inclusive. Example:
                // "abc" sets the not-a-number message, while a number below WordsMin or above
                // WordsMax sets the range message formatted with both limits.
                if (int.TryParse(wordCount.Text, out wordCountVal))
                {
                    if (wordCountVal < game.WeatherTypingConfig.Instance.WordsMin
                        || wordCountVal > game.WeatherTypingConfig.Instance.WordsMax)
                    {
                        result = false;
                        errorWordCount = string.Format(ResourceManager.Instance.GetString("ErrorWordCountRange"),
                           game.WeatherTypingConfig.Instance.WordsMin, game.WeatherTypingConfig.Instance.WordsMax);
                    }
                }
                else
                {
                    result = false;
                    errorWordCount = ResourceManager.Instance.GetString("ErrorWordCount");
                }
            }

            // A language mismatch marks both the method row and the word row with the same
            // message, replacing any method error set above.
            if (!CheckLanguage())
            {
                result = false;
                errorMethod = ResourceManager.Instance.GetString("ErrorLanguage");
                errorWord = ResourceManager.Instance.GetString("ErrorLanguage");
            }

            // The keyboard mismatch message replaces the empty-keyboard message when both apply.
            if (!CheckKeyboard())
            {
                result = false;
                errorKeyboard = ResourceManager.Instance.GetString("ErrorKeyboard");
            }

            if (!CheckAutoPlayerLanguage())
            {
                result = false;
                errorLanguageAutoPlayer = ResourceManager.Instance.GetString("ErrorAutoPlayerLanguage");
            }

            if (method != null)
            {
                method.Error = errorMethod;
            }
            if (word != null)
            {
                word.Error = errorWord;
            }
            if (keyboard != null)
            {
                keyboard.Error = errorKeyboard;
            }
            if (player != null)
            {
                player.Error = errorPlayer;
            }
            if (wordCount != null)
            {
                wordCount.Error = errorWordCount;
            }
            if (autoPlayer != null)
            {
                // Whichever message is non-empty is shown, and the row is cleared otherwise.
                if (errorAutoPlayer != "")
                {
                    autoPlayer.Error = errorAutoPlayer;
                }
                else if (errorLanguageAutoPlayer != "")
                {
                    autoPlayer.Error = errorLanguageAutoPlayer;
                }
                else
                {
                    autoPlayer.Error = "";
                }
            }


            // While the guest's waiting message is visible the host's rules have not been applied,
            // so Start stays disabled.
            MenuItemMessage settingGuest = GetMenu("SettingGuest") as MenuItemMessage;
            if (settingGuest != null && settingGuest.IsShow)
            {
                result = false;
            }

            // Free slots are MaxPlayer minus the current player count; with a maximum of 4 and 1
            // player the text is "3".
            string maxplayer = (game.WeatherTypingConfig.Instance.MaxPlayer - game.WeatherTypingApplication.Instance.GetPlayers().Count()).ToString();

            // Info is only rebuilt in the two battle modes; other modes keep whatever Info holds.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost
                || game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleClient)
            {
                if (game.WeatherTypingApplication.Instance.IsShutUp)
                {
                    // Once shut-up is active a single help text replaces the invitation texts.
                    Info = new FormattedString()
                    {
                        Spans = {
                        new Span(){Text=ResourceManager.Instance.GetString("BattleHelp4")}
                    }
                    };
                }
                else if (Lobby.LobbyCS.Instance != null && Lobby.LobbyCS.Instance.Connection == Lobby.LobbyCS.ConnectionType.Host)
                {
                    // On a LAN the invitation highlights the local name; otherwise it highlights
                    // the app name. Both then highlight the free slot count.
                    if (Lobby.LobbyCS.Instance.IsLan)
                    {
                        Info = new FormattedString()
                        {
                            Spans = {
                        new Span(){
                            Text=ResourceManager.Instance.GetString("BattleHelp1a")},
                        new Span(){
                            Text=Lobby.LobbyCS.Instance.LocalName,
                            FontAttributes=FontAttributes.Bold,
                            ForegroundColor=HighlightFontColor
                        },
                        new Span(){
                            Text=ResourceManager.Instance.GetString("BattleHelp1b")
                        },
                        new Span(){
                            Text=maxplayer,
                            FontAttributes=FontAttributes.Bold,
                            ForegroundColor=HighlightFontColor
                        },
                        new Span(){
                            Text=ResourceManager.Instance.GetString("BattleHelp1c")
                        }
                    }
                        };
                    }
                    else
                    {
                        Info = new FormattedString()
                        {
                            Spans = {
                            new Span(){
                                Text=ResourceManager.Instance.GetString("BattleHelp2a")},
                            new Span(){
                                Text=Lobby.LobbyCS.Instance.AppName,
                                FontAttributes=FontAttributes.Bold,
                                ForegroundColor=HighlightFontColor
                            },
                            new Span(){
                                Text=ResourceManager.Instance.GetString("BattleHelp2b"),
                            },
                            new Span(){
                                Text=maxplayer,
                                FontAttributes=FontAttributes.Bold,
                                ForegroundColor=HighlightFontColor
                            },
                            new Span(){
                                Text=ResourceManager.Instance.GetString("BattleHelp2c")
                            }
                        }
                        };
                    }
                }
                else if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleHost
                    && Lobby.LobbyCS.Instance != null && Lobby.LobbyCS.Instance.Connection == Lobby.LobbyCS.ConnectionType.Direct)
                {
                    // A host on a direct connection sees only the free slot count highlighted.
                    Info = new FormattedString()
                    {
                        Spans = {
                        new Span(){
                            Text=ResourceManager.Instance.GetString("BattleHelp5a")},
                        new Span(){
                            Text=maxplayer,
                            FontAttributes=FontAttributes.Bold,
                            ForegroundColor=HighlightFontColor
                        },
                        new Span(){
                            Text=ResourceManager.Instance.GetString("BattleHelp5b")
                        }
                    }
                    };
                }
                else
                {
                    // Fallback for the remaining battle cases, such as a guest before shut-up or
                    // no lobby instance.
                    Info = new FormattedString()
                    {
                        Spans = {
                        new Span(){Text=ResourceManager.Instance.GetString("BattleHelp3")}
                    }
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// Copies every present row into the stored configuration; rows that GetMenu cannot find
        /// are skipped. The order matters: the input method is saved before the keyboard, key
        /// mapping and opponent settings because those are keyed by, or copied from,
        /// UserInputMethod. Word count is clamped into range and its text rewritten, and finally
        /// the local player's name and color are pushed to the client and the player object.
        /// </summary>
        public async Task Save(bool commit)
        {

            if (GetMenu("ReplayLocal") != null)
            {
                MenuItemPicker localReplay = GetMenu("ReplayLocal") as MenuItemPicker;
                // The stored flag changes only when the selection matches one of the two localized
                // names.
                if (localReplay.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalYes"))
                {
                    game.WeatherTypingConfig.Instance.ReplayLocal = true;
                }
                else if (localReplay.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalNo"))
                {
                    game.WeatherTypingConfig.Instance.ReplayLocal = false;
                }
            }
            if (GetMenu("PlayerName") != null)
            {
                MenuItemTextBox player = GetMenu("PlayerName") as MenuItemTextBox;
                game.WeatherTypingConfig.Instance.PlayerName = player.Text;
                Lobby.game.LobbyConfig.Instance.PlayerName = player.Text;
                MenuItemColor color = GetMenu("PlayerColor") as MenuItemColor;
                game.WeatherTypingConfig.Instance.PlayerColor = color.SelectedColor;
                Lobby.game.LobbyConfig.Instance.PlayerColor = color.SelectedColor;
            }

            if (GetMenu("InputMethod") != null)
            {
                MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
                game.WeatherTypingConfig.Instance.UserInputMethod = method.SelectedInputMethod.InputMethod;
            }

            if (GetMenu("InputKeyboard") != null)
            {
                MenuItemInputKeyboard keyboard = GetMenu("InputKeyboard") as MenuItemInputKeyboard;
                // Stored under the method just saved above, so each input method remembers its own
                // keyboard.
                game.WeatherTypingConfig.Instance.UserKeyboard[game.WeatherTypingConfig.Instance.UserInputMethod] = (InputKeyboardImpl)keyboard.SelectedInputKeyboard;
                IKeyCustom kc = game.WeatherTypingConfig.Instance.UserKeyCustom[game.WeatherTypingConfig.Instance.UserInputMethod];
                // Key mappings from the row are written into the stored custom mapping for the
                // same method, only when one exists.
                foreach (MenuItemInputKeyboard.KeyCustom key in keyboard.KeyCustoms)
                {
                    if (kc != null)
                    {
                        kc.SetMappedKey(key.Label, key.Key);
                    }
                }
            }

            if (GetMenu("Word") != null)
            {
                MenuItemWord menuWord = GetMenu("Word") as MenuItemWord;
                // When no word list is selected, InitWord is awaited before Selected is read.
                if (menuWord.Selected == null)
                {
                    await menuWord.InitWord();
                }
                bool refresh = false;
                // refresh is true only when the chosen file differs from the stored one and is
                // passed to SetWordFile with the new name.
                if (game.WeatherTypingConfig.Instance.WordName != menuWord.Selected.FileName)
                {
                    refresh = true;
                }
                game.WeatherTypingConfig.Instance.WordName = menuWord.Selected.FileName;
                await game.WeatherTypingApplication.Instance.SetWordFile(game.WeatherTypingConfig.Instance.WordName, refresh);
            }
            if (GetMenu("AutoPlayer") != null)
            {
                MenuItemAutoPlayer autoPlayer = GetMenu("AutoPlayer") as MenuItemAutoPlayer;
                game.WeatherTypingConfig.Instance.AutoPlayer = autoPlayer.SelectedAutoPlayer;
                foreach (IAutoPlayer ap in model.player.AutoPlayerFactory.AutoPlayers)
                {
                    game.WeatherTypingConfig.Instance.AutoPlayerLevel[ap] = autoPlayer.SelectedLevels[ap];
                    ap.Level = autoPlayer.SelectedLevels[ap];
                    // The automatic entry is recognized by its localized name; it stores the
                    // player's own method and sets the same-method flag, otherwise the chosen
                    // method is stored and the flag cleared.
                    if (autoPlayer.SelectedInputMethods[ap].InputMethod.Name == ResourceManager.Instance.GetString("RuleCPUInputMethodAuto"))
                    {
                        game.WeatherTypingConfig.Instance.AutoPlayerSameInputMethod[ap] = true;
                        game.WeatherTypingConfig.Instance.AutoPlayerInputMethod[ap] = game.WeatherTypingConfig.Instance.UserInputMethod;
                    }
                    else
                    {
                        game.WeatherTypingConfig.Instance.AutoPlayerSameInputMethod[ap] = false;
                        game.WeatherTypingConfig.Instance.AutoPlayerInputMethod[ap] = autoPlayer.SelectedInputMethods[ap].InputMethod;
                    }
                }
            }

            if (GetMenu("WordCount") != null)
            {
                MenuItemComboBox wordCount = GetMenu("WordCount") as MenuItemComboBox;
                int wordCountVal;
                if (int.TryParse(wordCount.Text, out wordCountVal))
                {
                    // Out-of-range values are clamped and the text rewritten to match. Example: a
                    // typed value below WordsMin is saved as WordsMin and shown as WordsMin; one
                    // above WordsMax is saved and shown as WordsMax.
                    if (wordCountVal < game.WeatherTypingConfig.Instance.WordsMin)
                    {
                        wordCountVal = game.WeatherTypingConfig.Instance.WordsMin;
                        wordCount.Text = game.WeatherTypingConfig.Instance.WordsMin.ToString();
                    }
                    if (wordCountVal > game.WeatherTypingConfig.Instance.WordsMax)
                    {
                        wordCountVal = game.WeatherTypingConfig.Instance.WordsMax;
                        wordCount.Text = game.WeatherTypingConfig.Instance.WordsMax.ToString();
                    }
                    game.WeatherTypingConfig.Instance.Rule.Words = wordCountVal;

                }
                else
                {
                    // Unparsable text is reset to the stored count, leaving the stored rule
                    // unchanged.
                    wordCount.Text = game.WeatherTypingConfig.Instance.Rule.Words.ToString();
                }
            }
            if (GetMenu("WinAll") != null)
            {
                MenuItemPicker winAll = GetMenu("WinAll") as MenuItemPicker;
                if (winAll.Selected.Name == ResourceManager.Instance.GetString("RuleWinAllTotalPoint"))
                {
                    game.WeatherTypingConfig.Instance.Rule.WinAll = model.Rule.WinAllType.TotalPoint;
                }
                else if (winAll.Selected.Name == ResourceManager.Instance.GetString("RuleWinAllWords"))
                {
                    game.WeatherTypingConfig.Instance.Rule.WinAll = model.Rule.WinAllType.Word;
                }
            }
            if (GetMenu("AccuracyLimitTotal") != null)
            {
                MenuItemPicker accuracyLimitTotal = GetMenu("AccuracyLimitTotal") as MenuItemPicker;
                // Tag holds the integer set in InitMenuRuleHost, so the cast recovers the limit
                // directly.
                game.WeatherTypingConfig.Instance.Rule.AccuracyLimitTotal = (int)accuracyLimitTotal.Selected.Tag;
            }
            if (GetMenu("AccuracyLimitWord") != null)
            {
                MenuItemSwitch accuracyLimitWord = GetMenu("AccuracyLimitWord") as MenuItemSwitch;
                // The switch maps back to the two stored values, 100 for on and 0 for off.
                game.WeatherTypingConfig.Instance.Rule.AccuracyLimitWord = accuracyLimitWord.Checked ? 100 : 0;
            }
            if (GetMenu("WaitTime") != null)
            {
                MenuItemPicker waitTime = GetMenu("WaitTime") as MenuItemPicker;
                game.WeatherTypingConfig.Instance.Rule.WaitTime = (int)waitTime.Selected.Tag;
            }

            // The client and local player are updated only when a local player exists.
            if (game.WeatherTypingApplication.Instance.GetLocalPlayer() != null)
            {
                game.WeatherTypingApplication.Instance.WTClient.PlayerName = game.WeatherTypingConfig.Instance.PlayerName;
                game.WeatherTypingApplication.Instance.WTClient.PlayerColor = game.WeatherTypingConfig.Instance.PlayerColor;
                game.WeatherTypingApplication.Instance.GetLocalPlayer().Name = game.WeatherTypingConfig.Instance.PlayerName;
                game.WeatherTypingApplication.Instance.GetLocalPlayer().PlayerColor = game.WeatherTypingConfig.Instance.PlayerColor;
            }
        }

        /// <summary>
        /// Shows the row's name and description in the help area; for combo box, picker and word
        /// rows with a selection, that option's description is appended on a new line.
        /// </summary>
        private void OnRuleSelected(MenuItemBase parent)
        {
            if (parent != null)
            {
                Item = parent.Name;
                Description = parent.Description;
                if (parent is MenuItemComboBox && (parent as MenuItemComboBox).Selected != null)
                {
                    Description += System.Environment.NewLine + (parent as MenuItemComboBox).Selected.Description;
                }
                if (parent is MenuItemPicker && (parent as MenuItemPicker).Selected != null)
                {
                    Description += System.Environment.NewLine + (parent as MenuItemPicker).Selected.Description;
                }
                if (parent is MenuItemWord && (parent as MenuItemWord).Selected != null)
                {
                    Description += System.Environment.NewLine + (parent as MenuItemWord).Selected.Description;
                }
            }
        }

        /// <summary>
        /// Finds the menu model behind the control that raised the change. When the sender's
        /// binding context is a ComboBox, its own binding context is used one level further out.
        /// Help text updates only when a model is found, but OkCommand is always re-evaluated.
        /// </summary>
        private void OnChanged(Object sender, EventArgs e)
        {
            object context = (sender as Element)?.BindingContext;
            if (context is ComboBox)
            {
                context = (context as ComboBox).BindingContext;
            }
            MenuItemBase pc = context as MenuItemBase;
            if (pc != null)
            {
                OnRuleSelected(pc);
            }
            OkCommand.RaiseCanExecuteChanged();
            return;
        }

        private void OnReplayLocalChanged(Object sender, EventArgs e)
        {
            // In Replay mode, choosing not to play locally disables the four player rows and
            // choosing Yes enables them; Check also skips validation in the No case.
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Replay)
            {
                MenuItemPicker localReplay = GetMenu("ReplayLocal") as MenuItemPicker;
                if (localReplay.Selected.Name == ResourceManager.Instance.GetString("RuleReplayLocalNo"))
                {
                    GetMenu("PlayerName").IsEnabled = false;
                    GetMenu("PlayerColor").IsEnabled = false;
                    GetMenu("InputMethod").IsEnabled = false;
                    GetMenu("InputKeyboard").IsEnabled = false;
                }
                else
                {
                    GetMenu("PlayerName").IsEnabled = true;
                    GetMenu("PlayerColor").IsEnabled = true;
                    GetMenu("InputMethod").IsEnabled = true;
                    GetMenu("InputKeyboard").IsEnabled = true;
                }
            }
            OnChanged(sender, e);
        }

        /// <summary>
        /// Called by the word row; the flag controls whether the page keeps its rows across
        /// disappearing and reappearing.
        /// </summary>
        private void OnRef(Boolean start)
        {
            _ref = start;
        }

        /// <summary>
        /// Shows the row's help text and toggles the help popup; while the popup is open, Start and
        /// Back only close it.
        /// </summary>
        private void OnHelp(Object sender)
        {
            MenuItemBase pc = (sender as Element)?.BindingContext as MenuItemBase;
            if (pc != null)
            {
                OnRuleSelected(pc);
            }
            _helpPopup.IsOpen = !_helpPopup.IsOpen;
            OkCommand.RaiseCanExecuteChanged();
        }

        private void OnTextChanged(Object sender, TextChangedEventArgs e)
        {
            OkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// After a method change, the keyboard row learns the new method so its own display follows
        /// the selection.
        /// </summary>
        private void OnInputMethodChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
            MenuItemInputKeyboard keyboard = GetMenu("InputKeyboard") as MenuItemInputKeyboard;
            MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
            if (keyboard != null && method != null)
            {
                keyboard.CurrentInputMethod = method.SelectedInputMethod.InputMethod;
            }
        }

        private void OnInputKeyboardChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }

        /// <summary>
        /// Key mapping edits are written straight into the stored custom mapping for the selected
        /// method, without waiting for Save; nothing happens when either row is missing.
        /// </summary>
        private void OnInputKeyCodeChanged(Object sender, EventArgs e)
        {
            MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
            MenuItemInputKeyboard keyboard = GetMenu("InputKeyboard") as MenuItemInputKeyboard;
            if (method == null || keyboard == null)
            {
                return;
            }
            IKeyCustom kc = game.WeatherTypingConfig.Instance.UserKeyCustom[method.SelectedInputMethod.InputMethod];
            foreach (MenuItemInputKeyboard.KeyCustom key in keyboard.KeyCustoms)
            {
                if (kc != null)
                {
                    kc.SetMappedKey(key.Label, key.Key);
                }
            }
        }

        private void OnWordChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }

        private void OnAutoPlayerChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }

        private void OnAutoPlayerInputMethodChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }

        private void OnWordCountSelectionChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }
        /// <summary>
        /// Runs Check directly so range errors appear while typing, then re-evaluates OkCommand
        /// through OnTextChanged.
        /// </summary>
        private void OnWordCountTextChanged(Object sender, EventArgs e)
        {
            Check();
            OnTextChanged(sender, new TextChangedEventArgs(null, null));
        }

        private void OnWinAllChanged(Object sender, EventArgs e)
        {
            OnChanged(sender, e);
        }

        /// <summary>
        /// Checks that the selected input method supports the game's word language. It returns true
        /// when it cannot decide, that is when there is no method row, no selected method or no
        /// selected word. A rule-version-4 guest uses the host's word language instead of the word
        /// row. A null or empty language, a method declaring no languages, or a language in the
        /// method's list all pass; example: word language in the method's list returns true,
        /// otherwise false.
        /// </summary>
        private bool CheckLanguage()
        {
            MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
            if (method == null || method.SelectedInputMethod == null)
            {
                return true;
            }
            InputMethod im = method.SelectedInputMethod.InputMethod;

            string gameLanguage = "";
            if (game.VersionWeatherTyping.InstanceApp.EnableRuleV4()
                && game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleClient)
            {
                gameLanguage = game.WeatherTypingConfig.Instance.RuleHost.WordLanguage;
            }
            else
            {
                MenuItemWord word = GetMenu("Word") as MenuItemWord;
                if (word == null || word.Selected == null)
                {
                    return true;
                }
                gameLanguage = word.Selected.Language;
            }
            if ((gameLanguage == null)
                || (gameLanguage == "")
                || (im.Language.Count() == 0)
                || im.Language.Contains(gameLanguage))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The selected keyboard must appear in the method's supported keyboard list, matched by
        /// Name and Author rather than by object. A missing row or selection on either side passes.
        /// </summary>
        private bool CheckKeyboard()
        {
            MenuItemInputMethod method = GetMenu("InputMethod") as MenuItemInputMethod;
            if (method == null || method.SelectedInputMethod == null)
            {
                return true;
            }
            InputMethod im = method.SelectedInputMethod.InputMethod;
            MenuItemInputKeyboard keyboard = GetMenu("InputKeyboard") as MenuItemInputKeyboard;
            if (keyboard == null || keyboard.SelectedInputKeyboard == null)
            {
                return true;
            }
            InputKeyboard ik = keyboard.SelectedInputKeyboard;
            if ((from InputKeyboard x in im.InputFilter.SupportedKeyboard where ((x.Name == ik.Name) && (x.Author == ik.Author)) select x).Count() == 0)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Applies only in CPU mode and checks the input method chosen for the currently selected
        /// opponent against the word language. An empty language, the automatic entry, a method
        /// declaring no languages, or a listed language all pass.
        /// </summary>
        private bool CheckAutoPlayerLanguage()
        {
            if (game.WeatherTypingApplication.Instance.GetGameMode() != game.WeatherTypingApplication.GameMode.CPU)
            {
                return true;
            }
            MenuItemAutoPlayer autoPlayer = GetMenu("AutoPlayer") as MenuItemAutoPlayer;
            if (autoPlayer == null || autoPlayer.SelectedInputMethods == null)
            {
                return true;
            }
            InputMethod im = autoPlayer.SelectedInputMethods[autoPlayer.SelectedAutoPlayer].InputMethod;


            MenuItemWord word = GetMenu("Word") as MenuItemWord;
            if (word == null || word.Selected == null)
            {
                return true;
            }
            MenuItemWord.WordDisplay wd = word.Selected;
            if ((wd.Language == "")
                || (im.Name == ResourceManager.Instance.GetString("RuleCPUInputMethodAuto"))
                || (im.Language.Count() == 0)
                || im.Language.Contains(wd.Language))
            {
                return true;
            }
            return false;
        }


        public enum Command
        {
            Start, Back
        }

        /// <summary>
        /// Routes a key through the page in priority order: chat while logged in to the lobby and
        /// either the chat key is pressed or chat is open, then the keyboard row, then the proxy
        /// authentication dialog, which takes every key while open. Remaining keys map Enter to
        /// Start and Escape to Back. Every path returns true, so the page consumes all keys.
        /// </summary>
        public bool OnKey(int key)
        {
            if (Lobby.LobbyCS.Instance != null
                && Lobby.LobbyCS.Instance.ClientInstance != null
                && Lobby.LobbyCS.Instance.ClientInstance.IsLogin())
            {
                if (key == Lobby.game.LobbyConfig.Instance.ChatOpenKey || _chat.IsOpen)
                {
                    if (_chat.OnKey(key))
                    {
                        return true;
                    }
                }
            }

            if (_kbUI != null && _kbUI.OnKey(key))
            {
                return true;
            }

            if (_proxyAuth.IsOpen)
            {
                _proxyAuth.OnKey(key);
                return true;
            }

            switch (key)
            {
                case Common.IO.KeyCode.Enter:
                    OnCommand(Command.Start);
                    break;
                case Common.IO.KeyCode.Escape:
                    OnCommand(Command.Back);
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Composition text is not handled here; returning false leaves it to other listeners.
        /// </summary>
        public bool OnComposing(string text)
        {
            return false;
        }

        /// <summary>
        /// Committed text is likewise not handled.
        /// </summary>
        public bool OnCommit(string text)
        {
            return false;
        }

        /// <summary>
        /// Decides OK in order: forced true during OnAppearing's first evaluation, false once the
        /// game has started, Check alone in Replay mode, false with no players, false when Check
        /// fails. A battle guest with shut-up enabled and a lobby may start only after shut-up is
        /// active and never in gallery mode.
        /// </summary>
        public bool CanOk(object parameter)
        {
            if (_initbutton)
            {
                return true;
            }
            if (game.WeatherTypingApplication.Instance.Started)
            {
                return false;
            }
            if (game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.Replay)
            {
                return Check();
            }
            if (game.WeatherTypingApplication.Instance.GetPlayers().Count() == 0)
            {
                return false;
            }
            if (!Check())
            {
                return false;
            }
            if (game.VersionWeatherTyping.InstanceApp.EnableShutUp()
                && Lobby.LobbyCS.Instance != null
                && game.WeatherTypingApplication.Instance.GetGameMode() == game.WeatherTypingApplication.GameMode.BattleClient)
            {
                if (!game.WeatherTypingApplication.Instance.IsShutUp)
                {
                    return false;
                }
                else if (game.WeatherTypingApplication.Instance.IsGallery)
                {
                    return false;
                }
            }
            return true;
        }

        public void OnOk(object parameter)
        {
            OnCommand(Command.Start);
        }

        public bool CanCancel(object parameter)
        {
            // A launch with a replay parameter offers no way back.
            if ((Application.Current as App).Parameters.ContainsKey("replay"))
            {
                return false;
            }
            return true;
        }

        public void OnCancel(object parameter)
        {
            OnCommand(Command.Back);
        }


        public void OnCommand(Command command)
        {
            switch (command)
            {
                case Command.Start:
                    OnCommandStart();
                    break;
                case Command.Back:
                    OnCommandBack();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the game after the page is initialized. Gallery mode skips CanOk so an automatic
        /// start can proceed. When the help popup is open, the key or button only closes it. Saving
        /// is awaited before Start so the game runs with the new settings; any exception is
        /// reported through OnError.
        /// </summary>
        private async void OnCommandStart()
        {
            if (!_initialized)
            {
                return;
            }
            if (!game.WeatherTypingApplication.Instance.IsGallery
                && !CanOk(null))
            {
                return;
            }
            if (_helpPopup.IsOpen)
            {
                _helpPopup.IsOpen = false;
                return;
            }
            try
            {
                await Save(true);
                game.WeatherTypingApplication.Instance.PlaySound("click");
                game.WeatherTypingApplication.Instance.Start();
                OkCommand.RaiseCanExecuteChanged();
                CancelCommand.RaiseCanExecuteChanged();
            }
            catch (System.Exception e)
            {
                game.WeatherTypingApplication.Instance.OnError(e.Message, false);
                return;
            }
        }

        public void OnHide()
        {
        }

        /// <summary>
        /// Goes back to the previous screen under the same initialized, cancel and popup guards as
        /// Start. A started game can only be cancelled when cancel-wait is enabled; otherwise an
        /// error is shown and nothing else happens.
        /// </summary>
        private async void OnCommandBack()
        {
            if (!_initialized)
            {
                return;
            }
            if (!CanCancel(null))
            {
                return;
            }
            if (_helpPopup.IsOpen)
            {
                _helpPopup.IsOpen = false;
                return;
            }
            game.WeatherTypingApplication.Instance.PlaySound("click");
            if (game.WeatherTypingApplication.Instance.Started && !game.VersionWeatherTyping.InstanceApp.EnableCancelWait())
            {
                game.WeatherTypingApplication.Instance.OnError(ResourceManager.Instance.GetString("ErrorCantCancel"), false);
                return;
            }
            // The commands are re-evaluated after navigation completes, since Started may have
            // changed.
            await game.WeatherTypingApplication.Instance.BackPrevAsync();
            OkCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        public bool IsShowChat
        {
            get
            {
                // Asks the chat control directly; OnAppearing raises the change notification after
                // chat is initialized.
                return _chat.IsShow();
            }
        }

        public void OnChat(Object sender, EventArgs e)
        {
            // Toggles chat between open and closed.
            _chat.Show(!_chat.IsOpen);
        }
    }
}
