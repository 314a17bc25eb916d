using System;
using System.Collections.Generic;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using AldeFen.Processing.Settings;
using static Quarevel.Misc.InteropPMStructs;

namespace AldeFen.Processing
{
	/// <summary>
	/// Tone maps one image (a 32-bit HDR, or a 16/8-bit photo) into an 8 or 16-bit photo with the
	/// method of its settings, blends it with a source exposure when the blending sliders ask for
	/// it, and renders each brush or lasso selection with its own settings inside the selection.
	/// </summary>
	public class ToneMapper : RenderingProcessor
	{
		private EHdrDocumentType docType;
		private int bpsSourcePhotos = 8;
		private float percentileWhitePoint;
		private PBuffer basePreviewInputBuffer;

		public ToneMapper(EToneMappingMethod method, EHdrDocumentType docType)
		{
			Name = "ToneMapper";
			this.docType = docType;
			settings = new ToneMappingSettings(method, XmpSettings.ESettingsType.projectBuiltinDefault, docType);
			// The input is always a photo in memory: nothing is read from disk or stacked.
			doLoadImages = false;
		}

		public ToneMapper(EToneMappingMethod method) : this(method, EHdrDocumentType.Hdr)
		{
		}

		/// <summary>A mapper whose method comes with the settings applied later (presets).</summary>
		public ToneMapper(EHdrDocumentType docType) : this(EToneMappingMethod.DetailsEnhancer, docType)
		{
		}

		#region Properties

		public ToneMappingSettings CurrentSettings
		{
			get { return settings as ToneMappingSettings; }
		}

		public EToneMappingMethod Method
		{
			get { return CurrentSettings.Method; }
		}

		public override string MethodName
		{
			get { return LocalText.GetMethodName(Method); }
		}

		/// <summary>
		/// The source exposures (or the original of a single image), one image after the other,
		/// that the result is blended with. The caller keeps ownership.
		/// </summary>
		public PBuffer BlendingSourceImages { get; set; }

		/// <summary>Bits per sample of the images in BlendingSourceImages.</summary>
		public int BpsSourcePhotos
		{
			get { return bpsSourcePhotos; }
			set { bpsSourcePhotos = value; }
		}

		/// <summary>Whether the blending sliders or a selection blend the result with a source exposure.</summary>
		public bool NeedsBlending
		{
			get { return NeedsBlendingFor(CurrentSettings, HasSelectiveAdjustment, SelectionParametersList); }
		}

		/// <summary>The full-sized preview input the preview input was reduced from.</summary>
		public PBuffer BasePreviewInputBuffer
		{
			get { return basePreviewInputBuffer; }
			set
			{
				if (basePreviewInputBuffer != null && !ReferenceEquals(basePreviewInputBuffer, value))
					basePreviewInputBuffer.Dispose();
				basePreviewInputBuffer = value;
			}
		}

		/// <summary>Size of the base preview, the size of BlendingSourceImages in a preview.</summary>
		public int BasePreviewWidth { get; set; }

		public int BasePreviewHeight { get; set; }

		/// <summary>Size the result is reduced to (0 keeps the input size).</summary>
		public int DownsampleWidth { get; set; }

		public int DownsampleHeight { get; set; }

		/// <summary>
		/// Natural log of the input luminance at the 99.5th percentile, the luminance the white
		/// point brings to white (0 for a 16/8-bit input).
		/// </summary>
		public float PercentileWhitePoint
		{
			get { return percentileWhitePoint; }
		}

		/// <summary>Bits per sample of the result; 0 chooses 8 for a preview or an 8-bit input, else 16.</summary>
		public int OutputBits { get; set; }

		#endregion

