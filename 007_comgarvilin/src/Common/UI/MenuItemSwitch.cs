using System;

namespace com.garvilin.Common.UI
{
    /// <summary>
    /// On/off row model with a change callback and help. Checked follows the switch.
    /// </summary>
    public class MenuItemSwitch : MenuItemBase
    {
        public bool Checked { get; set; }
        public EventHandler Changed { get; set; }
        public MenuItemBase.HelpHandler HelpClicked { get; set; }
    }
}
