using AldeFen.Processing.Settings;

namespace AldeFen.Processing
{
	/// <summary>
	/// Loads the bracketed exposures into one shared buffer ahead of the blending, aligning them
	/// when asked; OutputPhotos are the loaded photos, InputPhotosBuffer their pixels and w, h
	/// their size after alignment.
	/// </summary>
	public class PreLoader : PhotoProcessor
	{
		/// <summary>Load the images into the shared buffer when the process runs.</summary>
		public bool loadImagesOnExit = true;

		/// <summary>Align the loaded images when the process runs.</summary>
		public bool alignOnExit;

		public PreLoader()
		{
			Name = "PreLoader";
			settings = new XmpSettings();
			// The loaded photos are handed on as OutputPhotos and stay with whoever takes them.
			DisposeInput = false;
		}

		/// <summary>Text shown with the progress of the process.</summary>
		public string ProgressText { get; set; }

		protected override void InitProcess()
		{
			doLoadImages = loadImagesOnExit;
			if (!alignOnExit)
				AlignImages = false;
			base.InitProcess();
		}

		protected override void ProcessPhoto()
		{
			OutputPhotos = InputPhotos;
			if (ProgressText != null)
				ProgressMeter.SetProgress(ProgressText, NumSteps, NumSteps);
		}
	}
}
