using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

namespace AldeFen.Processing
{
	/// <summary>
	/// Tone maps an image file into another file: the source is read in full (the photo on screen
	/// may be a reduction of it), and the result is saved in the asked format, then let go.
	/// </summary>
	public class LargeFileToneMapper : ToneMapper
	{
		private string sourceFile;
		private string destinationFile;
		private EImageFormatType format;

		public LargeFileToneMapper(EToneMappingMethod method, string sourceFile, string destinationFile, EImageFormatType format)
			: base(method)
		{
			Name = "LargeFileToneMapper";
			this.sourceFile = sourceFile;
			this.destinationFile = destinationFile;
			this.format = format;
			OutputBits = format == EImageFormatType.Jpeg ? 8 : 16;
		}

		public string SourceFile
		{
			get { return sourceFile; }
		}

		public string DestinationFile
		{
			get { return destinationFile; }
		}

		protected override void ProcessPhoto()
		{
			// Only the first slot is replaced: the photo on screen stays with its owner.
			InputPhoto = new PhotoImage(sourceFile);
			base.ProcessPhoto();

			PhotoImage result = OutputPhoto;
			result.FileName = destinationFile;
			if (ApplyWatermark)
			{
				result.CreatedFromPSPlugin = CalledFromPSPlugin;
				result.ApplyUnregisteredWatermark();
			}
			if (!result.Save(format))
				throw new QuarevelException(string.Format(LocalText.TextMsgErrSaveFile, destinationFile));

			OutputPhotos = null;
			if (!DisposeOutput)
				result.Dispose();
		}
	}
}
