/*
 * Maps logical indices of a float view onto a shared Raw array through Offset, Cycle and Stride,
 * and every accessor, copy, sum and comparison goes through that mapping. With Cycle zero the view
 * is one contiguous run from Offset; otherwise values come in blocks of Stride whose starts lie
 * Cycle apart. Write stores the header and the whole Raw array, and Load reads that layout back
 * after checking the header.
 */
using com.garvilin.Common.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace com.garvilin.Common.NN
{
    // Values in memory are continuous in flat array
    public class Buffer
    {
        internal int Offset { get; set; }
        public int Length { get; private set; }
        internal int Cycle { get; set; }
        internal int Stride { get; set; }
        internal float[] Raw { get; set; }

        #region Lifecycle

        /// <summary>
        /// Shares data's Raw array, so writes through either view show in the other; offset counts
        /// from the start of that array, not from data's Offset, and data's Cycle and Stride are
        /// not carried over.
        /// </summary>
        public Buffer(Buffer data, int offset, int length, int cycle = 0, int stride = 0)
        {
            Raw = data.Raw;
            Offset = offset;
            Length = length;

            Cycle = cycle;
            Stride = stride;
        }

        /// <summary>
        /// Keeps a reference to data, so later changes to the array show through this view.
        /// </summary>
        public Buffer(float[] data, int offset, int length, int cycle = 0, int stride = 0)
        {
            Raw = data;
            Offset = offset;
            Length = length;

            Cycle = cycle;
            Stride = stride;
        }

        #endregion

        #region Accessors

        public virtual int GetRawIndex(int i)
        {
            // No cyclic behaviour
            if (0 == Cycle)
                return i + Offset;
            // With Offset 2, Cycle 10 and Stride 3, index 4 lies in block 1 at position 1, giving
            // raw index 2 + 10 + 1 = 13.
            return Offset + Cycle * (i / Stride) + (i % Stride);
        }

        public float this[int i]
        {
            get
            {
                return this.Raw[this.GetRawIndex(i)];
            }
            set
            {
                this.Raw[this.GetRawIndex(i)] = value;
            }
        }

        #endregion

        #region Methods

        public virtual void CopyTo(int srcStart, float[] dest, int destStart, int length)
        {
            // With nonzero Stride the source is read in runs of at most Stride values, each
            // starting at the raw index of srcStart + i, and the last run is cut to what remains
            // of length.
            if (0 == this.Stride)
                Array.Copy(this.Raw, this.Offset + srcStart, dest, destStart, length);
            else
            {
                for (int i = 0; i < length; i += Stride)
                    Array.Copy(this.Raw, GetRawIndex(srcStart + i), dest, destStart + i, Math.Min(Stride, length - i));
            }
        }

        public void CopyTo(int srcStart, Buffer dest, int destStart, int length)
        {
            // A contiguous destination goes through the array overload at its own offset; two
            // cyclic views copy element by element; a contiguous source fills a cyclic destination
            // with one run of dest.Stride values per block.
            if (dest.Cycle == 0)
            {
                this.CopyTo(srcStart, dest.Raw, dest.Offset + destStart, length);
            }
            else if (0 != Cycle && 0 != dest.Cycle)
            {
                for (int i = 0; i < length; i++)
                {
                    dest.Raw[dest.GetRawIndex(i + destStart)] = this.Raw[this.GetRawIndex(i + srcStart)];
                }
            }
            else
            {
                for (int i = 0; i < length; i += dest.Stride)
                {
                    Array.Copy(this.Raw, this.Offset + srcStart + i, dest.Raw, dest.GetRawIndex(destStart + i), Math.Min(dest.Stride, length - i));
                }
            }
        }

        public virtual void CopyFrom(float[] src, int srcStart, int destStart, int length)
        {
            if (0 == this.Cycle)
                Array.Copy(src, srcStart, this.Raw, this.Offset + destStart, length);
            else
            {
                for (int i = 0; i < length; i += Stride)
                    Array.Copy(src, srcStart + i, this.Raw, GetRawIndex(destStart + i), Math.Min(Stride, length - i));
            }
        }

        public void CopyFrom(Buffer src, int srcStart, int destStart, int length)
        {
            // Same three cases as the CopyTo overload that takes a Buffer, with source and
            // destination swapped.
            if (0 == src.Cycle)
            {
                this.CopyFrom(src.Raw, src.Offset + srcStart, destStart, length);
            }
            else if (0 != Cycle && 0 != src.Cycle)
            {
                for (int i = 0; i < length; i++)
                {
                    this.Raw[this.GetRawIndex(i + destStart)] = src.Raw[src.GetRawIndex(i + srcStart)];
                }
            }
            else
            {
                for (int i = 0; i < length; i += src.Stride)
                {
                    Array.Copy(src.Raw, src.GetRawIndex(srcStart + i), this.Raw, this.Offset + destStart + i, Math.Min(src.Stride, length - i));
                }
            }
        }

        #endregion

        #region Write and read

        public float Sum()
        {
            float res = 0f;
            // Adds only the Length logical elements, not the rest of Raw.
            for (int i = 0; i < this.Length; i++)
                res += this.Raw[this.GetRawIndex(i)];
            return res;
        }

        public override bool Equals(object obj)
        {
            Buffer d = obj as Buffer;
            if (null == d)
                return false;
            // Only Length and the logical values count, so views with different Offset, Cycle,
            // Stride or arrays are equal when they read the same values in order.
            if (this.Length != d.Length)
                return false;
            for (int i= 0; i < this.Length; i++)
            {
                if (this.Raw[this.GetRawIndex(i)] != d.Raw[d.GetRawIndex(i)])
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public void Write(BinaryWriter stream)
        {
            // Header with offset and length
            StreamHelper.PutInt(stream, Offset);
            StreamHelper.PutInt(stream, Length);
            StreamHelper.PutInt(stream, Cycle);
            StreamHelper.PutInt(stream, Stride);
            // The whole backing array follows, including slots outside this view.
            StreamHelper.PutInt(stream, Raw.Count());
            // Data by float bytes
            for (int i = 0; i < Raw.Count();i++)
                StreamHelper.PutBytesRaw(stream, BitConverter.GetBytes(Raw[i]));
        }

        public void Load(BinaryReader stream)
        {
            // Header with offset and length
            int offset = StreamHelper.GetInt(stream);
            int length = StreamHelper.GetInt(stream);
            int cycle = StreamHelper.GetInt(stream);
            int stride = StreamHelper.GetInt(stream);
            int count = StreamHelper.GetInt(stream);
            // Fields are assigned only after these checks, so a bad header throws and leaves them
            // unchanged.
            if (offset < 0 || length < 0 || cycle < 0 || stride < 0 || count < 0)
                throw new InvalidDataException("Invalid buffer header.");
            Stream baseStream = stream.BaseStream;
            // The product is taken as long so a large count cannot overflow.
            if (baseStream.CanSeek && (long)count * sizeof(float) > baseStream.Length - baseStream.Position)
                throw new InvalidDataException("Buffer data is shorter than its header states.");
            // The farthest raw index the view reaches must lie inside the array; an empty view
            // skips this check.
            if (length > 0 && LastRawIndex(offset, length, cycle, stride) >= count)
                throw new InvalidDataException("Buffer view exceeds its data.");
            Offset = offset;
            Length = length;
            Cycle = cycle;
            Stride = stride;
            Raw = new float[count];
            // Data by float bytes
            for (int i = 0; i < Raw.Count(); i++)
            {
                byte[] v = StreamHelper.GetBytesRaw(stream, 4);
                this.Raw[i] = BitConverter.ToSingle(v, 0);
            }
        }

        /// <summary>
        /// Returns the largest raw index touched by logical indices 0 to length - 1, in long
        /// arithmetic.
        /// </summary>
        private static long LastRawIndex(int offset, int length, int cycle, int stride)
        {
            if (0 == cycle)
                return (long)offset + length - 1;
            // Rejected because GetRawIndex divides by Stride.
            if (0 == stride)
                throw new InvalidDataException("Invalid buffer header.");
            long last = length - 1;
            long blocks = last / stride;
            long max = cycle * blocks + last % stride;
            // When Cycle is below Stride, blocks overlap and the previous block can end further
            // out: offset 0, Cycle 2, Stride 5, length 6 gives last 5, blocks 1, max 2 and
            // previous end 4, so 4 is returned.
            if (blocks > 0)
                max = Math.Max(max, cycle * (blocks - 1) + stride - 1);
            return offset + max;
        }
        #endregion
    }
}
