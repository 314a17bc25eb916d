using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// The Tone Balancer's settings: strength, tone compression, lighting effect, the saturation of
    /// highlights and shadows, and microcontrast.
    /// </summary>
    public class ToneBalancerControl : ToneMappingControl
    {
        public ToneBalancerControl()
            : base(EToneMappingMethod.ToneBalancer)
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
