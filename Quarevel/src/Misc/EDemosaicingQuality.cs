namespace Quarevel.Misc
{
    /// <summary>
    /// Demosaicing method of the raw conversion, from the fastest to the best.
    /// </summary>
    public enum EDemosaicingQuality
    {
        LinearDemosaicing = 0,
        VNG = 1,
        PPG = 2,
        AHD = 3,
    }
}
