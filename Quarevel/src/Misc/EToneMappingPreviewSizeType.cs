namespace Quarevel.Misc
{
    /// <summary>
    /// Size of the tone-mapping preview, as the factor it divides the smallest preview ratio by:
    /// the larger the factor, the more pixels the preview has. Members spelled several ways are
    /// aliases of one size.
    /// </summary>
    public enum EToneMappingPreviewSizeType
    {
        Single = 1, Full = Single, Low = Single, _100 = Single,
        Double = 2, Half = Double, Regular = Double, _50 = Double,
        Quad = 4, Quarter = Quad, Large = Quad,
    }
}
