/*
 * Backs a popup that either creates a room or joins one, as IsJoin selects. Each setter raises
 * change notices for itself and for the properties derived from it. Check validates the name and,
 * when required, the password, writing error texts as it goes. Executing leaves the current room,
 * joins or creates the target, closes the popup and reports true through OnComplete, while
 * cancelling closes it and reports false.
 */
using System;
using System.Linq;
using System.Text;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.App;
using com.garvilin.Common.Util;
using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Net;

namespace com.garvilin.Lobby.view
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetRoom : Popup
	{
		public delegate void	CompleteCallback(bool complete);

		public CompleteCallback OnComplete = null;

		public	string	_roomName = "";
		public	string	_roomInfo = "";
		public	string	_roomMessage = "";

		public SetRoom()
		{
			InitializeComponent();
			BindingContext	= this;
		}

		public string RoomName
		{
			get { return _roomName;	}
			set
			{
				_roomName =	value;
				OnPropertyChanged("RoomName");
			}
		}

		protected	string	_roomNameError = null;

		public string RoomNameError
		{
			get	{ return _roomNameError; }
			set
			{
				_roomNameError = value;
				OnPropertyChanged("RoomNameError");
				OnPropertyChanged("IsRoomNameError");
			}
		}
		public bool IsRoomNameError
		{
			// Null and empty both mean no error, since Check clears errors by writing an empty
			// string.
			get	{ return _roomNameError != null && !_roomNameError.Equals(string.Empty); }
		}

		public string RoomInfo
		{
			get { return _roomInfo; }
			set
			{
				_roomInfo = value;
				OnPropertyChanged("RoomInfo");
			}
		}
		public string RoomMessage
		{
			get { return _roomMessage; }
			set
			{
				_roomMessage = value;
				OnPropertyChanged("RoomMessage");
			}
		}
		public bool IsProtect { get; set; } = false;

		protected	bool	_isPassword = false;

		public bool IsPassword
		{
			get	=> _isPassword;
			set
			{
				_isPassword = value;
				OnPropertyChanged("IsPassword");
				OnPropertyChanged("IsShowPasswordMessage");
			}
		}
		public bool IsShowPasswordMessage
		{
			// Depends on two flags, so both the IsPassword and IsJoin setters raise its notice.
			get { return IsPassword && IsJoin; }
		}

		public string RoomPassword
		{
			// Reads the password control directly, with no backing field or notice of its own;
			// edits reach the popup through OnPasswordChanged.
			get	=> _password.Text;
			set	=> _password.Text = value;
		}

		protected string _passwordError = null;

		public string PasswordError
		{
			get => _passwordError;
			set
			{
				_passwordError = value;
				OnPropertyChanged("PasswordError");
				OnPropertyChanged("IsPasswordError");
			}
		}
		public bool IsPasswordError
		{
			get { return _passwordError != null && !_passwordError.Equals(string.Empty); }
		}

		public string ExecuteRoom
		{
			get
			{
				if(IsJoin) {
					return	ResourceManager.Instance.GetString("ExecuteJoinRoom");
				}
				else {
					return	ResourceManager.Instance.GetString("ExecuteCreateRoom");
				}
			}
		}

		protected bool _isJoin = false;

		public bool IsJoin
		{
			get	=> _isJoin;
			set
			{
				_isJoin = value;
				OnPropertyChanged("IsJoin");
				OnPropertyChanged("ExecuteRoom");
				OnPropertyChanged("IsShowPasswordMessage");
			}
		}
		public bool IsExecuteEnabled
		{
			get
			{
				// Each read runs Check, which also rewrites both error texts, so reading this has
				// side effects.
				return	Check();
			}
		}
		bool                Check()
		{
			bool	ret	= true;
			// Only an exactly empty name fails; the initial value is empty, so a fresh popup shows
			// the name error.
			if(RoomName == string.Empty) {
				ret	= false;
				RoomNameError	= ResourceManager.Instance.GetString("ErrorRoomName");
			}
			else {
				RoomNameError	= "";
			}
			// The password is required only while the toggle is on; otherwise any earlier password
			// error is cleared.
			if(IsPassword) {
				if(RoomPassword == string.Empty) {
					ret	= false;
					PasswordError	= ResourceManager.Instance.GetString("ErrorRoomPassword");
				}
				else {
					PasswordError	= "";
				}
			}
			else {
				PasswordError	= "";
			}
			return	ret;
		}
		protected	void	UpdateProperty()
		{
			// The binding then re-reads IsExecuteEnabled, which re-runs Check.
			UIDispatcher.UIDispatch(() => { OnPropertyChanged("IsExecuteEnabled");	});
		}
		protected void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateProperty();
		}
		void OnPasswordChanged(object sender, EventArgs e)
		{
			UpdateProperty();
		}

		/// <summary>
		/// Must be set before execute, since every room action goes through it.
		/// </summary>
		public LobbyCS Client	{ get; set; }

		protected void OnExecute(object sender, EventArgs e)
		{
			var lobby	= LobbyCS.Instance.ClientInstance.GetRooms().Where(x => x.IsCurrent);

			// Zero or several current rooms make execute do nothing: the popup stays open and
			// OnComplete is not called.
			if (lobby.Count() != 1) return;

			// Joining quits the current room first and does not check that the target exists.
			if(IsJoin) {
				Client.ClientInstance.QuitRoom(lobby.First().Name);
				Client.ClientInstance.JoinRoom(RoomName, RoomPassword);
				RoomNameError	= "";
			}
			else {
				// A name already in the client's room list is refused and the popup stays open.
				if(Client.ClientInstance.GetRoom(RoomName) != null) {
					RoomNameError	= ResourceManager.Instance.GetString("ErrorRoomExist");
					return;
				}
				else {
					RoomNameError	= "";
				}

				Client.ClientInstance.QuitRoom(lobby.First().Name);
				Client.ClientInstance.CreateRoom(RoomName, RoomPassword, RoomMessage);
				Client.ClientInstance.JoinRoom(RoomName, RoomPassword);
			}
			IsOpen	= false;
			OnComplete?.Invoke(true);
		}

		protected void OnCancel(object sender,EventArgs e)
		{
			IsOpen = false;
			OnComplete?.Invoke(false);
		}
		void OnPassword(object sender, EventArgs e)
		{
			IsPassword	= _check.IsToggled;
			UpdateProperty();
		}
		/// <summary>
		/// Returns true when the key was handled: Enter acts like the execute button and Escape like
		/// cancel.
		/// </summary>
		public bool OnKey(int key)
		{
			switch(key) {
				case	Common.IO.KeyCode.Enter:
					{
						// Enter reports the key as handled even when Check fails and nothing runs.
						if(Check()) {
							OnExecute(null,null);
						}
						return	true;
					}
				case	Common.IO.KeyCode.Escape:
					{
						OnCancel(null, null);
						return	true;
					}
			}
			return	false;
		}
		protected override bool Open()
		{
			// Validates first so the error texts match the current values as soon as the popup
			// shows.
			Check();
			return	base.Open();
		}
	}
}
