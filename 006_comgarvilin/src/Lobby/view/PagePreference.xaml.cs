/*
 * Builds a preferences page from LobbyConfig and writes the edited values back when the user goes
 * back. The choices are idle time (0 to 10), keyword and ignore word lists, port-open mode, and
 * language, which is offered only when there is no lobby connection. The page is its own
 * DataContext, so XAML binds to its TitleImage, PreferenceMenus and Description. A Back command,
 * from the OK button or keys 402 and 407, saves the settings and navigates to PageMain. Choosing a
 * port mode other than Keep calls DeletePort, which checks four firewall entries and runs an
 * elevated helper with /closeport arguments for each one found.
 */
namespace com.garvilin.Lobby.view {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Shapes;
	using com.garvilin.Common.Resource;
	using com.garvilin.Common.UI;
	using com.garvilin.Lobby.game;
	using com.garvilin.Common.Log;
	using com.garvilin.Common.Net;

	/// <summary>
	/// PogePreference.xaml の相互作用ロジック
	/// </summary>
	public partial class PagePreference : PageBase, INotifyPropertyChanged, IKeyboardListener {

		/// <summary>
		/// Back is the only command, and OnCommand acts only on it.
		/// </summary>
		public enum Command {
			/// <summary>
			/// 戻る
			/// </summary>
			Back,
		}

		/// <summary>
		/// One firewall entry to check in DeletePort: a rule name, an executable file name resolved
		/// against the entry assembly's directory, and a port or port range as text. needToProc is
		/// set when the firewall check finds the entry.
		/// </summary>
		class PortInfo {
			public string fwname { get; set; }
			public string filename { get; set; }
			public string port { get; set; }
			public bool needToProc { get; set; }
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		private static PagePreference _instance;

		/// <summary>
		/// Raised by the Description setter so the bound description text refreshes; the setter
		/// raises it on every assignment, even when the value is unchanged.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		//-----------------------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------------------
		/// <summary>タイトル画像ファイル</summary>
		public Uri TitleImage { get { return new Uri("pack://application:,,,/Image/" + ResourceManager.Instance.GetString(null, "ImagePreference")); } }

		/// <summary>プリファレンスメニュー</summary>
		public ObservableCollection<MenuItemBase> PreferenceMenus { get; set; }

		/// <summary>説明</summary>
		private string _description = "";
		public string Description {
			get { return _description; }
			set {
				_description = value;
				if (PropertyChanged != null) {
					PropertyChanged(this, new PropertyChangedEventArgs("Description"));
				}
			}
		}

		public static void Reconstruct (){
		}

		/// <summary>
		/// インスタンス取得
		/// </summary>
		/// <returns></returns>
		public static new PagePreference Instance() {
			// 常に再構築
			_instance = new PagePreference();

			// A new page is built on every call, so the menus always reflect the current
			// LobbyConfig values; the previous instance is simply replaced.
			return _instance;
		}

