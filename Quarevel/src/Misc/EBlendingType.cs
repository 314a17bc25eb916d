namespace Quarevel.Misc
{
    /// <summary>
    /// Fusion (blending) method. Its numbers follow EToneMappingMethod's in one range of method numbers (fusion from 10 on); the upper-case members name the methods as settings embedded in a file record them.
    /// </summary>
    public enum EBlendingType
    {
        Adjust = 10, ADJUST = Adjust, Exposure_Fusion = Adjust, EXPOSURE_FUSION = Adjust, Natural = Adjust,
        Intensive = 11, INTENSIVE = Intensive, Exp = Intensive, Exposure_Fusion_Intensified = Intensive,
        Auto = 12, Exposure_Fusion_Auto = Auto, Smooth = Auto,
        TwoImages = 13, TwoPhotos = TwoImages, Exposure_Fusion_Color_Hue_Consistency = TwoImages,
        Average = 14, Exposure_Blending = Average,
        Realistic = 15, FusionRealistic = Realistic, REALISTIC = Realistic, Exposure_Fusion_Interior = Realistic,
        Fusion = 20, Exposure = 21, Grouping = 22, Smoothing = 23, Bracketed = 24, Layers = 25, RadianceIntensive = 26,
        GoldenLayers = 27, GoldenLayersPlus = 28, PhotographicImage = 29,
        DETAIL_ENHANCER = 1, COLOR_TEMPERATURE = 2, CONTRAST_OPTIMIZER = 3, TONE_BALANCER = 4,
        TONALITY_ADJUSTMENT = 31, COLOR_BALANCE = 32,
    }
}
