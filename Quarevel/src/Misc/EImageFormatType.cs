namespace Quarevel.Misc
{
    /// <summary>
    /// File format of an image on disk (or in memory for TYPE_MEM). The parts spell the members several ways; the spellings of one format share its value.
    /// </summary>
    public enum EImageFormatType
    {
        FileFormatNone = 0, FIF_UNKNOWN = FileFormatNone,
        FileFormatJpg = 1, Jpeg = FileFormatJpg, JPEG = FileFormatJpg, Jpg = FileFormatJpg, jpeg = FileFormatJpg, EJpeg = FileFormatJpg,
        FileFormatTiff = 2, Tiff = FileFormatTiff, TIFF = FileFormatTiff, tiff = FileFormatTiff, ETiff = FileFormatTiff, TIFF8 = FileFormatTiff, LDRTiff8 = FileFormatTiff, FIF_LDR = FileFormatTiff,
        FileFormatTif32 = 3, Tiff32 = FileFormatTif32, float32im = FileFormatTif32,
        FileFormatPsd16 = 4, Psd = FileFormatPsd16, EPSD = FileFormatPsd16,
        FileFormatPsd32 = 5,
        FileFormatHdr = 6, RadianceHdr = FileFormatHdr, EHDR = FileFormatHdr, HdrHdr32 = FileFormatHdr,
        HdrHdr16 = 7,
        FileFormatExr = 8, Exr = FileFormatExr, HdrExr = FileFormatExr,
        FileFormatRaw = 9, Raw = FileFormatRaw, ERaw = FileFormatRaw,
        FileFormatDNG16 = 10, Dng = FileFormatDNG16, dng = FileFormatDNG16,
        FileFormatDNG32 = 11, DngHdr = FileFormatDNG32,
        FileFormatBmp = 12,
        Png = 13,
        PFM = 14,
        TYPE_MEM = 15,
    }
}
