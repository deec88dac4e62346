/*
 * Drives a lobby connection page where the player picks hosting or joining, edits name, password,
 * colour and link, then starts a networked session. Init copies the player settings from
 * WeatherTypingConfig into the bindable properties; Save writes them back. Choosing the host entry
 * connects at once, while the client entry waits for Commit or OnJoin. OnConnect saves settings
 * and the EditRule page, builds the application's client through the virtual factory hooks, fills
 * in its fields and opens the "Chat" page. _noinit lets Init restore a live session's selection
 * without reconnecting.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;
using com.garvilin.Common.Log;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.resource;

namespace com.garvilin.WeatherTyping.view {
/// <summary>
/// Base page whose virtual hooks default to empty values, so a derived page must override them to
/// supply its root grid, selection, input check, port, names and lobby objects.
/// </summary>
public class PageRuleConnect : PageRuleDetail {
	/// <summary>
	/// One entry of the host/client choice; Host true means this player hosts the session.
	/// </summary>
	public class HostClient {
		public string	Label		{ get; set; }
		public bool		Host		{ get; set; }
	}

	protected Color		_playerColor;

	public string		_playerName		= "";
	public string		_playerLink		= "";
	public string		_hostName		= "";

	bool				_isCreateUser	= false;
	public string		_appName		= "";

	protected PageMode	_parent;

	/// <summary>
	/// Set by Init when a live session is reused; while true, the next OnHostClientChanged neither
	/// cancels nor connects, and that handler clears it again.
	/// </summary>
	protected bool		_noinit;

	public PageRuleConnect( PageMode parent ) {
		_parent = parent;
	}

	/// <summary>
	/// Compared with the configured connect method in Init, and with "Lan" and "Internet" in
	/// OnConnect.
	/// </summary>
	protected virtual string GetConnectMethod() {
		return "";
	}

	protected virtual HostClient GetSelected() {
		return null;
	}
	protected virtual Grid GetRoot() {
		return null;
	}

	protected virtual void SetSelected( HostClient item ) {}
	protected virtual string CreateAppName() {
		return "";
	}
	protected virtual string CreateHostName() {
		return "";
	}
	protected virtual LobbyClient CreateLobbyClient() {
		return null;
	}
	protected virtual LobbyServer CreateLobbyServer() {
		return null;
	}
	protected virtual UPnP CreateUPnP() {
		return null;
	}
	protected virtual int GetPort() {
		return 0;
	}

	public override event PropertyChangedEventHandler PropertyChanged;

	public string PlayerName {
		get {
			return _playerName;
		}
		set {
			_playerName = value;
			if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs("PlayerName") );
		}
	}
	public virtual string PlayerPassword {
		get;
		set;
	}
	public virtual string PlayerPasswordConfirm {
		get;
		set;
	}
	public virtual bool RequirePassword() {
		return false;
	}
	public Color PlayerColor {
		get {
			return _playerColor;
		}
		set {
			_playerColor = value;
			if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs("PlayerColor") );
		}
	}
	/// <summary>
	/// Turning create mode on clears name and both password fields for a new account; turning it
	/// off reloads them from config, dropping any edits.
	/// </summary>
	public virtual bool IsCreateUser {
		get {
			return _isCreateUser;
		}
		set {
			_isCreateUser = value;
			if( _isCreateUser ) {
				PlayerName				= "";
				PlayerPassword			= "";
				PlayerPasswordConfirm	= "";
			} else {
				PlayerName				= WeatherTypingConfig.Instance.PlayerName;
				PlayerPassword			= WeatherTypingConfig.Instance.PlayerPassword;
				PlayerPasswordConfirm	= WeatherTypingConfig.Instance.PlayerPasswordConfirm;
			}
			if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs("IsCreateUser") );

			// Join availability depends on these fields, so the bindings are refreshed.
			UpdateProperty();
		}
	}
	public virtual string PlayerLink {
		get;
		set;
	}
	public ObservableCollection<HostClient> HostClients {
		get;
		set;
	}
	public string AppName {
		get {
			return _appName;
		}
		set {
			_appName = value;
			if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs("AppName") );
		}
	}
	public string HostName {
		get {
			return _hostName;
		}
		set {
			_hostName = value;
			if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs("HostName") );
		}
	}
	protected virtual bool InputCheck() {
		return false;
	}
	/// <summary>
	/// False unless this page is the parent's current page and InputCheck passes; the base
	/// InputCheck always fails.
	/// </summary>
	public bool IsJoinEnabled {
		get {
			if( _parent.Current != this ) return false;
			if( !InputCheck() ) return false;
			return true;
		}
	}
	public override bool Check() {
		return false;
	}
	/// <summary>
	/// Shown only when the selected entry is the client one; collapsed when nothing or the host
	/// entry is selected.
	/// </summary>
	public Visibility IsClientVisible {
		get {
			if( GetSelected() == null ) return Visibility.Collapsed;
			if( !GetSelected().Host ) return Visibility.Visible;
			return Visibility.Collapsed;
		}
	}

	/// <summary>
	/// Must run before Init, which indexes HostClients[0] as the host entry and HostClients[1] as
	/// the client entry.
	/// </summary>
	public void Create() {
		HostClients = new ObservableCollection<HostClient>() {
			new HostClient() { Host = true,  Label = ResourceManager.Instance.GetString( CommonWT.ResourceModule, "ConnectServerClientNo") },
			new HostClient() { Host = false, Label = ResourceManager.Instance.GetString( CommonWT.ResourceModule, "ConnectServerClientYes") },
		};
	}

	public override void Init() {
		WeatherTypingConfig.Instance.SizeManager.SplitterInit(GetRoot());

		PlayerName				= WeatherTypingConfig.Instance.PlayerName;
		PlayerPassword			= WeatherTypingConfig.Instance.PlayerPassword;
		PlayerPasswordConfirm	= WeatherTypingConfig.Instance.PlayerPasswordConfirm;
		PlayerColor				= WeatherTypingConfig.Instance.PlayerColor;
		PlayerLink				= WeatherTypingConfig.Instance.PlayerLink;

		// An existing session is reused only if a client instance exists and it was made with this
		// page's connect method.
		if (	WeatherTypingApplication.Instance.WTClient			!= null				&&
				WeatherTypingApplication.Instance.WTClient.ClientInstance	!= null				&&
				WeatherTypingConfig.Instance.ConnectMethod			== GetConnectMethod()	) {
			_noinit = true;
			// Re-selects the entry matching the live connection and shows the chat instead of
			// starting a new connection.
			if( WeatherTypingApplication.Instance.WTClient.Connection == P2PClient.ConnectionType.HOST ) {
				SetSelected( HostClients[0] );
			} else {
				SetSelected( HostClients[1] );
			}
			AppName  = WeatherTypingApplication.Instance.WTClient.AppName;
			HostName = WeatherTypingApplication.Instance.WTClient.LobbyHost;
			_parent.NavigateTo("Chat", false);
		} else {
			// With no live session the selection is cleared and the handler, given a null
			// selection, only refreshes the bindings.
			SetSelected( null );
			OnHostClientChanged( null, null );
		}
	}

	public override void Save(bool commit) {
		// Cancelling while in create mode only leaves that mode, which reloads the stored values;
		// nothing is written to config.
		if( !commit && IsCreateUser ) {
			IsCreateUser = false;
			return;
		}

		WeatherTypingConfig.Instance.PlayerName				= PlayerName;
		WeatherTypingConfig.Instance.PlayerPassword			= PlayerPassword;
		WeatherTypingConfig.Instance.PlayerPasswordConfirm	= PlayerPasswordConfirm;
		WeatherTypingConfig.Instance.PlayerColor			= PlayerColor;
		WeatherTypingConfig.Instance.PlayerLink				= PlayerLink;
	}
	public override bool Commit() {
		// Joins as a client only when IsJoinEnabled holds; otherwise reports failure.
		if( IsJoinEnabled ) {
			OnJoin(null, null);

			return true;
		}
		return false;
	}
	public override bool IsEdit() {
		return false;
	}
	public override bool Cancel() {
		return true;
	}

	protected void OnTextChanged( object sender, TextChangedEventArgs e ) {
		UpdateProperty();
	}

	protected void OnEditRule(object sender, RoutedEventArgs e) {
		_parent.NavigateTo("EditRule", false);
	}

	protected virtual void OnConnect( P2PClient.ConnectionType connection ) {
		try {
			// Settings and the rule page are saved and committed first, so config holds current
			// values; PlayerColor below is read back from config.
			Save(true);
			_parent.GetPage("EditRule").Save(true);
			_parent.GetPage("EditRule").Commit();
			Cancel();

			// A lobby server is created only when hosting; the lobby client and UPnP objects are
			// always requested.
			WeatherTypingApplication.Instance.InitClient(
				connection == P2PClient.ConnectionType.HOST	? CreateLobbyServer() : null,
				CreateLobbyClient(),
				CreateUPnP()
			);
			WeatherTypingApplication.Instance.WTClient.Connection		= connection;
			WeatherTypingApplication.Instance.WTClient.IsLan			= GetConnectMethod() == "Lan";

			WeatherTypingApplication.Instance.WTClient.AppName			= AppName;
			WeatherTypingApplication.Instance.WTClient.AppVersion		= WeatherTypingApplication.Instance.GetVersion().GetVersion();
			WeatherTypingApplication.Instance.WTClient.RoomName			= "Weather Typing";

			WeatherTypingApplication.Instance.WTClient.HttpAccessor		= WeatherTypingApplication.Instance.Http;
			WeatherTypingApplication.Instance.WTClient.LobbyHost		= HostName;
			WeatherTypingApplication.Instance.WTClient.LobbyPort		= GetPort();

			WeatherTypingApplication.Instance.WTClient.PlayerName		= PlayerName;
			// The password is sent only when RequirePassword is true, otherwise an empty string.
			WeatherTypingApplication.Instance.WTClient.PlayerPassword	= RequirePassword() ? PlayerPassword : "";
			WeatherTypingApplication.Instance.WTClient.PlayerColor		= WeatherTypingConfig.Instance.PlayerColor;

			WeatherTypingApplication.Instance.WTClient.PlayerStatus		= "";
			WeatherTypingApplication.Instance.WTClient.PlayerLink		= PlayerLink;
			WeatherTypingApplication.Instance.WTClient.PlayerInfo		= WeatherTypingConfig.Instance.PlayerInfo;

			WeatherTypingApplication.Instance.WTClient.HostName			= CreateHostName();

			// An app is created only when hosting over "Internet"; LAN hosting and joining never
			// create one.
			WeatherTypingApplication.Instance.WTClient.CreateApp		= connection == P2PClient.ConnectionType.HOST && GetConnectMethod() == "Internet";
			WeatherTypingApplication.Instance.WTClient.CreateUser		= IsCreateUser;
			WeatherTypingApplication.Instance.WTClient.OpenPort			= WeatherTypingConfig.Instance.OpenPort;

			// When a member whose name matches PlayerName ignoring case joins, the link it carries
			// is stored in config; the callback always returns true.
			WeatherTypingApplication.Instance.WTClient.ClientInstance.AddCallback("join",delegate(LobbyCommand command) {
				LobbyCommandJoin e = command as LobbyCommandJoin;
				if( e.MemberName.Equals(PlayerName,StringComparison.OrdinalIgnoreCase) ) {
					WeatherTypingConfig.Instance.PlayerLink = e.Link;
				}
				return true;
			});

			_parent.NavigateTo("Chat", false);
		} catch( Exception exc ) {
			LogWriter.Instance.Out("PageRuleConnect: OnConnect error[" + exc.Message + "]",LogWriter.LogLevel.ERROR);
			WeatherTypingApplication.Instance.OnError(exc.Message);
		}
	}

	protected virtual void OnJoin( object sender, RoutedEventArgs e ) {
		OnConnect(P2PClient.ConnectionType.CLIENT);
	}

	/// <summary>
	/// Selection handler, also called directly by Init with null arguments.
	/// </summary>
	protected void OnHostClientChanged( object sender, SelectionChangedEventArgs e ) {
		if( GetSelected() == null ) {
			UpdateProperty();
			return;
		}
		if( GetSelected().Host ) {
			// Picking host regenerates app and host names and connects straight away, unless the
			// selection came from Init reusing a session.
			if( !_noinit ) {
				Cancel();
				AppName  = CreateAppName();
				HostName = CreateHostName();
				OnConnect( P2PClient.ConnectionType.HOST );
			}
		} else {
			if( !_noinit ) Cancel();
		}
		_noinit = false;
		UpdateProperty();
	}

	/// <summary>
	/// The colour changes only if the picker dialog is confirmed.
	/// </summary>
	protected void OnPlayerColor(object sender, MouseButtonEventArgs e) {
		using( ColorPicker dialog = new ColorPicker() ) {
			dialog.Selected = PlayerColor;
			if (dialog.Show(Application.Current.MainWindow)) {
				PlayerColor = dialog.Selected;
			}
		}
	}

	/// <summary>
	/// Raises change notices for the two derived properties on the UI thread, since they are read
	/// by bindings.
	/// </summary>
	protected void UpdateProperty() {
		UIDispatcher.UIDispatch(new System.Action( delegate() {
			if( PropertyChanged != null) {
				PropertyChanged( this, new PropertyChangedEventArgs("IsJoinEnabled") );
				PropertyChanged( this, new PropertyChangedEventArgs("IsClientVisible") );
			}
		}));
	}

	/// <summary>
	/// Stores the root grid's splitter layout whenever its size changes.
	/// </summary>
	public void OnSplitterUpdate(object sender, SizeChangedEventArgs e) {
		WeatherTypingConfig.Instance.SizeManager.SplitterUpdate(GetRoot());
	}
}
}
