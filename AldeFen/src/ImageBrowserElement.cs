/*
 * Wraps one source photo for a browser and derives from it a calculation image bounded by 160 by
 * 120, a display thumbnail fitted to the requested size, and a Bitmap of that thumbnail.
 * LoadThumbnail builds them from either a downscaled, gamma-corrected 32-bit source or the
 * embedded thumbnail or pixels of other images. It then rotates, copies metadata and resizes, and
 * swaps the results into the fields, disposing older ones. LoadThumbnailAsync runs the same work
 * on a thread-pool thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;

namespace AldeFen
{
    public class ImageBrowserElement
    {
        private PhotoImage srcImage;
        private PhotoImage dispThumb;  // oriented thumbnail for display, resized, gamma-corrected, 8-bit
        private PhotoImage calcThumb;  // oriented thumbnail for calculation, resized, 16-bit or 8-bit

        private PhotoImage previewImage;
        private Bitmap dispThumbImage;
        private Size thumbSize;
        /// <summary>
        /// Bound for the calculation image; smaller images are kept as they are, not enlarged.
        /// </summary>
        private readonly Size thumbCalcSize = new Size(160, 120);

        private bool thumbLoaded;

        public bool ThumbnailLoaded
        {
            get { return thumbLoaded; }
        }

        public event EventHandler ThumbnailWasLoaded;
        /// <summary>
        /// Passes null event args and runs on the loading thread, so handlers reached through the
        /// async path must marshal to the UI thread before touching controls.
        /// </summary>
        private void FireThumbnailLoaded()
        {
            if (ThumbnailWasLoaded != null)
                ThumbnailWasLoaded(this, null);
        }            

        /// <summary>
        /// Size of this thumbnail
        /// </summary>
        public Size ThumbnailSize 
        {
            get { return thumbSize; }
            set { thumbSize = value; }
        } 

        public Bitmap ThumbnailBitmap
        { get { return dispThumbImage; } }

        public PhotoImage InputImage
        { get { return srcImage; } }


        public PhotoImage PreviewImage
        {
            get { return previewImage; }
            set { previewImage = value; }
        }

        public PhotoImage CalculationImage
        { get { return calcThumb; } }

        public PhotoImage DisplayThumbnail
        { get { return dispThumb; } }

        public ImageBrowserElement(PhotoImage srcImage, Size thumbSize)
        {
            if (srcImage == null)
                throw new NullReferenceException("Cannot contruct ImageBrowserElement with null PhotoImage");

            this.srcImage = srcImage;
            // The requested size is only a bound; the stored size keeps the source's aspect ratio.
            this.thumbSize = GetProportionalSize(this.srcImage.Size, thumbSize);
        }

        public static Size GetProportionalSize(Size originalSize, Size fitSize)
        {
            // Landscape sources are fitted by width and all others, square ones included, by
            // height; a 3000 by 2000 source with a 160 by 120 bound passes only the width 160.
            if (originalSize.Width > originalSize.Height)
            {
                // resize to the fit width
                return QuarevelLib.GetProportionalSize(originalSize, fitSize.Width);
            }
            else
            {
                // resize to the fit height
                return QuarevelLib.GetProportionalSize(originalSize, fitSize.Height);
            }
        }

        public static PhotoImage ApplyGammaToHdr(PhotoImage hdrImage)
        {
            PBuffer buf = MemoryManager.AllocOptimal(hdrImage.RowStride * hdrImage.Height, false);
            try
            {
                PhotoImage gammaImage = new PhotoImage(hdrImage.Width, hdrImage.Height, 3, 8, EImageFormatType.FIF_LDR, EPhotoImageType.IMG_COLOR);
                // Pad is the byte gap per row beyond the packed samples, which the native call
                // must skip. The output buffer becomes owned by gammaImage and is disposed here
                // only if something throws.
                int pad = hdrImage.RowStride - hdrImage.Width * hdrImage.SamplesPerPixel;
                float[] exp = new float[256];
                InteropWrapper.GetExpLut(exp);
                InteropPM.applyGammaToHDR(hdrImage.Width, hdrImage.Height, exp, pad, hdrImage.ImageBuffer, buf);
                gammaImage.ImageBuffer = buf;
                return gammaImage;
            }
            catch (Exception)
            {
                buf.Dispose();
                throw;
            }
        }

        public void LoadThumbnail()
        {          
            PhotoImage calc = null;
            PhotoImage preview = null;
            PhotoImage display = null;
            try
            {
                // make calculation thumbnail which is a good representation of the hdr image
                Size calcSize = GetProportionalSize(srcImage.Size, thumbCalcSize);
                // 32-bit sources are downscaled natively into a four-bytes-per-pixel buffer. That
                // result is kept as preview, and calc is replaced by an 8-bit gamma-corrected
                // version.
                if (srcImage.BitsPerSample == 32)
                {
                    calc = new PhotoImage(srcImage);
                    if (!srcImage.HasBuffer)
                        srcImage.LoadBuffer();

                    PBuffer tmp = MemoryManager.AllocOptimal(calcSize.Width * calcSize.Height * 4, false);
                    try
                    {

                        int validityStatus = int.MaxValue;
                        validityStatus = InteropPM.Extract_Preview((int)srcImage.DocumentType, srcImage.Width, srcImage.Height, srcImage.SamplesPerPixel, srcImage.RowStride, QuarevelLib.CalcRowStride(calcSize.Width, srcImage.SamplesPerPixel), calcSize.Width, calcSize.Height, srcImage.ImageBuffer, tmp);

                        // Size is set before the buffer so calc describes the downscaled pixels;
                        // tmp is disposed only if extraction throws, otherwise calc holds it.
                        calc.Size = calcSize;
                        calc.ImageBuffer = tmp;
                    }
                    catch (Exception)
                    {
                        tmp.Dispose();
                        throw;
                    }

                    srcImage.RemoveBuffer();  // free mem -- never save 

                    // Preview takes the buffer from GetImageBufferCopy so it can outlive the
                    // pre-gamma calc disposed below; it later becomes CalculationImage.
                    preview = new PhotoImage(calc);
                    preview.ImageBuffer = calc.GetImageBufferCopy();
                    PhotoImage gammaCalc = ApplyGammaToHdr(calc);
                    calc.Dispose();
                    calc = gammaCalc;
                }
                else
                {
                    // Embedded thumbnails are preferred. Without one, the source's buffer is
                    // handed to calc and cleared from the source.
                    calc = srcImage.GetThumbnailImage();

                    if (calc == null)
                    {
                        calc = new PhotoImage(srcImage);
                        if (!srcImage.HasBuffer)
                            srcImage.LoadBuffer();

                        calc.ImageBuffer = PBuffer.GetNewRef(srcImage.ImageBuffer);
                        srcImage.ImageBuffer = null;  // mem is reserved until calc thumb is disposed

                        // 16 bit embedded thumbs need to have their imgBuf truncated from 16-bits to 8-bits
                        if (calc.BitsPerSample == 16)
                            calc.ReduceBitDepth();
                    }
                }

                // Only images larger than the bound in either dimension shrink: 320 by 240 is
                // fitted to width 160, while 100 by 80 is left unchanged.
                if (calc.Size != thumbCalcSize && (calc.Width > thumbCalcSize.Width || calc.Height > thumbCalcSize.Height))
                    calc.Resize(GetProportionalSize(calc.Size,thumbCalcSize));

                // check orientation of thumbnail
                if (srcImage.IsRaw &&
                    ((srcImage.Flip == 5) || (srcImage.Flip == 6)))
                {
                    // 90 or 270
                    int rotation = 90;
                    if (srcImage.Flip == 5)
                        rotation = 270;

                    PBuffer res = InteropWrapper.GetRotatedLdr(calc, rotation);
                    if (res != null)
                    {
                        // swap width/height
                        int tmp = calc.Width;
                        calc.Width = calc.Height;
                        calc.Height = tmp;

                        calc.ImageBuffer = res;  // make calc thumb use the modified buffer.
                    }
                }

                // Thumbnails take the source's Exif and colour profile so later consumers see its
                // metadata.
                calc.ExifBuffer = srcImage.ExifBuffer;
                calc.IccProfile = srcImage.IccProfile;
                calc.ProfileLen = srcImage.ProfileLen;

                // the display image needs to be independent so it can be resized 
                display = new PhotoImage(calc);
                display.ImageBuffer = calc.GetImageBufferCopy();
                display.ExifBuffer = calc.ExifBuffer;
                display.IccProfile = calc.IccProfile;
                display.ProfileLen = calc.ProfileLen;

                display.ResizeQuickly(thumbSize);

                // Objects left by an earlier load are disposed before replacement, so repeated
                // calls don't pile up bitmaps.
                if (dispThumbImage != null)
                    dispThumbImage.Dispose();
                
                dispThumbImage = display.GetAsBitmap();

                if (calcThumb != null)
                    calcThumb.Dispose();
                // Clearing the locals once fields hold the objects keeps the finally block from
                // disposing them; if an exception comes earlier, the locals are disposed there.
                calcThumb = (preview != null) ? preview : calc;
                preview = calc = null;


                if (dispThumb != null)
                    dispThumb.Dispose();
                dispThumb = display;
                display = null;

                thumbLoaded = true;
                FireThumbnailLoaded();
            }
            finally
            {
                if (calc != null)
                    calc.Dispose();
                if (preview != null)
                    preview.Dispose();
                if (display != null)
                    display.Dispose();
            }
        }

        public void LoadThumbnailAsync()
        {
            // BeginInvoke queues LoadThumbnail on the thread pool and returns at once; completion
            // is reported only through ThumbnailWasLoaded.
            MethodInvoker invoker = new MethodInvoker(LoadThumbnail);            
            
            // async call
            invoker.BeginInvoke(null,null);
                       
        }

    }
}
