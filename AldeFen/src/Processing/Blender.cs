using System;
using System.Collections;
using System.IO;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using AldeFen.Processing.Settings;
using static Quarevel.Misc.InteropPMStructs;

namespace AldeFen.Processing
{
	/// <summary>
	/// Fuses the bracketed exposures of InputPhotos (stacked in InputPhotosBuffer) into one 8 or
	/// 16-bit photo with the fusion method of its settings, blends it with an exposure when the
	/// blending sliders ask for it, and renders each brush or lasso selection with its own
	/// settings inside the selection.
	/// </summary>
	public class Blender : RenderingProcessor
	{
		private ENoiseReductionType reduceNoise = ENoiseReductionType.None;
		private bool reduceChromaticAberrations;

		public Blender(EBlendingType blendingType)
		{
			Name = "Blender";
			settings = new BlendingSettings(blendingType);
			useGlobalBuffer = true;
		}

		public Blender() : this(EBlendingType.Realistic)
		{
		}

		#region Properties

		public BlendingSettings CurrentSettings
		{
			get { return settings as BlendingSettings; }
		}

		/// <summary>
		/// The fusion method. Changing it starts from the settings of the new method, keeping the
		/// alignment choices.
		/// </summary>
		public EBlendingType BlendingType
		{
			get { return CurrentSettings.BlendingType; }
			set
			{
				if (value == BlendingType)
					return;
				XmpSettings previous = settings;
				settings = new BlendingSettings(value);
				settings.AlignImages = previous.AlignImages;
				settings.AlignmentType = previous.AlignmentType;
				settings.AlignmentCrop = previous.AlignmentCrop;
				settings.AlignmentMaxShiftProportion = previous.AlignmentMaxShiftProportion;
				settings.AllowDifferentSize = previous.AllowDifferentSize;
			}
		}

		public override string MethodName
		{
			get { return LocalText.GetMethodName(BlendingType); }
		}

		/// <summary>Dynamic range (brightest over median) of the HDR made from the exposures.</summary>
		public long DynamicRange { get; set; }

		/// <summary>Noise reduction: of the exposures before the fusion, or of the result (NewPostProcessing).</summary>
		public override ENoiseReductionType ReduceNoise
		{
			get { return reduceNoise; }
			set { reduceNoise = value; }
		}

		public override bool ReduceChromaticAberrations
		{
			get { return reduceChromaticAberrations; }
			set { reduceChromaticAberrations = value; }
		}

		#endregion

		/// <summary>Applies the properties of another processor, as its Properties gives them.</summary>
		public void ApplySettings(Hashtable properties)
		{
			Properties = properties;
		}

		protected override void ProcessPhoto()
		{
			PBuffer images = InputPhotosBuffer;
			bpsOut = (IsPreview || bpsIn == 8) ? 8 : 16;
			ProgressMeter.SetProgress(MethodName, 0, 100);

			dim_param_struct dim = ToneMapper.GetDimParam(w, h, spp, bpsIn, bpsOut, NumberOfProcessorsToUse, true);
			float[] fusionParam = GetEngineParams(CurrentSettings);
			PBuffer map = ToneMapper.GetLocalAdjustmentMap(w, h, HasSelectiveAdjustment, LocalAdjustmentMap, SelectionParametersList);
			bool blend = ToneMapper.NeedsBlendingFor(CurrentSettings, HasSelectiveAdjustment, SelectionParametersList);
			PBuffer core = null;
			PBuffer result = null;
			try
			{
				result = GetCoreRender(dim, () => Fuse(images, dim, fusionParam));
				if (map != null)
					core = MemoryManager.ClonePBuffer(result);
				if (blend)
					Blend(images, dim, fusionParam, result);

				// Inside each selection, the image fused with the selection's settings.
				for (int k = 0; map != null && k < SelectionParametersList.Count; k++)
				{
					BlendingSettings local = new BlendingSettings(CurrentSettings);
					ToneMapper.AddSelection(local, SelectionParametersList[k]);
					float[] localParam = GetEngineParams(local);
					using (PBuffer layer = InteropPM.has_same_hdr_settings((int)BlendingType, fusionParam, localParam) == 1 ?
						MemoryManager.ClonePBuffer(core) : Fuse(images, dim, localParam))
					{
						if (blend)
							Blend(images, dim, localParam, layer);
						ToneMapper.Composite(map, k + 1, layer, result, dim);
					}
				}

				// The exposures are stacked in RGB order; a photo is in BGR order.
				InteropPM.BgrToRgb(w, h, dim.rowStrideOut, spp, bpsOut, result);
				PhotoImage output = ToneMapper.CreateOutputPhoto(InputPhoto, w, h, spp, bpsOut, result,
					exifBuffer, profileBuffer, profileLen, settings);
				result = null;
				string fileName = GetSetOutputFileName();
				if (fileName != null)
					output.FileName = Path.Combine(InputPhoto.FilePath, fileName);
				if (ReduceChromaticAberrations)
					output.ReduceCA();
				if (ReduceNoise == ENoiseReductionType.NewPostProcessing)
					output.ReduceNoise();
				OutputPhoto = output;
			}
			finally
			{
				if (result != null)
					result.Dispose();
				if (core != null)
					core.Dispose();
			}
			ProgressMeter.SetProgress(MethodName, 100, 100);
		}

