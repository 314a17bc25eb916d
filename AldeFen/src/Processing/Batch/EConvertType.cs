namespace AldeFen.Processing.Batch
{
	/// <summary>
	/// What the single-file Converter makes of each file.
	/// </summary>
	public enum EConvertType
	{
		/// <summary>A JPEG or TIFF photo tone mapped into an 8 or 16-bit image.</summary>
		Ldr2Ldr,
		/// <summary>A raw photo, a photo or an HDR image tone mapped into an 8 or 16-bit image.</summary>
		Raw2Ldr,
		/// <summary>A raw photo merged on its own into an HDR image (pseudo-HDR).</summary>
		Raw2Hdr,
		/// <summary>An image saved by an unregistered version, without its watermark.</summary>
		Phm2Watermark,
	}
}
