/*
 * Builds the romaji-mode display string by walking the automaton from top to an accepting state.
 * Each step appends the Addstring of one chosen outgoing edge. Edges are picked by a fixed
 * priority against the RomanCustom flags in custom. An edge whose custom bits fully match comes
 * first. Next is an edge flagged USE_SMALL or USE_NO_SMALL whose flag custom also holds, then an
 * edge with neither flag. Last is an edge that matches once those two flags are masked out, and
 * otherwise the first edge. pos and first work as in the kana builder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.plugin.input;
namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// オートマトンから現在の履歴まで遡り、出力文字列を構成
    /// ローマ字入力モードで使用
    /// </summary>
    public class InputStringBuilderRoman : InputStringBuilder
    {

        public override string build(InputAutomaton top, InputAutomaton current, ref int pos, InputCustom custom, ref int first)
        {
            StringBuilder sb = new StringBuilder();
            pos = 0;

            InputAutomaton automaton = top;
            while (!automaton.IsAccept())
            {
                // 追加の条件が一致するならそれを一番優先
                int select = 0;
                string str = "";
                foreach (KeyValuePair<int, InputAutomaton.Connect> pair in automaton.GetConnect())
                {
                    if (custom.IsCustom(pair.Value.Custom))
                    {
                        select = pair.Key;
                        str = pair.Value.Addstring;
                        break;
                    }
                }

                // 小文字の方を二番目に優先
                if (select == 0)
                {
                    foreach (KeyValuePair<int, InputAutomaton.Connect> pair in automaton.GetConnect())
                    {
                        if (BitArrayHelper.CopyAnd(pair.Value.Custom, RomanCustom.USE_SMALL).Cast<bool>().Any(x => x))
                        {
                            if (custom.IsCustom(RomanCustom.USE_SMALL))
                            {
                                select = pair.Key;
                                str = pair.Value.Addstring;
                                break;
                            }
                        }

                        if (BitArrayHelper.CopyAnd(pair.Value.Custom, RomanCustom.USE_NO_SMALL).Cast<bool>().Any(x => x))
                        {
                            if (custom.IsCustom(RomanCustom.USE_NO_SMALL))
                            {
                                select = pair.Key;
                                str = pair.Value.Addstring;
                                break;
                            }
                        }
                    }
                }

                // 条件がないものを三番目に優先
                if (select == 0)
                {
                    foreach (KeyValuePair<int, InputAutomaton.Connect> pair in automaton.GetConnect())
                    {
                        if (!BitArrayHelper.CopyAnd(pair.Value.Custom, RomanCustom.USE_SMALL).Cast<bool>().Any(x => x))
                        {
                            if (!BitArrayHelper.CopyAnd(pair.Value.Custom, RomanCustom.USE_NO_SMALL).Cast<bool>().Any(x => x))
                            {
                                select = pair.Key;
                                str = pair.Value.Addstring;
                                break;
                            }
                        }
                    }
                }

                // 大文字小文字で関係ないものを四番目に優先
                if (select == 0)
                {
                    foreach (KeyValuePair<int, InputAutomaton.Connect> pair in automaton.GetConnect())
                    {
                        BitArray array =  BitArrayHelper.CopyOr(RomanCustom.USE_SMALL, RomanCustom.USE_NO_SMALL);
                        array = BitArrayHelper.CopyNot(array);
                        array = BitArrayHelper.CopyAnd(pair.Value.Custom, array);
                        if (custom.IsCustom(array))
                        {
                            select = pair.Key;
                            str = pair.Value.Addstring;
                            break;
                        }
                    }
                }

                // どれも一致しないなら適当に
                if (select == 0)
                {
                    select = automaton.GetConnect().First().Key;
                    str = automaton.GetConnect().First().Value.Addstring;
                }

                // A first value other than -1 receives the key chosen at the top state, and the
                // method returns an empty string with pos 0.
                if (first != -1)
                {
                    first = select;
                    break;
                }

                bool matched = false;
                sb.Append(str);
                // Input receives a fresh RomanCustom copy, so whatever Input does to the state it
                // is given does not reach the caller's custom. The same original flags are then
                // used for every step.
                InputCustom copy = new RomanCustom();
                custom.CopyTo(copy);
                automaton = automaton.Input(select, ref matched, copy);

                // pos is set to the text length at the moment the walk arrives at current, placing
                // the cursor just after the text for the edge that led there.
                if (current == automaton)
                {
                    pos = sb.Length;
                }
            }
            return sb.ToString();
        }



    }
}