		/// <summary>Runs the fusion operation of the method.</summary>
		private PBuffer Fuse(PBuffer images, dim_param_struct dim, float[] fusionParam)
		{
			int k = NbImages;
			int nbProc = dim.nbProc;
			PBuffer result = MemoryManager.AllocMem((long)dim.rowStrideOut * dim.height * (dim.bpsOut >> 3), false);
			int ret;
			switch (BlendingType)
			{
				case EBlendingType.Average:
					ret = InteropPM.Average(nbProc, fusionParam, null, 0, k, dim, images, result, 0);
					break;
				case EBlendingType.TwoImages:
					using (PBuffer pair = GetTwoImages(images, dim))
						ret = InteropPM.HS2images(nbProc, fusionParam, null, 0, 2, dim, pair, result, 0);
					break;
				case EBlendingType.Intensive:
					using (PBuffer work = AllocFusionWork(dim))
						ret = InteropPM.HSIntensive(nbProc, fusionParam, null, 0, k, dim, work, 0, images, result, 0);
					break;
				case EBlendingType.Auto:
					using (PBuffer work = AllocFusionWork(dim))
						ret = InteropPM.HSAuto(k, dim.width, dim.height, dim.rowStrideOut, 0, dim.bpsIn, dim.bpsOut, dim.spp,
							work, 0, images, result, 0);
					break;
				case EBlendingType.Realistic:
					{
						// The exposures are fused neutrally at their own depth, then the realistic
						// pass takes the highlights back from the darkest one with the sliders.
						dim_param_struct fusedDim = dim;
						fusedDim.rowStrideOut = dim.width * dim.spp;
						fusedDim.bpsOut = dim.bpsIn;
						long frame = (long)dim.width * dim.spp * dim.height * (dim.bpsIn >> 3);
						using (PBuffer fused = MemoryManager.AllocMem(frame, false))
						{
							ret = Fusion5(images, fusedDim, new float[] { 50f, 0f, 0f }, fused);
							if (ret >= 0)
							{
								optim_param_struct optim = ToneMapper.GetOptimParam(nbProc, (int)BlendingType);
								long darkOffset = DarkestImage(images, dim) * frame;
								ret = IsLoupe && !NonLoupeImageSize.IsEmpty ?
									InteropPM.pm_combi_realistic_loupe(optim, fusionParam, dim.width, dim.height, NonLoupeImageSize.Width,
										NonLoupeImageSize.Height, dim.rowStrideOut, 0, dim.spp, dim.bpsIn, dim.bpsOut, 8, fused, images,
										darkOffset, result, HandleCallBack) :
									InteropPM.pm_combi_realistic(optim, fusionParam, dim.width, dim.height, dim.rowStrideOut, 0, dim.spp,
										dim.bpsIn, dim.bpsOut, 8, fused, images, darkOffset, result, HandleCallBack);
							}
						}
						break;
					}
				default:
					ret = Fusion5(images, dim, fusionParam, result);
					break;
			}
			return Checked(ret, result);
		}

		private int Fusion5(PBuffer images, dim_param_struct dim, float[] fusionParam, PBuffer result)
		{
			IntPtr[] workLength = new IntPtr[1];
			InteropPM.mem4fusion((int)BlendingType, NbImages, dim, 8, 16, workLength);
			float[] exposures = new float[NbImages];
			for (int i = 0; i < exposures.Length; i++)
				exposures[i] = (float)Math.Pow(2.0, i < RelativeEV.Length ? RelativeEV[i] : 0f);
			// Without EXIF, the dynamic range of the merged HDR spread over the exposures.
			float evSpacing = DynamicRange > 1 && NbImages > 1 ? (float)(Math.Log(DynamicRange, 2) / (NbImages - 1)) : 0f;
			using (PBuffer work = MemoryManager.AllocMem(workLength[0].ToInt64(), false))
				return InteropPM.pm_fusion5(ToneMapper.GetOptimParam(dim.nbProc, (int)BlendingType), HandleCallBack, fusionParam,
					null, 0, NbImages, dim, 8, 16, CurrentSettings.Is360 ? 1 : 0, evSpacing, exposures, work, 0,
					images, IndexFixedExpo, GhostMask, workLength[0].ToInt64(), result, 0);
		}

