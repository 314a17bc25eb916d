namespace Quarevel.Misc
{
    /// <summary>
    /// Fusion (blending) method. Its numbers follow EToneMappingMethod's in one range of method numbers; the upper-case members name the methods as settings embedded in a file record them.
    /// </summary>
    public enum EBlendingType
    {
        Adjust = 4, ADJUST = Adjust, Structure = Adjust, Exposure_Fusion = Adjust, EXPOSURE_FUSION = Adjust,
        Realistic = 5, FusionRealistic = Realistic, REALISTIC = Realistic, Exposure_Fusion_Interior = Realistic, Natural = Realistic,
        Intensive = 6, INTENSIVE = Intensive, Exp = Intensive, Exposure_Fusion_Intensified = Intensive, Details = Intensive,
        Average = 7, Exposure_Blending = Average,
        TwoImages = 8, TwoPhotos = TwoImages, Exposure_Fusion_Color_Hue_Consistency = TwoImages,
        Auto = 9, Exposure_Fusion_Auto = Auto, Smooth = Auto, NaturalSmooth = Auto,
        Fusion = 20, Exposure = 21, Grouping = 22, Smoothing = 23, Bracketed = 24, Layers = 25, RadianceIntensive = 26,
        GoldenLayers = 27, GoldenLayersPlus = 28, PhotographicImage = 29,
        DETAIL_ENHANCER = 0, TONE_BALANCER = 2, CONTRAST_OPTIMIZER = 3,
        COLOR_TEMPERATURE = 1, TONALITY_ADJUSTMENT = 31, COLOR_BALANCE = 32,
    }
}
