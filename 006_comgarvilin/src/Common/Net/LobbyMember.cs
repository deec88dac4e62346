/*
 * Holds one lobby participant's profile, room and connection state as a bindable object whose
 * setters with backing fields raise PropertyChanged. DisplayProfile and DisplayInfo are computed
 * strings with no backing field, so each setter whose value they read also raises their names,
 * which makes a bound view read them again. DisplayInfo combines Host, Connect, ConnectTo and Info
 * with localized text from ResourceManager, and Brush turns the member's Color into a WPF brush.
 * GameStart, GameOver and Cancel change Start and the hosting fields through their setters, so
 * they notify just as direct assignments do.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using com.garvilin.Common.UI;
using com.garvilin.Common.Primitive;
using com.garvilin.Common.Resource;

namespace com.garvilin.Common.Net
{
    using System;
    using System.Text;



    using System.Windows;
    using System.Windows.Media;

    using System.ComponentModel;

    using com.garvilin.Common.UI;
    using com.garvilin.Common.Resource;
    using com.garvilin.Common.Primitive;

    using Color = com.garvilin.Common.Primitive.Color;

    /// <summary>
    /// Setters do not compare the old and new values, so assigning the same value again still
    /// raises PropertyChanged.
    /// </summary>
    public class LobbyMember : INotifyPropertyChanged
    {
        // Change notification.
        public event PropertyChangedEventHandler PropertyChanged;

        // Profile.
        private string _name;

        /// <summary>
        /// This is the primitive Color named by the alias above, not the WPF type; views read it
        /// through Brush.
        /// </summary>
        private Color _color;

        // Status.
        private bool _host;

        private bool _connect;

        /// <summary>
        /// Set by GameStart and cleared by GameOver through the Start setter; Cancel leaves it
        /// unchanged.
        /// </summary>
        private bool _start;

        // Signature.
        public string Signature { get; set; }

        // ID.
        public string ID { get; set; }

        // Application info.
        public string App { get; set; }

        // Room.
        public string Room { get; set; }

        // Profile.
        public string Name 
        { 
            get 
            { 
                return _name; 
            }
            
            set
            {
                _name = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Name"));
                    // DisplayProfile is built from Name, so its binding is told to refresh as
                    // well.
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        public System.Windows.Media.Brush Brush
        {
            get
            {
                // Builds a new brush on every read with alpha fixed at 255, so the colour is
                // always opaque; the WPF Color is fully qualified because the bare name means the
                // primitive type in this file.
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, Color.R, Color.G, Color.B));
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Color"));
                    // Brush is derived from Color, so its name is raised too and bound views
                    // rebuild the brush.
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Brush"));
                }
            }
        }

        /// <summary>
        /// DisplayProfile shows this in parentheses after Name.
        /// </summary>
        private string _status;

        // Status.
        public bool Host
        {
            get
            {
                return _host;
            }

            set
            {
                _host = value;

                // Host, Connect, Info and ConnectTo all feed DisplayInfo, so each of their setters
                // raises DisplayInfo after its own name.
                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Host" ) );
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "DisplayInfo" ) );
                }
            }
        }

        public bool Connect
        {
            get
            {
                return _connect;
            }

            set
            {
                _connect = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Connect" ) );
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "DisplayInfo" ) );
                }
            }
        }

        public bool Start
        {
            get
            {
                return _start;
            }

            set
            {
                _start = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Start" ) );
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "DisplayInfo" ) );
                }
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }

            set
            {
                _status = value;

                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Status"));
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        // Connection info.
        private string _info;

        public string Info
        {
            get
            {
                return _info;
            }
            
            set
            {
                _info = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Info" ) );
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "DisplayInfo" ) );
                }
            }
        }

        // Link.
        private string _link;

        public string Link
        {
            get
            {
                return _link;
            }

            set
            {
                _link = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Link" ) );
                }
            }
        }

        // Address.
        private string _address;

        public string Address
        {
            get
            {
                return _address;
            }

            set
            {
                _address = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Address" ) );
                }
            }
        }

        // Connect to.
        private LobbyMember _connectTo;

        /// <summary>
        /// The member this one is joining; DisplayInfo reads its Name only while Connect is true
        /// and Host is false.
        /// </summary>
        public LobbyMember ConnectTo
        {
            get
            {
                return _connectTo;
            }

            set
            {
                _connectTo = value;

                if ( PropertyChanged != null )
                {
                    // DisplayInfo reads ConnectTo.Name, so it is raised here as well.
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "ConnectTo" ) );
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "DisplayInfo" ) );
                }
            }
        }

        // App version.
        private string _appVersion;

        public string AppVersion
        {
            get
            {
                return _appVersion;
            }
            set
            {
                _appVersion = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "AppVersion" ) );
                }
            }
        }

        // Can host.
        public bool CanHost { get; set; }

        // Order.
        private int _order;

        /// <summary>
        /// Cancel resets this to 0.
        /// </summary>
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Order" ) );
                }
            }
        }

        // Local.
        private bool _local;

        public bool Local
        {
            get
            {
                return _local;
            }
            set
            {
                _local = value;

                if ( PropertyChanged != null )
                {
                    PropertyChanged.Invoke( this, new PropertyChangedEventArgs( "Local" ) );
                }
            }
        }
        
        // Display profile. --------------------------------------------------

        public string DisplayProfile
        {
            get
            {
                // Example: Name "Red" and Status "Away" give "Red (Away)"; a null or empty Status
                // returns Name alone, which may itself be null.
                if(!String.IsNullOrEmpty(Status))
                    return String.Format("{0} ({1})", Name, Status);
                else
                    return Name;
            }
        }

        // Display info.
        public string DisplayInfo
        {
            get
            {
                // dispHost holds the localized state text and dispName the peer's name; both stay
                // null when the member is neither hosting nor connecting.
                string dispHost = null, dispName = null;

                // Host is checked first, so a member flagged as both hosting and connecting shows
                // only the hosting text and no peer name.
                if ( Host )
                {
                    dispHost = ResourceManager.Instance.GetString(null, "Lobby_DisplayHosting", null );
                }
                else if ( Connect && ConnectTo != null )
                {
                    // The connecting text is used only when a ConnectTo target exists; Connect
                    // with a null ConnectTo leaves dispHost null.
                    dispHost = ResourceManager.Instance.GetString(null, "Lobby_DisplayConnecting", null );
                    // If the target's Name is null, dispName stays null and the peer-less formats
                    // below are used even while connecting.
                    dispName = ConnectTo.Name;
                }

                // If the resource lookup returns null or empty text, the state part is dropped and
                // only Info, or "", is returned.
                if (!String.IsNullOrEmpty(dispHost) && !String.IsNullOrEmpty(Info))
                {
                    if ( dispName == null )
                    {
                        return String.Format( "{0}, {1}", Info, dispHost );
                    }
                    else
                    {
                        // Example: Info "LAN", connecting text T and peer name "Red" give "LAN, T
                        // - Red".
                        return String.Format( "{0}, {1} - {2}", Info, dispHost, ConnectTo.Name );
                    }
                }
                else if (!String.IsNullOrEmpty(dispHost))
                {
                    if ( dispName == null )
                    {
                        return String.Format( "{0}", dispHost );
                    }
                    else
                    {
                        return String.Format( "{0} - {1}", dispHost, ConnectTo.Name );
                    }
                }
                else if ( !String.IsNullOrEmpty( Info ) )
                {
                    return Info;
                }

                // Reached when there is neither state text nor Info; the result is an empty
                // string, never null.
                return "";
            }
        }

        // Has link.
        public bool HasLink
        {
            get
            {
                // True for any non-null, non-empty Link; a string of spaces still counts.
                return !String.IsNullOrEmpty(Link);
            }
        }

        // Constructor.
        public LobbyMember()
        {
            // Only Signature is set explicitly; the other strings stay null, the flags false and
            // Order 0.
            Signature = null;
        }

        // Start game.
        public void GameStart()
        {
            // Goes through the Start setter, so the Start and DisplayInfo notifications fire.
            Start = true;
        }

        // End game.
        public void GameOver()
        {
            Start = false;
        }

        // Cancel status.
        public void Cancel()
        {
            // Each assignment goes through its setter, so one Cancel raises DisplayInfo several
            // times; Start, Status, Info, Link and Local are not reset.
            Host = false;
            Connect = false;
            // Once ConnectTo is cleared, DisplayInfo can no longer name a peer.
            ConnectTo = null;
            Order = 0;
        }
    }
}
