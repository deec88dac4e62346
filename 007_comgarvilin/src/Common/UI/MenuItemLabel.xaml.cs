/*
 * Hosts the view of a read-only MenuItemLabel row and passes its help click to the bound model's
 * HelpClicked callback.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemLabelUI : ContentView
    {
        public LayoutConditionManager LayoutManager
        {
            set
            {
                // The setter only registers this content with the given manager. Nothing can be
                // read back.
                value.AddElement(_content);
            }
        }
        public MenuItemLabelUI()
        {
            InitializeComponent();
        }
        private void OnHelp(object sender, EventArgs e)
        {
            (this.BindingContext as MenuItemLabel)?.HelpClicked?.Invoke(sender);
        }
    }
}
