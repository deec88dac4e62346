/*
 * Models a lobby room whose members are kept twice: a plain list written under a lock, and an
 * observable collection meant for data binding. Each member change first fires the optional
 * ChangeList callback, then updates the list; adds and removes also mirror the change into the
 * observable collection through UIDispatcher. Name, IsPassword and IsCurrent raise
 * PropertyChanged, and IsCurrent also signals Brush, whose value depends on it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using com.garvilin.Common.UI;

namespace com.garvilin.Common.Net
{
    public class LobbyRoom : INotifyPropertyChanged
    {
        public delegate void ChangeListDelegate();
        public ChangeListDelegate ChangeList { get; set; }

        public void AddMember(LobbyMember member)
        {
            // ChangeList runs before the member is added, so a listener reading Members at that
            // moment still sees the old contents.
            if (ChangeList != null) ChangeList();
            // Locking on the room instance serializes this write with any other code that locks
            // the same room.
            lock (this) {
                Members.Add(member);
            }
            // MembersUI is changed inside the dispatched action rather than here, so it can
            // briefly lag behind Members.
            UIDispatcher.UIDispatch(() =>
            {
                MembersUI.Add(member);
            });
        }


        public void RemoveMember(LobbyMember member)
        {
            if (ChangeList != null) ChangeList();
            lock (this)
            {
                Members.Remove(member);
            }
            UIDispatcher.UIDispatch(() =>
            {
                MembersUI.Remove(member);
            });
        }

        public void ClearMember()
        {
            if (ChangeList != null) ChangeList();
            lock (this)
            {
                Members.Clear();
            }
            UIDispatcher.UIDispatch(() =>
            {
            });
        }

        public List<LobbyMember> Members { get; set; }
        public ObservableCollection<LobbyMember> MembersUI { get; private set; }

        private string _name;
        private bool _isPassword;
        private bool _isCurrent;

        public event PropertyChangedEventHandler PropertyChanged;


        public string Name 
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public bool IsPassword
        {
            get
            {
                return _isPassword;
            }
            set
            {
                _isPassword = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsPassword"));
            }
        }

        public string Password { get; set; }
        public string Message { get; set; }
        public bool IsEternal { get; set; }

        public bool IsCurrent
        {
            get
            {
                return _isCurrent;
            }
            set
            {
                _isCurrent = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCurrent"));
                // Brush has no setter and is computed from IsCurrent, so this notification is what
                // tells bound views to read it again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Brush"));
            }
        }

        public Primitive.Color Brush
        {
            get
            {
                // A current room yields Color(255, 50, 50) and any other yields Color(0, 0, 0),
                // with a new object built on each read.
                if (IsCurrent)
                {
                    return new Primitive.Color(255, 50, 50);
                }
                else
                {
                    return new Primitive.Color(0, 0, 0);
                }
            }
        }

        public bool IsPlaceHolder { get; set; }

        /// <summary>
        /// Both collections start empty and Name is left null until it is set.
        /// </summary>
        public LobbyRoom()
        {
            IsPlaceHolder = false;
            IsPassword = false;
            Password = "";
            Message = "";
            IsEternal = false;
            Members = new List<LobbyMember>();
            MembersUI = new ObservableCollection<LobbyMember>();
        }
    }
}
