/*
 * Code-behind for the background menu item, bound to a MenuItemBackground. Each style handler
 * copies one value from the binding into WeatherTypingConfig and calls InitBackground(false).
 * Adding or deleting images changes both the binding's BackgroundImages and the config's
 * BackgroundFiles, then calls InitBackground(true). The delete check refuses to remove the last
 * listed image.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Resource;
using com.garvilin.Common.UI;
using com.garvilin.Common.DI;
using com.garvilin.Common.Log;
using com.garvilin.Common.IO;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.view
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemBackgroundUI : ContentView
    {
        /// <summary>
        /// Directory of the first file picked last time, passed to the picker as its starting
        /// folder; null until a file has been picked.
        /// </summary>
        private string _directory = null;

        public MenuItemBackgroundUI()
        {
            InitializeComponent();
        }

        public void Init()
        {
            _background.Update();
        }

        /// <summary>
        /// Allows deletion only while more than one image is listed, so deleting can never empty
        /// the list.
        /// </summary>
        private bool OnCanDelete(Selector.Item x)
        {
            return (BindingContext as MenuItemBackground).BackgroundImages.Count() > 1;
        }

        public LayoutConditionManager LayoutManager
        {
            set => value.AddElement(_content);
        }

        private void OnBackgroundChanged(object sender, EventArgs e)
        {
            MenuItemBackground binding = BindingContext as MenuItemBackground;

            WeatherTypingConfig.Instance.IsBackgroundImage = binding.IsBackgroundImage;
            WeatherTypingConfig.Instance.InitBackground(false);
        }

        private void OnCenterChanged(object sender, EventArgs e)
        {
            MenuItemBackground binding = BindingContext as MenuItemBackground;
            WeatherTypingConfig.Instance.IsBackgroundCenter = binding.IsBackgroundCenter;
            WeatherTypingConfig.Instance.InitBackground(false);
        }

        private void OnAspectChanged(object sender, EventArgs e)
        {
            MenuItemBackground binding = BindingContext as MenuItemBackground;
            WeatherTypingConfig.Instance.IsBackgroundAspect = binding.IsBackgroundAspect;
            WeatherTypingConfig.Instance.InitBackground(false);
        }

        private void OnColorChanged(object sender, EventArgs e)
        {
            MenuItemBackground binding = BindingContext as MenuItemBackground;

            WeatherTypingConfig.Instance.BackgroundColor = binding.BackgroundColor;
            WeatherTypingConfig.Instance.InitBackground(false);
        }

        private void OnOpacityChanged(object sender, EventArgs e)
        {
            MenuItemBackground binding = BindingContext as MenuItemBackground;
            WeatherTypingConfig.Instance.BackgroundOpacity = binding.BackgroundOpacity;
            WeatherTypingConfig.Instance.InitBackground(false);
        }

        private async void OnAdd(object sender, System.EventArgs args)
        {
            MenuItemBackground menuItem = BindingContext as MenuItemBackground;

            try
            {
                // Ref is set true before picking and reset in finally. It is therefore cleared on
                // cancel (the null early return), on IOException, and on success.
                menuItem.Ref?.Invoke(true);
                (string, string)[] files = await DependencyService.Get<IFilePicker>()?.PickFile(false,
                    ResourceManager.Instance.GetString("OpenTitle"), _directory, ResourceManager.Instance.GetString("OpenImage"),
                    new List<string>() { "image/png", "image/jpeg" }, new List<string>() { "png", "jpg" },
                    ResourceManager.Instance.GetString("ButtonOpen"), true);
                if (files == null) return;

                foreach ((string, string) selected in files)
                {
                    // Each picked path is cached before being added to the menu list and to the
                    // config.
                    File newFile = new File(selected.Item1);
                    await newFile.Cache();
                    menuItem.AddBackgroundImage(newFile);
                    WeatherTypingConfig.Instance.BackgroundFiles.Add(newFile);
                }
                // Reinitialized once after all files are added, not once per file.
                WeatherTypingConfig.Instance.InitBackground(true);

                if (files.Count() > 0)
                {
                    _directory = Path.GetDirectoryName(files[0].Item1);
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught and logged; any other exception passes through after
                // finally resets Ref.
                LogWriter.Instance.Out("MenuItemBackground:OnRef:" + ex.Message, LogWriter.LogLevel.FAULT);
            }
            finally
            {
                menuItem.Ref?.Invoke(false);
            }
        }

        private void OnDeleted(object sender, Selector.Item item)
        {
            MenuItemBackground.BackgroundItem selected = item as MenuItemBackground.BackgroundItem;

            (BindingContext as MenuItemBackground).BackgroundImages.Remove(selected);

            // Config files are matched by FileID against the item's ID. Only a single exact match
            // is removed, its cache deleted and the background reinitialized; zero or several
            // matches leave the config unchanged.
            IEnumerable<File> files = WeatherTypingConfig.Instance.BackgroundFiles.Where(
                x => x.FileID == selected.ID);
            if (files.Count() == 1)
            {
                File file = files.First();
                WeatherTypingConfig.Instance.BackgroundFiles.Remove(file);
                WeatherTypingConfig.Instance.InitBackground(true);
                file.DeleteCache();
            }
        }

        private void OnHelp(object sender, EventArgs e)
        {
            if (BindingContext is MenuItemBackground binding)
            {
                binding.HelpClicked?.Invoke(sender);
            }
        }
    }
}
