/*
 * LAN variant of the connect page. Hosting starts a LobbyServer on LobbyServer.LobbyPort with one
 * app for the global room, named after the local machine through Dns. Clients must enter the host
 * name of the machine to reach. AppName always comes from GameInfo, and validation and the
 * focus-based Cancel rule match the other connect pages.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
    /// <summary>
    /// PageLan.xaml の相互作用ロジック
    /// </summary>
    public partial class PageLan : PageConnect
    {
        public String Description {
            get {
                return ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectMethodLanDetail");
            }

            set {
            }
        }
        protected override string GetConnectMethod()
        {
            return "Lan";
        }

        public PageLan(PageMain parent) : base(parent)
        {
            InitializeComponent();
            DataContext = this;
            // Set before Create, so the page shows the game's app name from the start.
            AppName = game.GameInfo.Instance.AppName;
            Create();
        }
        protected override Grid GetRoot()
        {
            return Mode;
        }
        protected override PageConnect.HostClient GetSelected()
        {
            if (_hostclient.SelectedItem == null)
            {
                return null;
            }
            return _hostclient.SelectedItem as PageConnect.HostClient;
        }
        protected override void SetSelected(HostClient item)
        {
            _hostclient.SelectedItem = item;
        }
        protected override string CreateAppName()
        {
            return game.GameInfo.Instance.AppName;
        }
        /// <summary>
        /// The local machine's DNS host name, which clients on the LAN type in to reach this host.
        /// </summary>
        protected override string CreateHostName()
        {
            return Dns.GetHostName();
        }
        protected override com.garvilin.Common.Net.LobbyClient CreateLobbyClient()
        {
            return new LobbyClientProxy();
        }
        /// <summary>
        /// The server carries one LobbyApp for the game's global room, with an empty settings
        /// dictionary.
        /// </summary>
        protected override LobbyServer CreateLobbyServer()
        {
            return new LobbyServer(
                new List<LobbyApp>(){ new LobbyApp(game.GameInfo.Instance.AppName, false, game.GameInfo.Instance.GlobalRoom, new Dictionary<string, string>() { }) });
        }
        protected override int GetPort()
        {
            return LobbyServer.LobbyPort;
        }
        /// <summary>
        /// Same order as the Internet page, except that a client must supply HostName instead of a
        /// game key; failures set the parent's error text and success clears it.
        /// </summary>
        protected override bool InputCheck()
        {
            if (PlayerName == string.Empty)
            {
                _parent.Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorPlayerName");
                return false;
            }
            if (GetSelected() == null)
            {
                _parent.Error = null;
                return false;
            }
            if (GetSelected().Host == true)
            {
            }
            else
            {
                if ((HostName == null) || (HostName.Equals(string.Empty)))
                {
                    _parent.Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorHostName");
                    return false;
                }
            }
            _parent.Error = null;
            return true;
        }
        public override bool IsEdit()
        {
            if (_nameEdit.IsFocused == true)
            {
                return true;
            }
            if (_gameEdit.IsFocused == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refuses to cancel while the name or game box has focus.
        /// </summary>
        public override bool Cancel()
        {
            if (IsEdit() == true)
            {
                return false;
            }
            return true;
        }
    }
}
