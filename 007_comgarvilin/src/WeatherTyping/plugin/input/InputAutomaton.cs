using System.Collections;
using System.Collections.Generic;

namespace com.garvilin.WeatherTyping.plugin.input
{
    /// <summary>
    /// One state of the automaton that accepts the key sequences of a text: each key code leads
    /// along a connection to the next state, and a state with no connection accepts. It leaves the
    /// plugin domain by value.
    /// </summary>
    [System.Serializable]
    public class InputAutomaton
    {
        /// <summary>
        /// A connection: the state it leads to, the option bits of the spelling it belongs to and
        /// the text it adds.
        /// </summary>
        [System.Serializable]
        public class Connect
        {
            public InputAutomaton Automaton { get; set; }
            public BitArray Custom { get; set; }
            public string Addstring { get; set; }
        }

        private Dictionary<int, Connect> _connect = new Dictionary<int, Connect>();

        /// <summary>
        /// Automata already built for the current word, by filter and text.
        /// </summary>
        private static Dictionary<(IInputFilter, string), InputAutomaton> _built = new Dictionary<(IInputFilter, string), InputAutomaton>();

        /// <summary>
        /// The connections by key code; the dictionary itself, so changes to it change the state.
        /// </summary>
        public Dictionary<int, Connect> GetConnect()
        {
            return _connect;
        }

        /// <summary>
        /// The connection of key, or null.
        /// </summary>
        public Connect GetConnect(int key)
        {
            Connect connect;
            _connect.TryGetValue(key, out connect);
            return connect;
        }

        public void SetConnect(int key, Connect connect)
        {
            _connect[key] = connect;
        }

        public bool IsAccept()
        {
            return _connect.Count == 0;
        }

        /// <summary>
        /// The state after key, or this state when key has no connection (matched is then false).
        /// </summary>
        public InputAutomaton Input(int key, out bool matched)
        {
            matched = false;
            return Input(key, ref matched, null);
        }

        /// <summary>
        /// As Input(key, out matched); custom, when given, takes on the preferences of the
        /// connection followed.
        /// </summary>
        public InputAutomaton Input(int key, ref bool matched, IInputCustom custom)
        {
            Connect connect = GetConnect(key);
            if (connect == null)
            {
                matched = false;
                return this;
            }
            matched = true;
            if (custom != null && connect.Custom != null)
            {
                custom.SetCustom(connect.Custom);
            }
            return connect.Automaton;
        }

        /// <summary>
        /// The automaton of text from filter, built once for all players until Clear.
        /// </summary>
        public static InputAutomaton Build(IInputFilter filter, string text)
        {
            lock (_built)
            {
                InputAutomaton automaton;
                if (!_built.TryGetValue((filter, text), out automaton))
                {
                    automaton = filter.ToAutomaton(text);
                    _built[(filter, text)] = automaton;
                }
                return automaton;
            }
        }

        /// <summary>
        /// Forgets the automata built so far; the game calls it when a new word is chosen.
        /// </summary>
        public static void Clear()
        {
            lock (_built)
            {
                _built.Clear();
            }
        }
    }
}
