/*
 * Holds the lobby state of one participant and the messages shown in a lobby. Each LobbyMember
 * setter stores its value and raises PropertyChanged for its own name. Setters whose values feed
 * DisplayInfo also raise "DisplayInfo", so a bound view reads the summary text again. DisplayInfo
 * builds that text from the hosting, connecting, gallery and game flags, the ConnectTo member's
 * name, Status and Info, using labels looked up through ResourceManager. GameStart, GameOver and
 * Cancel change state only through these setters, so every change they make is notified.
 */
using System;
using System.ComponentModel;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    public class LobbyMember : INotifyPropertyChanged
    {
        private string _name = null;
        private com.garvilin.Common.Primitive.Color _color = null;
        private bool _host = false;
        private bool _connect = false;
        private bool _isGallery = false;
        private bool _start = false;
        private string _status = null;
        private string _info = null;
        private string _link = null;
        private string _platform = null;
        private string _address = null;
        /// <summary>
        /// Holds the member this one connects to or watches; DisplayInfo reads its Name.
        /// </summary>
        private LobbyMember _connectTo = null;
        private string _appVersion = null;
        private int _order = 0;
        private bool _local = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so a bound view does not see changes to
        /// them.
        /// </summary>
        public string Signature { get; set; }
        public string ID { get; set; }
        public string Server { get; set; }
        public string App { get; set; }
        public string Room { get; set; }

        public string Name
        {
            get { return _name; }
            set {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public com.garvilin.Common.Primitive.Color Color
        {
            get { return _color; }
            set {
                _color = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Color"));
            }
        }

        /// <summary>
        /// Raises "DisplayInfo" as well, because the hosting label depends on this flag.
        /// </summary>
        public bool Host
        {
            get { return _host; }
            set {
                _host = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Host"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public bool Connect
        {
            get { return _connect; }
            set {
                _connect = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Connect"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public bool IsGallery
        {
            get { return _isGallery; }
            set
            {
                _isGallery = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsGallery"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public bool Start
        {
            get { return _start; }
            set {
                _start = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Start"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public string Status
        {
            get { return _status; }
            set {
                _status = value;
                // A lone space becomes the empty string, so DisplayInfo treats it as no status;
                // any other whitespace is kept as it is.
                if (_status == " ")
                {
                    _status = "";
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public string Info
        {
            get { return _info; }
            set {
                _info = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Info"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        /// <summary>
        /// Raises only "Link"; HasLink, which derives from it, is not notified.
        /// </summary>
        public string Link
        {
            get { return _link; }
            set {
                _link = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Link"));
            }
        }

        public string Platform
        {
            get { return _platform; }
            set {
                _platform = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Platform"));
            }
        }

        public string Address
        {
            get { return _address; }
            set {
                _address = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Address"));
            }
        }

        /// <summary>
        /// Only a new assignment is notified; a later rename of the referenced member does not
        /// raise "DisplayInfo" on this one.
        /// </summary>
        public LobbyMember ConnectTo
        {
            get { return _connectTo; }
            set {
                _connectTo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConnectTo"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayInfo"));
            }
        }

        public string AppVersion
        {
            get { return _appVersion; }
            set {
                _appVersion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AppVersion"));
            }
        }

        /// <summary>
        /// Plain flag with no change notification.
        /// </summary>
        public bool CanHost { get; set; }

        public int Order
        {
            get { return _order; }
            set {
                _order = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Order"));
            }
        }

        public bool Local
        {
            get { return _local; }
            set
            {
                _local = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Local"));
            }
        }

        /// <summary>
        /// Builds "Status, label - name" on the first line and Info on the second, leaving out
        /// whichever parts are empty.
        /// </summary>
        public string DisplayInfo
        {
            get {
                string add1 = null;
                string add2 = null;
                // The hosting label wins over the others; the connecting and gallery labels need a
                // non-null ConnectTo.
                if (Host)
                {
                    add1 = ResourceManager.Instance.GetString("Lobby_DisplayHosting");
                }
                else if (Connect && ConnectTo != null)
                {
                    add1 = ResourceManager.Instance.GetString("Lobby_DisplayConnecting");
                    add2 = ConnectTo.Name;
                }
                else if (IsGallery && ConnectTo != null)
                {
                    add1 = ResourceManager.Instance.GetString("Lobby_DisplayGallery");
                    add2 = ConnectTo.Name;
                }
                // Once a game has started, the in-game label replaces the one for a host or
                // connecting member, but add2 is kept. A connecting member in a game therefore
                // shows "in-game label - partner name". A member with Connect set and no ConnectTo
                // gets the in-game label with no name.
                if (Host || Connect)
                {
                    if (Start)
                    {
                        add1 = ResourceManager.Instance.GetString("Lobby_DisplayInGame");
                    }
                }

                // Example: Host true, Start false, Status "Ready" gives "Ready, <hosting
                // label>\n<Info>".
                if (!string.IsNullOrEmpty(add1) && !string.IsNullOrEmpty(Status))
                {
                    // add2 is null when ConnectTo's Name is null, even if ConnectTo is set, so the
                    // format without a name is used.
                    if (add2 == null)
                    {
                        return string.Format("{0}, {1}\n{2}", Status, add1, Info);
                    }
                    else
                    {
                        return string.Format("{0}, {1} - {2}\n{3}", Status, add1, ConnectTo.Name, Info);
                    }
                }
                else if (!string.IsNullOrEmpty(add1))
                {
                    if (add2 == null)
                    {
                        return string.Format("{0}\n{1}", add1, Info);
                    }
                    else
                    {
                        return string.Format("{0} - {1}\n{2}", add1, ConnectTo.Name, Info);
                    }
                }
                else if (!string.IsNullOrEmpty(Status))
                {
                    return string.Format("{0}\n{1}", Status, Info);
                }
                else
                {
                    // With no label and no status, the result is Info alone, which may be null.
                    return Info;
                }
            }
        }

        public bool HasLink
        {
            // Compares with the empty string only, so a null Link counts as a link. Link starts as
            // null.
            get { return Link != string.Empty; }
        }

        /// <summary>
        /// ID and Server start empty, while Signature and the backing string fields start null.
        /// </summary>
        public LobbyMember()
        {
            Signature = null;
            ID = "";
            Server = "";
        }

        public void GameStart()
        {
            Start = true;
        }

        public void GameOver()
        {
            Start = false;
        }

        /// <summary>
        /// Clears hosting, connecting and gallery state but leaves Start, Status and Name alone.
        /// Each assignment raises its own notifications, so "DisplayInfo" fires several times.
        /// </summary>
        public void Cancel()
        {
            Host = false;
            ConnectTo = null;
            Order = 0;
            Connect = false;
            IsGallery = false;
        }
    }

    /// <summary>
    /// Plain data holder for one lobby message, with no change notification.
    /// </summary>
    public class LobbyMessage
    {
        /// <summary>
        /// Separates system messages from chat messages, so the two kinds can be told apart.
        /// </summary>
        public enum MessageType
        {
            System,
            Chat,
        }

        public MessageType Type { get; set; }
        public string Message { get; set; }
    }

}
