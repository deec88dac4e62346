/*
 * Holds the state behind the auto-player menu item: the available players, the level and input
 * method lists shown for the selected player, and per-player dictionaries that remember each
 * player's chosen level and input method. MenuItemAutoPlayerUI reads these dictionaries when the
 * selection changes, fills the display collections and writes choices back. It then forwards
 * changes through the handler properties.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using System;

using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.model.player;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.view
{
    public class MenuItemAutoPlayer : MenuItemBase
    {
        public ObservableCollection<IAutoPlayer> AutoPlayers { get; set; }
        public ObservableCollection<string> LevelsDisplay { get; set; } = new ObservableCollection<string>();
        /// <summary>
        /// Both dictionaries are keyed by player; SelectedLevels receives the level index chosen in
        /// the UI.
        /// </summary>
        public Dictionary<IAutoPlayer, int> Levels;
        public Dictionary<IAutoPlayer, int> SelectedLevels;

        private IAutoPlayer _selectedAutoPlayer;
        public IAutoPlayer SelectedAutoPlayer {
            get => _selectedAutoPlayer;
            // Notifies the two display collections rather than SelectedAutoPlayer itself, because
            // their contents are rebuilt from the selected player.
            set {
                _selectedAutoPlayer = value;
                CallPropertyChanged(nameof(LevelsDisplay));
                CallPropertyChanged(nameof(InputMethodsDisplay));
            }
        }

        private string _selectedLevelDisplay;
        public string SelectedLevelDisplay {
            get => _selectedLevelDisplay;
            set {
                _selectedLevelDisplay = value;
                CallPropertyChanged(nameof(SelectedLevelDisplay));
            }
        }

        /// <summary>
        /// Input method choices per player; SelectedInputMethods holds the one chosen for each
        /// player.
        /// </summary>
        public Dictionary<IAutoPlayer, List<MenuItemInputMethod.InputMethodDisplay>> InputMethods { get; set; }
        public ObservableCollection<MenuItemInputMethod.InputMethodDisplay> InputMethodsDisplay { get; set; } = new ObservableCollection<MenuItemInputMethod.InputMethodDisplay>();
        public Dictionary<IAutoPlayer, MenuItemInputMethod.InputMethodDisplay> SelectedInputMethods { get; set; }

        private MenuItemInputMethod.InputMethodDisplay _selectedInputMethod;
        public MenuItemInputMethod.InputMethodDisplay SelectedInputMethod {
            get => _selectedInputMethod;
            set {
                _selectedInputMethod = value;
                CallPropertyChanged(nameof(SelectedInputMethod));
            }
        }

        public delegate void GotFocusHandler(object sender);

        public EventHandler AutoPlayerChanged { get; set; }
        public EventHandler InputMethodChanged { get; set; }
        public HelpHandler HelpClicked { get; set; }

        /// <summary>
        /// Derived from the base ID; for example, ID "auto" gives "auto_Error".
        /// </summary>
        public string ErrorID => ID + "_Error";

        public MenuItemAutoPlayer() : base()
        {
        }
    }
}
