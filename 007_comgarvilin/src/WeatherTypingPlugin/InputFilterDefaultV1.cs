using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.Common.IO;
using com.garvilin.Common.Resource;
using com.garvilin.WeatherTyping.input;
using com.garvilin.WeatherTyping.model.input;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// Builds automata from an input method's key maps. Key maps that type kana give a kana table
    /// (InputAutomatonBuilderKeyMap); others type romaji, spelt by the QWERTY romaji table
    /// (InputAutomatonBuilderQwerty) and put under the keys of the key maps that type each letter.
    /// </summary>
    public class InputFilterDefaultV1 : MarshalByRefObject, IInputFilter
    {
        private string _author;
        private string _name;
        private int _version;
        private bool _kana;
        private InputAutomatonBuilder _builder;
        /// <summary>
        /// The keys of the key maps that type each character.
        /// </summary>
        private Dictionary<string, List<int>> _keys;
        /// <summary>
        /// Made first, since RomanCustom's option masks are set by its constructor and the romaji
        /// table reads them.
        /// </summary>
        private RomanCustom _romanCustom = new RomanCustom();

        public string Name => "Default";
        public string Author => "WeatherTyping Project";
        public int Version => 1;

        public List<List<KeyMap>> KeyMaps { get; set; }

        public void InputMethodInfo(string author, string name, int version)
        {
            _author = author;
            _name = name;
            _version = version;
        }

        /// <summary>
        /// No shift, shift, and the left and right thumb shifts.
        /// </summary>
        public IList<string> SupportedMode
        {
            get
            {
                return new List<string>
                {
                    ResourceManager.Instance.GetString("KeyNoShift"),
                    ResourceManager.Instance.GetString("KeyShift"),
                    ResourceManager.Instance.GetString("KeyShift1"),
                    ResourceManager.Instance.GetString("KeyShift2"),
                };
            }
        }

        /// <summary>
        /// Every keyboard: the key maps hold the keys, a keyboard only where they are. In the plugin
        /// domain those are the host's, which its loader keeps there as the domain's data named
        /// after InputKeyboardFactory.
        /// </summary>
        public IList<InputKeyboard> SupportedKeyboard
        {
            get { return ((AppDomain.CurrentDomain.GetData(typeof(InputKeyboardFactory).FullName) as IEnumerable<InputKeyboard>) ?? InputKeyboardFactory.InputKeyboards).ToList(); }
        }

        public void InitKeyMap()
        {
            if (KeyMaps == null)
            {
                KeyMaps = SupportedMode.Select(x => new List<KeyMap>()).ToList();
            }
            _kana = KeyMaps.Any(x => x.Any(y => y.VirtualKey >= '\u3041' && y.VirtualKey <= '\u30fa'));
            _keys = KeyMaps.SelectMany(x => x).GroupBy(x => ((char)x.VirtualKey).ToString()).ToDictionary(x => x.Key, x => x.Select(y => y.PhysicalKey).ToList());
            _builder = _kana ? new InputAutomatonBuilderKeyMap() : new InputAutomatonBuilderQwerty();
            _builder.init(this);
        }

        public IInputCustom CreateInputCustom()
        {
            return _kana ? new InputCustom() : new RomanCustom();
        }

        public InputAutomaton ToAutomaton(string text)
        {
            InputAutomaton top = _builder.Build(text);
            if (!_kana)
            {
                PutUnderKeys(top);
            }
            return top;
        }

        /// <summary>
        /// The romaji table gives each connection the key that types its letter on QWERTY; each is
        /// put under the keys that type the letter in the key maps instead. A letter the key maps do
        /// not type drops out, and so do the table's numeric keypad keys, for which the key filter
        /// gives main-keyboard keys.
        /// </summary>
        private void PutUnderKeys(InputAutomaton top)
        {
            HashSet<InputAutomaton> done = new HashSet<InputAutomaton>();
            Stack<InputAutomaton> todo = new Stack<InputAutomaton>();
            todo.Push(top);
            while (todo.Count > 0)
            {
                InputAutomaton state = todo.Pop();
                if (!done.Add(state))
                {
                    continue;
                }
                List<KeyValuePair<int, InputAutomaton.Connect>> connects = state.GetConnect().ToList();
                state.GetConnect().Clear();
                foreach (KeyValuePair<int, InputAutomaton.Connect> pair in connects)
                {
                    todo.Push(pair.Value.Automaton);
                    if (pair.Key >= KeyCode.NumPad0 && pair.Key <= KeyCode.NumPadEnter)
                    {
                        continue;
                    }
                    List<int> keys;
                    if (_keys.TryGetValue(pair.Value.Addstring, out keys))
                    {
                        foreach (int key in keys.Where(x => state.GetConnect(x) == null))
                        {
                            state.SetConnect(key, pair.Value);
                        }
                    }
                }
            }
        }

        public string FromAutomaton(InputAutomaton top, InputAutomaton current, IInputCustom custom, out int position, out int first)
        {
            InputStringBuilder builder = _kana ? new InputStringBuilderKana() : new InputStringBuilderRoman();
            InputCustom inputCustom = custom as InputCustom ?? (InputCustom)CreateInputCustom();
            position = 0;
            first = -1;
            string s = builder.build(top, current, ref position, inputCustom, ref first);
            int firstPosition = 0;
            first = 0;
            builder.build(top, current, ref firstPosition, inputCustom, ref first);
            return s;
        }
    }
}
