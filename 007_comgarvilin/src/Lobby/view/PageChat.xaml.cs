using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.UI;
using com.garvilin.Common.DI;
using com.garvilin.Common.IO;
using com.garvilin.Lobby.game;
using com.garvilin.WeatherTyping.game;
using CustomListViewRenderer = com.garvilin.WeatherTyping.view.CustomListViewRenderer;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using System;
using com.garvilin.WeatherTyping;
using System.Threading.Tasks;
using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby.view
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PageChat : ContentPage
		, System.ComponentModel.INotifyPropertyChanged, IKeyboardListener, IAuth
	{
		protected string _comment;
		public string Comment {
			set {
				_comment = value;
				OnPropertyChanged ( "Comment" );
			}
			get {
				return _comment;
			}
		}
		protected Color _playerColor;
		public Color PlayerColor {
			set {
				_playerColor = value;
				OnPropertyChanged ( "PlayerColor" );
			}
			get {
				return _playerColor;
			}
		}
		public ObservableCollection<LobbyMember> Members {
			get {
				if ( LobbyCS.Instance == null ) { return null; }
				if ( LobbyCS.Instance.ClientInstance == null ) { return null; }
				if ( LobbyCS.Instance.ClientInstance.LocalMember == null ) { return null; }
				if ( LobbyCS.Instance.ClientInstance.LocalMember.Room == null ) { return null; }
				var room = LobbyCS.Instance.ClientInstance.GetRoom ( LobbyCS.Instance.ClientInstance.LocalMember.Room );
				if ( room == null ) { return null; }
				return room.MembersUI;
			}
		}
		public ObservableCollection<LobbyRoom> Rooms {
			get {
				return LobbyCS.Instance?.ClientInstance?.RoomsUI;
			}
 		}
		private LobbyRoom _currentRoom;
		public LobbyRoom CurrentRoom {
			set {
				_currentRoom = value;
				OnPropertyChanged ( "CurrentRoom" );
			}
			get {
				return _currentRoom;
			}
		}
		public bool IsLobby {
			get {
				if ( LobbyCS.Instance == null ) { return false; }
				return ( LobbyCS.Instance.Connection == LobbyCS.ConnectionType.NoConnect );
			}
		}
		public ProxyAuth GetProxyAuth () {
			return _proxyAuth;
		}
		private bool _inStart;
		private DelegateCommand _singleCommand = null;
		private DelegateCommand _cancelCommand = null;

		public const int ShortLogCount = 20;
		public System.Collections.Generic.List<LogViewItem> ChatLogs { get; set; } = new System.Collections.Generic.List<LogViewItem>();
		public ObservableCollection<LogViewItem> ChatLogsShorter { get; set; } = new ObservableCollection<LogViewItem>();

		public DelegateCommand SingleCommand
		{
			get
			{
				if ( this._singleCommand == null )
				{
					this._singleCommand = new DelegateCommand ( OnSingle , CanSingle );
				}
				return this._singleCommand;
			}
		}
		public DelegateCommand CancelCommand
		{
			get
			{
				if ( this._cancelCommand == null )
				{
					this._cancelCommand = new DelegateCommand ( OnCancel , CanCancel );
				}
				return this._cancelCommand;
			}
		}
		private static PageChat _instance;
		public static void Reconstruct () {
			_instance = null;
		}
		public static PageChat Instance () {
			if ( _instance == null )
			{
				_instance = new PageChat ();
			}
			return _instance;
		}
		Common.UI.LayoutConditionManager _layoutCondition = new LayoutConditionManager ();
		private bool _initialized;
		public PageChat()
		{
			InitializeComponent ();
			this.BindingContext = this;
		}
		private async void OnAppearing ( object sender , EventArgs e )
		{
			if ( _initialized )
            {
				OnDisappearing ( null , null );
			}

			_layoutCondition.AddElement ( _say );
			_layoutCondition.AddElement ( _room );
			_layoutCondition.AddElement ( _user );

			_single.InitLayout ( _layoutCondition );
			_cancel.InitLayout ( _layoutCondition );

			_layoutCondition.SizeChanged ( Width , Height , false );

			await Init ();
			if ( LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null )
            {
				LobbyCS.Instance.ClientInstance.ChangeList += OnChangeList;
			}
			IsVisible = false;
			await Task.Delay ( 100 );
			IsVisible = true;

			_chat.ZoomRate = FontSize.Instance.FontRate;
			_initialized = true;
		}
		private async void OnDisappearing ( object sender , EventArgs e )
		{
			if ( !_initialized )
			{
				return;
			}
			CustomListViewRenderer.UnSelect ( _members );

			if ( LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null )
			{
				LobbyCS.Instance.ClientInstance.ChangeList -= OnChangeList;
			}

			FontSize.Instance.FontRate = _chat.ZoomRate;
			await LobbyConfig.Instance.WriteConfig ();
			_initialized = false;

			Destroy ();
		}
		private void OnChangeList ()
		{
			CustomListViewRenderer.UnSelect ( _members );
		}
		public async Task Init ()
		{
			if ( LobbyCS.Instance == null ) { return; }

			foreach ( var viewItem in ChatLogs )
			{
				viewItem.Opacity = 0.8d;
			}

			_chat.AddLog ( ChatLogs );

			PlayerColor = new Color (
				( LobbyConfig.Instance.PlayerColor.R / 255d ) ,
				( LobbyConfig.Instance.PlayerColor.G / 255d ) ,
				( LobbyConfig.Instance.PlayerColor.B / 255d ) );

			if ( LobbyCS.Instance.IsConnectLobby )
			{
				LobbyCS.Instance.ClientInstance.Change (
					410.ToString (CultureInfo.InvariantCulture),
					LobbyConfig.Instance.PlayerName ,
					LobbyConfig.Instance.PlayerName ,
					LobbyConfig.Instance.PlayerPassword ,
					LobbyConfig.Instance.PlayerColor ,
				"" ,
					LobbyCS.Instance.PlayerInfo ,
					LobbyConfig.Instance.PlayerLink );
			}
			else
            {
				if ( LobbyCS.Instance.ClientInstance == null ) { return; }
				foreach ( var viewItem in ChatLogsShorter )
				{
					viewItem.Opacity = 0.4d;
				}
				LobbyCS.Instance.ClientInstance.AddCallback ( "send" , ( LobbyCommand command ) =>
				{
					AddComment ( command );
				} );
				LobbyCS.Instance.ClientInstance.AddCallback ( "system" , ( LobbyCommand command ) =>
				{
					AddSystem ( command );
				} );
				await ConnectToLobby ();
			}
		}
		public void Destroy () {
		}
		private void OnSizeChanged ( object sender , EventArgs e )
		{
			_layoutCondition.SizeChanged ( Width , Height , false );
		}
		public bool CanCancel ( object parameter )
		{
			return !IsInGame ();
		}
		public async void OnCancel ( object parameter )
		{
			if ( _inStart )
			{
				return;
			}

			var tcs = new TaskCompletionSource<bool> ();
			UIDispatcher.UIDispatch ( () =>
			{
				bool completed = false;
				if ( ClosePopups () )
				{
					completed = true;
				}
				tcs.SetResult ( completed );
			} );
			if ( await tcs.Task )
			{
				return;
			}
			if ( LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null ) { return; }

			var member = LobbyCS.Instance.ClientInstance.GetMember ( LobbyCS.Instance.PlayerName );
			if ( member != null )
            {
				if ( member.Host || member.Connect )
				{
					LobbyCS.Instance.Cancel ();
					if ( LobbyCS.Instance.Connection == LobbyCS.ConnectionType.NoConnect ) { return; }
				}
			}

			Utility.Instance.DisableError ();
			if ( LobbyCS.Instance.ClientInstance != null && LobbyCS.Instance.ClientInstance.LocalMember != null )
            {
				LobbyCS.Instance.ClientInstance.LocalMember.Room = null;
			}
			OnPropertyChanged ( "Members" );
			LobbyCS.Instance.EndLobby ();
		}
		#region Commands
		public bool Commit()
		{
			OnSay ( null , null );
			return false;
		}
		public async void OnCommentAdded ( object sender , EventArgs e )
		{
			await Task.Delay ( 100 );
			if ( ChatLogs.Count () > 1 )
			{
				await _chatScroll.ScrollToAsync ( _chatLegacy.Children.Last () , ScrollToPosition.End , false );
			}
			_chatLegacy.ChildAdded -= OnCommentAdded;
			if ( !WeatherTypingApplication.Instance.Synched && DependencyService.Get<IWindowOperation> ( DependencyFetchTarget.GlobalInstance ) != null )
			{
				DependencyService.Get<IWindowOperation> ( DependencyFetchTarget.GlobalInstance ).Flash ();
			}
		}

		#endregion

		private async Task ConnectToLobby()
        {
			LobbyCS.Instance.OnDisconnectLobby += DisconnectLobbyCallback;

			LobbyCS.Instance.ClientInstance.AddCallback ( "join" , ( LobbyCommand command ) =>
			{
				if ( ( command as LobbyCommandJoin ).MemberName.Equals(LobbyCS.Instance.PlayerName, System.StringComparison.OrdinalIgnoreCase))
				{
					if ( LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Host )
					{
						AddSystem ( new LobbyCommandSystem {
							Message = ( LobbyCS.Instance.IsLan
										? string.Format ( ResourceManager.Instance.GetString ( "ConnectServerLan" ) , LobbyCS.Instance.LobbyHost )
										: string.Format ( ResourceManager.Instance.GetString ( "ConnectServerInternet" ) , LobbyCS.Instance.AppName ) )
						} );
                    }
					else if ( LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Guest )
					{
						AddSystem ( new LobbyCommandSystem {
							Message = string.Format( ResourceManager.Instance.GetString ( "ConnectClientStart" ) )
						} );
					}
					if ( LobbyConfig.Instance.IdleTime != 0)
					{
						UIDispatcher.UIDispatch ( () =>
						{
							Utility.Instance.InitIdle ();
						} );
					}
				}
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "joinroom" , ( LobbyCommand command ) =>
			{
				var cmd = ( command as LobbyCommandJoinRoom );
				if ( LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null )
                {
					LobbyCS.Instance = null;
				}
				if ( cmd.MemberName.Equals(LobbyCS.Instance.PlayerName ))
				{
					var room = Rooms.Where ( x => x.IsCurrent );
					if ( room.Count () == 1 )
					{
						if (CurrentRoom == null)
                        {
							OnPropertyChanged ("Rooms");
						}
						CurrentRoom = room.First();
					}
				}
				OnPropertyChanged ( "Members" );
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "quitroom" , ( LobbyCommand command ) =>
			{
				var cmd = ( command as LobbyCommandQuitRoom );
				if ( LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null )
				{
					LobbyCS.Instance = null;
				}
				if ( cmd.MemberName.Equals(LobbyCS.Instance.PlayerName ))
				{
					CurrentRoom = null;
				}
				OnPropertyChanged ( "Members" );
			} );

			LobbyCS.Instance.ClientInstance.AddCallback ( "host" , ( LobbyCommand command ) =>
			{
				var cmd = ( command as LobbyCommandHost );
				OnPropertyChanged ( "IsHostEnabled" );
				OnPropertyChanged ( "IsConnectEnabled" );
				OnPropertyChanged ( "Members" );
				if ( cmd.MemberName.Equals(LobbyCS.Instance.PlayerName, System.StringComparison.OrdinalIgnoreCase))
				{
					AddSystem ( new LobbyCommandSystem
					{
						Message = ResourceManager.Instance.GetString ( "ConnectServerStart" )
					});
				}
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "connect" , ( LobbyCommand command ) =>
			{
				OnPropertyChanged ( "IsHostEnabled" );
				OnPropertyChanged ( "IsConnectEnabled" );
				OnPropertyChanged ( "Members" );
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "change" , ( LobbyCommand command ) =>
			{
				UIDispatcher.UIDispatch ( () =>
				{
					PlayerColor = new Color (
					( LobbyConfig.Instance.PlayerColor.R / 255d ) ,
					( LobbyConfig.Instance.PlayerColor.G / 255d ) ,
					( LobbyConfig.Instance.PlayerColor.B / 255d ) );
				} );
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "cancel" , ( LobbyCommand command ) =>
			{
				OnPropertyChanged ( "IsHostEnabled" );
				OnPropertyChanged ( "IsConnectEnabled" );
				if ( ( command as LobbyCommandCancel ).MemberName.Equals ( LobbyCS.Instance.PlayerName , System.StringComparison.OrdinalIgnoreCase ) )
				{
					if ( LobbyCS.Instance.Connection != LobbyCS.ConnectionType.NoConnect )
					{
						OnCancel ( null );
					}
					else
					{
						GameInfo.Instance.Update ( LobbyConfig.Instance ).ContinueWith ( ( t ) =>
						  {
							  var playerinfo = LobbyCS.Instance.PlayerInfo;
							  var info = GameInfo.Instance.PlayerInfo;
							  if ( playerinfo != info )
							  {
								  LobbyCS.Instance.PlayerInfo = GameInfo.Instance.PlayerInfo;

								  LobbyCS.Instance.ClientInstance.Change ( 410.ToString () , LobbyConfig.Instance.PlayerName , LobbyConfig.Instance.PlayerName , LobbyConfig.Instance.PlayerPassword , LobbyConfig.Instance.PlayerColor , LobbyCS.Instance.ClientInstance.LocalMember.Status , LobbyCS.Instance.PlayerInfo , LobbyConfig.Instance.PlayerLink );
							  }
						  } , TaskScheduler.FromCurrentSynchronizationContext () );
					}
				}
			} );
			LobbyCS.Instance.ClientInstance.AddCallback ( "bye" , ( LobbyCommand command ) =>
			{
				if ( ( command as LobbyCommandBye ).MemberName.Equals ( LobbyCS.Instance.PlayerName , System.StringComparison.OrdinalIgnoreCase ) )
				{
					if ( LobbyConfig.Instance.IdleTime != 0 )
					{
						UIDispatcher.UIDispatch ( () =>
						{
							Utility.Instance.EndIdle ();
						} );
					}
				}
			} );

			OnPropertyChanged ( "IsLobby" );

			try
            {
				_inStart = true;
				await LobbyCS.Instance.StartLobby ();
			}
			catch ( System.Exception e )
            {
				Utility.Instance.ShowError ( e.Message );
				DisconnectLobbyCallback ();
			}
			finally
            {
				_inStart = false;
			}
		}
		private void DisconnectLobbyCallback ()
		{
			LobbyCS lobby = null;
			lock ( this )
			{
				if ( LobbyCS.Instance != null )
				{
					lobby = LobbyCS.Instance;
				}
			}
			if ( lobby != null )
			{
				lobby.OnDisconnectLobby -= DisconnectLobbyCallback;
            }
			LobbyCS.Instance = null;

			( Application.Current.MainPage as MainPage ).NavigateBack ( PageMain.Instance () );
		}
		private void OnSay ( object sender , EventArgs e )
		{
			if ( this.Comment == null || this.Comment == string.Empty ) { return; }

			if ( LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null )
			{
				LobbyCS.Instance.ClientInstance.SendMessage ( this.Comment );
				_commentBox.Focus ();
				this.Comment = "";
			}
		}
		protected bool AddComment ( LobbyCommand command )
		{
			var cmd = ( command as LobbyCommandSend );
			foreach ( var keyword in LobbyConfig.Instance.Keywords )
			{
				if ( cmd.Message.Contains ( keyword ) )
				{
					UIDispatcher.UIDispatch ( () =>
					{
						Utility.Instance.PlaySound ( "keyword" );
					} );
					break;
				}
			}
			foreach ( var ignore in LobbyConfig.Instance.Ignores )
			{
				if ( cmd.MemberName.Contains ( ignore ) )
				{
					return true;
				}
				if ( cmd.Message.Contains ( ignore ) )
				{
					return true;
				}
			}

			Color color = new Xamarin.Forms.Color ( 0 , 0 , 0 );
			if ( LobbyCS.Instance.ClientInstance.GetMember ( cmd.MemberName ) != null )
			{
				var c = LobbyCS.Instance.ClientInstance.GetMember ( cmd.MemberName ).Color;
				color = new Xamarin.Forms.Color ( c.R / 255d , c.G / 255d , c.B / 255d );
			}
			AddString ( string.Format ( ResourceManager.Instance.GetString ( "LobbyMessage" ) , cmd.MemberName , cmd.Message ) , color , true );

			if ( !WeatherTypingApplication.Instance.Synched && DependencyService.Get<IWindowOperation> ( DependencyFetchTarget.GlobalInstance ) != null )
			{
				DependencyService.Get<IWindowOperation> ( DependencyFetchTarget.GlobalInstance ).Flash ();
			}
			return true;
		}
		private void AddString ( string s , Color c , bool log )
		{
			UIDispatcher.UIDispatch( async () => { 
				var item = new LogViewItem
				{
					Text = s,
					TextColor = c,
					Opacity = 1
				};
				_chat.AddLog ( new System.Collections.Generic.List<LogViewItem> ()
				{
					item
				});
				ChatLogs.Add ( item );
				ChatLogsShorter.Add ( item );
				if ( ChatLogsShorter.Count() > ShortLogCount )
				{
					ChatLogsShorter.RemoveAt ( 0 );
				}

				if ( LobbyConfig.Instance.SaveLobbyLog & log )
				{
					try
					{
						var date = DateTime.Now;
						var folder = await ( PathManager.GetWriteFolder () ).GetFolder ( ResourceManager.Instance.GetString ( "FolderChat" ) , true );
						var path = string.Format ( "{0}{1:D4}{2:D2}{3:D2}.{4}" , ResourceManager.Instance.GetString ( "ChatName" ) , date.Year , date.Month , date.Day , ResourceManager.Instance.GetString ( "ChatExt" ) );
						var add = string.Format ( "{0:D2}:{1:D2}:{2:D2} {3}" , date.Hour , date.Minute , date.Second , s );

						var file = await folder.GetFile ( path , true );
						using ( var writer = await file.GetOutputWriter ( true ) )
						{
							writer.WriteLine ( add );
						}
					}
					catch ( System.IO.IOException e )
					{
						LogWriter.Instance.Out ( "Save Chat Log Failed: " + e.Message , LogWriter.LogLevel.ERROR );
					}
				}
			} );
		}
		protected bool AddSystem ( LobbyCommand command )
		{
			var cmd = ( command as LobbyCommandSystem );
			AddString ( cmd.Message , new Color ( 1d , 1d , 1d ) , false );
			return true;
		}
		#region Command Implementation
		public bool IsInGame () {
			if ( LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null ) { return false; }
			var member = LobbyCS.Instance.ClientInstance.GetMember ( LobbyCS.Instance.PlayerName );
			if ( member == null ) { return false; }
			if ( member.Host ) { return true; }
			if ( member.Connect ) { return true; }
			return false;
		}
		public bool IsChangeEnabled
		{
			get
			{
				return true;
			}
		}
		private void OnChange(object sender, EventArgs e)
		{
			ClosePopups ();

			_changeuser.PlayerColor = LobbyConfig.Instance.PlayerColor;
			_changeuser.Client = LobbyCS.Instance;
			_changeuser.PlacementTarget = Chat;
			_changeuser.Placement = PlacementMode.Center;
			_changeuser.HorizontalOffset = -_changeuser.Width;
			_changeuser.VerticalOffset = -_changeuser.Height;
			_changeuser.IsLobby = IsLobby;
			_changeuser.PlayerName = LobbyConfig.Instance.PlayerName;
			_changeuser.PlayerPassword = LobbyConfig.Instance.PlayerPassword;
			_changeuser.PlayerPasswordConfirm = LobbyConfig.Instance.PlayerPassword;
			_changeuser.Init ();
			_changeuser.IsOpen = true;

			_changeuser.OnComplete += () =>
			{
				Utility.Instance.ResetIdle ();
				LobbyConfig.Instance.PlayerColor = _changeuser.PlayerColor;
			};
		}
		private void OnCreateRoom ( object sender , EventArgs e )
		{
			ClosePopups ();

			_setroom.Client = LobbyCS.Instance;
			_setroom.PlacementTarget = Chat;
			_setroom.Placement = PlacementMode.Center;
			_setroom.HorizontalOffset = -_setroom.Width;
			_setroom.VerticalOffset = -_setroom.Height;
			_setroom.IsJoin = false;
			_setroom.RoomName = "";
			_setroom.RoomMessage = "";
			_setroom.IsPassword = false;
			_setroom.RoomPassword = "";
			_setroom.IsOpen = true;
			_setroom.OnComplete += ( bool complete ) =>
			{
				Utility.Instance.ResetIdle ();
				if ( !complete )
				{
					var rooms = Rooms?.Where ( x => x.IsCurrent );
					if ( rooms.Count () == 1 )
					{
						CurrentRoom = rooms.First ();
					}
				}
			};
		}
		private void OnSelectRoom ( object sender , EventArgs e )
		{
			if ( CurrentRoom == null ) { return; }
			if ( CurrentRoom.IsPlaceHolder )
			{
				OnCreateRoom ( null , null );
				return;
			}
			if ( !CurrentRoom.IsCurrent )
			{
				OnJoinRoom ( null , null );
			}
		}
		private void OnJoinRoom ( object sender , EventArgs e )
		{
			ClosePopups ();

			if ( CurrentRoom == null ) { return; }
			_setroom.Client = LobbyCS.Instance;
			_setroom.PlacementTarget = Chat;
			_setroom.Placement = PlacementMode.Center;
			_setroom.HorizontalOffset = -_setroom.Width;
			_setroom.VerticalOffset = -_setroom.Height;
			_setroom.IsJoin = true;
			_setroom.RoomName = CurrentRoom.Name;
			_setroom.RoomMessage = "";
			_setroom.IsPassword = CurrentRoom.IsPassword;
			_setroom.RoomPassword = "";
			_setroom.RoomInfo = string.Format(ResourceManager.Instance.GetString("RoomInfoText"), CurrentRoom.Members.Count());
			_setroom.IsProtect = CurrentRoom.IsPassword;
			_setroom.IsOpen = true;

			_setroom.OnComplete += ( bool complete ) =>
			{
				Utility.Instance.ResetIdle ();
				if ( !complete )
				{
					var rooms = Rooms?.Where ( x => x.IsCurrent );
					if ( rooms.Count () == 1 )
					{
						CurrentRoom = rooms.First ();
					}
				}
			};

		}
		public bool IsHostEnabled
		{
			get
			{
				return !IsInGame();
			}
		}
		private void OnHost(object sender, EventArgs e)
		{
			ClosePopups();

			if (IsHostEnabled)
			{
				LobbyCS.Instance.Host(false);
			}
		}
		private void OnHostGallery(object sender, EventArgs e)
		{
			ClosePopups ();

			if (IsHostEnabled)
            {
				LobbyCS.Instance.Host(true);
			}
		}
		public bool IsConnectEnabled
		{
			get
			{
				if (IsInGame())
				{
					return false;
				}
				return true;
			}
		}
		private void OnConnect(object sender, EventArgs e)
		{
			if (!IsConnectEnabled) { return; }
			ClosePopups ();
			if ( IsConnectEnabled )
			{
				var item = ( sender as VisualElement ).BindingContext as LobbyMember;
				if ( item != null )
				{
					LobbyCS.Instance.Connect ( item , false );
				}
			}
		}
		private void OnConnectGallery(object sender, EventArgs e)
		{
			if ( !IsConnectEnabled ) { return; }
			ClosePopups ();
			if ( IsConnectEnabled )
			{
				var item = ( sender as VisualElement ).BindingContext as LobbyMember;
				if ( item != null )
				{
					LobbyCS.Instance.Connect ( item , true );
				}
			}
		}
		private void OnMemberChanged ( object sender , SelectedItemChangedEventArgs e )
		{
			OnPropertyChanged ( "IsHostEnabled" );
			OnPropertyChanged ( "IsConnectEnabled" );
		}
		#endregion
		public bool OnKey ( int key )
		{
			if ( _changeuser.IsOpen )
			{
				_changeuser.OnKey ( key );
				return true;
			}
			if ( _setroom.IsOpen )
			{
				_setroom.OnKey ( key );
				return true;
			}
			if ( _preference.IsOpen )
			{
				_preference.OnKey ( key );
				return true;
			}
			if ( _proxyAuth.IsOpen )
            {
				_proxyAuth.OnKey ( key );
				return true;
			}
			if ( key == Common.IO.KeyCode.Enter )
            {
				Commit ();
            }
			else if ( key == Common.IO.KeyCode.Escape )
            {
				if ( CanCancel( null ) )
				{
					OnCancel ( null );
				}
            }
			return true;

		}
		public bool OnComposing(string text)
		{
			return false;
		}
		public bool OnCommit(string text)
		{
			return false;
		}
		private bool CanSingle ( object parameter )
		{
			return ( !IsInGame() );
		}
		private void OnSingle(object parameter)
		{
			ClosePopups ();
			LobbyCS.Instance.Single ();
		}
		private void OnPreference(object sender, EventArgs e)
		{
			ClosePopups ();
			_preference.Init ();
			_preference.IsOpen = true;
		}
		private bool ClosePopups ()
		{
			bool closed = false;
			if ( _changeuser.IsOpen )
			{
				_changeuser.IsOpen = false;
				closed = true;
			}
			if ( _setroom.IsOpen )
			{
				_setroom.IsOpen = false;
				closed = true;
			}
			if ( _preference.IsOpen )
			{
				_preference.IsOpen = false;
				closed = true;
			}
			if ( _proxyAuth.IsOpen )
			{
				_proxyAuth.OnKey ( Common.IO.KeyCode.Escape );
				closed = true;
			}
			return closed;
		}
	}
}
