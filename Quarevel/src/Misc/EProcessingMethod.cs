namespace Quarevel.Misc
{
    /// <summary>
    /// The processing of a batch setting, by its method number: the tone-mapping and fusion
    /// methods carry the numbers of EToneMappingMethod and EBlendingType; the others are no method
    /// a setting can hold.
    /// </summary>
    public enum EProcessingMethod
    {
        NoProcessing = -1,
        DetailEnhancer = (int)EToneMappingMethod.DetailsEnhancer, DetailsEnhancer = DetailEnhancer,
        ToneCompressor = (int)EToneMappingMethod.ToneCompressor,
        ToneBalancer = (int)EToneMappingMethod.ToneBalancer,
        ContrastOptimizer = (int)EToneMappingMethod.ContrastOptimizer,
        BlendingAdjust = (int)EBlendingType.Adjust,
        BlendingRealistic = (int)EBlendingType.Realistic,
        BlendingIntensive = (int)EBlendingType.Intensive,
        Average = (int)EBlendingType.Average,
        BlendingAuto = (int)EBlendingType.Auto, Fusion = BlendingAuto,
        Bracket = 16,
        HDR = 17,
        HDRLayers = 18,
        HdrLayersGhostRemoval = 19,
    }
}
