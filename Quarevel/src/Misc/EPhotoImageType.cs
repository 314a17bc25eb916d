namespace Quarevel.Misc
{
    /// <summary>
    /// What a PhotoImage holds: a colour (LDR) image or a 32-bit HDR image.
    /// </summary>
    public enum EPhotoImageType
    {
        PhotoImageTypeNone = 0,
        IMG_COLOR = 1,
        EHDRImage = 2,
    }
}
