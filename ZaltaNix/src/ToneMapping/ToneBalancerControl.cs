using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// The Tone Balancer's settings: the Contrast Optimizer's sliders.
    /// </summary>
    public class ToneBalancerControl : ContrastOptimizerControl
    {
        public ToneBalancerControl()
            : base(EToneMappingMethod.ToneBalancer)
        {
        }
    }
}
