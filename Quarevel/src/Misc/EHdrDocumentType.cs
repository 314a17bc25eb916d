namespace Quarevel.Misc
{
    /// <summary>
    /// Depth of the document being tone mapped: a 32-bit HDR (held as 4 bytes a pixel), a 16-bit
    /// or an 8-bit image. The parts name the HDR type several ways.
    /// </summary>
    public enum EHdrDocumentType
    {
        EHdrTypeFloat = 0, Hdr = EHdrTypeFloat, Hdr32F = EHdrTypeFloat, Regular = EHdrTypeFloat, LOW = EHdrTypeFloat, LDR = EHdrTypeFloat,
        EHdrTypeExtended = 1, Bit16 = EHdrTypeExtended, TIFF16 = EHdrTypeExtended, MEDIUM = EHdrTypeExtended,
        EHdrTypeByte = 2,
    }
}
