/*
 * Supplies the Internet-specific pieces of a connection rule page by overriding its base class's
 * hooks: the root grid, the host/client selection, a random numeric game key, a lobby client
 * proxy, a UPnP wrapper and a zero port. InputCheck sets or clears the parent's error text as it
 * validates, and Cancel refuses to move on while either text box has focus.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using com.garvilin.Common;
using com.garvilin.Common.Net;
using com.garvilin.WeatherTyping.game;


namespace com.garvilin.WeatherTyping.view
{
	/// <summary>
	/// PageRuleInternet.xaml の相互作用ロジック
	/// </summary>
	public partial class PageRuleInternet : PageRuleConnect
	{
		/// <summary>
		/// Digit pool for the generated game key, so the key is purely numeric.
		/// </summary>
		private static char[] chars =
			new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

		/// <summary>
		/// Static cache, so every instance in the process reuses the first key it generates.
		/// </summary>
		private static string _appNameStatic = null;

		/*----------------------------------
		 * インスタンス フィールド
		 -----------------------------------*/
		private Random random = new Random();

		
		/*----------------------------------
		 * 公開 インスタンス プロパティ
		 -----------------------------------*/
		public string Description
		{
			get
			{
				return
					Resource.ResourceManager.Instance.GetString(
						CommonWT.ResourceModule, "ConnectMethodInternetDetail");
			}
			// Assignments are ignored; the value always comes from the resources.
			set { }
		}


		/*----------------------------------
		 * 継承 インスタンス メソッド
		 -----------------------------------*/
		/* 接続方法名の取得 */
		protected override string GetConnectMethod()
		{
			return "Internet";
		}


		/*----------------------------------
		 * 公開 インスタンス メソッド
		 -----------------------------------*/
		/* コンストラクタ */
		public PageRuleInternet(PageMode parent)
			: base(parent)
		{
			this.InitializeComponent();

			// Binding to itself lets XAML bindings reach properties such as Description.
			this.DataContext = this;

			Create();
		}


		/*----------------------------------
		 * 保護 インスタンス メソッド
		 -----------------------------------*/
		/* Rootの取得 */
		protected override Grid GetRoot()
		{
			return Mode;
		}

		/* ホスト/クライアントコントロールよりアイテムの取得 */
		protected override HostClient GetSelected()
		{
			if ( _hostclient.SelectedItem == null )
			{
				return null;
			}

			return _hostclient.SelectedItem as HostClient;
		}

		/* ホスト/クライアントコントロールにアイテムの設定 */
		protected override void SetSelected(HostClient item)
		{
			_hostclient.SelectedItem = item;
		}

		/* ゲームキー名の作成 */
		protected override string CreateAppName()
		{
			// Generated only once. With GameKeyMax 4, the loop appends four random digits, giving
			// a key such as "0837".
			if( _appNameStatic == null )
			{
				StringBuilder builder = new StringBuilder();
				for( int cnt = 0;
					cnt < WeatherTypingConfig.Instance.GameKeyMax;
					cnt ++ )
				{
					// random.Next(10) returns an index from 0 to 9, so every digit can be picked.
					builder.Append( chars[ random.Next( chars.Count() ) ] );
				}

				_appNameStatic = builder.ToString();
			}

			return _appNameStatic;
		}

		/* ホスト名の作成 */
		protected override string CreateHostName()
		{
			return "";
		}

		/* ロビークライアントの作成 */
		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}

		/* UPnP ラッパークラスの作成 */
		protected override UPnP CreateUPnP()
		{
			return new UPnP();
		}

		/* ゲームのポート番号を取得	*
		 * インターネットの場合は	*
		 * LobbyServerから貰うので	*
		 * 0でよい					*/
		protected override int GetPort()
		{
			return 0;
		}

		/* 入力のチュック */
		protected override bool InputCheck()
		{
			if (PlayerName == string.Empty)
			{
				_parent.Error = Resource.ResourceManager.Instance.GetString(
							CommonWT.ResourceModule, "ErrorPlayerName");
				return false;
			}

			if (GetSelected() == null)
			{
				// With nothing selected, validation fails but no error text is shown.
				_parent.Error = null;
				return false;
			}

			// Only a client must enter a game key; a host skips this check.
			if (GetSelected().Host == false)
			{
				if (AppName == null || AppName.Equals(string.Empty))
				{
					_parent.Error = Resource.ResourceManager.Instance.GetString(
								CommonWT.ResourceModule, "ErrorGameKey");
					return false;
				}
			}

			_parent.Error = null;
			return true;
		}

		/* 編集中かどうか */
		public override bool IsEdit()
		{
			if (_nameEdit.IsFocused)
			{
				return true;
			}

			if (_gameEdit.IsFocused)
			{
				return true;
			}

			return false;
		}

		/* 次のページに進んでいいか */
		public override bool Cancel()
		{
			// 文字編集中はだめ
			if (IsEdit())
			{
				// Returning false keeps the page open while a text box is still focused.
				return false;
			}

			return true;
		}
	}
}
