using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.garvilin.Common.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemComboBoxUI : ContentView
    {
        /// <summary>
        /// Set while a new BindingContext fills the controls, so the values it brings are not
        /// reported as changes.
        /// </summary>
        private bool _binding;

        /// <summary>
        /// Write-only: giving a manager registers the content element with it at once.
        /// </summary>
        public LayoutConditionManager LayoutManager
        {
            set
            {
                value.AddElement(_content);
            }
        }
        public MenuItemComboBoxUI()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            _binding = true;
            base.OnBindingContextChanged();
            _binding = false;
        }
        /// <summary>
        /// A chosen item's name becomes the text, as in an editable combo box; the text change is
        /// reported before the choice.
        /// </summary>
        private void OnComboChanged(object sender, EventArgs e)
        {
            if (_binding)
            {
                return;
            }
            if (_combo.SelectedItem is MenuItemComboBox.Item item)
            {
                _text.Text = item.Name;
            }
            (this.BindingContext as MenuItemComboBox)?.ComboChanged?.Invoke(sender, e);
        }
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_binding)
            {
                return;
            }
            (this.BindingContext as MenuItemComboBox)?.TextChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// Passes the help button as sender and no event arguments.
        /// </summary>
        private void OnHelp(object sender, EventArgs e)
        {
            (this.BindingContext as MenuItemComboBox)?.HelpClicked?.Invoke(sender);
        }
    }
}
