/*
 * Merges a stack of bracketed exposures, held in the shared imagesBuffer, into one 32-bit HDR
 * PhotoImage, with optional ghost removal first. Loading goes through LoadImageBuffer, which
 * converts raws with this generator's color space and white balance and unflips portrait shots,
 * and through PreLoading, which picks up an output color profile for stacks that contain raws.
 * ProcessPhoto reads per-image values into deltaT and allocates the result buffer hdrBuf. It then
 * either builds a ghost mask and runs pm_deghost, or calls pm_hdr_merge directly. The merged
 * buffer is wrapped in a new PhotoImage, optionally rotated, CA-reduced and denoised, given
 * min/max/average statistics and the input metadata, and stored as OutputPhoto.
 */
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Quarevel.Utils;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing
{
	public class HdrGenerator : PhotoProcessor
	{
		bool noToneCurve; // set when the curve calculation finds no tone curve
		/// <summary>
		/// Filled by SetDelta from GetDelta with one value per image. It is passed to the native
		/// merge, deghost and EV-guess calls, and sorted copies of it give the image ordering.
		/// </summary>
		float[] deltaT;
		float[] curve;
		/// <summary>
		/// When set, the deghosting path enters monitorSync, pulses it and then waits on it. It
		/// therefore blocks until another thread pulses the same object, and that thread must enter
		/// and leave the monitor for the handshake to finish.
		/// </summary>
		public bool doSynchronize;

		public object monitorSync = new object();

		/// <summary>
		/// True for every ghosting type except ENoGhostFix. ProcessPhoto reads it to choose between
		/// the deghost path and the plain merge, and to size the preview buffer.
		/// </summary>
		public bool DoUnghost
		{
			get
			{
				return (GhostingType != EGhostingType.ENoGhostFix);
			}
		}

		/// <summary>
		/// If true, and if input metadata has no EV info, will search for EV difference between images and set consequently
		/// </summary>
		public bool GuessMultipleEV
		{
			get { return guessMultiEV; }
			set { guessMultiEV = value; }
		}

		byte[] masque;
		bool guessMultiEV;

		byte[] Masque
		{
			get
			{
				if (masque == null)
				{
					masque = new byte[8];
					masque[7] = 0x01;
					masque[6] = 0x02;
					masque[5] = 0x04;
					masque[4] = 0x08;
					masque[3] = 0x10;
					masque[2] = 0x20;
					masque[1] = 0x40;
					masque[0] = 0x80;
				}
				return masque;

			}
		}

		/// <summary>
		/// Becomes true as soon as any single input photo has 16 bits per sample, so a mixed
		/// 8/16-bit stack reports 16 bits. A null or empty list gives false.
		/// </summary>
		public bool Is16Bits
		{
			get
			{
				bool bIs16Bits = false;
				if (InputPhotos != null && InputPhotos.Length > 0)
				{
					foreach (PhotoImage img in InputPhotos)
						if (img.BitsPerSample == 16) bIs16Bits = true;
				}
				return bIs16Bits;
			}
		}

		int[] ordre;
		/// <summary>
		/// Null until ProcessPhoto runs, which then creates NbImages entries. They are filled by
		/// fClassementCroissant from a copy of deltaT on the deghost and raw paths. On the plain
		/// merge of non-raw photos they stay zero.
		/// </summary>
		public int[] OrderedImageIndexes
		{
			get
			{
				return ordre;
			}
		}

		/// <summary>
		/// Returns this.Settings with the right cast
		/// </summary>
        public HdrSettings CurrentSettings
        {
            // Null when settings is not an HdrSettings. The three overrides below then read from
            // base and ignore writes.
            get { return this.settings as HdrSettings; }
        }

		public bool UsedToneCurve
		{
			get { return !noToneCurve; }
		}

		/// <summary>
		/// The method in which the response curve of the camera should be estimated
		/// </summary>
		public ECurveType CurveType
		{
			get { return (ECurveType)GetPropertyInt("CurveType"); }
			set { this["CurveType"] = (int)value; }
		}

		/// <summary>
		/// The method in which the response curve of the camera should be estimated
		/// </summary>
		public int CurveTypeInt
		{
			// Uses the same "CurveType" key as CurveType, so writing either property changes both.
			get { return GetPropertyInt("CurveType"); }
			set { this["CurveType"] = value; }
		}

		/// <summary>
		/// The deghosting method to use
		/// </summary>
		public EGhostingType GhostingType
		{
			get { return (EGhostingType)GetPropertyInt("Ghosting"); }
			set { this["Ghosting"] = (int)value; }
		}

		/// <summary>
		/// Strength of deghosting. Default setting will be used if 0.
		/// </summary>
		public float GhostingStrength
		{
			// Passed as pParam[0] to pm_ghost_detect, then reset to 0 before the later deghost
			// call.
			get { return GetPropertyFloat("GhostingStrength"); }
			set { this["GhostingStrength"] = value; }
		}

		/// <summary>
		///  index in InputPhotos buffer for the photo to be used as base
		/// </summary>
		public int GhostingBasePhotoIndex
		{
			// The constructor sets this to -1. In automatic deghosting, any negative value makes
			// the middle image of the exposure ordering the base.
			get { return GetPropertyInt("GhostingBasePhotoIndex"); }
			set { this["GhostingBasePhotoIndex"] = value; }
		}

		/// <summary>
		/// Existing GhostMask file for manual deghosting
		/// </summary>
		public String GhostingMaskFile
		{
			// Read only for EManual deghosting. A null or empty name skips reading a file, and the
			// rectangles already in CoordGhostedRects are used instead.
			get { return GetPropertyString("GhostingMaskFile"); }
			set { this["GhostingMaskFile"] = value; }
		}

		/// <summary>
		/// Temperature that will be used for all raws. Uses default if 0
		/// </summary>
		public int ColorTemperature
		{
			// Applied to raws only while WhiteBalancesToUse is null. Otherwise each raw takes the
			// temperature of its own entry.
			get { return this.GetPropertyInt("ColorTemperature"); }
			set { this["ColorTemperature"] = value; }
		}

        /// <summary>
        /// This setting will apply to the final image
        /// </summary>
        public override ENoiseReductionType ReduceNoise
        {
            // Writes are dropped when CurrentSettings is null, so a set followed by a get can
            // return the base value instead.
            get { return (CurrentSettings != null) ? CurrentSettings.ReduceNoise : base.ReduceNoise; }
            set { if (CurrentSettings != null) CurrentSettings.ReduceNoise = value; }
        }

        /// <summary>
        /// This setting will apply to the final image
        /// </summary>
        public override int NoiseReductionStrength
        {
            get { return (CurrentSettings != null) ? CurrentSettings.NoiseReductionStrength : base.NoiseReductionStrength; }
            set { if (CurrentSettings != null) CurrentSettings.NoiseReductionStrength = value; }
        }

        /// <summary>
        /// This setting will apply to the final image
        /// </summary>
        public override bool ReduceChromaticAberrations
        {
            get { return (CurrentSettings != null) ? CurrentSettings.ReduceChromaticAberrations : base.ReduceChromaticAberrations; }
            set { if (CurrentSettings != null) CurrentSettings.ReduceChromaticAberrations = value; }
        }

        /// <summary>
        /// Defaults are no fixed base image (-1), alignment on, the response curve taken from the
        /// color profile, the shared global buffer and threaded loading.
        /// </summary>
        public HdrGenerator():base()
		{
			Name = "HdrGenerator";
            settings = new HdrSettings();
			GhostingBasePhotoIndex = -1;
			AlignImages = true;
			CurveType = ECurveType.EFromProfile;
			useGlobalBuffer = true;
			LoadThreaded = true;

		}

		private void SetDelta()
		{
			deltaT = GetDelta();
		}

		private void SetCurve()
		{
			//initialize curve
			curve = new float[1 << bpsIn];
			//set it

			// un-linearize with estimated tone curve
			if (CurveType == ECurveType.EAutomatic)
			{
                
				int res = InteropWrapper.CalculateCurve(NbImages, w, h, bpsIn, spp, deltaT, imagesBuffer, curve);
				// special case: no tone curve was found, so we mark it with an invalid value
				if (res == 0)
				{
					noToneCurve = true;
					res = 2200;
				}
				curve[0] = res / 1000;
			}
			else if(CurveType == ECurveType.EFromProfile)
			{
				if (profileLen > 0 && profileBuffer != null)
				{
					float[] trc = new float[1];
					int res = InteropWrapper.TrcFromProfile(profileBuffer, profileLen, trc);
					if (res > 0)
					{
						if (trc[0] > 0.99 && trc[0] < 2.90)
						{
							curve[0] = trc[0];
							CurveTypeInt = 1;
						}

					}
				}
			}
		}

		/// <summary>
		/// Loads an input photo into the constructor's buffer
		/// </summary>
		/// <param name="imageIndex">Index in the image array</param>
		protected override void LoadImageBuffer(int imageIndex)
		{
			PhotoImage image = InputPhotos[imageIndex];
			if (image.IsRaw)
			{
				//Reset the tone mapping related info, as it is ignored in the HDR Generation step
				image.Info.InfoBuffer[6] = image.Info.InfoBuffer[7] = image.Info.InfoBuffer[8] = 0;

				//can't rotate raws at this step, unless RawConvertor is used
				image.OutputColorSpace = OutputColorSpace;
				// A null WhiteBalancesToUse means every raw gets the same ColorTemperature.
				// Otherwise each raw looks up the entry for its own index.
				if(WhiteBalancesToUse == null)
					image.ColorTemperature = ColorTemperature;
			    else
			    {
			        image.ColorTemperature = WhiteBalancesToUse.GetWhiteBalanceForPhoto(imageIndex).WhiteBalance.Temperature;
			    }
				image.ImageBuffer = image.GetRawBuffer(loadAsBatch);

				// Flip 5 is undone with a 270-degree turn and flip 6 with a 90-degree turn. Any
				// other flip value is kept as loaded.
				if(image.Flip == 5 || image.Flip == 6)//was a portrait shot
					image.UnFlip(image.Flip == 5 ? 270 : 90);

				bytesUnAligned = false;

			}
			else
			{
				// Non-raw images use the base loader. Only JPEGs are unflipped afterwards, so
				// other formats keep their stored orientation at this step.
				base.LoadImageBuffer(imageIndex);

				if (image.ImageFormat == EImageFormatType.EJpeg)
				{
					if (image.Flip == 5 || image.Flip == 6)//was a portrait shot
						image.UnFlip(image.Flip == 5 ? 270 : 90);//must be unflipped before buffer is allocated
					
				}
			}
		}

		/// <summary>
		/// The base pre-load runs before SetProfile, so the color profile is chosen after it.
		/// </summary>
		protected override void PreLoading()
		{
			base.PreLoading();

			SetProfile();

		}


		/// <summary>
		/// Acts only when the stack contains raws. A null or empty profile buffer leaves
		/// profileBuffer and profileLen as they were.
		/// </summary>
		private void SetProfile()
		{
			if (HasRaws)
			{
				byte[] buf = QuarevelLib.GetColorProfileBuffer(OutputColorSpace);
				if (buf != null && buf.Length > 0)
				{
					profileBuffer = buf;
					profileLen = buf.Length;
				}
			}
		}

		protected override void InitProcess()
		{
			base.InitProcess();
		}

		/// <summary>
		/// Progress range is the base steps plus 100 for merging, plus 100 more each when CA
		/// reduction or wavelet denoising is on. For example, base 50 with both options on gives
		/// 350.
		/// </summary>
		protected int ReduceCASteps { get { return CurrentSettings.ReduceChromaticAberrations ? 100 : 0; } }
		protected int GenerateHDRSteps { get { return 100; } }
		protected int DenoiseMergedImageSteps { get { return ReduceNoise == ENoiseReductionType.EWavelets ? 100 : 0; } }

		protected override int NumSteps
		{
			get
			{
				return base.NumSteps + ReduceCASteps + GenerateHDRSteps + DenoiseMergedImageSteps;
			}
		}

		/// <summary>
		/// Acts only when DisposeBufferOnDisk is set. It writes the stack to disk and builds a
		/// preview buffer at most 3000 px wide that keeps the aspect ratio, so 6000x4000 becomes
		/// 3000x2000. With a null argument the stack stays in memory. With a result buffer, the
		/// stack is disposed, and the result is reallocated if the stack was longer than it.
		/// </summary>
		private void RemoveImagesBuffer(PBuffer resImage)
		{
			if (DisposeBufferOnDisk)
			{
				long fullLen = imagesBuffer.FullLength;
				WriteBigBufferToDisk();
				if (w <= 3000)
					lowResSize = new Size(w, h);
				else
					lowResSize = new Size(3000, (int)(3000f * h / w));
				lowResImagesBuffer = this.GetPreviewBigBuffer(lowResSize, false);
				if (resImage != null)
				{
					DisposeImagesBuffer(true);
					if (fullLen > resImage.FullLength)
					{
						resImage.Reallocate();
					}
					lowResImagesBuffer.Reallocate();
				}

			}
		}

		protected override void ProcessPhoto()
		{
			progress = base.NumSteps;

			// Set delta
			SetDelta();

			MiscUtils.TraceMsg("({0}) Setting delta", this.Name);
			MiscUtils.TraceMsg("({0}) Setting curve", this.Name);


			// Init for the hdr generation
			float[] minMaxAverage = new float[3];
			progress = 0;
			ProgressMeter.SetProgress(LocalText.TextTxtCombiHdr, progress, NumSteps);
			// Parameter block shared by pm_ghost_detect and pm_deghost. Only slots 0 and 2 are set
			// here.
			float[] pParam = new float[60];
			pParam[2] = 0f;
			bool Interrupted = false;


			// Per-image medians of the loaded stack are computed, and GuessEV writes its values
			// from them into deltaT. Neither return code is checked.
			EExposureInfo eInfo = ExifMissing();
			int returnCode = 0;
			if (GuessMultipleEV && eInfo == EExposureInfo.EWithEv)
			{
				//if eInfo == EWithEv this means exif info is present, i.e. buffer has been initialize in feed
				int[] medians = new int[NbImages];
				returnCode = InteropPM.ImageMedian(NbImages, w, h, w * spp, spp, bpsIn, imagesBuffer, medians);
				returnCode = InteropPM.GuessEV(0, NbImages, 0, medians, deltaT);
			}




			GhostMask = null;
			ordre = new int[NbImages];


			// cnt becomes the total sample count of an image pyramid, later passed to pm_deghost.
			// Levels are min(w,h) as log2, floored, minus one, and each level halves both sides
			// rounding up. For example, 100x60 gives 4 levels: 6000+1500+375+104+28 = 8007.
			int cntx = w;
			int cnty = h;
			long cnt = (long)cntx * (long)cnty;
			int dimMax = cnty;
			if (cnty > cntx) dimMax = cntx;
			float nbP = (float)(Math.Log(dimMax) / Math.Log(2));
			dimMax = (int)nbP;
			--dimMax;


			int dim = dimMax;
			int cntxx = cntx;
			int cntyy = cnty;
			int num_thseq = cntx > 2 * cnty ? 1 : 0;
			for (dim = 0; dim < dimMax; ++dim)
			{
				cntxx = (cntxx >> 1) + cntxx % 2;
				cntyy = (cntyy >> 1) + cntyy % 2;
				cnt += (long)cntxx * (long)cntyy;

			}




			// The result buffer holds w*h floats of 4 bytes each. In a deghosting preview,
			// pm_deghost writes straight into hdrBuf, so it is sized from GetPyramLen times spp
			// instead.
			long sBufLen = (long)w * (long)h * 4L;
			if (DoUnghost && this.IsPreview)
			{
				sBufLen = InteropWrapper.GetPyramLen(w, h) * spp * 4L;
			}
			PBuffer hdrBuf = null;
			// The configured processor count is capped at the number the platform reports.
			int nbProc = RegistryAccess.NumberOfProcessorsToUse;
			if (nbProc > RegistryAccess.NumberOfProcessors)
			{
				nbProc = RegistryAccess.NumberOfProcessors;
			}
			try
			{
				try
				{
					hdrBuf = MemoryManager.AllocMem(sBufLen, false);
					hdrBuf.ForceAllocation();
				}
				catch(System.OutOfMemoryException mex)
				{
					// Allocation failure is rethrown with hints: too many photos when there are
					// more than 3, 16-bit PSD/TIFF input, or raw input.
					string mesg = LocalText.TextMsgOutOfMemory;
					if (NbImages > 3)
						mesg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);
					if (InputPhoto.BitsPerSample == 16 && (InputPhoto.ImageFormat == EImageFormatType.EPSD || InputPhoto.ImageFormat == EImageFormatType.ETiff))
						mesg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemory16bitDepth, (InputPhoto.ImageFormat == EImageFormatType.EPSD) ? "PSD" : "TIFF");
					else if (InputPhoto.ImageFormat == EImageFormatType.ERaw)
						mesg += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;
					throw new System.OutOfMemoryException(mesg, mex);								
				}
				if (DoUnghost)
				{
					MiscUtils.TraceMsg("Ghosting of type {0} has been requested", GhostingType);
					int cntExpo = 0;
					int cntImg = 0;
					int ii = 0;


					// indexFixedExpo collects distinct image indexes used as fixed exposures, with
					// -1 marking unused slots. cntExpo counts how many are filled.
					indexFixedExpo = new int[NbImages];
					int iii = 0;
					for (; iii < NbImages; ++iii) indexFixedExpo[iii] = -1;

					int photoIndex = 0;


					long inL0 = 0;
					long outL0 = 0;
					long fullL0 = 0;
					// One image's size expressed in samples: size divided by 1 for 8-bit or 2 for
					// 16-bit input.
					fullL0 = size / (bpsIn >> 3);

					if (doSynchronize)
					{
						MiscUtils.TraceMsg("HdrGenerator: About to enter monitor");
						Monitor.Enter(monitorSync);
						MiscUtils.TraceMsg("HdrGenerator: About to pulse monitor");
						Monitor.Pulse(monitorSync);
						MiscUtils.TraceMsg("HdrGenerator: About to wait on monitor");
						Monitor.Wait(monitorSync);
						Monitor.Exit(monitorSync);
						MiscUtils.TraceMsg("HdrGenerator: Finished waiting on monitor");
					}

					// A cancel returns without an OutputPhoto. The outer finally still disposes
					// hdrBuf.
					if (Cancelled)// check for cancellation before each long operation
					{
						Dispose();
						return;
					}

					if (GhostingType == EGhostingType.EDetect) // Automatic
					{
						ProgressMeter.SetProgress(LocalText.TextHdrProcessingDetectGhosts,   progress, NumSteps);

						try
						{
							// One mask bit per pixel, rounded up to whole bytes. For example,
							// 4000x3000 needs 1,500,000 bytes.
							GhostMask = MemoryManager.AllocMem((long)Math.Ceiling((long)w * h / 8.0), false);
							GhostMask.ForceAllocation();
							pParam[0] = GhostingStrength;
							returnCode = InteropPM.pm_ghost_detect(pParam, NbImages, w, h, spp, bpsIn, 0, -1, deltaT, imagesBuffer, ghostMask);
						}
						catch (System.OutOfMemoryException mex)
						{
							throw new System.OutOfMemoryException(LocalText.TextMsgOutOfMemoryDeghosting, mex);
						}

						pParam[0] = 0; //Here we're leaving pParam to let the auto do everything.

						//when GhostMask has been generated, set so that only one deghosted image is generated:
						cntExpo = 1;
						// Without a configured base, the image at position NbImages/2 of the
						// ordering is used. That is position 2 for both 4 and 5 images.
						if (GhostingBasePhotoIndex >= 0)
							indexFixedExpo[0] = GhostingBasePhotoIndex;
						else
						{
							float[] dt = new float[deltaT.Length];
							for (iii = 0; iii < deltaT.Length; ++iii) dt[iii] = deltaT[iii];
							InteropPM.fClassementCroissant(NbImages, dt, ordre);
							indexFixedExpo[0] = ordre[NbImages / 2];
						}

						ProgressMeter.SetProgress(LocalText.TextTxtCombiHdr, progress, NumSteps);
					}
					else if (GhostingType == EGhostingType.EManual)//manually done/defined
					{
						// If the mask file cannot be read, GhostingType is switched to
						// ENoGhostFix. DoUnghost then turns false, so the plain merge further down
						// runs instead.
						MiscUtils.TraceMsg("HdrGenerator: Starting manual deghosting");
						if (!String.IsNullOrEmpty(GhostingMaskFile))
						{
							int[] photoList = null;
							byte[][] maskList = null;
							int maskCount;
							bool maskRead = InteropWrapper.GetGhostMaskBitmaps(GhostingMaskFile, w, h, out maskCount, out photoList, out maskList);
							if (maskRead) // successfully read ghosting mask info
							{
								MiscUtils.TraceMsg("HdrGenerator: Ghost mask file {0} read", GhostingMaskFile);
								CoordGhostedRects = maskList;
								PhotoAssignedGhostedRects = photoList;
							}
							else
							{
								MiscUtils.TraceMsg("HdrGenerator: Ghost mask file {0} couldn't be read, not doing deghosting", GhostingMaskFile);
								Interrupted = true;//don't do deghosting
								GhostingType = EGhostingType.ENoGhostFix;
							}
						}
						//some deghosting options had been given and were validated: ghosted coordinates will be used for deghosting
						if (!Interrupted)
						{
							// Each ghost rectangle mask must be paired with exactly one photo
							// index.
							if (coordGhostedRects.Length != photoAssignedGhostedRects.Length)
								throw new QuarevelException("Ghosting coordinates and images arrays length does not match");
							// Gathers distinct photo indexes in first-seen order. For example,
							// assignments [2,0,2] give indexFixedExpo [2,0,...] and cntExpo 2.
							for (ii = 0; ii < coordGhostedRects.Length; ++ii)
							{
								photoIndex = photoAssignedGhostedRects[ii];
								if (cntExpo == 0)
								{
									indexFixedExpo[0] = photoIndex;
									++cntExpo;
								}
								else
								{
									for (cntImg = 0; cntImg < NbImages; ++cntImg)
										if (photoIndex == indexFixedExpo[cntImg]) break;

									if (cntImg == NbImages)
									{
										indexFixedExpo[cntExpo] = photoIndex;
										++cntExpo;
									}
								}
							}

							// Allocate mask
							long lbc_ni = (int)Math.Ceiling((long)w * h / 8.0) * cntExpo;

							// One bitplane per fixed exposure, cleared so the OR merges below
							// start from zero. A zero count leaves no mask.
							if (lbc_ni <= 0) GhostMask = null;// no buffer
							else GhostMask = MemoryManager.AllocMem((long)Math.Ceiling((long)w * h / 8.0) * cntExpo, false);  

							if (GhostMask != null)
								GhostMask.Clear();

							for (ii = 0; ii < coordGhostedRects.Length; ++ii)
							{
								byte[] curMask = coordGhostedRects[ii];
								photoIndex = photoAssignedGhostedRects[ii];
								for (cntImg = 0; cntImg < cntExpo; ++cntImg)
									if (photoIndex == indexFixedExpo[cntImg]) break;
								inL0 = 0;
								outL0 = (long)cntImg * (long)w * h;

								MiscUtils.TraceMsg("About to fill curMask #{0}({1}) of length {2} and size: {3}x{4}",
									ii,
									cntImg,
									curMask.Length,
									w,
									h);

								// Each rectangle mask is ORed into its photo's bitplane. The plane
								// starts at cntImg*w*h bits, which the shift turns into bytes. For
								// 100x80, plane 1 starts at byte 1000.
								InteropPM.mergeBlocksWithOr(h * w >> 3, curMask, inL0, ghostMask, outL0 >> 3);
							}
						}
					}
					else
					{
						// Types other than automatic and manual set Interrupted, which skips the
						// blending block below.
						Interrupted = true;
					}

					if (!Interrupted)
					{
						MiscUtils.TraceMsg("Blending an HDR image...");

						SetDelta();
						PBuffer tempBuffer = null;
						// Room for cntExpo image copies plus a w*h*4-byte region. The merge is
						// given offset cntExpo*fullL0, just past the copies that the loop below
						// writes.
						tempBuffer = MemoryManager.AllocMem(((long)cntExpo) * fullL0 * (bpsIn >> 3) + (long)w * (long)h * 4L);
						try
						{
							try
							{
								tempBuffer.ForceAllocation();
							}
							catch (System.OutOfMemoryException mex)
							{
								throw new System.OutOfMemoryException(LocalText.TextMsgOutOfMemoryDeghosting, mex);
							}

							// Zero-filled table with 256 entries for 8-bit input or 65536 for
							// 16-bit input.
							float[] linearisationCurve = new float[1 << bpsIn];
							MiscUtils.TraceMsg("About to call pm_hdr_merge for blending: k={0}, w={1}, h={2}, spp={3}, bps={4}", NbImages, w, h, spp, bpsIn);
							returnCode = InteropPM.pm_hdr_merge(HandleCallBack, 0, NbImages, w, h, spp, bpsIn,  0, linearisationCurve, -1, deltaT, imagesBuffer, minMaxAverage, tempBuffer, cntExpo * fullL0);
							MiscUtils.TraceMsg("pm_hdr_merge returned: {0}", returnCode);

							linearisationCurve = null;

							GC.Collect();

							// The ordering is built from a copy so deltaT itself is not passed to
							// the sort. normExpos then takes each fixed image's entry from normDt.
							float[] normDt = new float[deltaT.Length];
							for (iii = 0; iii < deltaT.Length; ++iii) normDt[iii] = deltaT[iii];
							InteropPM.fClassementCroissant(NbImages, normDt, ordre);

							float[] normExpos = new float[NbImages];
							outL0 = 0;
							for (cntImg = 0; cntImg < cntExpo; ++cntImg)
							{
								// 8-bit images are copied as is. 16-bit ones are converted to
								// 8-bit, read at byte offset index*fullL0*2 with a line pitch of
								// w*spp*2. Either way outL0 advances one image of fullL0 per fixed
								// exposure.
								switch (bpsIn)
								{
									case 8:
										InteropPM.CopyMem(imagesBuffer, indexFixedExpo[cntImg] * fullL0, fullL0, tempBuffer, outL0);
										break;
									case 16:
										long idxx = indexFixedExpo[cntImg] * fullL0 * 2L; // Input image index in the stack
										int lex = w * spp * 2; // line pitch
										InteropPM.from16to8copy(w, h, spp, lex, imagesBuffer, idxx, tempBuffer, outL0); // No SSE code for 16-bit
										break;
								}
								outL0 += fullL0;

								normExpos[cntImg] = normDt[indexFixedExpo[cntImg]];
								MiscUtils.TraceMsg("{3}x{4} cntExpo: {5}    nbImages: {6}    spp: {7}    bpsIn: {8} indexFixedExpo: {0}     exposureTimes:  {1:F2}     normalized:  {2:F2}",
									indexFixedExpo[cntImg],
									normDt[indexFixedExpo[cntImg]],
									normExpos[cntImg],
									w,
									h,
									cntExpo,
									NbImages,
									spp,
									bpsIn);
							}

							// Highlight enhancement runs for ordering positions from NbImages/2
							// (at least 1) to the end, at byte offset size*ordre[position]. With 5
							// images that is positions 2, 3 and 4.
							if (InputPhoto.IsRaw && !InputPhoto.Info.IsNonRawDNG)
							{
								//Improve highlights for converted raws
								long idxx = size;

								for (iii = NbImages / 2 > 0 ? NbImages / 2 : 1; iii < NbImages; iii++)
								{
									returnCode = InteropWrapper.EnhanceRawConvertedImage(
											nbProc,
											w,
											h,
											(w * spp),
											bpsIn,
											rawColorScalingNoHL,
											iii == 0 ? 1.4f : 2.0f, //For highest exposure (Zone System III ), use a lower gain, because photos at higher exposures are so washed out that they can generate strong halos in the following steps
											imagesBuffer,
											idxx * ordre[iii]
										);
								}
							}

							// A null result keeps imagesBuffer alive, because pm_deghost below
							// still reads or writes it.
							RemoveImagesBuffer(null);

							MiscUtils.TraceMsg("About to call pm_deghost: cntExpo={0}(+1) w={1}, h={2}, lenPyram={3}\nindexFixedExpo={4}\nnormExpos={5}\nmmm={6}", cntExpo, w, h, cnt, MiscUtils.DumpArray(indexFixedExpo), MiscUtils.DumpArray(normExpos), MiscUtils.DumpArray(minMaxAverage));
							// On-disk processing is off and no temp files are given. Only the
							// processor count varies.
							InteropPMStructs.optim_param_struct prm;
							prm.nbProc = nbProc;
							prm.readFromDisk = 0;
							prm.methodType = 0;
							prm.sourceFile = null;
							prm.tempFile0 = null;
							prm.tempFile1 = null;
							prm.tempFile2 = null;
							prm.tempFile3 = null;
							prm.tempFile4 = null;
							prm.tempFile5 = null;
							// Gets cntExpo+1 images, the fixed copies plus the merged region laid
							// out in tempBuffer. Output goes to hdrBuf in preview and into
							// imagesBuffer otherwise.
							returnCode = InteropPM.pm_deghost(
								prm,
								HandleCallBack,
								pParam,
								(int)(cntExpo + 1),
								w,
								h,
								0,
								0, 
								3, 32, 32, 16,
								32,
								cnt,
								0,
								0,
								normExpos,
								tempBuffer,
								indexFixedExpo,
								ghostMask,
								minMaxAverage,
								this.IsPreview ? hdrBuf : imagesBuffer
							);
							// For a full render, the first sBufLen bytes of the deghosted output
							// move into hdrBuf, and the stack is released.
							if (!IsPreview)
							{
								InteropPM.CopyMem(imagesBuffer, 0, sBufLen, hdrBuf, 0);
								imagesBuffer.Dispose();
								imagesBuffer = null;
							}
							MiscUtils.TraceMsg("pm_deghost returned: {0}", returnCode);

							// The return code is checked only after the copy above. Out-of-memory
							// gets its own exception type, and any other negative code becomes a
							// ProcessException.
							if (returnCode == (int)EErrorCode.smart_ret_out_of_memory)
							{
								throw new Quarevel.Misc.Exceptions.OutOfMemoryHdrGenerationDeghost();
							}
							else if (returnCode < 0)
							{
								throw new Quarevel.Misc.Exceptions.ProcessException(returnCode);
							}
						}
						finally
						{
							// The temporary buffer is released even when deghosting throws.
							if (tempBuffer != null)
								tempBuffer.Dispose();
						}

						// On 32-bit platforms, the result and preview buffers are reallocated
						// after the temporary buffer is freed.
						if (!RegistryAccess.IsPlatform64Bits)
						{
							if (hdrBuf != null)
								hdrBuf.Reallocate();
							if (lowResImagesBuffer != null)
								lowResImagesBuffer.Reallocate();
						}
					}

					MiscUtils.TraceMsg("Finished deghosting part 1");
				}
				// Runs when no ghost fix was requested, or when reading the manual mask file
				// failed. The merge writes into hdrBuf at offset 0.
				if (!DoUnghost)
				{
					MiscUtils.TraceMsg("({0}) About to merge to HDR", this.Name);
					// Finally we generate the HDR image
					float[] linearisationCurve = new float[1 << bpsIn];
					try
					{
						returnCode = InteropPM.pm_hdr_merge(HandleCallBack, 0, NbImages, w, h, spp, bpsIn, 0, linearisationCurve, -1, deltaT, imagesBuffer, minMaxAverage, hdrBuf, 0L);
					}
					catch (System.OutOfMemoryException mex)
					{
						string mesg = LocalText.TextMsgOutOfMemory;
						if (NbImages > 3)
							mesg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);
						if (InputPhoto.BitsPerSample == 16 && (InputPhoto.ImageFormat == EImageFormatType.EPSD || InputPhoto.ImageFormat == EImageFormatType.ETiff))
							mesg += "\n\n" + String.Format(LocalText.TextMsgOutOfMemory16bitDepth, (InputPhoto.ImageFormat == EImageFormatType.EPSD) ? "PSD" : "TIFF");
						else if (InputPhoto.ImageFormat == EImageFormatType.ERaw)
							mesg += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;
						throw new System.OutOfMemoryException(mesg, mex);
					}

				// The merge stage is shown as complete before its return code is checked.
				ProgressMeter.SetProgress(1, 1);
					linearisationCurve = null;

					GC.Collect();

				// Negative codes abort after the curve is dropped. hdrBuf is freed by the outer
				// finally.
				if (returnCode < 0)
				{
					throw new QuarevelException(string.Format("Error while merging to HDR: {0}", returnCode));
				}

				if (InputPhoto.IsRaw && !InputPhoto.Info.IsNonRawDNG)
				{
					//Improve highlights for converted raws
					long idxx = size;

					float[] normDt = new float[deltaT.Length];
					int iii;
					for (iii = 0; iii < deltaT.Length; ++iii) normDt[iii] = deltaT[iii];
					InteropPM.fClassementCroissant(NbImages, normDt, ordre);
					// Same position range and byte offsets as the enhancement on the deghost path,
					// using a fresh ordering of deltaT.
					for (iii = NbImages / 2 > 0 ? NbImages / 2 : 1; iii < NbImages; iii++)
					{
						returnCode = InteropWrapper.EnhanceRawConvertedImage(nbProc,
								w,
								h,
								(w * spp),
								bpsIn,
								rawColorScalingNoHL,
								iii == 0 ? 1.4f : 2.0f, //For highest exposure (Zone System III ), use a lower gain, because photos at higher exposures are so washed out that they can generate strong halos in the following steps
								imagesBuffer,
								idxx * ordre[iii]
							);
					}
				}

					// Passing hdrBuf lets the stack be disposed, with hdrBuf reallocated when the
					// stack was longer.
					RemoveImagesBuffer(hdrBuf);

				}

				MiscUtils.TraceMsg("({0}) Creating results HDR image", this.Name);
				// Three 32-bit samples per pixel. The result takes its buffer from
				// PBuffer.GetNewRef(hdrBuf), while hdrBuf itself is disposed in the finally block.
				PhotoImage result = new PhotoImage(w, h, 3, 32, EImageFormatType.EHDR, EPhotoImageType.EHDRImage);
				result.PixelDimensions = minMaxAverage;
				//setting the image buffer of the result
				result.ImageBuffer = PBuffer.GetNewRef(hdrBuf);
				// Rotates only raw portrait input that was not flipped on load, then swaps width
				// and height to match.
				if (!FlipRawsOnLoad && (InputPhoto.IsRaw && (InputPhoto.Flip == 5 || InputPhoto.Flip == 6)))
				{
					result.ImageBuffer = InteropWrapper.GetRotatedHdr(result, InputPhoto.Flip == 5 ? 270 : 90);
					result.Size = new System.Drawing.Size(result.Height, result.Width);
				}
				// Each optional stage restarts progress at 0 with its own range.
				if (ReduceChromaticAberrations)
				{
					MiscUtils.TraceMsg("({0}) Removing CA", this.Name);
					progress = 0;
					ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, progress, ReduceCASteps);
					result.ReduceCA(32);
					progress += ReduceCASteps;
					ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, progress, ReduceCASteps);
				}

				if (ReduceNoise == ENoiseReductionType.EWavelets)
				{
					MiscUtils.TraceMsg("({0}) Reducing noise", this.Name);
					progress = 0;
					ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, progress, DenoiseMergedImageSteps);

                    // Strength comes from the "GenerateHDR" combination settings, not from
                    // NoiseReductionStrength.
                    result.ReduceNoise1(RegistryAccess.CombinationSettings.GetNoiseReductionStrength("GenerateHDR"));

					progress += DenoiseMergedImageSteps;
					ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, progress, DenoiseMergedImageSteps);

				}

				// Generate HDR result
				MiscUtils.TraceMsg("({0}) Finalizing HDR image", this.Name);
				// The native merge or deghost fills minMaxAverage as minimum, maximum, then
				// average.
				result.PixelMin = minMaxAverage[0];
				result.PixelMax = minMaxAverage[1];
				result.PixelAverage = minMaxAverage[2];
				result.SetHdrPixelDimensions();

				result.SetHdrHistogram();

				result.BitsPerSample = 32;

				result.DPI = dpi;
				result.Orientation = orientation;
				result.ExifBuffer = exifBuffer;
				result.GpsBuffer = gpsBuffer;
				result.IccProfile = profileBuffer;
				result.ProfileLen = profileLen;
				result.IptcBuffer = iptcBuffer;
				result.XmpData = xmpDataBuffer;
				result.LensInfo = lensInfo;
				result.IptcLen = ipctLen;
				result.KeywordAdded = 0;

				// A null name leaves result.FileName unchanged.
				string fileNameWithoutExtension = GetSetOutputFileName();
				if (fileNameWithoutExtension != null)
					result.FileName = result.FilePath + fileNameWithoutExtension;
				MiscUtils.TraceMsg("({0}) Photo '{1}' created", this.Name, result.FileName);

				OutputPhoto = result;
				MiscUtils.TraceMsg("({0}) Done processing photo", this.Name);
			}
			catch (System.OutOfMemoryException memEx)
			{
				MiscUtils.TraceMsg("({0}) Out of memory processing photo", this.Name);
				throw memEx;
			}
			catch (Exception e)
			{
				MiscUtils.TraceMsg("({0}) Exception processing photo: {1}", Name, e);
				throw;
			}
			finally
			{
				// Runs on every exit, including the cancel return and every rethrown exception.
				if (hdrBuf != null)
					hdrBuf.Dispose();
			}
		}
	}
}
