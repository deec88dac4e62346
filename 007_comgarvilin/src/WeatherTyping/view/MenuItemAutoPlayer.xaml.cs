/*
 * Code-behind for the auto-player menu item, driven by a MenuItemAutoPlayer binding context.
 * Choosing a player rebuilds the description text and refills the level and input method lists
 * from that player's stored values. The level and input method pickers write the user's choice
 * back into the per-player dictionaries.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.Common.UI;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.plugin.input;
using com.garvilin.WeatherTyping.model.player;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemAutoPlayerUI : ContentView
    {
        /// <summary>
        /// Description as it was before the first player change, so each rebuild starts from it
        /// instead of appending to the previous text.
        /// </summary>
        private string descOrg = null;
        /// <summary>
        /// Suppresses the AutoPlayerChanged callback for the first player change this control
        /// handles.
        /// </summary>
        private bool _first = true;
        public MenuItemAutoPlayerUI()
        {
            InitializeComponent();
        }

        public LayoutConditionManager LayoutManager
        {
            set => value.AddElement(_content);
        }

        private void OnAutoPlayerChanged(object sender, EventArgs e)
        {
            if(BindingContext is MenuItemAutoPlayer binding)
            {
                if(descOrg == null)
                {
                    descOrg = binding.Description;
                }
                string desc = descOrg;
                IAutoPlayer autoPlayer = binding.SelectedAutoPlayer;
                // For example, base text "Intro" and player "P" give "Intro", newline, the
                // RuleCurrent string, newline, "P", newline. Memo and author lines follow only
                // when they are non-empty.
                desc += Environment.NewLine + ResourceManager.Instance.GetString("RuleCurrent") + Environment.NewLine + autoPlayer.Name + Environment.NewLine;
                if(autoPlayer.Memo != null && autoPlayer.Memo != "")
                {
                    desc += ResourceManager.Instance.GetString("PluginDisplayFormat1");
                    desc += autoPlayer.Memo + Environment.NewLine;
                }
                if(autoPlayer.Author != null & autoPlayer.Author != "")
                {
                    desc += ResourceManager.Instance.GetString("PluginDisplayFormat2");
                    desc += autoPlayer.Author + Environment.NewLine;
                }
                binding.Description = desc;


                binding.LevelsDisplay.Clear();
                foreach (string level in autoPlayer.LevelString)
                {
                    binding.LevelsDisplay.Add(level);
                }
                // The starting level is the player's AutoPlayerLevel entry in WeatherTypingConfig,
                // used as an index into LevelString.
                binding.SelectedLevelDisplay = autoPlayer.LevelString[WeatherTypingConfig.Instance.AutoPlayerLevel[autoPlayer]];

                binding.InputMethodsDisplay.Clear();
                foreach(MenuItemInputMethod.InputMethodDisplay input in binding.InputMethods[autoPlayer])
                {
                    binding.InputMethodsDisplay.Add(input);
                }
                // InputMethods and SelectedInputMethods must both already hold an entry for this
                // player.
                binding.SelectedInputMethod = binding.SelectedInputMethods[autoPlayer];

                if (!_first)
                {
                    binding.AutoPlayerChanged?.Invoke(sender, e);
                }
                _first = false;

            }
            
        }

        private void OnLevelChanged(object sender, EventArgs e)
        {
            MenuItemAutoPlayer binding = BindingContext as MenuItemAutoPlayer;
            IAutoPlayer autoPlayer = binding?.SelectedAutoPlayer;

            // Index -1 means no level is selected, and nothing is stored in that case.
            if(binding != null && _level.SelectedIndex != -1)
            {
                binding.SelectedLevels[autoPlayer] = _level.SelectedIndex;
            }
        }


        private void OnInputMethodChanged(object sender, EventArgs e)
        {
            MenuItemAutoPlayer binding = BindingContext as MenuItemAutoPlayer;
            IAutoPlayer autoPlayer = binding?.SelectedAutoPlayer;

            // A null selection is ignored and does not raise InputMethodChanged.
            if (binding != null && _inputMethod.SelectedItem != null)
            {
                binding.SelectedInputMethods[autoPlayer] = (MenuItemInputMethod.InputMethodDisplay)_inputMethod.SelectedItem;
                binding.InputMethodChanged?.Invoke(sender, e);
            }
        }

        private void OnHelp(object sender, EventArgs e)
        {
            if (BindingContext is MenuItemAutoPlayer binding)
            {
                binding.HelpClicked?.Invoke(sender);
            }
        }
    }
}
