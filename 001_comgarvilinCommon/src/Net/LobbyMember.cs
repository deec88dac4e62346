/*
 * Holds one lobby member's state for display and network exchange. Most setters store the value
 * and raise PropertyChanged for the property itself and for any property derived from it. Name,
 * Host, Connect, Start and Status also notify DisplayProfile, and Color also notifies Brush, so
 * bound views refresh the computed text and brush. DisplayProfile picks a localized line by
 * priority: a started game first, then hosting, then a connection, then a plain status. GameStart,
 * GameOver and Cancel set the flags through these setters, so the same notifications fire.
 */
using System.Text;
using System.ComponentModel;
using System.Windows.Media;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Primitive;

// サーバーでクライアントを管理するためのクラスです。
namespace com.garvilin.Common.Net
{
    /// <summary>
    /// ロビーメンバークラス
    /// </summary>
    public class LobbyMember : INotifyPropertyChanged
    {
        // 内部データ
        string _name = null;
        /// <summary>
        /// These are the backing fields for the notifying properties. _color uses the Primitive
        /// namespace's Color type; its full name is needed because System.Windows.Media, which also
        /// defines a Color type, is imported too.
        /// </summary>
        com.garvilin.Common.Primitive.Color _color;
        bool _host = false;
        bool _connect = false;
        bool _start = false;
        string _status;
        string _info;
        string _link;
        string _address;
        LobbyMember _connectTo = null;
        bool _canHost;
        string _appVersion;
        int _order;

        // 以下、INotifyPropertyChangedメソッド
        public event PropertyChangedEventHandler PropertyChanged;

        // コンストラクタ
        public LobbyMember()
        {
            // Signature starts null. ID, App, Room and Signature are plain auto-properties that
            // raise no change events.
            Signature = null;
        }

        /// <summary>シグニチャ</summary>
        public string Signature{ get; set; }
        
        /// <summary>アドレス</summary>
        public string ID { get; set; }

        /// <summary>アプリ名</summary>
        public string App { get; set; }

        /// <summary>参加ルーム名</summary>
        public string Room { get; set; }