		private PBuffer AllocFusionWork(dim_param_struct dim)
		{
			IntPtr[] workLength = new IntPtr[1];
			InteropPM.mem4fusion((int)BlendingType, NbImages, dim, 8, 16, workLength);
			return MemoryManager.AllocMem(workLength[0].ToInt64(), false);
		}

		/// <summary>Index of the exposure with the lowest median.</summary>
		private int DarkestImage(PBuffer images, dim_param_struct dim)
		{
			int[] medians = new int[NbImages];
			InteropPM.ImageMedian(NbImages, dim.width, dim.height, dim.rowStrideIn, dim.spp, dim.bpsIn, images, medians);
			int darkest = 0;
			for (int i = 1; i < medians.Length; i++)
				if (medians[i] < medians[darkest])
					darkest = i;
			return darkest;
		}

		/// <summary>The two exposures the settings choose, one after the other.</summary>
		private PBuffer GetTwoImages(PBuffer images, dim_param_struct dim)
		{
			long frame = (long)dim.rowStrideIn * dim.height * (dim.bpsIn >> 3);
			PBuffer pair = MemoryManager.AllocMem(frame * 2, false);
			int[] chosen = { CurrentSettings.TwoImagesIndexImage1, CurrentSettings.TwoImagesIndexImage2 };
			for (int i = 0; i < 2; i++)
				InteropPM.CopyMem(images, Math.Max(0, Math.Min(NbImages - 1, chosen[i])) * frame, frame, pair, i * frame);
			return pair;
		}

		/// <summary>
		/// The parameter array of the fusion operations, from the named values of the settings,
		/// whose sliders the operations read at other slots and on other scales: slots 0 to 19 are
		/// filled here (the fusions: 0 strength 0..100, 6 brightness, 13 saturation -100..100;
		/// Adjust also: 1 blending point, 2 shadows, 4 white point, 5 black point, 8 midtone;
		/// Intensive: 0 strength, 1 saturation, 2 radius in thousandths of the longer side;
		/// Realistic: 0 highlight recovery 0..100, 1 contrast, 2 shadows, 3 saturation), 12 the temperature
		/// -100..100; the colours and blending stay at 20 and on.
		/// </summary>
		private float[] GetEngineParams(BlendingSettings settings)
		{
			float[] p = settings.GetParams();
			Array.Clear(p, 0, 20);
			Func<string, float> v = key => Convert.ToSingle(settings[key] ?? 0f);
			float saturation = v("GlobalSaturation") * 10f;
			switch (settings.BlendingType)
			{
				case EBlendingType.Adjust:
					p[0] = (v("AdjustAccentuation") + 10f) * 5f;
					p[1] = v("AdjustBlendingPoint");
					p[2] = v("AdjustShadows");
					p[4] = v("AdjustWhiteClip");
					p[5] = v("AdjustBlackClip");
					p[8] = v("AdjustMidtone");
					saturation = Math.Max(-100f, Math.Min(100f, saturation + v("AdjustColorSaturation") * 10f));
					break;
				case EBlendingType.Realistic:
					p[0] = (v("RealisticHighlights") + 10f) * 5f;
					p[1] = (v("RealisticStrength") - 5f) * 2f;
					p[2] = v("RealisticShadows");
					p[3] = saturation;
					break;
				case EBlendingType.Intensive:
					// The radius is in pixels of the source photo.
					float sourceSide = Math.Max(w, h) / PreviewToSourceRatio;
					p[0] = v("IntensiveStrength") * 10f;
					p[1] = saturation;
					p[2] = Math.Max(1f, Math.Min(100f, v("IntensiveRadius") * 1000f / sourceSide));
					break;
				default:
					p[0] = 50f;
					break;
			}
			p[6] = v("GlobalBrightness");
			p[12] = v("GlobalTemperature") * 10f;
			if (settings.BlendingType != EBlendingType.Realistic && settings.BlendingType != EBlendingType.Intensive)
				p[13] = saturation;
			return p;
		}

		private void Blend(PBuffer images, dim_param_struct dim, float[] param, PBuffer target)
		{
			int ret = InteropPM.pm_blend(dim.nbProc, dim, NbImages, param, RelativeEV, null, images, target);
			if (ret < 0)
				throw new ProcessException(ret);
		}
	}
}
