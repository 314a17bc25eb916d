namespace Quarevel.Forms.ToneMapping
{
    /// <summary>
    /// Whether the fusion methods are offered beside tone mapping, and with which limits.
    /// </summary>
    public enum EBlendingAllowed
    {
        Allowed = 0,
        NotAllowed = 1, No = NotAllowed,
        NoAlignments = 2,
        Pano = 3,
    }
}
