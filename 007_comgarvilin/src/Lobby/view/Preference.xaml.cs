/*
 * Edits lobby settings in a popup: an idle time chosen from 0 to 10, keyword and ignore lists
 * entered as multi-line text, and the folder that holds past chat logs. Init copies values from
 * LobbyConfig into the bindable properties. OnExecute parses them back, starts or stops idle
 * handling when the time changes, writes the config and closes. Idles stays empty until Init runs,
 * so the picker offers no choices before that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.UI;
using com.garvilin.Common.Net;
using com.garvilin.Common.Resource;
using com.garvilin.Common.IO;
using com.garvilin.Lobby.game;

namespace com.garvilin.Lobby.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Preference : Popup, INotifyPropertyChanged
    {
        /// <summary>
        /// Each setter here raises OnPropertyChanged with its property name so XAML bindings
        /// refresh; none compares against the old value.
        /// </summary>
        private string _error;
        public string Error
        {
            get
            {
                return this._error;
            }
            set
            {
                _error = value;
                this.OnPropertyChanged("Error");
            }
        }

        private ObservableCollection<string> _idles;
        public ObservableCollection<string> Idles
        {
            get
            {
                return this._idles;
            }
            set
            {
                _idles = value;
                this.OnPropertyChanged("Idles");
            }
        }

        public string _selectedIdle;
        public string SelectedIdle
        {
            get
            {
                return this._selectedIdle;
            }
            set
            {
                this._selectedIdle = value;
                this.OnPropertyChanged("SelectedIdle");
            }
        }

        private string _keywords;
        public string Keywords
        {
            get
            {
                return this._keywords;
            }
            set
            {
                this._keywords = value;
                this.OnPropertyChanged("Keywords");
            }
        }

        private string _ignores;
        public string Ignores
        {
            get
            {
                return this._ignores;
            }
            set
            {
                this._ignores = value;
                this.OnPropertyChanged("Ignores");
            }
        }

        private string _pastLog;
        public string PastLog
        {
            get
            {
                return this._pastLog;
            }
            set
            {
                this._pastLog = value;
                this.OnPropertyChanged("PastLog");
            }
        }

        public Preference()
        {
            InitializeComponent();
            this.BindingContext = this;
            // Keywords and Ignores start as empty strings so the split in OnExecute does not
            // receive null.
            this.Idles = new ObservableCollection<string>();
            this.Keywords = "";
            this.Ignores = "";
        }

        public async void Init()
        {
            this.Idles.Clear();
            // Options are the strings "0" to "10"; a saved IdleTime outside that range leaves
            // SelectedIdle unchanged.
            for (int i = 0; i <= 10; i++)
            {
                string item = i.ToString();
                this.Idles.Add(item);
                if (i == LobbyConfig.Instance.IdleTime)
                {
                    this.SelectedIdle = item;
                }
            }

            // Entries are shown one per line, the inverse of the split in OnExecute.
            this.Keywords = string.Join(Environment.NewLine, LobbyConfig.Instance.Keywords);
            this.Ignores = string.Join(Environment.NewLine, LobbyConfig.Instance.Ignores);
            // PastLog holds the path of the chat-log folder under the write folder; OnLog opens
            // it.
            this.PastLog = (await PathManager.GetWriteFolder().GetFolder(ResourceManager.Instance.GetString("FolderChat"), true)).PathName;
        }

        protected void OnIdleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only Escape is consumed, and it closes without saving; other keys return false so the
        /// caller can handle them.
        /// </summary>
        public bool OnKey(int key)
        {
            switch (key)
            {
                case Common.IO.KeyCode.Escape:   // BACK
                    this.IsOpen = false;
                    return true;
            }
            return false;
        }

        protected async void OnExecute(object sender, EventArgs e)
        {
            // \r\n is tried first so a Windows line break counts once; for example, "a\r\n\r\nb"
            // splits to "a", "", "b", and the empty entry is dropped below.
            string[] keywords = Regex.Split(this.Keywords, "\r\n|\r|\n");
            // The lists are replaced, not merged, so deleted lines disappear from the config.
            LobbyConfig.Instance.Keywords = new List<string>();
            LobbyConfig.Instance.Keywords.AddRange(keywords.Where(x => x != ""));

            string[] ignores = Regex.Split(this.Ignores, "\r\n|\r|\n");
            LobbyConfig.Instance.Ignores = new List<string>();
            LobbyConfig.Instance.Ignores.AddRange(ignores.Where(x => x != ""));

            int before = LobbyConfig.Instance.IdleTime;
            // Reads the picker directly rather than SelectedIdle; an item must be selected, or the
            // parse throws.
            int now = int.Parse((string)this._idlePicker.SelectedItem);
            LobbyConfig.Instance.IdleTime = now;
            // Idle handling changes only when the value changes: 0 ends it, and any other value
            // initialises it again, so 5 to 3 calls InitIdle.
            if (before != now)
            {
                if (now == 0)
                {
                    Utility.Instance.EndIdle();
                }
                else
                {
                    Utility.Instance.InitIdle();
                }
            }

            // The popup closes only after the config write completes.
            await LobbyConfig.Instance.WriteConfig();

            this.IsOpen = false;
        }

        protected void OnLog(object sender, EventArgs e)
        {
            // With UseShellExecute and the open verb, the folder path goes to the OS shell, which
            // opens it in its default viewer.
            ProcessStartInfo pinfo = new ProcessStartInfo();
            pinfo.FileName = this.PastLog;
            pinfo.UseShellExecute = true;
            pinfo.Verb = "open";
            Process.Start(pinfo);
        }
    }
}
