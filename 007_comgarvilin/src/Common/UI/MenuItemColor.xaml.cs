/*
 * A colour menu view whose picker and help events are passed on to callbacks on the MenuItemColor
 * set as its BindingContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemColorUI : ContentView
    {
        /// <summary>
        /// This property can only be set. Each assignment calls AddElement with _content on the
        /// given manager.
        /// </summary>
        public LayoutConditionManager LayoutManager
        {
            set
            {
                var m = value;
                m.AddElement(_content);
            }
        }
        public MenuItemColorUI()
        {
            InitializeComponent();
        }
        private void OnColorChanged(object sender, EventArgs e)
        {
            // The change is passed on only while the picker holds a colour. A null BindingContext,
            // a context of another type or a missing callback means nothing is called.
            if (_picker.SelectedColor != null)
            {
                (this.BindingContext as MenuItemColor)?.ColorChanged?.Invoke(sender, e);
            }
        }

        private void OnHelp(object sender, EventArgs e)
        {
            (this.BindingContext as MenuItemColor)?.HelpClicked?.Invoke(sender);
        }
    }
}