		protected override void ProcessPhoto()
		{
			PhotoImage input = InputPhoto;
			if (!input.HasBuffer)
				input.LoadBuffer();

			w = input.Width;
			h = input.Height;
			spp = input.SamplesPerPixel;
			bpsIn = input.BitsPerSample;
			bpsOut = OutputBits > 0 ? OutputBits : (IsPreview || bpsIn == 8) ? 8 : 16;
			docType = input.DocumentType;
			if (profileBuffer == null || profileLen == 0)
			{
				profileBuffer = input.IccProfile;
				profileLen = input.ProfileLen;
			}
			ProgressMeter.SetProgress(MethodName, 0, 100);
			percentileWhitePoint = CalcPercentileWhitePoint(input);

			dim_param_struct dim = GetDimParam(w, h, spp, bpsIn, bpsOut);
			float[] tmParam = GetEngineParams(CurrentSettings);
			PBuffer map = GetLocalAdjustmentMap(w, h, HasSelectiveAdjustment, LocalAdjustmentMap, SelectionParametersList);
			PBuffer sources = null;
			PBuffer core = null;
			PBuffer result = null;
			try
			{
				result = GetCoreRender(dim, () => ToneMap(input, dim, tmParam));
				if (map != null)
					core = MemoryManager.ClonePBuffer(result);
				if (BlendingSourceImages != null && NeedsBlending)
					sources = GetBlendingSources(dim);
				if (sources != null)
					Blend(dim, sources, tmParam, result);

				// Inside each selection, the image rendered with the selection's settings.
				for (int k = 0; map != null && k < SelectionParametersList.Count; k++)
				{
					ToneMappingSettings local = new ToneMappingSettings(CurrentSettings);
					AddSelection(local, SelectionParametersList[k]);
					float[] localParam = GetEngineParams(local);
					using (PBuffer layer = InteropPM.has_same_hdr_settings((int)Method, tmParam, localParam) == 1 ?
						MemoryManager.ClonePBuffer(core) : ToneMap(input, dim, localParam))
					{
						if (sources != null)
							Blend(dim, sources, localParam, layer);
						Composite(map, k + 1, layer, result, dim);
					}
				}

				int outW = w, outH = h;
				if (DownsampleWidth > 0 && DownsampleHeight > 0 && (DownsampleWidth != w || DownsampleHeight != h))
				{
					outW = DownsampleWidth;
					outH = DownsampleHeight;
					int outStride = QuarevelLib.CalcRowStride(outW, spp);
					PBuffer reduced = MemoryManager.AllocMem((long)outStride * outH * (bpsOut >> 3), false);
					InteropPM.pm_downsample(w, h, dim.rowStrideOut, outW, outH, outStride, spp, bpsOut, result, 0, reduced, 0);
					result.Dispose();
					result = reduced;
				}

				OutputPhoto = CreateOutputPhoto(input, outW, outH, spp, bpsOut, result, exifBuffer, profileBuffer, profileLen, settings);
				result = null;
			}
			finally
			{
				if (result != null)
					result.Dispose();
				if (core != null)
					core.Dispose();
				if (sources != null && !ReferenceEquals(sources, BlendingSourceImages))
					sources.Dispose();
			}
			ProgressMeter.SetProgress(MethodName, 100, 100);
		}

		public override void Dispose()
		{
			base.Dispose();
			BasePreviewInputBuffer = null;
		}

		#region Rendering

		/// <summary>Runs the tone-mapping operation of the method.</summary>
		private PBuffer ToneMap(PhotoImage input, dim_param_struct dim, float[] tmParam)
		{
			optim_param_struct optim = GetOptimParam(NumberOfProcessorsToUse, (int)Method);
			long outLength = (long)dim.rowStrideOut * dim.height * (dim.bpsOut >> 3);
			PBuffer result = null;
			int ret;
			switch (Method)
			{
				case EToneMappingMethod.ToneCompressor:
					{
						float[] expLut = new float[256];
						InteropWrapper.GetExpLut(expLut);
						float[] pixDim = new float[(int)PreviewData.CntValues];
						if (dim.bpsIn == 32)
							InteropPM.TM2init(dim.width, dim.height, expLut, input.ImageBuffer, pixDim);
						result = MemoryManager.AllocMem(outLength, false);
						ret = InteropPM.ToneMapSimple(dim, tmParam, null, 0, pixDim, expLut, optim, input.ImageBuffer, 0, result, 0);
						break;
					}
				case EToneMappingMethod.ToneBalancer:
					result = MemoryManager.AllocMem(outLength, false);
					using (PBuffer work = MemoryManager.AllocMem((long)dim.width * dim.height * 4, false))
						ret = InteropPM.pm_tm_balancer(dim, optim, (int)OutputColorSpace, tmParam, null, work, input.ImageBuffer, result);
					break;
				case EToneMappingMethod.ContrastOptimizer:
				case EToneMappingMethod.FusionToneMapping:
					{
						IntPtr[] workLength = new IntPtr[1];
						InteropPM.mem4contrast_optimizer(dim.nbProc, dim, workLength);
						result = MemoryManager.AllocMem(outLength, false);
						using (PBuffer work = MemoryManager.AllocMem(workLength[0].ToInt64(), false))
							ret = InteropPM.pm_tm_optimizer(dim, optim, HandleCallBack, tmParam, null, 0, 0, work, 0,
								input.ImageBuffer, 0, workLength[0].ToInt64(), result, 0);
						break;
					}
				default:
					{
						// The enhancer writes its result at the start of its work memory.
						IntPtr[] lenInternal = new IntPtr[1];
						IntPtr[] totalMemNeeded = new IntPtr[1];
						InteropPM.mem4enhancer((int)docType, dim, tmParam, lenInternal, totalMemNeeded);
						result = MemoryManager.AllocMem(Math.Max(outLength, totalMemNeeded[0].ToInt64()), false);
						float[] expLut = new float[256];
						InteropWrapper.GetExpLut(expLut);
						ret = InteropPM.pm_tm_enhancer((int)docType, dim, optim, tmParam, null, 0, new float[(int)PreviewData.CntValues],
							expLut, null, HandleCallBack, input.ImageBuffer, 0, result, 0);
						break;
					}
			}
			return Checked(ret, result);
		}

