/*
 * Sets up the shared connection page for LAN play. It supplies the method name "Lan", the host
 * name from DNS, a lobby client proxy, a lobby server that lists one WeatherTyping app, and the
 * standard lobby port. The entry selected in _hostclient decides whether InputCheck demands a host
 * name. Validation messages go to the parent page's Error, which is cleared on success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Windows.Controls;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;

namespace com.garvilin.WeatherTyping.view
{
	/// <summary>
	/// PageRuleLanに対するインタラクション ロジック
	/// </summary>
	public partial class PageRuleLan : PageRuleConnect
	{
		public string Description
		{
			get
			{
				return ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ConnectMethodLanDetail");
			}
			set
			{
			}
		}

		protected override string GetConnectMethod()
		{
			return "Lan";
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PageRuleLan(PageMode parent)
			: base(parent)
		{
			this.InitializeComponent();
			DataContext = this;
			// AppName is assigned before Create runs, with the same value that CreateAppName
			// returns.
			AppName = "WeatherTyping";
			Create();
		}

		protected override Grid GetRoot()
		{
			return Mode;
		}

		protected override HostClient GetSelected()
		{
			// The `as` cast also yields null when the selected item is not a HostClient.
			if (_hostclient.SelectedItem == null) return null;
			return _hostclient.SelectedItem as HostClient;
		}

		protected override void SetSelected(HostClient item)
		{
			_hostclient.SelectedItem = item;
		}

		protected override string CreateAppName()
		{
			return "WeatherTyping";
		}

		protected override string CreateHostName()
		{
			// ホスト名
			return Dns.GetHostName();
		}

		protected override LobbyClient CreateLobbyClient()
		{
			return new LobbyClientProxy();
		}

		protected override LobbyServer CreateLobbyServer()
		{
			var client = new List<LobbyApp>();
			// This is the only app entry the server offers, and its extra property dictionary is
			// empty.
			client.Add(new LobbyApp("WeatherTyping", false, "Weather Typing", new Dictionary<string, string>()));
			return new LobbyServer(client);
		}

		protected override int GetPort()
		{
			return LobbyServer.LobbyPort;
		}

		protected override bool InputCheck()
		{
			if (PlayerName == String.Empty)
			{
				_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorPlayerName");
				return false;
			}
			// With nothing selected, the check fails but clears Error, so no message is shown.
			if (GetSelected() == null)
			{
				_parent.Error = null;
				return false;
			}
			// A host name is required only when the selected entry's Host flag is false.
			if (!GetSelected().Host)
			{
				if (HostName == null || HostName.Equals(String.Empty))
				{
					_parent.Error = ResourceManager.Instance.GetString(CommonWT.ResourceModule, "ErrorHostName");
					return false;
				}
			}
			_parent.Error = null;
			return true;
		}

		public override bool IsEdit()
		{
			// Cancel uses this check, so it refuses while the name or game field has focus.
			if (_nameEdit.IsFocused) return true;
			if (_gameEdit.IsFocused) return true;
			return false;
		}

		public override bool Cancel()
		{
			if (IsEdit()) return false;
			return true;
		}
	}
}
