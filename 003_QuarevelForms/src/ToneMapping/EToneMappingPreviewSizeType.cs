namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// Size of the tone-mapping preview against the photo: full, half or a quarter of the largest preview.
    /// </summary>
    public enum EToneMappingPreviewSizeType
    {
        Full = 0, Single = Full, _100 = Full, Low = Full,
        Half = 1, Double = Half, _50 = Half, Regular = Half,
        Quarter = 2, Quad = Quarter, Large = Quarter,
    }
}
