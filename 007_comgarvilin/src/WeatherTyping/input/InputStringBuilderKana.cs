/*
 * Builds the kana-mode display string by walking the automaton from top until it reaches an
 * accepting state. Each step appends the chosen connection's Addstring. The edge taken is the one
 * whose target is the current state, if there is one, and otherwise the first edge. pos becomes
 * the string length at the point where the walk reaches current. A first value other than -1 only
 * records the first edge's key and returns before anything is appended.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.WeatherTyping.plugin.input;
namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// オートマトンから現在の履歴まで遡り、出力文字列を構成
    /// かな入力モードで使用
    /// </summary>
    public class InputStringBuilderKana : InputStringBuilder
    {

        /// <summary>
        /// 文字列を作る
        /// </summary>
        /// <param name="top">一番上のオートマトン</param>
        /// <param name="current">現在のオートマトン</param>
        /// <param name="pos">現在の文字列の位置（正確でないかもしれない）</param>
        /// <param name="custom">追加の状態</param>
        /// <param name="first">一番最初のIDを入れる</param>
        /// <returns>文字列</returns>
        public override string build(InputAutomaton top, InputAutomaton current, ref int pos, InputCustom custom, ref int first)
        {
            StringBuilder sb = new StringBuilder();
            pos = 0;

            InputAutomaton automaton = top;
            while (!automaton.IsAccept())
            {
                // current に今の入力が格納されているので、連続しているカーソル位置がわかる
                bool equal = false;
                // Probes every outgoing edge; if several lead to current, the last one found is
                // kept because the loop does not break.
                KeyValuePair<int, InputAutomaton.Connect> instance = new KeyValuePair<int, InputAutomaton.Connect>();
                foreach (KeyValuePair<int, InputAutomaton.Connect> pair in automaton.GetConnect())
                {
                    int id = pair.Key;
                    bool probeMatched = false;
                    InputAutomaton next = automaton.Input(id, ref probeMatched, custom);
                    if (current == next)
                    {
                        instance = pair;
                        equal = true;
                    }
                }

                if (!equal)
                {
                    // No edge leads to current, so the first connection is followed; GetConnect
                    // must not be empty here, or First throws.
                    instance = automaton.GetConnect().First();
                }

                int select = instance.Key;
                string str = instance.Value.Addstring;

                // When first arrives as anything but -1, the first chosen key is stored in it and
                // the walk stops, so the returned string is empty and pos stays 0.
                if (first != -1)
                {
                    first = select;
                    break;
                }

                bool matched = false;
                sb.Append(str);
                automaton = automaton.Input(select, ref matched, custom);
                // もし、 next が current と一緒なら、current の手前にカーソルを合わせる
                if (current == automaton)
                {
                    // Records the cursor just after the text appended up to current. If current is
                    // reached twice, the later length wins.
                    pos = sb.Length;
                }
            }
            return sb.ToString();
        }
    }
}
