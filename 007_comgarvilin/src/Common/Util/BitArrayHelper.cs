using System.Collections;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// The BitArray operations as copies, leaving their arguments as they were.
    /// </summary>
    public static class BitArrayHelper
    {
        public static BitArray CopyAnd(BitArray a, BitArray b)
        {
            return new BitArray(a).And(b);
        }

        public static BitArray CopyOr(BitArray a, BitArray b)
        {
            return new BitArray(a).Or(b);
        }

        public static BitArray CopyNot(BitArray a)
        {
            return new BitArray(a).Not();
        }
    }
}
