using System.Collections.Generic;
using System.Xml.Linq;

namespace com.garvilin.Common.HTML
{
    /// <summary>
    /// CSSセレクタ
    /// </summary>
    public class CSSSelector
    {
        /// <summary>
        /// 処理系
        /// </summary>
        private List<CSSAutomaton> _automaton = new List<CSSAutomaton>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path"></param>
        public CSSSelector(string path)
        {
            var b = new CSSAutomatonBuilder();

            // The builder turns the selector string into the automaton list, which replaces the
            // empty list set at the field.
            _automaton = b.Build(path);
        }

        /// <summary>
        /// 当てはまるかどうか
        /// </summary>
        /// <param name="element">エレメント</param>
        /// <returns>当てはまるかどうか</returns>
        public bool IsApplied(List<XElement> element)
        {
            return true;
        }
    }
}
