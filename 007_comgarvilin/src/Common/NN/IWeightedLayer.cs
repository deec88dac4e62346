using System.Collections.Generic;

namespace com.garvilin.Common.NN
{
    /// <summary>
    /// A layer with parameters; DW and DB hold the gradients of W and B after Backward, index for
    /// index. Reset clears any state kept between calls.
    /// </summary>
    public interface IWeightedLayer : ILayer
    {
        IList<Tensor> W { get; set; }
        IList<Tensor> B { get; set; }
        IList<Tensor> DW { get; set; }
        IList<Tensor> DB { get; set; }
        void Reset();
    }
}
