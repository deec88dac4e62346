using com.garvilin.Common.IO;
using System;
using System.IO;
using System.Linq;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// An n-dimensional float array in row-major order. Sub and Reshape give views that share the
    /// storage, so writing into a view writes into the tensor it came from; operators, Clone, Map
    /// and Transpose give new dense tensors.
    /// GetRaw gives the storage as (value, offset, stride): element (i0, .., ik) sits at
    /// offset + Σ i_a * (inner_a + stride[a]) + ik * stride[k], where inner_a is the element count
    /// of the axes after a. A dense tensor has stride { 0, .., 0, 1 }.
    /// </summary>
    public class Tensor
    {
        private float[] _data;
        private int _offset;
        private int[] _shape;
        // Distance in _data between neighbours along each axis.
        private int[] _strides;

        public int[] Shape { get { return _shape; } }

        /// <summary>
        /// Element counts of the axes from each axis on; Size[0] is the element count.
        /// </summary>
        public int[] Size { get; private set; }

        private int Count { get { return _shape.Length == 0 ? 1 : Size[0]; } }

        #region Lifecycle

        /// <summary>
        /// A zero-filled tensor of the given shape.
        /// </summary>
        public Tensor(params int[] shape) : this(new float[Product(shape)], 0, shape, DenseStrides(shape))
        {
        }

        private Tensor(float[] data, int offset, int[] shape, int[] strides)
        {
            _data = data;
            _offset = offset;
            _shape = (int[])shape.Clone();
            _strides = strides;
            Size = Sizes(shape);
        }

        private static int[] Sizes(int[] shape)
        {
            var sizes = new int[shape.Length];
            int size = 1;
            for (int a = shape.Length - 1; a >= 0; a--)
            {
                size *= shape[a];
                sizes[a] = size;
            }
            return sizes;
        }

        private static Tensor Dense(float[] data, int[] shape)
        {
            return new Tensor(data, 0, shape, DenseStrides(shape));
        }

        private static int Product(int[] shape)
        {
            int n = 1;
            foreach (var s in shape) n *= s;
            return n;
        }

        private static int[] DenseStrides(int[] shape)
        {
            var strides = new int[shape.Length];
            int s = 1;
            for (int a = shape.Length - 1; a >= 0; a--)
            {
                strides[a] = s;
                s *= shape[a];
            }
            return strides;
        }

        #endregion

        #region Element access

        private bool IsContiguous()
        {
            return _strides.SequenceEqual(DenseStrides(_shape));
        }

        /// <summary>
        /// Calls row with the raw index of the start of each last-axis row, in row-major order.
        /// </summary>
        private void Rows(Action<int> row)
        {
            int rank = _shape.Length;
            if (Count == 0) return;
            if (rank <= 1) { row(_offset); return; }
            int rows = Count / _shape[rank - 1];
            var idx = new int[rank - 1];
            int raw = _offset;
            for (int r = 0; r < rows; r++)
            {
                row(raw);
                for (int a = rank - 2; a >= 0; a--)
                {
                    idx[a]++;
                    raw += _strides[a];
                    if (idx[a] < _shape[a]) break;
                    raw -= _strides[a] * _shape[a];
                    idx[a] = 0;
                }
            }
        }

        private int RowLength { get { return _shape.Length == 0 ? 1 : _shape[_shape.Length - 1]; } }
        private int RowStride { get { return _shape.Length == 0 ? 1 : _strides[_shape.Length - 1]; } }

        /// <summary>
        /// The elements in row-major order; the storage itself when it is exactly that, so the
        /// result is only read.
        /// </summary>
        private float[] Read()
        {
            if (_offset == 0 && _data.Length == Count && IsContiguous()) return _data;
            var res = new float[Count];
            int k = 0, len = RowLength, step = RowStride;
            Rows(raw =>
            {
                for (int j = 0; j < len; j++) res[k++] = _data[raw + j * step];
            });
            return res;
        }

        /// <summary>
        /// Writes the first count elements of src into this tensor in row-major order.
        /// </summary>
        private void Store(float[] src, int count)
        {
            int k = 0, len = RowLength, step = RowStride;
            Rows(raw =>
            {
                for (int j = 0; j < len && k < count; j++) _data[raw + j * step] = src[k++];
            });
        }

        public (float[] value, int offset, int[] stride) GetRaw()
        {
            int rank = _shape.Length;
            var stride = new int[rank];
            for (int a = 0; a < rank - 1; a++) stride[a] = _strides[a] - Size[a + 1];
            if (rank > 0) stride[rank - 1] = _strides[rank - 1];
            return (_data, _offset, stride);
        }

        #endregion

        #region Views and copies

        /// <summary>
        /// A view of ranges (first, last) inclusive, one per leading axis; -1 opens a side, (-1, -1)
        /// takes the whole axis and (i, i) takes index i and drops the axis. Axes not given are
        /// taken whole.
        /// </summary>
        public Tensor Sub(params (int, int)[] ranges)
        {
            int offset = _offset;
            var shape = new System.Collections.Generic.List<int>();
            var strides = new System.Collections.Generic.List<int>();
            for (int a = 0; a < _shape.Length; a++)
            {
                int first = 0, last = _shape[a] - 1;
                bool drop = false;
                if (a < ranges.Length)
                {
                    var (f, l) = ranges[a];
                    if (f >= 0) first = f;
                    if (l >= 0) last = l;
                    drop = f >= 0 && f == l;
                }
                if (first < 0 || last >= _shape[a] || last < first - 1)
                    throw new ArgumentOutOfRangeException(nameof(ranges));
                offset += first * _strides[a];
                if (!drop)
                {
                    shape.Add(last - first + 1);
                    strides.Add(_strides[a]);
                }
            }
            return new Tensor(_data, offset, shape.ToArray(), strides.ToArray());
        }

        /// <summary>
        /// The same elements in another shape; a view when the elements lie in order, else a copy.
        /// </summary>
        public Tensor Reshape(params int[] shape)
        {
            if (Product(shape) != Count) throw new ArgumentException("Reshape changes the element count.");
            if (!IsContiguous()) return Clone().Reshape(shape);
            return new Tensor(_data, _offset, shape, DenseStrides(shape));
        }

        public Tensor Clone()
        {
            var data = Read();
            return Dense(data == _data ? (float[])data.Clone() : data, _shape);
        }

        /// <summary>
        /// Axis a of the result is axis axes[a] of this tensor, e.g. (1, 0) transposes a matrix.
        /// </summary>
        public Tensor Transpose(params int[] axes)
        {
            var shape = axes.Select(a => _shape[a]).ToArray();
            var strides = axes.Select(a => _strides[a]).ToArray();
            return new Tensor(_data, _offset, shape, strides).Clone();
        }

        /// <summary>
        /// Copies the elements in row-major order into dest, which may have another shape with the
        /// same element count.
        /// </summary>
        public void CopyTo(Tensor dest)
        {
            if (dest.Count != Count) throw new ArgumentException("CopyTo needs the same element count.");
            dest.Store(Read(), Count);
        }

        #endregion

        #region Filling

        /// <summary>
        /// Fills the elements in row-major order from values; a shorter array fills the first ones.
        /// </summary>
        public void Fill(float[] values)
        {
            Store(values, Math.Min(values.Length, Count));
        }

        public void FillZero()
        {
            Store(new float[Count], Count);
        }

        /// <summary>
        /// Normal random values with mean 0 and standard deviation std.
        /// </summary>
        public void FillRandom(float std)
        {
            var values = new float[Count];
            for (int i = 0; i < values.Length; i++) values[i] = MathUtil.Random.GetStandardRandom() * std;
            Store(values, Count);
        }

        /// <summary>
        /// Copies row into every row (last axis) of this tensor.
        /// </summary>
        public void FillRow(Tensor row)
        {
            var r = row.Read();
            if (r.Length != RowLength) throw new ArgumentException("FillRow needs a row of the last axis length.");
            var values = new float[Count];
            for (int i = 0; i < values.Length; i++) values[i] = r[i % r.Length];
            Store(values, Count);
        }

        #endregion

        #region Element-wise operations

        public Tensor Map(Func<float, float> f)
        {
            var x = Read();
            var res = new float[x.Length];
            for (int i = 0; i < x.Length; i++) res[i] = f(x[i]);
            return Dense(res, _shape);
        }

        private static Tensor Zip(Tensor a, Tensor b, Func<float, float, float> f)
        {
            if (a.Count != b.Count) throw new ArgumentException("The tensors have different element counts.");
            var x = a.Read();
            var y = b.Read();
            var res = new float[x.Length];
            for (int i = 0; i < x.Length; i++) res[i] = f(x[i], y[i]);
            return Dense(res, a._shape);
        }

        public static Tensor HadamardProduct(Tensor a, Tensor b)
        {
            return Zip(a, b, (x, y) => x * y);
        }

        public static Tensor operator +(Tensor a, Tensor b)
        {
            return Zip(a, b, (x, y) => x + y);
        }

        public static Tensor operator -(Tensor a, Tensor b)
        {
            return Zip(a, b, (x, y) => x - y);
        }

        public static Tensor operator -(Tensor a, float b)
        {
            return a.Map(x => x - b);
        }

        public static Tensor operator *(Tensor a, float b)
        {
            return a.Map(x => x * b);
        }

        public static Tensor operator *(float a, Tensor b)
        {
            return b.Map(x => a * x);
        }

        public static Tensor operator /(Tensor a, float b)
        {
            return a.Map(x => x / b);
        }

        /// <summary>
        /// Matrix product of (n, k) and (k, m); two 1-D tensors give their dot product in a tensor
        /// of shape (1).
        /// </summary>
        public static Tensor operator *(Tensor a, Tensor b)
        {
            if (a._shape.Length == 1 && b._shape.Length == 1)
                return (a.Reshape(1, a.Count) * b.Reshape(b.Count, 1)).Reshape(1);
            if (a._shape.Length != 2 || b._shape.Length != 2 || a._shape[1] != b._shape[0])
                throw new ArgumentException("The matrix product needs shapes (n, k) and (k, m).");
            int n = a._shape[0], k = a._shape[1], m = b._shape[1];
            var x = a.Read();
            var y = b.Read();
            var res = new float[n * m];
            for (int i = 0; i < n; i++)
            {
                int row = i * m;
                for (int p = 0; p < k; p++)
                {
                    float v = x[i * k + p];
                    if (v == 0) continue;
                    int col = p * m;
                    for (int j = 0; j < m; j++) res[row + j] += v * y[col + j];
                }
            }
            return Dense(res, new[] { n, m });
        }

        #endregion

        #region Reductions

        public float Sum()
        {
            float s = 0;
            foreach (var v in Read()) s += v;
            return s;
        }

        /// <summary>
        /// The sum of the squared elements; callers take the square root of their total.
        /// </summary>
        public float L2Norm()
        {
            float s = 0;
            foreach (var v in Read()) s += v * v;
            return s;
        }

        /// <summary>
        /// The row-major index of the first largest element, and its value.
        /// </summary>
        public (int index, float value) Max()
        {
            var x = Read();
            int best = 0;
            for (int i = 1; i < x.Length; i++)
                if (x[i] > x[best]) best = i;
            return (best, x[best]);
        }

        /// <summary>
        /// Index and value of the largest element of each row (last axis); both have the shape
        /// without the last axis.
        /// </summary>
        public (Tensor indices, Tensor value) MaxRow()
        {
            var x = Read();
            int len = RowLength, rows = Count / len;
            var idx = new float[rows];
            var val = new float[rows];
            for (int r = 0; r < rows; r++)
            {
                int best = r * len;
                for (int j = 1; j < len; j++)
                    if (x[r * len + j] > x[best]) best = r * len + j;
                idx[r] = best - r * len;
                val[r] = x[best];
            }
            var shape = _shape.Take(Math.Max(_shape.Length - 1, 0)).ToArray();
            return (Dense(idx, shape), Dense(val, shape));
        }

        /// <summary>
        /// Sums over the first axis, e.g. (n, m) gives (m).
        /// </summary>
        public Tensor SumColumn()
        {
            var x = Read();
            int len = Count / _shape[0];
            var res = new float[len];
            for (int i = 0; i < x.Length; i++) res[i % len] += x[i];
            return Dense(res, _shape.Skip(1).ToArray());
        }

        /// <summary>
        /// Sums over the last axis, e.g. (n, m) gives (n).
        /// </summary>
        public Tensor SumRow()
        {
            var x = Read();
            int len = RowLength;
            var res = new float[Count / len];
            for (int i = 0; i < x.Length; i++) res[i / len] += x[i];
            return Dense(res, _shape.Take(_shape.Length - 1).ToArray());
        }

        #endregion

        #region Comparison

        /// <summary>
        /// Equal when the shapes and the elements are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var t = obj as Tensor;
            return t != null && _shape.SequenceEqual(t._shape) && Read().SequenceEqual(t.Read());
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region Write and read

        /// <summary>
        /// The rank, each axis length, then the elements as a dense Buffer.
        /// </summary>
        public void Write(BinaryWriter stream)
        {
            stream.PutInt(_shape.Length);
            foreach (var s in _shape) stream.PutInt(s);
            new Buffer(Read(), 0, Count).Write(stream);
        }

        /// <summary>
        /// Replaces the shape and elements of this tensor with those Write wrote.
        /// </summary>
        public void Load(BinaryReader stream)
        {
            int rank = stream.GetInt();
            if (rank < 0) throw new InvalidDataException("Invalid tensor header.");
            var shape = new int[rank];
            for (int a = 0; a < rank; a++)
            {
                shape[a] = stream.GetInt();
                if (shape[a] < 0) throw new InvalidDataException("Invalid tensor header.");
            }
            var buffer = new Buffer(new float[0], 0, 0);
            buffer.Load(stream);
            if (buffer.Cycle != 0 || buffer.Length != Product(shape))
                throw new InvalidDataException("Tensor data does not match its shape.");
            _data = buffer.Raw;
            _offset = buffer.Offset;
            _shape = shape;
            _strides = DenseStrides(shape);
            Size = Sizes(shape);
        }

        #endregion
    }
}