		/// <summary>
		/// The source images at the size of the result: BlendingSourceImages itself, or a reduced
		/// copy of the base-preview-sized ones; null when their size matches neither. Stacked
		/// exposures have packed rows, a single image padded ones.
		/// </summary>
		private PBuffer GetBlendingSources(dim_param_struct dim)
		{
			PBuffer sources = BlendingSourceImages;
			int count = Math.Max(1, RelativeEV.Length);
			int bytes = bpsSourcePhotos >> 3;
			Func<int, int> strideOf = width => count > 1 ? width * spp : QuarevelLib.CalcRowStride(width, spp);
			// A full-size stack may hold more memory than its images.
			long needed = (long)count * strideOf(dim.width) * dim.height * bytes;
			if (sources.Length == needed || (!IsPreview && sources.Length > needed))
			{
				blendingStride = strideOf(dim.width);
				return sources;
			}
			int sw = BasePreviewWidth, sh = BasePreviewHeight;
			long frame = (long)strideOf(sw) * sh * bytes;
			if (sw <= 0 || sh <= 0 || sources.Length != count * frame)
				return null;
			long outFrame = (long)dim.width * spp * dim.height * bytes;
			PBuffer reduced = MemoryManager.AllocMem(outFrame * count, false);
			for (int i = 0; i < count; i++)
				InteropPM.pm_downsample(sw, sh, strideOf(sw), dim.width, dim.height, dim.width * spp, spp, bpsSourcePhotos,
					sources, i * frame, reduced, i * outFrame);
			blendingStride = dim.width * spp;
			return reduced;
		}

		private int blendingStride;

		/// <summary>
		/// Blends target with a source image. The render is in BGR order, as a single image is;
		/// stacked exposures are in RGB order, so the render is turned to RGB for their blend.
		/// </summary>
		private void Blend(dim_param_struct dim, PBuffer sources, float[] param, PBuffer target)
		{
			dim_param_struct blendDim = dim;
			blendDim.rowStrideIn = blendingStride;
			blendDim.bpsIn = bpsSourcePhotos;
			int count = Math.Max(1, RelativeEV.Length);
			if (count > 1)
				InteropPM.BgrToRgb(dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, target);
			int ret = InteropPM.pm_blend(dim.nbProc, blendDim, count, param, RelativeEV, null, sources, target);
			if (count > 1)
				InteropPM.BgrToRgb(dim.width, dim.height, dim.rowStrideOut, dim.spp, dim.bpsOut, target);
			if (ret < 0)
				throw new ProcessException(ret);
		}

