/*
 * Runs one HDR merge of bracketed photos, from input through to the result window, either
 * interactively or driven by an automation client. The constructor loads or takes the photos and
 * checks them. It settles mixed sizes or orientations with the user, then either starts generation
 * or first loads the images so missing exposure values can be entered, continuing in ImagesLoaded.
 * GenerateHdr fills the generator's settings from the registry or the automation properties,
 * starts it under a ProgressForm and, for interactive de-ghosting, hands control to a
 * GhostingController and back through a shared monitor. GeneratedHdrDone shows or tone-maps the
 * result or reports the failure; Dispose's handling depends on keepHdrGenerator.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using ZaltaNix.Utils;
using Quarevel.Misc;
using AldeFen;
using AldeFen.Processing;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;
using Quarevel.Forms.Utils;
using Quarevel.Forms.Utils.PostProcess;
using Quarevel.Forms.Notifications;

namespace Quarevel.Forms.HdrGeneration
{
	public class HdrController : IDisposable
	{
		/// <summary>
		/// Owns the photos and settings for the whole merge; other objects read its monitorSync,
		/// ProgressMeter and Cancelled across threads.
		/// </summary>
		HdrGenerator generator = null;
		/// <summary>
		/// When set and its ProcessAsBatch is true, GenerateHdr skips the settings dialog even if
		/// the registry asks for it.
		/// </summary>
		MultiBracketController BracketController { get; set;}
		EntryEVForm evForm = null;
		GenerateHdrForm genForm = null;
		/// <summary>
		/// Set by ImagesLoaded, GhostingSelectionDone and GeneratedHdrDone; GenerateHdr reports
		/// CANCEL instead of starting when it is true.
		/// </summary>
		bool cancelled;
		SourceChooserForm chooseForm = null;
		ImageLoader loader = null;
		ProgressForm pForm = null;
		private ExternalInputType externalInputType;
		/// <summary>
		/// Null for interactive use; it is also set to null after a successful merge, so later
		/// cancel or fail calls send no automation event.
		/// </summary>
		private AutomationClientHandler automationHandler;
		bool startedFromDrag;
		private GhostingController ghostController;
		/// <summary>
		/// These keys must all be present before any automation settings are applied. Otherwise
		/// QuarevelException is thrown and GenerateHdr turns it into FAIL.
		/// </summary>
		private static string[] compulsoryHDRParams = {"Align", "AlignNoCrop", "ReduceCA", "ReduceNoise", "ReduceGhosting"};
		ProgressForm progress = null;
		/// <summary>
		/// Source name sent with every automation event this controller raises.
		/// </summary>
		static string ControllerName = "HdrGeneration";

		/// <summary>
		/// The four shorter constructors all forward to the five-argument one, passing null for
		/// whichever of files or srcPhotos they lack and for any absent handler or bracket
		/// controller.
		/// </summary>
		public HdrController (string[] files, ExternalInputType externalInputType) : this (files, externalInputType, null, null) { }
		public HdrController (PhotoImage[] srcPhotos, ExternalInputType externalInputType, MultiBracketController mbCtrl): this (srcPhotos, externalInputType, null, mbCtrl) { }
		public HdrController (string[] files, ExternalInputType externalInputType, AutomationClientHandler automationHandler, MultiBracketController mbCtrl): this(files, null, externalInputType, automationHandler, mbCtrl) { }
		public HdrController (PhotoImage[] srcPhotos, ExternalInputType externalInputType, AutomationClientHandler automationHandler, MultiBracketController mbCtrl): this(null, srcPhotos, externalInputType, automationHandler, mbCtrl) { }

		/// <summary>
		/// True means Dispose only strips image buffers and leaves the generator alive for the
		/// result window; GeneratedHdrDone clears it on failure or cancel so Dispose releases
		/// everything.
		/// </summary>
		bool keepHdrGenerator = true;
		/// <summary>
		/// Expects either files or srcPhotos; files wins when both are given. Work may continue
		/// after this returns, through ImagesLoaded or GeneratedHdrDone callbacks.
		/// </summary>
		public HdrController (string[] files, PhotoImage[] srcPhotos, ExternalInputType externalInputType, AutomationClientHandler automationHandler, MultiBracketController mbCtrl)
		{
			this.BracketController = mbCtrl;
			
			// Counts as a drag only when file names were actually passed, not prebuilt photos.
			startedFromDrag = files != null && files.Length > 0 && externalInputType == ExternalInputType.DRAGNDROP;
			this.automationHandler = automationHandler;
			generator = new HdrGenerator();
            this.externalInputType = externalInputType;
			if (files != null) {
				generator.LoadInputPhotos(files);
			} else {
				generator.InputPhotos = srcPhotos;
			}
			// A failed integrity check releases the loaded images and rethrows, so the caller gets
			// the exception and no object.
			try {
				generator.CheckIntegrity();
			} catch (Exception) {
				// Free the images buffer
				this.Dispose();
				throw;
			}
			
			PhotoImage[] photos = generator.InputPhotos;
			bool different = false;
			bool different2 = false;
			int countFirstSize = 0;
			int countSecondSize = 0;
			int countOtherSizes = 0;
			int pColCount = countFirstSize;
			int pRowCount = countSecondSize;
			// All reference sizes start at the first photo's size, so with no mismatch the dialog
			// branch below is skipped entirely.
			int firstWidth = photos[0].Width;
			int firstHeight = photos[0].Height;
			int NewRef_firstWidth = firstWidth;
			int NewRef_firstHeight = firstHeight;
			int NewRef_secondWidth = firstWidth;
			int NewRef_secondHeight = firstHeight;
			int width2Use = NewRef_firstWidth;
			int height2Use = NewRef_firstHeight;
			int otherWidth = NewRef_secondWidth;
			int otherHeight = NewRef_secondHeight;
			// Look for a different size
			int n = 0;
			// Scans neighbouring pairs; every mismatch overwrites the two reference sizes, and a
			// mismatch that is not a width/height swap stops the scan at once.
			for (n = 1; n < photos.Length; n++)
			{
				int prvWidth = photos[n - 1].Width;
				int prvHeight = photos[n - 1].Height;
				int curWidth = photos[n].Width;
				int curHeight = photos[n].Height;
				if (prvWidth != curWidth || prvHeight != curHeight)
				{
					different = true;
					NewRef_firstWidth = prvWidth;
					NewRef_firstHeight = prvHeight;
					NewRef_secondWidth = curWidth;
					NewRef_secondHeight = curHeight;
					if (prvWidth == curHeight && prvHeight == curWidth)
					{
						different2 = true;
					}
					else
					{
						break;
					}
				}
			}
			// The rotation case holds only if the scan ran to the end, which means every mismatch
			// seen was a swap.
			different2 = different2 && n == photos.Length;
			if (different)
			{
				// Count how many images are of what "ratio"
				for (n = 0; n < photos.Length; n++)
				{
					if (photos[n].Width == NewRef_firstWidth && photos[n].Height == NewRef_firstHeight)
					{
						countFirstSize++;
					}
					else if (photos[n].Width == NewRef_secondWidth && photos[n].Height == NewRef_secondHeight)
					{
						countSecondSize++;
					}
					else
					{
						countOtherSizes++;
					}
				}
				// Find the difference which is "most probable"
				bool firstSizeIsMostProbable = countFirstSize < countSecondSize;
				width2Use = firstSizeIsMostProbable ? NewRef_firstWidth : NewRef_secondWidth;
				height2Use = firstSizeIsMostProbable ? NewRef_firstHeight : NewRef_secondHeight;
				otherWidth = firstSizeIsMostProbable ? NewRef_secondWidth : NewRef_firstWidth;
				otherHeight = firstSizeIsMostProbable ? NewRef_secondHeight : NewRef_firstHeight;
				// Example: sizes 4000x3000, 4000x3000, 3000x4000, 4000x3000 end the scan with
				// first = 3000x4000 (count 1), second = 4000x3000 (count 3), so width2Use is
				// 3000x4000, pColCount is 1 and pRowCount is 3.
				pColCount = firstSizeIsMostProbable ? countFirstSize : countSecondSize;
				pRowCount = firstSizeIsMostProbable ? countSecondSize : countFirstSize;

				// Compute the display message
				string firstLineMessage = LocalText.TextMsgDifferentOrientationOneOfThePhotosIs;
				// Plural wording when more than one photo has the minority size.
				if (pColCount > 1)
				{
					firstLineMessage = LocalText.TextMsgDifferentOrientationSomeOfThePhotosAre;
				}
				string secondLineMessage = LocalText.TextMsgDifferentOrientationWhileTheOthersAre;
				if (photos.Length == 2)
				{
					secondLineMessage = LocalText.TextMsgDifferentOrientationWhileTheOtherIs;
				}
				// A third size exists when the two counts do not cover all photos, so the second
				// part speaks of another or other photos instead of the others.
				if (pColCount + pRowCount < photos.Length)
				{
					if (pRowCount == 1)
					{
						secondLineMessage = LocalText.TextMsgDifferentOrientationWhileAnotherPhotosIs;
					}
					else
					{
						secondLineMessage = LocalText.TextMsgDifferentOrientationWhileOtherPhotosAre;
					}
				}
				// For the example above the text reads "{first part} 3000 x 4000 {second part}
				// 4000 x 3000."
				string message = string.Format("{0} {1} x {2} {3} {4} x {5}.", firstLineMessage, width2Use, height2Use, secondLineMessage, otherWidth, otherHeight);

				string messageHead = "";
				// Stays -1 when no choice is made, and then nothing below is rotated or cropped.
				int option = -1;
				if (different2)
				{
					messageHead = LocalText.TextMsgSourcePhotosRotated;
					string rotateMode = LocalText.TextMsgDifferentOrientationRotate;
					string photoTxt = LocalText.TextMsgDifferentOrientationPhoto;
					if (pColCount > 1)
					{
						photoTxt = LocalText.TextMsgDifferentOrientationPhotos;
					}
					string optionRight = string.Format("{0} {1} x {2} {3} {4}", rotateMode, width2Use, height2Use, photoTxt, LocalText.TextMsgDifferentOrientationToTheRight);
					string optionLeft = string.Format("{0} {1} x {2} {3} {4}", rotateMode, width2Use, height2Use, photoTxt, LocalText.TextMsgDifferentOrientationToTheLeft);
					string optionDont = LocalText.TextMsgDifferentOrientationDontRotate;
					DifferentOrientationNotification differentOrientationDialog = new DifferentOrientationNotification(messageHead, message, optionRight, optionLeft, optionDont);

					differentOrientationDialog.TopMost = true;
					DialogResult choice;
					choice = differentOrientationDialog.ShowDialog();
					if (choice == DialogResult.OK)
					{
						// SelectedOption is read only on OK; 0 and 1 pick the rotation and any
						// other value falls through to the crop check.
						option = differentOrientationDialog.SelectedOption;
					}
					differentOrientationDialog.Dispose();
					differentOrientationDialog = null;
					// Cancel frees the images and reports CANCEL; returning here means GenerateHdr
					// is never reached.
					if (choice == DialogResult.Cancel)
					{
						// the user does not want this kind of problem
						this.Dispose();
						ControllerCancelled();
						return;
					}
				}
				else
				{
					messageHead = LocalText.TextMsgDifferentOrientationDifferentSize;
					message += "\n";
					message += LocalText.TextMsgDifferentOrientationDifferentSizeCrop;
					// Accepting the size notice means auto-crop (option 2); any other answer
					// cancels like the rotation dialog.
					if (DifferentSizeNotification.Display(messageHead, message) == DialogResult.OK)
					{
						option = 2;
					}
					else
					{
						this.Dispose();
						ControllerCancelled();
						return;
					}
				}

				// If we're here, the user does not need to be bothered anymore
				if (option == 0 || option == 1)
				{
					// Rotate the images of the chosen size
					int pAngle = 90;
					// Option 0 rotates by 90 degrees, option 1 by 270.
					if (option == 1)
					{
						pAngle = 270;
					}

					for (n = 0; n < photos.Length; n++)
					{
						int rot = 0;
						// Only photos of the minority size are marked; the angle is applied when
						// they are loaded, not here.
						if (photos[n].Width == width2Use && photos[n].Height == height2Use)
						{
							rot = pAngle;
							photos[n].RotateByAngleAfterLoading = rot; // rotate any lsm file too
						}
					}

				}
				else if (option == 2) // auto-crop
				{
					// we need to crop the images in the following HDR process
					// get the smallest size
					for (n = 0; n < photos.Length; n++)
					{
						if (photos[n].Width < otherWidth)
						{
							otherWidth = photos[n].Width;
						}
						if (photos[n].Height < otherHeight)
						{
							otherHeight = photos[n].Height;
						}
					}
					// Tells the generator to accept mismatched sizes so the merge can crop them.
					generator.AllowDifferentSize = true;
				}
			}

			// We may have sources with no exposure info, we need give user an option to select the sources of desired EV values before start the
			// HDR generation.
            if (this.automationHandler != null && this.automationHandler.PresetOnly == false && generator.ExifMissing() != EExposureInfo.None)
            {
                string[] sourceFileNames = new string[generator.InputPhotos.Length];
                for (int i = 0; i < sourceFileNames.Length; i++)
                {
                    sourceFileNames[i] = generator.InputPhotos[i].FileName;
                }

                SourceChooserForm sourceChooser = new SourceChooserForm(null, sourceFileNames, true);
                // OK replaces the generator's photos with the chooser's result; cancel reports
                // CANCEL and returns without disposing.
                if (sourceChooser.ShowDialog(MainForm.Instance) == DialogResult.OK)
                {
                    generator.InputPhotos = sourceChooser.FinalSourcePhotos; // update the HdrGenerator photos with the photos processed in SourceChooserForm
                }
                else
                {
                    // the user did click the cancel button
                    ControllerCancelled();
                    return;
                }
            }
			// Photos without exposure data are loaded first; EntryEVForm then asks for their EV.
			if (this.automationHandler == null && generator.ExifMissing() != EExposureInfo.None)
			{
				this.loader = new ImageLoader();
				this.loader.InputPhotos = generator.InputPhotos;
				new ProgressForm(LocalText.TextTxtLoad2, this.loader, ImagesLoaded, false).Show();
				return;
			}
			GenerateHdr();
		}

		/// <summary>
		/// Does nothing without an automation handler, which makes the cancel and fail helpers safe
		/// to call interactively.
		/// </summary>
		protected void OnAutomationEventOccurred(AutomationEventArgs args)
		{
			if (this.automationHandler != null)
				this.automationHandler.EventOccurred(this, args);
		}

		/// <summary>
		/// The three report helpers first delete the imported temp sources unless the automation
		/// client passes images through shared memory, then raise the event.
		/// </summary>
		private void ControllerFailed()
		{
			if (automationHandler != null && !automationHandler.UseSharedMemory)
			{
				FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
			}
			OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL", new string[0]));
		}

		private void ControllerFailed(string reason)
		{
			if (automationHandler != null && !automationHandler.UseSharedMemory)
			{
				FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
			}
			OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "FAIL", new string[1] { reason }));
		}

		private void ControllerCancelled()
		{
			if (automationHandler != null && !automationHandler.UseSharedMemory)
			{
				FileUtils.CleanImportTempFolder(automationHandler.SourceFiles);
			}
			OnAutomationEventOccurred(new AutomationEventArgs(ControllerName, "CANCEL", new string[0]));
		}
		
		/// <summary>
		/// Callback of the loading ProgressForm. Any non-Normal state, a declined EV dialog or a
		/// SystemException ends in FAIL and Dispose; otherwise the EV dialog's ordered photos feed
		/// GenerateHdr.
		/// </summary>
		void ImagesLoaded(IProcess process, EProcessDoneState state)
		{
			// This local, the finished process, shadows the loader field; the error text below
			// reads its LastException.
			PhotoProcessor loader = (PhotoProcessor)process;

			cancelled = state != EProcessDoneState.Normal;
			if (!cancelled)
			{
				//
				// Check if exif data is all present
				//
				try
				{
					bool isThumbnail = this.loader.isThumbnail;

					EExposureInfo missingExposureInfo = generator.ExifMissing();

					// If there are RAW files, treat them as if low-quality RAW's are actually normal RAWs so that
					// the EV button will show full quality RAW & high-quality JPEGs.
					foreach (PhotoImage photo in generator.InputPhotos)
						photo.IsLowQualityRaw = false;

					evForm = new EntryEVForm(this.loader.OutputPhotos, isThumbnail, missingExposureInfo);

					if (evForm.ShowDialog() == DialogResult.OK)
					{
						// Update image loader with results of Entry EV dialog
						// The temporary (_1 and _2) files need to be deleted later
						bool previousDisposeInput = generator.DisposeInput;
						generator.DisposeInput = false;

						generator.InputPhotos = evForm.OrderedPhotos;

						generator.DisposeInput = previousDisposeInput;

						// The EntryEVForm user might have created new images buffers from temp files
						if (this.loader.UseGlobalBuffer && this.loader.HasGlobalBuffer && generator.UseGlobalBuffer)
						{
							// Reuse the global buffer
							generator.InputPhotosBuffer = this.loader.InputPhotosBuffer;
							generator.ClearImagesBufferOnLoad = false;
						}

						foreach (PhotoImage photo in generator.InputPhotos)
						{
							// An import folder analysis may have deleted the buffers and stored the images in a temp file.
							// If it has done so, it is expected that the temp file still exists.
							photo.RemoveBuffer(); // Remove the buffer from ImageLoader as we don't need it anymore
							photo.ImageFormat = photo.RealFormat;
						}
					}
					else
					{
						cancelled = true;
					}

				}
				catch (SystemException)
				{
					cancelled = true;
				}
			}
			if (!cancelled)
			{
				// continue to generate hdr
				GenerateHdr();
			}
			else
			{
				string msg;

				// Only Failed or Aborted states show an error box; a declined EV dialog or a
				// SystemException with state Normal uses the cancel text and shows nothing.
				if (state == EProcessDoneState.Failed || state == EProcessDoneState.Aborted)
				{
					if (state == EProcessDoneState.Failed && loader.LastException != null && loader.LastException is OutOfMemoryException)
					{
						msg = LocalText.TextMsgOutOfMemCombine; // out of memory
					}
					else
					{
						msg = string.Format(LocalText.TextMsgErrLoadThumb, loader.LastException);
					}
					MainForm.Instance.ShowErrorMessage(msg);
				}
				else
				{
					msg = LocalText.TextHdrGenerationCancel;
				}
				// Every unsuccessful path here reports FAIL, including the user closing the EV
				// dialog.
				ControllerFailed(msg);

				// keepHdrGenerator is still true, so Dispose keeps the generator and only drops
				// the loader with its inputs.
				Dispose();
			}
		}

		/// <summary>
		/// Interactive path: reads the merge options stored under the "GenerateHDR" case name,
		/// after the settings dialog had its chance to run.
		/// </summary>
		private void SetGenerateHdrSettings()
		{
			string caseName = "GenerateHDR";
			// Set Align 
			generator.AlignImages = RegistryAccess.CombinationSettings.GetNeedAlignment(caseName) == 1;
			generator.AlignmentType = RegistryAccess.CombinationSettings.GetAlignmentType(caseName);
			// Stored as a percentage, so 10 becomes a shift proportion of 0.1.
			generator.AligmentMaxShiftProportion = RegistryAccess.CombinationSettings.GetAlignmentMaxShiftPercent(caseName) / 100.0f;
			// The stored value is a no-crop flag, so 0 turns cropping on.
			generator.AlignmentCrop = RegistryAccess.CombinationSettings.GetNoCrop(caseName) == 0;

			// Correct chromatic aberrations
			generator.CurrentSettings.ReduceChromaticAberrations = RegistryAccess.CombinationSettings.GetCorrectCA(caseName);

			// Reduce noise
			if (RegistryAccess.CombinationSettings.GetReduceNoiseChecked(caseName))
			{
				generator.CurrentSettings.ReduceNoise = RegistryAccess.CombinationSettings.GetReduceNoise(caseName);
				generator.CurrentSettings.NoiseReductionStrength = RegistryAccess.CombinationSettings.GetNoiseReductionStrength(caseName);
			}
			else
				generator.CurrentSettings.ReduceNoise = ENoiseReductionType.None;

			// Reduce ghosts
			if (RegistryAccess.CombinationSettings.GetNeedGhostingReduction(caseName) == 1)
			{
				// Stored type 1 means Standard; any other value with ghost reduction enabled means
				// Selective.
				if (RegistryAccess.CombinationSettings.GetGhostingType(caseName) == 1)
				{
					generator.GhostingType = EGhostingType.Standard;
				}
				else
					generator.GhostingType = EGhostingType.Selective;
				generator.GhostingStrength = RegistryAccess.CombinationSettings.GetGhostingDetection(caseName);
			}
			else
			{
				generator.GhostingType = EGhostingType.None;
			}

			// Both ghosting types need synchronization with the UI selection step on this path.
			generator.doSynchronize = generator.GhostingType == EGhostingType.Selective || generator.GhostingType == EGhostingType.Standard;

			generator.CurveType = ECurveType.Natural;
			// 1 picks GCurve; 2 picks Manual only without RAW files; anything else, including 2
			// with RAWs, stays Natural.
			if (RegistryAccess.CombinationSettings.GetCurveType(caseName) == 1)
			{
				generator.CurveType = ECurveType.GCurve;
			}
			else if (RegistryAccess.CombinationSettings.GetCurveType(caseName) == 2 && !generator.HasRaws)
			{
				generator.CurveType = ECurveType.Manual;
			}

			// Set output color profile and white balance when there's no RAW
			if (!generator.HasRaws)
			{
				generator.OutputColorSpace = RegistryAccess.DefaultColorProfile;
				generator.ColorTemperature = RegistryAccess.DefaultWhiteBalance;
			}
		}

		/// <summary>
		/// Automation path: throws QuarevelException on a missing key, which GenerateHdr turns into
		/// FAIL. Keys beyond the compulsory list are required only when the option they refine is
		/// on.
		/// </summary>
		private void SetGenerateHdrSettingsFromHandler()
		{
			foreach (string str in compulsoryHDRParams)
				if (!this.automationHandler.HasProperty(str))
					throw new QuarevelException("Missing property " + str);

			// Alignment
			generator.AlignImages = this.automationHandler.BoolProperty("Align");

			if (generator.AlignImages)
			{
				if (!this.automationHandler.HasProperty("AlignType"))
					throw new QuarevelException("Missing property AlignType");

				this.generator.AlignmentType = (EAlignmentType)this.automationHandler.IntProperty("AlignType");
				
				if (this.automationHandler.HasProperty("AlignMaxShift"))
				{
					// Optional percentage; when absent the generator keeps its current max shift.
					this.generator.AligmentMaxShiftProportion = this.automationHandler.IntProperty("AlignMaxShift") / 100.0f;
				}
			}
			this.generator.AlignmentCrop = !this.automationHandler.BoolProperty("AlignNoCrop");


			// Correct chromatic aberrations
			this.generator.CurrentSettings.ReduceChromaticAberrations = this.automationHandler.BoolProperty("ReduceCA");

			// Reduce noise
			if (this.automationHandler.BoolProperty("ReduceNoise"))
				this.generator.CurrentSettings.ReduceNoise = (ENoiseReductionType)this.automationHandler.IntProperty("NoiseReductionType");
			else
				this.generator.CurrentSettings.ReduceNoise = ENoiseReductionType.None;

			// Reduce ghosting
			if (this.automationHandler.BoolProperty("ReduceGhosting"))
			{
				if (!this.automationHandler.HasProperty("GhostReductionType"))
					throw new QuarevelException("Missing property GhostReductionType");

				this.generator.GhostingType = (EGhostingType)this.automationHandler.IntProperty("GhostReductionType");

				if (this.generator.GhostingType == EGhostingType.Standard)
				{
					if (!this.automationHandler.HasProperty("GhostDetection"))
						throw new QuarevelException("Missing property GhostDetection");

					// Integer division by 10, so a GhostDetection of 75 gives strength 7.
					this.generator.GhostingStrength = this.automationHandler.IntProperty("GhostDetection") / 10;
				}

				// Unlike the registry path, only Selective ghosting synchronizes here, matching
				// GenerateHdr, which starts the interactive wait for Standard only when the
				// handler asks for interactive generation.
				this.generator.doSynchronize = this.generator.GhostingType == EGhostingType.Selective;
			}
			else
			{
				this.generator.GhostingType = EGhostingType.None;
			}

			// Curve
			this.generator.CurveType = ECurveType.Natural;
		}

		/// <summary>
		/// Raised by GhostingController when the user finishes selecting; wakes a thread waiting on
		/// the generator's monitor and restores the progress window.
		/// </summary>
		private void GhostingSelectionDone(object sender, EventArgs e)
		{
			MiscUtils.TraceMsg("HdrController: GhostingSelectionDone: Pulsing monitor");

			lock (generator.monitorSync)
			{
				// Pulse must be called while holding the lock on the same object the waiting side
				// locked.
				Monitor.Pulse(generator.monitorSync);
			}

			// Make the progress bar visible
			progress.ShouldBeInvisible = false;
			ThreadSafeAccess.SafeSetControlVisibility(progress, true);

			// Restore progress bar position
			if (!ghostController.Cancelled)
				generator.ProgressMeter.SetProgress(0);

			// Copies the selection result into both this controller and the running generator.
			cancelled = generator.Cancelled = this.ghostController.Cancelled;

			ghostController.Dispose();
			ghostController = null;
		}

		/// <summary>
		/// Runs on a thread-pool thread started by GenerateHdr and blocks there until another
		/// thread pulses generator.monitorSync.
		/// </summary>
		private void WaitForUnghost()
		{
			MiscUtils.TraceMsg("HdrController: About to wait for monitor");

			lock (generator.monitorSync)
			{
				// Wait releases the lock while blocked and takes it back before returning.
				Monitor.Wait(generator.monitorSync);
			}

			MiscUtils.TraceMsg("HdrController: Finished waiting for monitor");

			// Hide the progress bar
			progress.ShouldBeInvisible = true;
			ThreadSafeAccess.SafeSetControlVisibility(progress, false);

			// Start selective de-ghosting
			ghostController = new GhostingController(generator);
			ghostController.GhostingSelectionDone += new System.EventHandler(GhostingSelectionDone);
			ghostController.StartGhostingSelection(progress);
		}
		
		/// <summary>
		/// Reached from the constructor or ImagesLoaded. Picks the settings source, starts the
		/// generator under a ProgressForm and, for interactive de-ghosting, starts the waiting
		/// thread. A cancelled state goes straight to CANCEL and Dispose.
		/// </summary>
		private void GenerateHdr()
		{
			if (!cancelled)
			{
				// The settings dialog is skipped only for automation that did not request
				// interactive generation; a missing InteractiveHDRGeneration counts as false.
				if (automationHandler != null && automationHandler.BoolProperty("InteractiveHDRGeneration", false) == false)
				{
					try
					{
						this.SetGenerateHdrSettingsFromHandler();
					}
					catch (Exception e)
					{
						this.ControllerFailed(e.Message);
						this.Dispose();
						return;
					}
				}
				else
				{
					genForm = new GenerateHdrForm(generator);
					// Alignment needs at least two photos.
					if (generator.InputPhotos.Length <= 1)
						genForm.DisableAlign();

					if (automationHandler != null && automationHandler.BoolProperty("InteractiveHDRGeneration", false))
						genForm.DisableOptionToDisplayHdrPhoto(!automationHandler.IsInteractive);

					// The dialog is shown only when the registry flag allows it and no batch is
					// running; otherwise the stored settings are used as they are.
					if (RegistryAccess.ShowDialog(RegistryAccess.EDialogTypeFlags.bDisplayGenerateHDRWindow))
					{
						if (this.BracketController == null || this.BracketController.ProcessAsBatch == false)
						{
							if (genForm.ShowDialog(genForm.MainParent) != DialogResult.OK)
							{
								ControllerCancelled();
								Dispose(); return;
							}
						}
					}

					SetGenerateHdrSettings();
					// The lens correction index comes from the form even when the dialog was not
					// shown.
					generator.LensCorrectionIndex = genForm.LensCorrectionIndex;
				}

				// The ProgressForm runs the generator and calls GeneratedHdrDone when it ends.
				progress = new ProgressForm(string.Format(LocalText.TextGenHdrProgressTitle, generator.GetCombinedFileName()), generator, this.GeneratedHdrDone, true, false);
				progress.Show();

				// The de-ghosting selection waits for the GenerateHdr thread
				if (generator.GhostingType == EGhostingType.Selective
					|| (generator.GhostingType == EGhostingType.Standard
						&& (automationHandler == null || automationHandler.BoolProperty("InteractiveHDRGeneration", false))))
				{
					System.Windows.Forms.MethodInvoker di = new System.Windows.Forms.MethodInvoker(this.WaitForUnghost);

					// Delegate BeginInvoke runs WaitForUnghost asynchronously so the UI thread is
					// not blocked; the callback calls EndInvoke to complete the call.
					di.BeginInvoke(delegate(IAsyncResult res) { di.EndInvoke(res); }, null);
				}
			}
			else
			{
				this.ControllerCancelled();
				Dispose();
			}
		}



		#region IDisposable Members

		/// <summary>
		/// Re-enables the main window controls once finishing touches end, passing whether the
		/// image changed.
		/// </summary>
		private void FinishingTouchDone(object sender, PostProcessingController.FinishingTouchFinishedArgs e)
		{
			MainForm.Instance.SetControlsEnability(true, e.hasChanged);
		}

		/// <summary>
		/// Callback of the generation ProgressForm. On success the result goes to an image window
		/// or to tone mapping; otherwise the failure is reported and the generator is marked for
		/// release. Dispose runs at the end in both cases.
		/// </summary>
		private void GeneratedHdrDone(IProcess process, EProcessDoneState state) 
		{
			PhotoProcessor processor = (PhotoProcessor)process;

			cancelled = state != EProcessDoneState.Normal;
			HdrGenerator hdrGenerator = processor as HdrGenerator;

			if (!cancelled)
			{
#region Automatic Mode
				// The window gets the generator as its InputProcessor, which is why
				// keepHdrGenerator stays true on success.
				DisplayableImageForm dForm = new DisplayableImageForm(hdrGenerator.OutputPhoto, 
					                                                  hdrGenerator.GetCombinedFileName(), MainForm.Instance, 
					                                                  true, this.automationHandler);
				dForm.AttachToParent();
				dForm.InputProcessor = hdrGenerator;
				dForm.FinishingTouchDone += FinishingTouchDone;
				bool displayThumbnailList;
				// Interactive runs follow the registry option; automation follows ViewHDRImage,
				// which defaults to true.
				if (this.automationHandler == null)
					displayThumbnailList = RegistryAccess.ShowIntermed32BitHDRImage;
				else
					displayThumbnailList = this.automationHandler.BoolProperty("ViewHDRImage", true);

				if (displayThumbnailList)
				{
					// The combined/intermediate 32bit HDR image is shown on an independent but non-modal image window
					dForm.Show();
				}
				else
				{
					// The final results are shown in the main window
					try
					{
						MainForm.Instance.ToneMapHdr(dForm, this.automationHandler, BracketController);
					}
					catch (Exception ex)
					{
						// A tone-mapping error is only traced; no FAIL event is sent for it.
						MiscUtils.TraceMsg("Got Exception while trying to create Settings controller: {0}", ex);
					}
				}

				// The handler now belongs to the image window and tone mapping; clearing it stops
				// this controller from sending further events.
				automationHandler = null;

#endregion
			}
			else
			{
				// Makes Dispose release the generator and the loader's inputs.
				keepHdrGenerator = false;
				string msg = null;
				if (state == EProcessDoneState.Cancelled)
				{
					MiscUtils.TraceMsg(true, "HDR generation cancelled");
					// Cancel leaves msg null, so only CANCEL is reported, never FAIL.
					ControllerCancelled();
				}
				else if (state == EProcessDoneState.Failed)
				{
					// display OutOfMem appropriate message..
					if (processor.LastException != null && processor.LastException is OutOfMemoryException)
					{
						msg = LocalText.TextMsgOutOfMemCombine; // out of memory
						// The localized out-of-memory text is kept only when it equals that exact
						// string; otherwise the exception's own message is shown.
						if (msg != "Insufficient memory in AllocMemory")
							msg = processor.LastException.Message;
						MainForm.Instance.ShowErrorMessage(msg);
					}
					else if (processor.LastException != null && processor.LastException is OutOfMemoryProcessException)
					{
						msg = processor.LastException.ToString();
						MiscUtils.TraceMsg("Got last exception:\n{0}", msg);
						MainForm.ShowErrorMessageNotification(processor.LastException.Message);
					}
					else if (processor.LastException != null && processor.LastException is QuarevelException)
					{
						msg = processor.LastException.ToString();
						MainForm.ShowCrashErrorMessage(msg);
					}
					else
					{
						msg = string.Format("An error occurred while merging to HDR:\n{0}", processor.LastException);
						MainForm.ShowCrashErrorMessage(msg);
					}
				}
				else
				{
					// Reached for any other non-Normal state, such as an abort.
					msg = "HDR merging Thread was aborted...";
					System.Windows.Forms.MessageBox.Show(msg);
				}
				if (msg != null)
					ControllerFailed(msg);
			}
			this.Dispose();
		}
		
		/// <summary>
		/// Can run more than once: each released member is set to null and skipped the next time.
		/// With keepHdrGenerator true the generator survives and only its photos' buffers are
		/// removed.
		/// </summary>
		public void Dispose()
		{
			if (loader != null)
			{
				// The loader releases its input photos only when the generator is being dropped
				// too.
				loader.DisposeInput = !this.keepHdrGenerator;
				loader.Dispose();
				loader = null;
			}

			if (generator != null)
			{
				if (this.keepHdrGenerator)
				{
					if (generator.InputPhotos != null)
					{
						foreach (PhotoImage photo in generator.InputPhotos)
						{
							if (photo != null)
								photo.RemoveBuffer();
						}

					}
				}
				else
				{
					generator.Dispose();
					generator = null;
				}
			}
			if (chooseForm != null)
			{
				chooseForm.Dispose();
				chooseForm = null;
			}
			if (evForm != null)
			{
				evForm.Dispose();
				evForm = null;
			}
			if (genForm != null)
			{
				genForm.Dispose();
				genForm = null;
			}
			if (automationHandler != null)
				automationHandler = null;
		}

		#endregion
	}
}