		/// <summary>
		/// プライベートコンストラクタ
		/// </summary>
		private PagePreference() {
			this.InitializeComponent();
			this.DataContext = this;
			// Paired with OnSplitterUpdate, which saves the splitter size of the same Preference
			// element when it changes.
			LobbyConfig.Instance.SizeManager.SplitterInit(Preference);

			// Idle
			ObservableCollection<MenuItemComboBox.Item> IdleItems = new ObservableCollection<MenuItemComboBox.Item>();
			MenuItemComboBox.Item currentIdle = null;
			// Offers 11 idle choices, 0 through 10; if the stored IdleTime lies outside that
			// range, no item is preselected.
			for (var i = 0; i <= 10; i++) {
				MenuItemComboBox.Item item = new MenuItemComboBox.Item { Name = i.ToString() };
				if (i == LobbyConfig.Instance.IdleTime) {
					currentIdle = item;
				}
				IdleItems.Add(item);
			}

			// ポート開放
			ObservableCollection<MenuItemComboBox.Item> OpenPortItems = new ObservableCollection<MenuItemComboBox.Item>();

			OpenPortItems.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString(null, "PreferenceOpenPortNotOpen") });
			OpenPortItems.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString(null, "PreferenceOpenPortKeep") });
			// The enum's integer value is used as the index, so it must be 0 or 1 and match the
			// order of the two items added above.
			var currentOpenPort = OpenPortItems[(int)LobbyConfig.Instance.OpenPort];

			// キーワードリスト
			ObservableCollection<ISmartListItem> KeywordItems = new ObservableCollection<ISmartListItem>();
			// Words are wrapped in StringItem so the multi-edit control can change them; OnCommand
			// reads the edited list back.
			foreach (string word in LobbyConfig.Instance.Keywords) {
				KeywordItems.Add(new StringItem() { Content = word });
			}

			// インターセプトワードリスト
			ObservableCollection<ISmartListItem> IgnoreItems = new ObservableCollection<ISmartListItem>();
			foreach (string word in LobbyConfig.Instance.Ignores) {
				IgnoreItems.Add(new StringItem() { Content = word });
			}

			// 言語
			ObservableCollection<MenuItemComboBox.Item> LanguageItems = new ObservableCollection<MenuItemComboBox.Item>();

			LanguageItems.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString(null, "PreferenceLanguageJapanese") });
			LanguageItems.Add(new MenuItemComboBox.Item { Name = ResourceManager.Instance.GetString(null, "PreferenceLanguageEnglish") });
			MenuItemComboBox.Item currentLanguage = null;
			// The stored language is compared with the localized display names, so preselection
			// works only when exactly one name matches; otherwise nothing is selected.
			var current = from MenuItemComboBox.Item x in LanguageItems
						where x.Name == LobbyConfig.Instance.Language
						select x;
			if (current.Count() == 1) {
				currentLanguage = current.First();
			}

			// The ID strings are the keys OnCommand and OnPreferenceSelected use to find each
			// menu. Only the combo menus route their changes to OnPreferenceSelected.
			ObservableCollection<MenuItemBase> menus = new ObservableCollection<MenuItemBase> { 
				new MenuItemComboBox {
					ID = "Idle",
					Name = ResourceManager.Instance.GetString(null, "PreferenceIdleTime"),
					Description = ResourceManager.Instance.GetString(null, "PreferenceIdleTimeDescription"),
					Items = IdleItems,
					Selected = currentIdle,
					ComboChanged = OnPreferenceSelected,
				},
                new MenuItemMultiEdit{
					ID = "Keyword",
					Name = ResourceManager.Instance.GetString(null, "PreferenceKeywords"),
					Description = ResourceManager.Instance.GetString(null, "PreferenceKeywordsDescription"),
					Contents = KeywordItems
				},
                new MenuItemMultiEdit{
					ID = "Ignore",
					Name = ResourceManager.Instance.GetString(null, "PreferenceIgnores"),
					Description = ResourceManager.Instance.GetString(null, "PreferenceIgnoresDescription"),
					Contents = IgnoreItems
				},
				new MenuItemComboBox {
					ID = "OpenPort",
					Name = ResourceManager.Instance.GetString(null, "PreferenceOpenPort"),
					Description = String.Format(ResourceManager.Instance.GetString(null, "PreferenceOpenPortDescription"), LobbyServer.LobbyPort, GameInfo.Instance.Port),
					Items = OpenPortItems,
					Selected = currentOpenPort,
					ComboChanged = OnPreferenceSelected,
				},
			};

			// The Language menu is left out while connected to the lobby, so OnCommand must check
			// whether it exists before reading it.
			if (LobbyCS.Instance == null || !LobbyCS.Instance.IsConnectLobby) {
				menus.Add(new MenuItemComboBox {
					ID = "Language",
					Name = ResourceManager.Instance.GetString(null, "PreferenceMenuLanguage"),
					Description = ResourceManager.Instance.GetString(null, "PreferenceMenuLanguageDescription"),
					Items = LanguageItems,
					Selected = currentLanguage,
					ComboChanged = OnPreferenceSelected,
				});
			}

			this.PreferenceMenus = menus;
		}

		//-----------------------------------------------------------------------
		// PogeBaseメソッド
		//-----------------------------------------------------------------------
		/// <summary>
		/// キー操作時の処理
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>true:キーを消費/false:していない</returns>
		public bool OnKey(int key) {
			// Keys 402 and 407 both go back, and true is returned for every key, so all keys are
			// reported as consumed.
			switch (key) {
				case 402:				// 戻る
					this.OnCommand(Command.Back);
					break;
				case 407:				// 戻る
					this.OnCommand(Command.Back);
					break;
			}
			return true;
		}

		/// <summary>
		/// 決定ボタン押下時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClickOK(object sender, RoutedEventArgs e) {
			this.OnCommand(Command.Back);
		}

		/// <summary>
		/// コマンド実行
		/// </summary>
		/// <param name="command">コマンド</param>
		public void OnCommand(Command command) {
			if (command == Command.Back) {
				// The list is replaced with a fresh one built from the edited contents. The typed
				// query casts each entry to StringItem, so any other item type would throw.
				var keywordList = PreferenceMenus.Where(x => x.ID == "Keyword").First() as MenuItemMultiEdit;
				LobbyConfig.Instance.Keywords = new List<string>();
				LobbyConfig.Instance.Keywords.AddRange(from StringItem keyword in keywordList.Contents select keyword.Content);

				var ignoreList = PreferenceMenus.Where(x => x.ID == "Ignore").First() as MenuItemMultiEdit;
				LobbyConfig.Instance.Ignores = new List<string>();
				LobbyConfig.Instance.Ignores.AddRange(from StringItem ignore in ignoreList.Contents select ignore.Content);

				int beforeIdle = LobbyConfig.Instance.IdleTime;
				// Parsing works because the idle item names are the numbers 0 to 10 generated in
				// the constructor.
				int afterIdle = int.Parse((PreferenceMenus.Where(x => x.ID == "Idle").First() as MenuItemComboBox).Selected.Name);
				LobbyConfig.Instance.IdleTime = afterIdle;
				// Idle handling restarts only on a change: 5 to 0 calls EndIdle, and 0 to 5 or 5
				// to 3 calls InitIdle.
				if (beforeIdle != afterIdle) {
					if (afterIdle == 0) {
						MainWindow.Instance.EndIdle();
					} else {
						MainWindow.Instance.InitIdle();
					}
				}


				var ComboMenu = PreferenceMenus.Where(x => x.ID == "OpenPort").First() as MenuItemComboBox;
				// The mode is mapped back by comparing localized names; if neither name matches,
				// OpenPort keeps its old value.
				if (ComboMenu.Selected.Name == ResourceManager.Instance.GetString(null, "PreferenceOpenPortNotOpen")) {
					LobbyConfig.Instance.OpenPort = LobbyConfig.OpenPortMode.NotOpen;
				} else if(ComboMenu.Selected.Name == ResourceManager.Instance.GetString(null, "PreferenceOpenPortKeep")) {
					LobbyConfig.Instance.OpenPort = LobbyConfig.OpenPortMode.Keep;
				}

				// 言語
				var menulanguage = PreferenceMenus.Where(x => x.ID == "Language");
				// Language is saved only when the menu exists and has a selection, so it stays
				// unchanged while connected to the lobby.
				if (menulanguage != null && menulanguage.Count() > 0 && (menulanguage.First() as MenuItemComboBox).Selected != null) {
					LobbyConfig.Instance.Language = (menulanguage.First() as MenuItemComboBox).Selected.Name;
				}

				//デフォルト選択に戻す
				MainWindow.Instance.PlaySound("button");
				// Navigating builds a new PageMain through its Instance method.
				MainWindow.Instance.Navigate(PageMain.Instance());
			}
		}

		/// <summary>
		/// スプリッタバーのサイズ更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSplitterUpdate(object sender, SizeChangedEventArgs e) {
			LobbyConfig.Instance.SizeManager.SplitterUpdate(Preference);
		}

		/// <summary>
		/// プリファレンスメニュー選択
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPreferenceSelected(object sender, SelectionChangedEventArgs e) {
			// The description shows the selected menu's text, followed on a new line by the chosen
			// combo item's own description when there is one.
			var selected = _preferenceItems.SelectedItem as MenuItemBase;
			Description = selected.Description;

			if (selected is MenuItemComboBox && (selected as MenuItemComboBox).Selected != null) {
				Description += Environment.NewLine + (selected as MenuItemComboBox).Selected.Description;
			}

			// When nothing was deselected, for example when a first selection is set, only the
			// description is updated and the port handling below is skipped.
			if (e.RemovedItems.Count == 0) {
				return;
			}

			// The sender is a ComboBox only for combo changes; other senders skip the port
			// handling.
			var control = sender as ComboBox;
			if (control != null) {
				var item =
					VisualHelper.FindVisualParent<MenuItemComboBoxUI>(
					 control);

				if (item != null) {
					// Selecting the enclosing menu item in the list keeps the list selection in
					// step with the combo being edited.
					_preferenceItems.SelectedItem = item.DataContext;
				}
				var comboMenu = item.DataContext as MenuItemComboBox;

				// Port closing starts as soon as a non-Keep option is picked, before the settings
				// are saved on Back.
				if (comboMenu.ID == "OpenPort" && comboMenu.Selected.Name != ResourceManager.Instance.GetString(null, "PreferenceOpenPortKeep")) {
					this.DeletePort();
				}
			}
		}

		/// <summary>
		/// ポート破棄
		/// </summary>
		private async void DeletePort() {
			// 破棄用ポート情報
			List<PortInfo> infos = new List<PortInfo>();
			// The first two entries use fixed names and ports (56730 and the range 56731-56738).
			// The others pair the entry assembly's file with the lobby port and the game's file
			// with the game port.
			infos.Add( new PortInfo{ fwname="WeatherTyping", filename="WeatherTyping.exe", port="56730"} );
			infos.Add( new PortInfo{ fwname="WeatherTyping", filename="WeatherTyping.exe", port="56731-56738"} );
			infos.Add( new PortInfo{ fwname=GameInfo.Instance.AppName + ResourceManager.Instance.GetString(null, "FirewallPostfix"), filename=System.IO.Path.GetFileName(System.Reflection.Assembly.GetEntryAssembly().Location), port=LobbyServer.LobbyPort.ToString()} );
			infos.Add( new PortInfo{ fwname=GameInfo.Instance.AppName, filename=GameInfo.Instance.FileName, port=GameInfo.Instance.Port.ToString()} );

			// カレントディレクトリ
            string currentProcess = System.Reflection.Assembly.GetEntryAssembly().Location;
			// Each file name is combined with this directory to form the full path passed to
			// IsOpen.
			var dir = System.IO.Path.GetDirectoryName(currentProcess);

			// 確認
			bool isNotOpen = false;
			// needToProc is reset first, and the flag turns true as soon as any entry is found, so
			// one hit is enough to run the helper.
			foreach (var info in infos) {
				info.needToProc = false;
				Firewall.FirewallInfo finfo = (new Firewall()).IsOpen(System.IO.Path.Combine(dir, info.filename), info.port.ToString());
				if (finfo != null) {
					info.needToProc = true;
					isNotOpen = true;
				}
			}
			if (isNotOpen) {
				// The user's acknowledgement of the message is awaited before the elevation prompt
				// appears.
				await (Application.Current.MainWindow as MainWindow).OnInformation(ResourceManager.Instance.GetString(null, "Lobby_OpenPort"));
                string arguments = "";
				// ポート閉鎖
				foreach (var info in infos) {
					if (info.needToProc) {
                        // Only the bare file name and port go to the helper, with quotes stripped
                        // and null treated as empty. Example: /closeport "WeatherTyping.exe"
                        // "56730" followed by a space.
                        arguments += String.Format("/closeport \"{0}\" \"{1}\" ", (info.filename ?? "").Replace("\"", ""), (info.port ?? "").Replace("\"", ""));
					}
				}
                try
                {
                    // ファイヤーウォールに接続させない
                    string adminProcess = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(currentProcess), ResourceManager.Instance.GetString(null, "Lobby_AdminProcess"));
                    // The runas verb with shell execute asks for elevation, and ErrorDialog shows
                    // start failures over the current main window. The helper's file name comes
                    // from the Lobby_AdminProcess resource and sits in the same directory.
                    Process proc = Process.Start(new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        FileName = "\"" + adminProcess + "\"",
                        Verb = "runas",
                        Arguments = arguments,
                        ErrorDialog = true,
                        ErrorDialogParentHandle = Process.GetCurrentProcess().MainWindowHandle
                    });
                    // Blocks the thread running this continuation until the helper exits.
                    proc.WaitForExit();
                }
                catch (Exception ex)
                {
                    // Any start or wait failure, including the user declining elevation, is logged
                    // at Error level and otherwise ignored.
                    LogWriter.Instance.Out("LobbyCS: port delete failed:" + ex.Message, LogWriter.LogLevel.Error);
                }
			}
		}
	}
}
