/*
 * Builds the key-code table for one kana keyboard layout. The init override first runs the base
 * setup. It then registers entries, each pairing codes pushed onto one shared list with strings
 * through InsertMap, covering plain, voiced and semi-voiced kana, small kana, full-width symbols,
 * digits, and ASCII letters and symbols. Voiced and semi-voiced kana are two-code sequences that
 * repeat the plain kana's code and end in 506 or 507, and GetStringFromKeycode turns those two
 * codes into the ゛ and ゜ marks. Many codes appear in several entries, so one code can stand for a
 * kana, a full-width symbol and an ASCII character.
 */
using com.garvilin.WeatherTyping.plugin.input;
namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Adds no fields of its own; all of its behaviour is the table filled in init plus the two
    /// extra code-to-string cases in GetStringFromKeycode, layered on InputAutomatonBuilderKana.
    /// </summary>
    public class InputAutomatonBuilder50 : InputAutomatonBuilderKana
    {
        /// <summary>
        /// Holds no setup of its own; the table is filled only when init is called, so a newly
        /// constructed instance has none of the entries below until then.
        /// </summary>
        public InputAutomatonBuilder50()
            : base()
        {
        }

        /// <summary>
        /// Registers every entry of the layout in one pass, in source order, and passes
        /// InputCustom.USE_NO_CUSTOM to each InsertMap call, so no entry here opts into custom
        /// handling.
        /// </summary>
        public override void init(IInputFilter inputMethodCustom)
        {
            // Runs first so that whatever the base class prepares from inputMethodCustom is in
            // place before the first InsertMap call adds an entry.
            base.init(inputMethodCustom);
            // One list is shared by every entry and is never cleared or re-created in this method,
            // so each row, which pushes only its own codes, yields a per-entry sequence only if
            // InsertMap leaves the list empty after it is used.
            System.Collections.Generic.List<int> keys = new System.Collections.Generic.List<int>();

            // For the kana rows the first InsertMap string is the katakana and the third is the
            // matching hiragana, and each of these plain kana is a single code; for example ア is
            // the one-code sequence [101].
            VectorPushBack(keys, 101); InsertMap("ア", keys, "あ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 102); InsertMap("イ", keys, "い", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 103); InsertMap("ウ", keys, "う", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 104); InsertMap("エ", keys, "え", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 105); InsertMap("オ", keys, "お", InputCustom.USE_NO_CUSTOM);

            // Codes here fall in the 200s and are reused further down: 216 also appears in ガ's
            // two-code sequence and alone in the entry for q.
            VectorPushBack(keys, 216); InsertMap("カ", keys, "か", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 222); InsertMap("キ", keys, "き", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 204); InsertMap("ク", keys, "く", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 217); InsertMap("ケ", keys, "け", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 219); InsertMap("コ", keys, "こ", InputCustom.USE_NO_CUSTOM);

            // The plain codes of this row reappear as the first code of the ザ to ゾ sequences, so
            // changing one here without changing the other splits the voiced form from its plain
            // kana.
            VectorPushBack(keys, 200); InsertMap("サ", keys, "さ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 218); InsertMap("シ", keys, "し", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 203); InsertMap("ス", keys, "す", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 205); InsertMap("セ", keys, "せ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 206); InsertMap("ソ", keys, "そ", InputCustom.USE_NO_CUSTOM);

            // The same kind of link holds for this row and the ダ to ド sequences; タ's 225 is also
            // reused alone by the entry for z.
            VectorPushBack(keys, 225); InsertMap("タ", keys, "た", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 223); InsertMap("チ", keys, "ち", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 202); InsertMap("ツ", keys, "つ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 221); InsertMap("テ", keys, "て", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 201); InsertMap("ト", keys, "と", InputCustom.USE_NO_CUSTOM);

            // These codes (106 to 109, then 100 for ノ) are the same ones the digit entries 6 to 9
            // and 0 use further down.
            VectorPushBack(keys, 106); InsertMap("ナ", keys, "な", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 107); InsertMap("ニ", keys, "に", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 108); InsertMap("ヌ", keys, "ぬ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 109); InsertMap("ネ", keys, "ね", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 100); InsertMap("ノ", keys, "の", InputCustom.USE_NO_CUSTOM);

            // This row's codes are the first code of both the バ row (ending in 506) and the パ row
            // (ending in 507), so each plain code here starts three different sequences.
            VectorPushBack(keys, 224); InsertMap("ハ", keys, "は", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 220); InsertMap("ヒ", keys, "ひ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 208); InsertMap("フ", keys, "ふ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 214); InsertMap("ヘ", keys, "へ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 215); InsertMap("ホ", keys, "ほ", InputCustom.USE_NO_CUSTOM);

            // モ uses 505, the same code as the entries for ； and ;, breaking the 200s run the rest
            // of this row follows.
            VectorPushBack(keys, 207); InsertMap("マ", keys, "ま", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 209); InsertMap("ミ", keys, "み", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 210); InsertMap("ム", keys, "む", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 211); InsertMap("メ", keys, "め", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 505); InsertMap("モ", keys, "も", InputCustom.USE_NO_CUSTOM);

            // Only three kana in this row; ヨ's 508 is shared with the ASCII comma entry.
            VectorPushBack(keys, 213); InsertMap("ヤ", keys, "や", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 212); InsertMap("ユ", keys, "ゆ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 508); InsertMap("ヨ", keys, "よ", InputCustom.USE_NO_CUSTOM);

            // ラ to ロ use 500 to 504, which the full-width and ASCII symbol entries below also use,
            // such as 501 for ＾ and ^.
            VectorPushBack(keys, 500); InsertMap("ラ", keys, "ら", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 501); InsertMap("リ", keys, "り", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 502); InsertMap("ル", keys, "る", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 503); InsertMap("レ", keys, "れ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 504); InsertMap("ロ", keys, "ろ", InputCustom.USE_NO_CUSTOM);

            // ン's 511 is not reused by any other entry in this method, unlike ワ's 509 and ヲ's 510,
            // which the . and / entries share.
            VectorPushBack(keys, 509); InsertMap("ワ", keys, "わ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 510); InsertMap("ヲ", keys, "を", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 511); InsertMap("ン", keys, "ん", InputCustom.USE_NO_CUSTOM);


            // Voiced kana are two codes: the plain kana's code followed by 506. Worked example: ガ
            // is [216, 506], and its first code alone is カ's sequence [216], so カ's sequence is a
            // prefix of ガ's.
            VectorPushBack(keys, 216); VectorPushBack(keys, 506); InsertMap("ガ", keys, "が", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 222); VectorPushBack(keys, 506); InsertMap("ギ", keys, "ぎ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 204); VectorPushBack(keys, 506); InsertMap("グ", keys, "ぐ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 217); VectorPushBack(keys, 506); InsertMap("ゲ", keys, "げ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 219); VectorPushBack(keys, 506); InsertMap("ゴ", keys, "ご", InputCustom.USE_NO_CUSTOM);

            // Same pattern as the ガ row: each code is the matching plain kana's code from the サ
            // row, followed by 506.
            VectorPushBack(keys, 200); VectorPushBack(keys, 506); InsertMap("ザ", keys, "ざ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 218); VectorPushBack(keys, 506); InsertMap("ジ", keys, "じ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 203); VectorPushBack(keys, 506); InsertMap("ズ", keys, "ず", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 205); VectorPushBack(keys, 506); InsertMap("ゼ", keys, "ぜ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 206); VectorPushBack(keys, 506); InsertMap("ゾ", keys, "ぞ", InputCustom.USE_NO_CUSTOM);

            // ダ to ド reuse the タ row codes plus 506; ヂ is [223, 506] and ヅ is [202, 506].
            VectorPushBack(keys, 225); VectorPushBack(keys, 506); InsertMap("ダ", keys, "だ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 223); VectorPushBack(keys, 506); InsertMap("ヂ", keys, "ぢ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 202); VectorPushBack(keys, 506); InsertMap("ヅ", keys, "づ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 221); VectorPushBack(keys, 506); InsertMap("デ", keys, "で", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 201); VectorPushBack(keys, 506); InsertMap("ド", keys, "ど", InputCustom.USE_NO_CUSTOM);

            // Voiced forms of the ハ row: [224, 506] for バ, where ハ alone is [224].
            VectorPushBack(keys, 224); VectorPushBack(keys, 506); InsertMap("バ", keys, "ば", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 220); VectorPushBack(keys, 506); InsertMap("ビ", keys, "び", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 208); VectorPushBack(keys, 506); InsertMap("ブ", keys, "ぶ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 214); VectorPushBack(keys, 506); InsertMap("ベ", keys, "べ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 215); VectorPushBack(keys, 506); InsertMap("ボ", keys, "ぼ", InputCustom.USE_NO_CUSTOM);

            // Semi-voiced kana end in 507 instead of 506, on the same ハ row codes, so パ is [224,
            // 507] while バ is [224, 506]; only the second code tells the two apart.
            VectorPushBack(keys, 224); VectorPushBack(keys, 507); InsertMap("パ", keys, "ぱ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 220); VectorPushBack(keys, 507); InsertMap("ピ", keys, "ぴ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 208); VectorPushBack(keys, 507); InsertMap("プ", keys, "ぷ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 214); VectorPushBack(keys, 507); InsertMap("ペ", keys, "ぺ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 215); VectorPushBack(keys, 507); InsertMap("ポ", keys, "ぽ", InputCustom.USE_NO_CUSTOM);

            // Small vowels use 1125 to 1129, the same codes as the ！ to ％ entries and the ASCII !
            // to % entries below.
            VectorPushBack(keys, 1125); InsertMap("ァ", keys, "ぁ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1126); InsertMap("ィ", keys, "ぃ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1127); InsertMap("ゥ", keys, "ぅ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1128); InsertMap("ェ", keys, "ぇ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1129); InsertMap("ォ", keys, "ぉ", InputCustom.USE_NO_CUSTOM);

            // ッ shares 1226 with C, ャ 1237 with N, ュ 1236 with M, and ョ 1532 with 、, ，, ＜ and <.
            VectorPushBack(keys, 1226); InsertMap("ッ", keys, "っ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1237); InsertMap("ャ", keys, "ゃ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1236); InsertMap("ュ", keys, "ゅ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1532); InsertMap("ョ", keys, "ょ", InputCustom.USE_NO_CUSTOM);
            // Built like the voiced rows, from ウ's code 103 plus 506, but here both InsertMap
            // strings are the katakana ヴ.
            VectorPushBack(keys, 103); VectorPushBack(keys, 506); InsertMap("ヴ", keys, "ヴ", InputCustom.USE_NO_CUSTOM);

            // Two different strings are registered under the same single code 1530, which ＊ and *
            // also use below; which one a key press yields is decided outside this method.
            VectorPushBack(keys, 1530); InsertMap("ー", keys, "ー", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1530); InsertMap("－", keys, "－", InputCustom.USE_NO_CUSTOM);

            // These full-width symbols reuse the single codes of リ and ル (501 and 502).
            VectorPushBack(keys, 501); InsertMap("＾", keys, "＾", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 502); InsertMap("￥", keys, "￥", InputCustom.USE_NO_CUSTOM);

            // Full-width forms of the symbols at 1125 to 1133; the same codes are registered again
            // for the ASCII forms further down.
            VectorPushBack(keys, 1125); InsertMap("！", keys, "！", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1126); InsertMap("”", keys, "”", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1127); InsertMap("＃", keys, "＃", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1128); InsertMap("＄", keys, "＄", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1129); InsertMap("％", keys, "％", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1130); InsertMap("＆", keys, "＆", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1131); InsertMap("’", keys, "’", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1132); InsertMap("（", keys, "（", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1133); InsertMap("）", keys, "）", InputCustom.USE_NO_CUSTOM);

            // 1524 to 1526 are each used once here and once more for the ASCII =, ~ and | entries.
            VectorPushBack(keys, 1524); InsertMap("＝", keys, "＝", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1525); InsertMap("～", keys, "～", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1526); InsertMap("｜", keys, "｜", InputCustom.USE_NO_CUSTOM);

            // ＠ reuses レ's code 503, while 「 and ［ share 1528 with each other and with the ｛ and {
            // entries.
            VectorPushBack(keys, 503); InsertMap("＠", keys, "＠", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1528); InsertMap("「", keys, "「", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1528); InsertMap("［", keys, "［", InputCustom.USE_NO_CUSTOM);

            // Both strings share code 1527, which the ASCII backtick entry also uses.
            VectorPushBack(keys, 1527); InsertMap("‘", keys, "‘", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1527); InsertMap("｀", keys, "｀", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1528); InsertMap("｛", keys, "｛", InputCustom.USE_NO_CUSTOM);

            // 506 on its own is registered here for ：, the same code that ends every voiced-kana
            // sequence above and that GetStringFromKeycode maps to ゛.
            VectorPushBack(keys, 505); InsertMap("；", keys, "；", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 506); InsertMap("：", keys, "：", InputCustom.USE_NO_CUSTOM);

            // 1531 is shared by 」, ］, ｝ and the ASCII }.
            VectorPushBack(keys, 1531); InsertMap("」", keys, "」", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1531); InsertMap("］", keys, "］", InputCustom.USE_NO_CUSTOM);

            // ＊ reuses 1530, the code already registered for ー and －.
            VectorPushBack(keys, 1529); InsertMap("＋", keys, "＋", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1530); InsertMap("＊", keys, "＊", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1531); InsertMap("｝", keys, "｝", InputCustom.USE_NO_CUSTOM);

            // 1532 is the busiest code in the table: ョ, 、, ，, ＜ and < all register it.
            VectorPushBack(keys, 1532); InsertMap("、", keys, "、", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1532); InsertMap("，", keys, "，", InputCustom.USE_NO_CUSTOM);

            // 1533 is shared by 。, ．, ＞ and >.
            VectorPushBack(keys, 1533); InsertMap("。", keys, "。", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1533); InsertMap("．", keys, "．", InputCustom.USE_NO_CUSTOM);

            // 1534 is shared by ・, ／, ？ and ?.
            VectorPushBack(keys, 1534); InsertMap("・", keys, "・", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1534); InsertMap("／", keys, "／", InputCustom.USE_NO_CUSTOM);

            // Each of these codes was already registered above for other strings; only 1535,
            // shared with _, is new here.
            VectorPushBack(keys, 1532); InsertMap("＜", keys, "＜", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1533); InsertMap("＞", keys, "＞", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1534); InsertMap("？", keys, "？", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1535); InsertMap("＿", keys, "＿", InputCustom.USE_NO_CUSTOM);
            // The full-width space is registered twice, under 1434 and under 410, so either single
            // code has an entry for it.
            VectorPushBack(keys, 1434); InsertMap("　", keys, "　", InputCustom.USE_NO_CUSTOM);
            // Second code for the same full-width space string.
            VectorPushBack(keys, 410); InsertMap("　", keys, "　", InputCustom.USE_NO_CUSTOM);

            // Digits reuse the codes of the ア to オ and ナ to ノ kana, for example 101 for both ア and
            // 1 and 100 for both ノ and 0.
            VectorPushBack(keys, 101); InsertMap("1", keys, "1", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 102); InsertMap("2", keys, "2", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 103); InsertMap("3", keys, "3", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 104); InsertMap("4", keys, "4", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 105); InsertMap("5", keys, "5", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 106); InsertMap("6", keys, "6", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 107); InsertMap("7", keys, "7", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 108); InsertMap("8", keys, "8", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 109); InsertMap("9", keys, "9", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 100); InsertMap("0", keys, "0", InputCustom.USE_NO_CUSTOM);

            // These reuse ラ, リ and ル's codes 500 to 502; the backslash is escaped, so the string
            // is one character.
            VectorPushBack(keys, 500); InsertMap("-", keys, "-", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 501); InsertMap("^", keys, "^", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 502); InsertMap("\\", keys, "\\", InputCustom.USE_NO_CUSTOM);

            // Lowercase letters reuse the plain kana codes, for example 216 for both q and カ, so
            // no letter needs a second code.
            VectorPushBack(keys, 216); InsertMap("q", keys, "q", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 222); InsertMap("w", keys, "w", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 204); InsertMap("e", keys, "e", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 217); InsertMap("r", keys, "r", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 219); InsertMap("t", keys, "t", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 224); InsertMap("y", keys, "y", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 220); InsertMap("u", keys, "u", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 208); InsertMap("i", keys, "i", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 214); InsertMap("o", keys, "o", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 215); InsertMap("p", keys, "p", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 503); InsertMap("@", keys, "@", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 504); InsertMap("[", keys, "[", InputCustom.USE_NO_CUSTOM);

            // Row ending with ; at 505, : at 506 and ] at 507, so 507 alone is the ] entry while
            // it also ends every semi-voiced sequence.
            VectorPushBack(keys, 200); InsertMap("a", keys, "a", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 218); InsertMap("s", keys, "s", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 203); InsertMap("d", keys, "d", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 205); InsertMap("f", keys, "f", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 206); InsertMap("g", keys, "g", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 207); InsertMap("h", keys, "h", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 209); InsertMap("j", keys, "j", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 210); InsertMap("k", keys, "k", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 211); InsertMap("l", keys, "l", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 505); InsertMap(";", keys, ";", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 506); InsertMap(":", keys, ":", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 507); InsertMap("]", keys, "]", InputCustom.USE_NO_CUSTOM);

            // This row follows the タ row codes for z to b, then ヤ and ユ's codes for n and m, and
            // ワ-row codes for the punctuation.
            VectorPushBack(keys, 225); InsertMap("z", keys, "z", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 223); InsertMap("x", keys, "x", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 202); InsertMap("c", keys, "c", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 221); InsertMap("v", keys, "v", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 201); InsertMap("b", keys, "b", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 213); InsertMap("n", keys, "n", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 212); InsertMap("m", keys, "m", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 508); InsertMap(",", keys, ",", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 509); InsertMap(".", keys, ".", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 510); InsertMap("/", keys, "/", InputCustom.USE_NO_CUSTOM);

            // ASCII forms of the symbols registered at 1125 to 1133 above; the double quote is
            // escaped, so it is one character.
            VectorPushBack(keys, 1125); InsertMap("!", keys, "!", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1126); InsertMap("\"", keys, "\"", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1127); InsertMap("#", keys, "#", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1128); InsertMap("$", keys, "$", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1129); InsertMap("%", keys, "%", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1130); InsertMap("&", keys, "&", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1131); InsertMap("'", keys, "'", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1132); InsertMap("(", keys, "(", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1133); InsertMap(")", keys, ")", InputCustom.USE_NO_CUSTOM);

            // Same three codes as the full-width ＝, ～ and ｜ entries.
            VectorPushBack(keys, 1524); InsertMap("=", keys, "=", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1525); InsertMap("~", keys, "~", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1526); InsertMap("|", keys, "|", InputCustom.USE_NO_CUSTOM);

            // Uppercase letters use codes in the 1200s rather than the lowercase codes; Q is 1240
            // while q is 216.
            VectorPushBack(keys, 1240); InsertMap("Q", keys, "Q", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1246); InsertMap("W", keys, "W", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1228); InsertMap("E", keys, "E", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1241); InsertMap("R", keys, "R", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1243); InsertMap("T", keys, "T", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1248); InsertMap("Y", keys, "Y", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1244); InsertMap("U", keys, "U", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1232); InsertMap("I", keys, "I", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1238); InsertMap("O", keys, "O", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1239); InsertMap("P", keys, "P", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1527); InsertMap("`", keys, "`", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1528); InsertMap("{", keys, "{", InputCustom.USE_NO_CUSTOM);

            // A to L plus the symbols at 1529 to 1531, which the full-width ＋, ＊ and ｝ entries
            // also use.
            VectorPushBack(keys, 1224); InsertMap("A", keys, "A", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1242); InsertMap("S", keys, "S", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1227); InsertMap("D", keys, "D", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1229); InsertMap("F", keys, "F", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1230); InsertMap("G", keys, "G", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1231); InsertMap("H", keys, "H", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1233); InsertMap("J", keys, "J", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1234); InsertMap("K", keys, "K", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1235); InsertMap("L", keys, "L", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1529); InsertMap("+", keys, "+", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1530); InsertMap("*", keys, "*", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1531); InsertMap("}", keys, "}", InputCustom.USE_NO_CUSTOM);

            // C at 1226, N at 1237 and M at 1236 are the same codes as small ッ, ャ and ュ.
            VectorPushBack(keys, 1249); InsertMap("Z", keys, "Z", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1247); InsertMap("X", keys, "X", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1226); InsertMap("C", keys, "C", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1245); InsertMap("V", keys, "V", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1225); InsertMap("B", keys, "B", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1237); InsertMap("N", keys, "N", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1236); InsertMap("M", keys, "M", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1532); InsertMap("<", keys, "<", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1533); InsertMap(">", keys, ">", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1534); InsertMap("?", keys, "?", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(keys, 1535); InsertMap("_", keys, "_", InputCustom.USE_NO_CUSTOM);
            // The ASCII space gets the same two codes, 1434 and 410, as the full-width space, so
            // each of those codes appears in two entries.
            VectorPushBack(keys, 1434); InsertMap(" ", keys, " ", InputCustom.USE_NO_CUSTOM);
            // Second code for the ASCII space, mirroring the full-width space pair above.
            VectorPushBack(keys, 410); InsertMap(" ", keys, " ", InputCustom.USE_NO_CUSTOM);

        }

        /// <summary>
        /// Gives the string for one key code: 506 and 507, the codes that end the voiced and
        /// semi-voiced sequences, map to the standalone marks ゛ and ゜, and every other code falls
        /// through to the base class.
        /// </summary>
        public override string GetStringFromKeycode(int dik)
        {
        	// Checked before the base call, so this string replaces whatever the base class would
        	// return for 506.
        	if( dik == 506 ){ return "゛"; }
        	// Same override for 507, the second code of the パ to ポ sequences.
        	if( dik == 507 ){ return "゜"; }
			// Every code other than 506 and 507 gets whatever the base class returns, including
			// codes the base has no entry for.
			return base.GetStringFromKeycode( dik );
        }

    }
}
