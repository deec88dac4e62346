/*
 * Holds a set of on/off romanization options and decides whether a 38-bit option code applies
 * under them. Each option has one or two static single-bit masks. SetCustom checks a code against
 * these masks to switch the instance flags. IsCustom checks a code against the same masks and the
 * current flags and returns a yes/no match. The flags are the only per-instance state:
 * CustomToBinary and CustomFromBinary store them as 19 bytes in one fixed order, and CopyTo copies
 * them to another RomanCustom.
 */
using System.Linq;

using com.garvilin.WeatherTyping.input;
using com.garvilin.Common.Util;
using System.Collections;

namespace com.garvilin.WeatherTyping
{
    /// <summary>
    /// All flags start false, so a new object matches codes that ask for the off side of an option.
    /// For example, a code carrying only the USE_NO_SH bit gives true from IsCustom until SetCustom
    /// or CustomFromBinary changes the flags.
    /// </summary>
    public class RomanCustom : InputCustom
    {
        /// <summary>
        /// One flag per option. These are private to this non-partial class, so only SetCustom,
        /// CustomFromBinary and CopyTo (writing into another instance) ever change them.
        /// </summary>
        private bool m_bUse_NN = false;
        private bool m_bUse_SH = false;
        private bool m_bUse_CH = false;
        private bool m_bUse_TS = false;
        /// <summary>
        /// Set by the USE_FU bit and cleared by USE_HU; there is no separate NO_FU mask.
        /// </summary>
        private bool m_bUse_FU = false;
        /// <summary>
        /// Set by the USE_JI bit and cleared by USE_ZI.
        /// </summary>
        private bool m_bUse_JI = false;
        /// <summary>
        /// Set by the USE_X bit and cleared by USE_L.
        /// </summary>
        private bool m_bUse_X = false;
        /// <summary>
        /// IsCustom reads this flag only inside the L and X checks.
        /// </summary>
        private bool m_bUse_YIE = false;
        private bool m_bUse_VY = false;
        private bool m_bUse_QW = false;
        private bool m_bUse_KW = false;
        /// <summary>
        /// IsCustom reads this flag only together with a USE_ZY bit; the USE_NO_ZY branch looks at
        /// m_bUse_JY instead.
        /// </summary>
        private bool m_bUse_ZY = false;
        private bool m_bUse_FY = false;
        private bool m_bUse_CY = false;
        private bool m_bUse_TY = false;
        /// <summary>
        /// In IsCustom this flag feeds the bOK_SMALL gate rather than bRet, so a mismatch here
        /// vetoes the whole result.
        /// </summary>
        private bool m_bUse_SMALL = false;
        /// <summary>
        /// SetCustom keeps XN and NN apart when switching either on: turning one on turns the other
        /// off.
        /// </summary>
        private bool m_bUse_XN = false;
        private bool m_bUse_C = false;
        /// <summary>
        /// IsCustom reads this flag only inside the USE_NO_ZY branch.
        /// </summary>
        private bool m_bUse_JY = false;

