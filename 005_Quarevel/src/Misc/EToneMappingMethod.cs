namespace Quarevel.Misc
{
    /// <summary>
    /// Tone-mapping method. Its numbers share one range with EBlendingType's (the method number of a setting): every tone-mapping method lies below EBlendingType.Adjust.
    /// </summary>
    public enum EToneMappingMethod
    {
        DetailsEnhancer = 0, Standard = DetailsEnhancer, Detail_Enhancer = DetailsEnhancer, DETAILS_ENHANCER = DetailsEnhancer, Tone_Mapping = DetailsEnhancer,
        Natural = DetailsEnhancer, Details = DetailsEnhancer, Painterly = DetailsEnhancer, Strong = DetailsEnhancer,
        ToneCompressor = 1, Compressor = ToneCompressor, Tone_Compressor = ToneCompressor, TONE_COMPRESSOR = ToneCompressor,
        ToneBalancer = 2, Balancer = ToneBalancer, Tone_Balancer = ToneBalancer, TONE_BALANCER = ToneBalancer, Double_Exposure = ToneBalancer,
        ContrastOptimizer = 3, FineTone = ContrastOptimizer, Contrast_Optimizer = ContrastOptimizer, Contrast_Optimized = ContrastOptimizer,
        CONTRAST_OPTIMIZER = ContrastOptimizer, LOCAL_CONTRAST = ContrastOptimizer, Exposure = ContrastOptimizer,
        Fusion = 20, FusionToneMapping = Fusion, Grouping = 21, Surrealism = 22, GoldenTone = 23, DECONVOLUTION = 24, LDR = 25,
    }
}
