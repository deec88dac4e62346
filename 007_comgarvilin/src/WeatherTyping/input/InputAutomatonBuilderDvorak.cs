/*
 * Fills the romaji typing table that InputAutomatonBuilderRoman builds from. init first hands the
 * caller's filter to base.init, then repeats one pattern hundreds of times: VectorPushBack appends
 * codes to the shared stroke list, and InsertMap is passed a display string, that list, a romaji
 * string and a flag set. Entries run from vowels and syllables with their alternative spellings,
 * through small kana and two-kana combinations, to digits, letters, spaces and symbols. Each code
 * used by a kana entry is also the code that the single-letter entries further down give to the
 * matching letter. Kana with several spellings are told apart only by their flags.
 */
using System.Collections.Generic;
using com.garvilin.Common.Util;
using com.garvilin.WeatherTyping.plugin.input;


namespace com.garvilin.WeatherTyping.input
{
    /// <summary>
    /// Declares no fields or members beyond a constructor and init, so everything this builder adds
    /// to InputAutomatonBuilderRoman is the table init writes through the base class's
    /// VectorPushBack and InsertMap. To change which codes produce a string, edit the
    /// VectorPushBack values in front of that string's InsertMap call. The romaji string next to
    /// them is passed along separately and does not decide the codes.
    /// </summary>
    public class InputAutomatonBuilderDvorak : InputAutomatonBuilderRoman
    {
        /// <summary>
        /// Adds no entries of its own. The table in this class is written only when init is called,
        /// so a caller has to call init before the entries below exist.
        /// </summary>
        public InputAutomatonBuilderDvorak()
        { }

