/*
 * Applies post-processing adjustments to InputPhoto in place of a separate output. PreLoading can
 * remove a watermark and drop the cached HSL map. ProcessPhoto builds an HSL map when none is
 * cached, then calls post_adj with the settings' tone table, hue saturation curve, sharpen values
 * and that map. When perspective or rotation is nonzero, it straightens the image into a new
 * buffer and updates the photo's size. PostProcess reapplies the watermark when RedoWatermark is
 * set. The cached map belongs to this instance: SetHslMap replaces it and Dispose frees it.
 */
using Quarevel.Misc;
using AldeFen.Processing.Settings;
using Quarevel.Misc.Exceptions;
using System;
using System.IO;

namespace AldeFen.Processing
{
    public class PostProcessor : PhotoProcessor
    {
        /// <summary>
        /// Cached HSL data for the current input; null means ProcessPhoto must compute it,
        /// otherwise later runs reuse it.
        /// </summary>
        private PBuffer hslMap;

        public PostProcessSettings CurrentSettings
        {
            get
            {
                // The base settings field is cast with 'as', so this returns null if it holds
                // another settings type.
                return settings as PostProcessSettings;
            }
            set
            {
                settings = value;
            }
        }
        private bool redoWatermark;
        /// <summary>
        /// Read by both PreLoading and PostProcess, so it should not change between those two
        /// calls.
        /// </summary>
        public bool RedoWatermark
        {
            get { return redoWatermark; }
            set { redoWatermark = value; }
        }

        public PostProcessor()
        {
            settings = new PostProcessSettings();
        }

        /// <summary>
        /// Disposes any map already held before storing the new one; the instance then owns newMap
        /// and frees it later.
        /// </summary>
        public void SetHslMap(PBuffer newMap)
        {
            if (hslMap != null)
                hslMap.Dispose();

            this.hslMap = newMap;
        }
        
        protected override void PreLoading()
        {
            base.PreLoading();

            // Removing the watermark changes the pixels, so the cached HSL map no longer matches
            // and is dropped here to be rebuilt in ProcessPhoto.
            if (RedoWatermark)
            {
                InteropPM.RemoveWatermark(InputPhoto.Width,
                                            InputPhoto.Height,
                                            InputPhoto.RowStride,
                                            InputPhoto.SamplesPerPixel,
                                            InputPhoto.BitsPerSample,
                                            Path.Combine(RegistryAccess.MainApplicationPath, "pm.dat"),
                                            InputPhoto.ImageBuffer);
                
                if (hslMap != null)
                    hslMap.Dispose();
                hslMap = null;
            }
        }

        protected override void ProcessPhoto()
        {
            int numOfThreads = NumberOfProcessorsToUse;

            if (hslMap == null)
            {
                // calculate hsl
                long hslLength = ((long)InputPhoto.Width) *
                    (long)InputPhoto.Height *
                    3;

                PBuffer hsl = MemoryManager.AllocMem(hslLength);

                int hslStride = InputPhoto.RowStride;

                // get_hsl reads from a clone of the pixels; the using block disposes the clone
                // once the map is built.
                using (PBuffer frameBufferRaw = MemoryManager.ClonePBuffer(InputPhoto.ImageBuffer))
                {
                    int ret = InteropPM.get_hsl(numOfThreads, 
                                                    InputPhoto.Width, 
                                                    InputPhoto.Height, 
                                                    InputPhoto.SamplesPerPixel, 
                                                    1, // layers
                                                    hslStride, 
                                                    InputPhoto.BitsPerSample, 
                                                    frameBufferRaw, 
                                                    hsl);

                    // Only a positive result keeps the map; otherwise hslMap stays null and
                    // post_adj receives null.
                    if (ret > 0)
                        SetHslMap(hsl);
                }
            }
            int svW = InputPhoto.Width;
            int svH = InputPhoto.Height;
            int svWSpp = InputPhoto.SamplesPerPixel;
            int svbps = InputPhoto.BitsPerSample;
            int svrs = InputPhoto.RowStride;
            PBuffer svbuff = InputPhoto.ImageBuffer;

            // post_adj is given the photo's own buffer, and the straightening step below reads
            // that same buffer afterwards.
            InteropPM.post_adj(numOfThreads,
                                svW,
                                svH,
                                svWSpp,
                                1, // layers
                                svrs,
                                svbps,
                                CurrentSettings.Lut16,
                                CurrentSettings.GetSaturationAdjustments(),
                                CurrentSettings.GetSharpenParams(),
								hslMap,
                                svbuff);

            // Straightening runs only if at least one of the three values is nonzero, so default
            // settings leave the buffer and size unchanged.
            if (CurrentSettings.VerticalPerspective != 0 || 
                CurrentSettings.HorizontalPerspective != 0 ||
                CurrentSettings.Rotation != 0)
            {
                // straightenImage writes the resulting width and height into size[0] and size[1].
                int[] size = new int[2];
                // The output buffer is the same length as the input buffer.
                PBuffer obutff = MemoryManager.AllocMem(svbuff.Length);
                // Perspective settings are passed in thousandths (e.g. 250 becomes 0.25f), and the
                // rotation is passed negated.
                InteropPM.straightenImage(numOfThreads, 
                    CurrentSettings.VerticalPerspective / 1000.0f, 
                    CurrentSettings.HorizontalPerspective / 1000.0f,
                    -CurrentSettings.Rotation,
                    InputPhoto.Width, 
                    InputPhoto.Height, 
                    InputPhoto.RowStride, 
                    InputPhoto.SamplesPerPixel,
                    InputPhoto.BitsPerSample,
                    size, svbuff, obutff);

                // The photo switches to the straightened buffer, and its width and height come
                // from size before FillRowStride runs with those new dimensions.
                InputPhoto.ImageBuffer = obutff;
                Console.WriteLine("Image dimension {0}x{1} -> {2}x{3}", InputPhoto.Width, InputPhoto.Height, size[0], size[1]);
                InputPhoto.Width = size[0];
                InputPhoto.Height = size[1];
                QuarevelLib.FillRowStride(size[0], size[1], InputPhoto.SamplesPerPixel, InputPhoto.BitsPerSample, obutff);
            }

            // The output is the same PhotoImage object as the input, not a copy.
            OutputPhoto = InputPhoto;
        }
        protected override void PostProcess()
        {
			base.PostProcess();

			// Runs after the base PostProcess, so the watermark is applied to the finished pixels.
			if (RedoWatermark)
                InputPhoto.ApplyUnregisteredWatermark();
        }

        public override void Dispose()
        {
            // The base class is released first; the cached map is then disposed and cleared so a
            // second Dispose call does not free it again.
            base.Dispose();
            if (hslMap != null)
            {
                hslMap.Dispose();
                hslMap = null;
            }
        }

    }
}
