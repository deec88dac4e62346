/*
 * Collects a player name and password in a popup, checks them, and on OK sends the score held in
 * Item to the web ranking through WTRankingManager, creating the user first when IsCreate is set.
 * Open refills the fields from the saved config each time the popup opens. A successful upload
 * saves the name and password back to the config and closes the popup. Any failure leaves the
 * popup open with the exception's message in Error, and Enter and Escape stand for OK and cancel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.model.history;
using com.garvilin.WeatherTyping.model.ranking;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// Uploads a score (Item) to the web ranking, as a registered player or as a new one
    /// registered first.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Upload : Popup
    {
        public HistoryItem Item { get; set; }

        private string _playerName;
        private string _playerPassword;
        private string _playerPasswordConfirm;
        private bool _isCreate;
        private string _error;

        public string PlayerName
        {
            get { return _playerName; }
            set { _playerName = value; OnPropertyChanged(nameof(PlayerName)); }
        }
        public string PlayerPassword
        {
            get { return _playerPassword; }
            set { _playerPassword = value; OnPropertyChanged(nameof(PlayerPassword)); }
        }
        public string PlayerPasswordConfirm
        {
            get { return _playerPasswordConfirm; }
            set { _playerPasswordConfirm = value; OnPropertyChanged(nameof(PlayerPasswordConfirm)); }
        }
        /// <summary>
        /// Whether the player is registered with this upload.
        /// </summary>
        public bool IsCreate
        {
            get { return _isCreate; }
            set { _isCreate = value; OnPropertyChanged(nameof(IsCreate)); }
        }
        public string Error
        {
            get { return _error; }
            set { _error = value; OnPropertyChanged(nameof(Error)); }
        }

        public Upload()
        {
            InitializeComponent();
            BindingContext = this;
        }

        /// <summary>
        /// Each opening starts from the saved credentials with the confirmation, the create flag
        /// and the error cleared, so nothing typed in an earlier opening carries over.
        /// </summary>
        protected override bool Open()
        {
            PlayerName = WeatherTypingConfig.Instance.PlayerName;
            PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
            PlayerPasswordConfirm = "";
            IsCreate = false;
            Error = "";
            return base.Open();
        }

        /// <summary>
        /// Returns the message of the first rule that fails, or an empty string when all pass; the
        /// confirmation is compared only when registering, so a blank confirmation with IsCreate
        /// false passes.
        /// </summary>
        private string Check()
        {
            if (string.IsNullOrEmpty(PlayerName))
            {
                return ResourceManager.Instance.GetString("ErrorPlayerName");
            }
            if (string.IsNullOrEmpty(PlayerPassword))
            {
                return ResourceManager.Instance.GetString("ErrorPlayerPassword");
            }
            if (IsCreate && PlayerPasswordConfirm != PlayerPassword)
            {
                return ResourceManager.Instance.GetString("ErrorPlayerPasswordMatch");
            }
            return "";
        }

        private async void OnOK(object sender, EventArgs e)
        {
            // The check's message is shown through the Error binding; a null Item stops here with
            // no message at all.
            Error = Check();
            if (Error != "" || Item == null)
            {
                return;
            }
            try
            {
                WTRankingManager ranking = new WTRankingManager();
                await ranking.Init();
                if (IsCreate)
                {
                    // The user is created before the score is registered under that name; if
                    // creation throws, registration is skipped by the catch.
                    await ranking.CreateUser(PlayerName, PlayerPassword, "");
                }
                await ranking.RegisterRanking(Item, PlayerName, PlayerPassword);
                // The credentials are saved only after the registration has succeeded.
                WeatherTypingConfig.Instance.PlayerName = PlayerName;
                WeatherTypingConfig.Instance.PlayerPassword = PlayerPassword;
                // The popup closes before the confirmation message is awaited.
                IsOpen = false;
                await (Application.Current.MainPage as MainPage).Show(ResourceManager.Instance.GetString("RankingUploaded"));
            }
            catch (Exception ex)
            {
                // A failure in Init, creation or registration is logged and its message shown, and
                // the popup stays open for another try.
                LogWriter.Instance.Out("Upload: " + ex.Message, LogWriter.LogLevel.Error);
                Error = ex.Message;
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            IsOpen = false;
        }

        /// <summary>
        /// Enter acts as OK and Escape as cancel.
        /// </summary>
        public bool OnKey(int key)
        {
            switch (key)
            {
                case Common.IO.KeyCode.Enter:
                    // OnOK is async void, so the key counts as handled at once while the upload
                    // goes on.
                    OnOK(null, null);
                    return true;
                case Common.IO.KeyCode.Escape:
                    OnCancel(null, null);
                    return true;
            }
            return false;
        }
    }
}