        /// <summary>
        /// Rebuilds the whole table in one pass. It follows a strict order: base set-up, then kana,
        /// then digits and letters, then symbols. Within a kana, the entries for alternative
        /// spellings sit next to each other so that their opposite flags can be compared at a
        /// glance.
        /// </summary>
        public override void init(IInputFilter inputMethodCustom)
        {
            // Runs before any entry is added here, so whatever the base class prepares from
            // inputMethodCustom is in place before the first InsertMap call. Moving this call
            // below the entries would reverse that order.
            base.init(inputMethodCustom);

            // One list is shared by every entry, and this method never clears or recreates it.
            // Each InsertMap call therefore sees only its own codes only if the base class's
            // InsertMap or VectorPushBack leaves the list empty after use. Under that rule, a
            // VectorPushBack added without a following InsertMap would carry its code into the
            // next entry.
            var stroke = new List<int>();

            //１．母音
            VectorPushBack(stroke, 200);
            // Each vowel is one code, and that code also ends every syllable in its column further
            // down. For example, 200 here ends カ (221, 200), サ (505, 200) and タ (210, 200). The
            // single letter a near the end of init reuses 200 with the display string "a".
            InsertMap("ア", stroke, "a", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 206);
            // 206 ends every entry in the イ column. Examples are キ (221, 206), シ (505, 206), ニ
            // (211, 206) and the three-code shi (505, 209, 206).
            InsertMap("イ", stroke, "i", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 205);
            // 205 ends every entry in the ウ column. This includes both forms of ツ: tu is 210, 205
            // and tsu is 210, 505, 205.
            InsertMap("ウ", stroke, "u", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 203);
            // 203 closes every entry in the エ column, including three-code ones such as she (505,
            // 209, 203) and che (208, 209, 203).
            InsertMap("エ", stroke, "e", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 218);
            // 218 closes every entry in the オ column, and the plain letter o near the end of init
            // reuses it.
            InsertMap("オ", stroke, "o", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //２．カ行
            VectorPushBack(stroke, 221);
            // 221 is the code the single-letter k entry also uses, so カ is the k code followed by
            // the a code: 221, 200.
            VectorPushBack(stroke, 200);
            // ka and ca both produce カ. They carry the opposite flags USE_NO_C and USE_C, and that
            // flag pair is the only thing that tells the two spellings apart. Which flag takes
            // effect is decided outside this method.
            InsertMap("カ", stroke, "ka", RomanCustom.USE_NO_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 200);
            // The same カ, reached by the c code and then the a code (208, 200). USE_C pairs it
            // with the USE_NO_C on ka. The same two-way split repeats for ク, コ, シ and セ, each with
            // a c form under USE_C.
            InsertMap("カ", stroke, "ca", RomanCustom.USE_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 206);
            // キ has only the k spelling, so it carries USE_NO_CUSTOM instead of a C flag. The
            // c-plus-i sequence (208, 206) is given to シ further down, not to キ.
            InsertMap("キ", stroke, "ki", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 205);
            // ク follows カ's pattern: the k form under USE_NO_C here and the c form (208, 205)
            // under USE_C next.
            InsertMap("ク", stroke, "ku", RomanCustom.USE_NO_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 205);
            // cu is 208, 205, and it differs from ku only in the first code.
            InsertMap("ク", stroke, "cu", RomanCustom.USE_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 203);
            // ケ has only ke, under USE_NO_CUSTOM. The c-plus-e sequence (208, 203) belongs to セ
            // further down.
            InsertMap("ケ", stroke, "ke", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 218);
            // コ mirrors カ and ク, with ko under USE_NO_C and co under USE_C.
            InsertMap("コ", stroke, "ko", RomanCustom.USE_NO_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 218);
            // co is 208, 218, the c code followed by the o code.
            InsertMap("コ", stroke, "co", RomanCustom.USE_C);//$NON-NLS-1$ //$NON-NLS-2$

            //３．サ行
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 200);
            // 505 is the code of the single letter s. サ, ス and ソ have one spelling each and carry
            // USE_NO_CUSTOM.
            InsertMap("サ", stroke, "sa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 206);
            // シ has three spellings: si, shi and ci. si joins USE_NO_SH with USE_NO_C, shi joins
            // USE_SH with USE_NO_C, and ci carries USE_C alone. Any two of the three therefore
            // differ in at least one flag: si and shi on SH, si and ci on C.
            InsertMap("シ", stroke, "si", BitArrayHelper.CopyOr(RomanCustom.USE_NO_SH, RomanCustom.USE_NO_C));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            // shi is three codes, 505, 209, 206, which are the s, h and i codes. It shares its
            // first code with si and splits from it on the second code: 209 here against 206 for
            // si.
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 206);
            // The flags are combined with BitArrayHelper.CopyOr, so this entry carries both the SH
            // choice and the no-C choice.
            InsertMap("シ", stroke, "shi", BitArrayHelper.CopyOr(RomanCustom.USE_SH, RomanCustom.USE_NO_C));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 206);
            // ci is 208, 206 and carries only USE_C, with no SH flag.
            InsertMap("シ", stroke, "ci", RomanCustom.USE_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 205);
            // ス has only su (505, 205), so USE_NO_CUSTOM.
            InsertMap("ス", stroke, "su", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 203);
            // セ splits like カ, with se under USE_NO_C and ce (208, 203) under USE_C.
            InsertMap("セ", stroke, "se", RomanCustom.USE_NO_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 203);
            // ce shares its vowel code 203 with se and differs only in the first code, 208 against
            // 505.
            InsertMap("セ", stroke, "ce", RomanCustom.USE_C);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 218);
            // ソ has only so (505, 218).
            InsertMap("ソ", stroke, "so", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //４．タ行
            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 200);
            // 210 is the code of the single letter t. タ, テ and ト keep one spelling each under
            // USE_NO_CUSTOM.
            InsertMap("タ", stroke, "ta", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 206);
            // ti and chi both give チ, under the opposite flags USE_NO_CH and USE_CH. チ's c form is
            // chi at three codes, unlike シ's two-code c form ci.
            InsertMap("チ", stroke, "ti", RomanCustom.USE_NO_CH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 206);
            // chi is 208, 209, 206: the c, h and i codes. Its first code is shared with ca, ci and
            // the cha group further down.
            InsertMap("チ", stroke, "chi", RomanCustom.USE_CH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 205);
            // tu and tsu give ツ under USE_NO_TS and USE_TS. Both start with 210 and split on the
            // second code, 205 against 505.
            InsertMap("ツ", stroke, "tu", RomanCustom.USE_NO_TS);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 205);
            // tsu is 210, 505, 205. The same 210, 505 start is used later for ツァ, ツィ, ツェ and ツォ.
            InsertMap("ツ", stroke, "tsu", RomanCustom.USE_TS);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 203);
            // テ has only te (210, 203).
            InsertMap("テ", stroke, "te", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 218);
            // ト has only to (210, 218).
            InsertMap("ト", stroke, "to", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //５．ナ行
            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 200);
            // The ナ row has one spelling per kana, and each entry carries USE_NO_CUSTOM. 211, the
            // first code here, is also ン's entire sequence further down.
            InsertMap("ナ", stroke, "na", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$
                
            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 206);
            // ニ is 211, 206.
            InsertMap("ニ", stroke, "ni", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 205);
            // ヌ is 211, 205.
            InsertMap("ヌ", stroke, "nu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 203);
            // ネ is 211, 203.
            InsertMap("ネ", stroke, "ne", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 218);
            // ノ is 211, 218.
            InsertMap("ノ", stroke, "no", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //６．ハ行
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // 209 is the h code. It is also the middle code of shi, chi, the sh and ch
            // combinations, and the th and dh entries further down.
            InsertMap("ハ", stroke, "ha", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 206);
            // ヒ has only hi (209, 206).
            InsertMap("ヒ", stroke, "hi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 205);
            // フ has hu and fu, under USE_HU and USE_FU. This is a pair of two positive flags
            // rather than a USE_ and USE_NO_ pair such as USE_C and USE_NO_C.
            InsertMap("フ", stroke, "hu", RomanCustom.USE_HU);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 205);
            // 224 is the f code. It also starts ファ, フィ, フェ, フォ and the fy entries further down.
            InsertMap("フ", stroke, "fu", RomanCustom.USE_FU);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 203);
            // ヘ has only he (209, 203).
            InsertMap("ヘ", stroke, "he", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // ホ has only ho (209, 218).
            InsertMap("ホ", stroke, "ho", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //７．マ行
            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 200);
            // 212 is the m code. Like the ナ row, the マ row takes one spelling per kana under
            // USE_NO_CUSTOM.
            InsertMap("マ", stroke, "ma", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 206);
            // ミ is 212, 206.
            InsertMap("ミ", stroke, "mi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 205);
            // ム is 212, 205.
            InsertMap("ム", stroke, "mu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 203);
            // メ is 212, 203.
            InsertMap("メ", stroke, "me", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 218);
            // モ is 212, 218.
            InsertMap("モ", stroke, "mo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //８．ヤ行
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // 219 is the y code and the middle code of the kya, nya and similar combinations
            // further down. The ヤ row has only ya, yu and yo. ye appears later, mapped to the two
            // kana イェ.
            InsertMap("ヤ", stroke, "ya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // ユ is 219, 205.
            InsertMap("ユ", stroke, "yu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // ヨ is 219, 218.
            InsertMap("ヨ", stroke, "yo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //９．ラ行
            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 200);
            // 214 is the r code. This row has no l spelling; 215, the l code, appears only in the
            // small-kana entries and the single letter l.
            InsertMap("ラ", stroke, "ra", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 206);
            // リ is 214, 206.
            InsertMap("リ", stroke, "ri", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 205);
            // ル is 214, 205.
            InsertMap("ル", stroke, "ru", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 203);
            // レ is 214, 203.
            InsertMap("レ", stroke, "re", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 218);
            // ロ is 214, 218.
            InsertMap("ロ", stroke, "ro", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１０．ワ行
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // 508 is the w code. The ワ row holds only wa and wo here. wi and we come later as ウィ
            // and ウェ, while ヰ and ヱ are reached through wyi and wye.
            InsertMap("ワ", stroke, "wa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // ヲ is wo, 508, 218, with no alternative spelling.
            InsertMap("ヲ", stroke, "wo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１１．ン
            VectorPushBack(stroke, 211);
            // ン is the single code 211. The letter n at the end of init uses the same code, and
            // 211 is also the first code of every ナ-row and ny entry, so those sequences all start
            // with ン's whole sequence. How a lone 211 is told apart from the start of na is left
            // to the automaton built from this table.
            InsertMap("ン", stroke, "n", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１２．ガ行
            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 200);
            // 220 is the g code. ガ through ゴ each have one spelling.
            InsertMap("ガ", stroke, "ga", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 206);
            // ギ is 220, 206.
            InsertMap("ギ", stroke, "gi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 205);
            // グ is 220, 205.
            InsertMap("グ", stroke, "gu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 203);
            // ゲ is 220, 203.
            InsertMap("ゲ", stroke, "ge", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 218);
            // ゴ is 220, 218.
            InsertMap("ゴ", stroke, "go", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１３．ザ行
            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 200);
            // 510 is the z code. ザ, ズ, ゼ and ゾ have one spelling each.
            InsertMap("ザ", stroke, "za", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 206);
            // ジ is reached by ji (202, 206) or zi (510, 206), under USE_JI and USE_ZI. 202 is the
            // j code and is shared with the ジャ, ジュ, ジェ and ジョ entries further down.
            InsertMap("ジ", stroke, "ji", RomanCustom.USE_JI);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 206);
            // zi uses the same vowel code as ji and differs only in the first code.
            InsertMap("ジ", stroke, "zi", RomanCustom.USE_ZI);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 205);
            // ズ has only zu (510, 205).
            InsertMap("ズ", stroke, "zu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 203);
            InsertMap("ゼ", stroke, "ze", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 218);
            // ゾ has only zo (510, 218).
            InsertMap("ゾ", stroke, "zo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１４．ダ行
            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 200);
            // 207 is the d code. Each kana in this row has one spelling, so ヂ is only di and ヅ
            // only du.
            InsertMap("ダ", stroke, "da", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 206);
            // ヂ is di, 207, 206.
            InsertMap("ヂ", stroke, "di", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 205);
            // ヅ is du, 207, 205.
            InsertMap("ヅ", stroke, "du", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 203);
            InsertMap("デ", stroke, "de", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 218);
            InsertMap("ド", stroke, "do", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１５．バ行
            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 200);
            // 213 is the b code. バ through ボ have one spelling each.
            InsertMap("バ", stroke, "ba", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 206);
            InsertMap("ビ", stroke, "bi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 205);
            InsertMap("ブ", stroke, "bu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 203);
            InsertMap("ベ", stroke, "be", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 218);
            InsertMap("ボ", stroke, "bo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１６．パ行
            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 200);
            // 217 is the p code. パ through ポ have one spelling each.
            InsertMap("パ", stroke, "pa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 206);
            InsertMap("ピ", stroke, "pi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 205);
            InsertMap("プ", stroke, "pu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 203);
            InsertMap("ペ", stroke, "pe", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 218);
            InsertMap("ポ", stroke, "po", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１７．小ァ行（拡張アドレス）
            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 200);
            // Every small kana has two entries: one starting with 201, the x code, under USE_X,
            // and one starting with 215, the l code, under USE_L. The codes after the first are
            // identical, so xa is 201, 200 and la is 215, 200.
            InsertMap("ァ", stroke, "xa", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 200);
            // la is the l-prefixed twin of xa.
            InsertMap("ァ", stroke, "la", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 206);
            // ィ has four spellings: xi, li, xyi and lyi. The two-code forms add USE_NO_YIE, and
            // the three-code forms, with 219 in the middle, add USE_YIE. Each is combined with its
            // X or L flag through BitArrayHelper.CopyOr.
            InsertMap("ィ", stroke, "xi", BitArrayHelper.CopyOr(RomanCustom.USE_X, RomanCustom.USE_NO_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 206);
            // li joins USE_L with USE_NO_YIE, mirroring xi.
            InsertMap("ィ", stroke, "li", BitArrayHelper.CopyOr(RomanCustom.USE_L, RomanCustom.USE_NO_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // xyi is 201, 219, 206. It ends on the same i code as xi, with the y code in between.
            InsertMap("ィ", stroke, "xyi", BitArrayHelper.CopyOr(RomanCustom.USE_X, RomanCustom.USE_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // lyi joins USE_L with USE_YIE, mirroring xyi.
            InsertMap("ィ", stroke, "lyi", BitArrayHelper.CopyOr(RomanCustom.USE_L, RomanCustom.USE_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 205);
            // ゥ has only the two-code x and l forms, each carrying just its X or L flag.
            InsertMap("ゥ", stroke, "xu", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 205);
            // lu is 215, 205.
            InsertMap("ゥ", stroke, "lu", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 203);
            // ェ follows the same four-way split as ィ: xe and le under USE_NO_YIE, and xye and lye
            // under USE_YIE.
            InsertMap("ェ", stroke, "xe", BitArrayHelper.CopyOr(RomanCustom.USE_X, RomanCustom.USE_NO_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 203);
            // le is 215, 203.
            InsertMap("ェ", stroke, "le", BitArrayHelper.CopyOr(RomanCustom.USE_L, RomanCustom.USE_NO_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // xye is 201, 219, 203.
            InsertMap("ェ", stroke, "xye", BitArrayHelper.CopyOr(RomanCustom.USE_X, RomanCustom.USE_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // lye is 215, 219, 203.
            InsertMap("ェ", stroke, "lye", BitArrayHelper.CopyOr(RomanCustom.USE_L, RomanCustom.USE_YIE));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 218);
            // ォ, like ゥ, has only xo and lo.
            InsertMap("ォ", stroke, "xo", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 218);
            // lo is 215, 218.
            InsertMap("ォ", stroke, "lo", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 200);
            // Small ヵ and ヶ place the x or l code in front of the full ka or ke sequence. For
            // example, xka is 201, 221, 200 and xke is 201, 221, 203.
            InsertMap("ヵ", stroke, "xka", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 200);
            // lka is 215, 221, 200.
            InsertMap("ヵ", stroke, "lka", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 203);
            // xke is 201, 221, 203.
            InsertMap("ヶ", stroke, "xke", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 203);
            // lke is 215, 221, 203.
            InsertMap("ヶ", stroke, "lke", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 205);
            // Small ッ is the x or l code followed by the tu sequence 210, 205. There is no xtsu or
            // ltsu entry.
            InsertMap("ッ", stroke, "xtu", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 205);
            // ltu is 215, 210, 205.
            InsertMap("ッ", stroke, "ltu", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // ャ, ュ and ョ put the y code 219 between the x or l code and the vowel, so xya is 201,
            // 219, 200. Unlike ィ and ェ, they carry only the X or L flag, with no YIE flag.
            InsertMap("ャ", stroke, "xya", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // lya is 215, 219, 200.
            InsertMap("ャ", stroke, "lya", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // xyu is 201, 219, 205.
            InsertMap("ュ", stroke, "xyu", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // lyu is 215, 219, 205.
            InsertMap("ュ", stroke, "lyu", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // xyo is 201, 219, 218.
            InsertMap("ョ", stroke, "xyo", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // lyo is 215, 219, 218.
            InsertMap("ョ", stroke, "lyo", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // Small ヮ is the x or l code followed by wa, 508, 200.
            InsertMap("ヮ", stroke, "xwa", RomanCustom.USE_X);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // lwa is 215, 508, 200.
            InsertMap("ヮ", stroke, "lwa", RomanCustom.USE_L);//$NON-NLS-1$ //$NON-NLS-2$

            //１８．特殊入力
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // ヰ and ヱ are three codes each: w, y and a vowel. Neither has an alternative spelling,
            // so both carry USE_NO_CUSTOM.
            InsertMap("ヰ", stroke, "wyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // wye is 508, 219, 203.
            InsertMap("ヱ", stroke, "wye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 205);//※拡張アドレスなので注意
            // 509 is the v code. ヴ itself has only vu, and every ヴ combination further down starts
            // with 509.
            InsertMap("ヴ", stroke, "vu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            //１９．ユーザ登録アドレスで使用するコード
            VectorPushBack(stroke, 1434);
            // The full-width space is entered under two separate one-code sequences, 1434 and 410,
            // and in both cases its romaji string is an ASCII space.
            InsertMap("　", stroke, " ", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 410);
            // This is the second entry for the same full-width space, under 410. The ASCII-space
            // entries after the capitals reuse both codes.
            InsertMap("　", stroke, " ", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // A single entry can produce two kana: ye yields イェ from two codes, 219 then 203.
            InsertMap("イェ", stroke, "ye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // wha and who use the w code, the h code and the vowel (508, 209, ...) for ウァ and ウォ.
            // ウィ and ウェ are only two codes, as wi and we.
            InsertMap("ウァ", stroke, "wha", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // wi is 508, 206. It shares its first code with wa and wo, which give different kana.
            InsertMap("ウィ", stroke, "wi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // we is 508, 203.
            InsertMap("ウェ", stroke, "we", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // who is 508, 209, 218. Its first two codes match wha.
            InsertMap("ウォ", stroke, "who", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 200);
            // The ヴ combinations start with 509. va and vo are two codes, while vya, vyu and vyo
            // put 219 in the middle.
            InsertMap("ヴァ", stroke, "va", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // vya is 509, 219, 200.
            InsertMap("ヴャ", stroke, "vya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            // The "vi" entry carries USE_NO_VY and "vyi" carries USE_VY. ヴェ is split the same way,
            // between USE_NO_VY for "ve" and USE_VY for "vye".
            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 206);
            // vi is 509, 206 and vyi is 509, 219, 206, so the two share only their first code.
            InsertMap("ヴィ", stroke, "vi", RomanCustom.USE_NO_VY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // vyi's 219 in the middle is what separates it from vi.
            InsertMap("ヴィ", stroke, "vyi", RomanCustom.USE_VY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // ヴュ has only vyu and no two-code form, so it carries USE_NO_CUSTOM instead of a VY
            // flag.
            InsertMap("ヴュ", stroke, "vyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 203);
            // ve is 509, 203.
            InsertMap("ヴェ", stroke, "ve", RomanCustom.USE_NO_VY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // vye is 509, 219, 203.
            InsertMap("ヴェ", stroke, "vye", RomanCustom.USE_VY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 218);
            // ヴォ has only vo and ヴョ has only vyo. Neither carries a VY flag.
            InsertMap("ヴォ", stroke, "vo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // vyo is 509, 219, 218.
            InsertMap("ヴョ", stroke, "vyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The y combinations are a consonant code, then 219, then a vowel code, so キャ is 221,
            // 219, 200. The k and g groups give all five vowels, including kyi and kye.
            InsertMap("キャ", stroke, "kya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // kyi gives キィ from 221, 219, 206.
            InsertMap("キィ", stroke, "kyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // kyu is 221, 219, 205.
            InsertMap("キュ", stroke, "kyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // kye is 221, 219, 203.
            InsertMap("キェ", stroke, "kye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // kyo is 221, 219, 218.
            InsertMap("キョ", stroke, "kyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The gy group repeats the ky pattern with 220 as the first code.
            InsertMap("ギャ", stroke, "gya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // gyi is 220, 219, 206.
            InsertMap("ギィ", stroke, "gyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // gyu is 220, 219, 205.
            InsertMap("ギュ", stroke, "gyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // gye is 220, 219, 203.
            InsertMap("ギェ", stroke, "gye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // gyo is 220, 219, 218.
            InsertMap("ギョ", stroke, "gyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 200);
            // クァ has three spellings. qa is 223, 200, qwa is 223, 508, 200 and kwa is 221, 508,
            // 200. qa joins USE_NO_QW with USE_NO_KW, qwa carries USE_QW and kwa carries USE_KW.
            // 223 is the q code.
            InsertMap("クァ", stroke, "qa", BitArrayHelper.CopyOr(RomanCustom.USE_NO_QW, RomanCustom.USE_NO_KW));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // qwa inserts the w code 508 between q and a.
            InsertMap("クァ", stroke, "qwa", RomanCustom.USE_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // kwa starts with the k code 221 instead of q and is the only kw entry in the table.
            InsertMap("クァ", stroke, "kwa", RomanCustom.USE_KW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // クィ pairs qyi with qwi, under USE_NO_QW and USE_QW. Unlike クァ, it has no kw form.
            InsertMap("クィ", stroke, "qyi", RomanCustom.USE_NO_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // qwi is 223, 508, 206.
            InsertMap("クィ", stroke, "qwi", RomanCustom.USE_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 203);
            // クェ and クォ have the two-code qe and qo under USE_NO_QW, and the three-code qwe and
            // qwo under USE_QW.
            InsertMap("クェ", stroke, "qe", RomanCustom.USE_NO_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // qwe is 223, 508, 203.
            InsertMap("クェ", stroke, "qwe", RomanCustom.USE_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 218);
            // qo is 223, 218.
            InsertMap("クォ", stroke, "qo", RomanCustom.USE_NO_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // qwo is 223, 508, 218.
            InsertMap("クォ", stroke, "qwo", RomanCustom.USE_QW);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // The gw entries give グァ through グォ with one spelling each. グゥ is included here, while
            // the qw set has no クゥ.
            InsertMap("グァ", stroke, "gwa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // gwi is 220, 508, 206.
            InsertMap("グィ", stroke, "gwi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 205);
            // gwu is 220, 508, 205.
            InsertMap("グゥ", stroke, "gwu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // gwe is 220, 508, 203.
            InsertMap("グェ", stroke, "gwe", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // gwo is 220, 508, 218.
            InsertMap("グォ", stroke, "gwo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // シャ, シュ, シェ and ショ each have an sy form under USE_NO_SH and an sh form under USE_SH.
            // The sh form swaps 219 for 209 as the middle code.
            InsertMap("シャ", stroke, "sya", RomanCustom.USE_NO_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // sha is 505, 209, 200.
            InsertMap("シャ", stroke, "sha", RomanCustom.USE_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // シィ has only syi and carries USE_NO_CUSTOM, with no sh twin.
            InsertMap("シィ", stroke, "syi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // syu is 505, 219, 205.
            InsertMap("シュ", stroke, "syu", RomanCustom.USE_NO_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 205);
            // shu is 505, 209, 205.
            InsertMap("シュ", stroke, "shu", RomanCustom.USE_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // sye is 505, 219, 203.
            InsertMap("シェ", stroke, "sye", RomanCustom.USE_NO_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 203);
            // she is 505, 209, 203.
            InsertMap("シェ", stroke, "she", RomanCustom.USE_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // syo is 505, 219, 218.
            InsertMap("ショ", stroke, "syo", RomanCustom.USE_NO_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // sho is 505, 209, 218.
            InsertMap("ショ", stroke, "sho", RomanCustom.USE_SH);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 200);
            // ジャ has three spellings: ja (202, 200), jya (202, 219, 200) and zya (510, 219, 200).
            // ja joins USE_NO_ZY with USE_NO_JY, jya joins USE_NO_ZY with USE_JY, and zya carries
            // USE_ZY. ジュ and ジョ repeat the same three-way split.
            InsertMap("ジャ", stroke, "ja", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_NO_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // jya differs from ja by the 219 in the middle and from zya by its first code.
            InsertMap("ジャ", stroke, "jya", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // zya is the z-based form. Its single USE_ZY flag sets it against the USE_NO_ZY
            // carried by both j forms.
            InsertMap("ジャ", stroke, "zya", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // ジィ has no two-code j form. It has only jyi, under USE_NO_ZY, and zyi, under USE_ZY.
            InsertMap("ジィ", stroke, "jyi", RomanCustom.USE_NO_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // zyi is 510, 219, 206.
            InsertMap("ジィ", stroke, "zyi", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 205);
            // ju is 202, 205 and uses the same flag pair as ja.
            InsertMap("ジュ", stroke, "ju", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_NO_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // jyu is 202, 219, 205.
            InsertMap("ジュ", stroke, "jyu", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // zyu is 510, 219, 205.
            InsertMap("ジュ", stroke, "zyu", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 203);
            // ジェ has je and zye but no jye. je carries USE_NO_ZY alone.
            InsertMap("ジェ", stroke, "je", RomanCustom.USE_NO_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // zye is 510, 219, 203.
            InsertMap("ジェ", stroke, "zye", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 218);
            // jo is 202, 218 and uses the same flag pair as ja and ju.
            InsertMap("ジョ", stroke, "jo", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_NO_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // jyo is 202, 219, 218.
            InsertMap("ジョ", stroke, "jyo", BitArrayHelper.CopyOr(RomanCustom.USE_NO_ZY, RomanCustom.USE_JY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // zyo is 510, 219, 218.
            InsertMap("ジョ", stroke, "zyo", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // The sw entries are the s code, the w code and a vowel, so swa is 505, 508, 200 and
            // gives スァ.
            InsertMap("スァ", stroke, "swa", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // swi is 505, 508, 206.
            InsertMap("スィ", stroke, "swi", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 205);
            // swu is 505, 508, 205.
            InsertMap("スゥ", stroke, "swu", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // swe is 505, 508, 203.
            InsertMap("スェ", stroke, "swe", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // swo is 505, 508, 218.
            InsertMap("スォ", stroke, "swo", RomanCustom.USE_ZY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // チャ, チュ, チェ and チョ each have three spellings: ty (210, 219, vowel) under USE_TY, ch
            // (208, 209, vowel) and cy (208, 219, vowel). The ch form joins USE_CH, USE_NO_CY and
            // USE_NO_TY, and the cy form joins USE_CY, USE_NO_CH and USE_NO_TY.
            InsertMap("チャ", stroke, "tya", RomanCustom.USE_TY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // The CopyOr calls are nested because three flags are joined. The inner call joins the
            // first two, and the outer call adds USE_NO_TY.
            InsertMap("チャ", stroke, "cha", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CH, RomanCustom.USE_NO_CY), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // cy and ch share the first code 208 and split on the second: 219 for cy, 209 for ch.
            InsertMap("チャ", stroke, "cya", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CY, RomanCustom.USE_NO_CH), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // チィ has only tyi and carries USE_NO_CUSTOM rather than USE_TY.
            InsertMap("チィ", stroke, "tyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // tyu is 210, 219, 205.
            InsertMap("チュ", stroke, "tyu", RomanCustom.USE_TY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 205);
            // chu is 208, 209, 205.
            InsertMap("チュ", stroke, "chu", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CH, RomanCustom.USE_NO_CY), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // cyu is 208, 219, 205.
            InsertMap("チュ", stroke, "cyu", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CY, RomanCustom.USE_NO_CH), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // tye is 210, 219, 203.
            InsertMap("チェ", stroke, "tye", RomanCustom.USE_TY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 203);
            // che is 208, 209, 203.
            InsertMap("チェ", stroke, "che", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CH, RomanCustom.USE_NO_CY), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // cye is 208, 219, 203.
            InsertMap("チェ", stroke, "cye", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CY, RomanCustom.USE_NO_CH), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // tyo is 210, 219, 218.
            InsertMap("チョ", stroke, "tyo", RomanCustom.USE_TY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // cho is 208, 209, 218.
            InsertMap("チョ", stroke, "cho", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CH, RomanCustom.USE_NO_CY), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // cyo is 208, 219, 218.
            InsertMap("チョ", stroke, "cyo", BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(RomanCustom.USE_CY, RomanCustom.USE_NO_CH), RomanCustom.USE_NO_TY));//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The dy group gives ヂャ through ヂョ with one spelling each, built from 207, 219 and the
            // vowel.
            InsertMap("ヂャ", stroke, "dya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // dyi is 207, 219, 206.
            InsertMap("ヂィ", stroke, "dyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // dyu is 207, 219, 205.
            InsertMap("ヂュ", stroke, "dyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // dye is 207, 219, 203.
            InsertMap("ヂェ", stroke, "dye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // dyo is 207, 219, 218.
            InsertMap("ヂョ", stroke, "dyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 200);
            // ツァ, ツィ, ツェ and ツォ extend the tsu sequence with a vowel other than u: 210, 505, then
            // the vowel. ツ itself is covered by tsu further up.
            InsertMap("ツァ", stroke, "tsa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 206);
            // tsi is 210, 505, 206.
            InsertMap("ツィ", stroke, "tsi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 203);
            // tse is 210, 505, 203.
            InsertMap("ツェ", stroke, "tse", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 505);
            VectorPushBack(stroke, 218);
            // tso is 210, 505, 218.
            InsertMap("ツォ", stroke, "tso", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // The th entries are 210, 209 and the vowel. thi gives ティ, and the others give テ
            // followed by a small ャ, ュ, ェ or ョ.
            InsertMap("テャ", stroke, "tha", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 206);
            // thi is 210, 209, 206.
            InsertMap("ティ", stroke, "thi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 205);
            // thu is 210, 209, 205 and gives テュ.
            InsertMap("テュ", stroke, "thu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 203);
            // the is 210, 209, 203.
            InsertMap("テェ", stroke, "the", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // tho is 210, 209, 218.
            InsertMap("テョ", stroke, "tho", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 200);
            // The dh group repeats the th pattern with 207 first, so dhi gives ディ.
            InsertMap("デャ", stroke, "dha", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 206);
            // dhi is 207, 209, 206.
            InsertMap("ディ", stroke, "dhi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 205);
            // dhu is 207, 209, 205.
            InsertMap("デュ", stroke, "dhu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 203);
            // dhe is 207, 209, 203.
            InsertMap("デェ", stroke, "dhe", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 218);
            // dho is 207, 209, 218.
            InsertMap("デョ", stroke, "dho", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // The tw entries are 210, 508 and the vowel, giving ト followed by a small vowel. トゥ is
            // twu.
            InsertMap("トァ", stroke, "twa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // twi is 210, 508, 206.
            InsertMap("トィ", stroke, "twi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 205);
            // twu is 210, 508, 205.
            InsertMap("トゥ", stroke, "twu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // twe is 210, 508, 203.
            InsertMap("トェ", stroke, "twe", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // two is 210, 508, 218.
            InsertMap("トォ", stroke, "two", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 200);
            // The dw group repeats the tw pattern with 207 first, giving ドァ through ドォ.
            InsertMap("ドァ", stroke, "dwa", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 206);
            // dwi is 207, 508, 206.
            InsertMap("ドィ", stroke, "dwi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 205);
            // dwu is 207, 508, 205.
            InsertMap("ドゥ", stroke, "dwu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 203);
            // dwe is 207, 508, 203.
            InsertMap("ドェ", stroke, "dwe", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            VectorPushBack(stroke, 508);
            VectorPushBack(stroke, 218);
            // dwo is 207, 508, 218.
            InsertMap("ドォ", stroke, "dwo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // Every ny entry starts with 211, the same single code as ン. Like na, each of them
            // therefore extends ン's one-code sequence.
            InsertMap("ニャ", stroke, "nya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // nyi is 211, 219, 206.
            InsertMap("ニィ", stroke, "nyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // nyu is 211, 219, 205.
            InsertMap("ニュ", stroke, "nyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // nye is 211, 219, 203.
            InsertMap("ニェ", stroke, "nye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // nyo is 211, 219, 218.
            InsertMap("ニョ", stroke, "nyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The hy group uses 209, 219 and the vowel, with one spelling per kana.
            InsertMap("ヒャ", stroke, "hya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // hyi is 209, 219, 206.
            InsertMap("ヒィ", stroke, "hyi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // hyu is 209, 219, 205.
            InsertMap("ヒュ", stroke, "hyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // hye is 209, 219, 203.
            InsertMap("ヒェ", stroke, "hye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // hyo is 209, 219, 218.
            InsertMap("ヒョ", stroke, "hyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The by group uses 213, 219 and the vowel, including byi.
            InsertMap("ビャ", stroke, "bya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // byi is 213, 219, 206.
            InsertMap("ビィ", stroke, "byi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // byu is 213, 219, 205.
            InsertMap("ビュ", stroke, "byu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // bye is 213, 219, 203.
            InsertMap("ビェ", stroke, "bye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // byo is 213, 219, 218.
            InsertMap("ビョ", stroke, "byo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The py group has pya, pyu, pye and pyo but no pyi, unlike the hy and by groups
            // above.
            InsertMap("ピャ", stroke, "pya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // pyu is 217, 219, 205.
            InsertMap("ピュ", stroke, "pyu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // pye is 217, 219, 203.
            InsertMap("ピェ", stroke, "pye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // pyo is 217, 219, 218.
            InsertMap("ピョ", stroke, "pyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 200);
            // ファ, フィ, フェ and フォ each have a two-code f form under USE_NO_FY and a fy form, with
            // 219 in the middle, under USE_FY.
            InsertMap("ファ", stroke, "fa", RomanCustom.USE_NO_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // fya is 224, 219, 200.
            InsertMap("ファ", stroke, "fya", RomanCustom.USE_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 206);
            // fi is 224, 206.
            InsertMap("フィ", stroke, "fi", RomanCustom.USE_NO_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // fyi is 224, 219, 206.
            InsertMap("フィ", stroke, "fyi", RomanCustom.USE_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // フュ has only fyu, under USE_FY, with no two-code f form.
            InsertMap("フュ", stroke, "fyu", RomanCustom.USE_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 203);
            // fe is 224, 203.
            InsertMap("フェ", stroke, "fe", RomanCustom.USE_NO_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // fye is 224, 219, 203.
            InsertMap("フェ", stroke, "fye", RomanCustom.USE_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 218);
            // fo is 224, 218.
            InsertMap("フォ", stroke, "fo", RomanCustom.USE_NO_FY);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // フョ has only fyo and carries USE_NO_CUSTOM.
            InsertMap("フョ", stroke, "fyo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The my group uses 212, 219 and the vowel, one spelling per kana.
            InsertMap("ミャ", stroke, "mya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // myi is 212, 219, 206.
            InsertMap("ミィ", stroke, "myi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // myu is 212, 219, 205.
            InsertMap("ミュ", stroke, "myu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // mye is 212, 219, 203.
            InsertMap("ミェ", stroke, "mye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // myo is 212, 219, 218.
            InsertMap("ミョ", stroke, "myo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 200);
            // The ry group uses 214, 219 and the vowel, one spelling per kana.
            InsertMap("リャ", stroke, "rya", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 206);
            // ryi is 214, 219, 206.
            InsertMap("リィ", stroke, "ryi", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 205);
            // ryu is 214, 219, 205.
            InsertMap("リュ", stroke, "ryu", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 203);
            // rye is 214, 219, 203.
            InsertMap("リェ", stroke, "rye", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            VectorPushBack(stroke, 219);
            VectorPushBack(stroke, 218);
            // ryo is 214, 219, 218.
            InsertMap("リョ", stroke, "ryo", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 101);
            // Each digit maps to itself with one code: 101 to 109 for 1 to 9 and 100 for 0. The
            // symbol section reuses the codes for 1 to 9 plus 1024 for !, ", #, $, %, &, ', ( and
            // ), in that order.
            InsertMap("1", stroke, "1", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 102);
            // 2 is 102. Its code plus 1024, 1126, is the double quote in the symbol section.
            InsertMap("2", stroke, "2", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 103);
            // 3 is 103.
            InsertMap("3", stroke, "3", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 104);
            // 4 is 104.
            InsertMap("4", stroke, "4", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 105);
            // 5 is 105.
            InsertMap("5", stroke, "5", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 106);
            // 6 is 106.
            InsertMap("6", stroke, "6", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 107);
            // 7 is 107.
            InsertMap("7", stroke, "7", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 108);
            // 8 is 108.
            InsertMap("8", stroke, "8", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 109);
            // 9 is 109. Its code plus 1024, 1133, is the closing parenthesis further down.
            InsertMap("9", stroke, "9", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 100);
            // 0 is 100, one below the code for 1.
            InsertMap("0", stroke, "0", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 223);
            // From here, each lower-case letter maps to itself under the code the kana entries
            // above use for it. For example, q is 223 as in qa, and w is 508 as in wa.
            InsertMap("q", stroke, "q", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 508);
            // w is 508, the first code of wa, wo and every w combination.
            InsertMap("w", stroke, "w", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 203);
            // e is 203, the code that ends every エ-column syllable.
            InsertMap("e", stroke, "e", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 214);
            // r is 214.
            InsertMap("r", stroke, "r", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 210);
            // t is 210.
            InsertMap("t", stroke, "t", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 219);
            // y is 219, the middle code of the y combinations.
            InsertMap("y", stroke, "y", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 205);
            // u is 205.
            InsertMap("u", stroke, "u", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 206);
            // i is 206.
            InsertMap("i", stroke, "i", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 218);
            // o is 218.
            InsertMap("o", stroke, "o", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 217);
            // p is 217.
            InsertMap("p", stroke, "p", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 200);
            // a is 200, the same code as ア.
            InsertMap("a", stroke, "a", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 505);
            // s is 505. Only w, s, z and v use codes in the 500s (508, 505, 510, 509); every other
            // letter uses a code in the 200s.
            InsertMap("s", stroke, "s", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 207);
            // d is 207.
            InsertMap("d", stroke, "d", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 224);
            // f is 224.
            InsertMap("f", stroke, "f", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 220);
            // g is 220.
            InsertMap("g", stroke, "g", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 209);
            // h is 209.
            InsertMap("h", stroke, "h", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 202);
            // j is 202.
            InsertMap("j", stroke, "j", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 221);
            // k is 221.
            InsertMap("k", stroke, "k", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 215);
            // l is 215. Beyond this entry, it is used only as the first code of small kana.
            InsertMap("l", stroke, "l", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 510);
            // z is 510.
            InsertMap("z", stroke, "z", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 201);
            // x is 201. Beyond this entry, it is used only as the first code of small kana.
            InsertMap("x", stroke, "x", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 208);
            // c is 208.
            InsertMap("c", stroke, "c", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 509);
            // v is 509.
            InsertMap("v", stroke, "v", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 213);
            // b is 213.
            InsertMap("b", stroke, "b", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 211);
            // n repeats ン's code and romaji but displays the letter n, so the single code 211 is
            // given to two different display strings.
            InsertMap("n", stroke, "n", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 212);
            // m is 212.
            InsertMap("m", stroke, "m", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1247);
            // Each capital uses its lower-case code plus 1024; this holds for all 26 letters. For
            // example, q is 223 and Q is 1247.
            InsertMap("Q", stroke, "Q", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1532);
            // W is 1532, which is 508 + 1024.
            InsertMap("W", stroke, "W", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1227);
            // E is 1227, which is 203 + 1024.
            InsertMap("E", stroke, "E", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1238);
            // R is 1238, which is 214 + 1024.
            InsertMap("R", stroke, "R", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1234);
            // T is 1234, which is 210 + 1024.
            InsertMap("T", stroke, "T", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1243);
            // Y is 1243, which is 219 + 1024.
            InsertMap("Y", stroke, "Y", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1229);
            // U is 1229, which is 205 + 1024.
            InsertMap("U", stroke, "U", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1230);
            InsertMap("I", stroke, "I", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1242);
            // O is 1242, which is 218 + 1024.
            InsertMap("O", stroke, "O", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1241);
            // P is 1241, which is 217 + 1024.
            InsertMap("P", stroke, "P", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1224);
            // A is 1224, which is 200 + 1024.
            InsertMap("A", stroke, "A", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1529);
            // S is 1529, which is 505 + 1024.
            InsertMap("S", stroke, "S", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1231);
            // D is 1231, which is 207 + 1024.
            InsertMap("D", stroke, "D", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1248);
            // F is 1248, which is 224 + 1024.
            InsertMap("F", stroke, "F", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1244);
            // G is 1244, which is 220 + 1024.
            InsertMap("G", stroke, "G", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1233);
            // H is 1233, which is 209 + 1024.
            InsertMap("H", stroke, "H", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1226);
            // J is 1226, which is 202 + 1024.
            InsertMap("J", stroke, "J", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1245);
            // K is 1245, which is 221 + 1024.
            InsertMap("K", stroke, "K", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1239);
            // L is 1239, which is 215 + 1024.
            InsertMap("L", stroke, "L", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1534);
            // Z is 1534, which is 510 + 1024.
            InsertMap("Z", stroke, "Z", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1225);
            // X is 1225, which is 201 + 1024.
            InsertMap("X", stroke, "X", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1232);
            // C is 1232, which is 208 + 1024.
            InsertMap("C", stroke, "C", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1533);
            // V is 1533, which is 509 + 1024.
            InsertMap("V", stroke, "V", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1237);
            // B is 1237, which is 213 + 1024.
            InsertMap("B", stroke, "B", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1235);
            // N is 1235, which is 211 + 1024.
            InsertMap("N", stroke, "N", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1236);
            // M is 1236, which is 212 + 1024.
            InsertMap("M", stroke, "M", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 1434);
            // The ASCII space uses the same two codes as the full-width space entered earlier,
            // 1434 and 410. Those two codes differ by 1024, the same offset as each capital and
            // its lower-case letter.
            InsertMap(" ", stroke, " ", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            VectorPushBack(stroke, 410);
            // This is the second ASCII-space entry, under 410, matching the second
            // full-width-space entry.
            InsertMap(" ", stroke, " ", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

            // The keys of the symbols are taken from the input method's key maps (the input
            // filter puts each connection under the keys that type its letter), so the Japanese
            // table, whose full-width symbols add to the ASCII ones, serves every layout.
            if (true)//$NON-NLS-1$
            {
                // 使用されているコードのみ

                //４．記号
                VectorPushBack(stroke, 506);
                // The long-vowel mark ー and the full-width minus － both come from 506 with the
                // romaji string "-". The ASCII - entry near the end of this branch reuses 506.
                InsertMap("ー", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 506);
                // This is a second display string for the same code 506, so one code reaches ー, －
                // and -.
                InsertMap("－", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 507);
                // ＾ uses 507. ～ uses 1531, which is 507 + 1024.
                InsertMap("＾", stroke, "^", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 502);
                // The full-width yen sign and the ASCII backslash share 502, and both have a
                // single backslash as their romaji string, written "\\" in C#.
                InsertMap("￥", stroke, "\\", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1125);
                // The full-width symbols come with the same codes as the ASCII symbols later in
                // this branch, so ！ and ! are both 1125.
                InsertMap("！", stroke, "!", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1126);
                // The full-width closing quotation mark takes 1126, and its romaji string is a
                // single double quote, escaped as \".
                InsertMap("”", stroke, "\"", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1127);
                // ＃ is 1127, the code for 3 plus 1024.
                InsertMap("＃", stroke, "#", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1128);
                // ＄ is 1128.
                InsertMap("＄", stroke, "$", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1129);
                // ％ is 1129.
                InsertMap("％", stroke, "%", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1130);
                // ＆ is 1130.
                InsertMap("＆", stroke, "&", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1131);
                // ’ and the ASCII apostrophe share 1131, the code for 7 plus 1024.
                InsertMap("’", stroke, "'", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1132);
                // （ is 1132.
                InsertMap("（", stroke, "(", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1133);
                // ） is 1133.
                InsertMap("）", stroke, ")", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1530);
                // ＝ uses 1530, which is 506, the code for -, plus 1024.
                InsertMap("＝", stroke, "=", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1531);
                // ～ uses 1531, which is 507 + 1024.
                InsertMap("～", stroke, "~", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1526);
                // ｜ uses 1526, which is 502 + 1024, the backslash code plus 1024.
                InsertMap("｜", stroke, "|", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 504);
                // ＠ and @ share 504.
                InsertMap("＠", stroke, "@", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                // Both the corner bracket 「 and the full-width ［ map to [ under 500. 」 and ］ share
                // 501 further down in the same way.
                InsertMap("「", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                // This is the second display string for 500.
                InsertMap("［", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1528);
                // ‘ and ｀ both come from 1528, which is 504, the @ code, plus 1024.
                InsertMap("‘", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1528);
                // This is the second display string for 1528.
                InsertMap("｀", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1524);
                // ｛ uses 1524, which is 500 + 1024. ｝ further down uses 1525, which is 501 + 1024.
                InsertMap("｛", stroke, "{", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 225);
                // ； and ; share 225. ＋ and + use 1249, which is 225 + 1024.
                InsertMap("；", stroke, ";", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 216);
                // ： and : share 216. ＊ and * use 1240, which is 216 + 1024.
                InsertMap("：", stroke, ":", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 501);
                // 」 and ］ both map to ] under 501.
                InsertMap("」", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 501);
                // This is the second display string for 501.
                InsertMap("］", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1249);
                // ＋ is 1249.
                InsertMap("＋", stroke, "+", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1240);
                // ＊ is 1240.
                InsertMap("＊", stroke, "*", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1525);
                // ｝ is 1525.
                InsertMap("｝", stroke, "}", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                // The ideographic comma 、 and the full-width comma ， both map to "," under 222. 。
                // and ． both map to "." under 204.
                InsertMap("、", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                // This is the second display string for 222.
                InsertMap("，", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                // 204 is shared by 。, ． and the ASCII period.
                InsertMap("。", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                // This is the second full-width display string for 204.
                InsertMap("．", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 503);
                // The middle dot ・ and ／ both come from 503, with "/" as the romaji string.
                InsertMap("・", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 503);
                // This is the second display string for 503.
                InsertMap("／", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1246);
                // ＜, ＞ and ？ use 1246, 1228 and 1527. These are the codes for the comma, the
                // period and the slash, each plus 1024.
                InsertMap("＜", stroke, "<", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1228);
                // ＞ is 1228, which is 204 + 1024.
                InsertMap("＞", stroke, ">", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1527);
                // ？ is 1527, which is 503 + 1024.
                InsertMap("？", stroke, "?", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1535);
                // ＿ takes 1535, and its ASCII twin _ uses the same code at the end of this branch.
                InsertMap("＿", stroke, "_", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$


                VectorPushBack(stroke, 506);
                // The ASCII symbols repeat the full-width section's codes one for one. Each of
                // these codes is therefore given both a full-width and an ASCII display string,
                // with the same romaji string.
                InsertMap("-", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 507);
                // ^ is 507, like ＾.
                InsertMap("^", stroke, "^", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 502);
                // In C#, "\\" is one backslash, so both the display string and the romaji string
                // here are a single backslash.
                InsertMap("\\", stroke, "\\", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 504);
                // @ is 504, like ＠.
                InsertMap("@", stroke, "@", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                // [ is 500, shared with 「 and ［.
                InsertMap("[", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 225);
                // ; is 225.
                InsertMap(";", stroke, ";", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 216);
                // : is 216.
                InsertMap(":", stroke, ":", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 501);
                // ] is 501, shared with 」 and ］.
                InsertMap("]", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                // , is 222, shared with 、 and ，.
                InsertMap(",", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                // . is 204, shared with 。 and ．.
                InsertMap(".", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 503);
                // / is 503, shared with ・ and ／.
                InsertMap("/", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1125);
                // ! is 1125, which is 101 + 1024.
                InsertMap("!", stroke, "!", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1126);
                // \" is one double-quote character, used as both the display string and the romaji
                // string.
                InsertMap("\"", stroke, "\"", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1127);
                // # is 1127.
                InsertMap("#", stroke, "#", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1128);
                // $ is 1128.
                InsertMap("$", stroke, "$", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1129);
                // % is 1129.
                InsertMap("%", stroke, "%", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1130);
                // & is 1130.
                InsertMap("&", stroke, "&", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1131);
                // A single quote inside a C# string needs no escape, so "'" is one apostrophe.
                InsertMap("'", stroke, "'", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1132);
                // ( is 1132.
                InsertMap("(", stroke, "(", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1133);
                // ) is 1133.
                InsertMap(")", stroke, ")", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1530);
                // = is 1530.
                InsertMap("=", stroke, "=", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1531);
                // ~ is 1531.
                InsertMap("~", stroke, "~", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1526);
                // | is 1526.
                InsertMap("|", stroke, "|", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1528);
                // ` is 1528.
                InsertMap("`", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1524);
                // { is 1524.
                InsertMap("{", stroke, "{", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1249);
                // + is 1249.
                InsertMap("+", stroke, "+", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1240);
                // * is 1240.
                InsertMap("*", stroke, "*", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1525);
                // } is 1525.
                InsertMap("}", stroke, "}", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1246);
                // < is 1246.
                InsertMap("<", stroke, "<", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1228);
                // > is 1228.
                InsertMap(">", stroke, ">", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1527);
                // ? is 1527.
                InsertMap("?", stroke, "?", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1535);
                // _ is 1535, the last entry of this branch, matching ＿.
                InsertMap("_", stroke, "_", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$
            }
            else
            {
                // 英語

                //４．記号
                VectorPushBack(stroke, 513);
                InsertMap("ー", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 513);
                InsertMap("－", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1130);
                InsertMap("＾", stroke, "^", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 511);
                InsertMap("￥", stroke, "\\", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1125);
                InsertMap("！", stroke, "!", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1240);
                InsertMap("”", stroke, "\"", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1127);
                InsertMap("＃", stroke, "#", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1128);
                InsertMap("＄", stroke, "$", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1129);
                InsertMap("％", stroke, "%", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1131);
                InsertMap("＆", stroke, "&", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 216);
                InsertMap("’", stroke, "'", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1133);
                InsertMap("（", stroke, "(", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1124);
                InsertMap("）", stroke, ")", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 507);
                InsertMap("＝", stroke, "=", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1538);
                InsertMap("～", stroke, "~", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1535);
                InsertMap("｜", stroke, "|", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1126);
                InsertMap("＠", stroke, "@", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                InsertMap("「", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                InsertMap("［", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 514);
                InsertMap("‘", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 514);
                InsertMap("｀", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1524);
                InsertMap("｛", stroke, "{", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 225);
                InsertMap("；", stroke, ";", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1249);
                InsertMap("：", stroke, ":", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 512);
                InsertMap("」", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 512);
                InsertMap("］", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1531);
                InsertMap("＋", stroke, "+", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1132);
                InsertMap("＊", stroke, "*", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1536);
                InsertMap("｝", stroke, "}", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                InsertMap("、", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                InsertMap("，", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                InsertMap("。", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                InsertMap("．", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 504);
                InsertMap("・", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 504);
                InsertMap("／", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1246);
                InsertMap("＜", stroke, "<", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1228);
                InsertMap("＞", stroke, ">", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1528);
                InsertMap("？", stroke, "?", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1537);
                InsertMap("＿", stroke, "_", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$


                VectorPushBack(stroke, 513);
                InsertMap("-", stroke, "-", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1130);
                InsertMap("^", stroke, "^", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 511);
                InsertMap("\\", stroke, "\\", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1126);
                InsertMap("@", stroke, "@", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 500);
                InsertMap("[", stroke, "[", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 225);
                InsertMap(";", stroke, ";", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1249);
                InsertMap(":", stroke, ":", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 512);
                InsertMap("]", stroke, "]", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 222);
                InsertMap(",", stroke, ",", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 204);
                InsertMap(".", stroke, ".", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 504);
                InsertMap("/", stroke, "/", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1125);
                InsertMap("!", stroke, "!", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1240);
                InsertMap("\"", stroke, "\"", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1127);
                InsertMap("#", stroke, "#", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1128);
                InsertMap("$", stroke, "$", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1129);
                InsertMap("%", stroke, "%", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1131);
                InsertMap("&", stroke, "&", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 216);
                InsertMap("'", stroke, "'", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1133);
                InsertMap("(", stroke, "(", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1124);
                InsertMap(")", stroke, ")", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 507);
                InsertMap("=", stroke, "=", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1538);
                InsertMap("~", stroke, "~", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1535);
                InsertMap("|", stroke, "|", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 514);
                InsertMap("`", stroke, "`", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1524);
                InsertMap("{", stroke, "{", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1531);
                InsertMap("+", stroke, "+", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1132);
                InsertMap("*", stroke, "*", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1536);
                InsertMap("}", stroke, "}", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1246);
                InsertMap("<", stroke, "<", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1228);
                InsertMap(">", stroke, ">", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1528);
                InsertMap("?", stroke, "?", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$

                VectorPushBack(stroke, 1537);
                InsertMap("_", stroke, "_", InputCustom.USE_NO_CUSTOM);//$NON-NLS-1$ //$NON-NLS-2$
            }
        }

    }
}
