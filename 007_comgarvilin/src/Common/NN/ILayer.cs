namespace com.garvilin.Common.NN
{
    /// <summary>
    /// A layer of a network: Backward takes the gradient of the output of the last Forward and
    /// returns the gradient of its input.
    /// </summary>
    public interface ILayer
    {
        Tensor Forward(Tensor x);
        Tensor Backward(Tensor dout);
    }
}