        /// <summary>メンバー名（ロビー上で欠かれる名前）</summary>
        public string Name
        {

            get
            {
                return _name;
            }

            set
            {
                _name = value;
                // The events are raised only when there is a subscriber. DisplayProfile is
                // notified too, because its text starts from Name.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        /// <summary>ブラシ</summary>
        public Brush Brush
        {
            get
            {
                // A new opaque SolidColorBrush is built on each read from Color's R, G and B, with
                // alpha fixed at 255. The brush therefore changes whenever Color does, which is
                // why the Color setter also raises Brush.
                return new SolidColorBrush
                (
                    System.Windows.Media.Color.FromArgb(255, Color.R, Color.G, Color.B)
                );
            }
        }

        /// <summary>色</summary>
        public com.garvilin.Common.Primitive.Color Color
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
                    PropertyChanged(this, new PropertyChangedEventArgs("Color"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Brush"));
                }
            }
        }

        /// <summary>ホスト状態</summary>
        public bool Host
        {

            get
            {
                return _host;
            }

            set
            {
                _host = value;
                if (PropertyChanged != null)
                {
                    // Host feeds into DisplayProfile, so the profile text is refreshed along with
                    // Host.
                    PropertyChanged(this, new PropertyChangedEventArgs("Host"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        /// <summary>接続状態</summary>
        public bool Connect
        {

            get
            {
                return _connect;
            }

            set
            {
                _connect = value;
                if (PropertyChanged != null)
                {
                    // Connect, together with ConnectTo, decides whether the profile shows a
                    // connection target.
                    PropertyChanged(this, new PropertyChangedEventArgs("Connect"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        /// <summary>ゲーム開始状態</summary>
        public bool Start
        {

            get
            {
                return _start;
            }

            set
            {
                _start = value;
                if (PropertyChanged != null)
                {
                    // Start has the highest priority in DisplayProfile, so the profile text is
                    // refreshed as well.
                    PropertyChanged(this, new PropertyChangedEventArgs("Start"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        /// <summary>表示ステータス</summary>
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
                    // Status is shown only when no start, host or connection state applies, but
                    // changing it still notifies DisplayProfile.
                    PropertyChanged(this, new PropertyChangedEventArgs("Status"));
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayProfile"));
                }
            }
        }

        /// <summary>情報</summary>
        public string Info
        {

            get
            {
                return _info;
            }

            set
            {
                _info = value;
                if (PropertyChanged != null)
                {
                    // Info is not part of DisplayProfile, so only its own name is raised.
                    PropertyChanged(this, new PropertyChangedEventArgs("Info"));
                }
            }
        }

        /// <summary>リンク文字列</summary>
        public string Link
        {

            get
            {
                return _link;
            }

            set
            {
                _link = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Link"));
                }
            }
        }

        /// <summary>接続先アドレス</summary>
        public string Address
        {

            get
            {
                return _address;
            }

            set
            {
                _address = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Address"));
                }
            }
        }

        /// <summary>接続先メンバー</summary>
        public LobbyMember ConnectTo
        {

            get
            {
                return _connectTo;
            }

            set
            {
                _connectTo = value;
                if (PropertyChanged != null)
                {
                    // The target member is held by reference. LobbyCommandMember sends only its
                    // name and resolves it back to a member on receipt.
                    PropertyChanged(this, new PropertyChangedEventArgs("ConnectTo"));
                }
            }
        }

        /// <summary>アプリケーションバージョン</summary>
        public string AppVersion
        {

            get
            {
                return _appVersion;
            }

            set
            {
                _appVersion = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("AppVersion"));
                }
            }
        }

        /// <summary>ホスト権限を持つか</summary>
        public bool CanHost
        {

            get
            {
                return _canHost;
            }

            set
            {
                // Unlike most setters here, the CanHost setter raises no PropertyChanged event.
                _canHost = value;
            }
        }

        /// <summary>接続順位</summary>
        public int Order
        {

            get
            {
                return _order;
            }

            set
            {
                _order = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Order"));
                }
            }
        }

        // プロパティ
        public string DisplayProfile
        {
            get
            {
                // Worked cases: with Start, Connect and ConnectTo set, Format2 gets the start text
                // and the partner's name. With only Host set, Format2 gets the host text and the
                // hosting text. With Connect and ConnectTo set, it gets the connect text and the
                // partner's name. When none of these apply and Status is not empty, Format1 gets
                // the name and the status. Otherwise the result is just Name.
                string type = null;
                string target = null;
                if (Start)
                {
                    type = ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayStart");
                    // The partner is named only when Connect and ConnectTo are both set.
                    if (Connect && ConnectTo != null)
                    {
                        target = ConnectTo.Name;
                    }
                }
                else if (Host)
                {
                    type = ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayHost");
                }
                else if (Connect && ConnectTo != null)
                {
                    type = ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayConnect");
                    target = ConnectTo.Name;
                }

                if (type != null)
                {
                    // With no target, the hosting text fills the third slot of Format2; this
                    // covers Host, and also a started game without a partner.
                    if (target == null)
                    {
                        return string.Format
                        (
                            ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayFormat2"),
                            Name,
                            type,
                            ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayHosting")
                        );
                    }
                    else
                    {
                        return string.Format
                        (
                            ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayFormat2"),
                            Name,
                            type,
                            ConnectTo.Name
                        );
                    }
                }
                else if (Status != "")
                {
                    // Reached only when none of the start, host or connect cases set a type.
                    return string.Format
                    (
                        ResourceManager.Instance.GetString(CommonWPF.ResourceModule, "Lobby_DisplayFormat1"),
                        Name,
                        Status
                    );
                }

                // NOTE: 上の条件に当てはまらなかったら通常の表示をする
                return Name;
            }
        }

        /// <summary>リンクを持つか</summary>
        public bool HasLink
        {

            get
            {
                // Returns true for any Link other than the empty string.
                return Link != string.Empty;
            }
        }

        /// <summary>
        /// プログラムでのゲーム開始処理に使用します。
        /// </summary>
        public void GameStart()
        {
            // Goes through the Start setter so that DisplayProfile listeners are notified.
            Start = true;
        }

        /// <summary>
        /// プログラムでのゲーム終了処理に使用します。
        /// </summary>
        public void GameOver()
        {
            // Clearing Start lets DisplayProfile fall back to the host, connect or status text.
            Start = false;
        }

        /// <summary>
        /// キャンセル処理を行います。
        /// </summary>
        public void Cancel()
        {
            // Resets hosting and connection state through the setters, so each one raises its
            // events. Start, Status and CanHost are left as they are.
            Host = false;
            Connect = false;
            ConnectTo = null;
            Order = 0;
        }

    }
}
