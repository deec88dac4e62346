/*
 * Builds a key-input automaton that types a kana string with romanized keystrokes. The spelling
 * table is filled by subclasses through InsertMap, and init fills two exception sets. Build walks
 * the string one normalized character at a time and calls CreateAutomaton to chain each
 * character's spellings from the current state to a fresh one. It holds back runs of ッ and ン until
 * the following character is known, then revisits each recorded run after the walk to add shortcut
 * edges, such as typing a ッ by repeating the next character's first key. GetStringFromKeycode
 * reads the same table in reverse to label a single key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    public class InputAutomatonBuilderRoman : InputAutomatonBuilder
    {
        /// <summary>
        /// Spellings keyed by a normalized character or character pair, kept in insertion order;
        /// Build takes its n key from the last entry under "ン", so that entry must exist before
        /// Build runs.
        /// </summary>
        protected Dictionary<string, List<Roman>> _kanamap = new Dictionary<string, List<Roman>>();
        /// <summary>
        /// Addstrings that, when they begin the character after a ン, keep Build from adding the
        /// one-n route for that ン.
        /// </summary>
        protected HashSet<string> _nnmap = new HashSet<string>();
        /// <summary>
        /// Characters and Addstrings that keep Build from adding the repeat-the-next-key route for
        /// a ッ; a following character listed here also leaves the final ッ of a run unflagged.
        /// </summary>
        protected HashSet<string> _hatuonmap = new HashSet<string>();
        /// <summary>
        /// One spelling: the key codes pressed in order, the text shown per key, and the option
        /// flags gating it. CreateAutomaton takes one character of Display per key, so Display must
        /// be at least as long as RomanChar or Substring throws.
        /// </summary>
        public class Roman
        {
            public List<int> RomanChar { get; set; }
            public string Display { get; set; }
            public BitArray Custom { get; set; }

            public Roman(List<int> roman, string display, BitArray custom)
            {
                RomanChar = roman;
                Display = display;
                Custom = custom;
            }
        }

        /// <summary>
        /// A run record made during Build. For a ッ, First is the state before it, Second the state
        /// after it and Last the state where the following character starts, with nn set when a ン
        /// follows. For a ン, First is the state after one n and Second the state after the full ン.
        /// </summary>
        private class HatuonInfo
        {
            public InputAutomaton First { get; set; }
            public InputAutomaton Second { get; set; }
            public InputAutomaton Last { get; set; }
            public bool nn { get; set; }
        }

        public InputAutomatonBuilderRoman()
            : base()
        {
        }

        /// <summary>
        /// Walks s left to right with current as the frontier state. sokuonCount and nnCount count
        /// ッ and ン still waiting, because their edges depend on what follows. The hatuon and nn
        /// lists gather records for the two passes after the walk, which can only run once every
        /// following character's edges exist.
        /// </summary>
        public override InputAutomaton Build(string s)
        {
            InputAutomaton top = new InputAutomaton();
            InputAutomaton current = top;
            string cs;
            List<HatuonInfo> nn = new List<HatuonInfo>();
            List<HatuonInfo> hatuon = new List<HatuonInfo>();
            // The indexer throws if "ン" has no entry, and First throws on an empty key list. This
            // one key code serves every n edge built below.
            int nnKey = _kanamap["ン"].Last().RomanChar.First();
            int sokuonCount = 0;
            int nnCount = 0;
            for (int i = 0; i < s.Length; i++)
            {
                cs = s.Substring(i, 1);
                // The lookahead character gets the same two conversions, so both halves of a
                // combined _kanamap lookup use the same form.
                cs = com.garvilin.Common.Util.JapaneseHelper.Hira2Kana(cs);
                cs = com.garvilin.Common.Util.JapaneseHelper.Zenkaku2Hankaku(cs);
                if (cs.Equals("ッ"))
                {
                    // A ン run that ends at a ッ is expanded now. Each ン gets two paths from current
                    // to nn2: n then n (the first flagged USE_NO_XN), or key 223 then n (the first
                    // flagged USE_XN). Only the last ン's states are recorded for the one-n pass.
                    if (nnCount != 0)
                    {
                        InputAutomaton first = new InputAutomaton();
                        InputAutomaton nn2 = new InputAutomaton();
                        InputAutomaton second = new InputAutomaton();
                        for (int j = 0; j < nnCount; j++)
                        {
                            first = new InputAutomaton();
                            current.SetConnect(nnKey, new InputAutomaton.Connect{ Automaton = first, Custom = RomanCustom.USE_NO_XN, Addstring = "n"});
                            nn2 = new InputAutomaton();
                            first.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = nn2, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                            second = new InputAutomaton();
                            current.SetConnect(223, new InputAutomaton.Connect { Automaton = second, Custom = RomanCustom.USE_XN, Addstring = "x" });
                            second.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = nn2, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                            current = nn2;
                        }
                        nn.Add(new HatuonInfo { First = first, Second = nn2 });
                        nnCount = 0;
                    }
                    // The ッ itself adds no edges until the following character decides how it is
                    // spelled.
                    sokuonCount++;
                }
                else if (cs == "ン")
                {
                    // A ッ run that ends at a ン is chained from current. Each ッ except the last is
                    // flagged USE_SMALL; the last one is unflagged and lands on before, where the
                    // ン expansion will start. The records carry nn = true, so the post pass adds
                    // only shared-key edges, flagged USE_XN.
                    if (sokuonCount != 0)
                    {
                        InputAutomaton before = new InputAutomaton();
                        InputAutomaton beg = current;
                        for (int j = 0; j < sokuonCount; j++)
                        {
                            InputAutomaton next;
                            if (j == sokuonCount - 1)
                            {
                                next = before;
                                hatuon.Add(new HatuonInfo { First = beg, Second = next, Last = before, nn = true });
                                CreateAutomaton(beg, "ッ", next, InputCustom.USE_NO_CUSTOM);
                                beg = next;
                            }
                            else
                            {
                                next = new InputAutomaton();
                                hatuon.Add(new HatuonInfo { First = beg, Second = next, Last = before, nn = true });
                                CreateAutomaton(beg, "ッ", next, RomanCustom.USE_SMALL);
                                beg = next;
                            }
                            current = next;
                        }
                        sokuonCount = 0;
                    }
                    // No edges yet; the ン is expanded when the next ッ, ordinary character or end
                    // of string arrives.
                    nnCount++;
                }
                else
                {
                    // next is the state after this character in all three branches; current moves
                    // to it once the branch finishes.
                    InputAutomaton next = new InputAutomaton();
                    // A ッ run before an ordinary character is chained from current, and the last ッ
                    // lands on before, where the character's own spellings start. For example,
                    // with "ッカ" and one pending ッ, ッ's spellings run from current to before and
                    // カ's from before to next; the post pass then lets カ's first key typed at
                    // current also reach before.
                    if (sokuonCount != 0)
                    {
                        InputAutomaton before = new InputAutomaton();
                        InputAutomaton beg = current;
                        for (int j = 0; j < sokuonCount; j++)
                        {
                            InputAutomaton next2;
                            if (j == sokuonCount - 1)
                            {
                                next2 = before;
                                hatuon.Add(new HatuonInfo { First = beg, Second = next2, Last = before, nn = false });
                                // The last ッ is left unflagged only when cs is in _hatuonmap;
                                // otherwise it is USE_SMALL like the others in the run.
                                if (!_hatuonmap.Contains(cs))
                                {
                                    CreateAutomaton(beg, "ッ", next2, RomanCustom.USE_SMALL);
                                    beg = next2;
                                }
                                else
                                {
                                    CreateAutomaton(beg, "ッ", next2, InputCustom.USE_NO_CUSTOM);
                                    beg = next2;
                                }
                            }
                            else
                            {
                                next2 = new InputAutomaton();
                                hatuon.Add(new HatuonInfo { First = beg, Second = next2, Last = before, nn = false });
                                CreateAutomaton(beg, "ッ", next2, RomanCustom.USE_SMALL);
                                beg = next2;
                            }
                        }
                        // Lookahead: if cs plus the following character is itself a _kanamap key,
                        // both are consumed (i++). The pair gets two routes to next: the parts one
                        // after another through newinput, flagged USE_SMALL, and the joined
                        // spelling, flagged USE_NO_SMALL. With "キャ" in the table, s = "きゃ" gets
                        // both routes and the loop skips the ャ.
                        BitArray flag = InputCustom.USE_NO_CUSTOM;
                        string str = cs;
                        if (i + 1 != s.Length)
                        {
                            string next2s = s.Substring(i+1, 1);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Hira2Kana(next2s);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Zenkaku2Hankaku(next2s);
                            if (_kanamap.ContainsKey(str + next2s))
                            {
                                i++;
                                InputAutomaton newinput = new InputAutomaton();
                                CreateAutomaton(before, cs, newinput, RomanCustom.USE_SMALL);
                                CreateAutomaton(newinput, next2s, next, RomanCustom.USE_SMALL);
                                cs = str + next2s;
                                flag = RomanCustom.USE_NO_SMALL;
                            }
                        }
                        CreateAutomaton(before, cs, next, flag);
                        sokuonCount = 0;
                    }
                    else if (nnCount != 0)
                    {
                        InputAutomaton first = new InputAutomaton();
                        InputAutomaton second = new InputAutomaton();
                        InputAutomaton third = new InputAutomaton();
                        for (int j = 0; j < nnCount; j++)
                        {
                            first = new InputAutomaton();
                            current.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = first, Custom = RomanCustom.USE_NO_XN, Addstring = "n"});
                            second = new InputAutomaton();
                            first.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = second, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                            third = new InputAutomaton();
                            current.SetConnect(223, new InputAutomaton.Connect { Automaton = third, Custom = RomanCustom.USE_XN, Addstring = "x" });
                            third.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = second, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                            current = second;
                        }
                        nn.Add(new HatuonInfo { First = first, Second = second });
                        BitArray flag = InputCustom.USE_NO_CUSTOM;
                        string str = cs;
                        if (i + 1 != s.Length)
                        {
                            string next2s = s.Substring(i+1, 1);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Hira2Kana(next2s);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Zenkaku2Hankaku(next2s);
                            if (_kanamap.ContainsKey(str + next2s))
                            {
                                i++;
                                InputAutomaton newinput = new InputAutomaton();
                                CreateAutomaton(second, cs, newinput, RomanCustom.USE_SMALL);
                                CreateAutomaton(newinput, next2s, next, RomanCustom.USE_SMALL);
                                cs = str + next2s;
                                flag = RomanCustom.USE_NO_SMALL;
                            }
                        }
                        // current equals second here, because the loop left it there.
                        CreateAutomaton(current, cs, next, flag);
                        nnCount = 0;
                    }
                    else
                    {
                        // Nothing pending: only the lookahead pairing applies, and everything is
                        // built from current.
                        BitArray flag = InputCustom.USE_NO_CUSTOM;
                        string str = cs;
                        if (i + 1 != s.Length)
                        {
                            string next2s = s.Substring(i+1, 1);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Hira2Kana(next2s);
                            next2s = com.garvilin.Common.Util.JapaneseHelper.Zenkaku2Hankaku(next2s);
                            if (_kanamap.ContainsKey(str + next2s))
                            {
                                i++;
                                InputAutomaton newinput = new InputAutomaton();
                                CreateAutomaton(current, cs, newinput, RomanCustom.USE_SMALL);
                                CreateAutomaton(newinput, next2s, next, RomanCustom.USE_SMALL);
                                cs = str + next2s;
                                flag = RomanCustom.USE_NO_SMALL;
                            }
                        }
                        CreateAutomaton(current, cs, next, flag);
                    }
                    current = next;
                }
            }
            // Runs still pending at the end get no records. A trailing ッ gets only its plain
            // unflagged spellings, with no repeat-key route. A trailing ン gets both the n,n and
            // 223,n paths, but a single n never finishes the string.
            if (sokuonCount != 0)
            {
                for (int j = 0; j < sokuonCount; j++)
                {
                    InputAutomaton next = new InputAutomaton();
                    CreateAutomaton(current, "ッ", next, InputCustom.USE_NO_CUSTOM);
                    current = next;
                }
            }
            if (nnCount != 0)
            {
                for (int j = 0; j < nnCount; j++)
                {
                    InputAutomaton first = new InputAutomaton();
                    current.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = first, Custom = RomanCustom.USE_NO_XN, Addstring = "n" });
                    InputAutomaton second = new InputAutomaton();
                    first.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = second, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                    InputAutomaton third = new InputAutomaton();
                    current.SetConnect(223, new InputAutomaton.Connect { Automaton = third, Custom = RomanCustom.USE_XN, Addstring = "x" });
                    third.SetConnect(nnKey, new InputAutomaton.Connect { Automaton = second, Custom = InputCustom.USE_NO_CUSTOM, Addstring = "n" });
                    current = second;
                }
            }
            // ッ pass, part one. For each key leaving Second on which First also has an edge,
            // meaning a ッ spelling and the next character start with the same key, an edge on that
            // key is added from the state First's edge leads to, going to Second's target. A
            // second press of that key then continues into the next character; the edge carries
            // USE_XN when a ン follows.
            foreach (var x in hatuon)
            {
                foreach (var y in x.Second.GetConnect())
                {
                    if (x.First.GetConnect().ContainsKey(y.Key))
                    {
                        InputAutomaton newinput = x.First.GetConnect()[y.Key].Automaton;
                        InputAutomaton.Connect c = new InputAutomaton.Connect
                        {
                            Automaton = y.Value.Automaton,
                            Addstring = y.Value.Addstring,
                            Custom = x.nn ? RomanCustom.USE_XN : InputCustom.USE_NO_CUSTOM
                        };
                        newinput.SetConnect(y.Key, c);
                    }
                }
                // ッ pass, part two, only for ッ before an ordinary character. Each key leaving
                // Last, unless its Addstring is in _hatuonmap, gets an edge from First straight to
                // Second flagged USE_NO_SMALL. Pressing the next character's first key once then
                // stands for the ッ, and the key is pressed again for the character; in a longer
                // run each ッ can be typed this way in turn.
                if (!x.nn)
                {
                    foreach (var y in x.Last.GetConnect())
                    {
                        string str = "";
                        str += y.Value.Addstring;
                        if (!_hatuonmap.Contains(str))
                        {
                            InputAutomaton.Connect c = new InputAutomaton.Connect
                            {
                                Automaton = x.Second,
                                Addstring = y.Value.Addstring,
                                Custom = RomanCustom.USE_NO_SMALL
                            };
                            x.First.SetConnect(y.Key, c);
                        }
                    }
                }
            }
            // ン pass. Each edge leaving Second (the next character's first keys) whose Addstring
            // is not in _nnmap is copied onto First, combined with USE_NO_NN, so one n can end the
            // ン; the n edge from First to Second is then combined with USE_NN. For example, if the
            // next character starts with "a", no copy is made and nn or 223,n is required.
            foreach (var x in nn)
            {
                foreach (var y in x.Second.GetConnect())
                {
                    string str = string.Empty;
                    str += y.Value.Addstring;
                    if (!_nnmap.Contains(str))
                    {
                        InputAutomaton.Connect c = new InputAutomaton.Connect
                        {
                            Automaton = y.Value.Automaton,
                            Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(y.Value.Custom, RomanCustom.USE_NO_NN),
                            Addstring = y.Value.Addstring
                        };
                        x.First.SetConnect(y.Key, c);
                        x.First.GetConnect(nnKey).Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(x.First.GetConnect(nnKey).Custom, RomanCustom.USE_NN);
                    }
                }
            }
            return top;
        }
        /// <summary>
        /// Appends a spelling for s and creates its list on first use. A copy of roman is stored
        /// and the caller's list is cleared, so one scratch list filled through VectorPushBack can
        /// be passed for entry after entry.
        /// </summary>
        protected void InsertMap(string s, List<int> roman, string display, BitArray custom)
        {
            if (!_kanamap.ContainsKey(s))
            {
                _kanamap.Add(s, new List<Roman>());
            }
            _kanamap[s].Add(new Roman(new List<int>(roman), display, custom));
            roman.Clear();
        }
        protected void VectorPushBack(List<int> v, int arg)
        {
            v.Add(arg);
        }
        /// <summary>
        /// Runs the base init, then fills the two exception sets, which only Build reads: _nnmap in
        /// the ン pass and _hatuonmap in the ッ handling. A repeated call adds nothing new, since
        /// both are sets.
        /// </summary>
        public override void init(IInputFilter inputMethodCustom)
        {
            base.init(inputMethodCustom);
            _nnmap.Add("ア");
            _nnmap.Add("イ");
            _nnmap.Add("ウ");
            _nnmap.Add("エ");
            _nnmap.Add("オ");
            _nnmap.Add("ヤ");
            _nnmap.Add("ユ");
            _nnmap.Add("ヨ");
            _nnmap.Add("ナ");
            _nnmap.Add("ニ");
            _nnmap.Add("ヌ");
            _nnmap.Add("ネ");
            _nnmap.Add("ノ");
            _nnmap.Add("ン");
            _nnmap.Add("a");
            _nnmap.Add("i");
            _nnmap.Add("u");
            _nnmap.Add("e");
            _nnmap.Add("o");
            _nnmap.Add("n");
            _nnmap.Add("y");

            // Holds kana, vowels, n, digits and punctuation, mostly in both full-width and
            // half-width form, because it is compared against both normalized characters and
            // per-key Addstrings.
            _hatuonmap.Add("ア");
            _hatuonmap.Add("イ");
            _hatuonmap.Add("ウ");
            _hatuonmap.Add("エ");
            _hatuonmap.Add("オ");
            _hatuonmap.Add("ナ");
            _hatuonmap.Add("ニ");
            _hatuonmap.Add("ヌ");
            _hatuonmap.Add("ネ");
            _hatuonmap.Add("ノ");
            _hatuonmap.Add("ン");
            _hatuonmap.Add("a");
            _hatuonmap.Add("i");
            _hatuonmap.Add("u");
            _hatuonmap.Add("e");
            _hatuonmap.Add("o");
            _hatuonmap.Add("n");
            _hatuonmap.Add("1");
            _hatuonmap.Add("2");
            _hatuonmap.Add("3");
            _hatuonmap.Add("4");
            _hatuonmap.Add("5");
            _hatuonmap.Add("6");
            _hatuonmap.Add("7");
            _hatuonmap.Add("8");
            _hatuonmap.Add("9");
            _hatuonmap.Add("0");
            _hatuonmap.Add("！");
            _hatuonmap.Add("!");
            _hatuonmap.Add("”");
            _hatuonmap.Add("\"");
            _hatuonmap.Add("＃");
            _hatuonmap.Add("#");
            _hatuonmap.Add("＄");
            _hatuonmap.Add("$");
            _hatuonmap.Add("％");
            _hatuonmap.Add("%");
            _hatuonmap.Add("＆");
            _hatuonmap.Add("&");
            _hatuonmap.Add("’");
            _hatuonmap.Add("'");
            _hatuonmap.Add("（");
            _hatuonmap.Add("(");
            _hatuonmap.Add("）");
            _hatuonmap.Add(")");
            _hatuonmap.Add("～");
            _hatuonmap.Add("~");
            _hatuonmap.Add("＝");
            _hatuonmap.Add("=");
            _hatuonmap.Add("－");
            _hatuonmap.Add("-");
            _hatuonmap.Add("～");
            _hatuonmap.Add("~");
            _hatuonmap.Add("＾");
            _hatuonmap.Add("^");
            _hatuonmap.Add("｜");
            _hatuonmap.Add("|");
            _hatuonmap.Add("￥");
            _hatuonmap.Add("\\");
            _hatuonmap.Add("｀");
            _hatuonmap.Add("`");
            _hatuonmap.Add("＠");
            _hatuonmap.Add("@");
            _hatuonmap.Add("「");
            _hatuonmap.Add("［");
            _hatuonmap.Add("[");
            _hatuonmap.Add("｛");
            _hatuonmap.Add("{");
            _hatuonmap.Add("」");
            _hatuonmap.Add("］");
            _hatuonmap.Add("]");
            _hatuonmap.Add("｝");
            _hatuonmap.Add("}");
            _hatuonmap.Add("；");
            _hatuonmap.Add(";");
            _hatuonmap.Add("＋");
            _hatuonmap.Add("+");
            _hatuonmap.Add("：");
            _hatuonmap.Add(":");
            _hatuonmap.Add("＊");
            _hatuonmap.Add("*");
            _hatuonmap.Add("，");
            _hatuonmap.Add("、");
            _hatuonmap.Add(",");
            _hatuonmap.Add("＜");
            _hatuonmap.Add("<");
            _hatuonmap.Add("＞");
            _hatuonmap.Add(">");
            _hatuonmap.Add("。");
            _hatuonmap.Add("．");
            _hatuonmap.Add(".");
            _hatuonmap.Add("・");
            _hatuonmap.Add("…");
            _hatuonmap.Add("／");
            _hatuonmap.Add("/");
            _hatuonmap.Add("？");
            _hatuonmap.Add("?");
            _hatuonmap.Add("＿");
            _hatuonmap.Add("_");
        }
        /// <summary>
        /// Adds every spelling of c as a key path from current to next, with customAdd merged into
        /// the flags of the edges it creates.
        /// </summary>
        protected void CreateAutomaton(InputAutomaton current, string c, InputAutomaton next, BitArray customAdd)
        {
            InputAutomaton topcurrent = current;
            // A character with no _kanamap entry adds no edges, so next stays unreachable from
            // current.
            if (!_kanamap.ContainsKey(c))
            {
                return;
            }
            // Each spelling restarts at topcurrent, so the spellings branch from one state and
            // rejoin at next.
            foreach (var s in _kanamap[c])
            {
                current = topcurrent;
                for (int j = 0; j < s.RomanChar.Count; j++)
                {
                    // The last key always points at next; SetConnect is given a fresh Connect for
                    // that key, whatever edge was there before.
                    if (j + 1 == s.RomanChar.Count)
                    {
                        InputAutomaton.Connect b = new InputAutomaton.Connect
                        {
                            Automaton = next,
                            Custom = s.Custom
                        };
                        b.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(b.Custom, customAdd);
                        b.Addstring = s.Display.Substring(j, 1);
                        current.SetConnect(s.RomanChar[j], b);
                        current = next;
                    }
                    else
                    {
                        // Earlier keys reuse an existing edge when there is one, so spellings that
                        // share a prefix share states; customAdd reaches only newly created edges.
                        InputAutomaton.Connect v = current.GetConnect(s.RomanChar[j]);
                        if (v == null)
                        {
                            v = new InputAutomaton.Connect{ 
                                Automaton = new InputAutomaton(),
                                Custom = s.Custom
                            };
                            v.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(v.Custom, customAdd);
                            v.Addstring = s.Display.Substring(j, 1);
                            current.SetConnect(s.RomanChar[j], v);
                            current = v.Automaton;
                        }
                        else
                        {
                            // A reused edge merges this spelling's flags. On the first key
                            // AdjustCustom then drops variant pairs, and both small flags are
                            // always masked, so a shared prefix is not gated by one spelling's
                            // small-kana choice. For example, two spellings of one kana that start
                            // with the same key share that first edge.
                            v.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyOr(v.Custom, s.Custom);
                            if (j == 0)
                            {
                                v.Custom = AdjustCustom(v.Custom);
                            }
                            v.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(v.Custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_SMALL));
                            v.Custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(v.Custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_SMALL));
                            current = v.Automaton;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Masks out the SH, TS, YIE, VY, QW, FY and JY flag pairs in every case, and the CH and CY
        /// pairs only when both the USE and USE_NO flag of the pair are set. A lone CH or CY flag
        /// survives.
        /// </summary>
        protected BitArray AdjustCustom(BitArray custom)
        {
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_SH));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_SH));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_TS));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_TS));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_YIE));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_YIE));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_VY));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_VY));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_QW));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_QW));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_FY));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_FY));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_JY));
            custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_JY));
            // Any set bit in the intersection means the flag is present in custom.
            if (com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, RomanCustom.USE_CH).Cast<bool>().Any(x => x))
            {
                if (com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, RomanCustom.USE_NO_CH).Cast<bool>().Any(x => x))
                {
                    custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_CH));
                    custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_CH));
                }
            }
            if (com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, RomanCustom.USE_CY).Cast<bool>().Any(x => x))
            {
                if (com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, RomanCustom.USE_NO_CY).Cast<bool>().Any(x => x))
                {
                    custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_CY));
                    custom = com.garvilin.Common.Util.BitArrayHelper.CopyAnd(custom, com.garvilin.Common.Util.BitArrayHelper.CopyNot(RomanCustom.USE_NO_CY));
                }
            }
            return custom;
        }

        /// <summary>
        /// Returns the _kanamap key whose first spelling is exactly the one key keycode, skipping
        /// keys whose first character's code lies in 12353–12438 or 12449–12534. When several keys
        /// match, the last one enumerated wins; when none matches, the result is the empty string.
        /// </summary>
        public override string GetStringFromKeycode(int keycode)
        {
            string c = string.Empty;
            foreach (var item in _kanamap)
            {
                if (item.Value[0].RomanChar.Count == 1 && item.Value[0].RomanChar[0] == keycode)
                {
                    if (item.Key[0] < 12449 || item.Key[0] > 12534)
                    {
                        if (item.Key[0] < 12353 || item.Key[0] > 12438)
                        {
                            c = item.Key;
                        }
                    }
                }
            }
            return c;
        }
    }
}
