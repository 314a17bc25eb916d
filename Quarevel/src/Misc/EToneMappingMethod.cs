namespace Quarevel.Misc
{
    /// <summary>
    /// Tone-mapping method. Its numbers share one range with EBlendingType's (the method number of a setting): tone mapping 1 to 4, fusion from 10 on.
    /// </summary>
    public enum EToneMappingMethod
    {
        DetailsEnhancer = 1, Standard = DetailsEnhancer, Detail_Enhancer = DetailsEnhancer, DETAILS_ENHANCER = DetailsEnhancer, Tone_Mapping = DetailsEnhancer,
        Natural = DetailsEnhancer,
        ToneCompressor = 2, Compressor = ToneCompressor, Tone_Compressor = ToneCompressor, TONE_COMPRESSOR = ToneCompressor,
        ContrastOptimizer = 3, FineTone = ContrastOptimizer, Contrast_Optimizer = ContrastOptimizer, Contrast_Optimized = ContrastOptimizer,
        CONTRAST_OPTIMIZER = ContrastOptimizer, LOCAL_CONTRAST = ContrastOptimizer, Exposure = ContrastOptimizer,
        ToneBalancer = 4, Balancer = ToneBalancer, Tone_Balancer = ToneBalancer, TONE_BALANCER = ToneBalancer, Double_Exposure = ToneBalancer,
        Fusion = 20, FusionToneMapping = Fusion, Grouping = 21, Surrealism = 22, GoldenTone = 23, DECONVOLUTION = 24, LDR = 25,
    }
}
