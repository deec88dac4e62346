/*
 * Keeps the game's settings in one static instance and moves them between typed properties and an
 * XML file in the write folder. ReadConfig first initializes the word source, keyboard and CPU
 * player factories, hands the file to ConfigReaderXML, and applies the stored language before the
 * input methods are initialized; it then sets each property from a section and key, passing a
 * default. WriteConfig does the reverse and rewrites the whole file. The per-input-method and
 * per-CPU-player dictionaries are keyed by the factories' own objects, so ReadConfig has to run
 * before anything indexes them. Setting Language rebuilds some pages and switches every resource
 * set to the new culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.plugin.input;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.game
{
    /// <summary>
    /// 設定情報
    /// </summary>
    public class WeatherTypingConfig : Config
    {
        /// <summary>
        /// 唯一のインスタンスへのスタティックアクセッサ
        /// </summary>
        static public WeatherTypingConfig Instance { get; private set; }

        /// <summary>
        /// A static constructor runs once, before the type is first used, so Instance is set before
        /// any caller reads it.
        /// </summary>
        static WeatherTypingConfig()
        {
            Instance = new WeatherTypingConfig();
        }

        /// <summary>
        /// ウィンドウの位置・サイズ等の管理クラス
        /// </summary>
        public WindowSizeManager SizeManager { get; private set; }

        /// <summary>
        /// A new GUID is made when none is stored; WriteConfig stores it, so later runs keep the
        /// same ID.
        /// </summary>
        public string PlayerID { get; set; }
        public string PlayerName { get; set; }
        /// <summary>
        /// The longest player name the rule page takes.
        /// </summary>
        public int PlayerNameMax { get; } = 16;
        public Color PlayerColor { get; set; }
        public string PlayerPassword { get; set; }
        /// <summary>
        /// Both stay null when they are not stored, and WriteConfig writes them back as they are.
        /// </summary>
        public string ProxyID { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// The rule the player sets; RuleHost the one the game runs with, from the host; RuleResult
        /// the host's rule as its game information last gave it.
        /// </summary>
        public Rule Rule { get; set; } = new Rule();
        public Rule RuleHost { get; set; } = new Rule();
        public Rule RuleResult { get; set; } = new Rule();

        /// <summary>
        /// The chosen word list, as a file name in the word folder.
        /// </summary>
        public string WordName { get; set; }
        /// <summary>
        /// The word list chosen when none is, for the language.
        /// </summary>
        public string DefaultWord
        {
            // Only a Japanese culture picks the Japanese list; a null language or any other
            // culture gets the English one.
            get { return _language != null && _language.Name == "ja-JP" ? "word1jp.xml" : "word1en.xml"; }
        }
        public int WordsMin { get; } = 1;
        public int WordsMax { get; } = 100;

        /// <summary>
        /// Milliseconds after a word is done before the next is sent, and after the last before the
        /// result.
        /// </summary>
        public int Interval { get; set; } = 500;
        public int Finish { get; set; } = 1000;
        /// <summary>
        /// Milliseconds to wait before showing a word after the first (the rule's wait time).
        /// </summary>
        public int AfterWordTime
        {
            // Reads RuleHost, not Rule, so the wait follows the host's rule rather than the
            // player's own setting.
            get { return RuleHost.WaitTime; }
        }

        /// <summary>
        /// The const serves where a compile-time constant is needed; MaxPlayerConst gives the same
        /// 8 as an instance property.
        /// </summary>
        public const int MaxPlayerConstValue = 8;
        /// <summary>
        /// The most players a room can be set to take.
        /// </summary>
        public int MaxPlayerConst { get; } = MaxPlayerConstValue;
        /// <summary>
        /// ReadConfig defaults it to 4; nothing in this class checks it against MaxPlayerConst.
        /// </summary>
        public int MaxPlayer { get; set; }

        /// <summary>
        /// May be null only when InputMethodFactory has no input methods at all.
        /// </summary>
        public InputMethod UserInputMethod { get; set; }
        /// <summary>
        /// The local player's key customs, input customs and keyboard per input method; ReadConfig
        /// adds an entry for every input method, with null customs when the method has no filter.
        /// </summary>
        public Dictionary<InputMethod, IKeyCustom> UserKeyCustom { get; set; } = new Dictionary<InputMethod, IKeyCustom>();
        public Dictionary<InputMethod, IInputCustom> UserInputCustom { get; set; } = new Dictionary<InputMethod, IInputCustom>();
        public Dictionary<InputMethod, InputKeyboardImpl> UserKeyboard { get; set; } = new Dictionary<InputMethod, InputKeyboardImpl>();

        /// <summary>
        /// The CPU player chosen; the AutoPlayer dictionaries below are keyed by
        /// AutoPlayerFactory's instances, so entries match only those objects.
        /// </summary>
        public IAutoPlayer AutoPlayer { get; set; }
        public Dictionary<IAutoPlayer, int> AutoPlayerLevel { get; set; } = new Dictionary<IAutoPlayer, int>();
        public Dictionary<IAutoPlayer, bool> AutoPlayerSameInputMethod { get; set; } = new Dictionary<IAutoPlayer, bool>();
        public Dictionary<IAutoPlayer, InputMethod> AutoPlayerInputMethod { get; set; } = new Dictionary<IAutoPlayer, InputMethod>();
        /// <summary>
        /// The CPU players' customs and keyboards per input method, kept apart from the player's
        /// and stored under the AutoPlayerInputMethod section.
        /// </summary>
        public Dictionary<InputMethod, IKeyCustom> AutoPlayerKeyCustom { get; set; } = new Dictionary<InputMethod, IKeyCustom>();
        public Dictionary<InputMethod, IInputCustom> AutoPlayerInputCustom { get; set; } = new Dictionary<InputMethod, IInputCustom>();
        public Dictionary<InputMethod, InputKeyboardImpl> AutoPlayerKeyboard { get; set; } = new Dictionary<InputMethod, InputKeyboardImpl>();

        public bool IsSound { get; set; }
        /// <summary>
        /// Whether a hosting gallery hears the players' keys.
        /// </summary>
        public bool IsSoundGallery { get; set; }
        /// <summary>
        /// Whether the first player's sounds play on the left and the others' on the right.
        /// </summary>
        public bool IsSoundMulti { get; set; }
        /// <summary>
        /// How far the left and right sounds are panned.
        /// </summary>
        public int Pan { get; set; }
        public bool IsSaveReplay { get; set; }
        /// <summary>
        /// Whether the local player plays along with a replay.
        /// </summary>
        public bool ReplayLocal { get; set; }
        /// <summary>
        /// Defaults to on except on mobile devices.
        /// </summary>
        public bool IsEnabledPhysicalKeyboard { get; set; }
        public bool IsDisplayKeyArray { get; set; }

        /// <summary>
        /// The text size rate, FontSize's: changed by ZoomUp and ZoomDown, and by the zoom tool.
        /// </summary>
        public double Zoom { get => view.FontSize.Instance.FontRate; set => view.FontSize.Instance.FontRate = value; }

        public bool IsBackgroundImage { get; set; }
        public bool IsBackgroundCenter { get; set; }
        public bool IsBackgroundAspect { get; set; }
        public Color BackgroundColor { get; set; }
        public double BackgroundOpacity { get; set; }
        /// <summary>
        /// ReadConfig replaces the list; WriteConfig stores it as File0, File1 and so on in list
        /// order.
        /// </summary>
        public List<File> BackgroundFiles { get; set; } = new List<File>();
        /// <summary>
        /// The background image shown, set by InitBackground and ChangeBackground.
        /// </summary>
        public File BackgroundImage { get; private set; }

        /// <summary>
        /// Only ChangeBackground draws from it.
        /// </summary>
        private Random _random = new Random();

        /// <summary>
        /// Null until the Language setter accepts a value, so Culture and DefaultWord must cope
        /// with null.
        /// </summary>
        private CultureInfo _language;

        public CultureInfo Culture
        {
            get { return _language; }
        }

        /// <summary>
        /// 言語: the name of Japanese or English in the current language.
        /// </summary>
        public string Language
        {
            get
            {
                if (_language == null)
                {
                    // No language chosen yet gives an empty name, which the setter ignores.
                    return "";
                }
                else if (_language.Name == "ja-JP")
                {
                    return ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
                }
                else if (_language.Name == "en-US")
                {
                    return ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
                }
                else
                {
                    // A culture other than the two returns its own name; the setter never produces
                    // one.
                    return _language.Name;
                }
            }
            // Only the two localized language names are accepted; any other value changes nothing.
            set
            {
                bool cultureChange = false;
                if (value == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
                {
                    // The culture is replaced only when it differs, so setting the current
                    // language again rebuilds nothing.
                    if (_language == null || _language.Name != "ja-JP")
                    {
                        _language = new CultureInfo("ja-JP");
                        cultureChange = true;
                    }
                }
                else if (value == ResourceManager.Instance.GetString("PreferenceLanguageEnglish"))
                {
                    if (_language == null || _language.Name != "en-US")
                    {
                        _language = new CultureInfo("en-US");
                        cultureChange = true;
                    }
                }

                if (cultureChange)
                {
                    // The pages built in the old language are dropped; the next Instance call
                    // builds them in the new one.
                    view.PageTitle.Reconstruct();
                    view.PagePreference.Reconstruct();
                    view.PageEditRule.Reconstruct();
                    // Each assembly's resource set is switched, so strings looked up after this
                    // come in the new language.
                    Common.Properties.Resources.Culture = _language;
                    CommonWT.Properties.Resources.Culture = _language;
                    Lobby.Properties.Resources.Culture = _language;
                    ResourceManager.Instance.SetLanguage(_language);
                    foreach (IAutoPlayer autoPlayer in AutoPlayerFactory.AutoPlayers)
                    {
                        // Each CPU player gets the culture name, such as ja-JP.
                        autoPlayer.Language = _language.Name;
                    }
                }
            }
        }

        public WeatherTypingConfig()
        {
            // SizeManager gets this config; ReadConfig calls its ReadConfig after the file is
            // read, and WriteConfig calls its WriteConfig before the file is written.
            SizeManager = new WindowSizeManager(this, "UI");
        }

        /// <summary>
        /// 設定の読み込み
        /// </summary>
        public async Task ReadConfig()
        {
            // The factories are initialized before the choices are read, since the choices name
            // their input methods, keyboards and CPU players; the input methods after the saved
            // language is in force, since their filters take their key names in it.
            await WordSourceFactory.Init();
            // The keyboards must exist before ReadInputMethod picks each input method's keyboard
            // below.
            await InputKeyboardFactory.Init();
            // Initialized only while empty, so a second ReadConfig keeps the same CPU player
            // objects that the dictionaries are keyed by.
            if (AutoPlayerFactory.AutoPlayers.Count == 0)
            {
                await AutoPlayerFactory.Init();
            }

            // The same path WriteConfig writes to.
            string configPath = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("ConfigFileWT"));
            ConfigReaderXML reader = new ConfigReaderXML();
            try
            {
                using (StreamReader sr = new StreamReader(configPath, Encoding.UTF8))
                {
                    reader.Read(this, sr);
                }
            }
            catch (FileNotFoundException)
            {
                // do nothing
            }
            catch (Exception e)
            {
                // Other failures are logged and reading goes on, so ReadConfig still sets every
                // property below.
                LogWriter.Instance.Out("WeatherTypingConfig:ReadConfig:" + e.Message, LogWriter.LogLevel.Fatal);
                LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.Fatal);
            }

            // With no stored language the device's UI culture decides: ja-JP gives Japanese, any
            // other culture, for example fr-FR, gives English.
            Language = GetString("Setting", "Language", ResourceManager.Instance.GetString(CultureInfo.CurrentUICulture.Name == "ja-JP" ? "PreferenceLanguageJapanese" : "PreferenceLanguageEnglish"));
            await InputMethodFactory.Init();

            // The null default is what makes a fresh ID only on the first run.
            PlayerID = GetString("Player", "ID", null) ?? Guid.NewGuid().ToString();
            PlayerName = GetString("Player", "Name", ResourceManager.Instance.GetString("ConfigPlayerNameDefault"));
            // The default colour goes through ToString so that it is parsed the same way a stored
            // colour is.
            PlayerColor = new Color(GetString("Player", "Color", new Color(230, 130, 130).ToString()));
            PlayerPassword = GetString("Player", "Password", "");
            ProxyID = GetString("Setting", "ProxyID", null);
            ProxyPassword = GetString("Setting", "ProxyPassword", null);

            // A new Rule replaces the old one; RuleHost and RuleResult are not read or changed
            // here.
            Rule = new Rule
            {
                WinAll = (Rule.WinAllType)GetInt("Rule", "WinAll", (int)Rule.WinAllType.TotalPoint),
                Words = GetInt("Rule", "Words", 30),
                AccuracyLimitTotal = GetInt("Rule", "AccuracyLimitTotal", 0),
                AccuracyLimitWord = GetInt("Rule", "AccuracyLimitWord", 0),
                WaitTime = GetInt("Rule", "WaitTime", 500),
            };
            // Read after Language is set, so DefaultWord follows the stored language: ja-JP gives
            // word1jp.xml.
            WordName = GetString("Rule", "WordName", DefaultWord);

            MaxPlayer = GetInt("Setting", "MaxPlayer", 4);
            IsSound = GetBool("Setting", "IsSound", true);
            IsSoundGallery = GetBool("Setting", "IsSoundGallery", false);
            IsSoundMulti = GetBool("Setting", "IsSoundMulti", false);
            Pan = GetInt("Setting", "Pan", 5000);
            IsSaveReplay = GetBool("Setting", "IsSaveReplay", true);
            IsEnabledPhysicalKeyboard = GetBool("Setting", "IsEnabledPhysicalKeyboard", !DeviceHelper.IsMobile());
            IsDisplayKeyArray = GetBool("Setting", "IsDisplayKeyArray", false);
            // Assigns FontSize's rate directly through the Zoom property.
            Zoom = GetDouble("Setting", "Zoom", 1.0);

            IsBackgroundImage = GetBool("Background", "IsImage", true);
            IsBackgroundCenter = GetBool("Background", "IsCenter", false);
            IsBackgroundAspect = GetBool("Background", "IsAspect", true);
            BackgroundColor = new Color(GetString("Background", "Color", new Color(0, 0, 0).ToString()));
            BackgroundOpacity = GetDouble("Background", "Opacity", 1.0);
            // A fresh list, so reading again drops files from an earlier read.
            BackgroundFiles = new List<File>();
            // Files are read as File0, File1 and so on until the first missing index, so stored
            // File0, File1 and File3 give only two files.
            for (int i = 0; GetString("Background", "File" + i, null) != null; i++)
            {
                File file = new File(GetString("Background", "File" + i, null));
                await file.Cache();
                BackgroundFiles.Add(file);
            }

            // Every input method gets its customs and keyboard, so the game can index them by
            // any input method; one without filters gets none.
            InputKeyboardImpl defaultKeyboard = InputKeyboardFactory.InputKeyboards.FirstOrDefault(x => x.IsDefault()) ?? InputKeyboardFactory.InputKeyboards.FirstOrDefault();
            // Each input method is read twice: under InputMethod for the player and under
            // AutoPlayerInputMethod for CPU players, into separate dictionaries.
            foreach (InputMethod im in InputMethodFactory.InputMethods)
            {
                ReadInputMethod("InputMethod", im, defaultKeyboard, UserKeyCustom, UserInputCustom, UserKeyboard);
                ReadInputMethod("AutoPlayerInputMethod", im, defaultKeyboard, AutoPlayerKeyCustom, AutoPlayerInputCustom, AutoPlayerKeyboard);
            }
            // A stored ID counts only when its input method is loaded; otherwise the
            // default-marked method is used, then the first.
            UserInputMethod = FindInputMethod(GetString("Setting", "InputMethod", ""))
                ?? InputMethodFactory.InputMethods.FirstOrDefault(x => x.IsDefault())
                ?? InputMethodFactory.InputMethods.FirstOrDefault();

            foreach (IAutoPlayer autoPlayer in AutoPlayerFactory.AutoPlayers)
            {
                autoPlayer.Language = _language.Name;
                // Stored under the CPU player's ID followed by /Level, with the player's own
                // default level; the value is also pushed to the player object.
                AutoPlayerLevel[autoPlayer] = GetInt("AutoPlayer", autoPlayer.ID + "/Level", autoPlayer.GetDefaultLevel());
                autoPlayer.Level = AutoPlayerLevel[autoPlayer];
                AutoPlayerSameInputMethod[autoPlayer] = GetBool("AutoPlayer", autoPlayer.ID + "/SameInputMethod", true);
                // With SameInputMethod on, the stored method is ignored and UserInputMethod is
                // used; with it off, a missing or unloaded stored method also falls back to
                // UserInputMethod.
                AutoPlayerInputMethod[autoPlayer] = (AutoPlayerSameInputMethod[autoPlayer] ? null : FindInputMethod(GetString("AutoPlayer", autoPlayer.ID + "/InputMethod", ""))) ?? UserInputMethod;
            }
            // The stored CPU player ID is looked up among the factory's players; with no match the
            // first one is chosen.
            AutoPlayer = AutoPlayerFactory.AutoPlayers.FirstOrDefault(x => x.ID == GetString("Setting", "AutoPlayer", "")) ?? AutoPlayerFactory.AutoPlayers.FirstOrDefault();

            // The lists are cleared and rebuilt with the main window and the two splitter grids
            // before SizeManager.ReadConfig, so reading again does not add duplicate entries.
            SizeManager.Windows.Clear();
            SizeManager.Splitters.Clear();
            SizeManager.Windows.Add(new WindowSizeManager.WindowInformation
            {
                WindowName = "Main",
                PosAndSize = new Rect(100, 50, 900, 650),
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "Game",
                Widths = new List<double?>(),
                Heights = new List<double?>(),
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "RankingGraph",
                Widths = new List<double?>(),
                Heights = new List<double?>(),
            });
            SizeManager.ReadConfig();
        }

        /// <summary>
        /// 設定の書き込み
        /// </summary>
        public async Task WriteConfig()
        {
            // SizeManager goes first, so its values are in place before the file is written.
            SizeManager.WriteConfig();
            // Stored as the localized name the Language getter returns.
            SetString("Setting", "Language", Language);
            SetString("Player", "ID", PlayerID);
            SetString("Player", "Name", PlayerName);
            SetString("Player", "Color", PlayerColor?.ToString());
            SetString("Player", "Password", PlayerPassword);
            SetString("Setting", "ProxyID", ProxyID);
            SetString("Setting", "ProxyPassword", ProxyPassword);

            // The player's own Rule is stored; RuleHost and RuleResult are not.
            SetInt("Rule", "WinAll", (int)Rule.WinAll);
            SetInt("Rule", "Words", Rule.Words);
            SetInt("Rule", "AccuracyLimitTotal", Rule.AccuracyLimitTotal);
            SetInt("Rule", "AccuracyLimitWord", Rule.AccuracyLimitWord);
            SetInt("Rule", "WaitTime", Rule.WaitTime);
            SetString("Rule", "WordName", WordName);

            SetInt("Setting", "MaxPlayer", MaxPlayer);
            SetBool("Setting", "IsSound", IsSound);
            SetBool("Setting", "IsSoundGallery", IsSoundGallery);
            SetBool("Setting", "IsSoundMulti", IsSoundMulti);
            SetInt("Setting", "Pan", Pan);
            SetBool("Setting", "IsSaveReplay", IsSaveReplay);
            SetBool("Setting", "IsEnabledPhysicalKeyboard", IsEnabledPhysicalKeyboard);
            SetBool("Setting", "IsDisplayKeyArray", IsDisplayKeyArray);
            SetDouble("Setting", "Zoom", Zoom);

            SetBool("Background", "IsImage", IsBackgroundImage);
            SetBool("Background", "IsCenter", IsBackgroundCenter);
            SetBool("Background", "IsAspect", IsBackgroundAspect);
            SetString("Background", "Color", BackgroundColor?.ToString());
            SetDouble("Background", "Opacity", BackgroundOpacity);
            // Every key starting with File is removed first, so a shorter list leaves none behind:
            // three stored files reduced to one removes File1 and File2 and rewrites File0.
            if (Sections.ContainsKey("Background"))
            {
                // ToList copies the keys before the loop, since the section is changed inside it.
                foreach (string key in Sections["Background"].Keys.Where(x => x.StartsWith("File")).ToList())
                {
                    Sections["Background"].Remove(key);
                }
            }
            for (int i = 0; i < BackgroundFiles.Count; i++)
            {
                SetString("Background", "File" + i, BackgroundFiles[i].PathName);
            }

            // A null input method stores a null ID.
            SetString("Setting", "InputMethod", UserInputMethod?.ID);
            foreach (InputMethod im in InputMethodFactory.InputMethods)
            {
                WriteInputMethod("InputMethod", im, UserKeyCustom, UserInputCustom, UserKeyboard);
                WriteInputMethod("AutoPlayerInputMethod", im, AutoPlayerKeyCustom, AutoPlayerInputCustom, AutoPlayerKeyboard);
            }
            SetString("Setting", "AutoPlayer", AutoPlayer?.ID);
            foreach (IAutoPlayer autoPlayer in AutoPlayerFactory.AutoPlayers)
            {
                // Only CPU players with an entry in each dictionary have that value written.
                if (AutoPlayerLevel.ContainsKey(autoPlayer))
                {
                    SetInt("AutoPlayer", autoPlayer.ID + "/Level", AutoPlayerLevel[autoPlayer]);
                }
                if (AutoPlayerSameInputMethod.ContainsKey(autoPlayer))
                {
                    SetBool("AutoPlayer", autoPlayer.ID + "/SameInputMethod", AutoPlayerSameInputMethod[autoPlayer]);
                }
                if (AutoPlayerInputMethod.ContainsKey(autoPlayer))
                {
                    SetString("AutoPlayer", autoPlayer.ID + "/InputMethod", AutoPlayerInputMethod[autoPlayer]?.ID);
                }
            }

            string configPath = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("ConfigFileWT"));
            ConfigWriterXML writer = new ConfigWriterXML();
            // The false argument truncates the file, so the whole config is rewritten each time.
            using (StreamWriter sw = new StreamWriter(configPath, false, Encoding.UTF8))
            {
                try
                {
                    writer.Write(this, sw);
                }
                catch (Exception e)
                {
                    LogWriter.Instance.Out("WeatherTypingConfig:WriteConfig:" + e.Message, LogWriter.LogLevel.Fatal);
                    LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.Fatal);
                }
                // Flushed inside the using block, before the writer is disposed.
                await sw.FlushAsync();
            }
        }

        /// <summary>
        /// One step larger text, up to three times the normal size.
        /// </summary>
        public void ZoomUp()
        {
            // Rounding to one decimal keeps the steps on tenths, so twenty presses from 1.0 reach
            // exactly 3.0, and later presses stay there.
            Zoom = Math.Min(3.0, Math.Round(Zoom + 0.1, 1));
        }

        /// <summary>
        /// One step smaller text, down to a fifth of the normal size.
        /// </summary>
        public void ZoomDown()
        {
            // From 0.3 one press gives 0.2, and later presses stay at 0.2.
            Zoom = Math.Max(0.2, Math.Round(Zoom - 0.1, 1));
        }

        /// <summary>
        /// Sets BackgroundImage: with background images on, one of BackgroundFiles, picked anew
        /// when the files changed or the one shown is gone; else the game's own background.
        /// </summary>
        public void InitBackground(bool changed)
        {
            if (IsBackgroundImage && BackgroundFiles.Count > 0)
            {
                // On the first call BackgroundImage is not in the list, so an image is picked;
                // later calls keep the one shown unless the files changed or it was removed.
                if (changed || !BackgroundFiles.Contains(BackgroundImage))
                {
                    ChangeBackground();
                }
            }
            else
            {
                // With images off or no files, the game's own image in the write folder's image
                // folder is used, built anew on each call.
                BackgroundImage = new File(Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("FolderImage"), ResourceManager.Instance.GetString("ImageBack")));
            }
        }

        /// <summary>
        /// Picks another of BackgroundFiles at random, when background images are on.
        /// </summary>
        public void ChangeBackground()
        {
            if (IsBackgroundImage && BackgroundFiles.Count > 0)
            {
                // Excludes the file shown, so with files A, B and C and B shown, the pick is A or
                // C; with one file the list is empty and that file is kept.
                List<File> others = BackgroundFiles.Where(x => x != BackgroundImage).ToList();
                BackgroundImage = others.Count > 0 ? others[_random.Next(others.Count)] : BackgroundFiles[0];
            }
        }

        private InputMethod FindInputMethod(string id)
        {
            // Only loaded input methods match, so a stored ID of one that failed to load gives
            // null and the caller's fallback.
            return InputMethodFactory.InputMethods.FirstOrDefault(x => x.ID == id && x.IsLoaded);
        }

        /// <summary>
        /// The stored key and input customs (binary, as in the player information message) and
        /// keyboard of an input method, or its defaults.
        /// </summary>
        private void ReadInputMethod(string section, InputMethod im, InputKeyboardImpl defaultKeyboard,
            Dictionary<InputMethod, IKeyCustom> keyCustoms, Dictionary<InputMethod, IInputCustom> inputCustoms, Dictionary<InputMethod, InputKeyboardImpl> keyboards)
        {
            // Each custom is null when the input method has no filter of that kind; then nothing
            // stored is read and null is kept.
            IKeyCustom keyCustom = im.KeyFilter?.CreateKeyCustom();
            IInputCustom inputCustom = im.InputFilter?.CreateInputCustom();
            // The stored value is hex text, decoded to bytes before the reader parses it.
            string stored = GetString(section, im.ID + "/KeyCustom", null);
            if (keyCustom != null && stored != null)
            {
                new KeyCustomReader().Read(im.KeyFilter, keyCustom, BinaryHelper.HexToBinary(stored));
            }
            stored = GetString(section, im.ID + "/InputCustom", null);
            if (inputCustom != null && stored != null)
            {
                new InputCustomReader().Read(inputCustom, BinaryHelper.HexToBinary(stored));
            }
            keyCustoms[im] = keyCustom;
            inputCustoms[im] = inputCustom;
            // The stored keyboard ID is matched against the factory's keyboards; with no match the
            // default passed in from ReadConfig is used.
            keyboards[im] = InputKeyboardFactory.InputKeyboards.FirstOrDefault(x => x.ID == GetString(section, im.ID + "/Keyboard", "")) ?? defaultKeyboard;
        }

        private void WriteInputMethod(string section, InputMethod im,
            Dictionary<InputMethod, IKeyCustom> keyCustoms, Dictionary<InputMethod, IInputCustom> inputCustoms, Dictionary<InputMethod, InputKeyboardImpl> keyboards)
        {
            // Only non-null customs and keyboards are written, and key customs only when the
            // method has a key filter, since the writer needs it.
            if (keyCustoms.TryGetValue(im, out IKeyCustom keyCustom) && keyCustom != null && im.KeyFilter != null)
            {
                SetString(section, im.ID + "/KeyCustom", BinaryHelper.BinaryToHex(new KeyCustomWriter().Write(im.KeyFilter, keyCustom)));
            }
            if (inputCustoms.TryGetValue(im, out IInputCustom inputCustom) && inputCustom != null)
            {
                SetString(section, im.ID + "/InputCustom", BinaryHelper.BinaryToHex(new InputCustomWriter().Write(inputCustom)));
            }
            if (keyboards.TryGetValue(im, out InputKeyboardImpl keyboard) && keyboard != null)
            {
                SetString(section, im.ID + "/Keyboard", keyboard.ID);
            }
        }

        private bool GetBool(string section, string key, bool defaultValue)
        {
            // Stored as bool.ToString, so only the exact text True reads as true; any other text,
            // such as lowercase true, reads as false, and the default round-trips through the same
            // ToString.
            return GetString(section, key, defaultValue.ToString()) == true.ToString();
        }

        private void SetBool(string section, string key, bool value)
        {
            SetString(section, key, value.ToString());
        }
    }
}
