namespace Quarevel.Misc
{
    /// <summary>
    /// Depth of the document being tone mapped: a 32-bit HDR, a 16-bit or an 8-bit image.
    /// </summary>
    public enum EHdrDocumentType
    {
        EHdrTypeFloat = 0, Hdr = EHdrTypeFloat, Hdr32F = EHdrTypeFloat,
        EHdrTypeExtended = 1, Bit16 = EHdrTypeExtended, TIFF16 = EHdrTypeExtended, MEDIUM = EHdrTypeExtended,
        EHdrTypeByte = 2, Regular = EHdrTypeByte, LDR = EHdrTypeByte, LOW = EHdrTypeByte,
    }
}
