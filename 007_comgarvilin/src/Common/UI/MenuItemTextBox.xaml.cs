/*
 * Hosts the view of a MenuItemTextBox row and passes typing and help clicks to the callbacks of
 * the bound MenuItemTextBox. Any other context type, or a callback left null, makes the event do
 * nothing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemTextBoxUI : ContentView
    {
        /// <summary>
        /// Set while a new BindingContext fills the controls, so the values it brings are not
        /// reported as changes.
        /// </summary>
        private bool _binding;

        public LayoutConditionManager LayoutManager
        {
            set
            {
                // Puts this row's content under the given manager. Nothing is stored locally.
                value.AddElement(_content);
            }
        }
        public MenuItemTextBoxUI()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            // The text the new context sets in the control raises TextChanged inside the base
            // call. The flag suppresses it, so only user edits are reported.
            _binding = true;
            base.OnBindingContextChanged();
            _binding = false;
        }
        /// <summary>
        /// The original event arguments go through, carrying both the old and the new text.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_binding)
            {
                return;
            }
            (this.BindingContext as MenuItemTextBox)?.TextChanged?.Invoke(sender, e);
        }
        private void OnHelp(object sender, EventArgs e)
        {
            (this.BindingContext as MenuItemTextBox)?.HelpClicked?.Invoke(sender);
        }
    }
}
