using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// The Contrast Optimizer's settings: strength, tone compression, lighting effect, the saturation of
    /// highlights and shadows, and microcontrast. The Tone Balancer has the same sliders.
    /// </summary>
    public class ContrastOptimizerControl : ToneMappingControl
    {
        public ContrastOptimizerControl()
            : this(EToneMappingMethod.ContrastOptimizer)
        {
        }

        protected ContrastOptimizerControl(EToneMappingMethod method)
            : base(method)
        {
            Width = 250;
            AddParamSlider("Strength", "Strength", 0, 100, 1, false);
            AddParamSlider("Tone compression", "ToneCompression", -10, 10, 0.1f, true);
            AddParamSlider("Lighting effect", "LightingEffect", -10, 10, 0.1f, true);
            AddParamSlider("Highlights saturation", "SaturationHighlights", -10, 10, 0.1f, true);
            AddParamSlider("Shadows saturation", "SaturationShadows", -10, 10, 0.1f, true);
            AddParamSlider("Microcontrast", "MicroContrast", -10, 10, 0.1f, true);
        }
    }
}
