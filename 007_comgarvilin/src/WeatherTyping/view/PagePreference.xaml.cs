/*
 * Builds and runs the settings screen as one shared page: it lists menu rows for maximum players,
 * language, background and sound, each filled from WeatherTypingConfig, and writes the chosen
 * values back when the user leaves. OnAppearing builds the rows through InitMenu and
 * OnDisappearing tears them down. Both steps are skipped while the _ref flag, set through the
 * background row's Ref callback, is true, so the rows and their edits survive a visit to that
 * sub-screen. Every row shares one LayoutConditionManager that is told about size changes. On
 * Back, OnCommand finds the rows by ID through GetMenu, stores the values, saves both config
 * objects and navigates to the title page.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.view;


namespace com.garvilin.WeatherTyping.view
{
	/// <summary>設定画面ページ定義クラス
	/// </summary>
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class PagePreference : ContentPage, INotifyPropertyChanged, IKeyboardListener
	{
		/// <summary>コマンドの列挙型定義
		/// </summary>
		public enum Command
		{
			/// <summary>戻るボタン
			/// </summary>
			Back,
		}


		/*
		 ***************************************************
		 * クラス変数
		 ****************************************************
		 */
		#region インスタンス管理

		/// <summary>このクラスのインスタンスを保持
		/// </summary>
		private static PagePreference _instance = null;


		/// <summary>インスタンスを再構築する
		/// </summary>
		public static void Reconstruct()
		{
			// Only drops the cached reference, so the next Instance() call builds a fresh page
			// with fresh state and menus.
			_instance = null;
		}


		/// <summary>インスタンスを返す
		/// </summary>
		/// <returns>インスタンス</returns>
		public static PagePreference Instance()
		{
			// Lazy creation with no locking, so it assumes calls come from the UI thread.
			if( _instance == null ){
				_instance = new PagePreference();
			}
			return _instance;
		}

		#endregion


		/*
		 ***************************************************
		 * プロパティ
		 ****************************************************
		 */
		#region プロパティ

		/// <summary>OKボタンのコマンドを返す
		/// </summary>
		public DelegateCommand OkCommand
		{
			get
			{
				// The command is created on first read and reused after that; the null second
				// argument passes no can-execute check.
				if( _okCommand == null ){
					_okCommand = new DelegateCommand( new DelegateCommand.ExecuteCommand( OnOk ), null );
				}
				return _okCommand;
			}
		}


		/// <summary>タイトルに表示するイメージのリソース文字列を返す
		/// </summary>
		/// <returns></returns>
		public string TitleImage
		{
			get
			{
				// Read on each access, so it follows the resource manager's current strings.
				return ResourceManager.Instance.GetString( "ImagePreference" );
			}
		}


		/// <summary>項目名文字列プロパティ
		/// </summary>
		public string Item
		{
			get
			{
				return _item;
			}

			set
			{
				_item = value;
				// Raising the change lets bindings against this page refresh, since the
				// constructor makes the page its own BindingContext.
				OnPropertyChanged( "Item" );
			}
		}


		/// <summary>説明文字列プロパティ
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}

			set
			{
				_description = value;
				OnPropertyChanged( "Description" );
			}
		}
		#endregion


		/*
		 ***************************************************
		 * プライベート変数
		 ****************************************************
		 */
		#region プライベート変数

		/// <summary>OKボタンのコマンド
		/// </summary>
		private DelegateCommand _okCommand;


		/// <summary>初期化済みフラグ
		/// </summary>
		private bool _initialized;


		/// <summary>設定画面中フラグ
		/// </summary>
		private bool _ref;


		/// <summary>項目名
		/// </summary>
		private string _item = "";


		/// <summary>説明文
		/// </summary>
		private string _description = "";


		/// <summary>画面構成
		/// </summary>
		private LayoutConditionManager _layoutCondition = new LayoutConditionManager();
		#endregion


		/*
		 ***************************************************
		 * 初期化処理
		 ****************************************************
		 */
		#region 初期化

		/// <summary>コンストラクタ
		/// </summary>
		public PagePreference()
		{
			// InitializeComponent must run first so the named XAML elements such as _menus, _root,
			// _cancel and _helpPopup exist before anything touches them.
			InitializeComponent();

			BindingContext = this;
		}


		/// <summary>メニューを作成する
		/// </summary>
		public void InitMenu()
		{
			// ヘッダースタイルを取得する
			object header_style;
			// If the style is missing, header_style stays null and the (Style) casts below yield a
			// null style rather than throwing.
			Resources.TryGetValue( "HeaderStyle", out header_style );


			// ネット対戦
			_menus.Children.Add( new MenuGroupUI(){
				BindingContext = new MenuGroup(){
					First           = true,
					GroupStyle      = (Style)header_style,
					Size            = Common.UI.FontSize.Instance.HeaderSize,
					Name            = ResourceManager.Instance.GetString( "PreferenceMenuNetwork" ),
				}
			} );


			// 最大プレイヤー数
			ObservableCollection<MenuItemPicker.Item> max_players = new ObservableCollection<MenuItemPicker.Item>();

			// Range(2, MaxPlayerConst - 1) yields 2 through MaxPlayerConst; for example, with
			// MaxPlayerConst 4 it gives Range(2, 3), which is 2, 3, 4. MaxPlayerConst must be at
			// least 2 for the list to be non-empty, because the fallback below calls Last().
			foreach( int count in Enumerable.Range( 2, WeatherTypingConfig.Instance.MaxPlayerConst - 1 ).ToArray() ){
				max_players.Add( new MenuItemPicker.Item(){
					Name = count.ToString(),
				} );
			}

			MenuItemPicker.Item cur_max_player = null;

			// The saved count is matched by its text. If it isn't exactly one entry, for example a
			// saved 8 when the list stops at 4, the largest count is preselected.
			if( max_players.Cast<MenuItemPicker.Item>().Where( x => x.Name == WeatherTypingConfig.Instance.MaxPlayer.ToString() ).Count() == 1 ){
				cur_max_player = max_players.Cast<MenuItemPicker.Item>().Where( x => x.Name == WeatherTypingConfig.Instance.MaxPlayer.ToString() ).First();
			}
			else{
				cur_max_player = max_players.Last();
			}

			// The row's ID "MaxPlayers" is the key OnCommand uses to read the choice back.
			_menus.Children.Add( new MenuItemPickerUI(){
				BindingContext = new MenuItemPicker(){
					ID          = "MaxPlayers",
					Name        = ResourceManager.Instance.GetString( "PreferenceMenuMaxPlayers" ),
					Description = ResourceManager.Instance.GetString( "PreferenceMenuMaxPlayersDescription" ),
					Items       = max_players,
					Selected    = cur_max_player,
					ComboChanged = OnPreferenceSelected,
					Text        = cur_max_player.Name,
					HelpClicked = OnHelp,
					LabelGrid   = Common.UI.FontSize.Instance.LabelGrid,
					LabelSize   = Common.UI.FontSize.Instance.LabelSize,
					InputGrid   = Common.UI.FontSize.Instance.InputGrid,
					InputSize   = Common.UI.FontSize.Instance.InputSize,
				},
				LayoutManager = _layoutCondition,
			} );


			// ゲーム画面
			_menus.Children.Add( new MenuGroupUI(){
				BindingContext = new MenuGroup(){
					GroupStyle      = (Style)header_style,
					Size            = Common.UI.FontSize.Instance.HeaderSize,
					Name            = ResourceManager.Instance.GetString( "PreferenceMenuDisplay" ),
				}
			} );

			// 言語
			ObservableCollection<MenuItemPicker.Item> languages = new ObservableCollection<MenuItemPicker.Item>();
			// Choices are the localized display names, and the saved Language setting is compared
			// with these same strings.
			languages.Add( new MenuItemPicker.Item(){
				Name = ResourceManager.Instance.GetString( "PreferenceLanguageJapanese" ),
			} );

			languages.Add( new MenuItemPicker.Item(){
				Name = ResourceManager.Instance.GetString( "PreferenceLanguageEnglish" ),
			} );

			MenuItemPicker.Item language = null;

			// If the saved language doesn't match either localized name, the first entry is
			// preselected.
			if( languages.Cast<MenuItemPicker.Item>().Where( x => x.Name == WeatherTypingConfig.Instance.Language ).Count() == 1 ){
				language = languages.Cast<MenuItemPicker.Item>().Where( x => x.Name == WeatherTypingConfig.Instance.Language ).First();
			}
			else{
				language = languages.First();
			}

			_menus.Children.Add( new MenuItemPickerUI(){
				BindingContext = new MenuItemPicker(){
					ID          = "Language",
					Name        = ResourceManager.Instance.GetString( "PreferenceMenuLanguage" ),
					Description = ResourceManager.Instance.GetString( "PreferenceMenuLanguageDescription" ),
					Items       = languages,
					Selected    = language,
					ComboChanged = OnPreferenceSelected,
					Text        = language.Name,
					HelpClicked = OnHelp,
					LabelGrid   = Common.UI.FontSize.Instance.LabelGrid,
					LabelSize   = Common.UI.FontSize.Instance.LabelSize,
					InputGrid   = Common.UI.FontSize.Instance.InputGrid,
					InputSize   = Common.UI.FontSize.Instance.InputSize,
				},
				LayoutManager = _layoutCondition,
			} );

			// 背景色
			MenuItemBackground background = new MenuItemBackground(){
				ID          = "Background",
				Name        = ResourceManager.Instance.GetString( "PreferenceMenuIsBackground" ),
				Description = ResourceManager.Instance.GetString( "PreferenceMenuIsBackgroundDescription" ),
				HelpClicked = OnHelp,
				Ref         = OnRef,
				IsBackgroundImage  = WeatherTypingConfig.Instance.IsBackgroundImage,
				IsBackgroundCenter = WeatherTypingConfig.Instance.IsBackgroundCenter,
				IsBackgroundAspect = WeatherTypingConfig.Instance.IsBackgroundAspect,
				BackgroundColor    = WeatherTypingConfig.Instance.BackgroundColor,
				BackgroundOpacity  = WeatherTypingConfig.Instance.BackgroundOpacity,
				LabelGrid   = Common.UI.FontSize.Instance.LabelGrid,
				LabelSize   = Common.UI.FontSize.Instance.LabelSize,
				InputGrid   = Common.UI.FontSize.Instance.InputGrid,
				InputSize   = Common.UI.FontSize.Instance.InputSize,
			};

			// Images are added to the row's model before its view is created and initialized, so
			// Init can see the full list.
			foreach( File file in WeatherTypingConfig.Instance.BackgroundFiles ){
				background.AddBackgroundImage( file );
			}

			MenuItemBackgroundUI background_ui = new MenuItemBackgroundUI(){
				BindingContext = background,
				LayoutManager  = _layoutCondition,
			};
			
			_menus.Children.Add( background_ui );

			// Init runs after the view has been added to _menus.
			background_ui.Init();


			// サウンド
			_menus.Children.Add( new MenuGroupUI(){
				BindingContext = new MenuGroup(){
					GroupStyle      = (Style)header_style,
					Size            = Common.UI.FontSize.Instance.HeaderSize,
					Name            = ResourceManager.Instance.GetString( "PreferenceMenuSound" ),
				}
			} );

			// サウンドの有効/無効
			_menus.Children.Add( new MenuItemSwitchUI(){
				BindingContext = new MenuItemSwitch(){
					ID          = "EnableSound",
					Name        = ResourceManager.Instance.GetString( "PreferenceMenuEnableSound" ),
					Description = ResourceManager.Instance.GetString( "PreferenceMenuEnableSoundDescription" ),
					Checked     = WeatherTypingConfig.Instance.IsSound,
					Changed     = OnPreferenceSelected,
					HelpClicked = OnHelp,
					LabelGrid   = Common.UI.FontSize.Instance.LabelGrid,
					LabelSize   = Common.UI.FontSize.Instance.LabelSize,
					InputGrid   = Common.UI.FontSize.Instance.InputGrid,
					InputSize   = Common.UI.FontSize.Instance.InputSize,
				},
				LayoutManager = _layoutCondition,
			} );

			// Runs once all rows are registered with the shared layout manager, passing true here,
			// whereas the appearing and resize paths pass false.
			_layoutCondition.SizeChanged( Width, Height, true );
		}


		/// <summary>メニューを破棄する
		/// </summary>
		public void DestroyMenu()
		{
			// Removing the row views also drops their models, so GetMenu finds nothing until
			// InitMenu runs again.
			_menus.Children.Clear();
		}
		#endregion


		/*
		 ***************************************************
		 * イベントハンドラ
		 ****************************************************
		 */
		#region イベントハンドラ

		/// <summary>表示時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void OnAppearing( object sender, EventArgs e )
		{
			// An earlier appearance that was never matched by a disappearance is torn down first,
			// so a second InitMenu cannot add duplicate rows.
			LogWriter.Instance.Out( "Preference.OnAppearing", LogWriter.LogLevel.System );

			// 多重に処理されないようにする
			if( _initialized ){
				// 非表示状態にする
				OnDisappearing( null, null );
			}

			// キャンセルボタンの設定
			_cancel.InitLayout( _layoutCondition );
			// The cancel button is laid out on every appearance, including returns where the menu
			// is kept because _ref is set.
			_layoutCondition.SizeChanged( Width, Height, false );

			// メニューを作る
			if( _ref == false ){
				// When _ref is true, the rows from before the sub-screen still exist and keep the
				// user's unsaved edits.
				InitMenu();
			}

			// 表示前にいったん全体を非表示にする
			_root.IsVisible = false;

			// 非表示解除するため少し待つ
			await Task.Delay( 100 );

			// 全体を表示状態にする
			_root.IsVisible = true;

			// 初期化済み
			_initialized = true;
		}


		/// <summary>非表示時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDisappearing( object sender, EventArgs e )
		{
			LogWriter.Instance.Out( "Preference.OnDisappearing", LogWriter.LogLevel.System );

			// 初期化されていなかったら
			if( !_initialized ){
				// Guards against running twice, for example once from OnAppearing's reset and
				// again from the platform event.
				return;
			}

			// 非初期化状態にする
			_initialized = false;

			// メニューを削除する
			if( _ref == false ){
				// The layout manager is cleared below even when the rows are kept.
				DestroyMenu();
			}

			// 画面情報管理をクリアする
			_layoutCondition.Clear();
		}


		/// <summary>キーボードイベントハンドラ
		/// </summary>
		/// <param name="key">キー</param>
		/// <returns>常にtrue</returns>
		public bool OnKey( int key )
		{
			// Enter and Escape (the Android back key) both act like the OK button and save before
			// leaving.
			switch( key ){
			case Common.IO.KeyCode.Enter:
			case Common.IO.KeyCode.Escape:		// 戻るキー(Android)
				OnCommand( Command.Back );
				break;

			default:
				break;
			}

			// Every key, handled or not, reports true.
			return true;
		}


		/// <summary>キーボードイベントハンドラ
		/// </summary>
		/// <param name="text">対象文字列</param>
		/// <returns>常にfalse</returns>
		public bool OnComposing( string text )
		{
			// 処理不要
			return false;
		}


		/// <summary>キーボードイベントハンドラ
		/// </summary>
		/// <param name="text">対象文字列</param>
		/// <returns>常にfalse</returns>
		public bool OnCommit( string text )
		{
			// 処理不要
			return false;
		}


		/// <summary>OKボタン押下時の処理
		/// </summary>
		/// <param name="parameter">未使用</param>
		public void OnOk( object parameter )
		{
			// The parameter is ignored; OK behaves exactly like the Back command.
			OnCommand( Command.Back );
		}


		/// <summary>コマンド処理
		/// </summary>
		/// <param name="command">コマンド</param>
		public async void OnCommand( Command command )
		{
			// Back is the only command, so any other value does nothing.
			if( command == Command.Back ){
				// ヘルプＰｏｐｕｐが表示されている場合は閉じるのみ
				if( _helpPopup.IsOpen ){
					// While help is open, the first Back only closes it; nothing is saved and the
					// page stays.
					_helpPopup.IsOpen = false;
					return;
				}

				// 言語設定確認
				if( GetMenu( "Language" ) != null ){
					MenuItemPicker language = GetMenu( "Language" ) as MenuItemPicker;
					// Both configs are written only when the choice differs from the saved one.
					if( WeatherTypingConfig.Instance.Language != language.Selected.Name ){
						LobbyConfig.Instance.Language       = language.Selected.Name;
						WeatherTypingConfig.Instance.Language = language.Selected.Name;
					}

					// 自動的に戻らない対策
					await Task.Delay( 100 );
				}

				// 物理キーボード設定
				if( GetMenu( "PhysicalKeyboard" ) != null ){
					MenuItemSwitch physical_keyboard = GetMenu( "PhysicalKeyboard" ) as MenuItemSwitch;
					WeatherTypingConfig.Instance.IsEnabledPhysicalKeyboard = physical_keyboard.Checked;
				}

				// 最大プレイヤー数設定
				if( GetMenu( "MaxPlayers" ) != null ){
					MenuItemPicker max_players = GetMenu( "MaxPlayers" ) as MenuItemPicker;
					// Parse can't fail on names built by InitMenu, since they come from
					// int.ToString().
					WeatherTypingConfig.Instance.MaxPlayer = int.Parse( max_players.Selected.Name );
				}

				// サウンド設定
				if( GetMenu( "EnableSound" ) != null ){
					MenuItemSwitch enable_sound = GetMenu( "EnableSound" ) as MenuItemSwitch;
					WeatherTypingConfig.Instance.IsSound = enable_sound.Checked;
				}

				// 設定保存
				await WeatherTypingConfig.Instance.WriteConfig();
				await LobbyConfig.Instance.WriteConfig();

				// 自画面から戻る
				WeatherTypingApplication.Instance.NavigateBack( PageTitle.Instance() );
				WeatherTypingApplication.Instance.PlaySound( "click" );
			}
		}


		/// <summary>ヘルプ表示要求
		/// </summary>
		/// <param name="sender"></param>
		private void OnHelp( Object sender )
		{
			// The help text is refreshed from the tapped row before the popup is toggled, so a
			// second tap on any help button closes it.
			WeatherTypingApplication.Instance.PlaySound( "click" );
			// The row's model is taken from the sender element's BindingContext; anything that
			// isn't a MenuItemBase leaves the current help text unchanged.
			MenuItemBase menu = ( sender as Xamarin.Forms.Element )?.BindingContext as MenuItemBase;
			if( menu != null ){
				OnRuleSelected( menu );
			}

			_helpPopup.IsOpen = !_helpPopup.IsOpen;
		}


		/// <summary>設定画面中フラグ設定
		/// </summary>
		/// <param name="start">開始／終了</param>
		private void OnRef( bool start )
		{
			// 設定画面中フラグを設定
			_ref = start;
		}


		/// <summary>ルール選択時の処理
		/// </summary>
		/// <param name="parent">選択したメニュー</param>
		private void OnRuleSelected( MenuItemBase parent )
		{
			// A null row leaves Item and Description as they were.
			if( parent != null ){
				Item        = parent.Name;
				Description = parent.Description;

				// For a combo box or picker with a selection, the selected entry's description is
				// added after the row's own description, on a new line.
				if( parent is MenuItemComboBox && ( parent as MenuItemComboBox ).Selected != null ){
					Description = Description + Environment.NewLine + ( parent as MenuItemComboBox ).Selected.Description;
				}
				if( parent is MenuItemPicker && ( parent as MenuItemPicker ).Selected != null ){
					Description = Description + Environment.NewLine + ( parent as MenuItemPicker ).Selected.Description;
				}
			}
		}


		/// <summary>設定選択時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPreferenceSelected( Object sender, EventArgs e )
		{
			// A value change only refreshes the help text and does not open the popup; the new
			// value is read from the row later, on Back.
			MenuItemBase menu = ( sender as Xamarin.Forms.Element )?.BindingContext as MenuItemBase;
			if( menu != null ){
				OnRuleSelected( menu );
			}
		}


		/// <summary>メニュー取得
		/// </summary>
		/// <param name="ID">メニューID</param>
		/// <returns>指定したメニュー(見つからない場合はnull)</returns>
		private MenuItemBase GetMenu( string ID )
		{
			// Each child's BindingContext is expected to be a MenuItemBase.
			var menu = _menus.Children.Cast<ContentView>().Where( x => (x.BindingContext as MenuItemBase).ID == ID );
			// Only a unique ID match is returned; no match or duplicate IDs both give null, and
			// callers then skip that setting.
			if( menu.Count() ==  1 ){
				return menu.First().BindingContext as MenuItemBase;
			}

			return null;
		}


		/// <summary>サイズ変更時のイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSizeChanged( object sender, EventArgs e )
		{
			// Resizes are passed to the shared layout manager with false, the same argument
			// OnAppearing uses.
			_layoutCondition.SizeChanged( Width, Height, false );
		}
		#endregion
	}
}
