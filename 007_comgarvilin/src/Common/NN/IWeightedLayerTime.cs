using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// One time step of a recurrent layer: Forward takes the input and the previous states and
    /// returns the next states; Backward takes their gradients and returns the gradients of the
    /// input and of the previous states.
    /// </summary>
    public interface IWeightedLayerTime
    {
        IList<Tensor> W { get; set; }
        IList<Tensor> B { get; set; }
        IList<Tensor> DW { get; set; }
        IList<Tensor> DB { get; set; }
        Tensor[] Forward(Tensor x, Tensor[] prev);
        Tensor[] Backward(Tensor[] next);
    }
}
