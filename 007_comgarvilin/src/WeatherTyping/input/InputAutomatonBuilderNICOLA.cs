/*
 * Builds the key-to-text table for the NICOLA kana layout when init runs. It first runs the base
 * class's init, then registers many entries, each pairing one integer key code with a katakana
 * string and a hiragana string, or with the same symbol or letter twice. A thumb shift is written
 * into the key code by adding LSShift or RSShift to a base code. One list, ch_vec, is filled by
 * VectorPushBack and handed to InsertMap for every entry, so the calls must stay in
 * push-then-insert pairs. Every entry passes InputCustom.USE_NO_CUSTOM. Many codes map to several
 * strings, and several strings are reachable from more than one code.
 */
using System.Collections.Generic;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Takes the kana-table machinery from InputAutomatonBuilderKana and adds only the two
    /// thumb-shift values and the init override that fills the table.
    /// </summary>
    public class InputAutomatonBuilderNICOLA : InputAutomatonBuilderKana
    {
        /// <summary>
        /// 8192 is 2^13, a single bit. Every base code used in init is at most 1535, so adding this
        /// value never makes an entry equal a plain code, and subtracting it gives the base back.
        /// For example, ア is 218 + 8192 = 8410, while シ uses plain 218.
        /// </summary>
        public const int LSShift = 8192;		// 左親指シフトキー
        /// <summary>
        /// 16384 is 2^14, a different bit from LSShift. No entry in init adds both shifts, so a
        /// code carries at most one of them. For example, オ is 209 + 16384 = 16593, and ト uses
        /// plain 209.
        /// </summary>
        public const int RSShift = 16384;		// 右親指シフトキー

        // キー入力配列を初期化する
        public override void init(IInputFilter inputMethodCustom)
        {
            // The base class's init runs before any entry here is added, so these entries come
            // after whatever it sets up. inputMethodCustom reaches nothing but this call, because
            // every InsertMap below passes InputCustom.USE_NO_CUSTOM instead.
            base.init(inputMethodCustom);
            // A single list serves every entry instead of a new list per entry. Each InsertMap
            // sees whatever VectorPushBack and earlier InsertMap calls left in it, so any
            // statement placed between a push and its InsertMap would change what that entry
            // receives.
            List<int> ch_vec = new List<int>();

            // Each kana entry passes katakana first and hiragana third, with the key code list in
            // between. A base code can serve several kana, told apart only by the added shift.
            // Base 218 gives ア with LSShift (8410), シ plain (218) and ジ with RSShift (16602).
            VectorPushBack(ch_vec, (218 + LSShift));	InsertMap("ア", ch_vec, "あ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 211);				InsertMap("イ", ch_vec, "い", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 200);				InsertMap("ウ", ch_vec, "う", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, (222 + LSShift));	InsertMap("エ", ch_vec, "え", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, (209 + RSShift));	InsertMap("オ", ch_vec, "お", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 222);				InsertMap("カ", ch_vec, "か", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 210);				InsertMap("キ", ch_vec, "き", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 208);				InsertMap("ク", ch_vec, "く", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 205);				InsertMap("ケ", ch_vec, "け", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 217);				InsertMap("コ", ch_vec, "こ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 219);				InsertMap("サ", ch_vec, "さ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 218);				InsertMap("シ", ch_vec, "し", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 202);				InsertMap("ス", ch_vec, "す", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 206);				InsertMap("セ", ch_vec, "せ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 212);				InsertMap("ソ", ch_vec, "そ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 204);				InsertMap("タ", ch_vec, "た", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 220);				InsertMap("チ", ch_vec, "ち", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 214);				InsertMap("ツ", ch_vec, "つ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 203);				InsertMap("テ", ch_vec, "て", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 209);				InsertMap("ト", ch_vec, "と", InputCustom.USE_NO_CUSTOM);

            // Within a row the kana mix plain, LSShift and RSShift codes. ナ is 203 + 8192 = 8395,
            // ニ is 220 + 16384 = 16604, and ネ is plain 508.
            VectorPushBack(ch_vec, 203 + LSShift);	InsertMap("ナ", ch_vec, "な", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 220 + RSShift);	InsertMap("ニ", ch_vec, "に", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 213 + RSShift);	InsertMap("ヌ", ch_vec, "ぬ", InputCustom.USE_NO_CUSTOM);
            // 508 is also the code that maps to "," further down. Kana and ASCII entries share
            // base codes throughout, for example ハ and "h" both use 207.
            VectorPushBack(ch_vec, 508);				InsertMap("ネ", ch_vec, "ね", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 210 + RSShift);	InsertMap("ノ", ch_vec, "の", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 207);				InsertMap("ハ", ch_vec, "は", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 223);				InsertMap("ヒ", ch_vec, "ひ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 221);				InsertMap("フ", ch_vec, "ふ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 201);				InsertMap("ヘ", ch_vec, "へ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 509);				InsertMap("ホ", ch_vec, "ほ", InputCustom.USE_NO_CUSTOM);

            // No plain code in this row stands alone except メ at 213. The others are 213 ± shift
            // relatives elsewhere: ヌ is 213 + RSShift and プ is 213 + LSShift.
            VectorPushBack(ch_vec, 214 + RSShift);	InsertMap("マ", ch_vec, "ま", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 207 + RSShift);	InsertMap("ミ", ch_vec, "み", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 508 + RSShift);	InsertMap("ム", ch_vec, "む", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 213);				InsertMap("メ", ch_vec, "め", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 206 + LSShift);	InsertMap("モ", ch_vec, "も", InputCustom.USE_NO_CUSTOM);

            // The ヤ row has only three entries, all shifted: や 221 + 8192 = 8413, ゆ 212 + 16384 =
            // 16596, よ 224 + 16384 = 16608.
            VectorPushBack(ch_vec, 221 + LSShift);	InsertMap("ヤ", ch_vec, "や", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 212 + RSShift);	InsertMap("ユ", ch_vec, "ゆ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 224 + RSShift);	InsertMap("ヨ", ch_vec, "よ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 224);				InsertMap("ラ", ch_vec, "ら", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 204 + LSShift);	InsertMap("リ", ch_vec, "り", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 208 + RSShift);	InsertMap("ル", ch_vec, "る", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 219 + LSShift);	InsertMap("レ", ch_vec, "れ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 202 + LSShift);	InsertMap("ロ", ch_vec, "ろ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 509 + RSShift);	InsertMap("ワ", ch_vec, "わ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 200 + LSShift);	InsertMap("ヲ", ch_vec, "を", InputCustom.USE_NO_CUSTOM);
            // ン takes plain 505, which "；" and ";" also use later. ッ adds RSShift to that same
            // base.
            VectorPushBack(ch_vec, 505);				InsertMap("ン", ch_vec, "ん", InputCustom.USE_NO_CUSTOM);
            // A voiced kana uses the same base code as its plain form, plus one of the shifts. ガ
            // is カ's 222 + 16384 = 16606, and ギ is キ's 210 + 8192 = 8402. Which shift is added
            // varies from kana to kana, so it cannot be derived.
            VectorPushBack(ch_vec, 222 + RSShift);	InsertMap("ガ", ch_vec, "が", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 210 + LSShift);	InsertMap("ギ", ch_vec, "ぎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 208 + LSShift);	InsertMap("グ", ch_vec, "ぐ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 205 + RSShift);	InsertMap("ゲ", ch_vec, "げ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 217 + RSShift);	InsertMap("ゴ", ch_vec, "ご", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 219 + RSShift);	InsertMap("ザ", ch_vec, "ざ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 218 + RSShift);	InsertMap("ジ", ch_vec, "じ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 202 + RSShift);	InsertMap("ズ", ch_vec, "ず", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 206 + RSShift);	InsertMap("ゼ", ch_vec, "ぜ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 212 + LSShift);	InsertMap("ゾ", ch_vec, "ぞ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 204 + RSShift);	InsertMap("ダ", ch_vec, "だ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 220 + LSShift);	InsertMap("ヂ", ch_vec, "ぢ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 214 + LSShift);	InsertMap("ヅ", ch_vec, "づ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 203 + RSShift);	InsertMap("デ", ch_vec, "で", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 209 + LSShift);	InsertMap("ド", ch_vec, "ど", InputCustom.USE_NO_CUSTOM);
            // The rule holds here too. バ is ハ's 207 + 8192 = 8399, ビ is ヒ's 223 + 16384 = 16607,
            // and ボ is ホ's 509 + 8192 = 8701.
            VectorPushBack(ch_vec, 207 + LSShift);	InsertMap("バ", ch_vec, "ば", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 223 + RSShift);	InsertMap("ビ", ch_vec, "び", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 221 + RSShift);	InsertMap("ブ", ch_vec, "ぶ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 201 + RSShift);	InsertMap("ベ", ch_vec, "べ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 509 + LSShift);	InsertMap("ボ", ch_vec, "ぼ", InputCustom.USE_NO_CUSTOM);
            // The half-voiced kana do not reuse the ハ row's bases. パ is 224 + LSShift (8416) while
            // ハ is 207, and ピ, プ, ペ and ポ likewise sit on 215, 213, 508 and 211 with LSShift.
            VectorPushBack(ch_vec, 224 + LSShift);	InsertMap("パ", ch_vec, "ぱ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 215 + LSShift);	InsertMap("ピ", ch_vec, "ぴ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 213 + LSShift);	InsertMap("プ", ch_vec, "ぷ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 508 + LSShift);	InsertMap("ペ", ch_vec, "ぺ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 211 + LSShift);	InsertMap("ポ", ch_vec, "ぽ", InputCustom.USE_NO_CUSTOM);
            // Small kana each take a shifted code on a base that a full-size kana or letter uses
            // plain. ァ is 216 + 8192 = 8408, and 216 alone maps to 。, ． and q.
            VectorPushBack(ch_vec, 216 + LSShift);	InsertMap("ァ", ch_vec, "ぁ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 201 + LSShift);	InsertMap("ィ", ch_vec, "ぃ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 225 + LSShift);	InsertMap("ゥ", ch_vec, "ぅ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 215 + RSShift);	InsertMap("ェ", ch_vec, "ぇ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 510 + RSShift);	InsertMap("ォ", ch_vec, "ぉ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 505 + RSShift);	InsertMap("ッ", ch_vec, "っ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 217 + LSShift);	InsertMap("ャ", ch_vec, "ゃ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 205 + LSShift);	InsertMap("ュ", ch_vec, "ゅ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 211 + RSShift);	InsertMap("ョ", ch_vec, "ょ", InputCustom.USE_NO_CUSTOM);
            // ヴ passes the katakana string in both the first and third argument.
            VectorPushBack(ch_vec, 200 + RSShift);	InsertMap("ヴ", ch_vec, "ヴ", InputCustom.USE_NO_CUSTOM);
            // 223 + LSShift (8415) is registered twice, once for ー and once, on the next line, for
            // －. Plain 223 is ヒ and x.
            VectorPushBack(ch_vec, 223 + LSShift);	InsertMap("ー", ch_vec, "ー", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 223 + LSShift);	InsertMap("－", ch_vec, "－", InputCustom.USE_NO_CUSTOM);
            // Plain 500 also maps to both ー and －, and later to "-". So ー has two codes, 8415 and
            // 500, and each of those codes leads to two strings.
            VectorPushBack(ch_vec, 500);				InsertMap("ー", ch_vec, "ー", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 500);				InsertMap("－", ch_vec, "－", InputCustom.USE_NO_CUSTOM);
            // 501 and 502 give ＾ and ￥ here and "^" and "\\" below. Each code serves a full-width
            // symbol and an ASCII one.
            VectorPushBack(ch_vec, 501);				InsertMap("＾", ch_vec, "＾", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 502);				InsertMap("￥", ch_vec, "￥", InputCustom.USE_NO_CUSTOM);

            // Full-width symbols reuse the codes of their ASCII counterparts further down, for
            // example ！ and "!" both use 1125, and ” and "\"" both use 1126.
            VectorPushBack(ch_vec, 1125);				InsertMap("！", ch_vec, "！", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1126);				InsertMap("”", ch_vec, "”", InputCustom.USE_NO_CUSTOM);
            // ／ is reachable from three codes: 102 + 16384 = 16486 here, 102 + 8192 = 8294 on the
            // next line, and 510 later. Plain 102 is the digit 2.
            VectorPushBack(ch_vec, 102 + RSShift);	InsertMap("／", ch_vec, "／", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 102 + LSShift);	InsertMap("／", ch_vec, "／", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1127);				InsertMap("＃", ch_vec, "＃", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1128);				InsertMap("＄", ch_vec, "＄", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1129);				InsertMap("％", ch_vec, "％", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1130);				InsertMap("＆", ch_vec, "＆", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1131);				InsertMap("’", ch_vec, "’", InputCustom.USE_NO_CUSTOM);
            // ’ is reachable from 1131 and from 107 + RSShift (16491). That same 16491 is also
            // registered for ］ later, so one code yields both strings.
            VectorPushBack(ch_vec, 107 + RSShift);	InsertMap("’", ch_vec, "’", InputCustom.USE_NO_CUSTOM);
            
            // Each full-width parenthesis is given both the RSShift and the LSShift form of one
            // digit's base: （ on 108 (8300 and 16492) and ） on 109 (8301 and 16493).
            VectorPushBack(ch_vec, 108 + RSShift);	InsertMap("（", ch_vec, "（", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 108 + LSShift);	InsertMap("（", ch_vec, "（", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 109 + RSShift);	InsertMap("）", ch_vec, "）", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 109 + LSShift);	InsertMap("）", ch_vec, "）", InputCustom.USE_NO_CUSTOM);
            // ＝ shares 1524 with "=". 1524 is 500 + 1024, and 500 is the "-" code.
            VectorPushBack(ch_vec, 1524);				InsertMap("＝", ch_vec, "＝", InputCustom.USE_NO_CUSTOM);
            
            // ～ has three codes: 103 + RSShift (16487), 1525, and 103 + LSShift (8295).
            VectorPushBack(ch_vec, 103 + RSShift);	InsertMap("～", ch_vec, "～", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1525);				InsertMap("～", ch_vec, "～", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 103 + LSShift);	InsertMap("～", ch_vec, "～", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1526);				InsertMap("｜", ch_vec, "｜", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1527);				InsertMap("｀", ch_vec, "｀", InputCustom.USE_NO_CUSTOM);
            
            // ［ comes from 106 with either shift (16490, 8298) and also from plain 504. 「 also
            // takes 104 with either shift, and 504.
            VectorPushBack(ch_vec, 106 + RSShift);	InsertMap("［", ch_vec, "［", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 106 + LSShift);	InsertMap("［", ch_vec, "［", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 104 + LSShift);	InsertMap("「", ch_vec, "「", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 104 + RSShift);	InsertMap("「", ch_vec, "「", InputCustom.USE_NO_CUSTOM);
            // 504 ends up mapped to 「 here, ［ a few lines down and "[" with the letters, so this
            // one code leads to three strings.
            VectorPushBack(ch_vec, 504);				InsertMap("「", ch_vec, "「", InputCustom.USE_NO_CUSTOM);
            
            VectorPushBack(ch_vec, 1528);				InsertMap("｛", ch_vec, "｛", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 504);				InsertMap("［", ch_vec, "［", InputCustom.USE_NO_CUSTOM);
            // ‘ reuses 1131, the code already given to ’ and later to "'".
            VectorPushBack(ch_vec, 1131);				InsertMap("‘", ch_vec, "‘", InputCustom.USE_NO_CUSTOM);
            // ： shares 506 with ":". ； shares 505 with ";" and with ン, so plain 505 leads to three
            // strings.
            VectorPushBack(ch_vec, 506);				InsertMap("：", ch_vec, "：", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 505);				InsertMap("；", ch_vec, "；", InputCustom.USE_NO_CUSTOM);

            // ］ takes 107 with either shift (16491, 8299) and plain 507. 」 takes 105 with either
            // shift and also plain 507.
            VectorPushBack(ch_vec, 107 + RSShift);	InsertMap("］", ch_vec, "］", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 107 + LSShift);	InsertMap("］", ch_vec, "］", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 105 + LSShift);	InsertMap("」", ch_vec, "」", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 105 + RSShift);	InsertMap("」", ch_vec, "」", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 507);				InsertMap("」", ch_vec, "」", InputCustom.USE_NO_CUSTOM);
            
            VectorPushBack(ch_vec, 1531);				InsertMap("｝", ch_vec, "｝", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 507);				InsertMap("］", ch_vec, "］", InputCustom.USE_NO_CUSTOM);
            // ＋ and ＊ share 1529 and 1530 with "+" and "*". Each is 1024 above the ; (505) or :
            // (506) code.
            VectorPushBack(ch_vec, 1529);				InsertMap("＋", ch_vec, "＋", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1530);				InsertMap("＊", ch_vec, "＊", InputCustom.USE_NO_CUSTOM);
            
            // 503 is registered for 、, ＠ and later "@", so it leads to three strings.
            VectorPushBack(ch_vec, 503);				InsertMap("、", ch_vec, "、", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 503);				InsertMap("＠", ch_vec, "＠", InputCustom.USE_NO_CUSTOM);
            // ， uses plain 215, the "p" code. 。 and ． both use 216, the "q" code, which is also
            // the base of ァ.
            VectorPushBack(ch_vec, 215);				InsertMap("，", ch_vec, "，", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 216);				InsertMap("。", ch_vec, "。", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 216);				InsertMap("．", ch_vec, "．", InputCustom.USE_NO_CUSTOM);
            
            // 510 maps to ・, ／ and later "/".
            VectorPushBack(ch_vec, 510);				InsertMap("・", ch_vec, "・", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 510);				InsertMap("／", ch_vec, "／", InputCustom.USE_NO_CUSTOM);
            // ＜ and ＞ take 1532 and 1533, the "<" and ">" codes below. Each is 1024 above the code
            // for "," (508) or "." (509).
            VectorPushBack(ch_vec, 1532);				InsertMap("＜", ch_vec, "＜", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1533);				InsertMap("＞", ch_vec, "＞", InputCustom.USE_NO_CUSTOM);
            // ？ is reached through the digit-1 base 101 with either shift (8293 here, 16485 next).
            // It is not given 1534, the code "?" uses.
            VectorPushBack(ch_vec, 101 + LSShift);	InsertMap("？", ch_vec, "？", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 101 + RSShift);	InsertMap("？", ch_vec, "？", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1535);				InsertMap("＿", ch_vec, "＿", InputCustom.USE_NO_CUSTOM);
            // ＿ comes from 1535 and from 511 + RSShift (16895), the largest code in the table.
            // Plain 511 is never registered.
            VectorPushBack(ch_vec, 511 + RSShift);	InsertMap("＿", ch_vec, "＿", InputCustom.USE_NO_CUSTOM);
            // Full-width space has two codes, 1434 and 410, the same pair the ASCII space gets at
            // the end. 1434 is 410 + 1024.
            VectorPushBack(ch_vec, 1434);				InsertMap("　", ch_vec, "　", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 410);				InsertMap("　", ch_vec, "　", InputCustom.USE_NO_CUSTOM);
            
            VectorPushBack(ch_vec, 101);				InsertMap("１", ch_vec, "１", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 102);				InsertMap("２", ch_vec, "２", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 103);				InsertMap("３", ch_vec, "３", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 104);				InsertMap("４", ch_vec, "４", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 105);				InsertMap("５", ch_vec, "５", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 106);				InsertMap("６", ch_vec, "６", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 107);				InsertMap("７", ch_vec, "７", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 108);				InsertMap("８", ch_vec, "８", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 109);				InsertMap("９", ch_vec, "９", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 100);				InsertMap("０", ch_vec, "０", InputCustom.USE_NO_CUSTOM);

            // ASCII digits reuse the full-width digits' codes, so 101 maps to both １ and 1.
            VectorPushBack(ch_vec, 101);				InsertMap("1", ch_vec, "1", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 102);				InsertMap("2", ch_vec, "2", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 103);				InsertMap("3", ch_vec, "3", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 104);				InsertMap("4", ch_vec, "4", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 105);				InsertMap("5", ch_vec, "5", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 106);				InsertMap("6", ch_vec, "6", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 107);				InsertMap("7", ch_vec, "7", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 108);				InsertMap("8", ch_vec, "8", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 109);				InsertMap("9", ch_vec, "9", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 100);				InsertMap("0", ch_vec, "0", InputCustom.USE_NO_CUSTOM);

            // The 500–511 block holds punctuation, and almost every member is shared with a kana
            // or full-width entry above. For example, 502 gives both ￥ and "\\".
            VectorPushBack(ch_vec, 500);				InsertMap("-", ch_vec, "-", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 501);				InsertMap("^", ch_vec, "^", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 502);				InsertMap("\\", ch_vec,"\\", InputCustom.USE_NO_CUSTOM);
            // Lowercase letters reuse the 200–225 bases of the plain kana. q is 216, like 。, and w
            // is 222, like カ.
            VectorPushBack(ch_vec, 216);				InsertMap("q", ch_vec, "q", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 222);				InsertMap("w", ch_vec, "w", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 204);				InsertMap("e", ch_vec, "e", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 217);				InsertMap("r", ch_vec, "r", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 219);				InsertMap("t", ch_vec, "t", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 224);				InsertMap("y", ch_vec, "y", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 220);				InsertMap("u", ch_vec, "u", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 208);				InsertMap("i", ch_vec, "i", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 214);				InsertMap("o", ch_vec, "o", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 215);				InsertMap("p", ch_vec, "p", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 503);				InsertMap("@", ch_vec, "@", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 504);				InsertMap("[", ch_vec, "[", InputCustom.USE_NO_CUSTOM);

            // This run continues the same reuse: a is 200 like ウ, s is 218 like シ, and d is 203
            // like テ.
            VectorPushBack(ch_vec, 200);				InsertMap("a", ch_vec, "a", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 218);				InsertMap("s", ch_vec, "s", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 203);				InsertMap("d", ch_vec, "d", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 205);				InsertMap("f", ch_vec, "f", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 206);				InsertMap("g", ch_vec, "g", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 207);				InsertMap("h", ch_vec, "h", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 209);				InsertMap("j", ch_vec, "j", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 210);				InsertMap("k", ch_vec, "k", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 211);				InsertMap("l", ch_vec, "l", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 505);				InsertMap(";", ch_vec, ";", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 506);				InsertMap(":", ch_vec, ":", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 507);				InsertMap("]", ch_vec, "]", InputCustom.USE_NO_CUSTOM);
            // The remaining letters also share with kana: z is 225, the base of ゥ, and x is 223,
            // shared with ヒ.
            VectorPushBack(ch_vec, 225);				InsertMap("z", ch_vec, "z", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 223);				InsertMap("x", ch_vec, "x", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 202);				InsertMap("c", ch_vec, "c", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 221);				InsertMap("v", ch_vec, "v", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 201);				InsertMap("b", ch_vec, "b", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 213);				InsertMap("n", ch_vec, "n", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 212);				InsertMap("m", ch_vec, "m", InputCustom.USE_NO_CUSTOM);
            // ",", "." and "/" take 508, 509 and 510, which are also ネ, ホ and ・.
            VectorPushBack(ch_vec, 508);				InsertMap(",", ch_vec, ",", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 509);				InsertMap(".", ch_vec, ".", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 510);				InsertMap("/", ch_vec, "/", InputCustom.USE_NO_CUSTOM);

            // Each of these symbols' codes is its paired digit's code plus 1024. "!" is 101 + 1024
            // = 1125, and ")" is 109 + 1024 = 1133.
            VectorPushBack(ch_vec, 1125);				InsertMap("!", ch_vec, "!", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1126);				InsertMap("\"", ch_vec,"\"", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1127);				InsertMap("#", ch_vec, "#", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1128);				InsertMap("$", ch_vec, "$", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1129);				InsertMap("%", ch_vec, "%", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1130);				InsertMap("&", ch_vec, "&", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1131);				InsertMap("'", ch_vec, "'", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1132);				InsertMap("(", ch_vec, "(", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1133);				InsertMap(")", ch_vec, ")", InputCustom.USE_NO_CUSTOM);
            // The same +1024 pairing links each of these to a 500-range symbol: "=" is 500 + 1024,
            // "~" is 501 + 1024, and "|" is 502 + 1024.
            VectorPushBack(ch_vec, 1524);				InsertMap("=", ch_vec, "=", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1525);				InsertMap("~", ch_vec, "~", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1526);				InsertMap("|", ch_vec, "|", InputCustom.USE_NO_CUSTOM);

            // Each uppercase letter's code is the lowercase letter's code plus 1024. Q is 216 +
            // 1024 = 1240, and W is 222 + 1024 = 1246.
            VectorPushBack(ch_vec, 1240);				InsertMap("Q", ch_vec, "Q", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1246);				InsertMap("W", ch_vec, "W", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1228);				InsertMap("E", ch_vec, "E", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1241);				InsertMap("R", ch_vec, "R", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1243);				InsertMap("T", ch_vec, "T", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1248);				InsertMap("Y", ch_vec, "Y", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1244);				InsertMap("U", ch_vec, "U", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1232);				InsertMap("I", ch_vec, "I", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1238);				InsertMap("O", ch_vec, "O", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1239);				InsertMap("P", ch_vec, "P", InputCustom.USE_NO_CUSTOM);

            // "`" and "{" follow the same +1024 pairing with "@" (503) and "[" (504).
            VectorPushBack(ch_vec, 1527);				InsertMap("`", ch_vec, "`", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1528);				InsertMap("{", ch_vec, "{", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1224);				InsertMap("A", ch_vec, "A", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1242);				InsertMap("S", ch_vec, "S", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1227);				InsertMap("D", ch_vec, "D", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1229);				InsertMap("F", ch_vec, "F", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1230);				InsertMap("G", ch_vec, "G", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1231);				InsertMap("H", ch_vec, "H", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1233);				InsertMap("J", ch_vec, "J", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1234);				InsertMap("K", ch_vec, "K", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1235);				InsertMap("L", ch_vec, "L", InputCustom.USE_NO_CUSTOM);
            // "+", "*" and "}" are 1024 above ";" (505), ":" (506) and "]" (507).
            VectorPushBack(ch_vec, 1529);				InsertMap("+", ch_vec, "+", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1530);				InsertMap("*", ch_vec, "*", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1531);				InsertMap("}", ch_vec, "}", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1249);				InsertMap("Z", ch_vec, "Z", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1247);				InsertMap("X", ch_vec, "X", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1226);				InsertMap("C", ch_vec, "C", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1245);				InsertMap("V", ch_vec, "V", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1225);				InsertMap("B", ch_vec, "B", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1237);				InsertMap("N", ch_vec, "N", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(ch_vec, 1236);				InsertMap("M", ch_vec, "M", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1532);				InsertMap("<", ch_vec, "<", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1533);				InsertMap(">", ch_vec, ">", InputCustom.USE_NO_CUSTOM);
            // "?" is 510 + 1024. "_" is 511 + 1024, although no entry registers plain 511.
            VectorPushBack(ch_vec, 1534);				InsertMap("?", ch_vec, "?", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 1535);				InsertMap("_", ch_vec, "_", InputCustom.USE_NO_CUSTOM);

            // The ASCII space takes both 1434 and 410, the same codes as the full-width space, so
            // each code leads to both space strings.
            VectorPushBack(ch_vec, 1434);				InsertMap(" ", ch_vec, " ", InputCustom.USE_NO_CUSTOM);
            VectorPushBack(ch_vec, 410);				InsertMap(" ", ch_vec, " ", InputCustom.USE_NO_CUSTOM);
        }
    }
}
