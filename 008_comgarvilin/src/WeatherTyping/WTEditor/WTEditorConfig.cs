/*
 * Holds the editor's settings as one shared Config instance: the display language, the signing
 * class name and source path, and the window, column and splitter layout through
 * WindowSizeManager. ReadConfig first awaits the word source, keyboard and input method factories,
 * then loads the XML config file from the write path. It copies stored values into the properties,
 * falling back to defaults, and registers default layouts before SizeManager reads its own.
 * WriteConfig puts the properties back into the Config store and saves the file. Language
 * translates between localized labels and a CultureInfo, and changing it rebuilds the main page
 * and switches the resource culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.model.word;
using com.garvilin.WeatherTyping.WTEditor.view;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Util;
using com.garvilin.Common.UI.WPF;
using com.garvilin.Common.Properties;
using System.Threading.Tasks;

namespace com.garvilin.WeatherTyping.WTEditor
{
    /// <summary>
    /// 設定情報
    /// </summary>
    public class WTEditorConfig : Config
    {
        /// <summary>
        /// 唯一のインスタンスへのスタティックアクセッサ
        /// </summary>
        static public WTEditorConfig Instance { get; private set; }

        /// <summary>
        /// スタティックコンストラクタ
        /// </summary>
        static WTEditorConfig()
        {
            // Runs once before the type is first used, so every caller of Instance shares this one
            // object.
            Instance = new WTEditorConfig();
        }

        /// <summary>
        /// ウィンドウの位置・サイズ等の管理クラス
        /// </summary>
        public WindowSizeManager SizeManager { get; private set; }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The current culture, replaced only by the Language setter when a label matches. The
        /// getter reads its Name, so it must be set before Language is read.
        /// </summary>
        public CultureInfo _language;

        /// <summary>
        /// 言語
        /// </summary>
        public string Language
        {
            get
            {
                // Only ja-JP and en-US map to labels; any other culture, such as fr-FR, is shown
                // as its raw name.
                if (_language.Name == "ja-JP")
                {
                    return ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
                }
                else if (_language.Name == "en-US")
                {
                    return ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
                }
                else
                {
                    return _language.Name;
                }
            }
            set
            {
                // The value is compared with the localized labels, not with culture names. Text
                // that matches neither label, or that names the current culture, changes nothing.
                bool cultureChange = false;
                if (value == ResourceManager.Instance.GetString("PreferenceLanguageJapanese"))
                {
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

                // On a real change, the main page is reconstructed and the culture is set on both
                // Properties resource classes and on ResourceManager, so later string lookups use
                // the new language.
                if (cultureChange)
                {
                    PageMain.Reconstruct();
                    Common.Properties.Resources.Culture = _language;
                    Properties.Resources.Culture = _language;
                    ResourceManager.Instance.SetLanguage(_language);
                }
            }
        }

        /// <summary>
        /// 署名用クラス名
        /// </summary>
        public string SignClassName { get; set; }

        /// <summary>
        /// 署名用ソースコードパス
        /// </summary>
        public string SignCSPath { get; set; }

        /// <summary>
        /// 私のコンストラクタ
        /// </summary>
        public WTEditorConfig()
        {
            FileName = null;
            SizeManager = new WindowSizeManager(this, "UI");

            Language = "";
        }

        /// <summary>
        /// 設定の読み込み
        /// </summary>
        public async Task ReadConfig()
        {
            await WordSourceFactory.Init();
            await InputKeyboardFactory.Init();
            await InputMethodFactory.Init();

            // The path joins the write folder with a file name taken from resources under the
            // ConfigFile key.
            string configPath = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("ConfigFile"));
            ConfigReaderXML reader = new ConfigReaderXML();
            // A missing config file is ignored so that defaults apply. Any other read error is
            // logged as Fatal, and the method still goes on with defaults.
            try
            {
                using (StreamReader sr = new StreamReader(configPath, System.Text.Encoding.GetEncoding("UTF-8")))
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
                LogWriter.Instance.Out("WeatherTypingConfig:ReadConfig:" + e.Message, LogWriter.LogLevel.Fatal);
                LogWriter.Instance.Out(e.ToString(), LogWriter.LogLevel.Fatal);
            }

            string lang = "";
            // The default language follows the UI culture: Japanese for ja-JP, English for
            // everything else.
            if (CultureInfo.CurrentUICulture.Name == "ja-JP")
            {
                lang = ResourceManager.Instance.GetString("PreferenceLanguageJapanese");
            }
            else
            {
                lang = ResourceManager.Instance.GetString("PreferenceLanguageEnglish");
            }

            // Language is stored as its display label, which is then matched against the labels
            // ResourceManager returns now. These Setting keys are shared with WriteConfig, which
            // saves SignClassName under SignClassPath.
            Language = GetString("Setting", "Language", lang);
            SignClassName = GetString("Setting", "SignClassPath", "");
            SignCSPath = GetString("Setting", "SignCSPath", "");

            // Defaults for the Main window, the two Word list columns and five splitters are
            // registered before SizeManager.ReadConfig is called at the end of this method.
            SizeManager.Windows.Add(new WindowSizeManager.WindowInformation
            {
                WindowName = "Main",
                PosAndSize = new Rect(100, 50, 800, 600),
            });

            SizeManager.Columns.Add(new WindowSizeManager.ColumnInformation
            {
                SmartListViewName = "Word",
                ColumnInfo = new List<WindowSizeManager.Column>
                {
                    new WindowSizeManager.Column{Width=200},
                    new WindowSizeManager.Column{Width=200},
                },
            });

            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "SummarySplitter",
                Widths = new List<double?> { 3, null, 1 },
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "WordSplitter",
                Widths = new List<double?> { 1, null, 2 },
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "KBSplitter",
                Widths = new List<double?> { 1, null, 2 },
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "IMESplitter",
                Widths = new List<double?> { 1, null, 2 },
            });
            SizeManager.Splitters.Add(new WindowSizeManager.SplitterInformation
            {
                GridName = "Preference",
                Widths = new List<double?> { 5, null, 2 },
            });
            SizeManager.ReadConfig();
        }

        /// <summary>
        /// 設定の書き込み
        /// </summary>
        public void WriteConfig()
        {
            SizeManager.WriteConfig();
            // The three Setting values are set before the file below is written; Language is saved
            // as its display label.
            SetString("Setting", "SignClassPath", SignClassName);
            SetString("Setting", "SignCSPath", SignCSPath);
            SetString("Setting", "Language", Language);

            string configPath = Path.Combine(PathManager.GetWritePath(), ResourceManager.Instance.GetString("ConfigFile"));
            ConfigWriterXML writer = new ConfigWriterXML();
            // The file is overwritten, not appended, in UTF-8. A failure while writing the XML is
            // logged as Fatal instead of being thrown.
            using (StreamWriter sw = new StreamWriter(configPath, false, Encoding.GetEncoding("UTF-8")))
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
            }
        }
    }
}
