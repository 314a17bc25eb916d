/*
 * Prepares the preview-scale processors for the settings controller and the full-resolution inputs
 * for the 100% crop view. A downscaled copy of the model image feeds a single-threaded preset tone
 * mapper. When exposure fusion is allowed, two preset blenders (thumbnail size and 192-pixel size)
 * also read 8-bit image planes from the batch bracketed set or from InputGenerator. InitMappers
 * builds one tone mapper per tone-mapping method and, with fusion, one blender per fusion method
 * plus cropBlender; CropToFusion needs that cropBlender, so InitMappers must run with fusion
 * allowed first. presetMapper and presetBlender are built once and reused, while
 * presetBlenderSmall gets new inputs on every call.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;
using AldeFen;
using Quarevel.Forms;
using Quarevel.Forms.Utils;
using ZaltaNix;
using Quarevel.Utils;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Forms.ToneMapping;

namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
		#region Init

		/// <summary>
		/// Picks a thumbnail size whose average side is near 200 pixels, then builds the preset
		/// processors at that size. presetMapper and presetBlender are configured only when still
		/// null. presetBlenderSmall's inputs are replaced on every call.
		/// </summary>
		void CalculateThumbnailsForPresets()
		{
			// The batch path is taken only when batch processing is on and a current batch image
			// exists.
			bool processAsBatch = ProcessAsBatch && curBatchImage != null;

			// Integer division, so a fractional ratio is truncated before it reaches
			// GetBasePreviewSize.
			int roundings = minRatioToOriginal / convertSizeTypeToRatio( this.previewSizeType );
			Size szPrevThumb1st = AldeFen.QuarevelLib.GetBasePreviewSize(modelImage.Size, roundings);

			int w = szPrevThumb1st.Width, h = szPrevThumb1st.Height;
			int spp = modelImage.SamplesPerPixel;
            // The image count is the bracketed set's count in batch mode with results, the
            // generator's count otherwise, and 1 without fusion. A count of 1 then becomes 0, so
            // the per-image loops and arrays below are empty for a single image; 3 stays 3.
            int numImages = IsExposureFusionAllowed ? ( ( (ProcessAsBatch && BracketController.HasResults) ? BracketController.GetCurrentBracketedSet().NumberOfImages : InputGenerator.NbImages ) ) : 1;
            numImages = numImages == 1 ? 0 : numImages;

            int i;
			int w0 = w, h0 = h;

			int PS_Width, PS_Height;
            int PP_Width = w, PP_Height = h;
            AldeFen.QuarevelLib.LevelForTargetDim(QVDIM2, w, h, ref PP_Width, ref PP_Height);

            // This is floor(log2) of the mean side and caps the halving loop; for example 1200x800
            // gives a mean of 1000 and 9 levels.
            int levels = (int)(Math.Log(((float)(w + h) / 2)) / Math.Log(2));
            int w1 = w0, h1 = h0;
            int wdiv = w0, hdiv = h0;
            
            //calculate for numLevels (fuselv = 0 for all results)
            for (i = 0; i < levels; i++)
            {
                // The size before halving is kept so the loop can step back to it when a halving
                // falls below 200.
                w1 = wdiv;
                h1 = hdiv;
                if(wdiv > 3 && hdiv > 3)
                {
                    // Halving rounds up (601 becomes 301) and is skipped once either side is 3 or
                    // less.
                    wdiv = (wdiv >> 1) + (wdiv % 2);
                    hdiv = (hdiv >> 1) + (hdiv % 2);
                }
                // The loop keeps halving while the average side is above 200 and stops at exactly
                // 200. If a halving drops below 200, it reverts to the previous size. Trace:
                // 1200x800 goes to 600x400 (average 500), then 300x200 (250), then 150x100 (125),
                // which reverts to 300x200. An image whose first halving already falls below 200
                // keeps its original size.
                if ((wdiv + hdiv) / 2 > 200)
                    continue;
                else if ((wdiv + hdiv) / 2 == 200)
                    break;
                else if ((wdiv + hdiv) / 2 <= 200)
                {
                    wdiv = w1;
                    hdiv = h1;
                    break;
                }           
            }
            w = wdiv;
            h = hdiv;
			
			int nBitsSample = modelImage.BitsPerSample;
			// The buffer size is w*h*4 bytes for 32-bit samples. Otherwise it is CalcRowStride
			// rows times height times bytes per sample, for example times 2 for 16-bit.
			int stride = nBitsSample == 32 ? w * h * 4 : QuarevelLib.CalcRowStride( w, spp ) * h * (nBitsSample/8);

			// The preset mapper is created on the first call only, and later calls reuse it with
			// the input it got here.
			if (presetMapper == null)
			{
				// The finally block disposes this local handle after the input photo has taken
				// PBuffer.GetNewRef of it.
				PBuffer previewBigBuffer = MemoryManager.AllocOptimal(stride);
				try
				{
                    // For 32-bit data the source stride is given as Width*spp instead of the
                    // image's RowStride.
                    InteropPM.ExtractBasePreview(nBitsSample, modelImage.Width, modelImage.Height, spp, nBitsSample == 32 ? modelImage.Width * spp : modelImage.RowStride, w, h, 0, modelImage.ImageBuffer, 0, null /*fracOffsetLtRb*/, previewBigBuffer, 0);

    				if( nBitsSample < 32 )
    					QuarevelLib.FillRowStride( w, h, spp, nBitsSample, previewBigBuffer);

					PhotoImage previewResInputImage = new PhotoImage( w, h, spp, nBitsSample );
                    previewResInputImage.ImageBuffer = PBuffer.GetNewRef(previewBigBuffer);
					previewResInputImage.FileName = modelImage.FileName;

                    presetMapper = new ToneMapper(modelImage.DocumentType);
				    presetMapper.DisposeInput = true;
				    presetMapper.DisposeOutput = true;

                    presetMapper.Name = "Preset ToneMapper";
                    presetMapper.NumberOfProcessorsToUse = 1;
				    presetMapper.InputPhoto = previewResInputImage;
				    presetMapper.ProfileBuffer = previewInput.IccProfile;
				    presetMapper.profileLen = previewInput.ProfileLen;
				    // The blending source is set only outside batch mode. It comes from the
				    // generator when RealInputGenerator exists, from a tone-compressed rendering
				    // for HDR documents, and from an 8-bit extraction otherwise.
				    if (!ProcessAsBatch)
				    {
				        if (RealInputGenerator != null)
				        {
				            presetMapper.BlendingSourceImages = generator.GetPreviewBigBuffer(new Size(w, h), true);
				        }
				        else
				        {
				            if (previewInput.DocumentType == EHdrDocumentType.Hdr)
				            {
				                PhotoImage originalTmp = previewResInputImage;
				                PBuffer hdr = MemoryManager.AllocOptimal((long)originalTmp.RowStride*originalTmp.Height);

				                float[] expLut = new float[256];

				                int rowStride = originalTmp.RowStride;
                                InteropWrapper.GetExpLut(expLut);                                

				                float fExposure = 1.0F;
				                float fGamma = 0.45F;
				                // The exposure scales the output white point fraction by
				                // e^-percentileWhitePoint before generateOriginalFromHDR renders
				                // the original from HDR data.
				                float fOutputWhitePoint = (100 - CurrentMapper.CurrentSettings.WhitePoint) / 100;
                                fExposure = fOutputWhitePoint / (float)(Math.Exp(percentileWhitePoint));
				                InteropPM.generateOriginalFromHDR(originalTmp.Width, originalTmp.Height, rowStride, 
				                                                 originalTmp.SamplesPerPixel, expLut, fGamma, fOutputWhitePoint, fExposure, originalTmp.ImageBuffer, hdr);
				                presetMapper.BlendingSourceImages = hdr;
				            }
				            else
				            {
				                // The extraction target is tightly packed at w*spp bytes per row.
				                // The flag argument is 1 only for 16-bit sources.
				                PBuffer extractedBuf = MemoryManager.AllocOptimal((long)(w*spp*h));
				                InteropPM.ExtractBasePreview(nBitsSample, modelImage.Width, modelImage.Height, spp, modelImage.RowStride, w, h, (nBitsSample == 16 ? 1 : 0), modelImage.ImageBuffer, 0, null /*fracOffsetLtRb*/, extractedBuf, 0);

				                // When CalcRowStride differs from the packed width, rows are
				                // copied into a strided buffer and the packed one is disposed. For
				                // example w=301 with spp=3 gives 903 packed bytes per row.
				                if (w*spp != QuarevelLib.CalcRowStride(w, spp))
				                {
				                    PBuffer sourceBG = MemoryManager.AllocOptimal((long)(QuarevelLib.CalcRowStride(w, spp)*h));
                                    InteropPM.copyAndConvertImageRows(w, h, w * spp, QuarevelLib.CalcRowStride(w, spp), spp, 8, 0, extractedBuf, 0, sourceBG, 0);
				                    extractedBuf.Dispose();
				                    extractedBuf = sourceBG;
				                }
				                presetMapper.BlendingSourceImages = extractedBuf;
				            }
				        }
				    }
                    // Every path hands the mapper 8-bit blending sources.
                    presetMapper.BpsSourcePhotos = 8;
                    presetMapper.RelativeEV = relativeEvArr;
				}
				catch (Exception ){}finally{
					previewBigBuffer.Dispose();
				}
				
				// These flags are set after the try block on every construction, marking the
				// mapper as a preview that does not load images itself.
				presetMapper.IsIntegre = false;
				presetMapper.IsPreview = true;
				presetMapper.LoadImagesRequired = false;
				
			}

			if (IsExposureFusionAllowed)
			{
				Size ba = Size.Empty;
				PBuffer bigIm = null;
				// In batch mode the source is a new reference to the bracketed set's big buffer,
				// disposed below. Otherwise it is the generator's low-res buffer, which is not
				// disposed here.
				if (processAsBatch)
				{
					ba = BracketController.GetCurrentBracketedSet().PreviewSize;
					bigIm = BracketController.GetCurrentBigBuffer().GetNewRef();
				}
				else
				{
					ba = InputGenerator.LowResInputPhotosImageSize;
					bigIm = InputGenerator.LowResInputPhotosBuffer;
				}

				PS_Width = ba.Width;
				PS_Height = ba.Height;

                //Small thumnail to calculate preset thumb / histogram
                Size smallSize = QuarevelLib.GetProportionalSize(new Size(PS_Width, PS_Height), 192); //consistent with that used in C code

                int smallWidth = smallSize.Width;
                int smallHeight = smallSize.Height;

				// Image planes are stored back to back and each holds 8-bit packed rows. Plane i
				// starts at i*width*height*spp, so a 640x427 RGB source has planes of 819840
				// bytes.
				PBuffer smallBigIm = MemoryManager.AllocMem((long)smallWidth*smallHeight * spp * numImages);
				for (i = 0; i < numImages; i++)
					InteropPM.pm_downsample(PS_Width, PS_Height, PS_Width*spp, smallWidth, smallHeight, smallWidth * spp, spp, 8, bigIm, i*PS_Width*PS_Height*spp, smallBigIm, i * (smallWidth * smallHeight * spp));

                PBuffer imBig = null;
                int[] tmpFixedExpoIndex = null;
				// imBig is only needed when presetBlender is still null, because an existing
				// blender keeps the buffer it received on its first call.
				if (processAsBatch)
				{
					if (presetBlender == null)
					{
						imBig = MemoryManager.AllocMem((long)w * h * spp * numImages);
						for (i = 0; i < numImages; i++)
							InteropPM.pm_downsample(PS_Width, PS_Height, PS_Width*spp, w, h, w*spp, spp, 8, bigIm, i*PS_Width*PS_Height*spp, imBig, i*w*h*spp);
					}
					bigIm.Dispose();
				}
				else
				{
					if (presetBlender == null)
						imBig = InputGenerator.GetPreviewBigBuffer(new Size(w, h), true);

                    // The buffer above is fetched with the unrotated size. The swap then gives the
                    // blender images and the ghost mask the rotated dimensions.
                    if (InputGenerator.FlipAngle > 0)
                    {
                        int tmp = w;
                        w = h;
                        h = tmp;

                        tmp = smallWidth;
                        smallWidth = smallHeight;
                        smallHeight = tmp;
                    }


                    // The ghost mask holds one bit per pixel per image, so for a 4000x3000 image
                    // each plane is 1,500,000 bytes. The loop stops at an out-of-range
                    // fixed-exposure index, at a mask shorter than expected, or at a downsample
                    // error. Any planes of presetMask after that point are not written.
                    if (InputGenerator.GhostMask != null)
					{
					    var image = modelImage;
					    long wholeMaskLen = InputGenerator.GhostMask.Length;
					    long singleMaskLen = ((long)image.Width * image.Height)/8;
					    long singlePresetMaskLen = (w * h)/8;
						presetMask = MemoryManager.AllocOptimal(singlePresetMaskLen*InputGenerator.NbImages);

				        // The clone gives the blender an array of its own, separate from the
				        // generator's.
				        tmpFixedExpoIndex = (int[]) InputGenerator.IndexFixedExpo.Clone();
				        
                        for (int i1 = 0; i1 < InputGenerator.NbImages; i1++)
						{
                            if (tmpFixedExpoIndex[i1] < 0 || tmpFixedExpoIndex[i1] >= InputGenerator.NbImages)
                                break;

                            if (wholeMaskLen < singleMaskLen * (i1 + 1))
                            {
                                MiscUtils.TraceMsg("inconsistent length at {0}  - ghostMask:  {1}  while  {2}  expected", i1, wholeMaskLen, singleMaskLen * (i1 + 1));
                                break;
                            }
                            var errorResult = InteropPM.downsample_decimate(image.Width, image.Height,
                                                              w, h,
                                                              0, 0,
                                                              1, 1,
                                                              0, 0,
                                                              InputGenerator.GhostMask, i1 * singleMaskLen,
                                                              presetMask, i1 * singlePresetMaskLen);
						    if (errorResult < 0)
						        break; // do not build mask at all

						}

					}
				}

				// The big preset blender is configured once with this call's mask, buffer and
				// fixed-exposure indices.
				if (presetBlender == null)
				{
					presetBlender = new Blender();
                    presetBlender.DisposeOutput = true;
					presetBlender.Name = "Preset Blender";
					presetBlender.NumberOfProcessorsToUse = 1;
	                presetBlender.GhostMask = presetMask;
				    if (tmpFixedExpoIndex != null)
                        presetBlender.IndexFixedExpo = tmpFixedExpoIndex;

					PhotoImage[] imArrBigSmall = new PhotoImage[numImages];
					for (i = 0; i < numImages; i++)
						imArrBigSmall[i] = new PhotoImage(w, h, modelImage.SamplesPerPixel, 8);
					// This ratio maps preview pixels to source pixels, for example 300/6000 =
					// 0.05. It falls back to 1 when the model width is 0.
					float prevToSourceRatio = modelImage.Width > 0 ? (float)w / modelImage.Width : 1;
				    presetBlender.InputPhotos = imArrBigSmall;
					presetBlender.IsIntegre = false;
					presetBlender.LoadImagesRequired = false;
					presetBlender.UseGlobalBuffer = true;
					presetBlender.AlignImages = false;
					presetBlender.InputPhotosBuffer = imBig;
					presetBlender.IsPreview = true;
					presetBlender.PreviewToSourceRatio = prevToSourceRatio;
				    presetBlender.ProfileBuffer = previewInput.IccProfile;
				    presetBlender.profileLen = previewInput.ProfileLen;
					presetBlender.RelativeEV = relativeEvArr;
					presetBlender.SetDelta( InputGenerator.GetDelta() );
				}

				// The small blender object is reused, but its input photos, buffer and ratio below
				// are reassigned on every call. Because it disposes its input, it takes ownership
				// of smallBigIm.
				if (presetBlenderSmall == null)
				{
					presetBlenderSmall = new Blender();
					presetBlenderSmall.DisposeOutput = true;
					presetBlenderSmall.DisposeInput = true;
					presetBlenderSmall.Name = "Preset Blender Small";
					presetBlenderSmall.NumberOfProcessorsToUse = 1;
				}
                
				PhotoImage[] bmArr = new PhotoImage[numImages];
				for (i = 0; i < numImages; i++)
					bmArr[i] = new PhotoImage(smallWidth, smallHeight, spp, 8);
				float prevToSourceRatioS = modelImage.Width > 0 ? (float)smallWidth / modelImage.Width : 1;
				presetBlenderSmall.InputPhotos = bmArr;
				presetBlenderSmall.IsIntegre = false;
				presetBlenderSmall.LoadImagesRequired = false;
				presetBlenderSmall.UseGlobalBuffer = true;
				presetBlenderSmall.AlignImages = false;
				presetBlenderSmall.InputPhotosBuffer = smallBigIm;
				presetBlenderSmall.IsPreview = true;
				presetBlenderSmall.PreviewToSourceRatio = prevToSourceRatioS;
				presetBlenderSmall.SetDelta( InputGenerator.GetDelta() );
			    presetBlenderSmall.ProfileBuffer = previewInput.IccProfile;
			    presetBlenderSmall.profileLen = previewInput.ProfileLen;

			}
		}

		/// <summary>
		/// Returns a new buffer with one crop plane per input image, cut from the full-resolution
		/// input buffer. The buffer is read from disk first when it is not in memory. When the
		/// image is rotated, the source dimensions and the crop origin swap, but the crop size does
		/// not.
		/// </summary>
		PBuffer ExtractCropBuff(Rectangle cropRect)
		{
            if (!InputGenerator.HasGlobalBuffer)
		           InputGenerator.ReadBigBufferFromDisk();

			int srcWidth = modelImage.Width;	//this is wrt to full size image
			int srcHeight = modelImage.Height;
            
			int crWidth = cropRect.Width;
            int cropHeight = cropRect.Height;


            if (InputGenerator.FlipAngle > 0)
            {
                srcWidth = modelImage.Height;
                srcHeight = modelImage.Width;

                // The crop origin is transposed to match the swapped source width and height.
                cropRect.Location = new Point(cropRect.Y, cropRect.X);
            }

            int offsetX = cropRect.X;
            int offsetY = cropRect.Y;

   	        int spp = modelImage.SamplesPerPixel;
			int srcStride = srcWidth * spp;
			
			int stride = QuarevelLib.CalcRowStride(cropRect.Width, spp);
			int bps = InputGenerator.bpsIn;
			
            // The allocation is the crop row stride times crop height times image count. For
            // example, a 600x400 RGB crop of 3 images needs 720,000 bytes at a stride of 1800.
            var cropBig = MemoryManager.AllocMem((long)stride * cropRect.Height * InputGenerator.NbImages);

		    PBuffer inPhotos = InputGenerator.InputPhotosBuffer;
			InteropPM.extract_crop( InputGenerator.NbImages, srcWidth, srcHeight, spp, srcStride, bps, crWidth, cropHeight, offsetX, offsetY, inPhotos, cropBig );

			return cropBig;
		}

		PBuffer ExtractCropMask( Rectangle cropRect )
		{
			int srcWidth = modelImage.Width;		//this is wrt to full size image
			int srcHeight = modelImage.Height;
			
			int cropWidth = cropRect.Width;
			int cropHeight = cropRect.Height;
			int offsetX = cropRect.X;
			int offsetY = cropRect.Y;
		
			PBuffer ghostMask = InputGenerator.GhostMask;
			if( ghostMask == null )
				return null;

			// The allocation covers every image's crop bits, and every mask plane the ghost mask
			// holds (one per fixed exposure) is extracted at 1 bit per sample. The buffer is freed
			// if extraction throws, so the caller gets either a result or an exception.
			PBuffer ghostCropMask = MemoryManager.AllocOptimal(((long)cropWidth * cropHeight) / 8 * InputGenerator.NbImages);
			try{

				// The plane count is the mask length divided by the bytes per full-size plane,
				// rounded up. For example, 4000x3001 gives 1,500,375 bytes per plane, and a
				// 4,501,125-byte mask gives 3 planes. The source is read as 1 sample of 1 bit with
				// a stride of srcWidth.
				InteropPM.extract_crop( (int)(ghostMask.Length / (((long)srcWidth * srcHeight + 7) / 8)), srcWidth, srcHeight, 1, srcWidth, 1, cropWidth, cropHeight, offsetX, offsetY, ghostMask, ghostCropMask );

				return ghostCropMask;
			}catch( Exception ){
				ghostCropMask.Dispose();
				throw;
			}
		}
		

		/// <summary>
		/// Asks the preview form for its local adjustment map resized to full-image dimensions and
		/// cut to this rectangle.
		/// </summary>
		PBuffer ExtractCropLocalAdjustmentMap( Rectangle cropRect )
		{
			int srcWidth = modelImage.Width;		//this is wrt to full size image
			int srcHeight = modelImage.Height;
			
			int cropWidth = cropRect.Width;
			int cropHeight = cropRect.Height;
			int offsetX = cropRect.X;
			int offsetY = cropRect.Y;
			
			return previewForm.GetResizedLocalAdjustmentMap( srcWidth, srcHeight, new Rectangle( offsetX, offsetY, cropWidth, cropHeight ) );
		}
		
		// function CropToFusion() is used with real (full sized) images for Exposure Fusion
		public void CropToFusion( Rectangle cropRect, XmpSettings props )
		{
			// The crop size is forced to the crop blender's input photo size, so only the location
			// of the given rectangle is used. The extracted planes then match the images the
			// blender processes.
			cropRect.Size = cropBlender.InputPhoto.Size;

   			PBuffer cropBuffer = ExtractCropBuff(cropRect);
            
    		cropBlender.InputPhotosBuffer = cropBuffer;
			// A new ghost crop is extracted on every call. It is null when the generator has no
			// ghost mask.
			cropBlender.GhostMask = ExtractCropMask( cropRect );
            cropBlender.IndexFixedExpo = InputGenerator.IndexFixedExpo;
			cropBlender.NonLoupeImageSize = new Size(modelImage.Width, modelImage.Height);
            cropBlender.RelativeEV = relativeEvArr;

			
			bool hasSelectiveAdjustment = previewForm.HasSelectiveAdjustment;
			cropBlender.HasSelectiveAdjustment = hasSelectiveAdjustment;
			
			if( hasSelectiveAdjustment )
			{
				// The previous map is disposed before it is replaced, because each call extracts a
				// new one.
				if( cropBlender.LocalAdjustmentMap != null )
					cropBlender.LocalAdjustmentMap.Dispose();
				cropBlender.LocalAdjustmentMap = ExtractCropLocalAdjustmentMap( cropRect );
				
				cropBlender.SelectionParametersList = previewForm.SelectionParametersList;
			}
			else
			{
				// Without selective adjustment, both the map and the parameters are cleared so
				// that stale data from an earlier crop is not applied.
				cropBlender.LocalAdjustmentMap = null;
				cropBlender.SelectionParametersList = null;
			}
		   
           // The configured crop blender goes to the 100% crop form together with the rectangle
           // and the XMP settings.
           crop100Form.CropToFusion(cropRect, props, cropBlender);
		}
		#endregion
		#region Preview Handlers (screen, viewport, zoom)
		/// <summary>
		/// Every rectangle is reported as needing a loupe refresh; the argument is not examined.
		/// </summary>
		private bool ShouldRefreshLoupe(RectangleF rect)
		{
			return true;
		}
		#endregion
		#region Utilities

		/// <summary>
		/// Fills settingsList with one entry per method, numbered by mth: tone mappers first, then
		/// fusion blenders. Each entry is an ArrayList holding that processor's Properties node.
		/// NumMethods must be at least the tone-mapping count plus, with fusion, the fusion count,
		/// or the indexing below throws.
		/// </summary>
		void InitMappers()
		{
			int mth = 0;
			mappers = new ToneMapper[this.ToneMappingMethods.Length];
            settingsList = new ArrayList[NumMethods];

			ArrayList arr = null;
			for (int i = 0; i < this.ToneMappingMethods.Length; i++)
			{
				arr = new ArrayList();
				mappers[i] = new ToneMapper(this.ToneMappingMethods[i], modelImage.DocumentType);

				// The order of settings is: automation settings when the method matches, recorded
				// as initialSettings; otherwise sticky previous settings checked by
				// CheckPresetBlendingSettings; otherwise defaults. If several methods match,
				// initialSettings holds the last one.
				if (automationHandler != null && automationHandler.ProcessingSettings != null &&
					automationHandler.ProcessingMethod == (int)this.ToneMappingMethods[i])
				{
				
                    mappers[i].CurrentSettings.SetParams(automationHandler.ProcessingSettings);
					initialSettings = mappers[i].CurrentSettings.GetCopy();
				}
				else if (RegistryAccess.UsePreviousSettings)
				{
					mappers[i].CurrentSettings.SetSticky();
					CheckPresetBlendingSettings(mappers[i].CurrentSettings);
				}
				else
				{
					mappers[i].CurrentSettings.SetDefault();
				}

			    mappers[i].DisposeOutput = true;

				// Add this settings node to the configuration
				arr.Add(mappers[i].Properties);

				settingsList[mth] = arr;
				mth++;	//increment settingslist's index
			}
			Size initBaseDefPrevSize = CurrentBasePreviewSize; 
			if (IsExposureFusionAllowed)
			{
                if (InputGenerator.FlipAngle > 0)
                {
                    // For a rotated input the base preview size is recomputed from swapped
                    // dimensions. curRatioToOriginal is truncated to an int here.
                    initBaseDefPrevSize = AldeFen.QuarevelLib.GetBasePreviewSize(new Size(modelImage.Height, modelImage.Width), (int)curRatioToOriginal);
                }

			    // All fusion blenders share this one PhotoImage array and the one
			    // basePreviewInputBuffer fetched below.
			    PhotoImage[] imArrPrev = new PhotoImage[InputGenerator.NbImages];
				for (int i = 0; i < imArrPrev.Length; i++)
                    imArrPrev[i] = new PhotoImage(initBaseDefPrevSize.Width, initBaseDefPrevSize.Height, InputGenerator.spp, 8);

				blenders = new Blender[this.ExposureFusionMethods.Length];

                basePreviewInputBuffer = generator.GetPreviewBigBuffer(initBaseDefPrevSize, true);
				CalcThumbnailsFor2Images();

				float[] delt = InputGenerator.GetDelta();

				for (int i = 0; i < this.ExposureFusionMethods.Length; i++)
				{
					arr = new ArrayList();
				    Blender blender = new Blender(this.ExposureFusionMethods[i]);
					blenders[i] = blender;
                    blender.bpsIn = 8;            
                    blender.InputPhotos = imArrPrev;
                
                    blender.CheckIntegrity();
                    blender.InputPhotosBuffer = basePreviewInputBuffer;
                    blender.LoadImagesRequired = false;
                    blender.UseGlobalBuffer = true;
                    blender.IsIntegre = true;
                    blender.profileLen = InputGenerator.profileLen;
                    blender.ProfileBuffer = InputGenerator.ProfileBuffer;
                    blender.AlignImages = false;
                    blender.IsPreview = true;
                    blender.DisposeOutput = true;
					blender.SetDelta(delt);

					// The fusion blenders follow the same precedence as the tone mappers above.
					if (automationHandler != null && automationHandler.ProcessingSettings != null &&
						automationHandler.ProcessingMethod == (int)this.ExposureFusionMethods[i] )
					{
						
						blender.CurrentSettings.SetParams(automationHandler.ProcessingSettings);
						initialSettings = blender.CurrentSettings.GetCopy();
					}
					else if (RegistryAccess.UsePreviousSettings)
            		{
						blender.CurrentSettings.SetSticky();
						CheckPresetBlendingSettings(blender.CurrentSettings);
            		}
            		else
            		{
						blender.CurrentSettings.SetDefault();
					}
					 
					// Add this settings node to the configuration
					arr.Add(blender.Properties);

					settingsList[mth] = arr;
					mth++; //increment settingslist's index
				}

				// The crop blender gets only its delta and processing flags here. CropToFusion
				// supplies its buffer, mask and maps on each crop.
				cropBlender = new Blender();
                cropBlender.Name = "Crop Blender";
                cropBlender.DisposeOutput = true;

                cropBlender.SetDelta(delt);

				cropBlender.IsIntegre = false;
				cropBlender.LoadImagesRequired = false;
				cropBlender.AlignImages = false;
			}
		}

		/// <summary>
		/// Switches the main window cursor between wait and normal.
		/// </summary>
		void SetWaitingCursor(bool waiting)
		{
			if (waiting)
				MainForm.Instance.SetWaitingCursor();
			else
				MainForm.Instance.SetNormalCursor();
		}

		/// <summary>
		/// Derives zoom limits as counts of 1.2x steps from the fitted display size. Trace for
		/// maximum: a display side of 800 and a model width of 4000, with a cap of 3000, grows
		/// through 960 … 2866.5 to 3439.8 in 8 steps, so the maximum is 7. Trace for minimum: 800
		/// shrinks through 666.7 and 555.6 to 463 in 3 steps, so the minimum is -2. Vertical images
		/// use 0.75 of the height as the target and 0.75 of both caps.
		/// </summary>
		void SetMaxAndMinZoomLevels()
		{
			// The first display size is recorded only once and kept on later calls.
			if (previewFormInitSize.IsEmpty)
				previewFormInitSize = previewForm.DisplayImage.Size;

			Size initPrevFormImageSize = AldeFen.QuarevelLib.GetProportionalSize(modelImage.Size, previewForm.DisplayImage.Size);
			int initDimension = modelImage.IsVertical ? initPrevFormImageSize.Height : initPrevFormImageSize.Width;
			initPreviewDimension = initPrevFormImageSize;

			int initRatio = !modelImage.IsVertical ? modelImage.Width : (int)(0.75f * modelImage.Height);

			int zoom = 0;
			float ratioZoom = 0;
			const float MAXIMUM_DIMENSION = 3000;

			float curMaximumDim = MAXIMUM_DIMENSION;
			if (modelImage.IsVertical)
				curMaximumDim *= 0.75f;

			const float MINIMUM_DIMENSION = 500;

			float curMinimumDim = MINIMUM_DIMENSION;
			if (modelImage.IsVertical)
				curMinimumDim *= 0.75f;

			if (initRatio > initDimension)
			{
				ratioZoom = initDimension;
				while (ratioZoom < initRatio && ratioZoom < curMaximumDim)
				{
					ratioZoom = 1.2f * ratioZoom;
					zoom++;
				}
				previewForm.MaximumZoomLevel = zoom - 1;

			}
			else
			{
				ratioZoom = initDimension;
				while (ratioZoom > initRatio && ratioZoom > curMinimumDim)
				{
					ratioZoom = ratioZoom / 1.2f;
					zoom--;
				}
				// When the image is no larger than the display, the loop counts steps down
				// instead, and the maximum becomes one step above the last count.
				previewForm.MaximumZoomLevel = zoom + 1;
			}

			zoom = 0;
			ratioZoom = initDimension;
			while (ratioZoom > curMinimumDim)
			{
				ratioZoom = ratioZoom / 1.2f;
				zoom--;
			}
			
			previewForm.MinimumZoomLevel = zoom + 1;
		}

        PBuffer GetContrastOptimizerBigBuffer()
        {
            // The cached buffer is rebuilt when it is missing, when the contrast optimizer size
            // has changed, or in batch mode, where it is rebuilt on every call. The old buffer is
            // disposed first.
            if (contrastOptimizerBigBuffer == null || prevContrastOptimizerSize.Width != basePreviewContrastOptimizerW
                || prevContrastOptimizerSize.Height != basePreviewContrastOptimizerH || ProcessAsBatch)
            {
                if (contrastOptimizerBigBuffer != null)
                    contrastOptimizerBigBuffer.Dispose();

                Size optPrevSize = new Size(basePreviewContrastOptimizerW, basePreviewContrastOptimizerH);
                if (ProcessAsBatch)
                {
                    var set = BracketController.GetCurrentBracketedSet();
                    // In batch mode the buffer is resampled from the current bracketed set's
                    // preview planes as 8-bit data.
                    contrastOptimizerBigBuffer = PhotoProcessor.GetPreviewBigBuffer(optPrevSize, set.PreviewSize.Width, set.PreviewSize.Height, set.NumberOfImages, modelImage.SamplesPerPixel, 8, set.PreviewBigBuffer);
                }
                else
                {
                    contrastOptimizerBigBuffer = generator.GetPreviewBigBuffer(optPrevSize, true);
                }

                // The size is recorded so the next call can reuse the buffer while the dimensions
                // stay the same.
                prevContrastOptimizerSize = optPrevSize;
            }

            return contrastOptimizerBigBuffer;
        }
        #endregion
    }
}
