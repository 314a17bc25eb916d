using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// The Tone Compressor's settings: tonal range compression, contrast adaptation and the white
    /// and black points.
    /// </summary>
    public class ToneCompressorControl : ToneMappingControl
    {
        public ToneCompressorControl()
            : base(EToneMappingMethod.ToneCompressor)
        {
            Width = 250;
            AddParamSlider("Tonal range compression", "TonalRangeCompression", -10, 10, 0.1f, true);
            AddParamSlider("Contrast adaptation", "ContrastAdaptation", -10, 10, 0.1f, true);
            AddParamSlider("White point", "WhitePoint", -10, 10, 0.1f, true);
            AddParamSlider("Black point", "BlackPoint", -10, 10, 0.1f, true);
        }
    }
}
