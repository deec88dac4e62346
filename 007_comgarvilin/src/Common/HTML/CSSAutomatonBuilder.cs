/*
 * Compiles selector text into automata, one per comma-separated selector. Each space-separated
 * part adds a state whose condition leads to a new state, and the state left at the end accepts.
 * The ">" and "+" parts add no state; they only set flags that affect the part after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.garvilin.Common.HTML
{
    public class CSSAutomatonBuilder
    {
        /// <summary>
        /// Reads a run of characters up to the next '.', '#' or '['; in "div.note" it takes "div".
        /// </summary>
        static Regex _nameRE = new Regex(@"[^\.#\[]+");
        public List<CSSAutomaton> Build(string s)
        {
            List<CSSAutomaton> l = new List<CSSAutomaton>();
            // "h1, h2" splits into "h1" and "h2"; spaces before a comma remain but are dropped by
            // the space split below.
            string[] singles = Regex.Split(s, ", *");
            foreach (string se in singles)
            {
                l.Add(BuildSelector(se));
            }
            return l;
        }
        private CSSAutomaton BuildSelector(string s)
        {
            CSSAutomaton m = new CSSAutomaton();
            CSSAutomaton initial = m;
            bool alreadySet_any = false;
            bool alreadySet_child = false;
            bool alreadySet_sibling = false;
            // Only single spaces separate parts, so ">" and "+" count as combinators only when
            // written with spaces around them.
            string[] elements = s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string elem in elements)
            {
                if (elem.Equals(CSSCondition.CHILD))
                {
                    alreadySet_child = true;
                    continue;
                }
                if (elem.Equals(CSSCondition.SIBLING))
                {
                    alreadySet_sibling = true;
                    continue;
                }
                int pos = 0;
                CSSAutomaton next = new CSSAutomaton();
                CSSCondition cond = new CSSCondition()
                {
                    Any = false
                };
                CSSConnection con = new CSSConnection()
                {
                    Next = next,
                };
                //要素名、'*(すべてに一致するやつ)','.(class)','#(id)'
                if (elem[pos] == CSSCondition.ALL[0] || elem[pos] == '.' || elem[pos] == '#')
                {
                    cond.ElementName = CSSCondition.ALL;
                    con.Specificity = 0;
                    alreadySet_any = true;
                }
                //要素名だったら、
                Match elementname = _nameRE.Match(elem, pos);
                if (elementname.Success && elementname.Index == pos)
                {
                    cond.ElementName = elementname.Value;
                    con.Specificity = 1;
                    pos += elementname.Value.Count();
                }

                // Only one class, ID or attribute is read per part; "a.b.c" gets element "a" and
                // class "b", and ".c" is ignored.
                if (elem.Length > pos)
                {
                    if (elem[pos] == '.')
                    {
                        pos++;
                        //.の次の文字列、たぶんclassの名前
                        Match m_name = _nameRE.Match(elem, pos);
                        if (m_name.Success && m_name.Index == pos)
                        {
                            cond.Classes.Add(m_name.Value);
                            // Specificity is replaced, not added: "p.x" and ".x" both get 11, and
                            // "p#y" gets 100.
                            con.Specificity = 11;
                            pos += m_name.Value.Count();
                        }
                    }
                    else if (elem[pos] == '#')
                    {
                        pos++;
                        //#の次の文字列、たぶんID
                        Match id = _nameRE.Match(elem, pos);
                        if (id.Success && id.Index == pos)
                        {
                            cond.IDs.Add(id.Value);
                            con.Specificity = 100;
                            pos += id.Value.Count();
                        }
                    }
                    else if (elem[pos] == '[')//属性とかも？
                    {
                        pos++;
                        Match name = _nameRE.Match(elem, pos);
                        string val = CSSCondition.ALL;
                        if (name.Success && name.Index == pos)
                        {
                            pos += name.Value.Count();

                            if (elem.Length > pos && elem[pos] == '=')
                            {
                                //分からん
                                Match m_val = _nameRE.Match(elem, pos);
                                if (m_val.Success && m_val.Index == pos)
                                {
                                    pos += m_val.Value.Count();
                                    val = m_val.Value;
                                }
                            }
                            cond.Attributes.Add(name.Value, val);
                            con.Specificity = 11;
                        }
                    }
                }
                // The self-loop below is added after this condition; since Input tries conditions
                // in stored order, the real condition is tried first.
                m.SetConnect(cond, con);
                // Unless this part starts with "*", "." or "#" or follows ">" or "+", a self-loop
                // lets this state pass over elements that do not match. The flags are cleared
                // after each part.
                if (!alreadySet_sibling && !alreadySet_any && !alreadySet_child)
                {
                    m.SetConnect(new CSSCondition() { Any = true },
                        new CSSConnection()
                        {
                            Specificity = 0,
                            Next = m,       //自分自身への遷移
                        });
                }
                alreadySet_any = false;
                alreadySet_child = false;
                alreadySet_sibling = false;
                // Example: "div p" builds s0 (div -> s1, any -> s0), then s1 (p -> s2, any -> s1),
                // and finally s2, which accepts.
                m = next;
            }
            // An empty selector gives an initial state that accepts at once and has no
            // transitions.
            m.IsAccept = true;
            return initial;
        }
    }
}
