/*
 * Builds a keystroke automaton for typing a string of kana, driven by the
 * character-to-keycode-sequence map that InsertMap fills. Build converts each character with two
 * JapaneseHelper conversions, then CreateAutomaton links every stored sequence for that character
 * from the current state to a fresh shared next state. Alternative sequences for one character
 * share their common key prefixes. GetStringFromKeycode reads the same map in reverse. The map has
 * to be filled before Build or GetStringFromKeycode gives anything useful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    public class InputAutomatonBuilderKana : InputAutomatonBuilder
    {
        /// <summary>
        /// Keyed by a one-character string; each Kana in the list is one alternative keycode
        /// sequence that types it.
        /// </summary>
        protected Dictionary<string, List<Kana>> _kanamap = new Dictionary<string, List<Kana>>();

        public InputAutomatonBuilderKana()
        {
        }


        protected void InsertMap(string s, List<int> kana, string display, System.Collections.BitArray custom )
        {
            if (!_kanamap.ContainsKey(s))
            {
                _kanamap.Add(s, new List<Kana>());
            }
            // The list is copied because the caller's list is cleared on the next line, so one
            // buffer can be reused for every entry.
            _kanamap[s].Add(new Kana(new List<int>(kana), display, custom));
            kana.Clear();
        }


        protected void VectorPushBack(List<int> v, int arg)
        {
            v.Add(arg);
        }

        public override void init(IInputFilter inputMethodCustom)
        {
            base.init(inputMethodCustom);
        }

        public override InputAutomaton Build(string s)
        {
            InputAutomaton ret = new InputAutomaton();

            InputAutomaton current = ret;

            for (int i = 0; i < s.Count(); ++i)
            {
                string c = s.Substring(i, 1);
                c = com.garvilin.Common.Util.JapaneseHelper.Hira2Kana(c);
                c = com.garvilin.Common.Util.JapaneseHelper.Zenkaku2Hankaku(c);
                InputAutomaton next = new InputAutomaton();
                // A character with no map entry leaves current unchanged, so the next character's
                // transitions start from the same state and the unknown one is skipped.
                if (CreateAutomaton(current, c, next, InputCustom.USE_NO_CUSTOM))
                {
                    current = next;
                }
            }
            return ret;
        }

        bool CreateAutomaton(InputAutomaton current, string c, InputAutomaton next,
            System.Collections.BitArray customAdd)
        {
            InputAutomaton cur_back = current;

            if (!_kanamap.ContainsKey(c))
            {
                return false;
            }
            foreach (Kana pattern in _kanamap[c])
            {
                // Every alternative restarts at the character's starting state, so sequences such
                // as [a,b] and [a,c] reuse the intermediate state reached by a.
                current = cur_back;
                for (int n = 0; n < pattern.KanaChar.Count; ++n)
                {
                    // Only the last key of a sequence reaches the shared next state and carries
                    // the display text. Earlier keys lead to intermediate states with an empty
                    // Addstring.
                    if (n + 1 == pattern.KanaChar.Count)
                    {
                        InputAutomaton.Connect connect = new InputAutomaton.Connect();
                        connect.Automaton = next;
                        connect.Custom = pattern.Custom;
                        connect.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(connect.Custom, customAdd);
                        connect.Addstring = pattern.Display;
                        current.SetConnect(pattern.KanaChar[n], connect);
                        current = next;
                    }
                    else
                    {
                        InputAutomaton.Connect connect = current.GetConnect(pattern.KanaChar[n]);
                        if (connect == null)
                        {
                            connect = new InputAutomaton.Connect();
                            connect.Automaton = new InputAutomaton();
                            connect.Custom = pattern.Custom;
                            connect.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(connect.Custom, customAdd);
                            connect.Addstring = "";
                            current.SetConnect(pattern.KanaChar[n], connect);
                            current = connect.Automaton;
                        }
                        else
                        {
                            // A reused intermediate transition keeps its target and gains this
                            // pattern's Custom bits by OR, so it carries the flags of every
                            // sequence passing through it.
                            connect.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(connect.Custom, pattern.Custom);
                            current = connect.Automaton;
                        }
                    }
                }
            }
            // Returns true once the character is in the map, whatever its patterns contain.
            return true;
        }


        public override string GetStringFromKeycode(int keycode)
        {
            string ret = string.Empty;
            foreach (var item in _kanamap)
            {
                // Only the first stored pattern of each entry is checked. It must be a single key
                // equal to keycode, and the entry's character code must be at least 0x100.
                if (item.Value[ 0 ].KanaChar.Count == 1  && item.Value[ 0 ].KanaChar[ 0 ] == keycode && item.Key[ 0 ] >= 0x100)
                {
                    // The first match is taken. A later match replaces it only when its character
                    // falls in one of the two code ranges, so the last such entry enumerated wins.
                    if (ret == "" 
                        || (item.Key[0] >= 12449 && item.Key[0] <= 12534) 
                        || (item.Key[0] >= 12353 && item.Key[0] <= 12438))
                    {
                        ret = com.garvilin.Common.Util.JapaneseHelper.Kana2Hira(item.Key);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Holds one keycode sequence, the text appended when the sequence completes, and its
        /// custom flag bits.
        /// </summary>
        public class Kana
        {
            public List<int> KanaChar { get; set; }
            public string Display { get; set; }
            public System.Collections.BitArray Custom { get; set; }
            
            public Kana(List<int> kana, string display, System.Collections.BitArray custom)
            {
                KanaChar = kana;
                Display = display;
                Custom = custom;
            }
        }
    }
}
