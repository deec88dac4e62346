/*
 * Applies a rectified linear unit. Forward sets values ≤ 0 to zero in a clone and records their
 * positions in a mask, and Backward zeroes the same positions of the gradient. dout must therefore
 * match the size of the last Forward input.
 */
namespace com.garvilin.Common.NN
{
    public class ReLu : ILayer
    {
        private bool[] _mask;

        public Tensor Forward(Tensor x)
        {
            _mask = new bool[x.Size[0]];
            Tensor result = x.Clone();

            var raw = result.GetRaw();
            float[] value = raw.value;

            for (var i = 0; i < value.Length; i++)
            {
                // Zero counts as masked, so its gradient is blocked as well.
                if (value[i] <= 0)
                {
                    _mask[i] = true;
                    value[i] = 0;
                }
            }
            return result;
        }

        public Tensor Backward(Tensor dout)
        {
            var dx = dout.Clone();
            var dxRaw = dx.GetRaw();
            var dxValue = dxRaw.value;
            for (int i = 0; i < dx.Size[0]; i++)
            {
                if (_mask[i])
                {
                    dxValue[i] = 0;
                }
            }
            return dx;
        }
    }
}
