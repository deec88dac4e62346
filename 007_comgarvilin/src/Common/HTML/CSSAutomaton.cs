/*
 * One state of a selector automaton: Input returns the connection for the first stored condition
 * that matches the element, or null when none does. IsAccept marks the final state.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace com.garvilin.Common.HTML
{
    public class CSSAutomaton
    {
        public bool IsAccept { get; set; } = false;
        private Dictionary<CSSCondition, CSSConnection> _connect = new Dictionary<CSSCondition, CSSConnection>();
        public void SetConnect(CSSCondition condition, CSSConnection connection)
        {
            // Conditions are compared by reference, so each newly built CSSCondition gets its own
            // entry.
            _connect.Add(condition, connection);
        }
        public CSSConnection Input(XElement element)
        {
            foreach (KeyValuePair<CSSCondition, CSSConnection> conditon in _connect)
            {
                if (conditon.Key.IsMatch(element)) return conditon.Value;
            }
            return null;
        }
    }
}