        /// <summary>
        /// Each static mask is 38 bits long and gets exactly one bit from the constructor. Before
        /// the first instance is built, every mask is all false and no test against it can find a
        /// set bit.
        /// </summary>
        public static BitArray USE_NN = new BitArray(38, false);
        public static BitArray USE_NO_NN = new BitArray(38, false);
        public static BitArray USE_SH = new BitArray(38, false);
        public static BitArray USE_NO_SH = new BitArray(38, false);
        public static BitArray USE_CH = new BitArray(38, false);
        public static BitArray USE_NO_CH = new BitArray(38, false);
        public static BitArray USE_TS = new BitArray(38, false);
        public static BitArray USE_NO_TS = new BitArray(38, false);
        public static BitArray USE_FU = new BitArray(38, false);
        public static BitArray USE_HU = new BitArray(38, false);
        public static BitArray USE_JI = new BitArray(38, false);
        public static BitArray USE_ZI = new BitArray(38, false);
        public static BitArray USE_X = new BitArray(38, false);
        public static BitArray USE_L = new BitArray(38, false);
        public static BitArray USE_YIE = new BitArray(38, false);
        public static BitArray USE_NO_YIE = new BitArray(38, false);
        public static BitArray USE_VY = new BitArray(38, false);
        public static BitArray USE_NO_VY = new BitArray(38, false);
        public static BitArray USE_QW = new BitArray(38, false);
        public static BitArray USE_NO_QW = new BitArray(38, false);
        public static BitArray USE_KW = new BitArray(38, false);
        public static BitArray USE_NO_KW = new BitArray(38, false);        
        public static BitArray USE_ZY = new BitArray(38, false);
        public static BitArray USE_NO_ZY = new BitArray(38, false);
        public static BitArray USE_FY = new BitArray(38, false);
        public static BitArray USE_NO_FY = new BitArray(38, false);
        public static BitArray USE_CY = new BitArray(38, false);
        public static BitArray USE_NO_CY = new BitArray(38, false);
        public static BitArray USE_TY = new BitArray(38, false);
        public static BitArray USE_NO_TY = new BitArray(38, false);
        public static BitArray USE_SMALL = new BitArray(38, false);
        public static BitArray USE_NO_SMALL = new BitArray(38, false);
        public static BitArray USE_XN = new BitArray(38, false);
        public static BitArray USE_NO_XN = new BitArray(38, false);
        public static BitArray USE_C = new BitArray(38, false);
        public static BitArray USE_NO_C = new BitArray(38, false);
        public static BitArray USE_JY = new BitArray(38, false);
        public static BitArray USE_NO_JY = new BitArray(38, false);


        /// <summary>
        /// Writes one bit into each static mask. Every new instance writes the same bits again, so
        /// later constructions leave the masks as they were.
        /// </summary>
        public RomanCustom()
        {
            //待遇コードをフラグ管理できるよう初期化していまス。
            USE_NN[0] = true;
            // Indices 0 to 37 are each used by exactly one mask, so no two options share a bit and
            // the whole 38-bit length is used.
            USE_NO_NN[1] = true;
            USE_SH[2] = true;
            USE_NO_SH[3] = true;
            USE_CH[4] = true;
            USE_NO_CH[5] = true;
            USE_TS[6] = true;
            USE_NO_TS[7] = true;
            USE_FU[8] = true;
            USE_HU[9] = true;
            // The bit index, not declaration order, fixes the mapping: ZI gets bit 10 and JI bit
            // 11, and L gets 12 and X 13, though USE_JI and USE_X are declared first.
            USE_ZI[10] = true;
            USE_JI[11] = true;
            USE_L[12] = true;
            USE_X[13] = true;
            USE_YIE[14] = true;
            USE_NO_YIE[15] = true;
            USE_VY[16] = true;
            USE_NO_VY[17] = true;
            USE_QW[18] = true;
            USE_NO_QW[19] = true;
            USE_KW[20] = true;
            USE_NO_KW[21] = true;
            USE_ZY[22] = true;
            USE_NO_ZY[23] = true;
            USE_FY[24] = true;
            USE_NO_FY[25] = true;
            USE_TY[26] = true;
            USE_NO_TY[27] = true;
            USE_CY[28] = true;
            USE_NO_CY[29] = true;
            USE_SMALL[30] = true;
            USE_NO_SMALL[31] = true;
            USE_XN[32] = true;
            USE_NO_XN[33] = true;
            USE_C[34] = true;
            USE_NO_C[35] = true;
            USE_JY[36] = true;
            USE_NO_JY[37] = true;
        }


