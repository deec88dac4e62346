/*
 * Computes dot-product attention of query rows against a sequence of states hs (n,t,h). Attention
 * handles one query step: Forward scores each of the t rows of hs against the query (n,h), turns
 * the scores into weights with SoftmaxWithLoss.Softmax and returns their weighted sum of hs as a
 * context (n,h), and Backward reuses the cached tensors to return gradients for hs and the query.
 * TimeAttention holds hs via SetState, runs one fresh Attention per step of its (n,t,h) input, and
 * in Backward sums every step's hs gradient.
 */
using System;
using System.Collections.Generic;
namespace com.garvilin.Common.NN
{
    public class Attention : IWeightedLayerTime
    {
        /// <summary>
        /// _hs, _hr and _ar are set by Forward and read by Backward, so Backward only works after a
        /// Forward on the same instance.
        /// </summary>
        private Tensor _hs;
        private Tensor _hr;
        private Tensor _ar;
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();
        public Tensor Weight { get { return _ar; } }
        public Tensor[] Forward(Tensor x, Tensor[] prev)
        {
            _hs = prev[0];
            _hr = x;

            // n batch rows, t steps and h features come from prev[0]; the indexing needs x to be
            // (n,h) with the same h.
            int n = _hs.Shape[0];
            int t = _hs.Shape[1];
            int h = _hs.Shape[2];

            // hr = (b,h) → (b,1,h) → repeat → (b,t,h)
            Tensor hrHat = new Tensor(new int[] { n, t });
            
            // The index arithmetic treats the third element from GetRaw as a per-axis amount added
            // to the dense stride, with the last entry as the innermost step, so hs[b,ti,hi] sits
            // at off + b*(t*h + s0) + ti*(h + s1) + hi*s2.
            var (blhs, offhs, hshs) = _hs.GetRaw();
            var (blip, offip, ship) = x.GetRaw();
            var (blop, offop, shop) = hrHat.GetRaw();
            for (int b = 0; b < n; b++)
            {
                for (int ti = 0; ti < t; ti++)
                {
                    // The score for step ti is the dot product of hs[b,ti,:] and hr[b,:]; e.g.
                    // h=2, hs row (1,2) and hr (3,4) give 11.
                    float sum = 0;
                    for (int hi = 0; hi < h; hi++)
                        sum += blhs[offhs + b * (t * h + hshs[0]) + ti * (h + hshs[1]) + hi * hshs[2]]
                            * blip[offip + b * (h + ship[0]) + hi * ship[1]];
                    blop[offop + b * (t + shop[0]) + ti * shop[1]] = sum;
                }
            }
            

            // The weights are cached in _ar because Backward needs them both for the context path
            // and for the softmax gradient.
            Tensor a = SoftmaxWithLoss.Softmax(hrHat);
            _ar = a;

            Tensor c = new Tensor(new int[] { n, h });
            (blhs, offhs, hshs) = _hs.GetRaw();
            var (bla, offa, sha) = a.GetRaw();
            var (blc, offc, shc) = c.GetRaw();

            // a:(b*t), hs:(b,t,h) を掛けて, sum t
            for(int b = 0; b < n; b++)
            {
                for(int hi = 0; hi < h; hi++)
                {
                    // E.g. weights (0.25,0.75) over hs values (4,8) give 0.25*4 + 0.75*8 = 7.
                    float sum = 0;
                    for (int ti = 0; ti < t; ti++)
                        sum += blhs[offhs + b * (t * h + hshs[0]) + ti * (h + hshs[1]) + hi * hshs[2]]
                             * bla[offa + b * (t + sha[0]) + ti * sha[1]];
                    blc[offc + b * (h + shc[0]) + hi * shc[1]] = sum;
                }
            }

            return new Tensor[] { c };
        }
        /// <summary>
        /// dnext[0] is the context gradient dc (n,h); the result is { dhs (n,t,h), dhr (n,h) }, in
        /// the order of Forward's prev[0] and x.
        /// </summary>
        public Tensor[] Backward(Tensor[] dnext)
        {
            int n = _hs.Shape[0];
            int t = _hs.Shape[1];
            int h = _hs.Shape[2];

            Tensor dhrHat = new Tensor(new int[] { n, t, h });
            Tensor dhrHat2 = new Tensor(new int[] { n, t });

            var (blip, offip, ship) = dnext[0].GetRaw();
            var (blhs, offhs, hshs) = _hs.GetRaw();
            var (blop, offop, shop) = dhrHat.GetRaw();
            var (blop2, offop2, shop2) = dhrHat2.GetRaw();
            for (int b = 0; b < n; b++)
            {
                for (int ti = 0; ti < t; ti++)
                {
                    // sum becomes da[b,ti] = dc[b,:]·hs[b,ti,:], the gradient for each attention
                    // weight, stored in dhrHat2.
                    float sum = 0;
                    for (int hi = 0; hi < h; hi++)
                    {
                        float val = blip[offip + b * (h + ship[0]) + hi * ship[1]] * blhs[offhs + b * (t * h + hshs[0]) + ti * (h + hshs[1]) + hi * hshs[2]];
                        blop[offop + b * (t * h + shop[0]) + ti * (h + shop[1]) + hi * shop[2]] = val;
                        sum += val;
                    }
                    blop2[offop2 + b * (t + shop2[0]) + ti * shop2[1]] = sum;
                }
            }

            // dhs0 is the path through the weighted sum: dhs0[b,ti,hi] = dc[b,hi] * a[b,ti].
            Tensor dhs0 = new Tensor(new int[] { n, t, h });
            (blhs, offhs, hshs) = dnext[0].GetRaw();
            var (blhs2, offhs2, hshs2) = _ar.GetRaw();
            var (blop3, offop3, shop3) = dhs0.GetRaw();
            for (int b = 0; b < n; b++)
            {
                for (int ti = 0; ti < t; ti++)
                {
                    for (int hi = 0; hi < h; hi++)
                    {
                        blop3[offop3 + b * (t * h + shop3[0]) + ti * (h + shop3[1]) + hi * shop3[2]]
                                = blhs[offhs + b * (h + hshs[0]) + hi * hshs[1]] * blhs2[offhs2 + b * (t + hshs2[0]) + ti * hshs2[1]];
                    }
                }
            }

            // Softmax backward: da1 starts as a⊙da, SumRow gives one total per batch row, and the
            // loop subtracts a times that total, giving ds = a⊙(da − Σ a⊙da); e.g. a=(0.25,0.75),
            // da=(2,4) give a⊙da=(0.5,3), total 3.5, ds=(−0.375,0.375).
            Tensor da1 = Tensor.HadamardProduct(_ar, dhrHat2);
            Tensor dhrHatHat = da1.SumRow();
            (blop, offop, shop) = da1.GetRaw();
            (blhs, offhs, hshs) = dhrHatHat.GetRaw();
            (blip, offip, ship) = _ar.GetRaw();
            for (int b = 0; b < n; b++)
                for (int ti = 0; ti < t; ti++)
                    blop[offop + b * (t + shop[0]) + ti * shop[1]] -= blip[offip + b * (t + ship[0]) + ti * ship[1]] * blhs[offhs + b * hshs[0]];


            // ds flows back through the scores: dhs1[b,ti,hi] = ds[b,ti]*hr[b,hi], and dhr[b,hi]
            // sums ds[b,ti]*hs[b,ti,hi] over t.
            Tensor dhs1 = new Tensor(new int[] { n, t, h });
            Tensor dhr = new Tensor(new int[] { n, h });
            (blop, offop, shop) = da1.GetRaw();
            (blhs, offhs, hshs) = _hr.GetRaw();
            var (blhs3, offhs3, hshs3) = _hs.GetRaw();
            var (blop2h, offop2h, shop2h) = dhs1.GetRaw();
            var (blophr, offophr, shophr) = dhr.GetRaw();
            for (int b = 0; b < n; b++)
            {
                for (int hi = 0; hi < h; hi++)
                {
                    float sum = 0;
                    for (int ti = 0; ti < t; ti++)
                    {
                        blop2h[offop2h + b * (t * h + shop2h[0]) + ti * (h + shop2h[1]) + hi * shop2h[2]] 
                            = blop[offop + b * (t + shop[0]) + ti * shop[1]] * blhs[offhs + b * (h + hshs[0]) + hi * hshs[1]];
                        sum += blop[offop + b * (t + shop[0]) + ti * shop[1]] * blhs3[offhs3 + b * (t * h + hshs3[0]) + ti * (h + hshs3[1]) + hi * hshs3[2]];
                    }
                    blophr[offophr + b * (h + shophr[0]) + hi * shophr[1]] = sum;
                }
            }


            // hs feeds both the scores and the weighted sum, so its two gradient paths are added.
            Tensor dhs = dhs0 + dhs1;
            return new Tensor[] { dhs, dhr };
        }
    }
    /// <summary>
    /// HS must be set through SetState or the property before Forward; every step attends over that
    /// same HS.
    /// </summary>
    public class TimeAttention : IWeightedLayer
    {
        public Tensor HS { get; set; }
        public Tensor DHS { get; set; }
        public IList<Tensor> W { get; set; } = new List<Tensor>();
        public IList<Tensor> B { get; set; } = new List<Tensor>();
        public IList<Tensor> DW { get; set; } = new List<Tensor>();
        public IList<Tensor> DB { get; set; } = new List<Tensor>();
        private List<Attention> _layers = new List<Attention>();
        private List<Tensor> _weights = new List<Tensor>();
        public Tensor Forward(Tensor x)
        {
            int n = x.Shape[0];
            int t = x.Shape[1];
            int h = x.Shape[2];

            // Clearing drops the previous call's steps, so Backward walks the steps of the latest
            // Forward.
            _layers.Clear();
            _weights.Clear();

            Tensor hs = new Tensor(new int[] { n, t, h });
            for (int tt = 0; tt < t; tt++)
            {
                // A new Attention per step keeps each step's cache apart; step tt's query is
                // x[:,tt,:] and its context is copied into hs[:,tt,:].
                Attention layer = new Attention();
                layer.Forward(x.Sub((-1, -1), (tt, tt), (-1, -1)), new Tensor[] { HS })[0]
                    .CopyTo(hs.Sub((-1, -1), (tt, tt), (-1, -1)));

                _layers.Add(layer);
                _weights.Add(layer.Weight);
            }
            return hs;
        }
        public Tensor Backward(Tensor dout)
        {
            int n = dout.Shape[0];
            int t = dout.Shape[1];
            int h = dout.Shape[2];
            Tensor dxs = new Tensor(new int[] { n, t, h });
            // Each step's Attention returns a gradient for the shared HS, so DHS starts as a fresh
            // tensor of HS's shape and is summed across steps.
            DHS = new Tensor(HS.Shape);
            for (int tt = 0; tt < t; tt++)
            {
                Tensor[] grads = _layers[tt].Backward(new Tensor[] { dout.Sub((-1, -1), (tt, tt), (-1, -1)) });


                DHS += grads[0];
                // The query gradient of step tt goes into dxs[:,tt,:].
                grads[1].CopyTo(dxs.Sub((-1, -1), (tt, tt), (-1, -1)));
            }
            return dxs;
        }
        public void Reset() { }
        public void SetState(Tensor hs)
        {
            HS = hs;
        }
    }
}
