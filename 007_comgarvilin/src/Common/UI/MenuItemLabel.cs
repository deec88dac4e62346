namespace com.garvilin.Common.UI
{
    /// <summary>
    /// Read-only row model: a name and a value text that may change while shown.
    /// </summary>
    public class MenuItemLabel : MenuItemBase
    {
        private string _text;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                CallPropertyChanged(nameof(Text));
            }
        }
        public MenuItemBase.HelpHandler HelpClicked { get; set; }
    }
}
