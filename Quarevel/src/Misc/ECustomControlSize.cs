namespace Quarevel.Misc
{
    /// <summary>
    /// Size class of a custom control: Small and smaller pick the "Small" artwork. Spellings of one size share its value.
    /// </summary>
    public enum ECustomControlSize
    {
        Normal = 0, NORMAL = Normal, Default = Normal, Size1 = Normal, OPTION1 = Normal,
        None = 1,
        VerySmall = 2,
        Small = 3, SizeSmall = Small,
        Medium = 4, Size2 = Medium,
        Large = 5, BigButton2 = Large,
    }
}