        /// <summary>
        /// コマンド入力により、変換仕様を変更いたしまス。
        /// </summary>
        /// <param name="custom">カスタム</param>
        public override void SetCustom(BitArray custom)
        {
            // Tests run top to bottom and each can only overwrite a flag, so when a code carries
            // both bits of a pair the later test wins; for most pairs that is the NO_ bit. Flags
            // whose bits are absent keep their value, so a code with no bits set changes nothing.
            if (BitArrayHelper.CopyAnd(custom, USE_NN).Cast<bool>().Any(x => x))
            {
                //ちゃんとフラグ管理してませぬが、無理矢理上書きいたしまス。
                m_bUse_NN = true;
                // The USE_XN test further down does the reverse. Because it runs later, a code
                // carrying both NN and XN ends with m_bUse_XN true and m_bUse_NN false.
                m_bUse_XN = false;
            }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_NN).Cast<bool>().Any(x => x)) { m_bUse_NN = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_SH).Cast<bool>().Any(x => x)) { m_bUse_SH = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_SH).Cast<bool>().Any(x => x)) { m_bUse_SH = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_CH).Cast<bool>().Any(x => x)) { m_bUse_CH = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_CH).Cast<bool>().Any(x => x)) { m_bUse_CH = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_TY).Cast<bool>().Any(x => x)) { m_bUse_TY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_TY).Cast<bool>().Any(x => x)) { m_bUse_TY = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_CY).Cast<bool>().Any(x => x)) { m_bUse_CY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_CY).Cast<bool>().Any(x => x)) { m_bUse_CY = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_TS).Cast<bool>().Any(x => x)) { m_bUse_TS = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_TS).Cast<bool>().Any(x => x)) { m_bUse_TS = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_FU).Cast<bool>().Any(x => x)) { m_bUse_FU = true; }
            // USE_HU is the off state of m_bUse_FU and is tested after USE_FU, so HU wins if both
            // bits are set.
            if (BitArrayHelper.CopyAnd(custom, USE_HU).Cast<bool>().Any(x => x)) { m_bUse_FU = false; }
            // Here the off bit is tested first, so a code with both ZI and JI leaves m_bUse_JI
            // true.
            if (BitArrayHelper.CopyAnd(custom, USE_ZI).Cast<bool>().Any(x => x)) { m_bUse_JI = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_JI).Cast<bool>().Any(x => x)) { m_bUse_JI = true; }
            // Same order as ZI/JI: with both L and X bits, m_bUse_X ends true.
            if (BitArrayHelper.CopyAnd(custom, USE_L).Cast<bool>().Any(x => x)) { m_bUse_X = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_X).Cast<bool>().Any(x => x)) { m_bUse_X = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_YIE).Cast<bool>().Any(x => x)) { m_bUse_YIE = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_YIE).Cast<bool>().Any(x => x)) { m_bUse_YIE = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_VY).Cast<bool>().Any(x => x)) { m_bUse_VY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_VY).Cast<bool>().Any(x => x)) { m_bUse_VY = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_QW).Cast<bool>().Any(x => x)) { m_bUse_QW = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_QW).Cast<bool>().Any(x => x)) { m_bUse_QW = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_KW).Cast<bool>().Any(x => x)) { m_bUse_KW = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_KW).Cast<bool>().Any(x => x)) { m_bUse_KW = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_ZY).Cast<bool>().Any(x => x)) { m_bUse_ZY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_ZY).Cast<bool>().Any(x => x)) { m_bUse_ZY = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_FY).Cast<bool>().Any(x => x)) { m_bUse_FY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_FY).Cast<bool>().Any(x => x)) { m_bUse_FY = false; }
            // NO_SMALL is tested before SMALL, so a code with both bits leaves m_bUse_SMALL true.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_SMALL).Cast<bool>().Any(x => x)) { m_bUse_SMALL = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_SMALL).Cast<bool>().Any(x => x)) { m_bUse_SMALL = true; }
            // Trace for a code with NN and XN bits: the NN test sets NN on and XN off, then this
            // line sets XN on and NN off, and the NO_XN test changes nothing unless its bit is
            // also present.
            if (BitArrayHelper.CopyAnd(custom, USE_XN).Cast<bool>().Any(x => x)) { m_bUse_XN = true; m_bUse_NN = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_XN).Cast<bool>().Any(x => x)) { m_bUse_XN = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_C).Cast<bool>().Any(x => x)) { m_bUse_C = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_C).Cast<bool>().Any(x => x)) { m_bUse_C = false; }
            if (BitArrayHelper.CopyAnd(custom, USE_JY).Cast<bool>().Any(x => x)) { m_bUse_JY = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_JY).Cast<bool>().Any(x => x)) { m_bUse_JY = false; }
        }

        /// <summary>
        /// 待遇コードが現在の待遇に適うか判定いたしまス。
        /// </summary>
        /// <param name="custom">待遇コード</param>
        /// <returns>true:適いた false:適わない</returns>
        public override bool IsCustom(BitArray custom)
        {
            // bRet collects matches of the ordinary options. bOK_SMALL and bOK_NN are vetoes that
            // start true and only the SMALL and NN masks can change. All three must hold at
            // return.
            bool bRet = false;
            bool bOK_SMALL = true;
            bool bOK_NN = true;

            // This result is provisional: the USE_SMALL check below reassigns bOK_SMALL whenever
            // the code carries that bit. With both SMALL bits present, the gate passes only when
            // m_bUse_SMALL is true.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_SMALL).Cast<bool>().Any(x => x)
                && !m_bUse_SMALL)
            {
                bOK_SMALL = true;
            }
            else if (BitArrayHelper.CopyAnd(custom, USE_NO_SMALL).Cast<bool>().Any(x => x))
            {
                bOK_SMALL = false;
            }

            if (BitArrayHelper.CopyAnd(custom, USE_SMALL).Cast<bool>().Any(x => x)
                && m_bUse_SMALL)
            {
                bOK_SMALL = true;
            }
            else if (BitArrayHelper.CopyAnd(custom, USE_SMALL).Cast<bool>().Any(x => x))
            {
                bOK_SMALL = false;
            }

            // NO_NN is checked after NN, so with both bits present the gate passes only when
            // m_bUse_NN is false. For example, m_bUse_NN true gives true here, then false from the
            // NO_NN branch.
            if (BitArrayHelper.CopyAnd(custom, USE_NN).Cast<bool>().Any(x => x)
                && m_bUse_NN)
            {
                bOK_NN = true;
            }
            else if (BitArrayHelper.CopyAnd(custom, USE_NN).Cast<bool>().Any(x => x))
            {
                bOK_NN = false;
            }

            if (BitArrayHelper.CopyAnd(custom, USE_NO_NN).Cast<bool>().Any(x => x)
                && !m_bUse_NN)
            {
                bOK_NN = true;
            }
            else if (BitArrayHelper.CopyAnd(custom, USE_NO_NN).Cast<bool>().Any(x => x))
            {
                bOK_NN = false;
            }

            // CopyOr joins the four gate masks, CopyNot inverts the union and CopyAnd combines it
            // with the code. bRet starts true only if nothing outside those four masks is set. A
            // code with only gate bits, or none at all, is therefore decided by the gates alone.
            if (!BitArrayHelper.CopyAnd(custom, BitArrayHelper.CopyNot(BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(BitArrayHelper.CopyOr(USE_SMALL, USE_NO_SMALL), USE_NN), USE_NO_NN))).Cast<bool>().Any(x => x))
            {
                bRet = true;
            }

            // From here most tests can only raise bRet, so one matching option is enough. A code
            // with SH and CH bits passes when either flag is on. The nested JY, TY, CY and SH
            // checks below also write false and so can undo an earlier match.
            if (BitArrayHelper.CopyAnd(custom, USE_SH).Cast<bool>().Any(x => x) && m_bUse_SH) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_SH).Cast<bool>().Any(x => x) && !m_bUse_SH) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_CH).Cast<bool>().Any(x => x) && m_bUse_CH) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_CH).Cast<bool>().Any(x => x) && !m_bUse_CH) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_TS).Cast<bool>().Any(x => x) && m_bUse_TS) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_TS).Cast<bool>().Any(x => x) && !m_bUse_TS) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_FU).Cast<bool>().Any(x => x) && m_bUse_FU) { bRet = true; }
            // USE_HU matches when m_bUse_FU is off, and USE_ZI just below matches when m_bUse_JI
            // is off; neither has a flag of its own.
            if (BitArrayHelper.CopyAnd(custom, USE_HU).Cast<bool>().Any(x => x) && !m_bUse_FU) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_ZI).Cast<bool>().Any(x => x) && !m_bUse_JI) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_JI).Cast<bool>().Any(x => x) && m_bUse_JI) { bRet = true; }
            // An L match is narrowed by the YIE bits. With USE_NO_YIE present it counts only when
            // m_bUse_YIE is off. Without that bit, the L match alone sets bRet.
            if (BitArrayHelper.CopyAnd(custom, USE_L).Cast<bool>().Any(x => x) && !m_bUse_X)
            {
                if (BitArrayHelper.CopyAnd(custom, USE_YIE).Cast<bool>().Any(x => x) && m_bUse_YIE) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_YIE).Cast<bool>().Any(x => x))
                {
                    if (!m_bUse_YIE) { bRet = true; }
                }
                else
                {
                    bRet = true;
                }
            }
            // Same YIE handling as the L block, for codes carrying USE_X while m_bUse_X is on.
            if (BitArrayHelper.CopyAnd(custom, USE_X).Cast<bool>().Any(x => x) && m_bUse_X)
            {
                if (BitArrayHelper.CopyAnd(custom, USE_YIE).Cast<bool>().Any(x => x) && m_bUse_YIE) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_YIE).Cast<bool>().Any(x => x))
                {
                    if (!m_bUse_YIE) { bRet = true; }
                }
                else
                {
                    bRet = true;
                }
            }
            if (BitArrayHelper.CopyAnd(custom, USE_VY).Cast<bool>().Any(x => x) && m_bUse_VY) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_VY).Cast<bool>().Any(x => x) && !m_bUse_VY) { bRet = true; }
            // With both NO_QW and NO_KW bits, the code matches only if both flags are off. For
            // example, m_bUse_QW on and m_bUse_KW off leaves bRet untouched here, although the
            // single checks in the else branch would have matched on NO_KW.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_QW).Cast<bool>().Any(x => x) &&
                BitArrayHelper.CopyAnd(custom, USE_NO_KW).Cast<bool>().Any(x => x))
            {
                if (!m_bUse_QW && !m_bUse_KW)
                {
                    bRet = true;
                }
            }
            else
            {
                if (BitArrayHelper.CopyAnd(custom, USE_QW).Cast<bool>().Any(x => x) && m_bUse_QW) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_QW).Cast<bool>().Any(x => x) && !m_bUse_QW) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_KW).Cast<bool>().Any(x => x) && m_bUse_KW) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_KW).Cast<bool>().Any(x => x) && !m_bUse_KW) { bRet = true; }
            }
            if (BitArrayHelper.CopyAnd(custom, USE_ZY).Cast<bool>().Any(x => x) && m_bUse_ZY) { bRet = true; }
            // USE_NO_ZY does not set bRet by itself; it only opens the JY checks. These assign
            // bRet outright and can turn an earlier match into false. For example, a code with
            // NO_ZY and JY while m_bUse_JY is off leaves this block with bRet false.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_ZY).Cast<bool>().Any(x => x))
            {
                if (BitArrayHelper.CopyAnd(custom, USE_JY).Cast<bool>().Any(x => x))
                {
                    if (m_bUse_JY) { bRet = true; } else { bRet = false; }
                }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_JY).Cast<bool>().Any(x => x))
                {
                    if (!m_bUse_JY) { bRet = true; } else { bRet = false; }
                }
            }
            if (BitArrayHelper.CopyAnd(custom, USE_FY).Cast<bool>().Any(x => x) && m_bUse_FY) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_FY).Cast<bool>().Any(x => x) && !m_bUse_FY) { bRet = true; }
            // With both NO_TY and NO_CY bits, the code matches only if neither flag is on. An on
            // flag leaves bRet as it was rather than clearing it.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_TY).Cast<bool>().Any(x => x) &&
                BitArrayHelper.CopyAnd(custom, USE_NO_CY).Cast<bool>().Any(x => x))
            {
                if (m_bUse_TY || m_bUse_CY)
                {
                }
                else
                {
                    bRet = true;
                }
            }
            else
            {
                // A TY or CY bit sets bRet to that flag's value, overwriting earlier matches. CY
                // is checked after TY, so for a code with only TY and CY bits, m_bUse_TY on and
                // m_bUse_CY off ends false.
                if (BitArrayHelper.CopyAnd(custom, USE_TY).Cast<bool>().Any(x => x))
                {
                    if (m_bUse_TY) { bRet = true; } else { bRet = false; }
                }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_TY).Cast<bool>().Any(x => x) && !m_bUse_TY) { bRet = true; }
                if (BitArrayHelper.CopyAnd(custom, USE_CY).Cast<bool>().Any(x => x))
                {
                    if (m_bUse_CY) { bRet = true; } else { bRet = false; }
                }
                if (BitArrayHelper.CopyAnd(custom, USE_NO_CY).Cast<bool>().Any(x => x) && !m_bUse_CY) { bRet = true; }
            }
            if (BitArrayHelper.CopyAnd(custom, USE_XN).Cast<bool>().Any(x => x) && m_bUse_XN) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_NO_XN).Cast<bool>().Any(x => x) && !m_bUse_XN) { bRet = true; }
            if (BitArrayHelper.CopyAnd(custom, USE_C).Cast<bool>().Any(x => x) && m_bUse_C) { bRet = true; }
            // NO_C matches only when m_bUse_C is off, and then an SH bit in the same code takes
            // over: USE_SH makes bRet equal m_bUse_SH, USE_NO_SH makes it the inverse. With
            // neither SH bit, the code simply matches. Being last, this block has the final word
            // on bRet.
            if (BitArrayHelper.CopyAnd(custom, USE_NO_C).Cast<bool>().Any(x => x) && !m_bUse_C)
            {
                if (BitArrayHelper.CopyAnd(custom, USE_SH).Cast<bool>().Any(x => x))
                {
                    // Example: bits NO_C and SH with all flags off gives false here, even though
                    // an earlier test may already have set bRet.
                    if (m_bUse_SH) { bRet = true; } else { bRet = false; }
                }
                else if (BitArrayHelper.CopyAnd(custom, USE_NO_SH).Cast<bool>().Any(x => x))
                {
                    if (!m_bUse_SH) { bRet = true; } else { bRet = false; }
                }
                else
                {
                    bRet = true;
                }
            }


            // Trace for a code with only the USE_SH bit and m_bUse_SH on: the gates stay true, and
            // bRet starts false because a bit lies outside the gate masks. The SH test raises it
            // and nothing later writes it, so the result is true. With m_bUse_SH off the result is
            // false.
            return bRet && bOK_SMALL && bOK_NN;
        }

        /// <summary>
        /// カスタマイズ情報のバイナリ化に必要なバイト数を取得いたしまス。
        /// </summary>
        /// <returns>バイナリ化バイト数</returns>
        public override int GetCustomBinarySize()
        {
            // One byte per flag, matching the 19 bytes that CustomToBinary writes and
            // CustomFromBinary reads; all three must change together if a flag is added.
            return 19;
        }

        /// <summary>
        /// 独自情報をバイナリ化して渡されたバイナリデータに書き込みまス。
        /// </summary>
        /// <param name="binary">書き込み先のバイナリデータ</param>
        public override void CustomToBinary([System.Runtime.InteropServices.Out] byte[] binary)
        {
            // Writes each flag as a 0 or 1 byte at indices 0 to 18, in a fixed order where CY
            // comes before TY, unlike the mask bits. binary must hold at least
            // GetCustomBinarySize() bytes, or indexing past its end throws
            // IndexOutOfRangeException.
            int i = 0;

            binary[i] = (byte)(m_bUse_NN ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_SH ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_CH ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_TS ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_FU ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_JI ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_X ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_YIE ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_VY ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_QW ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_KW ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_ZY ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_FY ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_CY ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_TY ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_SMALL ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_XN ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_C ? 1 : 0);
            i++;
            binary[i] = (byte)(m_bUse_JY ? 1 : 0);
            // i ends at 19, the count GetCustomBinarySize reports.
            i++;
        }

        /// <summary>
        /// 独自情報のバイナリ化しておいた情報を基に独自情報を再構成いたしまス
        /// </summary>
        /// <param name="binary">独自情報のバイナリ化文字列</param>
        public override void CustomFromBinary(byte[] binary)
        {
            // Reads bytes in the same order CustomToBinary writes them. A shorter array leaves the
            // missing flags false instead of throwing; a 15-byte array, for example, turns SMALL,
            // XN, C and JY off. Bytes past the 19th are ignored.
            int i = 0;

            // Only a byte equal to 1 reads as true; 0, 2 and 255 all give false. Every flag is
            // assigned, so unlike SetCustom, no value from before the call survives.
            m_bUse_NN = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_SH = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_CH = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_TS = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_FU = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_JI = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_X = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_YIE = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_VY = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_QW = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_KW = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_ZY = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_FY = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_CY = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_TY = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_SMALL = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_XN = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_C = binary.Length > i ? binary[i] == 1 : false;
            i++;
            m_bUse_JY = binary.Length > i ? binary[i] == 1 : false;
            i++;
        }

        /// <summary>
        /// 独自情報を指定先にコピーいたしまス。
        /// </summary>
        /// <param name="dest">独自情報のコピー先</param>
        public override void CopyTo(InputCustom dest)
        {
            (dest as RomanCustom).m_bUse_NN = m_bUse_NN;
            (dest as RomanCustom).m_bUse_SH = m_bUse_SH;
            (dest as RomanCustom).m_bUse_CH = m_bUse_CH;
            (dest as RomanCustom).m_bUse_TS = m_bUse_TS;
            (dest as RomanCustom).m_bUse_FU = m_bUse_FU;
            (dest as RomanCustom).m_bUse_JI = m_bUse_JI;
            (dest as RomanCustom).m_bUse_X = m_bUse_X;
            (dest as RomanCustom).m_bUse_YIE = m_bUse_YIE;
            (dest as RomanCustom).m_bUse_VY = m_bUse_VY;
            (dest as RomanCustom).m_bUse_QW = m_bUse_QW;
            (dest as RomanCustom).m_bUse_KW = m_bUse_KW;
            (dest as RomanCustom).m_bUse_ZY = m_bUse_ZY;
            (dest as RomanCustom).m_bUse_FY = m_bUse_FY;
            (dest as RomanCustom).m_bUse_CY = m_bUse_CY;
            (dest as RomanCustom).m_bUse_TY = m_bUse_TY;
            (dest as RomanCustom).m_bUse_SMALL = m_bUse_SMALL;
            (dest as RomanCustom).m_bUse_XN = m_bUse_XN;
            (dest as RomanCustom).m_bUse_C = m_bUse_C;
            (dest as RomanCustom).m_bUse_JY = m_bUse_JY;
        }
    }
}
