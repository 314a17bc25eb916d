/*
 * Reports that images could not be loaded. Both constructors build the message through Describe
 * from an error kind and its details, and keep the kind in Error so a handler can branch on it
 * without parsing text.
 */
using System;

namespace Quarevel.Misc.Exceptions
{
    /// <summary>
    /// Images that could not be loaded together, with the reason and the files concerned.
    /// </summary>
    public class CantOpenImageException : QuarevelException
    {
        public enum ELoadingImageError
        {
            ELoadingError,
            BPS,
            SPP,
            ImFmt,
            TiffFloat16,
            Tiff32MultiImage,
        }

        public ELoadingImageError Error { get; private set; }

        /// <summary>
        /// The details are positional, and how many are needed depends on the error: BPS needs
        /// four, SPP and ImFmt two, TiffFloat16 one, Tiff32MultiImage none.
        /// </summary>
        public CantOpenImageException(ELoadingImageError error, params object[] details)
            : base(Describe(error, details))
        {
            Error = error;
        }

        /// <summary>
        /// The inner exception's message becomes the only detail, and it is read before the base
        /// constructor runs, so innerException must not be null.
        /// </summary>
        public CantOpenImageException(ELoadingImageError error, Exception innerException)
            : base(Describe(error, new object[] { innerException.Message }), innerException)
        {
            Error = error;
        }

        private static string Describe(ELoadingImageError error, object[] details)
        {
            switch (error)
            {
                case ELoadingImageError.BPS:
                    // The details run first file, its bits, second file, its bits. For example,
                    // ("a.tif", 8, "b.tif", 16) gives "a.tif has 8 bits per sample, b.tif has 16:
                    // …".
                    return string.Format("{0} has {2} bits per sample, {1} has {3}: the images must have the same depth.", details[0], details[2], details[1], details[3]);
                case ELoadingImageError.SPP:
                    return string.Format("{0} and {1} do not have the same number of channels.", details);
                case ELoadingImageError.ImFmt:
                    return string.Format("{0} and {1} are not of the same file format.", details);
                case ELoadingImageError.TiffFloat16:
                    return string.Format("{0}: 16-bit floating point TIFF files are not supported.", details);
                case ELoadingImageError.Tiff32MultiImage:
                    return "A 32-bit TIFF image cannot be merged with other images.";
                // ELoadingError and any undefined value end up here. With no details, the message
                // ends right after the colon.
                default:
                    return string.Format("The image could not be loaded: {0}", details.Length > 0 ? details[0] : string.Empty);
            }
        }
    }
}
