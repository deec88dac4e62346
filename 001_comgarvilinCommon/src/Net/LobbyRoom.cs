/*
 * Holds the state of a lobby room: its name, flags and a member list kept twice. Members is
 * changed under a lock, and the same change is posted through UIDispatcher.UIDispatch to
 * MembersUI, the ObservableCollection that bound controls use. Setting Name raises
 * PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Net.Sockets;

using com.garvilin.Common.Primitive;
using com.garvilin.Common.UI;

namespace com.garvilin.Common.Net
{
	/// <summary>
	/// Loobby部屋情報
	/// </summary>
	public class LobbyRoom : INotifyPropertyChanged
	{
		private string _name;
		public event PropertyChangedEventHandler PropertyChanged;

		public List<LobbyMember> Members { get; set; }
		/// <summary>
		/// Changed only through the dispatcher, so the UI copy can lag behind Members until the
		/// posted action runs.
		/// </summary>
		public ObservableCollection<LobbyMember> MembersUI { get; private set; }
		public void AddMember(LobbyMember member)
		{
			lock (this)
			{
				this.Members.Add(member);
			}

			UIDispatcher.UIDispatch(() =>
				{
					MembersUI.Add(member);
				});
		}
		public void RemoveMember(LobbyMember member)
		{
			lock (this)
			{
				this.Members.Remove(member);
			}

			UIDispatcher.UIDispatch(() =>
				{
					MembersUI.Remove(member);
				});
		}
		public void ClearMember()
		{
			lock (this)
			{
				this.Members.Clear();
			}

			UIDispatcher.UIDispatch(() =>
			{
				this.MembersUI.Clear();
			});
		}

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs("Name"));
				}
			}
		}
		/// <summary>
		/// Set from the server's "ON" marker; Password stays empty for rooms received through
		/// OnCreateRoom.
		/// </summary>
		public bool IsPassword { get; set; }			// パスワード
		public string Password { get; set; }			// パスワード
		public string Message { get; set; }			// メッセージ
		public bool IsEternal { get; set; }				// 常設

		/// <summary>
		/// Both member collections start empty so the Add, Remove and Clear methods can be used at
		/// once.
		/// </summary>
		public LobbyRoom()
		{
			this.IsPassword = false;
			this.Password = "";
			this.Message = "";
			this.IsEternal = false;

			this.Members = new List<LobbyMember>();
			this.MembersUI = new ObservableCollection<LobbyMember>();
		}
	}
}
