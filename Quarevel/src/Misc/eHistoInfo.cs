namespace Quarevel.Misc
{
    /// <summary>
    /// Slots of the HDR histogram information array (hist32info): the percentiles asked for, the
    /// axis step, and the statistics the engine returns.
    /// </summary>
    public enum eHistoInfo
    {
        MinPct = 0,
        MaxPct = 1,
        XShiftStep = 2,
        Mean = 4,
        Median = 5,
        MinValue = 6,
        MaxValue = 7,
        DRValue = 9,
    }
}
