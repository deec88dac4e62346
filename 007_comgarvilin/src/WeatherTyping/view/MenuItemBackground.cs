using System.Collections.ObjectModel;
using System.IO;
using com.garvilin.Common.UI;
using Color = com.garvilin.Common.Primitive.Color;
using File = com.garvilin.Common.IO.File;

namespace com.garvilin.WeatherTyping.view
{
    /// <summary>
    /// Settings menu entry for the background: whether images are shown, the images, centring,
    /// aspect, colour and opacity. The UI copies each change into the config.
    /// </summary>
    public class MenuItemBackground : MenuItemBase
    {
        /// <summary>
        /// One background image in the selector; ID is the FileID of its file in the config.
        /// </summary>
        public class BackgroundItem : Selector.Item
        {
            public string ID { get; set; }
        }

        public ObservableCollection<Selector.Item> BackgroundImages { get; set; } = new ObservableCollection<Selector.Item>();
        public Selector.Item Selected { get; set; }

        public bool IsBackgroundImage { get; set; }
        public bool IsBackgroundCenter { get; set; }
        public bool IsBackgroundAspect { get; set; }
        public Color BackgroundColor { get; set; }
        public double BackgroundOpacity { get; set; }

        public delegate void RefHandler(bool start);
        /// <summary>
        /// Called with true before the file picker opens and false after it closes.
        /// </summary>
        public RefHandler Ref { get; set; }
        public HelpHandler HelpClicked { get; set; }

        /// <summary>
        /// Lists a cached file by its original name.
        /// </summary>
        public void AddBackgroundImage(File file)
        {
            BackgroundImages.Add(new BackgroundItem { Name = Path.GetFileName(file.FileID ?? file.PathName), ID = file.FileID });
            if (Selected == null)
            {
                Selected = BackgroundImages[0];
            }
        }
    }
}
