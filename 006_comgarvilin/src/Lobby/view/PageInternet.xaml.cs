/*
 * Internet variant of the connect page. Hosting creates a random numeric game key that is reused,
 * and clients must type that key into AppName to join. It supplies the list selection from the
 * _hostclient control, a LobbyClientProxy client, and validation that writes errors into the
 * parent page. While the name or game-key box has focus, the page counts as editing, so Cancel
 * refuses.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby.view
{
    /// <summary>
    /// PageInternet.xaml の相互作用ロジック
    /// </summary>
    public partial class PageInternet : PageConnect
    {
        /// <summary>
        /// Digit alphabet used by CreateAppName, so game keys are purely numeric.
        /// </summary>
        private static char[] chars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
        /// <summary>
        /// Static, so every instance in the process shares one generated key.
        /// </summary>
        private static string _appNameStatic = null;

        public String Description {
            get {
                return ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ConnectMethodInternetDetail");
            }

            set {
            }
        }
        protected override string GetConnectMethod()
        {
            return "Internet";
        }

        private Random random = new Random();

        public PageInternet(PageMain parent) : base(parent)
        {
            InitializeComponent();
            DataContext = this;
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
        /// <summary>
        /// Generated once and then reused: with GameKeyMax of 6 the first call builds six random
        /// digits, and every later call returns those same six digits.
        /// </summary>
        protected override string CreateAppName()
        {
            if (_appNameStatic == null)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < game.LobbyConfig.Instance.GameKeyMax; i++)
                {
                    builder.Append(chars[random.Next(chars.Count())]);
                }
                _appNameStatic = builder.ToString();
            }
            return _appNameStatic;
        }
        /// <summary>
        /// An empty host name is passed on to LobbyCS.HostName for Internet connections.
        /// </summary>
        protected override string CreateHostName()
        {
            return "";
        }
        protected override com.garvilin.Common.Net.LobbyClient CreateLobbyClient()
        {
            return new LobbyClientProxy();
        }
        protected override UPnP CreateUPnP()
        {
            return new UPnP();
        }
        protected override int GetPort()
        {
            return 0;
        }
        /// <summary>
        /// Checks run in order: name present, then a selection, then (for clients only) a non-empty
        /// game key. Each failure sets or clears the parent's error text, and success clears it.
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
                if ((AppName == null) || (AppName.Equals(string.Empty)))
                {
                    _parent.Error = ResourceManager.Instance.GetString(CommonLobby.ResourceModule, "ErrorGameKey");
                    return false;
                }
            }
            _parent.Error = null;
            return true;
        }
        /// <summary>
        /// True while the name or game-key text box has keyboard focus.
        /// </summary>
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
        /// Refuses to cancel while a text box is being edited.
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
