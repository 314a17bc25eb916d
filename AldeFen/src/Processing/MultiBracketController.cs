/*
 * Loads a list of photo files, groups them into bracketed sets, and builds a preview HDR for each
 * set, one set after another, on a background worker. The constructor loads each photo and fills
 * Images2Batch through GetBatchPreviewableSets. StartMultiBracketProcess copies settings from a
 * model generator into a per-set generator and starts DoHdrGeneration. Each set's inputs are
 * downsampled toward 2.7 megapixels and processed, and the result goes into a BracketedSet, which
 * keeps its buffers in temporary files and reloads them on demand into a static cache. Callers
 * walk the results with the index methods, and Dispose frees caches and the temporary folder.
 */
namespace AldeFen.Processing
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.IO;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Security.Cryptography;
	using System.Drawing;
	using System.Drawing.Imaging;

	using Quarevel.Utils;
	using Quarevel.Misc;
	using AldeFen.Processing.Settings;

	public class MultiBracketController : IDisposable
	{
		/// <summary>
		/// Grouping rules used by GetBatchPreviewableSets; the time, count and even-set fields go
		/// unchanged to BracketedSetFinder, with defaults 2, 2, 3, 11 and true.
		/// </summary>
		public class BatchProcessingOptions
		{
			private float maxTimeDifference = 2;
			private float maxTimeDifferenceRAW = 2;
			private int minImages = 3;
			private int maxImages = 11;
			private bool allowEvenSets = true;

			/// <summary>
			/// Above 1 splits photos into fixed-size chunks and 0 puts all photos in one set; any
			/// other value falls through to time-based grouping. Only consulted when the controller
			/// was started with options.
			/// </summary>
			public int NumberOfImagesPerSet
			{
				get;
				set;
			}

			public float MaxTimeDifference
			{
				get { return maxTimeDifference; }
				set { maxTimeDifference = value; }
			}

			public float MaxTimeDifferenceRAW
			{
				get { return maxTimeDifferenceRAW; }
				set { maxTimeDifferenceRAW = value; }
			}

			public int MinImages
			{
				get { return minImages; }
				set { minImages = value; }
			}

			public int MaxImages
			{
				get { return maxImages; }
				set { maxImages = value; }
			}

			public bool AllowEvenSets
			{
				get { return allowEvenSets; }
				set { allowEvenSets = value; }
			}
		}

		/// <summary>
		/// Result of one processed set: the HDR preview and the input big buffer live in temporary
		/// files, and the getters reload them into memory when first read.
		/// </summary>
		public class BracketedSet
		{
			/// <summary>
			/// Shared by all instances: every set whose previews are currently held in memory, so
			/// CleanCachedMemory can free them in one pass. syncRoot guards this set and the cached
			/// fields.
			/// </summary>
			private static HashSet<BracketedSet> cachedSets = new HashSet<BracketedSet>();
			private static object syncRoot = new object();

			private string tempFileFolder;
			private string tempHdrFile;
			private string tempBigBufferFile;
			private PhotoImage cachedHdrPreview;
			private PBuffer cachedPreviewBigBuffer;

			public XmpSettings CurrentSettings
			{
				get;
				set;
			}

			public bool HasBeenLoaded
			{
				get;
				set;
			}

			public Size PreviewSize
			{
				get;
				set;
			}

			public int NumberOfImages
			{
				get;
				set;
			}
			public float[] DeltaT
			{
				get;
				set;
			}

			public PhotoImage HdrPreview
			{
				// The lock is released during the disk read and retaken to publish the loaded
				// image and register this set in cachedSets.
				get
				{
					lock (syncRoot)
					{
						if (cachedHdrPreview != null)
							return cachedHdrPreview;
					}

					if (tempHdrFile == null)
						return null;

					// PreviewSize must already hold the size recorded by the setter; the image is
					// rebuilt as 3 samples of 32 bits.
					PhotoImage hdr = new PhotoImage(PreviewSize.Width, PreviewSize.Height, 3, 32);
					hdr.ImageBuffer = InteropWrapper.ReadTemporaryBytes(tempHdrFile);

					lock (syncRoot)
					{
						cachedHdrPreview = hdr;
						if (!cachedSets.Contains(this))
							cachedSets.Add(this);
					}

					return hdr;
				}

				set
				{
					// A null value is ignored; otherwise only the size and a new temporary file
					// are kept, and the in-memory cache is filled on the next get.
					if (value == null)
						return;

					PreviewSize = value.Size;

					tempHdrFile = WriteBufferToDisk(value.ImageBuffer);
				}
			}

			public PBuffer PreviewBigBuffer
			{
				// Same lazy pattern as HdrPreview, but the file bytes are returned as a raw
				// buffer.
				get
				{
					lock (syncRoot)
					{
						if (cachedPreviewBigBuffer != null)
							return cachedPreviewBigBuffer;
					}

					if (tempBigBufferFile == null)
						return null;

					PBuffer buf = InteropWrapper.ReadTemporaryBytes(tempBigBufferFile);

					lock (syncRoot)
					{
						cachedPreviewBigBuffer = buf;
						if (!cachedSets.Contains(this))
							cachedSets.Add(this);
					}

					return buf;
				}
				set
				{
					if (value == null)
						return;

					tempBigBufferFile = WriteBufferToDisk(value);

				}
			}

			/// <summary>
			/// The big buffer holds NumberOfImages 8-bit RGB images back to back; each is
			/// downsampled into a new buffer with the same layout. Example: 1000x800 source gives
			/// 2,400,000 bytes per image; target 500x400 gives 600,000, so image 1 reads from
			/// 2,400,000 and writes at 600,000. The caller owns the returned buffer.
			/// </summary>
			public PBuffer GetResizedPreviewBigBuffer(Size size)
			{
				int origWidth = HdrPreview.Width;
				int origHeight = HdrPreview.Height;
				int samplesPerPixel = 3;
				int bitsPerSample = 8;
				// bitsPerSample >> 3 turns bits into bytes, so 8 gives 1.
				long origPixelSize = (origWidth * (long)samplesPerPixel * origHeight * (bitsPerSample >> 3));
				long newPixelSize = ((long)size.Width * (long)samplesPerPixel * (long)size.Height);
				int dummyInt = 0;
				long origPos = 0;
				long newPos = 0;

				PBuffer newBigBuf = MemoryManager.AllocMem(newPixelSize * NumberOfImages, false);
				for (int idx = 0; idx < NumberOfImages; idx++)
				{
					origPos = idx * origPixelSize;
					newPos = idx * newPixelSize;
					// Reading PreviewBigBuffer here may load it from disk and add this set to the
					// shared cache on the first pass.
					dummyInt = InteropPM.pm_downsample(origWidth,
													   origHeight,
													   origWidth * samplesPerPixel,
													   size.Width,
													   size.Height,
													   size.Width * samplesPerPixel,
													   samplesPerPixel,
													   bitsPerSample,
													   PreviewBigBuffer, origPos,
													   newBigBuf, newPos);
				}

				return newBigBuf;
			}

			private string WriteBufferToDisk(PBuffer buf2Write)
			{
				// The returned temporary file path is what the getters later read back from.
				return InteropWrapper.WriteTemporaryBytes(buf2Write, buf2Write.Length, tempFileFolder);
			}

			/// <summary>
			/// Both buffers are written to disk first; HasBeenLoaded is set last because
			/// YieldToNextSetIndex polls it from another thread to know the set is ready.
			/// </summary>
			public void SetCurrentSet(int nbImages, PhotoImage hdrImage, PBuffer bigBuffer, float[] deltaT)
			{
				HdrPreview = hdrImage;
				PreviewBigBuffer = bigBuffer;
				NumberOfImages = nbImages;
				DeltaT = deltaT;
				HasBeenLoaded = true;
			}

			public BracketedSet(string tempFilesFolderRoot)
			{
				tempFileFolder = tempFilesFolderRoot;
			}

			public BracketedSet(string tempFilesFolderRoot, int nbImages, PhotoImage hdrImage, PBuffer bigBuffer, float[] deltaT) :
				this(tempFilesFolderRoot)
			{
				SetCurrentSet(nbImages, hdrImage, bigBuffer, deltaT);
			}

			/// <summary>
			/// Frees only the in-memory copies; the temporary files remain, so the getters can
			/// reload them later.
			/// </summary>
			public void CleanUsedMemory()
			{
				if (cachedHdrPreview != null)
				{
					cachedHdrPreview.Dispose();
					cachedHdrPreview = null;
				}

				if (cachedPreviewBigBuffer != null)
				{
					cachedPreviewBigBuffer.Dispose();
					cachedPreviewBigBuffer = null;
				}
			}

			/// <summary>
			/// Frees the cached memory of every registered set and empties the registry, under the
			/// shared lock.
			/// </summary>
			public static void CleanCachedMemory()
			{
				lock (syncRoot)
				{
					foreach (BracketedSet set in cachedSets)
					{
						set.CleanUsedMemory();
					}

					cachedSets.Clear();
				}
			}
		}

		// temp file management
		private const string PrefixTempFile = "pmpBatchPreview";

		/// <summary>
		/// setGenerator is rebuilt by InitGenerator and reused from set to set; modelGenerator only
		/// supplies settings.
		/// </summary>
		private BackgroundWorker generatorWorker;
		private HdrGenerator setGenerator;
		private HdrGenerator modelGenerator;
		/// <summary>
		/// One BracketedSet per Images2Batch entry, created before processing starts so the UI can
		/// index them while the worker fills them.
		/// </summary>
		private List<BracketedSet> sets;

		private PhotoImage[] allInputPhotos;
		private string[] photoNames;
		/// <summary>
		/// HDR output per successful set; after FirstSetGenerator is kept, new entries are set to
		/// null and those results exist only on disk.
		/// </summary>
		private volatile List<PhotoImage> resultPhotos;

		// used by cleanup
		private string tempFileRootFolder;

		private int curSetIdx;
		public volatile bool HasResults = false;

		public PhotoImage[][] Images2Batch { get; set; }
		public HdrGenerator FirstSetGenerator { get; set; }
		public List<String> BracketErrors { get; set; }
		public int CurrentSetIndex { get { return curSetIdx; } }
		/// <summary>
		/// Counts sets, not photos: it starts at Images2Batch.Length and drops by one for each
		/// failed set, which also shrinks HasNextSet.
		/// </summary>
		public int TotalNumberOfImages { get; set; }

		public bool StartedFromBatch { get; set; }
		public List<string> AllPhotoFileNames { get; set; }

		public List<XmpSettings> AllCurrentSettings
		{
			get
			{
				List<XmpSettings> allSettings = new List<XmpSettings>(sets.Count);
				foreach (BracketedSet set in sets)
				{
					if (set != null && set.CurrentSettings != null)
						allSettings.Add(set.CurrentSettings);
				}

				return allSettings;
			}
		}

		public bool HasNextSet
		{
			get
			{
				return curSetIdx < TotalNumberOfImages - 1;
			}
		}

		public bool HasPreviousSet
		{
			get
			{
				return curSetIdx > 0;
			}
		}

		/// <summary>
		/// Polls every millisecond until the next set is loaded or a failure lowers
		/// TotalNumberOfImages so that no next set remains, then advances.
		/// </summary>
		public bool YieldToNextSetIndex()
		{
			if (!HasNextSet)
				return false;


			int setIndex2Test = curSetIdx + 1;

			while (HasNextSet && !sets[setIndex2Test].HasBeenLoaded)
				Thread.Sleep(1);

			if (!HasNextSet)
				return false;

			curSetIdx++;
			return true;
		}

		public bool GoToNextSetIndex()
		{
			// Frees every cached preview before moving, so the new current set reloads its data
			// from disk.
			BracketedSet.CleanCachedMemory();

			if (!HasNextSet)
				return false;

			curSetIdx++;
			return true;
		}

		public bool GoToPreviousSetIndex()
		{
			BracketedSet.CleanCachedMemory();

			if (!HasPreviousSet)
				return false;

			curSetIdx--;
			return true;
		}

		public void ResetIndex()
		{
			curSetIdx = 0;
		}

		/// <summary>
		/// Frees in-memory copies of this controller's sets without clearing the static registry.
		/// </summary>
		public void ClearCache()
		{
			if (sets == null)
				return;
			foreach (BracketedSet set in sets)
			{
				if (set != null)
					set.CleanUsedMemory();
			}
		}

		public PhotoImage GetHdrImageForIndex(int setIdx)
		{
			// Entries after the first successful set are null, since their output photos are
			// disposed once written to disk.
			return resultPhotos[setIdx];
		}

		public PhotoImage GetCurrentHdrImage()
		{
			return GetCurrentBracketedSet().HdrPreview;
		}

		public PBuffer GetCurrentBigBuffer()
		{
			return GetCurrentBracketedSet().PreviewBigBuffer;
		}

		public BracketedSet GetBracketedSetForIndex(int setIdx)
		{
			return sets[setIdx];
		}

		public BracketedSet GetCurrentBracketedSet()
		{
			return GetBracketedSetForIndex(curSetIdx);
		}

		public PhotoImage[] ResultPhotos
		{
			// Returns a copy of the list, or an empty array before generation starts.
			get
			{
				if (resultPhotos != null)
					return resultPhotos.ToArray();
				else
					return new PhotoImage[0];
			}
		}

		/// <summary>
		/// These events are raised from DoHdrGeneration, so handlers run on the BackgroundWorker
		/// thread.
		/// </summary>
		public event EventHandler OneHdrGenerationDone;
		public event EventHandler HdrGenerationFinished;
		public event EventHandler OneHdrGenerationFailed;

		public bool ProcessAsBatch { get; set; }
		public bool IsBatchable
		{
			get
			{
				return Images2Batch != null && Images2Batch.Length > 1;
			}
		}

		public int NUmberOfBrackets
		{
			get
			{
				return (Images2Batch == null ? 0 : Images2Batch.Length);
			}
		}
		public string[] FirstBracketNames
		{
			// Without grouping, the raw input names are returned; in fixed-size sets, padded slots
			// give null names.
			get
			{
				if (Images2Batch == null)
					return photoNames;
				else if (Images2Batch.Length == 0 || Images2Batch[0] == null)
					return null;
				else
				{
					string[] names = new string[Images2Batch[0].Length];
					for (int i=0; i < Images2Batch[0].Length; i++)
					{
						names[i] = Images2Batch[0][i]?.FileName;
					}
					return names;
				}
			}
		}

		public int NumberOfPhotos
		{
			// Counts array slots, so null padding in fixed-size sets is included.
			get
			{
				int total = 0;
				if (Images2Batch != null)
					foreach (PhotoImage[] arr in Images2Batch)
					{
						if (arr != null)
							total += arr.Length;
					}

				return total;
			}
		}

		public object AssociatedTag { get; set; }
		public bool DoDeghosting { get; set; }
		public bool DoReduceNoise { get; set; }
		public bool DoReduceCA { get; set; }
		public string GhostMaskFile { get; set; }

		public BatchProcessingOptions BatchOptions { get; set; }

		public MultiBracketController(string[] photoFileNames, BatchProcessingOptions batchOptions)
		{
			// Null options mean an interactive start: defaults are used, and grouping requires at
			// least 6 photos that all have EXIF data.
			StartedFromBatch = !(batchOptions == null);
			if (batchOptions == null)
				batchOptions = new BatchProcessingOptions();

			BatchOptions = batchOptions;

			photoNames = photoFileNames;

			allInputPhotos = new PhotoImage[photoFileNames.Length];
			for (int i = 0; i < photoFileNames.Length; i++)
			{
				try
				{
					allInputPhotos[i] = new PhotoImage(photoFileNames[i], false);
				}
				catch (Exception exc)
				{
					// A photo that fails to load stays in the array as null.
					MiscUtils.TraceMsg("Couldn't load image '{0}' because of: {1}", photoFileNames[i], exc);
					allInputPhotos[i] = null;
				}
			}

			Images2Batch = GetBatchPreviewableSets(allInputPhotos);

			// With one set or none, TotalNumberOfImages stays 0 and AllPhotoFileNames stays unset.
			if (IsBatchable)
			{
				TotalNumberOfImages = Images2Batch.Length;
				List<string> allFilenames = new List<string>(photoFileNames.Length);
				foreach (PhotoImage[] set in Images2Batch)
				{
					foreach (PhotoImage img in set)
					{
						if (img != null)
							allFilenames.Add(img.FileName);
					}
				}

				AllPhotoFileNames = new List<string>(allFilenames.ToArray());
			}
		}
		/// <summary>
		/// Needs modelGenerator to be set. Alignment settings are always copied; ghosting and noise
		/// settings only when their flags are on, otherwise they are turned off.
		/// </summary>
		public void InitGenerator()
		{
			setGenerator = new HdrGenerator();
			setGenerator.Name = "SingleSetHdrGenerator";
			setGenerator.AlignImages = modelGenerator.AlignImages;
			setGenerator.AlignmentType = modelGenerator.AlignmentType;
			setGenerator.AlignmentCrop = modelGenerator.AlignmentCrop; 
			
			if (DoDeghosting)
			{
				setGenerator.GhostingType = modelGenerator.GhostingType;
				setGenerator.GhostingStrength = modelGenerator.GhostingStrength;
			}
			else
				setGenerator.GhostingType = EGhostingType.None;
			
			if (DoReduceNoise)
			{
				setGenerator.ReduceNoise = modelGenerator.ReduceNoise;
				setGenerator.NoiseReductionStrength = modelGenerator.NoiseReductionStrength;
			}
			else
				setGenerator.ReduceNoise = ENoiseReductionType.None;
			
			setGenerator.ReduceChromaticAberrations = DoReduceCA;

			setGenerator.IsPreview = true;
		}

		public void StartMultiBracketProcess(PhotoProcessor modelProcessor)
		{
			// modelProcessor must be an HdrGenerator; otherwise modelGenerator is null and
			// InitGenerator fails on its first read.
			modelGenerator = modelProcessor as HdrGenerator;

			InitGenerator();

			// start the thread to start to actually generate the hdrs
			StartBackgroundGeneration();
		}

		private void StartBackgroundGeneration()
		{
			generatorWorker = new BackgroundWorker();
			generatorWorker.DoWork += new DoWorkEventHandler(DoHdrGeneration);

			generatorWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Scales both sides by the square root of the area ratio, truncating. Example: 6000x4000
		/// is 24 MP; 24/2.7 gives f about 2.981, so the result is 2012x1341. Below the target, f is
		/// under 1 and the size grows, which is why the caller checks before resizing.
		/// </summary>
		private Size GetSizeForMegaPixels(Size fullSize, float targetMegaPixels)
		{
			float sizeInMega = (fullSize.Width * fullSize.Height) / 1000000.0f;
			float f = (float)Math.Sqrt(sizeInMega / targetMegaPixels);

			Size resizeDimension = new SizeF(fullSize.Width / f, fullSize.Height / f).ToSize();

			return resizeDimension;
		}

		private void DoHdrGeneration(object sender, DoWorkEventArgs e)
		{
			// A random folder name keeps runs apart; registering it lets the temporary files be
			// found for cleanup.
			tempFileRootFolder = Path.Combine(Path.GetTempPath(), PrefixTempFile + Path.GetRandomFileName());
			Directory.CreateDirectory(tempFileRootFolder);
			RegistryAccess.AddTemporaryFile(tempFileRootFolder);

			resultPhotos = new List<PhotoImage>(Images2Batch.Length);
			sets = new List<BracketedSet>(Images2Batch.Length);
            for (int idx = 0; idx < Images2Batch.Length; idx++)
			{
				sets.Add(new BracketedSet(tempFileRootFolder));
			}
			BracketErrors = new List<string>(Images2Batch.Length);

			// Advances only on success, so successful results fill sets from index 0 in processing
			// order.
			int currentBatchSet = 0;
			foreach (PhotoImage[] set in Images2Batch)
			{
				bool exceptionCaught = false;

				try
				{
					// The first photo's size decides the preview size for the whole set; a null
					// first slot throws and is reported by the catch below.
					Size origSize = set[0].Size;
					Size previewSize = GetSizeForMegaPixels(origSize, 2.7f);

					// Resizing happens only when both sides shrink; otherwise the full images are
					// used as they are.
					bool resizePreview = (previewSize.Width < origSize.Width && previewSize.Height < origSize.Height);
					List<PhotoImage> inputPhotos = new List<PhotoImage>(set.Length);
					float blackLevel = 0;
					bool isRaw = false;
					for (int idx = 0; idx < set.Length; idx++)
					{
						PhotoImage orig = set[idx];
						PhotoImage copy = null;
						if (resizePreview)
						{
							copy = new PhotoImage(orig);
							copy.BitsPerSample = 8;
							copy.Size = previewSize;

							if (orig.IsRaw)
							{
								isRaw = true;
								// The first image's black level is kept for the raw enhancement
								// done after generation.
								if (idx == 0)
								{
									// save for use after gen
									blackLevel = orig.RawColorScalingNoHL;
								}

								orig.ImageBuffer = orig.GetRawBuffer(true, 22);
								// Flip 5 rotates by 270 and flip 6 by 90; width and height are
								// swapped only if a rotated buffer came back.
								if (orig.Flip == 5 || orig.Flip == 6)
								{
									// do the rotation early for raw flipped images for performances reasons
									int rotationAngle = (orig.Flip == 5 ? 270 : 90);
									PBuffer rotatedBuffer = InteropWrapper.GetRotatedLdr(orig, rotationAngle);
									if (rotatedBuffer != null)
									{
										int tempWidth = orig.Width;
										orig.Width = orig.Height;
										orig.Height = tempWidth;

										orig.ImageBuffer.Dispose();
										orig.ImageBuffer = rotatedBuffer;
									}
								}

								copy.ImageFormat = EImageFormatType.LDRTiff8;
							}
							else
								orig.LoadBuffer(true);

							// need to check the aspect ratios as well because that will break the resizing
							if ((orig.Width > orig.Height) != (previewSize.Width > previewSize.Height))
							{
								int tempWidth = previewSize.Width;
								previewSize.Width = previewSize.Height;
								previewSize.Height = tempWidth;

								copy.Size = previewSize;
							}

							// finish copy
							int stride = copy.Width * copy.SamplesPerPixel;
							int origStride = orig.RowStride;
							long bufferSize = stride * copy.Height;
							PBuffer downBuffer = MemoryManager.AllocMem(typeof(byte), bufferSize, true);
							downBuffer.SetByte(0, 168);
							InteropPM.pm_downsample(orig.Width, orig.Height, origStride, previewSize.Width, previewSize.Height, stride,
													orig.SamplesPerPixel, orig.BitsPerSample, orig.ImageBuffer, 0, downBuffer, 0);

							// The full-resolution buffer is released once the downsampled copy
							// exists.
							orig.RemoveBuffer();
							copy.ImageBuffer = downBuffer;

							// The copy gets its own EXIF array instead of sharing the original's.
							int[] arr = new int[orig.ExifBuffer.Length];
							orig.ExifBuffer.CopyTo(arr, 0);
							copy.ExifBuffer = arr;
							copy.FileName = orig.ShortFileName;
						}
						else
						{
							orig.LoadBuffer(true);
							copy = orig;
						}
						inputPhotos.Add(copy);
					}
					// Inputs are handed to the generator to dispose, while the output is kept for
					// storage in the set.
					setGenerator.DisposeInput = true;
					setGenerator.DisposeOutput = false;
					// Inputs of the previous set are disposed before this set's are assigned.
					if (setGenerator.InputPhotos != null)
					{
						foreach (PhotoImage photo in setGenerator.InputPhotos)
						{
							photo.Dispose();
						}
					}

					if (setGenerator.LowResInputPhotosBuffer != null)
						setGenerator.LowResInputPhotosBuffer.Dispose();

					setGenerator.InputPhotos = inputPhotos.ToArray();

					if (setGenerator.GhostingType == EGhostingType.Mask)
						setGenerator.GhostingMaskFile = GhostMaskFile;

					setGenerator.CheckIntegrity();
					var done = setGenerator.ExecuteProcess();
					if (done)
					{
						resultPhotos.Add(setGenerator.OutputPhoto);
						setGenerator.ReadBigBufferFromDisk();
						float[] deltaT = setGenerator.GetDelta();
						// For raw sets, fClassementCroissant fills intList with an ordering of the
						// images by their deltas, and images from position nbImages/2 (at least 1)
						// on are enhanced. Example: 5 images gives positions 2 to 4; 1 image runs
						// no pass.
						if (isRaw)
						{
							int nbImages = setGenerator.InputPhotos.Length;

							// The call works on a copy, so deltaT is stored in the set as GetDelta
							// returned it.
							float[] authorizedDeltas = new float[deltaT.Length];
							for (int idx = 0; idx < deltaT.Length; idx++)
								authorizedDeltas[idx] = deltaT[idx];
							int[] intList = new int[nbImages];
							InteropPM.fClassementCroissant(nbImages, authorizedDeltas, intList);

							for (int idx = (nbImages / 2 > 0 ? nbImages / 2 : 1); idx < nbImages; idx++)
							{
								PhotoImage pi = setGenerator.InputPhotos[intList[idx]];
								long pixelCount = pi.GetBoundedImageBufferSize();
								// Each image sits at pixelCount times its index in the shared
								// input buffer.
								InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, pi.Width, pi.Height, pi.Width * pi.SamplesPerPixel, 
                                    pi.BitsPerSample, blackLevel, 2.0f, setGenerator.InputPhotosBuffer, pixelCount * intList[idx]);
							}
						}

						sets[currentBatchSet].SetCurrentSet(set.Length, setGenerator.OutputPhoto, setGenerator.InputPhotosBuffer, deltaT);

						// Once a first generator is kept, later outputs exist only on disk, and
						// their slot in resultPhotos is cleared. The first set's output photo
						// stays alive with that generator.
						if (FirstSetGenerator != null)
						{
							resultPhotos[resultPhotos.Count - 1] = null;
							setGenerator.OutputPhoto.Dispose();
							setGenerator.OutputPhoto = null;
						}
						// The input buffer is disposed once SetCurrentSet has written it to disk.
						setGenerator.InputPhotosBuffer.Dispose();
						setGenerator.InputPhotosBuffer = null;

						currentBatchSet++;

						HasResults = true;
						if (OneHdrGenerationDone != null)
							OneHdrGenerationDone(this, null);
					}
					else
					{
						// A run that reports failure without throwing drops the last BracketedSet,
						// so the list shrinks to match the lowered count.
						BracketErrors.Add("Error processing");
						sets.RemoveAt(sets.Count - 1); // remove the empty set
						exceptionCaught = true;
					}
				}
				catch (Exception exc)
				{
					BracketErrors.Add(String.Format(LocalText.TextBatchPreviewErrorProcessingSet, (set[0] != null ? set[0].ShortFileName : String.Empty), exc.Message));
					exceptionCaught = true;
				}

				// A failed set lowers the set count, drops its file names and raises
				// OneHdrGenerationFailed.
				if (exceptionCaught)
				{
					TotalNumberOfImages--;
					if (AllPhotoFileNames != null)
					{
						foreach (PhotoImage pi in set)
							if (pi != null)
								AllPhotoFileNames.Remove(pi.FileName);
					}

					if (OneHdrGenerationFailed != null)
						OneHdrGenerationFailed(this, null);
				}
				else
				{
					// The first successful generator is kept with its output, and a fresh one is
					// built so later sets don't overwrite it.
					if (FirstSetGenerator == null)
					{
						CloneFirstGenerator();
					}
				}
			}

			if (HdrGenerationFinished != null)
				HdrGenerationFinished(this, null);
		}

		private void CloneFirstGenerator()
		{
			FirstSetGenerator = setGenerator;
			InitGenerator();
		}

		public PhotoImage[][] GetBatchPreviewableSets(PhotoImage[] photos)
		{
			// Returning null means no batch view: too few photos, or one without EXIF data or not
			// loaded.
			if (!StartedFromBatch)
			{
				// if not from batch, only display batch if large enough or if exif data
				if (photos.Length < 6)
					return null;
				foreach (PhotoImage photo in photos)
				{
					if (photo == null || photo.ExifBuffer == null)
						return null;
				}
			}
			else
			{
				if (BatchOptions.NumberOfImagesPerSet > 1)
				{
					int nbPerSet = BatchOptions.NumberOfImagesPerSet;
					// Ceiling division: 10 photos at 3 per set gives 4 sets, and the last set has
					// only slot 0 filled, the rest null.
					int nbSets = photos.Length / nbPerSet;
                    if (photos.Length % nbPerSet > 0)
						nbSets++;

					PhotoImage[][] resultSet = new PhotoImage[nbSets][];
					for (int idx = 0; idx < photos.Length; idx++)
					{
						int setIdx = idx / nbPerSet;
						int imageIdx = idx % nbPerSet;
						if (imageIdx == 0)
						{
							resultSet[setIdx] = new PhotoImage[nbPerSet];
						}
						resultSet[setIdx][imageIdx] = photos[idx];
					}

					return resultSet;
				}
				else if (BatchOptions.NumberOfImagesPerSet == 0)
				{
					return new PhotoImage[][] { photos };
				}
			}

			BracketedSetFinder setFinder = new BracketedSetFinder(BatchOptions.MaxTimeDifference, BatchOptions.MaxTimeDifferenceRAW, BatchOptions.MinImages, BatchOptions.MaxImages, BatchOptions.AllowEvenSets);

			// sort the image set before we pass it into the GetSets(), otherwise the images will be in the wrong order
			// which this will result in some images not being in any sets
			Array.Sort( photos, (x, y) => x.FileName.CompareTo(y.FileName) );

			PhotoImage[][] batchableSets = setFinder.GetSets(photos);

			return batchableSets;
		}

		public void Dispose()
		{
			// Memory caches go first, then the temporary folder, then the last generator's inputs.
			ClearCache();
			if (tempFileRootFolder != null)
				FileUtils.CleanTempFile(tempFileRootFolder);

			if (setGenerator != null && setGenerator.InputPhotos != null)
			{
				foreach (PhotoImage photo in setGenerator.InputPhotos)
				{
					photo.Dispose();
				}
			}
			if (setGenerator != null && setGenerator.LowResInputPhotosBuffer != null)
				setGenerator.LowResInputPhotosBuffer.Dispose();
		}
	}
}
