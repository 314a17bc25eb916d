namespace Quarevel.Misc
{
    /// <summary>
    /// Which camera response curve the merge uses.
    /// </summary>
    public enum ECurveType
    {
        None = 0,
        EAutomatic = 1, Manual = EAutomatic,
        EFromProfile = 2, Natural = EFromProfile, GCurve = EFromProfile,
    }
}
