/*
 * Parses stylesheet text into two tables: raw at-rule text keyed by rule name, and selectors
 * mapped to CSSRule objects filled with property/value pairs. LoadCSS reads the whole stream into
 * _contents and resets the shared cursor _pos before ParseCSS walks it. The private readers below
 * form a recursive-descent parser over that one cursor. Each reader starts at _pos, consumes its
 * token and usually any whitespace or comments after it, then leaves _pos on the next unread
 * character. Malformed or truncated input ends in a FormatException, often from ReadCharacter
 * running past the end.
 */
using com.garvilin.Common.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace com.garvilin.Common.HTML
{
    public class CSS
    {
        //CSS2.1特殊字列正規表現
        static Regex _identRE = new Regex(@"[-]?([_a-zA-Z]|[^\u0000-\u00ed]|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[^\n\r\f0-9a-fA-F]))([_a-zA-Z0-9-]|[^\u0000-\u00ed]|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[^\n\r\f0-9a-fA-F]))*");
        /// <summary>
        /// Optional minus, then digits with an optional fraction; for example "-1.5" and ".5" both
        /// match, while "1." matches only "1".
        /// </summary>
        static Regex _numRE = new Regex(@"[-]?([0-9]*\.[0-9]+|[0-9]+)");
        /// <summary>
        /// Double-quoted string, quotes included in the match; escaped line breaks and hex or
        /// character escapes may appear inside.
        /// </summary>
        static Regex _string1RE = new Regex(@"\""([^\n\r\f\\""]|\\(\n|\r\n|\r|\f)|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[^\n\r\f0-9a-fA-F]))*\""");
        static Regex _string2RE = new Regex(@"\'([^\n\r\f\\']|\\(\n|\r\n|\r|\f)|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[^\n\r\f0-9a-fA-F]))*\'");
        static Regex _nmcharRE = new Regex(@"[_a-zA-Z0-9-]|[^\0-\237]|((\\[0-9a-fA-F]{1,6}(\r\n|[ \n\r\t\f])?)|\\[^\n\r\f0-9a-fA-F])");
        static Regex _unicoderangeRE = new Regex(@"u\+[0-9a-fA-F?]{1,6}(-[0-9a-fA-F]{1,6})?");
        /// <summary>
        /// Any run of characters other than ')', so an unquoted URL keeps inner and trailing
        /// whitespace.
        /// </summary>
        static Regex _uriRE = new Regex(@"[^\)]+");

        /// <summary>
        /// Key is the at-rule name without '@'; value is the text that followed it, as ReadAtRule
        /// collects it.
        /// </summary>
        public Dictionary<string, string> AtRules { get; private set; }
        /// <summary>
        /// Keyed by the selector text that ReadRuleset gathers before '{'.
        /// </summary>
        public Dictionary<CSSSelector, CSSRule> Rules { get; private set; }

        /// <summary>
        /// _contents and _pos are shared by every reader below; _pos always indexes into _contents.
        /// </summary>
        private string _contents;
        private int _pos;

        public CSS()
        {
            AtRules = new Dictionary<string, string>();
            Rules = new Dictionary<CSSSelector, CSSRule>();
        }

        // スタイルシートを読み込む
        public void LoadCSS(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream.
            using (StreamReader reader = new StreamReader(stream))
            {
                _contents = reader.ReadToEnd();
                _pos = 0;
                // AtRules and Rules are not cleared here, so a second LoadCSS on the same instance
                // adds to the earlier results.
                ParseCSS();
            }
        }

        //ファイルの終端
        private bool IsEnd()
        {
            return (_pos >= _contents.Count());
        }
        //スペースを飛ばす
        // 何かスペースがあったらtrue
        private bool ReadSpace()
        {
            // Returns whether anything was skipped; ReadRuleset uses this to collapse a run of
            // whitespace and comments into one space.
            bool r = false;
            while (true)
            {
                if (IsEnd()) break;
                if (" \t\r\n".IndexOf(ReadCharacter()) >= 0)
                {
                    _pos++;
                    r = true;
                }
                else if (IsComment())
                {
                    ReadComment();
                    r = true;
                }
                else break;
            }
            return r;
        }
        //コメント？
        private bool IsComment()
        {
            // Each check tests for a match starting exactly at _pos. "<!--" and "-->" are skipped
            // on their own, like whitespace.
            if (_contents.IndexOf("/*", _pos) == _pos) { return true; }
            if (_contents.IndexOf("<!--", _pos) == _pos) { return true; }
            if (_contents.IndexOf("-->", _pos) == _pos) { return true; }
            return false;
        }
        //コメント
        private void ReadComment()
        {
            if (_contents.IndexOf("/*", _pos) == _pos)
            {
                _pos += 2;
                int newpos = _contents.IndexOf("*/", _pos);
                if (newpos == -1)
                {
                    LogWriter.Instance.Out("Invalid Comment", LogWriter.LogLevel.NORMAL);
                    throw new FormatException();
                }

                _pos = newpos + 2;
            }
            else if (_contents.IndexOf("<!--", _pos) == _pos)
            {
                _pos += 4;
            }
            else if (_contents.IndexOf("-->", _pos) == _pos)
            {
                _pos += 3;
            }
        }
        // スタイルシート解析
        // stylesheet
        //   : [ CHARSET_SYM STRING ';' ]?
        //     [S|CDO|CDC]* [ import [ CDO S* | CDC S* ]* ]*
        //     [ [ ruleset | media | page ] [ CDO S* | CDC S* ]* ]*
        // ;
        private void ParseCSS()
        {
            // Each pass handles one top-level item; only a leading '@' separates at-rules from
            // rulesets.
            while (true)
            {
                ReadSpace();    // 空白飛ばし
                if (IsEnd()) break; //ファイルの終端
                if (ReadCharacter() == '@') //@規則(Nesting)(プロパティ名が@から始まるもの)だった
                {
                    ReadAtRule();   //@規則読み込み
                }
                else // その他の規則
                {
                    ReadRuleset();  //ルールセット読み込み
                }
            }
        }

        //一文字だけ読み出し
        private char ReadCharacter()
        {
            // Every loop that waits for a closing character depends on this throw to stop on
            // truncated input.
            if (IsEnd()) { throw new FormatException(); }
            return _contents[_pos];
        }


        /*
         *====解析関連=============
         */

        //属性や値の読み込み
        private string ReadIdent()
        {
            Match m = _identRE.Match(_contents, _pos);
            if (m.Success && m.Index == _pos)
            {
                _pos += m.Value.Count();
                return m.Value;
            }
            // On no match _pos is left unchanged, so callers can test the result for "" without
            // having to back up.
            return "";
        }

        //@rule
        private void ReadAtRule()
        {
            // Example: "@import url(a.css);" stores "import" -> "url(a.css);". For "@media screen
            // { a: b; }", the block's braces are dropped, giving "media" -> "screena:b;".
            string at_rule_name = "";
            _pos++;
            at_rule_name = ReadIdent();
            ReadSpace();
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (ReadCharacter() == '{') { sb.Append(ReadBlock()); break; }
                if (ReadCharacter() == ';') { sb.Append(ReadCharacter()); _pos++; ReadSpace(); break; }
                sb.Append(ReadAny());
            }
            // A later at-rule with the same name replaces the earlier text.
            if (AtRules.ContainsKey(at_rule_name)) { AtRules[at_rule_name] = sb.ToString(); }
            else { AtRules.Add(at_rule_name, sb.ToString()); }
        }

        //ルールセット読み込み
        // ruleset
        // : selector [ ',' S* selector ]*
        //   '{' S* declaration [ ';' S* declaration ]* '}' S*
        // ;
        private void ReadRuleset()
        {
            // Selector text is copied one character at a time up to '{', with each whitespace run
            // turned into one space; "h1 ,  p {" gives "h1 , p ".
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (ReadCharacter() == '{') { break; }
                else if (ReadSpace()) { sb.Append(" "); }
                else { sb.Append(ReadCharacter()); _pos++; }
            }

            CSSRule rule = new CSSRule();
            // Dictionary.Add throws if an equal selector key is already present.
            Rules.Add(new CSSSelector(sb.ToString()), rule);

            if (ReadCharacter() == '{')
            {
                _pos++;
                ReadSpace();
                while (true)
                {
                    // Stray semicolons such as ";;" are skipped, so empty declarations add
                    // nothing.
                    if (ReadCharacter() == '}') { _pos++; break; }
                    if (ReadCharacter() == ';') { _pos++; ReadSpace(); continue; }
                    KeyValuePair<string, string> keyValue = ReadDeclaration();
                    rule.AddProperty(keyValue.Key, keyValue.Value);
                }

                ReadSpace();
            }
        }

        // declaration
        // : property ':' S* expr prio?
        // | /* empty */  // css2.1から
        // ;
        private KeyValuePair<string, string> ReadDeclaration()
        {
            // Example: "color: red !important" gives "color" -> "red ! important", because ReadAny
            // returns "red", "!" and "important" as separate tokens joined by single spaces.
            string property = "";
            StringBuilder sb = new StringBuilder();

            // default accept: property ':' S* value
            property = ReadIdent(); // 属性部分
            ReadSpace();

            // A declaration with no ':' after the property name stops the whole parse.
            if (ReadCharacter() != ':')
            {
                LogWriter.Instance.Out("Invalid Comment", LogWriter.LogLevel.NORMAL);
                throw new FormatException();
            }

            _pos++;
            ReadSpace();

            // 値部分
            while (true)
            {
                // The terminating '}' or ';' is left for ReadRuleset to consume.
                if (ReadCharacter() == '}' || ReadCharacter() == ';') { break; }
                if (ReadCharacter() == '{')
                {
                    sb.Append(ReadBlock());
                    continue;
                }
                if (ReadCharacter() == '@')
                {
                    sb.Append('@'); _pos++;
                    sb.Append(ReadIdent());
                    continue;
                }
                if (sb.Length > 0) { sb.Append(" "); }
                sb.Append(ReadAny());
            }

            return new KeyValuePair<string, string>(property, sb.ToString());
        }

        private string ReadAny()
        {
            // Tries token kinds in a fixed order and returns the first that matches at _pos.
            // Trying numbers first means "10px" comes back as a single token, "10px". If nothing
            // is consumed, the check at the end throws, so callers cannot loop without making
            // progress.
            int initialPos = _pos;

            StringBuilder sb = new StringBuilder();

            Match num = _numRE.Match(_contents, _pos);
            if (num.Success && num.Index == _pos)
            {
                _pos += num.Value.Count();
                sb.Append(num.Value);

                Match ident = _identRE.Match(_contents, _pos);

                // A '%' straight after the number wins over a unit, so "50%" gives "50%"; a number
                // at the very end of input throws here.
                if (ReadCharacter() == '%')
                {
                    _pos++;
                    sb.Append('%');
                    ReadSpace();
                    return sb.ToString();
                }

                if (ident.Success && ident.Index == _pos)
                {
                    sb.Append(ReadIdent());
                    ReadSpace();
                    return sb.ToString();
                }

                ReadSpace();
                return sb.ToString();
            }

            if (ReadCharacter() == '\"' || ReadCharacter() == '\'')
            {
                sb.Append(ReadString());
                ReadSpace();
                return sb.ToString();
            }

            if (_contents.IndexOf("url(", _pos) == _pos)
            {
                sb.Append(ReadURI());
                ReadSpace();
                return sb.ToString();
            }

            // Hash tokens such as "#fff" take every following name character.
            if (_contents[_pos] == '#')
            {
                sb.Append('#');
                for (_pos++; ; )
                {
                    Match nmchar = _nmcharRE.Match(_contents, _pos);
                    if (nmchar.Success && nmchar.Index == _pos)
                    {
                        _pos += nmchar.Value.Count();
                        sb.Append(nmchar.Value);
                        continue;
                    }
                    break;
                }
                ReadSpace();
                return sb.ToString();
            }

            // The pattern has no IgnoreCase option, so only a lowercase "u+" prefix is recognised,
            // as in "u+0025-00ff".
            Match urrm = _unicoderangeRE.Match(_contents, _pos);
            if (urrm.Success && urrm.Index == _pos)
            {
                _pos += urrm.Value.Count();
                sb.Append(urrm.Value);
                ReadSpace();
                return sb.ToString();
            }

            if (_contents.IndexOf("~=", _pos) == _pos)
            {
                sb.Append("~=");
                _pos += 2;
                ReadSpace();
                return sb.ToString();
            }

            if (_contents.IndexOf("|=", _pos) == _pos)
            {
                sb.Append("|=");
                _pos += 2;
                ReadSpace();
                return sb.ToString();
            }

            if (ReadCharacter() == ':')
            {
                sb.Append(":");
                _pos++;
                ReadSpace();
                return sb.ToString();
            }

            // The parentheses themselves are not kept, and the inner tokens are joined with no
            // separator. Execution then falls through to the checks below instead of returning.
            if (ReadCharacter() == '(')
            {
                _pos++;
                ReadSpace();
                while (ReadCharacter() != ')')
                {
                    sb.Append(ReadAny());
                }
                _pos++;
            }

            if (ReadCharacter() == '[')
            {
                _pos++;
                ReadSpace();
                while (ReadCharacter() != ']')
                {
                    sb.Append(ReadAny());
                }
                _pos++;
            }

            // An identifier directly followed by '(' is read as a function; "rgb(1, 2, 3)" gives
            // "rgb1,2,3".
            Match m = _identRE.Match(_contents, _pos);
            if (m.Success && m.Index == _pos)
            {
                sb.Append(ReadIdent());
                if (ReadCharacter() == '(')
                {
                    _pos++;
                    ReadSpace();
                    while (ReadCharacter() != ')')
                    {
                        sb.Append(ReadAny());
                    }
                    _pos++;
                }
                ReadSpace();
                return sb.ToString();
            }

            // Any other character outside this list reaches the throw below.
            if (",._-!".IndexOf(ReadCharacter()) >= 0)
            {
                sb.Append(ReadCharacter());
                _pos++;
            }
            ReadSpace();
            if (initialPos == _pos) { throw new FormatException(); }
            return sb.ToString();
        }

        /// <summary>
        /// The cursor must be on '{'. The block comes back without its braces, with nested blocks
        /// flattened the same way. ';' is kept and tokens are joined with no spaces, so "{ a: b; }"
        /// gives "a:b;".
        /// </summary>
        private string ReadBlock()
        {
            StringBuilder sb = new StringBuilder();
            _pos++;
            ReadSpace();
            while (true)
            {
                if (ReadCharacter() == '}')
                {
                    _pos++;
                    ReadSpace();
                    break;
                }
                if (ReadCharacter() == '{')
                {
                    sb.Append(ReadBlock());
                    continue;
                }
                if (ReadCharacter() == '@')
                {
                    sb.Append('@');
                    _pos++;
                    sb.Append(ReadIdent());
                    ReadSpace();
                    continue;
                }
                if (ReadCharacter() == ';')
                {
                    sb.Append(';');
                    _pos++;
                    ReadSpace();
                    continue;
                }
                sb.Append(ReadAny());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Quotes stay in the returned text; an unterminated string matches neither pattern and
        /// throws.
        /// </summary>
        private string ReadString()
        {
            Match m1 = _string1RE.Match(_contents, _pos);
            if (m1.Success && m1.Index == _pos)
            {
                _pos += m1.Value.Count();
                return m1.Value;
            }

            Match m2 = _string2RE.Match(_contents, _pos);
            if (m2.Success && m2.Index == _pos)
            {
                _pos += m2.Value.Count();
                return m2.Value;
            }

            throw new FormatException();
        }

        /// <summary>
        /// "url( 'a.png' )" gives "url('a.png')". An unquoted "url(a.png )" gives "url(a.png )",
        /// because _uriRE takes the trailing spaces. As a result the loop after the URL only skips
        /// spaces that follow a quoted string.
        /// </summary>
        private string ReadURI()
        {
            StringBuilder sb = new StringBuilder();

            // url("<URL>") | url(<URL>)
            sb.Append("url(");
            _pos += 4;  // url(

            while (true)
            {
                if (" \t\r\n\f".IndexOf(ReadCharacter()) < 0) { break; }
                _pos++;
            }

            if (ReadCharacter() == '\"' || ReadCharacter() == '\'')
            {
                sb.Append(ReadString());
            }
            else
            {
                while (true)
                {
                    Match m = _uriRE.Match(_contents, _pos);
                    // \) 以外なら
                    if (!m.Success || m.Index != _pos) { break; }
                    _pos += m.Value.Count();
                    sb.Append(m.Value);
                }
            }

            while (true)
            {
                if (" \t\r\n\f".IndexOf(ReadCharacter()) < 0) { break; }
                _pos++;
            }

            // The closing ')' is required; reaching the end of input first also throws, inside
            // ReadCharacter.
            if (ReadCharacter() != ')') { throw new FormatException(); }
            sb.Append(")");
            _pos++;

            return sb.ToString();
        }
    }
}
