namespace com.garvilin.Common.NN
{
    /// <summary>
    /// The loss layer: Forward returns the loss of x against the teacher t, Backward the gradient
    /// of that loss with respect to x.
    /// </summary>
    public interface ILastLayer
    {
        float Forward(Tensor x, Tensor t);
        Tensor Backward();
    }
}
