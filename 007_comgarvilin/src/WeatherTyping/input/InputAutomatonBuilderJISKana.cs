/*
 * Fills in the JIS kana key table by passing one key-code sequence per entry to InsertMap. Each
 * entry pairs a sequence with a first string (katakana, or the symbol itself) and a third string
 * (the matching hiragana, or the same symbol). init lets the parent builder run first, then adds
 * plain kana, two-code voiced and semi-voiced kana, small kana, full-width symbols, digits,
 * letters and ASCII symbols. It adds more entries only when EnableInputShiftKana() returns true.
 * GetStringFromKeycode gives the label for a single code, overriding the parent for 502, 503, 504
 * and most codes with the 1024 bit set.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using com.garvilin.WeatherTyping.game;
using com.garvilin.WeatherTyping.plugin.input;

namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Adds no fields of its own. Everything it contributes goes through the inherited
    /// VectorPushBack and InsertMap calls in init and through the label override in
    /// GetStringFromKeycode.
    /// </summary>
    public class InputAutomatonBuilderJISKana : InputAutomatonBuilderKana
    {
        /// <summary>
        /// Sets up nothing beyond the base constructor, so the table stays empty until init is
        /// called.
        /// </summary>
        public InputAutomatonBuilderJISKana()
            : base()
        {
        }
        /// <summary>
        /// Builds the whole table in one pass. Every entry follows the same rhythm: push one or two
        /// codes onto stroke, then call InsertMap. Each code at or above 1024 used here equals 1024
        /// plus a code that also appears alone; for example 1230 = 1024 + 206, and 206 alone gives
        /// キ. All entries pass InputCustom.USE_NO_CUSTOM, so inputMethodCustom is consulted only by
        /// the base.
        /// </summary>
        public override void init(IInputFilter inputMethodCustom)
        {
            // Must run first so the parent's setup with the same filter is done before any entry
            // below is inserted. The entries here are added on top of whatever the base builds.
            base.init(inputMethodCustom);

            // This one list is reused for every entry and is never cleared in this method. Each
            // push-then-insert group reads as a separate sequence only if InsertMap leaves the
            // list empty afterwards, so any new entry must keep the same rhythm.
            List<int> stroke = new List<int>();

            // The single code 103 makes up the whole sequence for ア. Code 103 is used again
            // further down for the digit 3, so one sequence is bound to two outputs, and how the
            // two are told apart is left to InsertMap.
            VectorPushBack(stroke, 103);
            // The first string is the katakana form and the third is the hiragana form. Entries
            // for ヵ, ヶ, ヴ and the symbols put the same string in both slots.
            InsertMap("ア", stroke, "あ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 204);
            InsertMap("イ", stroke, "い", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 104);
            InsertMap("ウ", stroke, "う", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 105);
            InsertMap("エ", stroke, "え", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 106);
            InsertMap("オ", stroke, "お", InputCustom.USE_NO_CUSTOM);

            // Code 219 for カ is reused below as the first key of ガ (219 then 503, or 219 then
            // 1527) and for the letter t.
            VectorPushBack(stroke, 219);
            InsertMap("カ", stroke, "か", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 206);
            InsertMap("キ", stroke, "き", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 207);
            InsertMap("ク", stroke, "く", InputCustom.USE_NO_CUSTOM);

            // Code 506 is shared by ケ, the full-width colon ： and the ASCII colon. It is also the
            // first key of ゲ when followed by 503 or 1527.
            VectorPushBack(stroke, 506);
            InsertMap("ケ", stroke, "け", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 201);
            InsertMap("コ", stroke, "こ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 223);
            InsertMap("サ", stroke, "さ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 203);
            InsertMap("シ", stroke, "し", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 217);
            InsertMap("ス", stroke, "す", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 215);
            InsertMap("セ", stroke, "せ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 202);
            InsertMap("ソ", stroke, "そ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 216);
            InsertMap("タ", stroke, "た", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 200);
            InsertMap("チ", stroke, "ち", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 225);
            InsertMap("ツ", stroke, "つ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 222);
            InsertMap("テ", stroke, "て", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 218);
            InsertMap("ト", stroke, "と", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 220);
            InsertMap("ナ", stroke, "な", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 208);
            InsertMap("ニ", stroke, "に", InputCustom.USE_NO_CUSTOM);

            // Code 101 also maps to the digit 1, and 1125 (1024 + 101) gives both ヌ and the
            // exclamation marks.
            VectorPushBack(stroke, 101);
            InsertMap("ヌ", stroke, "ぬ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 508);
            InsertMap("ネ", stroke, "ね", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 210);
            InsertMap("ノ", stroke, "の", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 205);
            InsertMap("ハ", stroke, "は", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 221);
            InsertMap("ヒ", stroke, "ひ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 102);
            InsertMap("フ", stroke, "ふ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 501);
            InsertMap("ヘ", stroke, "へ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 500);
            InsertMap("ホ", stroke, "ほ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 209);
            InsertMap("マ", stroke, "ま", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 213);
            InsertMap("ミ", stroke, "み", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 507);
            InsertMap("ム", stroke, "む", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 510);
            InsertMap("メ", stroke, "め", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 212);
            InsertMap("モ", stroke, "も", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 107);
            InsertMap("ヤ", stroke, "や", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 108);
            InsertMap("ユ", stroke, "ゆ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 109);
            InsertMap("ヨ", stroke, "よ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 214);
            InsertMap("ラ", stroke, "ら", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 211);
            InsertMap("リ", stroke, "り", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 509);
            InsertMap("ル", stroke, "る", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 505);
            InsertMap("レ", stroke, "れ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 511);
            InsertMap("ロ", stroke, "ろ", InputCustom.USE_NO_CUSTOM);

            // Code 100 gives ワ and also the digit 0, while its 1024 variant 1124 is used for ヲ
            // just below.
            VectorPushBack(stroke, 100);
            InsertMap("ワ", stroke, "わ", InputCustom.USE_NO_CUSTOM);

            // 1124 is one of the ten 1024-bit codes that GetStringFromKeycode hands back to the
            // base, so its label is not blanked.
            VectorPushBack(stroke, 1124);
            InsertMap("ヲ", stroke, "を", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 224);
            InsertMap("ン", stroke, "ん", InputCustom.USE_NO_CUSTOM);

            // Two-code sequence: the カ key 219 followed by 503, which GetStringFromKeycode labels
            // ゛. Every voiced entry in this run is built the same way from the plain kana's code,
            // e.g. ザ is 223 then 503 because サ is 223.
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 503);
            InsertMap("ガ", stroke, "が", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 206);
            VectorPushBack(stroke, 503);
            InsertMap("ギ", stroke, "ぎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 503);
            InsertMap("グ", stroke, "ぐ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 506);
            VectorPushBack(stroke, 503);
            InsertMap("ゲ", stroke, "げ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 503);
            InsertMap("ゴ", stroke, "ご", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 503);
            InsertMap("ザ", stroke, "ざ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 203);
            VectorPushBack(stroke, 503);
            InsertMap("ジ", stroke, "じ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 503);
            InsertMap("ズ", stroke, "ず", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 503);
            InsertMap("ゼ", stroke, "ぜ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 503);
            InsertMap("ゾ", stroke, "ぞ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 216);
            VectorPushBack(stroke, 503);
            InsertMap("ダ", stroke, "だ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 200);
            VectorPushBack(stroke, 503);
            InsertMap("ヂ", stroke, "ぢ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 225);
            VectorPushBack(stroke, 503);
            InsertMap("ヅ", stroke, "づ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 222);
            VectorPushBack(stroke, 503);
            InsertMap("デ", stroke, "で", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 218);
            VectorPushBack(stroke, 503);
            InsertMap("ド", stroke, "ど", InputCustom.USE_NO_CUSTOM);

            // The は-row keys 205, 221, 102, 501 and 500 take 503 for バ to ボ here and 504 for パ to
            // ポ in the next run.
            VectorPushBack(stroke, 205);
            VectorPushBack(stroke, 503);
            InsertMap("バ", stroke, "ば", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 503);
            InsertMap("ビ", stroke, "び", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 102);
            VectorPushBack(stroke, 503);
            InsertMap("ブ", stroke, "ぶ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 501);
            VectorPushBack(stroke, 503);
            InsertMap("ベ", stroke, "べ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 500);
            VectorPushBack(stroke, 503);
            InsertMap("ボ", stroke, "ぼ", InputCustom.USE_NO_CUSTOM);

            // 504 is the code GetStringFromKeycode labels ゜. It is only ever the second key here,
            // after one of the は-row keys 205, 221, 102, 501 or 500.
            VectorPushBack(stroke, 205);
            VectorPushBack(stroke, 504);
            InsertMap("パ", stroke, "ぱ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 504);
            InsertMap("ピ", stroke, "ぴ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 102);
            VectorPushBack(stroke, 504);
            InsertMap("プ", stroke, "ぷ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 501);
            VectorPushBack(stroke, 504);
            InsertMap("ペ", stroke, "ぺ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 500);
            VectorPushBack(stroke, 504);
            InsertMap("ポ", stroke, "ぽ", InputCustom.USE_NO_CUSTOM);

            // 追加
            VectorPushBack(stroke, 1243);
            // From here the codes carry the 1024 bit. Several give a second way to reach a kana
            // that already has a plain code (キ by 206 or 1230). 1243 is new and gives ヵ, the same
            // string in both slots; the letter T also uses 1243 further down.
            InsertMap("ヵ", stroke, "ヵ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1230);
            // Worked example: 1230 - 1024 = 206, the plain code for キ, so both the bare key and
            // its 1024 variant produce キ.
            InsertMap("キ", stroke, "き", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1231);
            InsertMap("ク", stroke, "く", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1530);
            // 1530 gives ヶ here. Inside the EnableInputShiftKana block the same code also gives ケ,
            // so turning that option on binds a second kana to it.
            InsertMap("ヶ", stroke, "ヶ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1225);
            InsertMap("コ", stroke, "こ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1247);
            InsertMap("サ", stroke, "さ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1227);
            InsertMap("シ", stroke, "し", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1241);
            InsertMap("ス", stroke, "す", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1239);
            InsertMap("セ", stroke, "せ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1226);
            InsertMap("ソ", stroke, "そ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1240);
            InsertMap("タ", stroke, "た", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1224);
            InsertMap("チ", stroke, "ち", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1246);
            InsertMap("テ", stroke, "て", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1242);
            InsertMap("ト", stroke, "と", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1244);
            InsertMap("ナ", stroke, "な", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1232);
            InsertMap("ニ", stroke, "に", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1125);
            InsertMap("ヌ", stroke, "ぬ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1234);
            InsertMap("ノ", stroke, "の", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1229);
            // 1229 gives the small ヮ/ゎ pair. It is also used for F and, when EnableInputShiftKana
            // is true, for ハ, which makes it one of the codes that gain a second kana under that
            // option.
            InsertMap("ヮ", stroke, "ゎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1245);
            // 1245 gives ヰ here and V below. The EnableInputShiftKana block adds ヒ to the same
            // code.
            InsertMap("ヰ", stroke, "ゐ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1126);
            InsertMap("フ", stroke, "ふ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1525);
            // 1525 gives ヱ and is also used for ～ and ~. The EnableInputShiftKana block adds ヘ.
            InsertMap("ヱ", stroke, "ゑ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            InsertMap("ホ", stroke, "ほ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1233);
            InsertMap("マ", stroke, "ま", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1237);
            InsertMap("ミ", stroke, "み", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1236);
            InsertMap("モ", stroke, "も", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1238);
            InsertMap("ラ", stroke, "ら", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1235);
            InsertMap("リ", stroke, "り", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1529);
            InsertMap("レ", stroke, "れ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1535);
            InsertMap("ロ", stroke, "ろ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1248);
            InsertMap("ン", stroke, "ん", InputCustom.USE_NO_CUSTOM);

            // Voiced forms reached from the 1024-bit base codes: 1230 (キ) then 503 gives ギ,
            // mirroring the earlier 206-then-503 path.
            VectorPushBack(stroke, 1230);
            VectorPushBack(stroke, 503);
            InsertMap("ギ", stroke, "ぎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1231);
            VectorPushBack(stroke, 503);
            InsertMap("グ", stroke, "ぐ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1225);
            VectorPushBack(stroke, 503);
            InsertMap("ゴ", stroke, "ご", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1247);
            VectorPushBack(stroke, 503);
            InsertMap("ザ", stroke, "ざ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1227);
            VectorPushBack(stroke, 503);
            InsertMap("ジ", stroke, "じ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1241);
            VectorPushBack(stroke, 503);
            InsertMap("ズ", stroke, "ず", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1239);
            VectorPushBack(stroke, 503);
            InsertMap("ゼ", stroke, "ぜ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1226);
            VectorPushBack(stroke, 503);
            InsertMap("ゾ", stroke, "ぞ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1240);
            VectorPushBack(stroke, 503);
            InsertMap("ダ", stroke, "だ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1224);
            VectorPushBack(stroke, 503);
            InsertMap("ヂ", stroke, "ぢ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1246);
            VectorPushBack(stroke, 503);
            InsertMap("デ", stroke, "で", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1242);
            VectorPushBack(stroke, 503);
            InsertMap("ド", stroke, "ど", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1126);
            VectorPushBack(stroke, 503);
            InsertMap("ブ", stroke, "ぶ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            VectorPushBack(stroke, 503);
            InsertMap("ボ", stroke, "ぼ", InputCustom.USE_NO_CUSTOM);

            // Semi-voiced forms from 1024-bit bases exist only for フ (1126) and ホ (1524) in this
            // unconditional part. ハ, ヒ and ヘ get theirs only inside the EnableInputShiftKana
            // block.
            VectorPushBack(stroke, 1126);
            VectorPushBack(stroke, 504);
            InsertMap("プ", stroke, "ぷ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            VectorPushBack(stroke, 504);
            InsertMap("ポ", stroke, "ぽ", InputCustom.USE_NO_CUSTOM);

            // 追加
            VectorPushBack(stroke, 219);
            // A second set of voiced sequences ends in 1527 instead of 503; 1527 = 1024 + 503.
            // GetStringFromKeycode returns an empty label for 1527, since it is not on the short
            // list of 1024-bit codes passed to the base.
            VectorPushBack(stroke, 1527);
            InsertMap("ガ", stroke, "が", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 206);
            VectorPushBack(stroke, 1527);
            InsertMap("ギ", stroke, "ぎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 1527);
            InsertMap("グ", stroke, "ぐ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 506);
            VectorPushBack(stroke, 1527);
            InsertMap("ゲ", stroke, "げ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 1527);
            InsertMap("ゴ", stroke, "ご", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 1527);
            InsertMap("ザ", stroke, "ざ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 203);
            VectorPushBack(stroke, 1527);
            InsertMap("ジ", stroke, "じ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 1527);
            InsertMap("ズ", stroke, "ず", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 1527);
            InsertMap("ゼ", stroke, "ぜ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 1527);
            InsertMap("ゾ", stroke, "ぞ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 216);
            VectorPushBack(stroke, 1527);
            InsertMap("ダ", stroke, "だ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 200);
            VectorPushBack(stroke, 1527);
            InsertMap("ヂ", stroke, "ぢ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 225);
            VectorPushBack(stroke, 1527);
            InsertMap("ヅ", stroke, "づ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 222);
            VectorPushBack(stroke, 1527);
            InsertMap("デ", stroke, "で", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 218);
            VectorPushBack(stroke, 1527);
            InsertMap("ド", stroke, "ど", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 205);
            VectorPushBack(stroke, 1527);
            InsertMap("バ", stroke, "ば", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 1527);
            InsertMap("ビ", stroke, "び", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 102);
            VectorPushBack(stroke, 1527);
            InsertMap("ブ", stroke, "ぶ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 501);
            VectorPushBack(stroke, 1527);
            InsertMap("ベ", stroke, "べ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 500);
            VectorPushBack(stroke, 1527);
            InsertMap("ボ", stroke, "ぼ", InputCustom.USE_NO_CUSTOM);

            // Combines both variants: a 1024-bit base code followed by 1527. For example 1230 then
            // 1527 gives ギ, a third sequence for that kana besides 206+503 and 206+1527.
            VectorPushBack(stroke, 1230);
            VectorPushBack(stroke, 1527);
            InsertMap("ギ", stroke, "ぎ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1231);
            VectorPushBack(stroke, 1527);
            InsertMap("グ", stroke, "ぐ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1225);
            VectorPushBack(stroke, 1527);
            InsertMap("ゴ", stroke, "ご", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1247);
            VectorPushBack(stroke, 1527);
            InsertMap("ザ", stroke, "ざ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1227);
            VectorPushBack(stroke, 1527);
            InsertMap("ジ", stroke, "じ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1241);
            VectorPushBack(stroke, 1527);
            InsertMap("ズ", stroke, "ず", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1239);
            VectorPushBack(stroke, 1527);
            InsertMap("ゼ", stroke, "ぜ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1226);
            VectorPushBack(stroke, 1527);
            InsertMap("ゾ", stroke, "ぞ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1240);
            VectorPushBack(stroke, 1527);
            InsertMap("ダ", stroke, "だ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1224);
            VectorPushBack(stroke, 1527);
            InsertMap("ヂ", stroke, "ぢ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1246);
            VectorPushBack(stroke, 1527);
            InsertMap("デ", stroke, "で", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1242);
            VectorPushBack(stroke, 1527);
            InsertMap("ド", stroke, "ど", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1126);
            VectorPushBack(stroke, 1527);
            InsertMap("ブ", stroke, "ぶ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            VectorPushBack(stroke, 1527);
            InsertMap("ボ", stroke, "ぼ", InputCustom.USE_NO_CUSTOM);

            // 1526 is inserted for the long-vowel mark ー, the full-width hyphen －, the full-width
            // bar ｜ and the ASCII bar. All of them share one single-code sequence.
            VectorPushBack(stroke, 1526);
            InsertMap("ー", stroke, "ー", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1526);
            InsertMap("－", stroke, "－", InputCustom.USE_NO_CUSTOM);

            // Small kana all use 1024-bit codes: 1127–1133 (the 1024 variants of 103–109) and
            // 1228. These, with 1124 and 1249, are exactly the codes GetStringFromKeycode passes
            // to the base rather than blanking.
            VectorPushBack(stroke, 1127);
            InsertMap("ァ", stroke, "ぁ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1228);
            InsertMap("ィ", stroke, "ぃ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1128);
            InsertMap("ゥ", stroke, "ぅ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1129);
            InsertMap("ェ", stroke, "ぇ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1130);
            InsertMap("ォ", stroke, "ぉ", InputCustom.USE_NO_CUSTOM);

            // 1249 gives the small ッ and, further down, the capital Z.
            VectorPushBack(stroke, 1249);
            InsertMap("ッ", stroke, "っ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1131);
            InsertMap("ャ", stroke, "ゃ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1132);
            InsertMap("ュ", stroke, "ゅ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1133);
            InsertMap("ョ", stroke, "ょ", InputCustom.USE_NO_CUSTOM);

            // ヴ is built like the other voiced entries (ウ's code 104, then 503) but puts the
            // katakana string in both slots.
            VectorPushBack(stroke, 104);
            VectorPushBack(stroke, 503);
            InsertMap("ヴ", stroke, "ヴ", InputCustom.USE_NO_CUSTOM);

            // 502 gives ー and － here and ￥ and the backslash below. GetStringFromKeycode labels
            // this code ー.
            VectorPushBack(stroke, 502);
            InsertMap("ー", stroke, "ー", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 502);
            InsertMap("－", stroke, "－", InputCustom.USE_NO_CUSTOM);

            // 501 is also ヘ's code, so the full-width caret shares a sequence with a kana. The
            // ASCII caret does the same further down.
            VectorPushBack(stroke, 501);
            InsertMap("＾", stroke, "＾", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 502);
            InsertMap("￥", stroke, "￥", InputCustom.USE_NO_CUSTOM);

            // These full-width symbols use the same codes as the ASCII symbols entered later, e.g.
            // 1125 for both ！ and !, so each of those codes is bound to a full-width and an ASCII
            // output.
            VectorPushBack(stroke, 1125);
            InsertMap("！", stroke, "！", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1126);
            InsertMap("”", stroke, "”", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1127);
            InsertMap("＃", stroke, "＃", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1128);
            InsertMap("＄", stroke, "＄", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1129);
            InsertMap("％", stroke, "％", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1130);
            InsertMap("＆", stroke, "＆", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1131);
            InsertMap("’", stroke, "’", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1132);
            InsertMap("（", stroke, "（", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1133);
            InsertMap("）", stroke, "）", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            InsertMap("＝", stroke, "＝", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1525);
            InsertMap("～", stroke, "～", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1526);
            InsertMap("｜", stroke, "｜", InputCustom.USE_NO_CUSTOM);

            // ＠ uses 503, the same code that serves as the voiced second key. The ASCII @ below
            // uses it as well.
            VectorPushBack(stroke, 503);
            InsertMap("＠", stroke, "＠", InputCustom.USE_NO_CUSTOM);

            // 1528 is shared by 「, ［, ｛ and the ASCII {. In the EnableInputShiftKana block it is
            // also the second key for パ, ピ and ペ.
            VectorPushBack(stroke, 1528);
            InsertMap("「", stroke, "「", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1528);
            InsertMap("［", stroke, "［", InputCustom.USE_NO_CUSTOM);

            // 1527 gives ‘, ｀ and the ASCII backquote on its own, besides acting as the voiced
            // second key above.
            VectorPushBack(stroke, 1527);
            InsertMap("‘", stroke, "‘", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1527);
            InsertMap("｀", stroke, "｀", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1528);
            InsertMap("｛", stroke, "｛", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 505);
            InsertMap("；", stroke, "；", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 506);
            InsertMap("：", stroke, "：", InputCustom.USE_NO_CUSTOM);

            // 1531 is shared by 」, ］, ｝ and the ASCII }.
            VectorPushBack(stroke, 1531);
            InsertMap("」", stroke, "」", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1531);
            InsertMap("］", stroke, "］", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1529);
            InsertMap("＋", stroke, "＋", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1530);
            InsertMap("＊", stroke, "＊", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1531);
            InsertMap("｝", stroke, "｝", InputCustom.USE_NO_CUSTOM);

            // 1532 to 1535 each carry several marks: 1532 for 、，＜<, 1533 for 。．＞>, 1534 for ・／？?
            // and 1535 for ＿_ as well as ロ.
            VectorPushBack(stroke, 1532);
            InsertMap("、", stroke, "、", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1532);
            InsertMap("，", stroke, "，", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1533);
            InsertMap("。", stroke, "。", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1533);
            InsertMap("．", stroke, "．", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1534);
            InsertMap("・", stroke, "・", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1534);
            InsertMap("／", stroke, "／", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1532);
            InsertMap("＜", stroke, "＜", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1533);
            InsertMap("＞", stroke, "＞", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1534);
            InsertMap("？", stroke, "？", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1535);
            InsertMap("＿", stroke, "＿", InputCustom.USE_NO_CUSTOM);

            // The full-width space is reachable by 1434 and by 410; 1434 = 1024 + 410, so both the
            // bare key and its variant give the space.
            VectorPushBack(stroke, 1434);
            InsertMap("　", stroke, "　", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 410);
            InsertMap("　", stroke, "　", InputCustom.USE_NO_CUSTOM);

            // Digits 1–9 use 101–109 and 0 uses 100. These are the same codes as the kana ヌ, フ, ア,
            // ウ, エ, オ, ヤ, ユ, ヨ and ワ, so each such code has a kana and a digit output.
            VectorPushBack(stroke, 101);
            InsertMap("1", stroke, "1", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 102);
            InsertMap("2", stroke, "2", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 103);
            InsertMap("3", stroke, "3", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 104);
            InsertMap("4", stroke, "4", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 105);
            InsertMap("5", stroke, "5", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 106);
            InsertMap("6", stroke, "6", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 107);
            InsertMap("7", stroke, "7", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 108);
            InsertMap("8", stroke, "8", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 109);
            InsertMap("9", stroke, "9", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 100);
            InsertMap("0", stroke, "0", InputCustom.USE_NO_CUSTOM);

            // 500, 501 and 502 serve as ホ, ヘ and the long-vowel code elsewhere in this table.
            VectorPushBack(stroke, 500);
            InsertMap("-", stroke, "-", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 501);
            InsertMap("^", stroke, "^", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 502);
            InsertMap("\\", stroke, "\\", InputCustom.USE_NO_CUSTOM);

            // Lowercase letters reuse the plain kana codes (q is 216 like タ, a is 200 like チ). The
            // table therefore always holds a letter and a kana for many single codes.
            VectorPushBack(stroke, 216);
            InsertMap("q", stroke, "q", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 222);
            InsertMap("w", stroke, "w", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 204);
            InsertMap("e", stroke, "e", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 217);
            InsertMap("r", stroke, "r", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 219);
            InsertMap("t", stroke, "t", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 224);
            InsertMap("y", stroke, "y", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 220);
            InsertMap("u", stroke, "u", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 208);
            InsertMap("i", stroke, "i", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 214);
            InsertMap("o", stroke, "o", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 215);
            InsertMap("p", stroke, "p", InputCustom.USE_NO_CUSTOM);

            // @ and [ take 503 and 504, the two codes that also act as the second key of voiced
            // and semi-voiced kana.
            VectorPushBack(stroke, 503);
            InsertMap("@", stroke, "@", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 504);
            InsertMap("[", stroke, "[", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 200);
            InsertMap("a", stroke, "a", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 218);
            InsertMap("s", stroke, "s", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 203);
            InsertMap("d", stroke, "d", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 205);
            InsertMap("f", stroke, "f", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 206);
            InsertMap("g", stroke, "g", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 207);
            InsertMap("h", stroke, "h", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 209);
            InsertMap("j", stroke, "j", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 210);
            InsertMap("k", stroke, "k", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 211);
            InsertMap("l", stroke, "l", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 505);
            InsertMap(";", stroke, ";", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 506);
            InsertMap(":", stroke, ":", InputCustom.USE_NO_CUSTOM);

            // 507 gives ] here and ム earlier.
            VectorPushBack(stroke, 507);
            InsertMap("]", stroke, "]", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 225);
            InsertMap("z", stroke, "z", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 223);
            InsertMap("x", stroke, "x", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 202);
            InsertMap("c", stroke, "c", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 221);
            InsertMap("v", stroke, "v", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 201);
            InsertMap("b", stroke, "b", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 213);
            InsertMap("n", stroke, "n", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 212);
            InsertMap("m", stroke, "m", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 508);
            InsertMap(",", stroke, ",", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 509);
            InsertMap(".", stroke, ".", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 510);
            InsertMap("/", stroke, "/", InputCustom.USE_NO_CUSTOM);

            // ASCII symbols reached with 1024-bit codes. These are the same codes as the
            // full-width set above and, for 1127–1133, the same as the small kana.
            VectorPushBack(stroke, 1125);
            InsertMap("!", stroke, "!", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1126);
            InsertMap("\"", stroke, "\"", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1127);
            InsertMap("#", stroke, "#", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1128);
            InsertMap("$", stroke, "$", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1129);
            InsertMap("%", stroke, "%", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1130);
            InsertMap("&", stroke, "&", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1131);
            InsertMap("'", stroke, "'", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1132);
            InsertMap("(", stroke, "(", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1133);
            InsertMap(")", stroke, ")", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1524);
            InsertMap("=", stroke, "=", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1525);
            InsertMap("~", stroke, "~", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1526);
            InsertMap("|", stroke, "|", InputCustom.USE_NO_CUSTOM);

            // Capitals use the lowercase code plus 1024. Worked example: q is 216 and Q is 1240 =
            // 216 + 1024; w is 222 and W is 1246.
            VectorPushBack(stroke, 1240);
            InsertMap("Q", stroke, "Q", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1246);
            InsertMap("W", stroke, "W", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1228);
            InsertMap("E", stroke, "E", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1241);
            InsertMap("R", stroke, "R", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1243);
            InsertMap("T", stroke, "T", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1248);
            InsertMap("Y", stroke, "Y", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1244);
            InsertMap("U", stroke, "U", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1232);
            InsertMap("I", stroke, "I", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1238);
            InsertMap("O", stroke, "O", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1239);
            InsertMap("P", stroke, "P", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1527);
            InsertMap("`", stroke, "`", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1528);
            InsertMap("{", stroke, "{", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1224);
            InsertMap("A", stroke, "A", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1242);
            InsertMap("S", stroke, "S", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1227);
            InsertMap("D", stroke, "D", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1229);
            InsertMap("F", stroke, "F", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1230);
            InsertMap("G", stroke, "G", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1231);
            InsertMap("H", stroke, "H", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1233);
            InsertMap("J", stroke, "J", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1234);
            InsertMap("K", stroke, "K", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1235);
            InsertMap("L", stroke, "L", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1529);
            InsertMap("+", stroke, "+", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1530);
            InsertMap("*", stroke, "*", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1531);
            InsertMap("}", stroke, "}", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1249);
            InsertMap("Z", stroke, "Z", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1247);
            InsertMap("X", stroke, "X", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1226);
            InsertMap("C", stroke, "C", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1245);
            InsertMap("V", stroke, "V", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1225);
            InsertMap("B", stroke, "B", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1237);
            InsertMap("N", stroke, "N", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1236);
            InsertMap("M", stroke, "M", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1532);
            InsertMap("<", stroke, "<", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1533);
            InsertMap(">", stroke, ">", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1534);
            InsertMap("?", stroke, "?", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 1535);
            InsertMap("_", stroke, "_", InputCustom.USE_NO_CUSTOM);

            // The half-width space shares 1434 and 410 with the full-width space inserted earlier.
            VectorPushBack(stroke, 1434);
            InsertMap(" ", stroke, " ", InputCustom.USE_NO_CUSTOM);

            VectorPushBack(stroke, 410);
            InsertMap(" ", stroke, " ", InputCustom.USE_NO_CUSTOM);

            // Adds entries only when this returns true; otherwise none of the sequences below
            // exist. Several of its codes (1243, 1530, 1229, 1245, 1525) are already bound to ヵ,
            // ヶ, ヮ, ヰ and ヱ, so turning the option on gives those codes a second kana.
            if (VersionWeatherTyping.InstanceApp.EnableInputShiftKana() == true)
            {
                // Shift入力対応
                VectorPushBack(stroke, 1243);
                // 1243 = 1024 + 219, so カ becomes reachable by its plain code 219 or by 1243. 1243
                // also stays bound to ヵ and T.
                InsertMap("カ", stroke, "か", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1530);
                InsertMap("ケ", stroke, "け", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1229);
                InsertMap("ハ", stroke, "は", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1245);
                InsertMap("ヒ", stroke, "ひ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1525);
                InsertMap("ヘ", stroke, "へ", InputCustom.USE_NO_CUSTOM);

                // Voiced sequences from the newly bound 1024 codes, mirroring the plain ones: 1243
                // then 503 gives ガ, just as 219 then 503 does.
                VectorPushBack(stroke, 1243);
                VectorPushBack(stroke, 503);
                InsertMap("ガ", stroke, "が", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1530);
                VectorPushBack(stroke, 503);
                InsertMap("ゲ", stroke, "げ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1229);
                VectorPushBack(stroke, 503);
                InsertMap("バ", stroke, "ば", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1245);
                VectorPushBack(stroke, 503);
                InsertMap("ビ", stroke, "び", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1525);
                VectorPushBack(stroke, 503);
                InsertMap("ベ", stroke, "べ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1229);
                VectorPushBack(stroke, 504);
                InsertMap("パ", stroke, "ぱ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1245);
                VectorPushBack(stroke, 504);
                InsertMap("ピ", stroke, "ぴ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1525);
                VectorPushBack(stroke, 504);
                InsertMap("ペ", stroke, "ぺ", InputCustom.USE_NO_CUSTOM);

                // The same kana again, with the 1527 second key instead of 503.
                VectorPushBack(stroke, 1243);
                VectorPushBack(stroke, 1527);
                InsertMap("ガ", stroke, "が", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1530);
                VectorPushBack(stroke, 1527);
                InsertMap("ゲ", stroke, "げ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1229);
                VectorPushBack(stroke, 1527);
                InsertMap("バ", stroke, "ば", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1245);
                VectorPushBack(stroke, 1527);
                InsertMap("ビ", stroke, "び", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1525);
                VectorPushBack(stroke, 1527);
                InsertMap("ベ", stroke, "べ", InputCustom.USE_NO_CUSTOM);

                // 1528 = 1024 + 504 is used as the semi-voiced second key only in this block, e.g.
                // 1229 then 1528 gives パ.
                VectorPushBack(stroke, 1229);
                VectorPushBack(stroke, 1528);
                InsertMap("パ", stroke, "ぱ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1245);
                VectorPushBack(stroke, 1528);
                InsertMap("ピ", stroke, "ぴ", InputCustom.USE_NO_CUSTOM);

                VectorPushBack(stroke, 1525);
                VectorPushBack(stroke, 1528);
                InsertMap("ペ", stroke, "ぺ", InputCustom.USE_NO_CUSTOM);
            }
        }

        /// <summary>
        /// Returns a single label for one key code, checking the codes in a fixed order. 503 and
        /// 504 come first, then any code with the 1024 bit, then 502, and everything else falls
        /// through to the base. Worked example: 1230 has the 1024 bit, is not on the list and
        /// yields "". 206 has no special case and goes to the base.
        /// </summary>
        public override string GetStringFromKeycode(int keycode)
        {
            // Codes 503, 504 and 502 are all below 1024, so testing them before or after the bit
            // check cannot change their result.
            if (keycode == 503)
                return "゛";  // RESERVED_UPPER_STRING_DAKUTEN
            else if (keycode == 504)
                return "゜";  // RESERVED_UPPER_STRING_HANDAKUTEN
            else if ((keycode & 1024) != 0)
            {
                // These ten codes are the 1024-bit codes used here for ァ, ィ, ゥ, ェ, ォ, ャ, ュ, ョ, ヲ
                // and ッ. Only these keep the base label; for example 1127 goes to the base even
                // though it also gives ＃ and #.
                if (keycode == 1127 ||
                     keycode == 1228 ||
                     keycode == 1128 ||
                     keycode == 1129 ||
                     keycode == 1130 ||
                     keycode == 1131 ||
                     keycode == 1132 ||
                     keycode == 1133 ||
                     keycode == 1124 ||
                     keycode == 1249
                    )
                {
                    // 今回追加の入力変換で現れるキーのときはここを通る。
                    return base.GetStringFromKeycode(keycode);
                }
                else
                {
                    // Every other 1024-bit code gets an empty label, including the ones used for
                    // second paths to plain kana (1230 for キ) and the voiced second key 1527.
                    return "";
                }
            }
            else if (keycode == 502)
                return "ー";  // カタカナエディットに表示されるのは長音
            else
                return base.GetStringFromKeycode(keycode);
        }
    }
}