		/// <summary>
		/// The parameter array of the tone-mapping operations, from the named values of the
		/// settings. The operations read their sliders at other slots and on other scales than the
		/// settings lay them out: slots 0 to 19 are filled here (the Details Enhancer: 0 strength
		/// 0..100, 1 lighting -10..10, 2 saturation -100..100 with 0 unchanged, 3 detail, 4 and 5
		/// white and black clip %, 6 gamma, 7 contrast, 8 brightness; the Tone Compressor: 0
		/// brightness, 1 compression 0..100, 4 and 5 clips, 6 gamma, 7 contrast, 13 saturation;
		/// the Tone Balancer and the Contrast Optimizer as the enhancer with the saturation at 13),
		/// 12 the temperature -100..100; the colours and blending stay at 20 and on.
		/// </summary>
		internal static float[] GetEngineParams(ToneMappingSettings settings)
		{
			float[] p = settings.GetParams();
			Array.Clear(p, 0, 20);
			Func<string, float> v = key => Convert.ToSingle(settings[key] ?? 0f);
			switch (settings.Method)
			{
				case EToneMappingMethod.ToneCompressor:
					p[0] = v("GlobalBrightness");
					p[1] = (v("TonalRangeCompression") + 10f) * 5f;
					p[4] = v("WhitePoint");
					p[5] = v("BlackPoint");
					p[6] = 1f;
					p[7] = v("ContrastAdaptation");
					p[13] = v("GlobalSaturation") * 10f;
					break;
				case EToneMappingMethod.ToneBalancer:
				case EToneMappingMethod.ContrastOptimizer:
				case EToneMappingMethod.FusionToneMapping:
					p[0] = v("Strength");
					p[1] = v("LightingEffect");
					p[3] = v("MicroContrast");
					p[6] = 1f;
					p[7] = -v("ToneCompression");
					p[8] = v("GlobalBrightness");
					p[13] = v("GlobalSaturation") * 10f;
					break;
				default:
					// The enhancer's saturation runs 0 (grey) to 100, its default leaving the colours.
					float saturation = v("GlobalSaturation");
					float neutral = DetailsEnhancerDefaults.GlobalSaturation;
					p[0] = v("Strength");
					p[1] = v("LightingSliderMode") == 1f ? v("LightingSmoothing") : (v("LightingAdjustment") - 2f) * 5f;
					p[2] = saturation <= neutral ? (saturation / neutral - 1f) * 100f : (saturation - neutral) / (100f - neutral) * 100f;
					p[3] = Math.Max(-10f, Math.Min(10f, v("DetailContrast") + v("MicroContrast")));
					p[4] = v("WhitePoint");
					p[5] = v("BlackPoint");
					p[6] = v("Gamma") > 0f ? v("Gamma") : 1f;
					p[8] = Math.Max(-10f, Math.Min(10f, v("GlobalBrightness") + v("Luminosity")));
					break;
			}
			p[12] = v("GlobalTemperature") * 10f;
			return p;
		}

		private static readonly ToneMappingSettings DetailsEnhancerDefaults = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);

		#endregion

		#region Shared by the processes that render (tone mapper, blender)

		/// <summary>
		/// The image dimensions of a call, the row strides counted in samples (an RGBE pixel
		/// counting four); a 16/8-bit input has padded rows unless inputFlat is set.
		/// </summary>
		internal static dim_param_struct GetDimParam(int width, int height, int samples, int bitsIn, int bitsOut, int nbProc, bool inputFlat)
		{
			dim_param_struct dim;
			dim.width = width;
			dim.height = height;
			dim.rowStrideIn = bitsIn == 32 ? width * 4 : inputFlat ? width * samples : QuarevelLib.CalcRowStride(width, samples);
			dim.rowStrideOut = QuarevelLib.CalcRowStride(width, samples);
			dim.spp = samples;
			dim.bpsIn = bitsIn;
			dim.bpsOut = bitsOut;
			dim.nbProc = nbProc;
			return dim;
		}

		private dim_param_struct GetDimParam(int width, int height, int samples, int bitsIn, int bitsOut)
		{
			return GetDimParam(width, height, samples, bitsIn, bitsOut, NumberOfProcessorsToUse, false);
		}

		internal static optim_param_struct GetOptimParam(int nbProc, int methodType)
		{
			// No file to read from and no temporary files.
			return new optim_param_struct { nbProc = nbProc, methodType = methodType };
		}

