/*
 * Keeps a room's members in two lists: Members, changed under a lock on the room object, and
 * MembersUI, an observable collection changed only inside UIDispatcher.UIDispatch callbacks so
 * that bound views see the same adds, removes and clears. AddMember, RemoveMember and ClearMember
 * each update Members first and then pass the matching MembersUI change to the dispatcher. Name
 * raises PropertyChanged, while the password, message and eternal settings are plain properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Xml.Linq;

using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    using System.Collections.Generic;

    using System.Collections.ObjectModel;

    using com.garvilin.Common.UI;

    using System.ComponentModel;

    /// <summary>
    /// The lock on this object guards Members only; MembersUI is never changed inside the lock.
    /// </summary>
    public class LobbyRoom : INotifyPropertyChanged
    {
        // Change notification.
        public event PropertyChangedEventHandler PropertyChanged;

        // Members.
        public List<LobbyMember> Members { get; set; }

        // Members UI data.
        public ObservableCollection<LobbyMember> MembersUI { get; private set; }

        // Add member.
        public void AddMember(LobbyMember member)
        {
            // Lock members.
            lock(this)
            {
                // Add member.
                Members.Add(member);
            }

            // Dispatch.
            UIDispatcher.UIDispatch(() =>
                {
                    // Add member UI.
                    MembersUI.Add(member);
                });
        }

        // Remove member.
        public void RemoveMember(LobbyMember member)
        {
            // Lock members.
            lock ( this )
            {
                // Remove member.
                Members.Remove( member );
            }

            // Dispatch.
            UIDispatcher.UIDispatch(() =>
                {
                    // Remove member UI.
                    MembersUI.Remove( member ); 
                });
        }

        // Clear members.
        public void ClearMember()
        {
            // Lock members.
            lock ( this )
            {
                // Clear members.
                Members.Clear();
            }

            // Dispatch.
            UIDispatcher.UIDispatch(() =>
            {
                // Clear members UI.
                MembersUI.Clear();
            });
        }

        // Room name.
        private string _name;

        /// <summary>
        /// Raises only "Name", since nothing in this class is derived from it.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Name" ) );
                }
            }
        }
        
        // Password.
        public bool IsPassword { get; set; }

        /// <summary>
        /// Stored apart from IsPassword; the constructor starts it as an empty string rather than
        /// null.
        /// </summary>
        public string Password { get; set; }

        // Message.
        public string Message { get; set; }

        // Eternal.
        public bool IsEternal { get; set; }

        // Constructor.
        public LobbyRoom()
        {
            IsPassword = false;
            Password = "";
            Message = "";
            IsEternal = false;
            // Both lists start empty; Members has a public setter, and replacing it skips the
            // lock-and-dispatch path of the member methods and leaves MembersUI as it was.
            Members = new List<LobbyMember>();
            MembersUI = new ObservableCollection<LobbyMember>();
        }
    }
}
