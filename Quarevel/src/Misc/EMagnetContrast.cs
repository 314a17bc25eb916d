namespace Quarevel.Misc
{
    /// <summary>
    /// Contrast level of the edges the lasso's magnet attaches to.
    /// </summary>
    public enum EMagnetContrast
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
}
