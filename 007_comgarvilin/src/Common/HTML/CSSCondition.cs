/*
 * Tests one XML element against one selector step. The element name must equal ElementName
 * ignoring case, unless Any is set or the name is "*". Every listed attribute must exist and,
 * unless its value is "*", must equal that value ignoring case. Every listed class and ID must
 * appear among the space-separated tokens of the element's class and id attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace com.garvilin.Common.HTML
{
    public class CSSCondition
    {
        /// <summary>
        /// ALL also serves as the "any value" marker in Attributes.
        /// </summary>
        public static string ALL = "*";     // すべてにマッチする正規表現的な
        public static string CHILD = ">";   // 子要素
        public static string SIBLING = "+"; // 兄弟要素

        /// <summary>
        /// Any skips only the name test; the self-loop conditions built with it have empty lists,
        /// so they match every element.
        /// </summary>
        public bool Any { get; set; } = false;
        public string ElementName { get; set; } = null;
        public List<string> Classes { get; set; }
        public List<string> IDs { get; set; }
        public Dictionary<string, string> Attributes { get; set; }

        public CSSCondition()
        {
            Classes = new List<string>();
            IDs = new List<string>();
            Attributes = new Dictionary<string, string>();
        }

        public bool IsMatch(XElement element)
        {
            // 要素か* (全部)です
            if (!Any && ElementName != ALL && !String.Equals(ElementName, element.Name.LocalName, StringComparison.OrdinalIgnoreCase))
                return false;

            // たぶん、要素が持っている属性
            foreach (KeyValuePair<string, string> condition in Attributes)
            {
                // Attribute names are compared by local name only, so namespaces are ignored; only
                // the first match is used for the value check.
                IEnumerable<XAttribute> result = element.Attributes().Where(x => String.Equals(x.Name.LocalName, condition.Key, StringComparison.OrdinalIgnoreCase));
                // 要素が持ってない属性を参照した
                if (result.Count() == 0) return false;
                // 値が違う
                if (condition.Value != ALL && !result.First().Value.Equals(condition.Value, StringComparison.OrdinalIgnoreCase)) return false;
            }

            // Classes要素か*だったら
            string[] classes = ((string)element.Attributes().Where(x => String.Equals(x.Name.LocalName, "class", StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? "").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // A missing class attribute becomes an empty array, so any required class then fails;
            // only spaces split tokens, not tabs.
            foreach (string condition in Classes)
            {
                if (classes.Where(x => String.Equals(x, condition, StringComparison.OrdinalIgnoreCase)).Count() == 0)
                    return false;
            }

            // IDs要素か*だったら
            string[] ids = ((string)element.Attributes().Where(x => String.Equals(x.Name.LocalName, "id", StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? "").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string condition in IDs)
            {
                if (ids.Where(x => String.Equals(x, condition, StringComparison.OrdinalIgnoreCase)).Count() == 0)
                    return false;
            }

            return true;
        }
    }
}
