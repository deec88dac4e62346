using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using com.garvilin.Common.UI;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.view.WPF
{
    /// <summary>
    /// The editor's key layout: the keys of a keyboard, each showing the character that one plane
    /// (one mode) of the input filter's key maps gives it. The characters can be edited;
    /// UpdateInputMethod writes them into the plane.
    /// </summary>
    public class KeyArray : UserControl
    {
        /// <summary>
        /// One edit of one key, for undo and redo.
        /// </summary>
        private class Edit
        {
            public TextBox Box;
            public string Old;
            public string New;
        }

        /// <summary>
        /// Size of a key of width and height 1, in pixels.
        /// </summary>
        private const double KeyUnit = 36;
        /// <summary>
        /// The key part of a key code; the bits above it are the modifiers (KeyCodeHelper).
        /// </summary>
        private const int KeyMask = 0x3ff;

        private readonly StackPanel _lines = new StackPanel();
        private readonly HistoryStack<Edit> _history = new HistoryStack<Edit>();
        private readonly Dictionary<int, TextBox> _boxes = new Dictionary<int, TextBox>();
        private IInputFilter _inputFilter;
        private List<List<KeyMap>> _keyMaps;
        private List<KeyMap> _plane;
        private int _modifier;
        private bool _undoing;

        public event Action<bool> OnModifyChanged;

        public DelegateCommand UndoCommand { get; private set; }
        public DelegateCommand RedoCommand { get; private set; }

        public KeyArray()
        {
            Content = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _lines };
            UndoCommand = new DelegateCommand(x =>
            {
                Edit edit = _history.Top();
                _history.Pop();
                SetText(edit.Box, edit.Old);
            }, x => _history.CanPop());
            RedoCommand = new DelegateCommand(x =>
            {
                _history.Repush();
                Edit edit = _history.Top();
                SetText(edit.Box, edit.New);
            }, x => _history.CanRepush());
        }

        /// <summary>
        /// Shows the keys of keyboard with the characters of the plane of inputFilter's key maps
        /// that serves mode. Each plane's keys carry that plane's modifier bits: none in the first
        /// plane, in another plane those of the keys it holds; an empty other plane gives no bits to
        /// write, so its keys are shown read-only. The undo history starts anew and the layout
        /// counts as not modified.
        /// </summary>
        public Task CreateMap(IKeyFilter keyFilter, IInputFilter inputFilter, InputKeyboardImpl keyboard, string mode, bool editable)
        {
            int index = inputFilter.SupportedMode.IndexOf(mode);
            _inputFilter = inputFilter;
            _keyMaps = inputFilter.KeyMaps;
            _plane = _keyMaps[index];
            _modifier = index == 0 ? 0 : _plane.Select(x => x.PhysicalKey & ~KeyMask).FirstOrDefault();
            bool writable = editable && (index == 0 || _plane.Count > 0);

            _lines.Children.Clear();
            _boxes.Clear();
            foreach (InputKeyboardImpl.KeyLine line in keyboard.KeyLines)
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (InputKeyboardImpl.KeyTop key in line.KeyTops)
                {
                    KeyMap map = _plane.FirstOrDefault(x => x.PhysicalKey == (_modifier | key.KeyCode));
                    TextBox box = new TextBox
                    {
                        Width = key.Width * KeyUnit,
                        Height = key.Height * KeyUnit,
                        Margin = new Thickness(key.Margin * KeyUnit, 0, 0, 0),
                        MaxLength = 1,
                        IsReadOnly = !writable,
                        ToolTip = key.Label,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center,
                        Text = map == null ? "" : ((char)map.VirtualKey).ToString(),
                        FontWeight = key.IsHome ? FontWeights.Bold : FontWeights.Normal,
                    };
                    box.Tag = box.Text;
                    box.TextChanged += OnKeyChanged;
                    _boxes[key.KeyCode] = box;
                    row.Children.Add(box);
                }
                _lines.Children.Add(row);
            }
            ClearUndo();
            OnModifyChanged?.Invoke(false);
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Writes the shown characters into the plane: a key's entry takes its character, an
        /// emptied key loses its entry, and a key without one gains it. Entries of keys that the
        /// keyboard lacks stay. The key maps are then handed back to the input filter.
        /// </summary>
        public void UpdateInputMethod()
        {
            if (_plane == null)
            {
                return;
            }
            foreach (KeyValuePair<int, TextBox> pair in _boxes.Where(x => !x.Value.IsReadOnly))
            {
                int code = _modifier | pair.Key;
                KeyMap map = _plane.FirstOrDefault(x => x.PhysicalKey == code);
                string text = pair.Value.Text;
                if (text.Length == 0)
                {
                    if (map != null)
                    {
                        _plane.Remove(map);
                    }
                }
                else if (map != null)
                {
                    map.VirtualKey = text[0];
                }
                else
                {
                    _plane.Add(new KeyMap { PhysicalKey = code, VirtualKey = text[0] });
                }
            }
            _inputFilter.KeyMaps = _keyMaps;
        }

        public void ClearUndo()
        {
            _history.Clear();
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
        }

        private void OnKeyChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            if (!_undoing)
            {
                _history.Push(new Edit { Box = box, Old = (string)box.Tag, New = box.Text });
            }
            box.Tag = box.Text;
            UndoCommand.RaiseCanExecuteChanged();
            RedoCommand.RaiseCanExecuteChanged();
            OnModifyChanged?.Invoke(true);
        }

        private void SetText(TextBox box, string text)
        {
            _undoing = true;
            box.Text = text;
            _undoing = false;
        }
    }
}
