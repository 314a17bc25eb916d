/*
 * Runs a batch on a background thread. Run walks InputImages in slices sized by
 * NumberOfImagesInSet and hands each slice to ProcessSet. A failed set only sets LastReturnCode,
 * and the next set still runs. ProcessSet either blends with Adjust, or makes an HDR (merged by
 * HdrGenerator, or the single file as it is) and, for each entry from GetSettings, tone maps or
 * fuses it. Every result then goes through FinishAndSave. The folder lists are guarded by a lock
 * on populatedFolders. stopRequested is checked between steps, and StopProcessing also stops the
 * process that is running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Quarevel.Misc;
using Quarevel.Utils;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing.Batch
{
	/// <summary>
	/// Runs a batch: each set of InputImages (NumberOfImagesInSet photos at a time) is merged to
	/// HDR, saved if asked, then tone mapped or fused with each preset (or with the settings of the
	/// batch preview), finished (resize, contrast, sharpening) and saved in OutputPath. A single
	/// file is tone mapped as it is. With BlendHSAdjust the sets are fused with the Adjust method
	/// instead, as the blending does when the images do not fit in memory.
	/// </summary>
	public class BatchProcessor : IProcess
	{
		/// <summary>
		/// Picks the case in GetOutputName; set numbers there count from 1 with at least two
		/// digits, and NamingSuffix is added in every case.
		/// </summary>
		public enum ENamingType
		{
			/// <summary>"Set01" followed by the method.</summary>
			None,
			/// <summary>The names of the photos of the set, combined.</summary>
			FileName,
			/// <summary>The name of the first photo of the set.</summary>
			RootFileName,
			/// <summary>"Set01_" before the combined names.</summary>
			SetNumber,
			/// <summary>"01_" before the combined names.</summary>
			ShortenedSetNumber,
			/// <summary>"_Set01" after the combined names.</summary>
			FileName_SetNumber_Appendix,
			/// <summary>"_01" after the combined names.</summary>
			FileNameShortenedSetNumberAppendix,
			/// <summary>The folder of the set, then its number.</summary>
			FolderName,
		}

		/// <summary>
		/// Added to the name only with ENamingType.None, and only when BlendHSAdjust is on.
		/// </summary>
		private const string AdjustTag = "Adjust";

		private Thread batchThread;
		/// <summary>
		/// Written by StopProcessing from the caller's thread and read by the batch thread;
		/// volatile makes the batch thread see the change.
		/// </summary>
		private volatile bool stopRequested;
		/// <summary>
		/// The process now running, kept so StopProcessing can stop it too; Run clears it after
		/// each set.
		/// </summary>
		private PhotoProcessor currentProcess;
		private ProgressNotifier progressMeter;
		/// <summary>
		/// Folders at least one file was saved in; the list is also the lock for usedFolders.
		/// </summary>
		private List<string> populatedFolders = new List<string>();
		/// <summary>
		/// Every folder a set was aimed at, whether or not anything was saved there.
		/// </summary>
		private List<string> usedFolders = new List<string>();
		/// <summary>
		/// Each finished LDR output with its format, kept for CropToSmallest; touched only by the
		/// batch thread.
		/// </summary>
		private List<KeyValuePair<string, EImageFormatType>> savedLdrFiles = new List<KeyValuePair<string, EImageFormatType>>();

		public BatchProcessor()
		{
			LdrSaveType = EImageFormatType.Jpeg;
			LdrBits = 8;
			JpegQuality = 95;
			HdrSaveType = EImageFormatType.RadianceHdr;
			NamingType = ENamingType.FileName;
			NamingSuffix = string.Empty;
			AlignmentType = EAlignmentType.Translation;
		}

		#region Events

		/// <summary>
		/// Carries log text (Info) and the names of saved files (Link).
		/// </summary>
		public event QuarevelEvents.BatchProgressHandler BatchProgressing;
		/// <summary>
		/// Reports the 0-based index of the set about to start and the set count, and at the end
		/// the count twice.
		/// </summary>
		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedGlobally;
		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedLocally;
		public event QuarevelEvents.BatchFinishedHandler BatchFinished;

		#endregion

		#region Inputs and options

		/// <summary>All the photos of the batch, set after set.</summary>
		public string[] InputImages { get; set; }

		/// <summary>The number of photos of each set, in the order of InputImages.</summary>
		public int[] NumberOfImagesInSet { get; set; }

		/// <summary>
		/// The set stops after the HDR is saved, with no tone mapping, fusion or finishing.
		/// </summary>
		public bool GenerateHdrOnly { get; set; }
		public HdrSettings HdrGenerationSettings { get; set; }
		public bool SaveCustomSettings { get; set; }

		/// <summary>The presets each set is processed with.</summary>
		public List<CustomSettings> InputPresets { get; set; }

		/// <summary>The settings of each set from the batch preview; they win over InputPresets.</summary>
		public List<XmpSettings> InputSettings { get; set; }

		public bool AlignImages { get; set; }
		public EAlignmentType AlignmentType { get; set; }
		public float AlignmentMaxShiftProportion { get; set; }
		public bool NoCrop { get; set; }
		public bool SaveAlignedOutput { get; set; }
		public bool ApplySmallestCropToAllImages { get; set; }

		public EImageFormatType LdrSaveType { get; set; }
		public int LdrBits { get; set; }
		public int JpegQuality { get; set; }
		public EImageFormatType HdrSaveType { get; set; }
		public bool DeleteHdr { get; set; }

		public ENamingType NamingType { get; set; }
		public string NamingSuffix { get; set; }
		public string OutputPath { get; set; }

		/// <summary>OutputPath is a folder name inside the folder of each set.</summary>
		public bool OutputRelativeToSource { get; set; }

		public int ResizeShortEdge { get; set; }
		public int ResizeLongEdge { get; set; }

		/// <summary>The short edge follows the aspect ratio of the photo instead of ResizeShortEdge.</summary>
		public bool ResizeShortEdgeProportionally { get; set; }

		public int SharpenAmount { get; set; }
		public float SharpenRadius { get; set; }
		public int SharpenThreshold { get; set; }

		public int ContrastHighlights { get; set; }
		public int ContrastLights { get; set; }
		public int ContrastShadows { get; set; }
		public int ContrastDarks { get; set; }

		/// <summary>Fuse the sets with the Adjust method and the Adjust values below.</summary>
		public bool BlendHSAdjust { get; set; }
		public float AdjustBlendingPoint { get; set; }
		public float AdjustAccentuation { get; set; }
		public float AdjustSaturation { get; set; }
		public float AdjustShadows { get; set; }
		public float AdjustWhite { get; set; }
		public float AdjustBlack { get; set; }
		public float AdjustMidtone { get; set; }
		public int AdjustIs360 { get; set; }

		/// <summary>Text shown with the progress instead of that of the running process.</summary>
		public string OverrideMessage { get; set; }

		#endregion

		#region Results

		/// <summary>0 after a run without error, else the error code of the failed set (-4: out of memory).</summary>
		public int LastReturnCode { get; private set; }

		public string[] PopulatedOutputFolders
		{
			// The copy is made under the lock, so callers on other threads get a fixed snapshot.
			get { lock (populatedFolders) return populatedFolders.ToArray(); }
		}

		public string[] UnpopulatedOutputFolders
		{
			get
			{
				lock (populatedFolders)
					return usedFolders.FindAll(folder => !populatedFolders.Contains(folder)).ToArray();
			}
		}

		public ProgressNotifier ProgressMeter
		{
			get
			{
				// A notifier is created on first use when none was given.
				if (progressMeter == null)
					progressMeter = new ProgressNotifier();
				return progressMeter;
			}
			set { progressMeter = value; }
		}

		#endregion

		#region Run

		public void StartBatch()
		{
			StartProcess(null);
		}

		public void StopBatch()
		{
			StopProcessing();
		}

		public void StartProcess(ProcessingDoneHandler callBack)
		{
			// The flag is cleared before the new thread starts, so an earlier stop does not cancel
			// this run. The background thread does not keep the program running.
			stopRequested = false;
			batchThread = new Thread(() => Run(callBack));
			batchThread.IsBackground = true;
			batchThread.Start();
		}

		public void StopProcessing()
		{
			stopRequested = true;
			// A local copy is taken because the batch thread may clear currentProcess between the
			// check and the call.
			PhotoProcessor process = currentProcess;
			if (process != null)
				process.StopProcessing();
		}

		private void Run(ProcessingDoneHandler callBack)
		{
			LastReturnCode = 0;
			lock (populatedFolders)
			{
				populatedFolders.Clear();
				usedFolders.Clear();
			}
			savedLdrFiles.Clear();
			// The lists are emptied first, so results of an earlier run are not mixed in.
			ProgressMeter.StartProgress();

			int setCount = NumberOfImagesInSet == null ? 0 : NumberOfImagesInSet.Length;
			int first = 0;
			for (int set = 0; set < setCount && !stopRequested; set++)
			{
				int count = NumberOfImagesInSet[set];
				// A bad count ends the whole batch, not just this set: with 7 photos and sets {3,
				// 3, 3}, the third set needs up to 9, so the batch stops after two.
				if (count <= 0 || first + count > InputImages.Length)
					break;
				string[] files = new string[count];
				Array.Copy(InputImages, first, files, 0, count);
				first += count;

				if (BatchProgressedGlobally != null)
					BatchProgressedGlobally(set, setCount);
				Log(string.Format("Set {0} of {1}: {2}", set + 1, setCount, string.Join(", ", Array.ConvertAll(files, Path.GetFileName))));
				try
				{
					ProcessSet(set, files);
				}
				catch (Exception e)
				{
					Quarevel.Misc.Exceptions.ProcessException processError = e as Quarevel.Misc.Exceptions.ProcessException;
					// Out of memory gives -4, a ProcessException its own code, and anything else
					// -1, a stop caught from Run included. A later successful set does not reset
					// the code.
					LastReturnCode = e is OutOfMemoryException ? -4 : processError != null ? processError.ErrorCode : -1;
					MiscUtils.TraceMsg("Batch set {0} failed:\n{1}", set + 1, e);
					Log(string.Format("Set {0} failed: {1}", set + 1, e.Message));
				}
				currentProcess = null;
			}

			// Runs only after all sets, and not after a stop.
			if (!stopRequested && ApplySmallestCropToAllImages)
				CropToSmallest();

			if (BatchProgressedGlobally != null)
				BatchProgressedGlobally(setCount, setCount);
			ProgressMeter.StopProgress();
			if (BatchFinished != null)
				BatchFinished(stopRequested);
			// A stop wins over everything else. Only a negative code means error, so a
			// ProcessException with a positive code still reports success.
			if (callBack != null)
				callBack(this, stopRequested ? EProcessDoneState.Cancelled :
					LastReturnCode < 0 ? EProcessDoneState.Error : EProcessDoneState.Success);
		}

		private void ProcessSet(int set, string[] files)
		{
			string folder = OutputRelativeToSource ?
				Path.Combine(Path.GetDirectoryName(files[0]), OutputPath) : OutputPath;
			lock (populatedFolders)
				if (!usedFolders.Contains(folder))
					usedFolders.Add(folder);
			string name = GetOutputName(set, files);

			// The Adjust path loads the photos itself, makes no HDR and ignores the presets.
			if (BlendHSAdjust)
			{
				Blender blender = new Blender(EBlendingType.Adjust);
				blender.CurrentSettings.AdjustBlendingPoint = AdjustBlendingPoint;
				blender.CurrentSettings.AdjustAccentuation = AdjustAccentuation;
				blender.CurrentSettings.AdjustColorSaturation = AdjustSaturation;
				blender.CurrentSettings.AdjustShadows = AdjustShadows;
				blender.CurrentSettings.AdjustWhiteClip = AdjustWhite;
				blender.CurrentSettings.AdjustBlackClip = AdjustBlack;
				blender.CurrentSettings.AdjustMidtone = AdjustMidtone;
				blender.CurrentSettings.Is360 = AdjustIs360 != 0;
				blender.InputPhotos = OpenPhotos(files);
				SetAlignment(blender);
				blender.LoadImagesRequired = true;
				Run(blender);
				FinishAndSave(blender, folder, name);
				return;
			}

			HdrGenerator generator = null;
			PhotoImage hdr = null;
			try
			{
				// A single file is opened as it is, with no generator, so it can be tone mapped
				// but not fused.
				if (files.Length == 1)
					hdr = new PhotoImage(files[0]);
				else
				{
					generator = CreateGenerator(files);
					Run(generator);
					hdr = generator.OutputPhoto;
					if (SaveAlignedOutput)
						SaveAlignedPhotos(generator, folder, name);
				}

				// The HDR is saved only when it is 32-bit, and only if it is kept or is the only
				// output wanted. A single 8- or 16-bit photo is never saved here.
				if (hdr.BitsPerSample == 32 && (!DeleteHdr || GenerateHdrOnly))
				{
					// FileName is set first because Save writes to the photo's own file name.
					hdr.FileName = Path.Combine(folder, name + Extension(HdrSaveType));
					Save(hdr, HdrSaveType, folder);
				}
				if (GenerateHdrOnly)
					return;

				List<KeyValuePair<string, XmpSettings>> allSettings = GetSettings(set);
				foreach (KeyValuePair<string, XmpSettings> settings in allSettings)
				{
					if (stopRequested)
						return;
					// The preset name is added only when there are several settings; the preview
					// settings carry an empty name.
					string outName = allSettings.Count > 1 ? name + "_" + settings.Key : name;
					if (IsToneMapping(settings.Value))
						ToneMap(hdr, generator, settings.Value, folder, outName);
					else if (generator != null)
						Fuse(generator, settings.Value, folder, outName);
					else
						Log(string.Format("{0}: a single photo cannot be fused.", settings.Key));
				}
			}
			finally
			{
				// The generator is told to free its output as well, which covers hdr; without a
				// generator the photo opened here is freed directly.
				if (generator != null)
				{
					generator.DisposeInput = generator.DisposeOutput = true;
					generator.Dispose();
				}
				else if (hdr != null)
					hdr.Dispose();
			}
		}

		private HdrGenerator CreateGenerator(string[] files)
		{
			HdrGenerator generator = new HdrGenerator();
			generator.Name = "Batch HdrGenerator";
			generator.InputPhotos = OpenPhotos(files);
			// Keeps the merged HDR alive after the generator runs, for the tone mapping and the
			// save that follow.
			generator.DisposeOutput = false;
			HdrSettings hdrSettings = HdrGenerationSettings;
			if (hdrSettings != null)
			{
				generator.ApplySettings(hdrSettings);
				// With deghosting off the type is forced to None; a mask file is used only with
				// the Selective type.
				generator.GhostingType = hdrSettings.DeghostingEnabled ? hdrSettings.GhostingType : EGhostingType.None;
				generator.GhostingStrength = hdrSettings.DeghostingStrength;
				if (hdrSettings.GhostingType == EGhostingType.Selective)
					generator.GhostingMaskFile = hdrSettings.GhostingMaskFile;
				// ForceEvSpacing 2 always spaces the exposures; 1 does so only when no exposure
				// data was found.
				if (hdrSettings.ForceEvSpacing == 2 ||
					(hdrSettings.ForceEvSpacing == 1 && generator.ExifMissing() == EExposureInfo.NoExposureData))
				{
					// Exposures spaced by the default EV, in the order of the files, the middle one at 0.
					float[] delta = new float[files.Length];
					for (int i = 0; i < delta.Length; i++)
						delta[i] = (float)Math.Pow(2.0, hdrSettings.DefaultEV * (i - (delta.Length - 1) / 2f));
					generator.SetDelta(delta);
				}
				if (generator.DoUnghost)
					generator.GhostingBasePhotoIndex = ClosestExposure(generator, hdrSettings.DeghostingBaseExposure);
			}
			SetAlignment(generator);
			generator.AlignmentCrop = !NoCrop;
			// The exposures are kept after the merge for the fusion and the blending.
			generator.DisposeBufferOnDisk = false;
			return generator;
		}

		private void SetAlignment(PhotoProcessor process)
		{
			process.AlignImages = AlignImages;
			if (AlignImages)
			{
				process.AlignmentType = AlignmentType;
				// A zero or negative proportion leaves the process's own maximum shift as it is.
				if (AlignmentMaxShiftProportion > 0)
					process.AligmentMaxShiftProportion = AlignmentMaxShiftProportion;
			}
		}

		/// <summary>Index of the photo whose EV, relative to the middle one, is closest to ev.</summary>
		private static int ClosestExposure(PhotoProcessor process, float ev)
		{
			float[] evs = RelativeEVs(process);
			return InteropPM.getIndexClosestEv(evs.Length, ev, evs);
		}

		/// <summary>The EV of each photo (in the order of InputPhotos) relative to the middle one.</summary>
		private static float[] RelativeEVs(PhotoProcessor process)
		{
			float[] evs = new float[process.NbImages];
			// Each ordered exposure names the photo it belongs to, so evs ends up in photo order
			// whatever order the exposures are listed in.
			foreach (Dictionary<string, object> exposure in process.GetOrderedExpsoures())
				evs[(int)exposure[PhotoProcessor.KeyIndexOrderedEV]] = Convert.ToSingle(exposure[PhotoProcessor.KeyDisplayedEV]);
			return evs;
		}

		/// <summary>The settings to process a set with, each with the name that tells its output apart.</summary>
		private List<KeyValuePair<string, XmpSettings>> GetSettings(int set)
		{
			List<KeyValuePair<string, XmpSettings>> result = new List<KeyValuePair<string, XmpSettings>>();
			// Preview settings for this set replace every preset. Otherwise each preset gives one
			// entry. A preset with no settings gets defaults for its method number: tone mapping
			// below Adjust, blending from Adjust on.
			if (InputSettings != null && set < InputSettings.Count && InputSettings[set] != null)
				result.Add(new KeyValuePair<string, XmpSettings>(string.Empty, InputSettings[set]));
			else if (InputPresets != null)
				foreach (CustomSettings preset in InputPresets)
				{
					XmpSettings settings = preset.Settings;
					if (settings == null)
					{
						settings = preset.ProcessingMethod < (int)EBlendingType.Adjust ?
							(XmpSettings)new ToneMappingSettings((EToneMappingMethod)preset.ProcessingMethod) :
							new BlendingSettings((EBlendingType)preset.ProcessingMethod);
						settings.SetDefault();
					}
					result.Add(new KeyValuePair<string, XmpSettings>(
						string.Join("_", (preset.Name ?? string.Empty).Split(Path.GetInvalidFileNameChars())), settings));
				}
			return result;
		}

		/// <summary>Tone-mapping settings, or settings of a method number below the fusion methods.</summary>
		private static bool IsToneMapping(XmpSettings settings)
		{
			// Any settings that are not BlendingSettings count as tone mapping when their method
			// number is below Adjust.
			return settings is ToneMappingSettings ||
				(!(settings is BlendingSettings) && settings.MethodNumber < (int)EBlendingType.Adjust);
		}

		private void ToneMap(PhotoImage hdr, HdrGenerator generator, XmpSettings settings, string folder, string name)
		{
			ToneMappingSettings tmSettings = settings as ToneMappingSettings;
			ToneMapper mapper = new ToneMapper(tmSettings != null ? tmSettings.Method : (EToneMappingMethod)settings.MethodNumber,
				hdr.DocumentType);
			mapper.ApplySettings(settings);
			mapper.InputPhoto = hdr;
			// The HDR is owned by ProcessSet and is freed there after every setting has used it.
			mapper.DisposeInput = false;
			mapper.IsPreview = false;
			// The exposures are handed over only when the generator kept them in its shared buffer
			// and the method needs them.
			if (generator != null && generator.HasGlobalBuffer && mapper.NeedsBlending)
			{
				mapper.BlendingSourceImages = generator.InputPhotosBuffer;
				mapper.BpsSourcePhotos = generator.bpsIn;
				mapper.RelativeEV = RelativeEVs(generator);
			}
			Run(mapper);
			FinishAndSave(mapper, folder, name);
		}

		private void Fuse(HdrGenerator generator, XmpSettings settings, string folder, string name)
		{
			// Fusion needs the exposures the generator kept; without them the setting is logged
			// and skipped.
			if (!generator.HasGlobalBuffer)
			{
				Log(string.Format("{0}: the exposures are no more at hand for the fusion.", name));
				return;
			}
			BlendingSettings blendingSettings = settings as BlendingSettings;
			Blender blender = new Blender(blendingSettings != null ? blendingSettings.BlendingType : (EBlendingType)settings.MethodNumber);
			blender.ApplySettings(settings);
			PhotoImage[] photos = new PhotoImage[generator.NbImages];
			for (int i = 0; i < photos.Length; i++)
			{
				// The photos carry only size, file name and Exif; the pixels come from the
				// generator's shared buffer set below, so nothing is loaded again.
				photos[i] = new PhotoImage(generator.w, generator.h, generator.spp, generator.bpsIn);
				photos[i].FileName = generator.InputPhotos[i].FileName;
				photos[i].ExifBuffer = generator.InputPhotos[i].ExifBuffer;
			}
			blender.InputPhotos = photos;
			blender.LoadImagesRequired = false;
			blender.AlignImages = false;
			blender.CheckIntegrity();
			// The blender gets the buffer through GetNewRef rather than the generator's own field,
			// and alignment is off because the exposures are already aligned.
			blender.InputPhotosBuffer = generator.InputPhotosBuffer.GetNewRef();
			blender.SetDelta(generator.GetDelta());
			blender.RelativeEV = RelativeEVs(generator);
			blender.GhostMask = PBuffer.GetNewRef(generator.GhostMask);
			blender.IndexFixedExpo = generator.IndexFixedExpo;
			blender.ProfileBuffer = generator.ProfileBuffer;
			blender.profileLen = generator.profileLen;
			if (generator.OutputPhoto != null)
				blender.DynamicRange = (long)generator.OutputPhoto.DynamicRange;
			Run(blender);
			FinishAndSave(blender, folder, name);
		}

		/// <summary>Runs a process of the batch, its progress reported as the local progress.</summary>
		private void Run(PhotoProcessor process)
		{
			ProgressNotifier local = new ProgressNotifier();
			// Each process gets its own notifier. It feeds the local event and the batch meter,
			// and OverrideMessage replaces the process's text when it is set.
			local.NotifyProgress += delegate(string text, int progress, int total)
			{
				if (BatchProgressedLocally != null)
					BatchProgressedLocally(progress, total);
				ProgressMeter.SetProgress(OverrideMessage ?? text, progress, total);
			};
			process.ProgressMeter = local;
			// The process is recorded before the stop check, so a stop that comes during
			// ExecuteProcess can reach it. A stop already requested throws, and Run's loop catches
			// it for the set.
			currentProcess = process;
			if (stopRequested)
				throw new OperationCanceledException();
			process.ExecuteProcess();
			// A process that ends without an image counts as a failed set.
			if (process.OutputPhoto == null)
				throw new Quarevel.Misc.Exceptions.QuarevelException(string.Format("{0} gave no image.", process.Name));
		}

		#endregion

		#region Output

		/// <summary>Resizes, sharpens and contrasts the result of process, then saves it.</summary>
		private void FinishAndSave(PhotoProcessor process, string folder, string name)
		{
			XmpSettings settings = process.BaseSettings;
			PhotoImage result = process.OutputPhoto;
			try
			{
				// A resize needs a long edge and either a short edge or the proportional option.
				if (ResizeLongEdge > 0 && (ResizeShortEdge > 0 || ResizeShortEdgeProportionally))
					result.Resize(GetResizedSize(result.Size));

				if (SharpenAmount > 0 || ContrastHighlights != 0 || ContrastLights != 0 || ContrastShadows != 0 || ContrastDarks != 0)
				{
					using (PostProcessor finisher = new PostProcessor())
					{
						finisher.CurrentSettings.SetDefault();
						finisher.CurrentSettings.SharpenAmount = SharpenAmount;
						finisher.CurrentSettings.SharpenRadius = SharpenRadius;
						finisher.CurrentSettings.SharpenThreshold = SharpenThreshold;
						finisher.CurrentSettings.Lut16 = GetContrastLut();
						finisher.InputPhoto = result;
						finisher.DisposeInput = false;
						finisher.LoadImagesRequired = false;
						finisher.IsPreview = true;
						finisher.ExecuteProcess();
						// From here on the finisher's output, not the process's, is reduced and
						// saved.
						result = finisher.OutputPhoto;
					}
				}

				// Reduced only when 8 bits are asked and the image is 16-bit; other depths are
				// saved as they are.
				if (LdrBits == 8 && result.BitsPerSample == 16)
					result.ReduceBitDepth();
				if (SaveCustomSettings)
					QuarevelLib.InsertXmpData(settings.MethodNumber, settings.GetParams(), result);

				result.FileName = Path.Combine(folder, name + Extension(LdrSaveType));
				Save(result, LdrSaveType, folder);
				savedLdrFiles.Add(new KeyValuePair<string, EImageFormatType>(result.FileName, LdrSaveType));
			}
			finally
			{
				// A tone mapper's input is the HDR owned by ProcessSet, so it is kept. The inputs
				// of the other processes, and every output, are freed here even when saving
				// failed.
				process.DisposeInput = process is ToneMapper ? false : true;
				process.DisposeOutput = true;
				process.Dispose();
			}
		}

		/// <summary>The size of a photo resized to the long edge asked, with the short edge asked or kept in proportion.</summary>
		private Size GetResizedSize(Size size)
		{
			// A square photo counts as landscape.
			bool landscape = size.Width >= size.Height;
			int longEdge = ResizeLongEdge;
			// With 6000 x 4000 and a long edge of 3000, the short edge is round(3000 x 4000 /
			// 6000) = 2000, giving 3000 x 2000; a 4000 x 6000 photo gives 2000 x 3000.
			int shortEdge = ResizeShortEdgeProportionally ?
				(int)Math.Round((double)longEdge * Math.Min(size.Width, size.Height) / Math.Max(size.Width, size.Height)) :
				ResizeShortEdge;
			return landscape ? new Size(longEdge, shortEdge) : new Size(shortEdge, longEdge);
		}

		private ushort[] GetContrastLut()
		{
			return ContrastLut(ContrastHighlights, ContrastLights, ContrastShadows, ContrastDarks);
		}

		/// <summary>The contrast curve of four contrast values (percent), as the finishing touch builds it.</summary>
		internal static ushort[] ContrastLut(float highlights, float lights, float shadows, float darks)
		{
			// Percent becomes a fraction, and shadows and darks change sign: highlights 20 gives
			// 0.2, shadows 20 gives -0.2.
			float[] values = { highlights / 100f, lights / 100f, -shadows / 100f, -darks / 100f };
			int[] lut = new int[(int)InteropPMStructs.IDim.MAXLUMd];
			InteropPM.get_contrast_lut(values, lut);
			ushort[] lut16 = new ushort[lut.Length];
			for (int i = 0; i < lut.Length; i++)
				lut16[i] = (ushort)lut[i];
			return lut16;
		}

		private void Save(PhotoImage photo, EImageFormatType format, string folder)
		{
			// CreateDirectory does nothing when the folder exists. The folder is marked as
			// populated only after a successful save.
			Directory.CreateDirectory(folder);
			bool saved = format == EImageFormatType.Jpeg ? photo.SaveAsJpeg(JpegQuality) : photo.Save(format);
			if (!saved)
				throw new Quarevel.Misc.Exceptions.QuarevelException(string.Format("{0} could not be saved.", photo.FileName));
			lock (populatedFolders)
				if (!populatedFolders.Contains(folder))
					populatedFolders.Add(folder);
			if (BatchProgressing != null)
				BatchProgressing(photo.FileName, ELoggingType.Link);
		}

		/// <summary>Saves each aligned exposure of the set as a TIFF.</summary>
		private void SaveAlignedPhotos(HdrGenerator generator, string folder, string name)
		{
			if (!generator.HasGlobalBuffer)
				return;
			// Each exposure fills w x h x spp x bytes in the shared buffer, one after another, so
			// exposure i starts at i x frame.
			int bytes = generator.bpsIn >> 3;
			long frame = (long)generator.w * generator.h * generator.spp * bytes;
			for (int i = 0; i < generator.NbImages; i++)
			{
				using (PhotoImage aligned = new PhotoImage(generator.w, generator.h, generator.spp, generator.bpsIn))
				{
					PBuffer buffer = MemoryManager.AllocMem((long)aligned.RowStride * aligned.Height * bytes, false);
					InteropPM.CopyMem(generator.InputPhotosBuffer, i * frame, frame, buffer, 0);
					// The frame is copied packed; FillRowStride then lays the rows out at the
					// padded stride the buffer was sized for.
					QuarevelLib.FillRowStride(aligned.Width, aligned.Height, aligned.SamplesPerPixel, aligned.BitsPerSample, buffer);
					aligned.ImageBuffer = buffer;
					aligned.ExifBuffer = generator.InputPhotos[i].ExifBuffer;
					aligned.IccProfile = generator.ProfileBuffer;
					aligned.ProfileLen = generator.profileLen;
					aligned.FileName = Path.Combine(folder, string.Format("{0}_aligned{1:D2}.tif", name, i + 1));
					Save(aligned, EImageFormatType.Tiff, folder);
				}
			}
		}

		/// <summary>Crops every photo saved by the batch to the smallest of them, about its centre.</summary>
		private void CropToSmallest()
		{
			// Width and height are kept apart, so 3000 x 2000 and 2990 x 2010 give 2990 x 2000, a
			// size neither photo has.
			Size smallest = Size.Empty;
			foreach (KeyValuePair<string, EImageFormatType> file in savedLdrFiles)
				using (PhotoImage photo = new PhotoImage(file.Key, false))
				{
					if (smallest.Width == 0 || photo.Width < smallest.Width)
						smallest.Width = photo.Width;
					if (smallest.Height == 0 || photo.Height < smallest.Height)
						smallest.Height = photo.Height;
				}
			foreach (KeyValuePair<string, EImageFormatType> file in savedLdrFiles)
			{
				using (PhotoImage photo = new PhotoImage(file.Key))
				{
					// Files already at that size are not written again.
					if (photo.Size == smallest)
						continue;
					// The excess is split evenly: 3000 wide cropped to 2990 starts at x = 5.
					Rectangle centre = new Rectangle((photo.Width - smallest.Width) / 2, (photo.Height - smallest.Height) / 2,
						smallest.Width, smallest.Height);
					PBuffer cropped = InteropWrapper.GetCroppedImage(photo, centre);
					photo.Size = smallest;
					photo.ImageBuffer = cropped;
					// The cropped photo is written over its own file, in the format it was first
					// saved in.
					Save(photo, file.Value, Path.GetDirectoryName(file.Key));
				}
			}
		}

		/// <summary>The name of the outputs of a set, without extension.</summary>
		private string GetOutputName(int set, string[] files)
		{
			// A copy of the array is passed, so the caller's files array is not handed on.
			string combined = PhotoProcessor.GetCombinedFileNameFromLong((string[])files.Clone());
			// Set index 0 gives "01" and index 99 gives "100".
			string number = string.Format("{0:D2}", set + 1);
			string name;
			switch (NamingType)
			{
				case ENamingType.None:
					name = "Set" + number + (BlendHSAdjust ? AdjustTag : string.Empty);
					break;
				case ENamingType.RootFileName:
					name = FileUtils.GetFileWithoutExt(files[0], false);
					break;
				case ENamingType.SetNumber:
					name = "Set" + number + "_" + combined;
					break;
				case ENamingType.ShortenedSetNumber:
					name = number + "_" + combined;
					break;
				case ENamingType.FileName_SetNumber_Appendix:
					name = combined + "_Set" + number;
					break;
				case ENamingType.FileNameShortenedSetNumberAppendix:
					name = combined + "_" + number;
					break;
				case ENamingType.FolderName:
					name = FileUtils.GetImmediateFolderName(Path.GetDirectoryName(files[0])) + "_" + number;
					break;
				default:
					name = combined;
					break;
			}
			return name + (NamingSuffix ?? string.Empty);
		}

		private static PhotoImage[] OpenPhotos(string[] files)
		{
			// Every photo of the set is opened the same way, with false passed to PhotoImage.
			return Array.ConvertAll(files, file => new PhotoImage(file, false));
		}

		/// <summary>HdrHdr16 is written as a half-float DNG, the 16-bit HDR file the program writes.</summary>
		internal static string Extension(EImageFormatType format)
		{
			// Formats not listed here get ".tif".
			switch (format)
			{
				case EImageFormatType.Jpeg: return ".jpg";
				case EImageFormatType.Png: return ".png";
				case EImageFormatType.Dng:
				case EImageFormatType.DngHdr:
				case EImageFormatType.HdrHdr16: return ".dng";
				case EImageFormatType.Exr: return ".exr";
				case EImageFormatType.RadianceHdr: return ".hdr";
				default: return ".tif";
			}
		}

		/// <summary>
		/// Log text goes out on BatchProgressing as Info; with no handler it is dropped.
		/// </summary>
		private void Log(string message)
		{
			if (BatchProgressing != null)
				BatchProgressing(message, ELoggingType.Info);
		}

		#endregion
	}
}