		internal static bool NeedsBlendingFor(SharedProcessingSettings global, bool hasSelectiveAdjustment, List<SharedProcessingSettings> selections)
		{
			if (global.BlendOpacity > 0f)
				return true;
			if (hasSelectiveAdjustment && selections != null)
				foreach (SharedProcessingSettings selection in selections)
					if (selection != null && selection.BlendOpacity > 0f)
						return true;
			return false;
		}

		/// <summary>The local adjustment map when it has selections and one byte a pixel of a width x height image, else null.</summary>
		internal static PBuffer GetLocalAdjustmentMap(int width, int height, bool hasSelectiveAdjustment, PBuffer map,
			List<SharedProcessingSettings> selections)
		{
			if (!hasSelectiveAdjustment || map == null || selections == null || selections.Count == 0)
				return null;
			return map.Length == (long)width * height ? map : null;
		}

		/// <summary>
		/// Adds the colour values of a selection to the global ones of local and takes its
		/// blending values.
		/// </summary>
		internal static void AddSelection(SharedProcessingSettings local, SharedProcessingSettings selection)
		{
			if (selection != null)
			{
				foreach (ESettingsColorNames color in Enum.GetValues(typeof(ESettingsColorNames)))
				{
					if (color == ESettingsColorNames.Unknown)
						continue;
					foreach (SharedProcessingSettings.ESettingColorIndex index in Enum.GetValues(typeof(SharedProcessingSettings.ESettingColorIndex)))
						local.SetGivenColorSettingAtIndex(color, index,
							local.GetGivenColorSettingAtIndex(color, index) + selection.GetGivenColorSettingAtIndex(color, index));
				}
				local.BlendOpacity = selection.BlendOpacity;
				local.BlendRelativeEV = selection.BlendRelativeEV;
				local.BlendWithCustomPhoto = selection.BlendWithCustomPhoto;
			}
		}

		/// <summary>Copies the pixels of layer where the map holds value into target.</summary>
		internal static unsafe void Composite(PBuffer map, int value, PBuffer layer, PBuffer target, dim_param_struct dim)
		{
			int pixelBytes = dim.spp * (dim.bpsOut >> 3);
			long rowBytes = (long)dim.rowStrideOut * (dim.bpsOut >> 3);
			byte* m = (byte*)map.Address;
			byte* src = (byte*)layer.Address;
			byte* dst = (byte*)target.Address;
			for (int y = 0; y < dim.height; y++)
				for (int x = 0; x < dim.width; x++)
				{
					if (m[(long)y * dim.width + x] != value)
						continue;
					long at = y * rowBytes + (long)x * pixelBytes;
					for (int b = 0; b < pixelBytes; b++)
						dst[at + b] = src[at + b];
				}
		}

		/// <summary>The result photo, with the metadata of the input.</summary>
		internal static PhotoImage CreateOutputPhoto(PhotoImage model, int width, int height, int samples, int bits, PBuffer buffer,
			int[] exifBuffer, byte[] profileBuffer, int profileLen, XmpSettings settings)
		{
			PhotoImage result = new PhotoImage(width, height, samples, bits);
			result.ImageBuffer = buffer;
			result.FileName = model.FileName;
			result.DPI = model.DPI;
			result.Orientation = model.Orientation;
			result.ExifBuffer = exifBuffer ?? model.ExifBuffer;
			result.GpsBuffer = model.GpsBuffer;
			result.IccProfile = profileBuffer;
			result.ProfileLen = profileLen;
			result.IptcBuffer = model.IptcBuffer;
			result.IptcLen = model.IptcLen;
			result.XmpData = model.XmpData;
			result.LensInfo = model.LensInfo;
			result.ProcessingMethod = settings.MethodNumber;
			result.ToneMappingSettings = settings.GetParams();
			return result;
		}

		/// <summary>
		/// Natural log of the luminance at the 99.5th percentile of a 32-bit image, from its
		/// histogram; 0 for other images.
		/// </summary>
		private static float CalcPercentileWhitePoint(PhotoImage image)
		{
			if (image.BitsPerSample != 32)
				return 0f;
			if (image.Percentile995th <= 0f)
			{
				image.SetHdrPixelDimensions();
				image.SetHdrHistogram();
			}
			float white = image.Percentile995th;
			return white > 0f ? (float)Math.Log(white) : 0f;
		}

		#endregion
	}
}
