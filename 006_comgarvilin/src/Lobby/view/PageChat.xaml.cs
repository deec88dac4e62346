/*
 * Runs the lobby chat page. The page binds itself as its own data source and shows chat and system
 * lines in a flow document. `Init` has two paths. If a lobby connection already exists, it only
 * resends the player profile. Otherwise it dims the old text, registers the "send" and "system"
 * callbacks and calls `ConnectToLobby`, which registers the remaining client callbacks before it
 * awaits `StartLobby`. Client callbacks may run off the UI thread, so visual changes go through
 * `UIDispatcher`. A disconnect or a failed start destroys the client and server and navigates back
 * to the parent page.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shell;

using com.garvilin.Common.IO;
using com.garvilin.Common.Log;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Lobby.game;
using com.garvilin.Lobby.view;

namespace com.garvilin.Lobby.view
{
	public partial class PageChat : PageDetail
	{
		/// <summary>
		/// Raised by hand from setters and callbacks; for computed properties such as `Members`,
		/// `IsLobby`, `IsHostEnabled` and `IsConnectEnabled`, raising the name makes bindings call
		/// the getter again.
		/// </summary>
		public override event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#region element

		/// <summary>
		/// Text of the input box; `OnCommentChanged` pushes each keystroke here, and assigning ""
		/// clears the box through the binding.
		/// </summary>
		protected string _comment;
		public string Comment
		{
			get { return _comment; }
			set
			{
				_comment = value;
				if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Comment"));
			}
		}

		protected Brush _playerColor;
		public Brush PlayerColor
		{
			get { return _playerColor; }
			set
			{
				_playerColor = value;
				if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PlayerColor"));
			}
		}

		/// <summary>
		/// Not cached: each read walks instance, client and the room named `RoomName`, returning
		/// null at the first missing step, so a "Members" notification rebinds to the current
		/// room's list.
		/// </summary>
		public ObservableCollection<LobbyMember> Members
		{
			get
			{
				if (LobbyCS.Instance == null)
					return null;
				if (LobbyCS.Instance.ClientInstance == null)
					return null;
				LobbyRoom room = LobbyCS.Instance.ClientInstance.GetRoom(LobbyCS.Instance.RoomName);
				if (room == null)
					return null;
				return room.MembersUI;
			}
		}

		/// <summary>
		/// False when there is no lobby instance; true only while the connection type is
		/// `NoConnect`.
		/// </summary>
		public bool IsLobby
		{
			get
			{
				if (LobbyCS.Instance == null)
					return false;
				return LobbyCS.Instance.Connection == LobbyCS.ConnectionType.NoConnect;
			}
		}

		#endregion

		#region thumbnail
		private TaskbarItemInfo _taskbar = new TaskbarItemInfo();
		#endregion

		/// <summary>
		/// True while `StartLobby` is being awaited; `Cancel` refuses to leave during that window.
		/// </summary>
		private bool _inStart;

		private PageMain _parent;

		public PageChat(PageMain parent)
		{
            _parent = parent;

			InitializeComponent();
            // Bindings in the XAML resolve against this page's own properties.
            DataContext = this;
	    }

		public override void Init()
		{
			// Restores the saved splitter sizes of the `Chat` element.
			LobbyConfig.Instance.SizeManager.SplitterInit(Chat);

		    PlayerColor = new SolidColorBrush(new Color
		        {
		            A = 255,
		            R = LobbyConfig.Instance.PlayerColor.R,
		            G = LobbyConfig.Instance.PlayerColor.G,
		            B = LobbyConfig.Instance.PlayerColor.B
		        });

			// When a lobby connection already exists, this branch only resends the profile; it
			// registers no callbacks and starts no connection.
			if (LobbyCS.Instance.IsConnectLobby)
				LobbyCS.Instance.ClientInstance.Change(
					404.ToString(),
					LobbyConfig.Instance.PlayerName,
					LobbyConfig.Instance.PlayerName,
					LobbyConfig.Instance.PlayerPassword,
					LobbyConfig.Instance.PlayerColor,
					"",
					LobbyCS.Instance.PlayerInfo,
					LobbyConfig.Instance.PlayerLink
				);
			else
			{
				if (LobbyCS.Instance.ClientInstance == null)
					return;

				// Dims text left from an earlier session by setting 0.2 opacity on the foreground
				// of every inline in every paragraph; other block types are left as they are.
				foreach (var block in _text.Blocks)
				{
					if (block is Paragraph)
					{
						foreach (var inline in (block as Paragraph).Inlines)
						{
                            inline.Foreground.Opacity = 0.2;
						}
					}
				}

                LobbyCS.Instance.ClientInstance.AddCallback("send", command =>
			    {
                    AddComment(command);

			        return true;
			    });
                LobbyCS.Instance.ClientInstance.AddCallback("system", command =>
			    {
                    AddSystem(command);

			        return true;
			    });

				// Called after "send" and "system" are registered, so messages arriving during the
				// connection start are already shown.
				ConnectToLobby();
			}
		}

		/// <summary>
		/// Reports editing while the comment box has focus or the change-user popup reports an edit
		/// in progress.
		/// </summary>
		public override bool IsEdit()
		{
			if (_commentBox.IsFocused)
				return true;

			if (_changeuser.IsEdit())
				return true;

			return false;
		}

		public override bool CanCancel()
		{
			// Leaving is allowed only while the local player is neither hosting nor connected to a
			// host.
			return !IsInGame();
		}

		/// <summary>
		/// Checks run in order: refuse during start, close the change-user popup if open, then tear
		/// down. Returns true only when there is no client or no local member. A host or connected
		/// member with a `NoConnect` connection is cancelled and stays on the page; every other
		/// case ends the lobby and returns false.
		/// </summary>
		public override bool Cancel()
		{
			if (_inStart)
				return false;

			if (_changeuser.IsOpen)
			{
				_changeuser.IsOpen = false;
				return false;
			}
		
			if (LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null)
				return true;

			var member = LobbyCS.Instance.ClientInstance.GetMember(LobbyCS.Instance.PlayerName);
			if (member == null)
				return true;

			if (member.Host || member.Connect)
			{
				if (LobbyCS.Instance.Connection == LobbyCS.ConnectionType.NoConnect)
				{
					LobbyCS.Instance.Cancel();

					return false;
				}
			}

			LobbyCS.Instance.EndLobby();
 
			return false;
		}

		public override bool Check()
		{
			return false;
		}

		public override bool Commit()
		{
            // Sends the typed text only when the comment box has focus; always returns false.
            if (_commentBox.IsFocused)
                OnSay(null, null);

			return false;
		}

		public override void Save(bool commit)
		{
		}

        /// <summary>
        /// `async void`, so a failing `StartLobby` is caught here and not by the caller. Every
        /// callback is registered before the start is awaited so that events raised during startup
        /// are handled.
        /// </summary>
        private async void ConnectToLobby()
		{
            LobbyCS.Instance.OnDisconnectLobby += DisconnectLobbyCallback;

		    LobbyCS.Instance.ClientInstance.AddCallback("join", command =>
		    {
		        // Name match ignores case; only the local player's own join prints a message, with
		        // the LAN text using `LobbyHost` and the internet text using `AppName`.
		        if (((LobbyCommandJoin) command).MemberName.Equals(LobbyCS.Instance.PlayerName, StringComparison.OrdinalIgnoreCase))
		        {
		            if (LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Host)
		            {
		                AddSystem(new LobbyCommandSystem
		                {
		                    Message = LobbyCS.Instance.IsLan
		                        ? string.Format(ResourceManager.Instance.GetString(null, "ConnectServerLan"),
		                            LobbyCS.Instance.LobbyHost)
		                        : string.Format(ResourceManager.Instance.GetString(null, "ConnectServerInternet"),
		                            LobbyCS.Instance.AppName)
		                });
		            }
		            else if (LobbyCS.Instance.Connection == LobbyCS.ConnectionType.Connect)
		            {
		                var command2 = new LobbyCommandSystem
		                    {
		                        Message =
		                            string.Format(
		                                ResourceManager.Instance.GetString(null, "ConnectClientStart")
		                                )
		                    };
		                AddSystem(command2);
		            }

		            // Idle tracking starts only when an idle time is configured; it is dispatched
		            // because callbacks may run off the UI thread.
		            if (LobbyConfig.Instance.IdleTime != 0)
		                UIDispatcher.UIDispatch(() => MainWindow.Instance.InitIdle());
		        }

		        return true;
		    });
            LobbyCS.Instance.ClientInstance.AddCallback("joinroom", command =>
            {
                // If the lobby instance or its client has gone, the instance is cleared and no
                // notification is raised.
                if (LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null)
                {
                    LobbyCS.Instance = null;
                    return true;
                }

                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Members"));

                return true;
            });
            LobbyCS.Instance.ClientInstance.AddCallback("quitroom", command =>
            {
                if (LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null)
                {
                    LobbyCS.Instance = null;
                    return true;
                }

                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Members"));

                return true;
            });
            LobbyCS.Instance.ClientInstance.AddCallback("host", command =>
			{
				LobbyCommandHost host = command as LobbyCommandHost;

				// Button states and the member list depend on who is hosting, so all three are
				// refreshed before the host is announced.
				if (PropertyChanged != null)
				{
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsHostEnabled"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsConnectEnabled"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Members"));
				}

				// The start message appears only when the local player became host, compared
				// without case.
				if (host.MemberName.Equals(LobbyCS.Instance.PlayerName, StringComparison.OrdinalIgnoreCase))
				{
					AddSystem(new LobbyCommandSystem { Message = ResourceManager.Instance.GetString(null, "ConnectServerStart") });
				}

			    return true;
			});
			LobbyCS.Instance.ClientInstance.AddCallback("connect", command =>
			{
			    if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsHostEnabled"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsConnectEnabled"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Members"));
                }

			    return true;
			});
            LobbyCS.Instance.ClientInstance.AddCallback("change", command =>
            {
                // Rebuilds the colour from configuration, not from the command, on the UI thread.
                UIDispatcher.UIDispatch(() =>
                {
                   PlayerColor = new SolidColorBrush(new Color
		                {
		                    A = 255,
		                    R = LobbyConfig.Instance.PlayerColor.R,
		                    G = LobbyConfig.Instance.PlayerColor.G,
		                    B = LobbyConfig.Instance.PlayerColor.B
		                });
                });

                return true;
            });
			LobbyCS.Instance.ClientInstance.AddCallback("cancel", command =>
			{
			    if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsHostEnabled"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsConnectEnabled"));
                }

			    var command2 = command as LobbyCommandCancel;
			    // Only the local player's own cancel acts. `Connection` is read again after
			    // `EndLobby`, so both branches can run for one command.
			    if (command2.MemberName.Equals(LobbyCS.Instance.PlayerName, StringComparison.OrdinalIgnoreCase))
			    {
			        if (LobbyCS.Instance.Connection != LobbyCS.ConnectionType.NoConnect)
			            LobbyCS.Instance.EndLobby();
			        if (LobbyCS.Instance.Connection == LobbyCS.ConnectionType.NoConnect)
			        {
			            // The continuation runs on the synchronization context current when this
			            // callback runs, or on the thread pool when there is none. The profile is
			            // resent only when the game info text
			            // actually changed.
			            GameInfo.Instance.Update(LobbyConfig.Instance).ContinueWith(t =>
			            {
			                string oldInfo = LobbyCS.Instance.PlayerInfo;
			                string newInfo = GameInfo.Instance.PlayerInfo;

			                if(oldInfo != newInfo)
			                {
			                    LobbyCS.Instance.PlayerInfo = GameInfo.Instance.PlayerInfo;
			                    // Unlike `Init`, which passes an empty status, this resend keeps
			                    // the local member's current status.
			                    LobbyCS.Instance.ClientInstance.Change(
			                        404.ToString(),
			                        LobbyConfig.Instance.PlayerName,
			                        LobbyConfig.Instance.PlayerName,
			                        LobbyConfig.Instance.PlayerPassword,
			                        LobbyConfig.Instance.PlayerColor,
			                        LobbyCS.Instance.ClientInstance.LocalMember.Status,
			                        LobbyCS.Instance.PlayerInfo,
			                        LobbyConfig.Instance.PlayerLink
			                    );
			                }
                        }, SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
			        }
			    }

			    return true;
			});
			LobbyCS.Instance.ClientInstance.AddCallback("bye", command =>
			{
			    var command2 = command as LobbyCommandBye;
			    // The local player's own "bye" stops idle tracking when an idle time is
			    // configured.
			    if (command2.MemberName.Equals(LobbyCS.Instance.PlayerName, StringComparison.OrdinalIgnoreCase))
			    {
			        if (LobbyConfig.Instance.IdleTime != 0)
			            UIDispatcher.UIDispatch(() => MainWindow.Instance.EndIdle());
			    }

			    return true;
			});

			// Lets bindings on `IsLobby` re-read before the connection starts.
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsLobby"));

			try
			{
                _inStart = true;

                await LobbyCS.Instance.StartLobby();
            }
			catch (Exception e)
			{
                // A failed start shows the error, then runs the same teardown as a disconnect,
                // which also navigates back.
                MainWindow.Instance.OnError(e.Message);

                DisconnectLobbyCallback();
            }
            finally
			{
				_inStart = false;
			}
		}

        /// <summary>
        /// The lobby reference is taken under the lock, then torn down outside it. The client is
        /// destroyed and the server shut down, and both are set to null so later null checks see
        /// them gone. Unsubscribing keeps a second disconnect event from running this again.
        /// Navigation back happens even when no instance exists.
        /// </summary>
        private void DisconnectLobbyCallback()
        {
            LobbyCS client = null;
            lock (this)  {
                if (LobbyCS.Instance != null){
                    client = LobbyCS.Instance;
                }
            }

            if (client != null)
            {
                if (client.ClientInstance != null)
                {
                    client.ClientInstance.Destroy();
					client.ClientInstance = null;
                }

                if (client.ServerInstance != null)
                {
                    client.ServerInstance.Shutdown();
					client.ServerInstance = null;
                }

                client.OnDisconnectLobby -= DisconnectLobbyCallback;
            }

            UIDispatcher.UIDispatch(() =>
                {
                    _parent.NavigateBack();
                }
            );
        }

		private void OnSay(object sender, RoutedEventArgs e)
        {
            // Null or empty text is ignored. The box is cleared only when a client exists to send
            // it, so the text is kept otherwise.
            if (Comment == null || Comment == string.Empty)
                return;

            if (LobbyCS.Instance != null && LobbyCS.Instance.ClientInstance != null)
			{
                LobbyCS.Instance.ClientInstance.SendMessage(Comment);
                Comment = "";
			}
		}

		#region lobby
		/// <summary>
		/// The keyword sound is checked before the ignore filter, so an ignored message can still
		/// play it, at most once per message because of the `break`.
		/// </summary>
		protected bool AddComment(LobbyCommand command)
		{
			LobbyCommandSend command2 = command as LobbyCommandSend;

            foreach (string keyword in LobbyConfig.Instance.Keywords)
            {
                if (command2.Message.Contains(keyword))
                {
                    UIDispatcher.UIDispatch(() =>
                    {
                        MainWindow.Instance.PlaySound("keyword");
                    });
                    break;
                }
            }

            foreach (string ignore in LobbyConfig.Instance.Ignores)
            {
                // Ignore entries match as case-sensitive substrings of the sender or the text; for
                // example, an entry "bo" hides everything sent by a member named "bob".
                if (command2.MemberName.Contains(ignore) || command2.Message.Contains(ignore))
                {
                    return true;
                }
            }

			// Falls back to black when the sender is not found among the client's members.
			com.garvilin.Common.Primitive.Color color = new com.garvilin.Common.Primitive.Color(0, 0, 0);
			if (LobbyCS.Instance.ClientInstance.GetMember(command2.MemberName) != null)
				color = LobbyCS.Instance.ClientInstance.GetMember(command2.MemberName).Color;

            AddString(string.Format(ResourceManager.Instance.GetString(null, "LobbyMessage"), command2.MemberName, command2.Message), color, true);

            return true;
		}

		private void AddString(string s, com.garvilin.Common.Primitive.Color c, bool log)
		{
		    UIDispatcher.UIDispatch(() =>
		    {
		        // Taken before the paragraph is added. At or within 10 pixels of the bottom counts
		        // as following the chat. For example, with `ScrollableHeight` 500, offset 492
		        // passes (492 >= 490) but 480 does not.
		        ScrollViewer scrollViewer = VisualHelper.FindVisualChild<ScrollViewer>(_scroll);
		        bool isScroll = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 10.0;

		        Paragraph paragraph = new Paragraph(new Run(s)
		        {
		            Foreground = new SolidColorBrush(new Color
		            {
		                A = 255,
		                R = c.R,
		                G = c.G,
		                B = c.B
		            })
		        });
		        // Only when the view was following does the new paragraph scroll into view and
		        // flash the window once it loads; a reader scrolled up is left alone.
		        if (isScroll)
		            paragraph.Loaded += OnCommentAdded;
		        _text.Blocks.Add(paragraph);

		        // Only chat lines are written to disk; system lines pass false for `log`.
		        if (LobbyConfig.Instance.SaveLobbyLog && log)
		        {
		            try
		            {
		                DateTime now = DateTime.Now;
		                string dir = Path.Combine(PathManager.GetWritePath(),
		                    ResourceManager.Instance.GetString(null, "FolderChat"));
		                // Name is the configured prefix plus a four-digit year and two-digit month
		                // and day, so each day gets its own file and lines are prefixed with
		                // 24-hour hh:mm:ss.
		                string file = string.Format("{0}{1:D4}{2:D2}{3:D2}.{4}",
		                    ResourceManager.Instance.GetString(null, "ChatName"),
		                    now.Year, now.Month, now.Day,
		                    ResourceManager.Instance.GetString(null, "ChatExt"));
		                string msg = string.Format("{0:D2}:{1:D2}:{2:D2} {3}", now.Hour, now.Minute, now.Second, s);

		                Folder folder = new Folder(dir);
		                // Creates the chat folder on first write.
		                if (!folder.IsExist())
		                    Folder.Create(dir);

		                using (StreamWriter sw = new com.garvilin.Common.IO.File(Path.Combine(dir, file)).GetOutputWriter(true))
		                {
		                    sw.WriteLine(msg);
		                }
		            }
		            catch (IOException e)
		            {
		                LogWriter.Instance.Out("Save Chat Log Failed: " + e.Message, LogWriter.LogLevel.Warning);
		            }
		        }
		    });
		}

		public void OnCommentAdded(Object sender, RoutedEventArgs e)
		{
			Paragraph paragraph = (Paragraph)sender;
			// Detaches first so a later reload of the same paragraph does not scroll or flash
			// again.
			paragraph.Loaded -= OnCommentAdded;
			paragraph.BringIntoView();

            MainWindow.Instance.Flash();
		}

		protected bool AddSystem(LobbyCommand command)
		{
			LobbyCommandSystem command2 = command as LobbyCommandSystem;

			// System lines are drawn in grey (64, 64, 64) and never written to the chat log.
			AddString(command2.Message, new com.garvilin.Common.Primitive.Color(64, 64, 64), false);

            return true;
		}
		#endregion

         public void OnSplitterUpdate(object sender, SizeChangedEventArgs e)
		{
			// Saves the current splitter sizes whenever the chat area is resized.
			LobbyConfig.Instance.SizeManager.SplitterUpdate(Chat);
		}

		#region Button
		public bool IsInGame()
		{
			if (LobbyCS.Instance == null || LobbyCS.Instance.ClientInstance == null)
				return false;

			var member = LobbyCS.Instance.ClientInstance.GetMember(LobbyCS.Instance.PlayerName);
			if (member == null)
				return false;

			// Counts as in game when the local member is hosting or connected to a host.
			if (member.Host)
				return true;
			else if (member.Connect)
				return true;

			return false;
		}

		public bool IsChangeEnabled
		{
			get { return true; }
		}

		private void OnChange(object sender, RoutedEventArgs e)
		{
			_changeuser.Client = LobbyCS.Instance;
			_changeuser.PlacementTarget = _panel;
			_changeuser.Placement = PlacementMode.Top;
			// Anchored to the top of `_panel` and shifted left and up by the popup's own size.
			_changeuser.HorizontalOffset = -_changeuser.ActualWidth;
			_changeuser.VerticalOffset = -_changeuser.ActualHeight;
			_changeuser.IsLobby = IsLobby;
			_changeuser.PlayerName = LobbyConfig.Instance.PlayerName;
			_changeuser.PlayerColor = LobbyConfig.Instance.PlayerColor;
			_changeuser.PlayerPassword = LobbyConfig.Instance.PlayerPassword;
			_changeuser.PlayerPasswordConfirm = LobbyConfig.Instance.PlayerPassword;
			_changeuser.PlayerLink = LobbyConfig.Instance.PlayerLink;
			// The popup is filled from configuration and the local member's status before `Init`,
			// and opened only after that.
			_changeuser.PlayerStatus = LobbyCS.Instance.ClientInstance.LocalMember.Status;
			_changeuser.Init();
			_changeuser.IsOpen = true;
			_changeuser.SetFocus();
		    _changeuser.OnComplete += () => MainWindow.Instance.ResetIdle();
		}

		public bool IsHostEnabled
		{
			get { return !IsInGame(); }
		}

		private void OnHost(object sender, RoutedEventArgs e)
		{
			if (IsHostEnabled)
				LobbyCS.Instance.Host();
		}

		public bool IsConnectEnabled
		{
			get
			{
				// Needs the local player out of a game and a selected member who is hosting.
				if (IsInGame())
					return false;

				var member = _members.SelectedItem as LobbyMember;
				if (member == null)
					return false;
				if (!member.Host)
					return false;

				return true;
			}
		}

		private void OnConnect(object sender, RoutedEventArgs e)
		{
			if (IsConnectEnabled)
			{
				if (_members.SelectedItem is LobbyMember)
					LobbyCS.Instance.Connect(_members.SelectedItem as LobbyMember);
			}
		}
	
        private void OnMemberChanged(object sender, SelectionChangedEventArgs e)
        {
			// Connect availability depends on the selected member, so both button states are
			// re-read on every selection change.
			if (PropertyChanged != null)
			{
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsHostEnabled"));
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsConnectEnabled"));
			}
        }

        /// <summary>
        /// Pushes the text into `Comment` on every change so that `Commit` and `OnSay` read the
        /// current text, not text from an earlier keystroke.
        /// </summary>
        private void OnCommentChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

		#endregion
	}
}
