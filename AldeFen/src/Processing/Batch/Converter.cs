using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing.Batch
{
	/// <summary>
	/// Converts each of InputImages on its own into OutputPath, on a thread of its own: tone maps
	/// it into an 8 or 16-bit image with the method whose flag is set (Raw2Ldr, Ldr2Ldr), merges a
	/// raw photo into an HDR image (Raw2Hdr), or takes off the watermark of an image saved by an
	/// unregistered version (Phm2Watermark), which only a registration that allows it permits.
	/// The raw options (white balance, colour space, noise, CA) are those in the registry.
	/// </summary>
	public class Converter
	{
		/// <summary>Shadows, darks, lights and highlights of the contrast presets 1 to 5, as the finishing touch sets them.</summary>
		private static readonly int[][] ContrastPresets =
		{
			new int[] { -15, 0, 0, 10 },
			new int[] { -25, 0, 0, 15 },
			new int[] { -50, 0, 0, 25 },
			new int[] { -75, -25, 25, 50 },
			new int[] { -100, -50, 50, 75 },
		};

		/// <summary>Amount, radius and threshold of the sharpening presets 1 to 3.</summary>
		private static readonly int[][] SharpnessPresets =
		{
			new int[] { 50, 1, 5 },
			new int[] { 100, 2, 5 },
			new int[] { 150, 3, 2 },
		};

		private Thread thread;
		private volatile bool stopRequested;
		private PhotoProcessor currentProcess;
		private readonly List<string> outputImages = new List<string>();
		private string outputPath;

		public Converter()
		{
			ConversionType = EConvertType.Ldr2Ldr;
			OutputImageFormat = EImageFormatType.Jpeg;
			OutputImageBitDepth = 8;
			JpegQuality = 95;
			Suffix = string.Empty;
			IncludeSuffix = true;
		}

		#region Events

		public event QuarevelEvents.BatchProgressHandler BatchProgressing;
		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedGlobally;
		public event QuarevelEvents.BatchProgressNumberHandler BatchProgressedLocally;
		public event QuarevelEvents.BatchFinishedHandler BatchFinished;

		#endregion

		#region Inputs and options

		public EConvertType ConversionType { get; set; }

		public string[] InputImages { get; set; }

		/// <summary>The folder of the results; it is kept with a folder separator at its end.</summary>
		public string OutputPath
		{
			get { return outputPath; }
			set
			{
				outputPath = (string.IsNullOrEmpty(value) || value.EndsWith("\\") || value.EndsWith("/")) ?
					value : value + Path.DirectorySeparatorChar;
			}
		}

		public EImageFormatType OutputImageFormat { get; set; }
		public int OutputImageBitDepth { get; set; }
		public int JpegQuality { get; set; }
		public int ScratchDisk { get; set; }

		/// <summary>No closing line in the log, for a run that another one follows.</summary>
		public bool OmitDoneMessage { get; set; }

		/// <summary>Appended to the names of the results; to an HDR result only with IncludeSuffix.</summary>
		public string Suffix { get; set; }
		public bool IncludeSuffix { get; set; }

		/// <summary>The results are scaled down or up to fit in ResizeTo.</summary>
		public bool Resize { get; set; }
		public Size ResizeTo { get; set; }

		/// <summary>0: none; 1 to 3: sharpen, details, light halo.</summary>
		public int SharpnessPreset { get; set; }

		/// <summary>0: none; 1 to 5: very mild to extreme contrast.</summary>
		public int ContrastPreset { get; set; }

		public bool IsPano { get; set; }

		public bool DetailsEnhance { get; set; }
		public bool ContrastOptimize { get; set; }
		public bool ToneBalance { get; set; }
		public bool ToneCompress { get; set; }
		public ToneMappingSettings DetailsEnhancerSettings { get; set; }
		public ToneMappingSettings ContrastOptimizerSettings { get; set; }
		public ToneMappingSettings ToneBalancerSettings { get; set; }
		public ToneMappingSettings ToneCompressorSettings { get; set; }

		#endregion

		#region Results

		/// <summary>The files the last run wrote.</summary>
		public string[] OutputImages
		{
			get { lock (outputImages) return outputImages.ToArray(); }
		}

		/// <summary>The extension, without dot, of the files OutputImageFormat gives.</summary>
		public string OutputFileExt
		{
			get { return BatchProcessor.Extension(OutputImageFormat).Substring(1); }
		}

		#endregion

		#region Run

		public void StartBatch()
		{
			stopRequested = false;
			thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Start();
		}

		public void StopBatch()
		{
			stopRequested = true;
			PhotoProcessor process = currentProcess;
			if (process != null)
				process.StopProcessing();
		}

		private void Run()
		{
			lock (outputImages)
				outputImages.Clear();
			string[] files = InputImages ?? new string[0];
			if (ConversionType == EConvertType.Phm2Watermark && !RegistrationController.CanRemoveWatermarks)
			{
				Log("Removing the watermark needs a registered version: nothing was converted.");
				files = new string[0];
			}

			int converted = 0;
			for (int i = 0; i < files.Length && !stopRequested; i++)
			{
				if (BatchProgressedGlobally != null)
					BatchProgressedGlobally(i, files.Length);
				Log(string.Format("{0} of {1}: {2}", i + 1, files.Length, FileUtils.GetFileOnly(files[i])));
				try
				{
					string output = ConvertFile(files[i]);
					lock (outputImages)
						outputImages.Add(output);
					converted++;
					if (BatchProgressing != null)
						BatchProgressing(string.Format("<{0}>", new Uri(Path.GetFullPath(output)).AbsoluteUri), ELoggingType.Link);
				}
				catch (Exception e)
				{
					MiscUtils.TraceMsg("Conversion of {0} failed:\n{1}", files[i], e);
					if (!stopRequested)
						Log(string.Format("{0} failed: {1}", FileUtils.GetFileOnly(files[i]), e.Message));
				}
				currentProcess = null;
			}

			if (BatchProgressedGlobally != null)
				BatchProgressedGlobally(files.Length, files.Length);
			if (stopRequested)
				Log("Conversion stopped.");
			else if (!OmitDoneMessage)
				Log(string.Format("Done: {0} of {1} files converted.", converted, files.Length));
			if (BatchFinished != null)
				BatchFinished(stopRequested);
		}

		/// <summary>Converts one file and returns the name of the result.</summary>
		private string ConvertFile(string file)
		{
			Directory.CreateDirectory(OutputPath);
			string name = FileUtils.GetFileWithoutExt(file);
			switch (ConversionType)
			{
				case EConvertType.Raw2Hdr:
					return MergeToHdr(file, name);
				case EConvertType.Phm2Watermark:
					return RemoveWatermark(file, name);
				default:
					return ToneMap(file, name);
			}
		}

		private string ToneMap(string file, string name)
		{
			PhotoImage photo = OpenPhoto(file);
			ToneMapper mapper = null;
			try
			{
				PhotoImage result = photo;
				ToneMappingSettings settings = ChosenSettings;
				// A 32-bit image is only ever written tone mapped: with no method chosen it takes
				// the defaults of the Details Enhancer.
				if (settings != null || photo.IsHdr)
				{
					mapper = new ToneMapper(settings != null ? settings.Method : EToneMappingMethod.DetailsEnhancer, photo.DocumentType);
					if (settings != null)
						mapper.ApplySettings(settings);
					mapper.CurrentSettings.IsPano360 = IsPano;
					mapper.InputPhoto = photo;
					mapper.IsPreview = false;
					mapper.OutputBits = OutputImageBitDepth;
					Run(mapper);
					result = mapper.OutputPhoto;
				}
				else
					result.ApplyUnregisteredWatermark();

				Finish(result);
				if (OutputImageBitDepth == 8 && result.BitsPerSample == 16)
					result.ReduceBitDepth();
				result.FileName = OutputName(name, BatchProcessor.Extension(OutputImageFormat), true);
				Save(result, OutputImageFormat);
				return result.FileName;
			}
			finally
			{
				if (mapper != null)
				{
					mapper.DisposeInput = mapper.DisposeOutput = true;
					mapper.Dispose();
				}
				else
					photo.Dispose();
			}
		}

		private string MergeToHdr(string file, string name)
		{
			HdrGenerator generator = new HdrGenerator();
			try
			{
				generator.Name = "Converter HdrGenerator";
				PhotoImage photo = new PhotoImage(file, false);
				generator.InputPhotos = new PhotoImage[] { photo };
				generator.OutputColorSpace = RegistryAccess.DefaultColorProfile;
				generator.ColorTemperature = RegistryAccess.DefaultWhiteBalance == -2 ?
					RegistryAccess.DefaultWhiteBalanceCustomTemperature : RegistryAccess.DefaultWhiteBalance;
				generator.ReduceNoise = RegistryAccess.RawReduceNoise;
				generator.NoiseReductionStrength = RegistryAccess.RawReduceNoiseStrenth;
				generator.ReduceChromaticAberrations = RegistryAccess.RawCorrectCA;
				generator.LensCorrectionIndex = LensCorrectionIndex(photo);
				Run(generator);
				PhotoImage hdr = generator.OutputPhoto;
				hdr.FileName = OutputName(name, BatchProcessor.Extension(OutputImageFormat), IncludeSuffix);
				Save(hdr, OutputImageFormat);
				return hdr.FileName;
			}
			finally
			{
				generator.DisposeInput = generator.DisposeOutput = true;
				generator.Dispose();
			}
		}

		private string RemoveWatermark(string file, string name)
		{
			using (PhotoImage photo = new PhotoImage(file))
			{
				int ret = InteropPM.RemoveWatermark(photo.Width, photo.Height, photo.RowStride, photo.SamplesPerPixel,
					photo.BitsPerSample, string.Format(@"{0}\pm.dat", RegistryAccess.MainApplicationPath), photo.ImageBuffer);
				if (ret < 0)
					throw new ProcessException(ret);
				EImageFormatType format = photo.ImageFormat == EImageFormatType.Jpeg ? EImageFormatType.Jpeg : EImageFormatType.Tiff;
				photo.FileName = OutputName(name, BatchProcessor.Extension(format), true);
				Save(photo, format);
				return photo.FileName;
			}
		}

		/// <summary>Runs a process, its progress reported as the local progress.</summary>
		private void Run(PhotoProcessor process)
		{
			ProgressNotifier local = new ProgressNotifier();
			local.NotifyProgress += delegate(string text, int progress, int total)
			{
				if (BatchProgressedLocally != null)
					BatchProgressedLocally(progress, total);
			};
			process.ProgressMeter = local;
			currentProcess = process;
			if (stopRequested)
				throw new OperationCanceledException();
			process.ExecuteProcess();
			if (process.OutputPhoto == null)
				throw new QuarevelException(string.Format("{0} gave no image.", process.Name));
		}

		#endregion

		#region Settings and finishing

		/// <summary>The settings of the method whose flag is set, null when none is.</summary>
		private ToneMappingSettings ChosenSettings
		{
			get
			{
				if (DetailsEnhance)
					return DetailsEnhancerSettings;
				if (ContrastOptimize)
					return ContrastOptimizerSettings;
				if (ToneBalance)
					return ToneBalancerSettings;
				if (ToneCompress)
					return ToneCompressorSettings;
				return null;
			}
		}

		/// <summary>A photo to load, a raw one with the first lens correction that fits it when the raw options ask for it.</summary>
		private static PhotoImage OpenPhoto(string file)
		{
			PhotoImage photo = new PhotoImage(file, false);
			photo.LensCorrectionIndex = LensCorrectionIndex(photo);
			photo.LoadBuffer();
			return photo;
		}

		private static int LensCorrectionIndex(PhotoImage photo)
		{
			if (photo.IsRaw && RegistryAccess.CombinationSettings.GetDoLensCorrection("General"))
				foreach (InteropWrapper.LensInfo lens in photo.GetMatchingLenses().Lenses)
					if (lens.IsMatching)
						return lens.CorrectionIndex;
			return -1;
		}

		/// <summary>Resizes, then contrasts and sharpens with the presets chosen.</summary>
		private void Finish(PhotoImage result)
		{
			if (Resize && ResizeTo.Width > 0 && ResizeTo.Height > 0)
			{
				double scale = Math.Min((double)ResizeTo.Width / result.Width, (double)ResizeTo.Height / result.Height);
				result.Resize(new Size(Math.Max(1, (int)Math.Round(result.Width * scale)), Math.Max(1, (int)Math.Round(result.Height * scale))));
			}

			int[] contrast = ContrastPreset > 0 && ContrastPreset <= ContrastPresets.Length ? ContrastPresets[ContrastPreset - 1] : null;
			int[] sharpness = SharpnessPreset > 0 && SharpnessPreset <= SharpnessPresets.Length ? SharpnessPresets[SharpnessPreset - 1] : null;
			if (contrast == null && sharpness == null)
				return;
			using (PostProcessor finisher = new PostProcessor())
			{
				finisher.CurrentSettings.SetDefault();
				if (sharpness != null)
				{
					finisher.CurrentSettings.SharpenAmount = sharpness[0];
					finisher.CurrentSettings.SharpenRadius = sharpness[1];
					finisher.CurrentSettings.SharpenThreshold = sharpness[2];
				}
				if (contrast != null)
					finisher.CurrentSettings.Lut16 = GetContrastLut(contrast);
				finisher.InputPhoto = result;
				finisher.DisposeInput = false;
				finisher.LoadImagesRequired = false;
				finisher.IsPreview = true;
				finisher.ExecuteProcess();
			}
		}

		/// <summary>The contrast curve of a preset, as the finishing touch's curve builds it.</summary>
		private static ushort[] GetContrastLut(int[] preset)
		{
			return BatchProcessor.ContrastLut(preset[3], preset[2], preset[0], preset[1]);
		}

		#endregion

		#region Output

		private string OutputName(string name, string extension, bool withSuffix)
		{
			return Path.Combine(OutputPath, name + (withSuffix ? Suffix : string.Empty) + extension);
		}

		private void Save(PhotoImage photo, EImageFormatType format)
		{
			bool saved;
			switch (format)
			{
				case EImageFormatType.Jpeg:
					saved = photo.SaveAsJpeg(JpegQuality);
					break;
				case EImageFormatType.Png:
					saved = photo.SaveAsTiff();
					break;
				case EImageFormatType.HdrHdr16:
					saved = photo.SaveAsHalfFloatingPointDNG();
					break;
				default:
					saved = photo.Save(format);
					break;
			}
			if (!saved)
				throw new QuarevelException(string.Format("{0} could not be saved.", photo.FileName));
		}

		private void Log(string message)
		{
			if (BatchProgressing != null)
				BatchProgressing(message, ELoggingType.Info);
		}

		#endregion
	}
}
