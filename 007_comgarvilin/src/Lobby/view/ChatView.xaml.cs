using Xamarin.Forms;

using com.garvilin.Common.App;
using com.garvilin.Common.Net;
using com.garvilin.Lobby.game;
using com.garvilin.Common.Util;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;

namespace com.garvilin.Lobby.view
{
	/// <summary>
	/// The lobby's chat over a game page: the room's recent lines and a line to say. It opens only
	/// while this player is in the lobby, with the chat key or its button; Enter says the line and
	/// Escape closes it.
	/// </summary>
	public class ChatView : Grid
	{
		private ListView _lines = new ListView { HeightRequest = 160, BackgroundColor = Color.Transparent };
		private Entry _say = new Entry();

		public bool IsOpen { get; private set; }

		public Color PlayerColor
		{
			get { return _say.TextColor; }
			set { _say.TextColor = value; }
		}

		public ChatView()
		{
			BackgroundColor = Color.FromRgba(0x38, 0x46, 0x99, 0xC0);
			VerticalOptions = LayoutOptions.End;
			IsVisible = false;
			_lines.ItemTemplate = new DataTemplate(() =>
			{
				var label = new Label { TextColor = Color.White };
				label.SetBinding(Label.TextProperty, "Message");
				return new ViewCell { View = label };
			});
			_say.Completed += (s, e) => Say();
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			Children.Add(_lines, 0, 0);
			Children.Add(_say, 0, 1);
		}

		public void InitLayout(LayoutConditionManager layout)
		{
			layout.AddElement(this);
		}

		/// <summary>
		/// Shows the lines of the lobby this player is in, if any.
		/// </summary>
		public void Init()
		{
			_lines.ItemsSource = LobbyCS.Instance?.ClientInstance?.MessagesUI;
			Show(false);
		}

		public void Destroy()
		{
			Show(false);
			_lines.ItemsSource = null;
		}

		/// <summary>
		/// Whether there is a lobby to chat in.
		/// </summary>
		public bool IsShow()
		{
			return LobbyCS.Instance?.ClientInstance != null && LobbyCS.Instance.ClientInstance.IsLogin();
		}

		public void Show(bool show)
		{
			IsOpen = show && IsShow();
			IsVisible = IsOpen;
			if (IsOpen)
			{
				_say.Focus();
			}
		}

		/// <summary>
		/// The chat key opens the chat; while open, Enter says the line and Escape closes it.
		/// Returns whether the key was taken.
		/// </summary>
		public bool OnKey(int key)
		{
			if (!IsOpen)
			{
				if (key == LobbyConfig.Instance.ChatOpenKey && IsShow())
				{
					Show(true);
					return true;
				}
				return false;
			}
			switch (key)
			{
				case Common.IO.KeyCode.Enter:
					Say();
					return true;
				case Common.IO.KeyCode.Escape:
					Show(false);
					return true;
			}
			return false;
		}

		private void Say()
		{
			if (string.IsNullOrEmpty(_say.Text) || !IsShow())
			{
				return;
			}
			LobbyCS.Instance.ClientInstance.SendMessage(_say.Text);
			// The lobby's echo of this player's own line is skipped (LobbyClientProxy.OnSend).
			LobbyCS.Instance.ClientInstance.AddMessage(new LobbyMessage { Type = LobbyMessage.MessageType.Chat, Message = "[" + LobbyCS.Instance.PlayerName + "] " + _say.Text });
			_say.Text = "";
		}
	}
}
