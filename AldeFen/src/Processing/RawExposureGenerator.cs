/*
 * Turns one raw PhotoImage into four 8-bit exposures that share one global buffer. The constructor
 * stores the raw photo as the only output and creates four input photos carrying its metadata,
 * each with an index into the shared buffer. Image loading is replaced by a no-op. ProcessPhoto
 * allocates the shared buffer, has createFakeExposures fill it while reporting progress, and
 * builds a preview buffer at most 3000 pixels wide. It then writes the full buffer to disk,
 * disposes it and reallocates the preview.
 */
using Quarevel.Misc;
using System;
using Quarevel.Misc.Exceptions;
using System.Drawing;

namespace AldeFen.Processing
{
    public class RawExposureGenerator : PhotoProcessor
    {
        /// <summary>
        /// Multiplies the output buffer length and sets the number of input photos.
        /// </summary>
        private const int NumExposures = 4;
        public RawExposureGenerator(PhotoImage rawSource)
        {
            // The raw source sits in OutputPhotos, and ProcessPhoto reads it from OutputPhotos[0]
            // as its source.
            OutputPhotos = new PhotoImage[] { rawSource };
            
            useGlobalBuffer = true;
            // Keeps the base class from disposing the source and output photos it did not create.
            DisposeInput = false;
            DisposeOutput = false;
            LoadImagesRequired = false;

            bpsOut = rawSource.BitsPerSample;
            bpsIn = 8;

            InputPhotos = new PhotoImage[NumExposures];
            for (int i = 0; i < InputPhotos.Length; i++)
            {
                InputPhotos[i] = new PhotoImage(rawSource);
                InputPhotos[i].BitsPerSample = 8;
                InputPhotos[i].Info = rawSource.Info;
                InputPhotos[i].LensInfo = rawSource.LensInfo;
                InputPhotos[i].Flip = rawSource.Flip;
                InputPhotos[i].ExifBuffer = rawSource.ExifBuffer;
                InputPhotos[i].IptcBuffer = rawSource.IptcBuffer;
                InputPhotos[i].IptcLen = rawSource.IptcLen;
                InputPhotos[i].GpsBuffer = rawSource.GpsBuffer;
                InputPhotos[i].GlobalImageBuffer = imagesBuffer;
                // Each input photo is located by its index within the shared exposure buffer.
                InputPhotos[i].GlobalIndex = i;
                InputPhotos[i].FileName = rawSource.FileName;
            }

            UseGlobalBuffer = true;
            SetImageProperties();
        }

        protected override int LoadImages(bool keepIndividualBuffers)
        {
            // Returns 1 without loading anything, because ProcessPhoto creates the pixels itself.
            return 1;
        }
        protected override void ProcessPhoto()
        {
            ProgressMeter.SetProgress(LocalText.TextTxtGenerateExposures, 0, 100);

            PhotoImage photoIn = OutputPhotos[0];

            // Four exposures at the source's size; e.g. a 100 MB 16-bit source gives 400 MB,
            // halved to 200 MB below because the output uses 8 bits.
            long outBufferLength = photoIn.ImageBuffer.Length * NumExposures;

            int bps = photoIn.BitsPerSample;
            // This local hides the bpsOut field; only the local goes to createFakeExposures.
            int bpsOut = bps;

            if (photoIn.BitsPerSample == 16)
            {
                bpsOut = 8;
                outBufferLength /= 2;
            }
            imagesBuffer = MemoryManager.AllocMem(outBufferLength, false);

            int numOfProc = RegistryAccess.NumberOfProcessorsToUse;

            // The configured thread count is capped at the machine's processor count.
            if (numOfProc > RegistryAccess.NumberOfProcessors)
                numOfProc = RegistryAccess.NumberOfProcessors;

            int ret = InteropPM.createFakeExposures(numOfProc,
                                                    photoIn.Width, photoIn.Height, 
                                                    photoIn.SamplesPerPixel, 1,
                                                    photoIn.RowStride, 
                                                    bps, bpsOut, 
                                                    photoIn.ImageBuffer,
                                                    imagesBuffer, // destination buffer
                                                    oneExpPercentProgress);

            // A return of -4 becomes OutOfMemoryException, and any other negative code becomes a
            // ProcessException.
            if(ret == -4)
                throw new OutOfMemoryException();

            if (ret < 0)
            {
                throw new ProcessException(ret);
            }

            // Images up to 3000 pixels wide keep their size; wider ones scale to 3000 with the
            // aspect ratio kept, e.g. 6000 x 4000 becomes 3000 x 2000.
            if(3000 >= photoIn.Width)
                lowResSize = new Size(photoIn.Width, photoIn.Height);
            else
                lowResSize = new Size(3000, (int)(3000f * photoIn.Height/photoIn.Width));

            lowResImagesBuffer = GetPreviewBigBuffer(lowResSize, false);

            // The full buffer is written to disk before it is disposed, and only then is the
            // preview buffer reallocated.
            WriteBigBufferToDisk();

            DisposeImagesBuffer(true);

            lowResImagesBuffer.Reallocate();
        }

        private void oneExpPercentProgress(float amount, ref int cancel)
        {
            // Converts the fraction to a percentage capped at 100, e.g. 0.425 shows 42; cancel is
            // never set here.
            ProgressMeter.SetProgress(LocalText.TextTxtGenerateExposures, (int)((amount * 100) > 100 ? 100 : (amount * 100)), 100);
        }
    }
}
