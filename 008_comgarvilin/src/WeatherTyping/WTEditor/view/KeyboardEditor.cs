/*
 * Edits a keyboard's rows of keys in place and shows them as buttons sized from each key's units.
 * Every edit runs through Change, which snapshots the rows before and after into the history.
 * Changed then redraws through Show, refreshes the undo and redo commands and reports the
 * modification. The selection lives in _line and _key, each -1 for none; a row alone is selected
 * when _key is -1. Show reads the selection to mark it and fill the editors, and _filling keeps
 * that fill from being taken as a user edit. Init must run before any other call, because every
 * method reads _keyboard.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;
using ComboBox = System.Windows.Controls.ComboBox;

namespace com.garvilin.WeatherTyping.WTEditor.view
{
    /// <summary>
    /// PageKBEdit's keyboard editor: the keyboard's rows of keys, laid out as they stand. A key or
    /// a row is selected by clicking it; the selected key's code, place and home flag are edited
    /// below, and keys and rows are added after the selection or deleted. Each change can be
    /// undone.
    /// </summary>
    public class KeyboardEditor : UserControl
    {
        /// <summary>
        /// The rows before and after one change.
        /// </summary>
        private class Edit
        {
            /// <summary>
            /// These are deep copies made by Copy, so later edits to the live rows leave them as
            /// they were.
            /// </summary>
            public List<InputKeyboardImpl.KeyLine> Before;
            public List<InputKeyboardImpl.KeyLine> After;
        }

        /// <summary>
        /// Size of a key of width and height 1, in pixels.
        /// </summary>
        private const double KeyUnit = 36;

        /// <summary>
        /// Init sets this, and Undo and Redo replace its KeyLines list with a new one rather than
        /// editing the old list.
        /// </summary>
        private InputKeyboardImpl _keyboard;
        /// <summary>
        /// This is the selected row index, and _key is the selected key index, each -1 for none.
        /// After an undo either may point past the restored rows, so readers bounds-check them.
        /// </summary>
        private int _line = -1;
        private int _key = -1;
        /// <summary>
        /// This is true while Show writes the selected key into the editors. The editors' change
        /// events fire during that write, and SetKey ignores them.
        /// </summary>
        private bool _filling;
        private readonly HistoryStack<Edit> _history = new HistoryStack<Edit>();

        private readonly StackPanel _lines = new StackPanel();
        private readonly ComboBox _keyCode = new ComboBox { ItemsSource = Enum.GetValues(typeof(WTKeyCode)), Margin = new Thickness(2) };
        private readonly TextBox _margin = new TextBox { Margin = new Thickness(2) };
        private readonly TextBox _width = new TextBox { Margin = new Thickness(2) };
        private readonly TextBox _height = new TextBox { Margin = new Thickness(2) };
        private readonly CheckBox _isHome = new CheckBox { Margin = new Thickness(2), VerticalAlignment = VerticalAlignment.Center };

        public event Action<bool> OnModifyChanged;

        public DelegateCommand UndoCommand { get; private set; }
        public DelegateCommand RedoCommand { get; private set; }

        public KeyboardEditor()
        {
            // Undo reads the top edit before popping it, and Redo re-pushes first and then reads
            // the top, so both restore snapshots of the same edit. The selection is left as it is.
            UndoCommand = new DelegateCommand(x =>
            {
                Restore(_history.Top().Before);
                _history.Pop();
                Changed();
            }, x => _history.CanPop());
            RedoCommand = new DelegateCommand(x =>
            {
                _history.Repush();
                Restore(_history.Top().After);
                Changed();
            }, x => _history.CanRepush());

            Grid editors = new Grid { Margin = new Thickness(4) };
            editors.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            editors.ColumnDefinitions.Add(new ColumnDefinition());
            AddEditor(editors, "Key code", _keyCode);
            AddEditor(editors, "Margin", _margin);
            AddEditor(editors, "Width", _width);
            AddEditor(editors, "Height", _height);
            AddEditor(editors, "Home", _isHome);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            AddButton(buttons, "Add key", OnAddKey);
            AddButton(buttons, "Delete key", OnDeleteKey);
            AddButton(buttons, "Add row", OnAddLine);
            AddButton(buttons, "Delete row", OnDeleteLine);

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(editors, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(editors);
            panel.Children.Add(new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _lines });
            Content = panel;

            // Picking a code also sets the key's label to the code's enum name, so the text shown
            // on the key follows its code.
            _keyCode.SelectionChanged += (sender, e) => SetKey(key =>
            {
                key.KeyCode = (int)_keyCode.SelectedItem;
                key.Label = ((WTKeyCode)key.KeyCode).ToString();
            });
            // A number is committed when the box loses focus, not on each keystroke, so one typed
            // value makes one undo step.
            _margin.LostFocus += (sender, e) => SetNumber(_margin, (key, value) => key.Margin = value);
            _width.LostFocus += (sender, e) => SetNumber(_width, (key, value) => key.Width = value);
            _height.LostFocus += (sender, e) => SetNumber(_height, (key, value) => key.Height = value);
            _isHome.Click += (sender, e) => SetKey(key => key.IsHome = _isHome.IsChecked == true);
        }

        /// <summary>
        /// Shows keyboard's rows; its changes are made on keyboard itself.
        /// </summary>
        public void Init(InputKeyboardImpl keyboard)
        {
            // The selection resets so that no index from a previous keyboard carries over. The
            // history is cleared because its snapshots belong to the old rows.
            _keyboard = keyboard;
            _line = -1;
            _key = -1;
            ClearUndo();
            Show();
        }

        public void ClearUndo()
        {
            _history.Clear();
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
        }

        private static void AddEditor(Grid grid, string label, Control editor)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Label title = new Label { Content = label };
            Grid.SetRow(title, row);
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(title);
            grid.Children.Add(editor);
        }

        private static void AddButton(Panel panel, string text, RoutedEventHandler handler)
        {
            Button button = new Button { Content = text, Margin = new Thickness(2) };
            button.Click += handler;
            panel.Children.Add(button);
        }

        private InputKeyboardImpl.KeyTop SelectedKey()
        {
            // This guards against stale indexes. After an undo or a deleted row, _line or _key may
            // fall outside the rows; then no key counts as selected.
            if (_line < 0 || _line >= _keyboard.KeyLines.Count || _key < 0 || _key >= _keyboard.KeyLines[_line].KeyTops.Count)
            {
                return null;
            }
            return _keyboard.KeyLines[_line].KeyTops[_key];
        }

        private static List<InputKeyboardImpl.KeyLine> Copy(List<InputKeyboardImpl.KeyLine> lines)
        {
            // Each row and key is copied field by field, so a snapshot shares no object with the
            // live rows. Without this, a pushed Before would change along with the next edit.
            return lines.Select(line => new InputKeyboardImpl.KeyLine
            {
                KeyTops = line.KeyTops.Select(key => new InputKeyboardImpl.KeyTop
                {
                    Label = key.Label,
                    KeyCode = key.KeyCode,
                    Margin = key.Margin,
                    Width = key.Width,
                    Height = key.Height,
                    IsHome = key.IsHome,
                }).ToList(),
            }).ToList();
        }

        private void Restore(List<InputKeyboardImpl.KeyLine> lines)
        {
            // A copy is restored, not the snapshot itself, so editing after an undo cannot alter
            // the stored history entry.
            _keyboard.KeyLines = Copy(lines);
        }

        /// <summary>
        /// Makes one undoable change to the rows.
        /// </summary>
        private void Change(Action change)
        {
            // For example, adding a key to a row of 3 pushes a Before with 3 keys and an After
            // with 4; Undo restores the 3 and Redo the 4. The change may also move the selection,
            // which Show then marks.
            List<InputKeyboardImpl.KeyLine> before = Copy(_keyboard.KeyLines);
            change();
            _history.Push(new Edit { Before = before, After = Copy(_keyboard.KeyLines) });
            Changed();
        }

        private void Changed()
        {
            Show();
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
            // This always reports true, even when an undo brings the rows back to how they were at
            // Init.
            OnModifyChanged?.Invoke(true);
        }

        private void SetKey(Action<InputKeyboardImpl.KeyTop> set)
        {
            // Without the _filling check, Show setting the combo box would fire SelectionChanged,
            // push an edit, call Show again and repeat.
            if (_filling || SelectedKey() == null)
            {
                return;
            }
            // The key is looked up again inside the change, after Change has taken the Before
            // snapshot.
            Change(() => set(SelectedKey()));
        }

        private void SetNumber(TextBox box, Action<InputKeyboardImpl.KeyTop, double> set)
        {
            // The text is parsed with the current culture, the same one Show formats with, so a
            // shown value reads back unchanged, e.g. "1,5" where the comma is the decimal sign.
            // Text that does not parse changes nothing and stays in the box until the next Show.
            if (double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value))
            {
                SetKey(key => set(key, value));
            }
        }

        private void Select(int line, int key)
        {
            _line = line;
            _key = key;
            Show();
        }

        /// <summary>
        /// Lays out the rows, the selected key (or row) marked, and fills the editors with the
        /// selected key.
        /// </summary>
        private void Show()
        {
            _lines.Children.Clear();
            for (int l = 0; l < _keyboard.KeyLines.Count; l++)
            {
                // These are copies of the loop indexes for the click lambdas to capture, because l
                // and k have moved on by the time a button is clicked.
                int line = l;
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                for (int k = 0; k < _keyboard.KeyLines[l].KeyTops.Count; k++)
                {
                    int index = k;
                    InputKeyboardImpl.KeyTop key = _keyboard.KeyLines[l].KeyTops[k];
                    // For example, a key of Width 1.5 and Margin 0.5 becomes a 54-pixel-wide
                    // button with an 18-pixel gap on its left.
                    Button button = new Button
                    {
                        Content = key.Label,
                        Width = key.Width * KeyUnit,
                        Height = key.Height * KeyUnit,
                        Margin = new Thickness(key.Margin * KeyUnit, 0, 0, 0),
                        FontWeight = key.IsHome ? FontWeights.Bold : FontWeights.Normal,
                        Background = line == _line && index == _key ? SystemColors.HighlightBrush : null,
                    };
                    button.Click += (sender, e) => Select(line, index);
                    row.Children.Add(button);
                }
                // A transparent rather than null background lets the row's free space take mouse
                // clicks, so even an empty row can be selected. MinHeight keeps such a row one key
                // high.
                Border border = new Border
                {
                    MinHeight = KeyUnit,
                    Background = line == _line && _key < 0 ? SystemColors.HighlightBrush : Brushes.Transparent,
                    Child = row,
                };
                border.MouseLeftButtonDown += (sender, e) => Select(line, -1);
                _lines.Children.Add(border);
            }

            InputKeyboardImpl.KeyTop selected = SelectedKey();
            _filling = true;
            // With no key selected, the combo box is cleared, the number boxes get empty text and
            // the home box is unchecked.
            _keyCode.SelectedItem = selected == null ? null : (WTKeyCode)selected.KeyCode;
            _margin.Text = selected?.Margin.ToString(CultureInfo.CurrentCulture) ?? "";
            _width.Text = selected?.Width.ToString(CultureInfo.CurrentCulture) ?? "";
            _height.Text = selected?.Height.ToString(CultureInfo.CurrentCulture) ?? "";
            _isHome.IsChecked = selected?.IsHome ?? false;
            _filling = false;
        }

        /// <summary>
        /// A key of no code after the selected key, at the end of the selected row, or in a new
        /// row when there is none.
        /// </summary>
        private void OnAddKey(object sender, RoutedEventArgs e)
        {
            Change(() =>
            {
                // With no valid row selected, a new row is appended and the key goes at its start.
                if (_line < 0 || _line >= _keyboard.KeyLines.Count)
                {
                    _keyboard.KeyLines.Add(new InputKeyboardImpl.KeyLine());
                    _line = _keyboard.KeyLines.Count - 1;
                    _key = -1;
                }
                List<InputKeyboardImpl.KeyTop> keys = _keyboard.KeyLines[_line].KeyTops;
                // For example, with key 2 of a row selected, the new key goes in at 3 and becomes
                // the selection. With only the row selected and 4 keys in it, the new key goes in
                // at 4, the end.
                _key = _key < 0 ? keys.Count : _key + 1;
                keys.Insert(_key, new InputKeyboardImpl.KeyTop { KeyCode = InputKeyCode.NoDefine, Label = ((WTKeyCode)InputKeyCode.NoDefine).ToString(), Width = 1, Height = 1 });
            });
        }

        private void OnDeleteKey(object sender, RoutedEventArgs e)
        {
            // This is checked outside Change, so a click with nothing selected pushes no empty
            // edit.
            if (SelectedKey() == null)
            {
                return;
            }
            Change(() =>
            {
                _keyboard.KeyLines[_line].KeyTops.RemoveAt(_key);
                // The row stays selected with no key in it.
                _key = -1;
            });
        }

        /// <summary>
        /// An empty row after the selected row, or at the end.
        /// </summary>
        private void OnAddLine(object sender, RoutedEventArgs e)
        {
            Change(() =>
            {
                // For example, with row 2 selected, the new row goes in at 3. With nothing
                // selected and 4 rows, it goes in at 4. Either way the new row becomes the
                // selection.
                _line = _line < 0 || _line >= _keyboard.KeyLines.Count ? _keyboard.KeyLines.Count : _line + 1;
                _key = -1;
                _keyboard.KeyLines.Insert(_line, new InputKeyboardImpl.KeyLine());
            });
        }

        private void OnDeleteLine(object sender, RoutedEventArgs e)
        {
            // This is checked outside Change, so no edit is pushed when no valid row is selected.
            if (_line < 0 || _line >= _keyboard.KeyLines.Count)
            {
                return;
            }
            Change(() =>
            {
                _keyboard.KeyLines.RemoveAt(_line);
                _line = -1;
                _key = -1;
            });
        }
    }
}
