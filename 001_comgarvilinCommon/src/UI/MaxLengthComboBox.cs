/*
 * A ComboBox that caps text typed into its editable box at MaxLength characters, default 10. The
 * limit is copied to the template's PART_EditableTextBox once on Loaded, so later changes to
 * MaxLength are not applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace com.garvilin.Common.UI
{
    public class MaxLengthComboBox : System.Windows.Controls.ComboBox
    {
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(MaxLengthComboBox), new PropertyMetadata (10));

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public MaxLengthComboBox()
        {
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TextBox comboEditableTextBox = this.Template.FindName("PART_EditableTextBox", this) as TextBox;
            // A template without that part leaves typed input unlimited.
            if (comboEditableTextBox != null)
                comboEditableTextBox.MaxLength = MaxLength;
        }
    }
}
