/*
 * Offers a language choice in a popup that closes on an outside click. Choosing a language other
 * than the configured one closes the popup and asks PageMain to end. Only if it ends is the new
 * language stored and PageMain navigated to again; otherwise the choice is set back. Column widths
 * are handed to the config's SizeManager when the grid is built and again when the popup closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// PageMain's preference popup: the editor's language. A new language rebuilds PageMain, so the
    /// open pages end first (each asks to save its changes).
    /// </summary>
    public class Preference : Popup
    {
        private readonly Grid _grid = new Grid { Name = "Preference" };
        private readonly ComboBox _language = new ComboBox { Margin = new Thickness(2) };

        public Preference()
        {
            StaysOpen = false;
            // The label and the combo box share the width left over by the splitter in the ratio 5
            // to 2.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            Label label = new Label { Content = ResourceManager.Instance.GetString("PreferenceMenuLanguage") };
            GridSplitter splitter = new GridSplitter { Width = 5, HorizontalAlignment = HorizontalAlignment.Stretch };
            Grid.SetColumn(splitter, 1);
            Grid.SetColumn(_language, 2);
            _grid.Children.Add(label);
            _grid.Children.Add(splitter);
            _grid.Children.Add(_language);
            WTEditorConfig.Instance.SizeManager.SplitterInit(_grid);

            _language.ItemsSource = new[] { ResourceManager.Instance.GetString("PreferenceLanguageJapanese"), ResourceManager.Instance.GetString("PreferenceLanguageEnglish") };
            // The config holds the language as one of these shown strings. This start value is set
            // before the handler is attached, so it triggers no change.
            _language.SelectedItem = WTEditorConfig.Instance.Language;
            _language.SelectionChanged += OnLanguageChanged;

            Child = new Border { Width = 300, Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = _grid };
            Closed += (sender, e) => WTEditorConfig.Instance.SizeManager.SplitterUpdate(_grid);
        }

        public void SetFocus()
        {
            _language.Focus();
        }

        private async void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            string language = _language.SelectedItem as string;
            // This return also catches the event raised when a refused change is set back below.
            if (language == null || language == WTEditorConfig.Instance.Language)
            {
                return;
            }
            IsOpen = false;
            if (!await PageMain.Instance().End())
            {
                // Setting the selection back fires SelectionChanged again, which returns at once
                // because it now equals the config's language.
                _language.SelectedItem = WTEditorConfig.Instance.Language;
                return;
            }
            // The setter drops PageMain when the language changes; the rebuilt one is shown.
            WTEditorConfig.Instance.Language = language;
            MainWindow.Instance.Navigate(PageMain.Instance());
        }
    }
}
